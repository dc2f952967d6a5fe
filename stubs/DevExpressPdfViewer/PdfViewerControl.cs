// Stand-in for the DevExpress WPF PDF viewer control (commercial, not on the package feed): only the
// members the fax client uses. It renders no pages; it shows the name of the open document. It is an
// assembly of its own because WPF maps a XAML namespace URI (XmlnsDefinition) only onto the types of
// referenced assemblies.
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using DevExpress.Xpf.DocumentViewer;

[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/pdf", "DevExpress.Xpf.PdfViewer")]

namespace DevExpress.Xpf.DocumentViewer
{
    public enum ZoomMode
    {
        ActualSize,
        FitAlways
    }
}

namespace DevExpress.Xpf.PdfViewer
{
    public class PdfViewerControl : ContentControl
    {
        public static readonly DependencyProperty DocumentSourceProperty = DependencyProperty.Register(
            "DocumentSource", typeof(object), typeof(PdfViewerControl),
            new PropertyMetadata(null, (d, e) => ((PdfViewerControl)d).Content = e.NewValue == null ? null : Path.GetFileName(e.NewValue.ToString())));

        public PdfViewerControl()
        {
            HorizontalContentAlignment = HorizontalAlignment.Center;
            VerticalContentAlignment = VerticalAlignment.Center;
            CloseDocumentCommand = new CloseCommand(this);
        }

        /// <summary>The open document: the path it was opened from, or null.</summary>
        public object DocumentSource
        {
            get { return GetValue(DocumentSourceProperty); }
            set { SetValue(DocumentSourceProperty, value); }
        }

        public ZoomMode ZoomMode { get; set; }

        public ICommand CloseDocumentCommand { get; private set; }

        public void OpenDocument(string filePath)
        {
            DocumentSource = filePath;
        }

        private class CloseCommand : ICommand
        {
            private readonly PdfViewerControl _viewer;

            public CloseCommand(PdfViewerControl viewer)
            {
                _viewer = viewer;
            }

            public event EventHandler CanExecuteChanged { add { } remove { } }

            public bool CanExecute(object parameter)
            {
                return true;
            }

            public void Execute(object parameter)
            {
                _viewer.DocumentSource = null;
            }
        }
    }
}
