/*
 * Shows an About window with product, license, edition and operating-system details, and hosts the
 * buttons that activate, deactivate, reactivate, register online or switch to trial. The
 * constructor fixes which panels show, using the static IsClientPrinter flag, and fills the OS and
 * printer-driver text. LoadData must then be called: it asks the WAF service for manual-activation
 * and reactivation state, calls LoadLicenseData to read the .lic and .act key files, calls
 * LoadCTMData to decrypt the .ctm branding file, and calls GetCFGData for OEM or SDK builds.
 * Almost every displayed value is a property that raises PropertyChanged, so XAML bindings refresh
 * once LoadData(false) sets the DataContext. Each action button runs a window from the activation
 * or deactivation library and then calls LoadData(false) again to redraw.
 */
using System;
using System.Collections.Generic;
using Ops;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.IO;
using LayoutEditor;
using Microsoft.Win32;
using System.Diagnostics;
using ActivationClientLibrary;
using System.Management;
using System.Xml;
using System.Security.Cryptography;
using System.Net;
using DeactivationClientLibrary;
using System.ComponentModel;
using ServiceClient;
using System.IO.Compression;
using CryptUtil;

namespace ProfileManager
{
    /// <summary>
    /// Interaction logic for AboutWindow.xaml
    /// </summary>
    public partial class AboutWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Backing fields for the bindable properties below. Most are written only through their
        /// property setters, so bindings get notified; OEMSiteLink is also assigned directly by
        /// LoadCTMData.
        /// </summary>
        private string oemCopyright;
        private string altCopyright;
        private string productName;
        private string clientText;
        private string oemProductVersion;
        /// <summary>
        /// Read by SiteLink_Click as the target to open. The lower-case property oemSiteLink wraps
        /// it, but LoadCTMData writes this field directly for the CLK entry, which skips that
        /// setter's notification.
        /// </summary>
        private string OEMSiteLink;
        private string oemSiteLinkName;
        private string edition;
        private string licenseCount;
        private string licensedTo;
        private string licensedUse;
        private string licensedSector;
        private string licenseKey;
        private string sdkApplication;
        private string sdkCompany;
        private string oemApplication;
        private string oemCompany;
        /// <summary>
        /// The four edition flags below are reset to false at the start of every LoadData.
        /// LoadCTMData sets them again from the decrypted .ctm entries.
        /// </summary>
        private bool isSDKVersion;
        private bool isOEMVersion;
        private bool isTrial;
        private bool isFreeware;
        private bool isMagazineEdition;
        /// <summary>
        /// Set only on the trial branch of LoadLicenseData, according to whether the server's
        /// expiration date has already passed.
        /// </summary>
        private bool isTrialExpired;
        private bool registerOnline;
        private string registerOnlineLink;
        /// <summary>
        /// Set by LoadData from the WAF service before LoadLicenseData runs, because
        /// LoadLicenseData reads it to decide whether to show the manual-activation warning.
        /// </summary>
        private bool manualActivationStarted;
        private bool showManualExpired;
        /// <summary>
        /// Filled from the service only when a manual activation has started. Otherwise it keeps
        /// its previous value, or DateTime.MinValue on the first load.
        /// </summary>
        private DateTime manualActivationStartDate;
        private string extraText;
        private string expiresOn;
        private bool hasExpirationDate;
        /// <summary>
        /// Starts at None and is recomputed on each LoadData call, from the service's reactivation
        /// start date and the local activation file.
        /// </summary>
        private ReactivationStatusType reactivationStatus;
        private string computerCode;
        private bool hasReactivation;
        private bool isRemote;
        /// <summary>
        /// Numeric form of the KLT license key. LoadLicenseData treats values 1 to 3 as area
        /// licenses and shows their area name instead of a seat count.
        /// </summary>
        private int licenseType;
        private bool rebranded;
        /// <summary>
        /// Shows only the major and minor parts of the entry assembly's version. For example, a
        /// version A.B.C.D yields "A.B".
        /// </summary>
        public string Version => Assembly.GetEntryAssembly().GetName().Version.Major + "." + Assembly.GetEntryAssembly().GetName().Version.Minor;
        /// <summary>
        /// The entry assembly's build number with one space on each side, so the markup can place
        /// it between other text without extra padding.
        /// </summary>
        public string BuildNr => " " + Assembly.GetEntryAssembly().GetName().Version.Build + " ";
        /// <summary>
        /// Set from the CMI entry of the .ctm file. All file paths and service calls in this class
        /// use App.OEMID, not this property.
        /// </summary>
        public string OEMID { get; set; }
        /// <summary>
        /// Filled by the constructor with a leading space and a trailing ")", so the markup must
        /// supply the text that comes before it.
        /// </summary>
        public string PrinterDriverVersion { get; set; }
        /// <summary>
        /// Like the other wrapper properties here, the setter does not compare the old and new
        /// values. Every assignment raises PropertyChanged, even when the value is unchanged.
        /// </summary>
        public string OEMCopyright
        {
            get
            {
                return oemCopyright;
            }
            set
            {
                oemCopyright = value;
                OnPropertyChanged("OEMCopyright");
            }
        }
        public string AltCopyright
        {
            get
            {
                return altCopyright;
            }
            set
            {
                altCopyright = value;
                OnPropertyChanged("AltCopyright");
            }
        }
        public string ProductName
        {
            get
            {
                return productName;
            }
            set
            {
                productName = value;
                OnPropertyChanged("ProductName");
            }
        }
        public string ClientText
        {
            get
            {
                return clientText;
            }
            set
            {
                clientText = value;
                OnPropertyChanged("ClientText");
            }
        }
        public string OEMProductVersion
        {
            get
            {
                return oemProductVersion;
            }
            set
            {
                oemProductVersion = value;
                OnPropertyChanged("OEMProductVersion");
            }
        }
        /// <summary>
        /// This lower-case property reads and writes the capitalised field, and raises its
        /// notification under the name "OEMSiteLink".
        /// </summary>
        public string oemSiteLink
        {
            get
            {
                return OEMSiteLink;
            }
            set
            {
                OEMSiteLink = value;
                OnPropertyChanged("OEMSiteLink");
            }
        }
        public string OEMSiteLinkName
        {
            get
            {
                return oemSiteLinkName;
            }
            set
            {
                oemSiteLinkName = value;
                OnPropertyChanged("OEMSiteLinkName");
            }
        }
        public string Edition
        {
            get
            {
                return edition;
            }
            set
            {
                edition = value;
                OnPropertyChanged("Edition");
            }
        }
        public string LicenseCount
        {
            get
            {
                return licenseCount;
            }
            set
            {
                licenseCount = value;
                OnPropertyChanged("LicenseCount");
            }
        }
        public string LicensedTo
        {
            get
            {
                return licensedTo;
            }
            set
            {
                licensedTo = value;
                OnPropertyChanged("LicensedTo");
            }
        }
        /// <summary>
        /// Backed by licensedUse. LoadLicenseData fills it from the KLU key, with a leading space
        /// for display.
        /// </summary>
        public string LicenseUse
        {
            get
            {
                return licensedUse;
            }
            set
            {
                licensedUse = value;
                OnPropertyChanged("LicenseUse");
            }
        }
        public string LicensedSector
        {
            get
            {
                return licensedSector;
            }
            set
            {
                licensedSector = value;
                OnPropertyChanged("LicensedSector");
            }
        }
        public string LicenseKey
        {
            get
            {
                return licenseKey;
            }
            set
            {
                licenseKey = value;
                OnPropertyChanged("LicenseKey");
            }
        }
        public string SDKApplication
        {
            get
            {
                return sdkApplication;
            }
            set
            {
                sdkApplication = value;
                OnPropertyChanged("SDKApplication");
            }
        }
        public string SDKCompany
        {
            get
            {
                return sdkCompany;
            }
            set
            {
                sdkCompany = value;
                OnPropertyChanged("SDKCompany");
            }
        }
        public string OEMApplication
        {
            get
            {
                return oemApplication;
            }
            set
            {
                oemApplication = value;
                OnPropertyChanged("OEMApplication");
            }
        }
        public string OEMCompany
        {
            get
            {
                return oemCompany;
            }
            set
            {
                oemCompany = value;
                OnPropertyChanged("OEMCompany");
            }
        }
        public bool IsSDKVersion
        {
            get
            {
                return isSDKVersion;
            }
            set
            {
                isSDKVersion = value;
                OnPropertyChanged("IsSDKVersion");
            }
        }
        public bool IsOEMVersion
        {
            get
            {
                return isOEMVersion;
            }
            set
            {
                isOEMVersion = value;
                OnPropertyChanged("IsOEMVersion");
            }
        }
        public bool IsTrial
        {
            get
            {
                return isTrial;
            }
            set
            {
                isTrial = value;
                OnPropertyChanged("IsTrial");
            }
        }
        public bool IsFreeware
        {
            get
            {
                return isFreeware;
            }
            set
            {
                isFreeware = value;
                OnPropertyChanged("IsFreeware");
            }
        }
        public bool IsMagazineEdition
        {
            get
            {
                return isMagazineEdition;
            }
            set
            {
                isMagazineEdition = value;
                OnPropertyChanged("IsMagazineEdition");
            }
        }
        public bool IsTrialExpired
        {
            get
            {
                return isTrialExpired;
            }
            set
            {
                isTrialExpired = value;
                OnPropertyChanged("IsTrialExpired");
            }
        }
        public bool RegisterOnline
        {
            get
            {
                return registerOnline;
            }
            set
            {
                registerOnline = value;
                OnPropertyChanged("RegisterOnline");
            }
        }
        public string RegisterOnlineLink
        {
            get
            {
                return registerOnlineLink;
            }
            set
            {
                registerOnlineLink = value;
                OnPropertyChanged("RegisterOnlineLink");
            }
        }
        public bool ManualActivationStarted
        {
            get
            {
                return manualActivationStarted;
            }
            set
            {
                manualActivationStarted = value;
                OnPropertyChanged("ManualActivationStarted");
            }
        }
        /// <summary>
        /// Backed by showManualExpired. LoadLicenseData sets it to true only when a manual
        /// activation was started at least seven days ago and the activation file is missing or
        /// holds a different StickerCode from the license's KLK.
        /// </summary>
        public bool ManualActivationExpired
        {
            get
            {
                return showManualExpired;
            }
            set
            {
                showManualExpired = value;
                OnPropertyChanged("ManualActivationExpired");
            }
        }
        /// <summary>
        /// Comes from GetManualActivationStartDate on the service, and is only refreshed when
        /// IsManualActivationStarted reports true.
        /// </summary>
        public DateTime ManualActivationStartDate
        {
            get
            {
                return manualActivationStartDate;
            }
            set
            {
                manualActivationStartDate = value;
                OnPropertyChanged("ManualActivationStartDate");
            }
        }
        public string ExtraText
        {
            get
            {
                return extraText;
            }
            set
            {
                extraText = value;
                OnPropertyChanged("ExtraText");
            }
        }
        /// <summary>
        /// LoadLicenseData briefly holds the raw KED file-time text here, then replaces it with a
        /// formatted short date. Observers may therefore see two notifications in a row.
        /// </summary>
        public string ExpiresOn
        {
            get
            {
                return expiresOn;
            }
            set
            {
                expiresOn = value;
                OnPropertyChanged("ExpiresOn");
            }
        }
        public bool HasExpirationDate
        {
            get
            {
                return hasExpirationDate;
            }
            set
            {
                hasExpirationDate = value;
                OnPropertyChanged("HasExpirationDate");
            }
        }
        /// <summary>
        /// None, Needed or Started, as worked out in LoadData. The constructor forces None so that
        /// no reactivation prompt shows before data is loaded.
        /// </summary>
        public ReactivationStatusType ReactivationStatus
        {
            get
            {
                return reactivationStatus;
            }
            set
            {
                reactivationStatus = value;
                OnPropertyChanged("ReactivationStatus");
            }
        }
        public string ComputerCode
        {
            get
            {
                return computerCode;
            }
            set
            {
                computerCode = value;
                OnPropertyChanged("ComputerCode");
            }
        }
        public bool HasReactivation
        {
            get
            {
                return hasReactivation;
            }
            set
            {
                hasReactivation = value;
                OnPropertyChanged("HasReactivation");
            }
        }
        public bool IsRemote
        {
            get
            {
                return isRemote;
            }
            set
            {
                isRemote = value;
                OnPropertyChanged("IsRemote");
            }
        }
        /// <summary>
        /// Parsed by Convert.ToInt32 inside a try in LoadLicenseData. If the KLT text is not
        /// numeric, this keeps its previous value and the exception is only logged.
        /// </summary>
        public int LicenseType
        {
            get
            {
                return licenseType;
            }
            set
            {
                licenseType = value;
                OnPropertyChanged("LicenseType");
            }
        }
        public bool Rebranded
        {
            get
            {
                return rebranded;
            }
            set
            {
                rebranded = value;
                OnPropertyChanged("Rebranded");
            }
        }
        /// <summary>
        /// Must be set before the window is built, because the constructor reads it to choose
        /// between the client message and the license panels. It also selects the .ctm path in
        /// LoadCTMData and makes LoadLicenseData skip nearly all license reading.
        /// </summary>
        public static bool IsClientPrinter = false;
        /// <summary>
        /// Static, so it is shared by every instance. Window_Closing resets it to false.
        /// </summary>
        public static bool IsOpened = false;
        /// <summary>
        /// Taken from the CDL entry of the .ctm file and handed to the deactivation view model in
        /// DeactivateButton_Click.
        /// </summary>
        public string ManualDeactivationURL { get; set; }
        /// <summary>
        /// Taken from the CAE entry of the .ctm file and passed to the deactivation view model
        /// together with ManualDeactivationURL.
        /// </summary>
        public string ManualActivationEmail { get; set; }

