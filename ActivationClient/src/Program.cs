/*
 * Reads the switches, builds the activation window and its view model, and connects the window to
 * the local profile service over SOAP on the port given by /port or stored in the registry. Once
 * the OEM's customisation and the licence state are loaded, a silent run activates at once and
 * returns 0 without showing the window. Otherwise the WPF application runs until the window
 * closes, and its exit code is returned.
 */
using System;
using System.IO;
using System.Windows;
using ActivationClientLibrary;
using Microsoft.Win32;
using Ops;
using ServiceClient.WAFService;

namespace ActivationClient
{
    /// <summary>
    /// The activation program the suite starts by file name:
    /// ActivationClient.exe /oem=&lt;oem&gt; /port=&lt;service port&gt; [/silent] [/forceReactivation]
    /// [/source=&lt;registration source&gt;] [/showReactivationStatus].
    /// It opens the activation window or, with /silent, activates (reactivates with
    /// /forceReactivation) the installed licence key without it, showing the result only with
    /// /showReactivationStatus.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            string oem = string.Empty;
            string port = null;
            string source = string.Empty;
            bool silent = false, forceReactivation = false, showReactivationStatus = false;
            foreach (string arg in args)
            {
                // The name is the text before the first '=', lowercased, so "/OEM=abc" gives
                // "/oem" and value "abc", and "/silent" gives an empty value; unknown switches are
                // ignored and a repeated one keeps its last value.
                string name = arg.Split('=')[0].ToLowerInvariant();
                string value = arg.Substring(name.Length).TrimStart('=');
                switch (name)
                {
                    case "/oem": oem = value; break;
                    case "/port": port = value; break;
                    case "/source": source = value; break;
                    case "/silent": silent = true; break;
                    case "/forcereactivation": forceReactivation = true; break;
                    case "/showreactivationstatus": showReactivationStatus = true; break;
                }
            }

            Application app = new Application { ShutdownMode = ShutdownMode.OnMainWindowClose };
            ActivationClientLibrary.MainWindow window = silent ? new ActivationClientLibrary.MainWindow() : new ActivationClientLibrary.MainWindow(source);
            // A non-silent run whose window reports SingleInstance false exits with 0 without
            // showing anything; silent runs skip this check.
            if (!silent && !window.SingleInstance)
            {
                return 0;
            }
            ActivationViewModel model = (ActivationViewModel)window.DataContext;
            model.Oem = oem;
            // For oem "abc" the help file is <CommonApplicationData>\<COMPANY>\<PRODUCT>
            // <MajorVersion>\abc\abc.chm.
            string oemFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), Constants.COMPANY, UtilOps.PRODUCT + " " + ActivationClientLibrary.MainWindow.MajorVersion, oem);
            ActivationClientLibrary.MainWindow.HelpFile = Path.Combine(oemFolder, oem + ".chm");
            if (port == null)
            {
                // The profile service's port, as MainWindow.GetRemoteAddress reads it.
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(Constants.SOFTWARE_KEY + "\\" + Constants.COMPANY + "\\" + UtilOps.PRODUCT + " " + ActivationClientLibrary.MainWindow.MajorVersion))
                {
                    port = key == null ? string.Empty : Convert.ToString(key.GetValue(Constants.SERVICE_PORT));
                }
            }
            // The product and version are joined without a space here, unlike in the folder names
            // above.
            window.Client = new WAFServiceContractClient("BasicHttpBinding_WAFServiceContract", "http://localhost:" + port + "/" + UtilOps.PRODUCT + ActivationClientLibrary.MainWindow.MajorVersion + "Service/Soap");
            window.RegistrationSource = source;
            window.ForceReactivation = forceReactivation;
            window.ShowError = showReactivationStatus;

            model.LoadCTMData(oem);
            // CheckStatus reads ForceReactivation when it sets Reactivation, so the flags above
            // must be assigned first.
            window.CheckStatus();
            if (silent)
            {
                // Runs the online activation with no sender; its messages appear only when
                // SilentRun is false or ShowError is set, and the exit code is 0 whatever the
                // result.
                window.ActivateButton_Click(null, null);
                return 0;
            }
            return app.Run(window);
        }
    }
}
