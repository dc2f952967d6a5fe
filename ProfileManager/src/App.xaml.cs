using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows;
using CryptUtil;
using Microsoft.Win32;
using Ops;
using ServiceClient;
using ServiceClient.WAFService;
using Telemetry;
using WAFramework;

namespace ProfileManager
{
    /// <summary>
    /// The profile manager's start. The suite starts it as
    /// ProfileManager.exe /OemID=&lt;oem&gt; /Port=&lt;service port&gt; /PrinterName=&lt;printer&gt;
    /// (the switches are the fields of CommandLineParameter); it reads the switches, the strings,
    /// the logging and the licence values, builds the window and its pages, and opens the
    /// profiles of the printer.
    /// </summary>
    public partial class App : Application
    {
        #region Members

        public static ResourceDictionary _resources;
        public static CommandLineParameter Parameters;
        public static UserPreferences UserPrefs;

        public static string commandLine;
        public static string OEMID;
        // The /Port= switch, else the service's port in the registry; null when neither gives one
        // (callers test it against null before they use RemoteAddress).
        public static string Port;
        public static string Host = "localhost";
        public static string RemoteAddress;
        public static string PrinterName;
        public static string RemotePrinterName;
        public static string ActiveProfile = string.Empty;
        public static string FilesPath;
        public static string ProductName;
        // The macro names of NovaPDFUtils.NovaUtil.MacroTemplates carry their brackets already.
        public static string MacroStart = string.Empty;
        public static string MacroStop = string.Empty;

        public static bool VendorMode;
        public static bool IsOEMVersion;
        public static bool Remote;
        public static bool licenseFailed;

        #endregion Members

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            ProfileManager.MainWindow.IsAppLoading = true;

            // 1. switches, logging, strings, window placement
            commandLine = string.Join(" ", e.Args);
            Parameters = ParseCommandLine(commandLine);
            SetParameters();
            Utils.LogClient = Logging.TryInitializeLogging();
            _resources = new ResourceDictionary { Source = new Uri("pack://application:,,,/ProfileManager;component/resources.xaml") };
            Resources.MergedDictionaries.Add(_resources);
            UserPrefs = new UserPreferences();

            // 2. the profile service, the components and their views, the licensed features
            NovaUtil novaUtil = NovaUtil.Instance;
            novaUtil.Client = new WAFServiceContractClient("BasicHttpBinding_WAFServiceContract", RemoteAddress);
            novaUtil.OemID = OEMID;
            novaUtil.PrinterName = PrinterName;
            novaUtil.VendorMode = VendorMode;
            novaUtil.AdminMode = VendorMode || string.Equals(Parameters.Mode, "admin", StringComparison.OrdinalIgnoreCase);
            novaUtil.RegisterComponents(typeof(NovaPDFComponent.NovaProfileComponentNamespace.NovaProfileComponent).Assembly);
            novaUtil.LoadLicenseFeatures(Remote ? FilesPath : null);

            // 3. the window, and the page of each view
            MainWindow window = new MainWindow();
            MainWindow = window;
            // admin (and vendor) mode only with the administrator's password; Exit ends the program
            if (novaUtil.AdminMode && new PasswordWindow().ShowDialog() != true)
            {
                Shutdown();
                return;
            }
            ReadCustomization(window);
            try
            {
                novaUtil.PrinterGuid = window.GetPrinterGUID(RemotePrinterName);
            }
            catch (Exception ex)
            {
                Utils.WriteLog(Utils.LogClient, Path.GetFileName(new StackFrame(true).GetFileName()), new StackFrame(true).GetFileLineNumber(), "WARNING", "Application_Startup: no id of printer " + RemotePrinterName + " - " + ex.Message);
            }
            window.SetGuiHandlers();

            // 4. each page reports its changes to the window (ModifyChanged enables Save)
            foreach (NovaView view in novaUtil.Views.Values)
            {
                NovaWork page = view.GuiHandler;
                if (page == null)
                {
                    continue;
                }
                page.PreModifyHandler = (s, info) => window.ModifyChanged();
                page.ChangedValueHandler = window.AddContextMenuHandler;
                page.SemanticPath = view.Semantic;
                page.InitComponents(true);
                page.ApplyComponent();
                page.ApplyRestrictions(null);
                if (novaUtil.AdminMode)
                {
                    page.ShowAdminTools();
                }
                if (VendorMode)
                {
                    page.ShowAdminDefault();
                }
            }

            // 5. the components reach the window through the global values
            WafGlobalInformation.Instance.Values["MainWindow"] = window;
            WafGlobalInformation.Instance.OnValuesUpdated();

            // 6. the window's data: the breadcrumb, the tabs the licence allows, the printer's settings
            window.DelayedInit();
            window.HideUnnecessaryTabs();
            window.SetActiveProfile();
            window.GetShowSelectProfileDialog();
            window.GetInvisibleProfiles();

            // 7. telemetry, when the licence allows it (the groups register with it as they are built)
            ProfileManager.MainWindow.controlsManagement = new ControlsManagement(window, UtilOps.GetKey(OEMID, "KST", FileType.License, Remote ? FilesPath : null) == "1", true);
            ProfileManager.MainWindow.controlsManagement.AddWindowEventHandlers(window, true);

