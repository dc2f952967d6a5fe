/*
 * Sets up the main window: its two constructors, single-instance handling, a window message hook,
 * loading of the OEM's .ctm customization file, and help. The constructor that takes a source asks
 * SingleClient whether another instance is running. If one is, it broadcasts a registered message
 * that the running instance's WndProc answers by coming to the front, and it skips initialization.
 * LoadCTMData decrypts the .ctm file into fields such as ProductName and various links, which the
 * path-building code in this class depends on. On its first call it also sets up control
 * telemetry. Static fields such as ProductName, MajorVersion, SilentRun and _resources are shared
 * by every MainWindow in the process.
 */
using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Forms;
using System.Windows.Interop;
using System.IO;
using System.Reflection;
using System.Threading;
using System.IO.Pipes;
using System.Security.Principal;
using Microsoft.Win32;
using Ops;
using System.Runtime.InteropServices;
using ServiceClient;
using ServiceClient.WAFService;
using ServiceClient.ActivationWebService;
using System.Windows.Automation;
using Telemetry;
using System.Diagnostics;
using System.Resources;
using CryptUtil;
using novaPDF.Customization;

namespace ActivationClientLibrary
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, IAppData
    {
        [DllImport("shell32.dll")]
        public static extern IntPtr ShellExecute(IntPtr hwnd, string lpOperation, string lpFile, string lpParameters, string lpDirectory, int nShowCmd);

        /// <summary>
        /// Static and shared by all instances. Each constructor replaces it, and a loading error is
        /// swallowed, leaving an empty dictionary.
        /// </summary>
        public static ResourceDictionary _resources;

        public static void LaunchEmailClient(string mailURL)
        {
            // The value 4 is the Win32 show command SW_SHOWNOACTIVATE, which shows the window
            // without activating it.
            ShellExecute(IntPtr.Zero, "open", mailURL, "", "", 4);
        }

        public WAFServiceContract Client = null;
        public bool StartGUI = false;
        public bool CalledBySetup = false;
        /// <summary>
        /// Static: the parameterless constructor sets it to true and the other constructor sets it
        /// to false, so the most recently built window decides the value for all of them.
        /// </summary>
        public static bool SilentRun;
        public SingleClient singleClient = null;
        public bool SingleInstance = false;
        /// <summary>
        /// Static. Both constructors clear it and LoadCTMData fills it from CPN, which is why
        /// callers check IsNullOrEmpty before building paths.
        /// </summary>
        public static string ProductName;

        public string GetOemID()
        {
            return (DataContext as ActivationViewModel).Oem;
        }

        /// <summary>
        /// Builds the local SOAP endpoint from ServicePort under HKLM. If the key is missing, the
        /// URL has no port number. If the key exists but has no ServicePort value, ToString throws
        /// and the method returns an empty string.
        /// </summary>
        public string GetRemoteAddress()
        {
            try
            {
                string pKey = "SOFTWARE\\Prilaria\\" + MainWindow.ProductName + " " + MainWindow.MajorVersion;
                RegistryKey key = Registry.LocalMachine.OpenSubKey(pKey);

                //Get Port Number From Registry Key
                string port = string.Empty;
                if (key != null)
                {
                    port = key.GetValue("ServicePort").ToString();
                }

                //String returned like this: 'http://localhost:8080/novaPDF9Service/Soap'
                return "http://localhost:" + port + "/novaPDF" + MainWindow.MajorVersion + "Service/Soap";
            }
            catch
            {
                return string.Empty;
            }
        }

        private string compInfo = string.Empty;

        /// <summary>
        /// These IAppData members return fixed empty values or do nothing.
        /// </summary>
        public string GetPredefinedSelectedValue()
        {
            return string.Empty;
        }

        public void SetEmptyPredefinedSelectedValue()
        {
        }

        public string GetAppName()
        {
            return Assembly.GetExecutingAssembly().GetName().Name;
        }

        public string GetProductName()
        {
            return MainWindow.ProductName;
        }

        public Version GetAppVersion()
        {
            return Assembly.GetEntryAssembly().GetName().Version;
        }

        public string GetAdditionalInfo()
        {
            return string.Empty;
        }

        public string GetSecondAdditionalInfo()
        {
            return string.Empty;
        }

        /// <summary>
        /// Reports interaction as the opposite of isAppLoading, which LoadCTMData sets to false.
        /// </summary>
        public bool IsUserInteraction()
        {
            return !isAppLoading;
        }

        public bool alreadyActivationFile = false;

        public bool Reactivation = false;

        public bool ShowError = false;

        public bool OnlineAutoActivation = false;

        public bool ForceReactivation = false;

        private string buyNowLink;
        private string buyMoreLink;
        private string registerOnlineLink;
        private string upgradeProURL;
        private string manualDeactivationURL;
        private string manualActivationEmail;

        /// <summary>
        /// Registered message ids, where 0 means "not registered", which WndProc checks.
        /// WM_ACTIVATE_WINDOW is set in the constructor that takes a source, and WM_SEND_TELEMETRY
        /// is set in LoadCTMData.
        /// </summary>
        uint WM_ACTIVATE_WINDOW;
        uint WM_SEND_TELEMETRY;
        uint WM_LICENSE_CHANGED;
        uint WM_LICENSE_DEACTIVATED;
        uint WM_LICENSE_REFRESH;
        uint WM_SHOW_EXISTING;
        [DllImport("user32.dll")]
        static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// Declared to return int, and WndProc treats any value above 0 as "window found".
        /// </summary>
        [DllImport("User32.dll")]
        private static extern int FindWindow(string ClassName, string WindowName);
        [DllImport("User32.dll")]
        private static extern IntPtr SetForegroundWindow(int hWnd);

        public static string HelpFile;
        public string RegistrationSource;

        private bool IsTrial = false;
        private bool newKey = false;
        public bool ToBeClosed = false;
        public bool ForceSilent = false;
        public bool DriverGUI = false;

        ActivationAPIService activationClient;

        private bool shownMessage = false;

        private bool tryActivationWithoutProxyFirst;
        private bool tryDeactivationWithoutProxyFirst;
        private bool mustReactivateLicense;
        private bool gracePeriodLicense;
        private string hasReccurentCheck;
        private string strictReccurentCheck;

        public bool isAppLoading = false;

        public static ControlsManagement controlsManagement = null;

        public Announcements announcements;
        /// <summary>
        /// Default; LoadCTMData replaces annLink with the CAU value from the .ctm file.
        /// </summary>
        private String annContext = Announcements.NOVAPDF_TRIAL_CONTEXT;
        public String annLink = "http://secure.vendor.example/frontend_dev.php/announcements/";
        public static LogRegistryMonitor LogMonitor;

        public bool CalledFromLicMngmtChange;

        /// <summary>
        /// Starts a log watcher if logging is not installed, takes MajorVersion from the entry
        /// assembly, then checks for another running instance. Only the first instance calls
        /// InitializeComponent and sets up its state.
        /// </summary>
        public MainWindow(string source)
        {
            LogMonitor = new LogRegistryMonitor();
            if (!LogMonitor.Installed)
            {
                // A background thread, so it does not keep the process alive after the window
                // closes.
                Thread thread = new Thread(CheckLog);
                thread.IsBackground = true;
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
            }
            Version v = Assembly.GetEntryAssembly().GetName().Version;
            // For example, an entry assembly version of 9.3.120 gives MajorVersion "9".
            MajorVersion = v.Major.ToString();
            ServiceClient.Utils.WriteLog(LogMonitor.LogModules, LogMonitor.ModuleID, LogMonitor.IsEnabled, ServiceClient.Utils.LogClient, Path.GetFileName(new StackFrame(true).GetFileName()), new StackFrame(true).GetFileLineNumber(), "INFO", "MainWindow : ActiovationClientLibrary version: " + v.Major.ToString() + "." + v.Minor.ToString() + "." + v.Build.ToString());
            //defines a message id for recalling the existing window, if a new instance will be activated
            WM_ACTIVATE_WINDOW = MessageHelper.RegisterWindowMessage("ActivateWindow");
            // The name includes the major version, so instances of different major versions do not
            // see each other.
            singleClient = new SingleClient("ActivationClient" + MajorVersion);
            try
            {
                _resources = new ResourceDictionary();
                _resources.Source = new Uri("/ActivationClientLibrary;component/resources.xaml", UriKind.Relative);
            }
            catch
            {
            }
            if (!singleClient.existingClient)
            {
                InitializeComponent();

                // Registers the Help command (F1) for every Window class in the process, and it
                // always opens the help file.
                CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(ApplicationCommands.Help, new ExecutedRoutedEventHandler((x, y) =>
                {
                    OpenHelp();
                })));

                //set the main window icon
                IconBitmapDecoder ibd = new IconBitmapDecoder(new Uri("pack://application:,,,/ActivationClientLibrary;component/Images/novapdf.ico", UriKind.RelativeOrAbsolute), BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
                Icon = ibd.Frames[0];

                StartGUI = true;
                CalledBySetup = false;
                SilentRun = false;
                alreadyActivationFile = false;
                ShowError = false;
                OnlineAutoActivation = false;
                ForceReactivation = false;

                RegistrationSource = source;

                ActivationViewModel context = new ActivationViewModel();
                DataContext = context;

                IsTrial = false;

                ProductName = string.Empty;
                // Set process-wide through ServicePointManager: a server certificate is accepted
                // only when SslPolicyErrors is None.
                ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(
                delegate (object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
                {
                    return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
                }
                );

                SingleInstance = true;
                ForceSilent = false;

                tryActivationWithoutProxyFirst = false;
                tryDeactivationWithoutProxyFirst = false;

                mustReactivateLicense = false;
                gracePeriodLicense = false;
                CalledFromLicMngmtChange = false;
            }
            else
            {
                // A second instance that is silent does not bring the first one to the front.
                if (MainWindow.SilentRun == false)
                    //brings the existing window to foreground
                    MessageHelper.SendNotifyMessage(MessageHelper.HWND_BROADCAST, WM_ACTIVATE_WINDOW, 0, 0);
                SingleInstance = false;
                ServiceClient.Utils.WriteLog(LogMonitor.LogModules, LogMonitor.ModuleID, LogMonitor.IsEnabled, ServiceClient.Utils.LogClient, Path.GetFileName(new StackFrame(true).GetFileName()), new StackFrame(true).GetFileLineNumber(), "ERROR", "MainWindow: There is already an existing instance of this application");
            }
        }//end

        /// <summary>
        /// Every 60 seconds, stops the old monitor (ignoring errors) and creates a new one, until
        /// its Installed property is true.
        /// </summary>
        private void CheckLog(object obj)
        {
            while (!LogMonitor.Installed)
            {
                Thread.Sleep(60000);
                try
                {
                    LogMonitor.StopRegistryMonitoring();
                }
                catch
                {
                }
                LogMonitor = new LogRegistryMonitor();
            }
        }

        /// <summary>
        /// Used without a registration source: there is no single-instance check, and SilentRun is
        /// set to true.
        /// </summary>
        public MainWindow()
        {
            LogMonitor = new LogRegistryMonitor();
            if (!LogMonitor.Installed)
            {
                Thread thread = new Thread(CheckLog);
                thread.IsBackground = true;
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
            }
            Version v = Assembly.GetEntryAssembly().GetName().Version;
            MajorVersion = v.Major.ToString();
            ServiceClient.Utils.WriteLog(LogMonitor.LogModules, LogMonitor.ModuleID, LogMonitor.IsEnabled, ServiceClient.Utils.LogClient, Path.GetFileName(new StackFrame(true).GetFileName()), new StackFrame(true).GetFileLineNumber(), "INFO", "MainWindow : ActiovationClientLibrary version: " + v.Major.ToString() + "." + v.Minor.ToString() + "." + v.Build.ToString());

            try
            {
                _resources = new ResourceDictionary();
                _resources.Source = new Uri("/ActivationClientLibrary;component/resources.xaml", UriKind.Relative);
            }
            catch
            {
            }

            InitializeComponent();

            //set the main window icon
            IconBitmapDecoder ibd = new IconBitmapDecoder(new Uri("pack://application:,,,/ActivationClientLibrary;component/Images/novapdf.ico"), BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            Icon = ibd.Frames[0];

            StartGUI = true;
            CalledBySetup = false;
            SilentRun = true;
            alreadyActivationFile = false;
            ShowError = false;
            OnlineAutoActivation = false;
            ForceReactivation = false;
            ForceSilent = false;

            ActivationViewModel context = new ActivationViewModel();
            DataContext = context;

            IsTrial = false;
            ProductName = string.Empty;
            CalledFromLicMngmtChange = false;
        }//end

        /// <summary>
        /// The hook can only be added once the window handle exists, which is guaranteed by the
        /// time OnSourceInitialized runs.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            HwndSource mainWindowPresentationSource = ((HwndSource)HwndSource.FromVisual(this));
            mainWindowPresentationSource.AddHook(WndProc);
        }//end

        /// <summary>
        /// Handles the three registered messages and always returns IntPtr.Zero. It sets handled
        /// only for the activate message, so the others still reach default processing.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam,
                                   ref bool handled)
        {
            //check if a silent instance is running 
            if (msg == WM_ACTIVATE_WINDOW && MainWindow.SilentRun == false)
            {
                // The search by this window's title only confirms a match. The window that is
                // restored and brought forward is hwnd itself.
                int res = FindWindow(null, Title);
                //get a handle to the running window
                if (res > 0)
                {
                    if (MessageHelper.IsIconic(hwnd) != 0)
                        MessageHelper.OpenIcon(hwnd);
                    //bring it to foreground
                    SetForegroundWindow(hwnd);
                }
                handled = true;
            }//end
            else if (WM_SEND_TELEMETRY != 0 && msg == WM_SEND_TELEMETRY)
            {
                // message to change telemetry global variable
                controlsManagement.SetSendingFlag((int)wParam == 1 ? true : false);
                if ((int)wParam == 1)
                {
                    // message to add controls events handler after send telemetry option is changed
                    controlsManagement.AddWindowEventHandlers(this, true);
                }

            }
            else if (WM_SHOW_EXISTING != 0 && msg == WM_SHOW_EXISTING)
            {
                int res = FindWindow(null, Title);
                //get a handle to the running window
                if (res > 0)
                {
                    if (MessageHelper.IsIconic(hwnd) != 0)
                        MessageHelper.OpenIcon(hwnd);
                    //bring it to foreground
                    SetForegroundWindow(hwnd);
                }
                Activate();
            }//end
            return IntPtr.Zero;
        }//end

        /// <summary>
        /// Reads the OEM's .ctm file as UTF-16, requires the "NCTM#01" prefix, decrypts the rest
        /// and parses its key=value lines into fields. A wrong header returns false but still runs
        /// the telemetry setup. A missing file throws from ReadAllText.
        /// </summary>
        private bool LoadCTMData()
        {
            bool returnFlag = true;

            // Built from a fixed folder literal instead of Constants.COMPANY and ProductName,
            // because ProductName is only known after this file has been read.
            string path = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Prilaria\\novaPDF " + MainWindow.MajorVersion + "\\" + (DataContext as ActivationViewModel).Oem + "\\" + (DataContext as ActivationViewModel).Oem + ".ctm";

            string remCTMFile = System.IO.File.ReadAllText(path, System.Text.Encoding.Unicode);

            if (remCTMFile.StartsWith("NCTM#"))
            {
                //CTM file of version 1.0
                if (remCTMFile.StartsWith("NCTM#01"))
                {
                    //remove header saying that this is version 1
                    remCTMFile = remCTMFile.Substring(7);

                    remCTMFile = NovaCryptUtil.DecryptString(remCTMFile, NovaCryptUtil.FILE_ENCRYPTION_PASSWORD);

                    //split file into lines
                    string[] splitDataset = remCTMFile.Split('\n');

                    foreach (string s in splitDataset)
                    {
                        if (s.Contains('='))
                        {
                            string[] properties = s.Split('=');
                            string prop = properties[0].Trim();
                            string value = properties[1].Trim();

                            // Joins back any '=' inside the value: "CAE=a=b=c" gives the key CAE
                            // and the value "a=b=c". Only the first part of the value is trimmed.
                            if (properties.Length > 2)
                                for (int i = 2; i < properties.Length; i++)
                                {
                                    value += '=' + properties[i];
                                }

                            if (prop == "CPN")//CTM_PRODNAME
                            {
                                MainWindow.ProductName = value;
                                continue;
                            }
                            if (prop == "CBN")//CTM_BUYCAPTION
                            {
                                buyNowLink = value;
                                continue;
                            }
                            if (prop == "CBL")//CTM_BUYLINK
                            {
                                buyMoreLink = value;
                                continue;
                            }
                            if (prop == "CLU")//CTM_UPGRADEPRO
                            {
                                upgradeProURL = value;
                                continue;
                            }
                            if (prop == "CDL")//CTM_DEACTIVATIONLINK
                            {
                                manualDeactivationURL = value;
                                continue;
                            }
                            if (prop == "CAE")//CTM_ACTIVATIONEMAIL
                            {
                                manualActivationEmail = value;
                                continue;
                            }
                            if (prop == "CRL")//CTM_REGISTERLINK
                            {
                                registerOnlineLink = value;
                                continue;
                            }
                            if (prop == "CWL")//CTM_WEBSERVICELINK
                            {
                                try
                                {
                                    //take only the url without service file name                                        
                                    (DataContext as ActivationViewModel).WebServiceURL = value.Substring(0, value.LastIndexOf('/'));
                                }
                                catch { }
                                continue;
                            }
                            // Keys not matched by any branch are ignored, and a key that appears
                            // again overwrites the earlier value.
                            if (prop == "CBC") { MainWindow.buyButtonCaption = value; continue; }
                            if (prop == "CUC") { MainWindow.upgradeButtonCaption = value; continue; }
                            if (prop == "CMD") { MainWindow.magazineDescription = value; continue; }
                            if (prop == "CPP") { (DataContext as ActivationViewModel).PrivacyPolicyURL = value; continue; }
                            if (prop == "CAU") { annLink = value; continue; }
                            if (prop == "CUL") { upgradeURL = value; continue; }
                            if (prop == "CAD") { addExtraLicenses = value; continue; }
                        }
                    }
                }
                else
                {
                    ServiceClient.Utils.WriteLog(LogMonitor.LogModules, LogMonitor.ModuleID, LogMonitor.IsEnabled, ServiceClient.Utils.LogClient, Path.GetFileName(new StackFrame(true).GetFileName()), new StackFrame(true).GetFileLineNumber(), "ERROR", "LoadCTMData: Invalid CTM file version (content does not starts with NCTM#01)");
                    returnFlag = false;
                }
            }
            else
            {
                ServiceClient.Utils.WriteLog(LogMonitor.LogModules, LogMonitor.ModuleID, LogMonitor.IsEnabled, ServiceClient.Utils.LogClient, Path.GetFileName(new StackFrame(true).GetFileName()), new StackFrame(true).GetFileLineNumber(), "ERROR", "LoadCTMData: Invalid CTM file version (content does not starts with NCTM#)");
                returnFlag = false;
            }

            // controlsManagement is static, so the telemetry setup runs once per process. The
            // message name is built from the Oem id.
            if (controlsManagement == null)
            {
                WM_SEND_TELEMETRY = MessageHelper.RegisterWindowMessage((DataContext as ActivationViewModel).Oem + "SendTelemetry");
                isAppLoading = false;
                // initialize controls telemetry objects and manage the feature
                controlsManagement = new ControlsManagement(this, (UtilOps.GetKey((DataContext as ActivationViewModel).Oem,
                                                                "KST") == "1"
                                                                ? true : false), true);
                controlsManagement.AddWindowEventHandlers(this, true);
            }

            return returnFlag;
        }//end        

        /// <summary>
        /// Opens the help file at the topic given by helpId. The overload below takes an explicit
        /// topic id.
        /// </summary>
        public static void OpenHelp()
        {
            System.Windows.Forms.Help.ShowHelp(null, HelpFile, System.Windows.Forms.HelpNavigator.TopicId, helpId.ToString());
        }

        public static void OpenHelp(int id)
        {
            System.Windows.Forms.Help.ShowHelp(null, HelpFile, System.Windows.Forms.HelpNavigator.TopicId, id.ToString());
        }

        /// <summary>
        /// Static string holding the entry assembly's major version. Both constructors set it, and
        /// it is used in every product path and registry path.
        /// </summary>
        public static string MajorVersion;
        private int currentQuantity;
        private string ctmFilePath;
        private string upgradeURL;
        private string addExtraLicenses;
        public bool ErrorReactivation;
        private string activatedProductKey;
    }//end class
}//end namespace