        /// <summary>
        /// Builds the window but loads no license data. A caller must run LoadData afterwards, and
        /// LoadData is what sets the DataContext, so these early property assignments only store
        /// values.
        /// </summary>
        public AboutWindow(string computerCode, ImageSource icon)
        {
            // Has to run before any named element is touched, because it creates the labels and
            // panels used below.
            InitializeComponent();
            // Stored through the property. No binding sees it until LoadData sets the DataContext.
            this.ComputerCode = computerCode;

            //start with false - so warning text will not display if not needed -> in LoadLicenseData those will be set for real
            this.ManualActivationStarted = false;
            this.ManualActivationExpired = false;
            this.ReactivationStatus = ReactivationStatusType.None;

            //for client printer show only client message and no license related info
            if (IsClientPrinter)
            {
                ContactAdm.Visibility = Visibility.Visible;
                ClientTextLabel.Visibility = Visibility.Visible;
                RegistrationInfo.Visibility = Visibility.Collapsed;
                EditionStackPanel.Visibility = Visibility.Collapsed;
            }
            else //in all other cases show license info and not client message
            {
                ContactAdm.Visibility = Visibility.Collapsed;
                ClientTextLabel.Visibility = Visibility.Collapsed;
                RegistrationInfo.Visibility = Visibility.Visible;
                EditionStackPanel.Visibility = Visibility.Visible;
            }

            // Writes the operating-system description straight into the AboutOSName label.
            // Failures are logged inside GetOSInfo and do not stop construction.
            GetOSInfo();
            this.Title = (string)App._resources["MainWindowTitle"];
            // Builds the driver executable path under the system spool drivers folder. The folder
            // is x64 on a 64-bit OS and w32x86 otherwise, followed by the version subfolder 3.
            string printerPath = Environment.SystemDirectory + "\\spool\\drivers\\" + (Environment.Is64BitOperatingSystem ? "x64" : "w32x86") + (@"\3\novacl8.exe");
            // FileVersionInfo.GetVersionInfo throws FileNotFoundException when the file is absent,
            // so this constructor expects the driver to be installed.
            FileVersionInfo info = FileVersionInfo.GetVersionInfo(printerPath);
            // The FileVersion string gets a leading space and a closing parenthesis to fit the
            // label text around it.
            PrinterDriverVersion = " " + info.FileVersion + ")";
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            this.Icon = icon;
        }

