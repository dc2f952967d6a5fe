/*
 * Sets up the start-up window and the statics that the About tab reads. The constructor parses the
 * /oem= and /port= arguments and falls back to the registry when no port is given. It then creates
 * the service client and the single merged string dictionary, and puts an AboutWindow in the only
 * tab. Once the window is shown, the Loaded handler asks the tab to load its data and sets the
 * title. Any failure replaces the tab's content with an error string through ShowError.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using Ops;
using ServiceClient;
using ServiceClient.WAFService;

namespace Startup
{
    /// <summary>
    /// The start-up program's window, with the About tab. Its statics are what the tab reads:
    /// the OEM id (/oem=), the profile service's port (/port=, else HKLM ServicePort) and client,
    /// the program's strings and the product name.
    /// </summary>
    public class MainWindow : Window
    {
        public static string OemID = string.Empty;
        public static int Port;
        public static WAFServiceContract Client;
        public static ResourceDictionary _resources;
        public static string ProductName;

        private TabItem aboutTab = new TabItem();
        private AboutWindow aboutWindow;

        public MainWindow(string[] args)
        {
            foreach (string arg in args)
            {
                // Only the name is matched case-insensitively: "/OEM=abc" gives name "/oem" and
                // value "abc", and an argument without '=' gives an empty value.
                string name = arg.Split('=')[0].ToLowerInvariant();
                string value = arg.Substring(name.Length).TrimStart('=');
                if (name == "/oem")
                {
                    OemID = value;
                }
                else if (name == "/port")
                {
                    // A value that does not parse leaves Port at 0, which sends the lookup below
                    // to the registry.
                    int.TryParse(value, out Port);
                }
            }
            string major = Assembly.GetEntryAssembly().GetName().Version.Major.ToString();
            if (Port == 0)
            {
                // The key name ends with a space and the entry assembly's major version, so major
                // 8 gives "<PRODUCT> 8". A missing key or value leaves Port at 0.
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(Constants.SOFTWARE_KEY + "\\" + Constants.COMPANY + "\\" + UtilOps.PRODUCT + " " + major))
                {
                    int.TryParse(key == null ? null : Convert.ToString(key.GetValue(Constants.SERVICE_PORT)), out Port);
                }
            }
            // Port 0 still produces an endpoint. The path joins the product name and the major
            // version with no space between them.
            Client = new WAFServiceContractClient("BasicHttpBinding_WAFServiceContract", "http://localhost:" + Port + "/" + UtilOps.PRODUCT + major + "Service/Soap");

            // One dictionary: the About tab compares button contents with its strings by reference.
            _resources = new ResourceDictionary();
            _resources.Source = new Uri("/StartupDo;component/resources.xaml", UriKind.Relative);
            Application.Current.Resources.MergedDictionaries.Add(_resources);

            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.CanMinimize;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            aboutTab.Header = _resources["AboutTabHeader"];
            TabControl tabs = new TabControl();
            tabs.Items.Add(aboutTab);
            Content = tabs;
            try
            {
                aboutWindow = new AboutWindow();
                aboutTab.Content = aboutWindow;
                // The tab's branding logo needs the shown window.
                Loaded += MainWindow_Loaded;
            }
            catch (Exception ex)
            {
                // The constructor reads the version of the printer driver, which may be missing.
                ShowError(ex.Message);
            }
        }

        /// <summary>
        /// LoadData runs only after the window is shown. A false result reports the OEM's .ctm file
        /// name as the error detail, and the title is set only on success.
        /// </summary>
        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!aboutWindow.LoadData())
                {
                    ShowError(OemID + ".ctm");
                    return;
                }
                ProductName = aboutWindow.ProductName;
                Title = string.Format(_resources["MainWindowTitle"].ToString(), ProductName);
            }
            catch (Exception ex)
            {
                ShowError(ex.Message);
            }
        }

        private void ShowError(string detail)
        {
            // new StackFrame(true) describes this method's own frame, so the logged file and line
            // are those of ShowError itself.
            Utils.WriteLog(Utils.LogClient, Path.GetFileName(new StackFrame(true).GetFileName()), new StackFrame(true).GetFileLineNumber(), "ERROR", "MainWindow: " + detail);
            // Replacing the tab's content removes the AboutWindow from view, so an error at any
            // stage leaves only the message.
            aboutTab.Content = string.Format(_resources["AboutErrorMessage"].ToString(), detail);
        }
    }
}
