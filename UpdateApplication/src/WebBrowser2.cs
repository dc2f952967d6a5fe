/*
 * Adds a NavigateError event to the WinForms WebBrowser by connecting a COM event sink to the
 * control's ActiveX instance. CreateSink connects a private helper that implements
 * DWebBrowserEvents2; when the browser calls the helper's NavigateError, it wraps the arguments,
 * raises the event on its owner and passes any Cancel a handler set back to the browser.
 * DetachSink disconnects the helper before the base detaches its own sink.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace UpdateApplication
{
    /// <summary>
    /// A WebBrowser that also raises the browser's NavigateError event, which WebBrowser does not
    /// expose (the major upgrade page notes with it that its page failed to load).
    /// </summary>
    public class WebBrowser2 : WebBrowser
    {
        private AxHost.ConnectionPointCookie cookie;
        private WebBrowser2EventHelper helper;

        public event WebBrowserNavigateErrorEventHandler NavigateError;

        protected override void CreateSink()
        {
            base.CreateSink();

            helper = new WebBrowser2EventHelper(this);
            // The cookie holds the connection to the ActiveX instance's DWebBrowserEvents2
            // connection point until DetachSink.
            cookie = new AxHost.ConnectionPointCookie(this.ActiveXInstance, helper, typeof(DWebBrowserEvents2));
        }

        protected override void DetachSink()
        {
            if (cookie != null)
            {
                cookie.Disconnect();
                // Clearing the cookie lets a second DetachSink do nothing and a later CreateSink
                // connect again.
                cookie = null;
            }

            base.DetachSink();
        }

        protected virtual void OnNavigateError(WebBrowserNavigateErrorEventArgs e)
        {
            if (NavigateError != null)
            {
                NavigateError(this, e);
            }
        }

        /// <summary>
        /// Deriving from StandardOleMarshalObject makes COM use standard marshalling for calls into
        /// the helper.
        /// </summary>
        private class WebBrowser2EventHelper : StandardOleMarshalObject, DWebBrowserEvents2
        {
            private WebBrowser2 parent;

            public WebBrowser2EventHelper(WebBrowser2 parent)
            {
                this.parent = parent;
            }

            public void NavigateError(object pDisp, ref object url, ref object frame, ref object statusCode, ref bool cancel)
            {
                // The arguments arrive as COM variants; url and frame are cast to string and
                // statusCode to int.
                WebBrowserNavigateErrorEventArgs e = new WebBrowserNavigateErrorEventArgs(
                    (string)url, (string)frame, (int)statusCode, cancel);

                parent.OnNavigateError(e);
                // A Cancel set by a handler is returned to the browser through the ref parameter.
                cancel = e.Cancel;
            }
        }
    }

    /// <summary>
    /// The browser's event interface; only NavigateError is handled.
    /// </summary>
    [ComImport, Guid("34A715A0-6587-11D0-924A-0020AFC7AC4D"),
    InterfaceType(ComInterfaceType.InterfaceIsIDispatch),
    TypeLibType(TypeLibTypeFlags.FHidden)]
    public interface DWebBrowserEvents2
    {
        [DispId(271)]
        void NavigateError(
            [In, MarshalAs(UnmanagedType.IDispatch)] object pDisp,
            [In] ref object url, [In] ref object frame,
            [In] ref object statusCode, [In, Out] ref bool cancel);
    }

    public delegate void WebBrowserNavigateErrorEventHandler(object sender, WebBrowserNavigateErrorEventArgs e);

    public class WebBrowserNavigateErrorEventArgs : EventArgs
    {
        public WebBrowserNavigateErrorEventArgs(string url, string frame, int statusCode, bool cancel)
        {
            Url = url;
            Frame = frame;
            StatusCode = statusCode;
            Cancel = cancel;
        }

        public string Url { get; set; }

        public string Frame { get; set; }

        public int StatusCode { get; set; }

        public bool Cancel { get; set; }
    }
}