        /// <summary>
        /// Queries WMI for the operating system and writes a one-line description to AboutOSName.
        /// It holds the caption, service pack, version number and an x64/x86 marker.
        /// </summary>
        private void GetOSInfo()
        {
            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_OperatingSystem"))
                using (ManagementObjectCollection operatingSystems = searcher.Get())
                foreach (ManagementObject os in operatingSystems)
                {
                    // The caption is trimmed and then has "Microsoft" and "(R)" removed. This can
                    // leave extra spaces, which the Trim on the assignment below removes.
                    string caption = os["Caption"].ToString().Trim();
                    caption = caption.Replace("Microsoft", "");
                    caption = caption.Replace("(R)", "");
                    // If the lower-cased caption contains any of these SKU words, " Edition" is
                    // appended unless the word "edition" is already there. For example, " Windows
                    // 7 Professional" becomes "Windows 7 Professional Edition" after the final
                    // Trim.
                    if (caption.ToLower().Contains("business") || caption.ToLower().Contains("server") || caption.ToLower().Contains("enterprise") || caption.ToLower().Contains("home") || caption.ToLower().Contains("basic") || caption.ToLower().Contains("premium") || caption.ToLower().Contains("standard") || caption.ToLower().Contains("starter") || caption.ToLower().Contains("storage") || caption.ToLower().Contains("express") || caption.ToLower().Contains("workgroup") || caption.ToLower().Contains("ultimate") || caption.ToLower().Contains("professional") || caption.ToLower().Contains("center"))
                    {
                        if (!caption.ToLower().Contains("edition"))
                        {
                            caption = caption + " Edition";
                        }
                    }
                    else if (caption.ToLower().Contains("edition"))
                    {
                        // A caption with none of the SKU words loses its first "edition", 7
                        // characters removed at the position found in the lower-cased copy. This
                        // relies on lower-casing keeping the string's length.
                        caption = caption.Remove(caption.ToLower().IndexOf("edition"), 7);
                    }
                    AboutOSName.Content = caption.Trim();

                    // Only a service-pack major version above zero adds " (SP n)". Zero gives just
                    // " - Version: " before the version number.
                    int spMajor = Convert.ToInt32(os["ServicePackMajorVersion"].ToString());
                    if (spMajor > 0)
                    {
                        AboutOSName.Content += " (SP " + os["ServicePackMajorVersion"].ToString() + ") - Version: ";
                    }
                    else
                    {
                        AboutOSName.Content += " - Version: ";
                    }
                    AboutOSName.Content += os["Version"].ToString();
                    // Takes the text before the first dot as the major version, so "6.1.7601"
                    // gives 6. A version string with no dot makes Substring throw, and the catch
                    // below logs that.
                    int versionMajor = Convert.ToInt32(os["Version"].ToString().Substring(0, (os["Version"].ToString().IndexOf('.'))));
                    // For major version 6 and above, the architecture comes from OSArchitecture.
                    // For lower versions, it comes from the SystemType of each
                    // Win32_ComputerSystem instance, which is looked up through a second WMI
                    // query.
                    if (versionMajor >= 6)
                    {
                        AboutOSName.Content += (os["OSArchitecture"].ToString().Contains("64") ? " (x64)" : " (x86)");
                    }
                    else
                    {
                        using (ManagementObjectSearcher systemTypeSearcher = new ManagementObjectSearcher("SELECT * FROM Win32_ComputerSystem"))
                        using (ManagementObjectCollection computerSystems = systemTypeSearcher.Get())
                        foreach (ManagementObject computerSystem in computerSystems)
                        {
                            AboutOSName.Content += (computerSystem["SystemType"].ToString().Contains("64") ? " (x64)" : " (x86)");
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                // Any WMI or parsing failure is only logged. Whatever was already appended to
                // AboutOSName stays visible.
                Utils.WriteLog(Utils.LogClient, Path.GetFileName(new System.Diagnostics.StackFrame(true).GetFileName()), new System.Diagnostics.StackFrame(true).GetFileLineNumber(), "ERROR", "GetOSInfo: Error reading system indo - " + ex.Message);
            }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged with the given name. When nothing has subscribed yet, as before
        /// the DataContext is set, the call does nothing.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        /// <summary>
        /// Reads license keys from the .lic file and, where present, the .act file, and fills the
        /// license properties and trial/expiry labels. LoadData calls it after setting
        /// ManualActivationStarted and before LoadCTMData, which depends on the IsTrial value set
        /// here.
        /// </summary>
        private void LoadLicenseData()
        {
            string licensePath = string.Empty;
            // In remote mode the license file sits directly in FilesPath, with a separator added
            // here. Locally it is in a subfolder named after the OEM id, which assumes FilesPath
            // already ends with a separator.
            if (App.Remote)
            {
                licensePath = App.FilesPath + @"\" + App.OEMID + ".lic";
                IsRemote = true;
            }
            else
            {
                licensePath = App.FilesPath + App.OEMID + "\\" + App.OEMID + ".lic";
                IsRemote = false;
            }
            // The trial, reactivation and freeware flags are read even for a client printer,
            // before the IsClientPrinter check below.
            string trial = App.GetKey("KTR", licensePath);
            IsTrial = (trial == "1");
            string reactivation = App.GetKey("KOV", licensePath);
            HasReactivation = (reactivation == "1");
            IsFreeware = (App.GetKey("KLT", licensePath) == "7");
            // Cleared so that a client-printer reload, which returns early, shows no name or date
            // left over from an earlier load.
            LicensedTo = null;
            ExpiresOn = null;
            // The activation path is the license path with everything from the first ".lic"
            // replaced by ".act". For example, "...\X\X.lic" becomes "...\X\X.act".
            string activationPath = licensePath.Substring(0, licensePath.IndexOf(".lic")) + ".act";

            if (!IsClientPrinter)
            {
                // These values get a leading space so they sit next to their captions in the
                // markup. A missing key shows as just the space.
                Edition = " " + App.GetKey("KEN", licensePath);
                LicenseUse = " " + App.GetKey("KLU", licensePath);
                LicensedSector = " " + App.GetKey("KLS", licensePath);
                LicenseKey = " " + App.GetKey("KLK", licensePath);
                string licenseType = App.GetKey("KLT", licensePath);

                LicensedTo = null;
                // The registered name comes only from the activation file. Without that file it
                // stays null.
                if (File.Exists(activationPath))
                {
                    LicensedTo = " " + App.GetKey("RegistrationName", activationPath);
                }

                try
                {
                    // If KLT is empty or not a number, this throws. The catch then skips the
                    // partial-key and license-count updates below, which keep their earlier state.
                    LicenseType = Convert.ToInt32(licenseType);

                    // The "partial license key" note shows when there is no reactivation flag or
                    // when the license is an area type from 1 to 3.
                    if (!HasReactivation || (LicenseType >= 1 && LicenseType <= 3))
                    {
                        PartialLicenseKeyLabel.Visibility = Visibility.Visible;
                        PartialLicenseKeyLabel.Content = "(" + App._resources["PartialLicenseKey"].ToString() + ")";
                    }
                    else
                    {
                        PartialLicenseKeyLabel.Visibility = Visibility.Collapsed;
                    }

                    // Area licenses show an area name instead of a seat count. For example, type 2
                    // yields " <LicenseCount> - <AreaLabel>: Country", built from the two resource
                    // strings.
                    if (LicenseType >= 1 && LicenseType <= 3)
                    {
                        string location = string.Empty;
                        switch (LicenseType)
                        {
                            case 1:
                                location = "Site";
                                break;
                            case 2:
                                location = "Country";
                                break;
                            case 3:
                                location = "Worldwide";
                                break;
                        }

                        LicenseCount = " " + App._resources["LicenseCount"] + " - " + App._resources["AreaLabel"] + ": " + location;
                    }
                    else
                    {
                        // For other types, the quantity comes from the activation file when it
                        // exists. Otherwise it falls back to KLC in the license file. Either may
                        // later be overwritten by a CVB entry in LoadCTMData.
                        if (File.Exists(activationPath))
                        {
                            LicenseCount = " " + App.GetKey("Quantity", activationPath);
                        }
                        else
                        {
                            LicenseCount = " " + App.GetKey("KLC", licensePath);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Utils.WriteLog(Utils.LogClient, Path.GetFileName(new System.Diagnostics.StackFrame(true).GetFileName()), new System.Diagnostics.StackFrame(true).GetFileLineNumber(), "ERROR", "LoadLicenseData: Error reading activation data - " + ex.Message);
                }

                // Trial licenses get their expiration date from the WAF service, not from the
                // license file, and the non-trial panel is hidden.
                if (IsTrial)
                {
                    //load from server trial data
                    ServiceClient.WAFService.WAFServiceContractClient client = new ServiceClient.WAFService.WAFServiceContractClient("BasicHttpBinding_WAFServiceContract", App.RemoteAddress);

                    ManualActivationStarted = false;
                    ManualExpiredLabel.Visibility = Visibility.Collapsed;
                    ExpirationLabel.Content = App._resources["ExpiresInMessage"];

                    DateTime expirationDate = client.GetExpirationDate(App.OEMID);

                    // DateTime.MinValue from the service means there is no expiration date to
                    // show, so only the days label is hidden.
                    if (expirationDate != DateTime.MinValue)
                    {
                        TimeSpan expirationInterval = expirationDate.Subtract(DateTime.Now);
                        // A leading "-" in the TimeSpan text means the expiration date is already
                        // past. The remaining whole days are formatted with two digits, so 5 days
                        // and 3 hours shows "05".
                        if (!expirationInterval.ToString().StartsWith("-"))
                        {
                            ExpirationDaysLabel.Content = string.Format(App._resources["ExpirationDaysNumber"].ToString(), expirationInterval.Days.ToString("00"));
                            ExpirationDaysLabel.Content = " " + ExpirationDaysLabel.Content;
                            ExpiresOnLabel.Visibility = Visibility.Collapsed;
                            IsTrialExpired = false;
                        }
                        else
                        {
                            ExpirationDaysLabel.Content = null;
                            ExpirationDaysLabel.Visibility = Visibility.Collapsed;
                            ExpiresOnLabel.Visibility = Visibility.Collapsed;
                            // Once expired, the expired message is added after whatever text
                            // ExpiresOnLabel holds, and the day count is hidden.
                            ExpirationLabel.Content = ExpiresOnLabel.Content + " " + App._resources["ExpiredMessage"];
                            IsTrialExpired = true;
                        }
                    }
                    else
                    {
                        ExpirationDaysLabel.Content = null;
                        ExpirationDaysLabel.Visibility = Visibility.Collapsed;
                    }
                    notTrialStackPanel.Visibility = Visibility.Collapsed;
                }
                else
                {
                    // KED holds a Windows file time, in 100-nanosecond ticks since 1601 UTC.
                    // FromFileTimeUtc converts it, and it is shown as a short date in the current
                    // culture with a leading space. An empty key hides the expiry label.
                    ExpiresOn = App.GetKey("KED", licensePath);
                    if (ExpiresOn != null && ExpiresOn != string.Empty)
                    {
                        HasExpirationDate = true;
                        ExpiresOn = " " + DateTime.SpecifyKind(DateTime.FromFileTimeUtc(Convert.ToInt64(ExpiresOn)), DateTimeKind.Utc).ToShortDateString().ToString();
                    }
                    else
                    {
                        ExpiresOnLabel.Visibility = Visibility.Collapsed;
                    }

                    notTrialStackPanel.Visibility = Visibility.Visible;

                    // ManualActivationStarted and ManualActivationStartDate were filled by
                    // LoadData from the service just before this method ran.
                    if (ManualActivationStarted)
                    {
                        DateTime activationStarted = DateTime.Now;
                        // The difference is negative while now is before the start date plus seven
                        // days. So notExpired is true only once seven or more days have passed; a
                        // start on day 1 gives true from day 8 onwards.
                        bool notExpired = !activationStarted.Subtract(Convert.ToDateTime(ManualActivationStartDate).AddDays(7)).ToString().StartsWith("-");
                        if (notExpired)
                        {
                            // The warning shows when no activation file exists, or when the file's
                            // StickerCode differs from the license's KLK key.
                            if (!File.Exists(activationPath) || (File.Exists(activationPath) && App.GetKey("KLK", licensePath) != App.GetKey("StickerCode", activationPath)))
                            {
                                ManualActivationExpired = true;

                                //Visualize Manual Activation in case license expired 
                                ManualExpiredLabel.Visibility = Visibility.Visible;

                                // Only the missing-file case replaces the label text. For a
                                // mismatched StickerCode, the label keeps the content set in the
                                // markup.
                                if (!File.Exists(activationPath))   //license file written, but the activation failed (ex. PC was not online)
                                {
                                    ManualExpiredLabel.Content = App._resources["AboutActivation"].ToString();
                                }
                            }
                            else
                            {
                                ManualExpiredLabel.Visibility = Visibility.Collapsed;
                            }
                        }
                        else
                        {
                            ManualExpiredLabel.Visibility = Visibility.Collapsed;
                        }
                    }
                }
            }
            else
            {
                // For a client printer, only the trial, reactivation and freeware flags and the
                // cleared name and date come out of this method.
                return;
            }
        }

        /// <summary>
        /// Decrypts the .ctm file and copies its name=value entries into the branding and edition
        /// properties. It returns false and logs an error when the header is not "NCTM#01". A
        /// missing file makes ReadAllText throw, which is not caught here.
        /// </summary>
        private bool LoadCTMData()
        {
            bool result = true;
            string[] ctmLines;
            string ctm = string.Empty;

            if (IsClientPrinter)
            {
                // The file is read as UTF-16. A client printer reads it straight from FilesPath;
                // otherwise it is read from the OEM-id subfolder.
                ctm = File.ReadAllText((App.FilesPath + "\\" + App.OEMID + ".ctm"), System.Text.Encoding.Unicode);
            }
            else
            {
                ctm = File.ReadAllText((App.FilesPath + App.OEMID + "\\" + App.OEMID + ".ctm"), System.Text.Encoding.Unicode);
            }

            // There are two checks so the log can tell a file with no "NCTM#" prefix apart from
            // one with an unsupported version after the prefix.
            if (ctm.StartsWith("NCTM#"))
            {
                if (ctm.StartsWith("NCTM#01"))
                {
                    // Everything after the 7-character header is passed to the decryption helper
                    // with its fixed file password. The decrypted text is then split into lines.
                    string hexCtm = ctm.Substring("NCTM#01".Length);
                    ctm = NovaCryptUtil.DecryptString(hexCtm, NovaCryptUtil.FILE_ENCRYPTION_PASSWORD);
                    ctmLines = ctm.Split('\n');
                    foreach (var entry in ctmLines)
                    {
                        if (entry.Contains('='))
                        {
                            // Each entry is split at its first '=', so values may contain further
                            // '=' characters. Carriage returns and surrounding spaces are removed,
                            // and unknown names are ignored.
                            int pos = entry.IndexOf("=");
                            string name = entry.Substring(0, pos).Trim().Replace("\r", "").Replace("\n", "");
                            string value = entry.Substring(pos + 1, entry.Length - pos - 1).Trim().Replace("\r", "").Replace("\n", "");
                            switch (name)
                            {
                                case "CMI":
                                    OEMID = value;
                                    break;
                                case "CPN":
                                    ProductName = value;
                                    break;
                                case "CEK":
                                    IsSDKVersion = (value == "1");
                                    break;
                                case "CEO":
                                    IsOEMVersion = (value == "1");
                                    break;
                                case "CCT":
                                    ClientText = value;
                                    break;
                                case "CCP":
                                    OEMCopyright = value;
                                    break;
                                case "CAP":
                                    AltCopyright = value;
                                    break;
                                case "CVN":
                                    OEMProductVersion = value;
                                    break;
                                case "CLN":
                                    OEMSiteLinkName = value;
                                    break;
                                case "CLK":
                                    OEMSiteLink = value;
                                    break;
                                case "CVB":
                                    // This overwrites the LicenseCount that LoadLicenseData
                                    // computed just before.
                                    LicenseCount = value;
                                    break;
                                case "COR":
                                    // Depends on IsTrial, which LoadLicenseData set before this
                                    // method runs. If the order of those calls is reversed, trial
                                    // licenses could show the register-online option.
                                    RegisterOnline = (value == "1" && !IsTrial);
                                    break;
                                case "CRL":
                                    RegisterOnlineLink = value;
                                    break;
                                case "CDL":
                                    ManualDeactivationURL = value;
                                    break;
                                case "CAE":
                                    ManualActivationEmail = value;
                                    break;
                                case "CLF":
                                    IsMagazineEdition = (value == "1");
                                    break;
                                case "CET":
                                    // CET holds pieces separated by "||", with empty pieces
                                    // dropped. The first piece becomes ExtraText and each later
                                    // piece becomes a row with a text label and a link button.
                                    string[] splitted = null;
                                    try
                                    {
                                        splitted = value.Split(new string[] { "||" }, StringSplitOptions.RemoveEmptyEntries);
                                    }
                                    catch (Exception) { }

                                    if (splitted != null && splitted.Length > 0)
                                    {
                                        // The Links panel is cleared and the extra-text label put
                                        // back, so repeated loads do not add duplicate rows.
                                        Links.Children.Clear();
                                        ExtraText = splitted[0];
                                        Links.Children.Add(ExtraTextLabel);
                                        for (int i = 1; i < splitted.Length; i++)
                                        {
                                            // Each piece is split at its first "www": the text
                                            // before it goes in the label, and the rest goes on
                                            // the button. If there is no "www", IndexOf gives -1,
                                            // Math.Max turns that into 0, the label is empty and
                                            // the whole piece is on the button.
                                            int index = Math.Max(0, splitted[i].IndexOf("www"));
                                            StackPanel panel = new StackPanel();
                                            panel.Orientation = Orientation.Horizontal;
                                            Label label = new Label();
                                            label.Content = splitted[i].Substring(0, index);
                                            label.Padding = new Thickness(0);
                                            panel.Children.Add(label);
                                            Button button = new Button();
                                            button.Content = splitted[i].Substring(index);
                                            button.Style = FindResource("LinkButtonStyle") as Style;
                                            // Clicking the button opens the button's own content
                                            // through ProjectLinkButton_Click.
                                            button.Click += new RoutedEventHandler(ProjectLinkButton_Click);
                                            button.Padding = new Thickness(0);
                                            panel.Children.Add(button);
                                            Links.Children.Add(panel);
                                        }
                                    }
                                    break;
                                case "CLG":
                                    // CLG carries the logo as hex text, decoded two characters per
                                    // byte by StringToByteArray.
                                    byte[] imageByteArray = StringToByteArray(value);
                                    MemoryStream ms = new MemoryStream(imageByteArray);
                                    ms.Seek(0, System.IO.SeekOrigin.Begin);
                                    BitmapImage bi = new BitmapImage();
                                    bi.BeginInit();
                                    MemoryStream stream = new MemoryStream(imageByteArray);
                                    stream.Seek(0, System.IO.SeekOrigin.Begin);
                                    // A second stream is decoded once with System.Drawing and then
                                    // thrown away. This makes malformed image bytes throw here,
                                    // before the BitmapImage is finished.
                                    System.Drawing.Image drawingImage = System.Drawing.Image.FromStream(stream);
                                    drawingImage.Dispose();
                                    stream.Dispose();
                                    bi.StreamSource = ms;
                                    bi.EndInit();
                                    Image logoImage = new Image();
                                    logoImage.Source = bi;
                                    logoImage.Width = logoImage.Source.Width;
                                    logoImage.Height = logoImage.Source.Height;
                                    Viewbox box = new Viewbox();
                                    box.Child = logoImage;
                                    // The logo is laid out inside a Viewbox at the bitmap's own
                                    // size and rendered to a 72-DPI Pbgra32 bitmap. Layout has to
                                    // be forced with Measure, Arrange and UpdateLayout, because
                                    // the Viewbox is never added to the visual tree.
                                    box.Measure(new Size(bi.Width, bi.Height));
                                    box.Arrange(new Rect(0, 0, bi.Width, bi.Height));
                                    box.UpdateLayout();

                                    RenderTargetBitmap bmp = new RenderTargetBitmap((int)(bi.Width), (int)(bi.Height), 72, 72, PixelFormats.Pbgra32);

                                    bmp.Render(box);

                                    
                                    //get dpi scaling factor - see http://stackoverflow.com/questions/10326627/retina-display-and-wpf
                                    //and https://msdn.microsoft.com/en-us/library/system.windows.presentationsource.compositiontarget.aspx
                                    var dpiFactor = PresentationSource.FromVisual(Application.Current.MainWindow).CompositionTarget.TransformToDevice;
                                    // The main window's device transform gives the display scale
                                    // factors, for example 1.25 on both axes at 120 DPI. This
                                    // needs Application.Current.MainWindow to be presented on
                                    // screen, or FromVisual has no source to return.
                                    var transformDPI = new ScaleTransform(dpiFactor.M11, dpiFactor.M22);
                                    Image imageSource = new Image();
                                    imageSource.Source = bmp;
                                    imageSource.RenderTransform = transformDPI;

                                    imageSource.Width = logoImage.Width;
                                    imageSource.Height = logoImage.Height;
                                    // The logo area is fixed at 95 units high. The image is pushed
                                    // 100 units right and 18 units below the border's bottom edge.
                                    ImageBorder.Height = 95;
                                    ImageBorder.Child = imageSource;
                                    imageSource.VerticalAlignment = VerticalAlignment.Bottom;
                                    imageSource.HorizontalAlignment = HorizontalAlignment.Center;
                                    imageSource.Margin = new Thickness(100, 0, 0, -18);
                                    break;

                                case "CRB":
                                    Rebranded = (value == "1");
                                    break;
                            }

                        }
                    }
                }
                else
                {
                    Utils.WriteLog(Utils.LogClient, Path.GetFileName(new System.Diagnostics.StackFrame(true).GetFileName()), new System.Diagnostics.StackFrame(true).GetFileLineNumber(), "ERROR", "LoadCTMData: Invalid CTM file version (content does not starts with NCTM#01)");
                    result = false;
                }
            }
            else
            {
                Utils.WriteLog(Utils.LogClient, Path.GetFileName(new System.Diagnostics.StackFrame(true).GetFileName()), new System.Diagnostics.StackFrame(true).GetFileLineNumber(), "ERROR", "LoadCTMData: Invalid CTM file version (content does not starts with NCTM#)");
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Converts hex text to bytes by reading each two-character pair, so "0AFF" gives {0x0A,
        /// 0xFF}. Text of odd length makes the last Substring throw ArgumentOutOfRangeException.
        /// </summary>
        public static byte[] StringToByteArray(string hex)
        {
            return Enumerable.Range(0, hex.Length)
                             .Where(x => x % 2 == 0)
                             .Select(x => Convert.ToByte(hex.Substring(x, 2), 16))
                             .ToArray();
        }

        /// <summary>
        /// Reloads all license and branding data. It returns false only when the .ctm file is
        /// rejected. With onlyCheck set to true, it fills the properties but leaves the DataContext
        /// and edition texts alone.
        /// </summary>
        public bool LoadData(bool onlyCheck)
        {
            // Resets the edition flags so values from a previous load cannot carry over.
            // LoadLicenseData and LoadCTMData set them again.
            this.IsSDKVersion = false;
            this.IsOEMVersion = false;
            this.IsTrial = false;
            this.IsFreeware = false;
            this.IsMagazineEdition = false;

            // This path always uses the local OEM-id subfolder layout, even when App.Remote is
            // set.
            string activationPath = App.FilesPath + App.OEMID + "\\" + App.OEMID + ".act";

            ServiceClient.WAFService.WAFServiceContractClient client = new ServiceClient.WAFService.WAFServiceContractClient("BasicHttpBinding_WAFServiceContract", App.RemoteAddress);

            // Manual-activation state comes from the service. The start date is only fetched when
            // a manual activation has started.
            if (client.IsManualActivationStarted(App.OEMID))
            {
                ManualActivationStarted = true;
                ManualActivationStartDate = client.GetManualActivationStartDate(App.OEMID);
            }
            else
            {
                ManualActivationStarted = false;
            }

            ReactivationStatus = ReactivationStatusType.None;
            // DateTime.MinValue from the service means no reactivation has started.
            DateTime reactivationStarted = client.GetReactivationStartDate(App.OEMID);

            // A reactivation is only marked Needed for a valid, non-trial activation whose license
            // allows the periodic check. An empty KRC counts as allowed. The stored RecurrentCheck
            // file time must also be positive and earlier than now.
            if (File.Exists(activationPath) && reactivationStarted == DateTime.MinValue)
            {
                if (UtilOps.IsTrial(App.OEMID) == false && UtilOps.ValidActivationLicense(App.OEMID))
                {
                    string internetCheck = UtilOps.GetKey(App.OEMID, "KRC", FileType.LicenseFile);
                    //if not available, should be enabled by default
                    if (internetCheck == string.Empty || internetCheck == "1")
                    {
                        long recurrentCheckDate = Convert.ToInt64(UtilOps.GetKey(App.OEMID, "RecurrentCheck", FileType.ActivationFile));
                        if (recurrentCheckDate > 0)
                        {
                            DateTime recurrentCheck = DateTime.SpecifyKind(DateTime.FromFileTimeUtc(recurrentCheckDate), DateTimeKind.Utc);
                            if (recurrentCheck.CompareTo(DateTime.Now) < 0)
                            {
                                ReactivationStatus = ReactivationStatusType.Needed;
                            }
                        }
                    }
                }
            }
            else if (reactivationStarted != DateTime.MinValue)
            {
                ReactivationStatus = ReactivationStatusType.Started;
            }

            // The license is read before the .ctm file, because the CTM entry COR uses the IsTrial
            // value that LoadLicenseData sets.
            LoadLicenseData();

            // A rejected .ctm file stops the load before any UI text is set.
            if (!LoadCTMData())
            {
                return false;
            }

            // The .cfg file is read only for OEM or SDK builds, after the .ctm file, because
            // GetCFGData falls back on OEMSiteLinkName when the .ctm file left it empty.
            if (this.IsSDKVersion || this.IsOEMVersion)
            {
                GetCFGData();
            }

            if (!onlyCheck)
            {
                // Setting the DataContext makes every binding read the current property values at
                // once.
                AboutForm.DataContext = this;

                if (this.IsOEMVersion || this.IsSDKVersion)
                {
                    // When both flags are set, the OEM texts win and the SDK branch is skipped.
                    if (this.IsOEMVersion)
                    {
                        EditionMessage1.Content = new TextBlock { Text = string.Format(App._resources["OEMMessage1"].ToString(), ProductName), TextWrapping = TextWrapping.Wrap };
                        EditionApplication.Content = OEMApplication;
                        EditionCompany.Content = OEMCompany;
                        // Rebranded builds show a fixed resource message. Other builds format the
                        // second message with a fixed product name.
                        EditionMessage2.Content = new TextBlock { Text = (Rebranded ? App._resources["RebrandedMessage"].ToString() : string.Format(App._resources["OEMMessage2"].ToString(), "novaPDF")), TextWrapping = TextWrapping.Wrap };
                    }
                    else if (this.IsSDKVersion)
                    {
                        EditionMessage1.Content = new TextBlock { Text = string.Format(App._resources["SDKMessage1"].ToString(), ProductName), TextWrapping = TextWrapping.Wrap };
                        EditionApplication.Content = this.SDKApplication;
                        EditionCompany.Content = this.SDKCompany;
                        EditionMessage2.Content = new TextBlock { Text = (Rebranded ? App._resources["RebrandedMessage"].ToString() : string.Format(App._resources["SDKMessage2"].ToString(), "novaPDF")), TextWrapping = TextWrapping.Wrap };
                    }

                    CommonEditionMessage.Content = new TextBlock { Text = App._resources["OEMSDKMessage"].ToString(), TextWrapping = TextWrapping.Wrap };
                }
                else
                {
                    // Without OEM or SDK, the edition rows are hidden and the whole edition panel
                    // is collapsed.
                    EditionApplicationLabel.Visibility = Visibility.Hidden;
                    EditionCompanyLabel.Visibility = Visibility.Hidden;
                    EditionStackPanel.Visibility = Visibility.Collapsed;
                }

                RegisterOnlineButton.SetValue(MarginProperty, new Thickness(0, 0, 10, 0));
            }
            return true;
        }

        /// <summary>
        /// Reads the .cfg file and takes the application and company names for the current OEM or
        /// SDK edition. The folder depends on App.Remote, not on IsClientPrinter as in LoadCTMData.
        /// </summary>
        private void GetCFGData()
        {
            string[] cfgLines;
            string cfg = string.Empty;

            if (App.Remote)
            {
                cfg = File.ReadAllText((App.FilesPath + "\\" + App.OEMID + ".cfg"), System.Text.Encoding.Unicode);
            }
            else
            {
                cfg = File.ReadAllText((App.FilesPath + App.OEMID + "\\" + App.OEMID + ".cfg"), System.Text.Encoding.Unicode);
            }

            cfgLines = cfg.Split('\n');
            if (IsOEMVersion)
            {
                foreach (var entry in cfgLines)
                {
                    if (entry.Contains('='))
                    {
                        // Each value is the text between the first and second '='. Anything after
                        // a second '=' is dropped, and Trim removes the trailing carriage return.
                        string name = entry.Split('=')[0].Trim();
                        string value = entry.Split('=')[1].Trim();
                        switch (name)
                        {
                            case "OEMApplication":
                                OEMApplication = value;
                                break;
                            case "OEMCompany":
                                OEMCompany = value;
                                break;
                        }
                    }
                }
                // With no link name from the .ctm file, the default resource text is used.
                if (OEMSiteLinkName == null || OEMSiteLinkName == string.Empty)
                {
                    OEMSiteLinkName = App._resources["OEMSiteLink"].ToString();
                }
            }
            else if (IsSDKVersion)
            {
                foreach (var entry in cfgLines)
                {
                    if (entry.Contains('='))
                    {
                        string name = entry.Split('=')[0].Trim();
                        string value = entry.Split('=')[1].Trim();
                        switch (name)
                        {
                            case "SDKApplication":
                                SDKApplication = value;
                                break;
                            case "SDKCompany":
                                SDKCompany = value;
                                break;
                        }
                    }
                }
                if (OEMSiteLinkName == null || OEMSiteLinkName == string.Empty)
                {
                    OEMSiteLinkName = App._resources["OEMSiteLink"].ToString();
                }
            }
        }

        /// <summary>
        /// Opens the CLK target through the shell, so the system's default handler for that kind of
        /// address runs.
        /// </summary>
        private void SiteLink_Click(object sender, RoutedEventArgs e)
        {
            var process = new Process();
            process.StartInfo.UseShellExecute = true;
            string url = OEMSiteLink;
            process.StartInfo.FileName = url;
            process.Start();
        }

        /// <summary>
        /// Opens the activation library's window, tagged with this window as its source, either for
        /// manual activation from an XML file or for the normal activation dialog. It then reloads
        /// this window's data unless App.licenseFailed is set.
        /// </summary>
        private void ProductKey_Click(object sender, RoutedEventArgs e)
        {
            ActivationClientLibrary.MainWindow window = new ActivationClientLibrary.MainWindow("ProfileManagerProductKeyLink");

            // If another activation window already holds the single-instance lock, the new one is
            // closed and nothing else happens.
            if (window.SingleInstance)
            {
                ActivationViewModel viewmodel = window.DataContext as ActivationViewModel;
                viewmodel.Oem = App.OEMID;
                // The help file is expected under the common application-data folder, in a
                // subfolder named after the OEM id, as <oem>.chm.
                ActivationClientLibrary.MainWindow.HelpFile = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Prilaria\\novaPDF 8\\" + viewmodel.Oem + "\\" + viewmodel.Oem + ".chm";
                window.StartGUI = false;
                window.CalledBySetup = false;
                window.Client = new ServiceClient.WAFService.WAFServiceContractClient("BasicHttpBinding_WAFServiceContract", App.RemoteAddress);

                viewmodel.LoadCTMData(viewmodel.Oem);

                // A button showing the manual-activation resource skips the dialog. The user picks
                // the XML file, which goes straight to ManualActivationStep2.
                if ((sender as Button).Content == App._resources["ManualActivationMessage"])
                {
                    OpenFileDialog openFileDialog = new OpenFileDialog();
                    openFileDialog.CheckFileExists = true;
                    openFileDialog.DefaultExt = ".xml";
                    openFileDialog.Filter = "Applications (*.xml)|*.xml";
                    if (openFileDialog.ShowDialog() == true)
                    {
                        window.ManualActivationStep2(openFileDialog.FileName);
                    }
                }
                else
                {
                    // The normal path checks the current status, binds F1/Help to the library's
                    // help, and shows the activation window modally.
                    window.CheckStatus();
                    CommandManager.RegisterClassCommandBinding(typeof(ActivationClientLibrary.MainWindow), new CommandBinding(ApplicationCommands.Help, (x, y) => ActivationClientLibrary.MainWindow.OpenHelp()));
                    window.ShowDialog();
                }

                // The reload runs after the modal activation window or the manual step has
                // finished, so it sees the updated license files.
                if (!App.licenseFailed)
                {
                    LoadData(false);
                }
            }
            else
            {
                window.Close();
                return;
            }
        }
        /// <summary>
        /// Asks for confirmation and then deactivates, first handling a missing key or hardware id
        /// locally, then calling the online service. It deletes the local license and activation
        /// files and either falls back to a "Pro.lic" license or ends the process. It then releases
        /// the deactivation window's mutex and reloads.
        /// </summary>
        private void DeactivateButton_Click(object sender, RoutedEventArgs e)
        {
            DeactivationClientLibrary.MainWindow window = new DeactivationClientLibrary.MainWindow();

            // Only the single running instance continues. Otherwise the attempt is logged and the
            // new window is closed.
            if (window.SingleInstance)
            {
                System.Windows.Forms.DialogResult result = System.Windows.Forms.MessageBox.Show(App._resources["ConfirmDeactivation"].ToString(), App._resources["MainWindowTitle"].ToString(), System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question);
                if (result == System.Windows.Forms.DialogResult.Yes)
                {
                    DeactivationViewModel viewmodel = window.DataContext as DeactivationViewModel;
                    viewmodel.Oem = App.OEMID;
                    viewmodel.ManualDeactivationURL = ManualDeactivationURL;
                    viewmodel.ManualActivationEmail = ManualActivationEmail;
                    // The view model receives the OEM id and both manual-deactivation values
                    // before loading its own copy of the CTM data.
                    viewmodel.LoadCTMData(viewmodel.Oem);

                    DeactivationClientLibrary.MainWindow.HelpFile = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Prilaria\\novaPDF 8\\" + viewmodel.Oem + "\\" + viewmodel.Oem + ".chm";

                    string key = string.Empty;
                    string idHard = string.Empty;
                    try
                    {
                        key = UtilOps.GetKey(viewmodel.Oem, "KLK", FileType.LicenseFile);
                        // An empty KLK key is reported and the deactivation window closed.
                        // Execution still goes on to read the hardware id and to the online
                        // attempt.
                        if (key == string.Empty)
                        {
                            Utils.WriteLog(Utils.LogClient, Path.GetFileName(new System.Diagnostics.StackFrame(true).GetFileName()), new System.Diagnostics.StackFrame(true).GetFileLineNumber(), "ERROR", "DeactivateButton_Click: Empty key to deactivate)");
                            System.Windows.Forms.MessageBox.Show(App._resources["InvalidOEMID"].ToString(), App._resources["MainWindowTitle"].ToString(), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Stop);

                            window.Close();
                        }
                        idHard = UtilOps.GetHardwareId();

                        // With no hardware id, the license and activation files are deleted here,
                        // before any online call.
                        if (idHard == string.Empty)
                        {
                            Utils.WriteLog(Utils.LogClient, Path.GetFileName(new System.Diagnostics.StackFrame(true).GetFileName()), new System.Diagnostics.StackFrame(true).GetFileLineNumber(), "WARNING", "DeactivateButton_Click: Empty hardware id was generated. Will delete activation and license file and continue as trial");
                            System.Windows.Forms.MessageBox.Show(App._resources["ErrorGeneratingHardwareIDMessage"].ToString(), App._resources["MainWindowTitle"].ToString(), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Stop);
                            string path = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Prilaria\\novaPDF 8\\" + viewmodel.Oem + "\\";
                            string licensePath = path + viewmodel.Oem + ".lic";
                            string activationPath = path + viewmodel.Oem + ".act";
                            string licenseRebrandedPath = path + viewmodel.Oem + "Pro.lic";
                            File.Delete(licensePath);
                            File.Delete(activationPath);

                            // If a saved "Pro.lic" copy exists, it replaces the deleted license,
                            // the zipped license is updated and the service records trial data.
                            // Otherwise the zipped license is removed, the user is told, and
                            // Environment.Exit ends the process immediately.
                            if (File.Exists(licenseRebrandedPath))
                            {
                                File.Copy(licenseRebrandedPath, licensePath, true);
                                UtilOps.UpdateZipLicFile(viewmodel.Oem);
                                ServiceClient.WAFService.WAFServiceContractClient client = new ServiceClient.WAFService.WAFServiceContractClient("BasicHttpBinding_WAFServiceContract", App.RemoteAddress);
                                client.AddTrialData(viewmodel.Oem);
                            }
                            else
                            {
                                UtilOps.RemoveZipLicFile(viewmodel.Oem);
                                System.Windows.Forms.MessageBox.Show(App._resources["RebrandedDeactivation"].ToString(), App._resources["MainWindowTitle"].ToString(), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                                window.Close();
                                Close();
                                Environment.Exit(0);
                            }
                            UtilOps.RemoveActivationDateKey();

                            window.Close();
                        }
                    }
                    catch (Exception ex)
                    {
                        Utils.WriteLog(Utils.LogClient, Path.GetFileName(new System.Diagnostics.StackFrame(true).GetFileName()), new System.Diagnostics.StackFrame(true).GetFileLineNumber(), "ERROR", "DeactivateButton_Click: Exception caught - " + ex.Message);
                    }

                    //deactivate online
                    try
                    {
                        // The online deactivation goes through the activation web service, using
                        // the proxy settings stored by the WAF service for this OEM.
                        ServiceClient.ActivationWebService.ActivationAPIService service = new ServiceClient.ActivationWebService.ActivationAPIService();

                        ServiceClient.WAFService.WAFServiceContract client = new ServiceClient.WAFService.WAFServiceContractClient("BasicHttpBinding_WAFServiceContract", App.RemoteAddress);
                        ServiceClient.WAFService.ProxyData proxyData = client.GetProxySettings(viewmodel.Oem);
                        if (proxyData != null)
                        {
                            if (proxyData.UseProxy == true)
                            {
                                // A proxy port of 0 is replaced by 443. A failure while building
                                // the proxy is only logged, and the call then goes out without it.
                                if (proxyData.Port == 0)
                                {
                                    proxyData.Port = 443;
                                }
                                try
                                {
                                    WebProxy proxy = new WebProxy(proxyData.Server, proxyData.Port);
                                    if (proxyData.RequireAuthentication == true)
                                    {
                                        proxy.Credentials = new NetworkCredential(proxyData.Username, proxyData.Password);
                                    }
                                    service.Proxy = proxy;
                                }
                                catch (Exception ex2)
                                {
                                    Utils.WriteLog(Utils.LogClient, Path.GetFileName(new System.Diagnostics.StackFrame(true).GetFileName()), new System.Diagnostics.StackFrame(true).GetFileLineNumber(), "ERROR", "DeactivateButton_Click: Error in setting proxy :" + ex2.Message);
                                }
                            }
                        }

                        // These name=value pairs are sent with the deactivation: the registered
                        // name, the view model's comments, a fixed source tag, the system
                        // description and the product version.
                        string[] customerValuesCodes = {"RegistrationName=" + UtilOps.GetKey(viewmodel.Oem, "RegistrationName", FileType.ActivationFile),
                                                    "RegistrationComments=" + viewmodel.Comments,
                                                    "RegistrationSource=ProfileManagerDeactivateLink",
                                                    "SKU=" + UtilOps.GetSystemDescription(),
                                                    "Version=" + UtilOps.GetProductVersion()};

                        // The reply is an XML string, which ShowDeactivationResult later parses
                        // for its ResponseCode.
                        string responseString = service.DeactivateEx(key, viewmodel.Oem, idHard, customerValuesCodes);
                        // The local file cleanup and result message are skipped when the
                        // product-key button shows the manual-activation resource.
                        if (ProductKeyButton.Content != Application.Current.Resources["ManualActivationMessage"])
                        {
                            bool rebrandedDeleted = false;
                            // The files are only removed when both a key and a hardware id exist,
                            // so the empty-hardware-id case above is not repeated. The response
                            // code is not checked before deleting.
                            if (key != string.Empty && idHard != string.Empty)
                            {
                                string path = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Prilaria\\novaPDF 8\\" + viewmodel.Oem + "\\";
                                string licensePath = path + viewmodel.Oem + ".lic";
                                string activationPath = path + viewmodel.Oem + ".act";
                                string licenseRebrandedPath = path + viewmodel.Oem + "Pro.lic";
                                File.Delete(licensePath);
                                File.Delete(activationPath);

                                if (File.Exists(licenseRebrandedPath))
                                {
                                    File.Copy(licenseRebrandedPath, licensePath, true);
                                    UtilOps.UpdateZipLicFile(viewmodel.Oem);
                                    // This uses the same WAF client that supplied the proxy
                                    // settings to record trial data after the fallback license is
                                    // copied.
                                    client.AddTrialData(viewmodel.Oem);
                                }
                                else
                                {
                                    UtilOps.RemoveZipLicFile(viewmodel.Oem);
                                    System.Windows.Forms.MessageBox.Show(App._resources["RebrandedDeactivation"].ToString(), App._resources["MainWindowTitle"].ToString(), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                                    rebrandedDeleted = true;
                                    window.Close();
                                    Close();
                                    Environment.Exit(0);
                                }
                                UtilOps.RemoveActivationDateKey();
                            }

                            // The result dialog is skipped when rebrandedDeleted is set; in that
                            // case Environment.Exit has already ended the process.
                            if (!rebrandedDeleted)
                            {
                                ShowDeactivationResult(responseString, window);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any failure, including a reply with no ResponseCode, is logged. The
                        // deactivation window is then shown modally, with F1/Help bound to the
                        // deactivation help.
                        Utils.WriteLog(Utils.LogClient, Path.GetFileName(new System.Diagnostics.StackFrame(true).GetFileName()), new System.Diagnostics.StackFrame(true).GetFileLineNumber(), "ERROR", "DeactivateButton_Click: Error trying to deactivate online " + ex.ToString());
                        CommandManager.RegisterClassCommandBinding(typeof(ActivationClientLibrary.MainWindow), new CommandBinding(ApplicationCommands.Help, (x, y) => DeactivationClientLibrary.MainWindow.OpenHelp()));
                        window.ShowDialog();
                    }
                    // The mutex taken by the deactivation window is released on both the confirmed
                    // and the declined paths before the window is closed.
                    window.singleClient.releaseMutex();

                    window.Close();

                    LoadData(false);
                }
                else
                {
                    window.singleClient.releaseMutex();
                    window.Close();
                    return;
                }
            }
            else
            {
                Utils.WriteLog(Utils.LogClient, Path.GetFileName(new System.Diagnostics.StackFrame(true).GetFileName()), new System.Diagnostics.StackFrame(true).GetFileLineNumber(), "ERROR", "DeactivateButton_Click: Could not start deactivation, there is already an existing instance of this application");
                window.Close();
                return;
            }
        }

        /// <summary>
        /// Parses the deactivation reply and reads the first ResponseCode element as an integer.
        /// The texts come from the deactivation window's resources, and only codes 0, 32 and 13
        /// produce a message; any other code shows nothing.
        /// </summary>
        private void ShowDeactivationResult(string response, DeactivationClientLibrary.MainWindow mainWindow)
        {
            XmlDocument doc = new XmlDocument();
            // With a null resolver, the parser does not fetch external DTDs or entities named in
            // the reply.
            doc.XmlResolver = null;
            doc.Load(new StringReader(response));
            XmlNodeList list = doc.GetElementsByTagName("ResponseCode");
            // A reply with no ResponseCode element makes list[0] null, so this throws. The
            // caller's catch then logs it and opens the deactivation window.
            int responseCode = Convert.ToInt32(list[0].InnerText);
            switch (responseCode)
            {
                case 0:
                    System.Windows.Forms.MessageBox.Show(mainWindow._resources["DeactivationSuccess"].ToString(), App._resources["MainWindowTitle"].ToString(), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                    break;
                case 32:
                    System.Windows.Forms.MessageBox.Show(mainWindow._resources["StickerNotFound"].ToString(), App._resources["MainWindowTitle"].ToString(), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Stop);
                    break;
                case 13:
                    System.Windows.Forms.MessageBox.Show(mainWindow._resources["NoActivation"].ToString(), App._resources["MainWindowTitle"].ToString(), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Stop);
                    break;
            }
        }

        /// <summary>
        /// Opens the online registration address for a non-trial license, with the license key and
        /// hardware id encoded into it. Trial licenses get an error message instead.
        /// </summary>
        private void RegisterOnlineButton_Click(object sender, RoutedEventArgs e)
        {
            string licensePath = string.Empty;
            
            if (App.Remote)
            {
                licensePath = App.FilesPath + @"\" + App.OEMID + ".lic";
            }
            else
            {
                licensePath = App.FilesPath + App.OEMID + "\\" + App.OEMID + ".lic";
            }

            bool trial = App.GetKey("KTR", licensePath) == "1";
            if (!trial)
            {
                string stickerCode = App.GetKey("KLK", licensePath);
                string hardwareId = UtilOps.GetHardwareId();
                // The text "<KLK>,<hardwareId>" is turned into bytes with the system's default
                // ANSI code page and then Base64-encoded. The result replaces the {0} placeholder
                // in the CRL template.
                byte[] res = Encoding.Default.GetBytes(stickerCode + "," + hardwareId);
                // The formatted address is stored back into RegisterOnlineLink, so the template's
                // placeholder is gone after the first click.
                RegisterOnlineLink = string.Format(RegisterOnlineLink, Convert.ToBase64String(res));
                Process.Start(RegisterOnlineLink);
            }
            else
            {
                System.Windows.Forms.MessageBox.Show(App._resources["TryRegisterTrialError"].ToString(), App._resources["MainWindowTitle"].ToString(), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Stop);
            }
        }

        private void ProjectLinkButton_Click(object sender, RoutedEventArgs e)
        {
            // Opens the button's text, taken from "www" onwards by LoadCTMData, through
            // Process.Start.
            Process.Start((sender as Button).Content.ToString());
        }

        /// <summary>
        /// A button showing the manual-activation resource imports an activation XML file through
        /// the activation library. Other reactivations run App.CheckReactivation, but only when not
        /// in remote mode. In every case, the data is reloaded afterwards unless App.licenseFailed
        /// is set.
        /// </summary>
        private void ReactivateButton_Click(object sender, RoutedEventArgs e)
        {
            if ((sender as Button).Content == App._resources["ManualActivationMessage"])
            {
                ActivationClientLibrary.MainWindow window = new ActivationClientLibrary.MainWindow("ProfileManagerSelectActivationFileLink");

                // For the single instance, the user picks an XML file for ManualActivationStep2.
                // Cancelling the dialog closes the window.
                if (window.SingleInstance)
                {
                    ActivationViewModel viewmodel = window.DataContext as ActivationViewModel;
                    viewmodel.Oem = App.OEMID;
                    window.StartGUI = false;
                    window.CalledBySetup = false;
                    window.Client = new ServiceClient.WAFService.WAFServiceContractClient("BasicHttpBinding_WAFServiceContract", App.RemoteAddress);

                    viewmodel.LoadCTMData(viewmodel.Oem);
                    OpenFileDialog openFileDialog = new OpenFileDialog();
                    openFileDialog.CheckFileExists = true;
                    openFileDialog.DefaultExt = ".xml";
                    openFileDialog.Filter = "Applications (*.xml)|*.xml";
                    if (openFileDialog.ShowDialog() == true)
                    {
                        window.ManualActivationStep2(openFileDialog.FileName);
                    }
                    else
                    {
                        window.Close();
                    }
                }
                else
                {
                    // When another instance holds the lock, this window still checks its status
                    // and is shown modally.
                    window.CheckStatus();
                    window.ShowDialog();
                }
                
            }
            else if (!App.Remote)
            {
                // In remote mode nothing is run here, and only the reload below happens.
                App.CheckReactivation(true, true);
            }

            if (!App.licenseFailed)
            {
                LoadData(false);
            }
        }

        /// <summary>
        /// Opens the activation window already switched to the trial path. TrialButton_Click is
        /// invoked directly, with null arguments, before ShowDialog. The data is reloaded
        /// afterwards unless the license failed.
        /// </summary>
        private void ChangeTrialButton_Click(object sender, RoutedEventArgs e)
        {
            ActivationClientLibrary.MainWindow window = new ActivationClientLibrary.MainWindow("ProfileManagerChangeTrialLink");
            if (window.SingleInstance)
            {
                ActivationViewModel viewmodel = window.DataContext as ActivationViewModel;
                viewmodel.Oem = App.OEMID;
                ActivationClientLibrary.MainWindow.HelpFile = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Prilaria\\novaPDF 8\\" + viewmodel.Oem + "\\" + viewmodel.Oem + ".chm";
                window.StartGUI = false;
                window.CalledBySetup = false;
                window.Client = new ServiceClient.WAFService.WAFServiceContractClient("BasicHttpBinding_WAFServiceContract", App.RemoteAddress);

                viewmodel.LoadCTMData(viewmodel.Oem);
                window.CheckStatus();
                CommandManager.RegisterClassCommandBinding(typeof(ActivationClientLibrary.MainWindow), new CommandBinding(ApplicationCommands.Help, (x, y) => ActivationClientLibrary.MainWindow.OpenHelp()));
                window.TrialButton_Click(null, null);
                window.ShowDialog();
                if (!App.licenseFailed)
                {
                    LoadData(false);
                }
            }
            else
            {
                window.Close();
                return;
            }
        }

        /// <summary>
        /// Clears the shared IsOpened flag when the window closes. The closing is not cancelled.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            IsOpened = false;
        }
    }
}