            // 8. the profiles; the first one shown builds the profile's groups, which DelayedLink
            // then joins to the profile's checks; the active profile is selected
            NovaStateMachine.Instance.Jump(NovaUtil.ProfileComponent, "profile");
            window.DelayedLink();
            window.SelectActiveProfile();
            window.Show();
            ProfileManager.MainWindow.IsAppLoading = false;
        }

        /// <summary>
        /// /key=value switches, keys named as the fields of CommandLineParameter (any case);
        /// a value runs to the next '/' (a printer name may hold spaces).
        /// </summary>
        public static CommandLineParameter ParseCommandLine(string arguments)
        {
            object parameters = new CommandLineParameter();
            foreach (string argument in arguments.Split('/'))
            {
                int pos = argument.IndexOf('=');
                if (pos > 0)
                {
                    FieldInfo field = typeof(CommandLineParameter).GetField(argument.Substring(0, pos).Trim(), BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                    if (field != null)
                    {
                        field.SetValue(parameters, argument.Substring(pos + 1).Trim());
                    }
                }
            }
            return (CommandLineParameter)parameters;
        }

        /// <summary>
        /// The statics the screens read. A printer named \\server\printer is served by the
        /// profile service of that server, whose files (licence, customization, help, database)
        /// are in the folder FilePath names.
        /// </summary>
        private static void SetParameters()
        {
            OEMID = Parameters.OemID;
            Port = string.IsNullOrEmpty(Parameters.Port) ? null : Parameters.Port;
            PrinterName = RemotePrinterName = Parameters.PrinterName ?? string.Empty;
            ActiveProfile = Parameters.ActiveProfile ?? string.Empty;
            VendorMode = string.Equals(Parameters.Mode, "vendor", StringComparison.OrdinalIgnoreCase);
            ProductName = UtilOps.GetProductName();

            if (PrinterName.StartsWith(@"\\"))
            {
                Host = PrinterName.Substring(2).Split('\\')[0];
            }
            Remote = !string.Equals(Host, "localhost", StringComparison.OrdinalIgnoreCase) && !string.Equals(Host, Environment.MachineName, StringComparison.OrdinalIgnoreCase);

            string major = Assembly.GetEntryAssembly().GetName().Version.Major.ToString();
            FilesPath = Remote ? Parameters.FilePath
                : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), Constants.COMPANY, ProductName + " " + major) + @"\";

            if (Port == null)
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(Constants.SOFTWARE_KEY + @"\" + Constants.COMPANY + @"\" + ProductName + " " + major))
                {
                    object value = key == null ? null : key.GetValue(Constants.SERVICE_PORT);
                    Port = value == null ? null : value.ToString();
                }
            }
            RemoteAddress = Port != null ? "http://" + Host + ":" + Port + "/" + ProductName + major + "Service/Soap"
                : new WAFServiceContractClient("BasicHttpBinding_WAFServiceContract").Endpoint.Address.ToString();
        }

        /// <summary>
        /// The OEM's customization (OEM edition, product name), read as the About window
        /// reads it; without it the defaults stay.
        /// </summary>
        private static void ReadCustomization(Window owner)
        {
            // a client printer's files are the server's (the About window reads them there too)
            AboutWindow.IsClientPrinter = Remote;
            try
            {
                AboutWindow about = new AboutWindow(string.Empty, owner.Icon);
                if (about.LoadData(true))
                {
                    IsOEMVersion = about.IsOEMVersion;
                    ProductName = string.IsNullOrEmpty(about.ProductName) ? ProductName : about.ProductName;
                }
                about.Close();
            }
            catch (Exception ex)
            {
                Utils.WriteLog(Utils.LogClient, Path.GetFileName(new StackFrame(true).GetFileName()), new StackFrame(true).GetFileLineNumber(), "WARNING", "ReadCustomization: " + ex.Message);
            }
        }

        /// <summary>
        /// The computer code the About window shows: the CRC-32 of the hardware id in groups of four
        /// hex digits, as the start-up program's About window shows it.
        /// </summary>
        public static string GetComputerCode()
        {
            string hardwareId = UtilOps.GetHardwareId();
            if (hardwareId.Length == 0)
            {
                return string.Empty;
            }
            string hex = BitConverter.ToString(new Crc32().ComputeHash(Encoding.UTF8.GetBytes(hardwareId))).Replace("-", string.Empty);
            return " " + hex.Substring(0, 4) + "-" + hex.Substring(4);
        }

        /// <summary>
        /// A value of the licence or activation file at path (the About window's reader; both
        /// files are signed text of the same form).
        /// </summary>
        public static string GetKey(string key, string path)
        {
            return UtilOps.GetKeyFromCustomPath(key, path);
        }

        /// <summary>
        /// Runs the activation client's reactivation (force: even when none is due; showStatus:
        /// it shows its result) and waits for it; licenseFailed tells whether the licence is
        /// still unusable afterwards.
        /// </summary>
        public static void CheckReactivation(bool force, bool showStatus)
        {
            UtilOps.StartApplication(OEMID, Constants.ACTIVATIONCLIENT_APP, -1, "/silent" + (force ? " /forceReactivation" : string.Empty)
                + " /source=ProfileManagerReactivationLink" + (showStatus ? " /showReactivationStatus" : string.Empty), true);
            licenseFailed = !UtilOps.IsTrial(OEMID) && !UtilOps.ValidActivationLicense(OEMID);
        }
    }
}
