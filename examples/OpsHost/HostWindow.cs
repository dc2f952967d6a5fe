/*
 * Starts a desktop window that hosts the Tools, News and, when an update is found, Upgrade panels
 * as tabs. Main reads the OEM id and the port and hands them to the constructor. The constructor
 * builds each control, passing this window as the parent and as IAppData, so the controls can read
 * the OEM, the service address and the version from the methods at the end. One ControlsManagement
 * is shared by the Tools control and by the window's Loaded and Closed handlers.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using novaPDF.Customization;
using Ops;
using ServiceClient.WAFService;
using Telemetry;

namespace OpsHost
{
    /// <summary>
    /// A host program's window for the Ops panels: the Tools panel, the news panel and the upgrade
    /// advert, set up in the order the controls need.
    /// Usage: OpsHost.exe oem [port] (port: HKLM SOFTWARE\Company\Product 8 ServicePort by default).
    /// </summary>
    public class HostWindow : Window, IAppData
    {
        private readonly string oem;
        private readonly int port;

        [STAThread]
        public static void Main(string[] args)
        {
            // With OnMainWindowClose, the application ends when the window given to Run closes.
            Application app = new Application { ShutdownMode = ShutdownMode.OnMainWindowClose };
            if (args.Length == 0)
            {
                MessageBox.Show("Usage: OpsHost.exe oem [port]");
                return;
            }
            // With no second argument, the port comes from the registry; a non-numeric argument
            // makes Convert.ToInt32 throw before any window exists.
            app.Run(new HostWindow(args[0], args.Length > 1 ? Convert.ToInt32(args[1]) : ServicePort()));
        }

        public HostWindow(string oem, int port)
        {
            this.oem = oem;
            this.port = port;
            Name = "OpsHostWindow";
            // The title uses the entry assembly's major version only, so version 8.2.1 gives the
            // product name followed by " 8".
            Title = UtilOps.PRODUCT + " " + GetAppVersion().Major;
            Width = 720;
            Height = 560;
            Icon = new IconBitmapDecoder(new Uri("pack://application:,,,/Ops;component/Images/novapdf.ico"), BitmapCreateOptions.None, BitmapCacheOption.Default).Frames[0];

            // The flag is true only when the OEM's "KST" value is exactly "1".
            ControlsManagement ctrlMng = new ControlsManagement(this, UtilOps.GetKey(oem, "KST") == "1", true);
            ToolsControl tools = new ToolsControl();
            tools.OemID = oem; // before Edition: setting Edition applies the OEM's licence rules
            tools.Edition = ProductEdition.novaPDF;
            tools.ParentWindow = this;
            // GetRemoteAddress reads the port field, which is already set at this point.
            tools.Client = new WAFServiceContractClient("BasicHttpBinding_WAFServiceContract", GetRemoteAddress());
            tools.ctrlMng = ctrlMng;
            tools.Port = port;

            Version version = GetAppVersion();
            string key = UtilOps.GetKey(oem, "KLK");
            // Only trial OEMs get the trial announcement context; all other OEMs pass an empty
            // string.
            NewsControl news = new NewsControl(key, oem, UtilOps.IsTrial(oem) ? Announcements.NOVAPDF_TRIAL_CONTEXT : string.Empty, null, 0, true,
                UtilOps.PRODUCT, version.Major, version.Minor, version.Build, Icon, this);

            TabControl tabs = new TabControl { Name = "HostTabs" };
            tabs.Items.Add(new TabItem { Header = "Tools", Content = tools });
            tabs.Items.Add(new TabItem { Header = "News", Content = news });
            UpgradeControl upgrade = new UpgradeControl();
            // The upgrade tab is added only when CheckForUpdates returns true, and it is given the
            // window height set above (560).
            if (upgrade.CheckForUpdates(oem))
            {
                upgrade.AddFeatures(key, Height, UtilOps.PRODUCT, Icon);
                tabs.Items.Add(new TabItem { Header = upgrade.MainTitle, Content = upgrade });
            }
            Content = tabs;

            // Event handlers are attached once the window has loaded, and CloseHandler is closed
            // once the window has closed.
            Loaded += (s, e) => ctrlMng.AddWindowEventHandlers(this, true);
            Closed += (s, e) => ctrlMng.CloseHandler.Close();
        }

        private static int ServicePort()
        {
            // The subkey name ends in a fixed " 8", not in the running major version.
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(Constants.SOFTWARE_KEY + "\\" + Constants.COMPANY + "\\" + UtilOps.PRODUCT + " 8"))
            {
                // A missing key and a missing value both give 8080.
                return key == null ? 8080 : Convert.ToInt32(key.GetValue(Constants.SERVICE_PORT, 8080));
            }
        }

        public string GetOemID() { return oem; }
        public string GetRemoteAddress() { return "http://localhost:" + port + "/" + UtilOps.PRODUCT + GetAppVersion().Major + "Service/Soap"; }
        public string GetPredefinedSelectedValue() { return string.Empty; }
        public void SetEmptyPredefinedSelectedValue() { }
        public string GetAppName() { return "OpsHost"; }
        public string GetProductName() { return UtilOps.PRODUCT; }
        public Version GetAppVersion() { return Assembly.GetEntryAssembly().GetName().Version; }
        public string GetAdditionalInfo() { return string.Empty; }
        public string GetSecondAdditionalInfo() { return string.Empty; }
        /// <summary>
        /// This is false until the window has loaded, so calls made during construction see no user
        /// interaction.
        /// </summary>
        public bool IsUserInteraction() { return IsLoaded; }
    }
}
