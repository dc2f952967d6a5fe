/*
 * Runs and shows one OEM's update check. Update reads the KLK value from the OEM's licence file
 * and calls LoadXML, which fetches or reuses changelog.xml. LoadXML fills the version-history and
 * news trees and the major-version offer with its embedded page, and sets the flags that App reads
 * afterwards: showWindow, mustShowNews and lastMustShow. The OEM's .ctm file, decrypted and
 * scanned as name=value lines, supplies the product name, the changelog address and, for one OEM
 * id, the feature links. Update must run before ShowUpgradeWindow, and closing the window releases
 * the instance lock held by client.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using System.Net;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using Microsoft.Win32;
using System.Reflection;
using System.Diagnostics;
using Ops;
using CryptUtil;

using System.Windows.Forms;
using System.Windows.Interop;
using System.Runtime.InteropServices;

namespace UpdateApplication
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, INotifyPropertyChanged
    {

        /// <summary>
        /// GetWindowLong and SetWindowLong read and write the native style word that
        /// DisableMinimizeButton edits.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        private const int GWL_STYLE = -16;
        private const int WS_MINIMIZEBOX = (0x00020000);

        /// <summary>
        /// Holds the single-instance lock. Window_Closing releases it, so a shown window keeps the
        /// lock until it closes.
        /// </summary>
        private SingleClient client;
        private string oemID;
        /// <summary>
        /// When true, connection problems and a missing changelog are not reported with message
        /// boxes.
        /// </summary>
        private bool silent;

        /// <summary>
        /// The constructor sets this to true. LoadXML clears it when the changelog fetch reports
        /// failure or a builds element lists no entry, and App then keeps the window hidden unless
        /// another flag asks for it.
        /// </summary>
        public bool showWindow;
        /// <summary>
        /// Holds the result of the LoadXML run made by Update; RefreshButton_Click does not change
        /// it.
        /// </summary>
        private bool updateAvailable;

        /// <summary>
        /// These are filled from the .ctm file only for the one OEM id that keeps the feature
        /// buttons. For other OEMs they stay null and the buttons are hidden.
        /// </summary>
        private string buyNowLink;
        private string tryFreeLink;
        private string learnMoreLink;

        /// <summary>
        /// The offered major release is read from the majorversion element and handed to the
        /// installer download.
        /// </summary>
        private int majorVersion_major;
        private int majorVersion_minor;
        private int majorVersion_build;

        /// <summary>
        /// A new browser is created for each non-empty uilink element and hosted in webBrowserGrid.
        /// </summary>
        private WebBrowser2 webBrowser;

        #region PROPERTIES

        private bool _waitForUpdates;
        /// <summary>
        /// This is true while Update or RefreshButton_Click is loading. Like every bound property
        /// here, its setter raises PropertyChanged even when the value does not change.
        /// </summary>
        public bool WaitForUpdates
        {
            get
            {
                return _waitForUpdates;
            }
            set
            {
                _waitForUpdates = value;
                OnPropertyChanged("WaitForUpdates");
            }
        }

        private bool _showUpdates;
        public bool ShowUpdates
        {
            get
            {
                return _showUpdates;
            }
            set
            {
                _showUpdates = value;
                OnPropertyChanged("ShowUpdates");
            }
        }

        /// <summary>
        /// Taken from the height attribute of the uilink element and applied to the browser
        /// control.
        /// </summary>
        private int _upgradeHTMLHeight;
        public int UpgradeHTMLHeight
        {
            get
            {
                return _upgradeHTMLHeight;
            }
            set
            {
                _upgradeHTMLHeight = value;
                OnPropertyChanged("UpgradeHTMLHeight");
            }
        }

        /// <summary>
        /// The address the embedded browser navigates to.
        /// </summary>
        private string _upgradeHTML;
        public string UpgradeHTML
        {
            get
            {
                return _upgradeHTML;
            }
            set
            {
                _upgradeHTML = value;
                OnPropertyChanged("UpgradeHTML");
            }
        }

        /// <summary>
        /// The setup download address, passed to Ops.Download when the page's install button is
        /// clicked.
        /// </summary>
        private string _upgradeLink;
        public string UpgradeLink
        {
            get
            {
                return _upgradeLink;
            }
            set
            {
                _upgradeLink = value;
                OnPropertyChanged("UpgradeLink");
            }
        }

        /// <summary>
        /// Holds the upgradelink text. upgradePricesBtnClick puts stickerCode in place of {0} and
        /// stores the result back here.
        /// </summary>
        private string _upgradePrices;
        public string UpgradePrices
        {
            get
            {
                return _upgradePrices;
            }
            set
            {
                _upgradePrices = value;
                OnPropertyChanged("UpgradePrices");
            }
        }

        /// <summary>
        /// Hold the highest version among the builds LoadXML lists, compared by major, then minor,
        /// then build. They start at 0 and are only ever raised, so a refresh keeps the highest
        /// values from an earlier load.
        /// </summary>
        public int currentMajorVersion;
        public int currentMinorVersion;
        public int currentBuildVersion;

        /// <summary>
        /// Set when the changelog has a majorversion element.
        /// </summary>
        private bool _hasMajorVersionInfo;
        public bool HasMajorVersionInfo
        {
            get
            {
                return _hasMajorVersionInfo;
            }

            set
            {
                _hasMajorVersionInfo = value;
                OnPropertyChanged("HasMajorVersionInfo");
            }
        }

        /// <summary>
        /// True when the offered major number is greater than the running assembly's product major
        /// part.
        /// </summary>
        private bool _isMajorVersion;
        public bool IsMajorVersion
        {
            get
            {
                return _isMajorVersion;
            }

            set
            {
                _isMajorVersion = value;
                OnPropertyChanged("IsMajorVersion");
            }
        }
        #endregion

        /// <summary>
        /// Becomes true only once the embedded page has navigated with no error recorded.
        /// </summary>
        private bool _showHTMLContent;
        public bool ShowHTMLContent
        {
            get
            {
                return _showHTMLContent;
            }

            set
            {
                _showHTMLContent = value;
                OnPropertyChanged("ShowHTMLContent");
            }
        }

        private string upgradePrices = string.Empty;
        /// <summary>
        /// Set by the NavigateError handler and checked in webBrowser_Navigated, so a page that
        /// reported an error stays hidden.
        /// </summary>
        private bool navigationError;

        /// <summary>
        /// Holds the KLK value from the licence file, or an empty string when it cannot be read.
        /// The changelog request and the upgrade-prices address both use it.
        /// </summary>
        private string stickerCode;

        /// <summary>
        /// Starts at MinValue. LoadXML reads it from the LastMustShowDate registry value and raises
        /// it to the newest must-show news date, and App writes it back after showing the window.
        /// </summary>
        public DateTime lastMustShow = DateTime.MinValue;
        public bool mustShowNews;
        /// <summary>
        /// Stays zero until SourceInitialized, the first point at which the native window exists.
        /// </summary>
        IntPtr _windowHandle;

        public MainWindow(SingleClient client, string oemID, bool silentRun)
        {
            InitializeComponent();

            // The binding is registered for the Window class, so the Help command in any window of
            // this process opens the help file.
            CommandManager.RegisterClassCommandBinding(
                typeof(Window), new CommandBinding(ApplicationCommands.Help,
                    (x, y) => { OpenHelp(); }));

            MinHeight = 580;
            MinWidth = 652;

            this.client = client;
            this.oemID = oemID;
            silent = silentRun;

            // Only this OEM id gets its own icon and the feature links. Every other id loses two
            // grid rows and the feature controls.
            if (this.oemID == "doPdf8_Prilaria")
            {
                IconBitmapDecoder iconDecoder = new IconBitmapDecoder(new Uri(@"pack://application:,,,/UpdateApplication;component/Images/dopdf.ico", UriKind.RelativeOrAbsolute), BitmapCreateOptions.None, BitmapCacheOption.Default);
                this.Icon = iconDecoder.Frames[0];
                GetFeaturesLinks();
            }
            else
            {
                // Row 3 is removed before row 2. Removing row 2 first would shift the original row
                // 3 down to index 2, and the second call would then remove the wrong row.
                MainGrid.RowDefinitions.RemoveAt(3);
                MainGrid.RowDefinitions.RemoveAt(2);
                // Hidden, unlike Collapsed, keeps these controls' layout space.
                FeaturesLabel.Visibility = Visibility.Hidden;
                BuyNowButton.Visibility = Visibility.Hidden;
                TryFreeButton.Visibility = Visibility.Hidden;
                LearnMoreButton.Visibility = Visibility.Hidden;
            }

            // This is the baseline for LoadXML, which only ever clears it.
            showWindow = true;

            MainGrid.DataContext = this;
            navigationError = false;

            ShowHTMLContent = false;

            // The minimize box can be removed only after the native handle exists.
            SourceInitialized += MainWindow_SourceInitialized;
        }

        private void MainWindow_SourceInitialized(object sender, EventArgs e)
        {
            _windowHandle = new WindowInteropHelper(this).Handle;
            DisableMinimizeButton();
        }

        /// <summary>
        /// Clears the minimize bit from the current style with AND NOT and leaves every other bit,
        /// so a style of 0x00030000 becomes 0x00010000.
        /// </summary>
        protected void DisableMinimizeButton()
        {
            // Before SourceInitialized the handle is zero, and the method throws instead of
            // editing no window.
            if (_windowHandle == IntPtr.Zero)
            {
                throw new InvalidOperationException("The window has not yet been completely initialized");
            }

            SetWindowLong(_windowHandle, GWL_STYLE, GetWindowLong(_windowHandle, GWL_STYLE) & ~WS_MINIMIZEBOX);
        }

        private void OpenHelp()
        {
            // The help file is <oem>.chm in the OEM's folder under the product's
            // CommonApplicationData directory, and it opens at the CheckUpdates topic id.
            var helpName = (Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Prilaria\\novaPDF 8\\" + this.oemID + "\\" + this.oemID + ".chm");

            int topic = (int)HelpConstants.CheckUpdates;

            // General Help method
            Help.ShowHelp(null, helpName, HelpNavigator.TopicId, topic.ToString());
        }

        public void Update(bool checkUpdate)
        {
            // The flags switch the bound panels to the waiting state. Refresh makes each panel
            // render now, because LoadXML below keeps the UI thread busy until it returns.
            WaitForUpdates = true;
            ShowUpdates = false;
            WaitGrid.Refresh();
            TreeScrollViewer.Refresh();
            BottomStackPanel.Refresh();

            // stickerCode must be read before LoadXML, whose changelog request uses it.
            this.stickerCode = GetLICInfo("KLK");
            updateAvailable=LoadXML(this.stickerCode, checkUpdate);

            // The same three panels are rendered again once the results are in place.
            WaitForUpdates = false;
            ShowUpdates = true;
            WaitGrid.Refresh();
            TreeScrollViewer.Refresh();
            BottomStackPanel.Refresh();
        }

        /// <summary>
        /// Offers the newest build that Update found; the window must be shown first (it owns the offer).
        /// </summary>
        public void ShowUpgradeWindow()
        {
            // updateAvailable is true only when LoadXML listed a build. In that case LoadXML also
            // set versionLink.NavigateUri, which the offer reads.
            if (updateAvailable)
            {
                UpgradeWindow win = new UpgradeWindow(GetProductName(),
                                                        this.oemID,
                                                        this.currentMajorVersion,
                                                        this.currentMinorVersion,
                                                        this.currentBuildVersion,
                                                        this.versionLink.NavigateUri.ToString());
                win.Owner = this;
                win.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                // The offer is shown modeless, so this method returns at once.
                win.Show();
                win.Icon = this.Icon;
            }
        }
        
        /// <summary>
        /// Returns the text after the first '=' of the first decoded line that starts with code.
        /// For "KLK = abc", IndexOf gives 4 and the result is "abc", and a longer name starting
        /// with code also matches. Only the file's first line is used, and only when it starts with
        /// SLIC#01. Those 7 characters are cut off and the rest is Base64-decoded to UTF-8 text.
        /// Any other prefix, or any read or decode failure, returns an empty string.
        /// </summary>
        private string GetLICInfo(string code)
        {
            string retval = string.Empty;

            string licPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Prilaria\\novaPDF 8\\" + this.oemID + "\\" + this.oemID + ".lic";
            string[] licLines = null;

            try
            {
                // The licence file is read as UTF-16. A missing file throws and lands in the
                // catch, which returns an empty string.
                licLines = File.ReadAllLines(licPath, Encoding.Unicode);

                if (licLines == null || licLines.Count() == 0)
                {
                    return retval;
                }

                if (licLines[0].StartsWith("SLIC#"))
                {
                    if (licLines[0].StartsWith("SLIC#01"))
                    {
                        licLines[0] = licLines[0].Substring(7);
                        string decryptedText = Encoding.UTF8.GetString(Convert.FromBase64String(licLines[0]));

                        StringReader reader = new StringReader(decryptedText);

                        string line = reader.ReadLine();

                        while (line != null)
                        {
                            if (line.StartsWith(code))
                            {
                                // A line without '=' gives IndexOf -1, so the whole trimmed line
                                // is returned.
                                retval = line.Substring(line.IndexOf('=') + 1).Trim();
                                break;
                            }

                            line = reader.ReadLine();
                        }
                        reader.Close();
                    }
                }
            }
            catch
            {
                return retval;
            }
            
            return retval;
        }


        /// <summary>
        /// Returns true when at least one build passes UpdateRules.IsLowerVersion. The three
        /// containers are cleared first, so a refresh does not add to the previous load.
        /// </summary>
        private bool LoadXML(string stickerCode, bool checkUpdate)
        {
            bool retVal = false;

            versionsTreeView.Items.Clear();
            newsTreeView.Items.Clear();
            webBrowserGrid.Children.Clear();

            string changelogPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Prilaria\\novaPDF 8\\" + this.oemID + "\\changelog.xml";
            string newChangelogPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Prilaria\\novaPDF 8\\" + this.oemID + "\\newchangelog.xml";
            
            #region CHANGELOG
            // This equals checkUpdate || !File.Exists(changelogPath), so a cached changelog is
            // reused only when no check is requested.
            if (checkUpdate || (!checkUpdate && !File.Exists(changelogPath)))
            {
                #region Geting Changelog from Update Server
                try
                {
                    string changelogUrl = this.GetUpdatesURL();
                    DateTime updateTime;

                    // A false result hides the window, but the label still shows the returned
                    // time. Any exception, including one from GetUpdatesURL, goes to the catch
                    // below.
                    if (!UpdateRules.GetChangelog(changelogUrl, this.stickerCode, this.oemID, changelogPath, newChangelogPath, out updateTime))
                    {
                        this.showWindow = false;
                    }

                    // The pattern gives the full month name, a two-digit day, a four-digit year
                    // and 24-hour time.
                    LastUpdateLabel.Content = "Last check on " + updateTime.ToString("MMMM dd, yyyy H:mm:ss");
                }
                #endregion
                #region Could not Get Changelog from Update Server
                catch
                {
                    // The fallback reads the last check time from the UpdateDate value under the
                    // OEM's registry key. A missing value makes ToString throw and the empty catch
                    // leaves updateTime null, so Convert.ToDateTime(null) shows DateTime.MinValue.
                    if (!this.silent)
                    {
                        System.Windows.MessageBox.Show("Could not connect to update server. Please check your internet connection or contact your network administrator.");
                    }

                    string oem_keyPath = "SOFTWARE\\Prilaria\\novaPDF 8\\" + this.oemID;
                    RegistryKey oemKey = Registry.CurrentUser.OpenSubKey(oem_keyPath);

                    string updateTime = null;

                    if (oemKey != null)
                    {
                        try
                        {
                            updateTime = oemKey.GetValue("UpdateDate").ToString();
                        }
                        catch (Exception)
                        {
                        }

                        LastUpdateLabel.Content = "Last check on " + Convert.ToDateTime(updateTime).ToString("MMMM dd, yyyy H:mm:ss");
                    }
                }
                #endregion
            }
            else
            {
                // No check was requested and a cached changelog exists, so only the stored
                // last-check time is shown, read the same way as in the fallback.
                string oem_keyPath = "SOFTWARE\\Prilaria\\novaPDF 8\\" + this.oemID;
                RegistryKey oemKey = Registry.CurrentUser.OpenSubKey(oem_keyPath);

                string updateTime = null;

                if (oemKey != null)
                {
                    try
                    {
                        updateTime = oemKey.GetValue("UpdateDate").ToString();
                    }
                    catch (Exception)
                    {
                    }

                    LastUpdateLabel.Content = "Last check on " + Convert.ToDateTime(updateTime).ToString("MMMM dd, yyyy H:mm:ss");
                }
            }
            #endregion

            #region DATETIME
            string oem_keyPathD = "SOFTWARE\\Prilaria\\novaPDF 8\\" + this.oemID;
            // A missing or unparsable LastMustShowDate keeps the current lastMustShow, which is
            // MinValue on a first load.
            RegistryKey oemKeyD = Registry.CurrentUser.OpenSubKey(oem_keyPathD);
            if (oemKeyD != null)
            {
                try
                {
                    lastMustShow = DateTime.Parse(oemKeyD.GetValue("LastMustShowDate").ToString());
                }
                catch (Exception)
                {
                }
            }
            #endregion

            #region Loading Updates from XML File

            XmlDocument xmlDoc = new XmlDocument();
            // With no resolver, the loader does not fetch external DTDs or entities that the
            // changelog refers to.
            xmlDoc.XmlResolver = null;

            // The file is missing here only when no fetch wrote one. Then the trees stay empty and
            // retVal stays false.
            if (File.Exists(changelogPath))
            {
                xmlDoc.Load(changelogPath);

                #region Items Decalaration
                string versionNeeded = string.Empty;
                string noVersionNeeded = string.Empty;
                string link = string.Empty;

                bool majorVersionInitialized = false;
                #endregion

                // Every top-level node except the XML declaration is scanned. Element names are
                // compared lower-cased and trimmed, so their case does not matter.
                XmlNodeList nodes = xmlDoc.ChildNodes;

                foreach (XmlNode node in nodes)
                {
                    if (node.NodeType != XmlNodeType.XmlDeclaration)
                    {
                        XmlNodeList siblings = node.ChildNodes;
                        foreach (XmlNode sibling in siblings)
                        {
                            #region Download
                            // The download values are stored as they are met and used later by
                            // builds, so download must come before builds for them to apply.
                            // desc_yes is taken even when empty, but link and desc_no only when
                            // non-empty.
                            if (sibling.Name.ToLower().Trim().Equals("download"))
                            {
                                foreach (XmlNode downloadNode in sibling)
                                {
                                    if (downloadNode.Name.ToLower().Trim().Equals("desc_yes"))
                                    {
                                        versionNeeded = downloadNode.InnerText;
                                    }

                                    if (downloadNode.Name.ToLower().Trim().Equals("link"))
                                    {
                                        if (downloadNode.InnerText != null)
                                        {
                                            if (downloadNode.InnerText != string.Empty)
                                            {
                                                link = downloadNode.InnerText;
                                            }
                                        }
                                    }

                                    if (downloadNode.Name.ToLower().Trim().Equals("desc_no"))
                                    {
                                        if (downloadNode.InnerText != null)
                                        {
                                            if (downloadNode.InnerText != string.Empty)
                                            {
                                                noVersionNeeded = downloadNode.InnerText;
                                            }
                                        }
                                    }
                                }
                            }
                            #endregion
                            #region Version History
                            if (sibling.Name.ToLower().Trim().Equals("builds"))
                            {
                                // Each child of builds is one release. Its values are collected
                                // first, and the entry is listed only if the version check passes.
                                VersionHistoryTreeItem versionsHistory = new VersionHistoryTreeItem() { VersionHistoryDescription = "Version history" };

                                foreach (XmlNode chnode in sibling.ChildNodes)
                                {
                                    VersionTreeItem versions = new VersionTreeItem();

                                    string verdescript = "Version ";
                                    string majorVer = string.Empty;
                                    string minorVer = string.Empty;
                                    string build = string.Empty;
                                    string date = string.Empty;

                                    foreach (XmlNode cnode in chnode)
                                    {
                                        if (cnode.Name.ToLower().Trim().Equals("date"))
                                        {
                                            string format = "dd-MM-yyyy";
                                            DateTime result = DateTime.MinValue;

                                            // A date not in dd-MM-yyyy format leaves result at
                                            // DateTime.MinValue, which is still formatted and
                                            // shown.
                                            DateTime.TryParseExact(cnode.InnerText, format, null, System.Globalization.DateTimeStyles.None, out result);
                                            date = result.ToString("MMMM dd, yyyy");
                                        }

                                        if (cnode.Name.ToLower().Trim().Equals("majorver"))
                                        {
                                            majorVer = cnode.InnerText;

                                            // Only the first majorver in the document formats
                                            // NewReleasesLabel, whose content takes the product
                                            // name at {0} and the major number at {1}. After that
                                            // the content is already formatted text.
                                            if (!majorVersionInitialized)
                                            {
                                                NewReleasesLabel.Content = string.Format(NewReleasesLabel.Content.ToString(), GetProductName(), majorVer);
                                                majorVersionInitialized = true;
                                            }
                                        }

                                        if (cnode.Name.ToLower().Trim().Equals("minorver"))
                                        {
                                            minorVer = cnode.InnerText;
                                        }

                                        if (cnode.Name.ToLower().Trim().Equals("build"))
                                        {
                                            build = cnode.InnerText;
                                        }

                                        if (cnode.Name.ToLower().Trim().Equals("link"))
                                        {
                                            if (cnode.InnerText != null)
                                            {
                                                if (cnode.InnerText != string.Empty)
                                                {
                                                    // An address that the Uri constructor rejects throws
                                                    // out of LoadXML.
                                                    versions.VersionURI = new Uri(cnode.InnerText);
                                                }
                                            }
                                        }

                                        // Each child of features, fixes or updates becomes one
                                        // line under the build, marked by that group's image.
                                        if (cnode.Name.ToLower().Trim().Equals("features"))
                                        {
                                            foreach (XmlNode mcnode in cnode.ChildNodes)
                                            {
                                                BitmapImage bi = new BitmapImage();
                                                bi.BeginInit();
                                                bi.UriSource = new Uri("Images\\feature.png", UriKind.RelativeOrAbsolute);
                                                bi.EndInit();
                                                versions.VersionsLinks.Add(new InfoTreeItem() { InfoDescription = mcnode.InnerText, InfoImageUri = bi });
                                            }
                                        }

                                        if (cnode.Name.ToLower().Trim().Equals("fixes"))
                                        {
                                            foreach (XmlNode mcnode in cnode.ChildNodes)
                                            {
                                                BitmapImage bi = new BitmapImage();
                                                bi.BeginInit();
                                                bi.UriSource = new Uri("Images\\fix.png", UriKind.RelativeOrAbsolute);
                                                bi.EndInit();
                                                versions.VersionsLinks.Add(new InfoTreeItem() { InfoDescription = mcnode.InnerText, InfoImageUri = bi });
                                            }
                                        }

                                        if (cnode.Name.ToLower().Trim().Equals("updates"))
                                        {
                                            foreach (XmlNode mcnode in cnode.ChildNodes)
                                            {
                                                BitmapImage bi = new BitmapImage();
                                                bi.BeginInit();
                                                bi.UriSource = new Uri("Images\\update.png", UriKind.RelativeOrAbsolute);
                                                bi.EndInit();
                                                versions.VersionsLinks.Add(new InfoTreeItem() { InfoDescription = mcnode.InnerText, InfoImageUri = bi });
                                            }
                                        }
                                    }

                                    // An empty majorver, minorver or build makes Convert.ToInt32
                                    // throw. A build with all three is listed when
                                    // UpdateRules.IsLowerVersion returns false for it.
                                    if (!UpdateRules.IsLowerVersion(Convert.ToInt32(majorVer), Convert.ToInt32(minorVer), Convert.ToInt32(build)))
                                    {
                                        // Only the first listed build is expanded.
                                        if (!retVal)
                                        {
                                            retVal = true;
                                            versions.IsExpandedItem = true;
                                        }

                                        // Keeps the highest version by major, then minor, then
                                        // build. Starting from 8.2.5, a build 8.3.1 sets minor 3
                                        // and build 1, and a later 8.3.0 changes nothing.
                                        if (currentMajorVersion < Convert.ToInt32(majorVer))
                                        {
                                            currentMajorVersion = Convert.ToInt32(majorVer);
                                            currentMinorVersion = Convert.ToInt32(minorVer);
                                            currentBuildVersion = Convert.ToInt32(build);
                                        }
                                        else if (currentMajorVersion == Convert.ToInt32(majorVer))
                                        {
                                            if (currentMinorVersion < Convert.ToInt32(minorVer))
                                            {
                                                currentMinorVersion = Convert.ToInt32(minorVer);
                                                currentBuildVersion = Convert.ToInt32(build);
                                            }
                                            else if (currentMinorVersion == Convert.ToInt32(minorVer))
                                            {
                                                if (currentBuildVersion < Convert.ToInt32(build))
                                                {
                                                    currentBuildVersion = Convert.ToInt32(build);
                                                }
                                            }
                                        }

                                        // For 8.3.1 the entry reads "Version 8.3.1 (" followed by
                                        // the formatted date and ")".
                                        verdescript += majorVer + "." + minorVer + "." + build + " (" + date + ")";
                                        versions.VersionDescription = verdescript;
                                        versionsHistory.VersionsHistoryLinks.Add(versions);
                                    }
                                }

                                // retVal covers every build read so far in this document. When it
                                // is set, a link is required, and an empty link makes new Uri
                                // throw.
                                if (retVal)
                                {
                                    // desc_yes and link come from whichever download element was
                                    // read last before this point.
                                    versionLinkText.Text = versionNeeded;
                                    versionLink.NavigateUri = new Uri(link);
                                    versionsTreeView.Items.Add(versionsHistory);
                                    versionsHistory.IsExpandedItem = true;
                                }
                                else
                                {
                                    // When no build is listed, the desc_no text is shown instead.
                                    latestVersionLink.Text = noVersionNeeded;
                                }

                                // A builds element with no listed entry hides the window even when
                                // news exists. App can still show it for mustShowNews or
                                // forceUpdate.
                                if (versionsHistory.VersionsHistoryLinks.Count == 0)
                                {
                                    this.showWindow = false;
                                }
                            }
                            #endregion
                            #region News
                            if (sibling.Name.ToLower().Trim().Equals("newslist"))
                            {
                                // Each child is one news item, whose date, description, link,
                                // excerpt and mustshow flag are read in element order.
                                NewsTreeItem news = new NewsTreeItem() { NewsDescription = "News" };

                                foreach (XmlNode chnode in sibling.ChildNodes)
                                {
                                    string desc = string.Empty;
                                    string uri = string.Empty;
                                    DateTime date = DateTime.MinValue;
                                    string excerpt = string.Empty;
                                    bool mustShow = false;

                                    foreach (XmlNode cnode in chnode)
                                    {
                                        if (cnode.Name.ToLower().Trim().Equals("date"))
                                        {
                                            string format = "dd-MM-yyyy";                                            

                                            DateTime.TryParseExact(cnode.InnerText, format, null, System.Globalization.DateTimeStyles.None, out date);

                                            // The date resets desc to "<Month> <day> <year>: ", so
                                            // a description placed before the date is lost.
                                            desc = date.ToString("MMMM") + " " + date.Day + " " + date.Year + ": ";
                                        }

                                        if (cnode.Name.ToLower().Trim().Equals("description"))
                                        {
                                            desc += cnode.InnerText;
                                        }

                                        if (cnode.Name.ToLower().Trim().Equals("link"))
                                        {
                                            uri += cnode.InnerText;
                                        }

                                        if (cnode.Name.ToLower().Trim().Equals("excerpt"))
                                        {
                                            excerpt += cnode.InnerText;
                                        }

                                        if (cnode.Name.ToLower().Trim().Equals("mustshow"))
                                        {
                                            // Only "yes" or "1", in any letter case, marks an item
                                            // as must-show.
                                            if (cnode.InnerText.ToLower().Equals("yes") || cnode.InnerText.ToLower().Equals("1"))
                                            {
                                                mustShow = true;
                                            }
                                        }
                                    }

                                    if (mustShow)
                                    {
                                        // Only an item newer than lastMustShow sets mustShowNews
                                        // and moves lastMustShow to its date. After several such
                                        // items, lastMustShow holds the newest date.
                                        if (lastMustShow.CompareTo(date) < 0)
                                        {
                                            mustShowNews = true;
                                            lastMustShow = date;
                                        }
                                    }

                                    // An item without a link leaves uri empty, and new
                                    // Uri(string.Empty) throws out of LoadXML.
                                    LinkTreeItem newsLink = new LinkTreeItem() { LinkDescription = desc, LinkURI = new Uri(uri), Summaries = new System.Collections.ObjectModel.ObservableCollection<SummaryItem>() };
                                    
                                    if (!string.IsNullOrEmpty(excerpt))
                                    {
                                        newsLink.Summaries.Add(new SummaryItem() { Summary = excerpt });
                                    }

                                    BitmapImage newsIcon = new BitmapImage();
                                    newsIcon.BeginInit();
                                    newsIcon.UriSource = new Uri("Images\\news.png", UriKind.RelativeOrAbsolute);
                                    newsIcon.EndInit();
                                    newsLink.LinkImageUri = newsIcon;
                                    news.NewsLinks.Add(newsLink);
                                }
                                // The news group is added even when it has no items.
                                newsTreeView.Items.Add(news);

                                // ContainerFromItem returns null until the tree has generated its
                                // containers. Setting IsExpanded then throws, and the empty catch
                                // skips that item.
                                foreach (var objnode in newsTreeView.Items)
                                {
                                    var treeViewItem = newsTreeView.ItemContainerGenerator.ContainerFromItem(objnode);

                                    try
                                    {
                                        ((System.Windows.Controls.TreeViewItem)treeViewItem).IsExpanded = true;
                                    }
                                    catch
                                    {
                                    }
                                }
                            }
                            #endregion
                            #region Major Version
                            if (sibling.Name.ToLower().Trim().Equals("majorversion"))
                            {
                                // The flag is set even when the offered major turns out not to be
                                // newer.
                                this.HasMajorVersionInfo = true;

                                foreach (XmlNode majorVersionNode in sibling)
                                {
                                    if (majorVersionNode.Name.ToLower().Trim().Equals("majorver"))
                                    {
                                        if (majorVersionNode.InnerText != null)
                                        {
                                            if (majorVersionNode.InnerText != string.Empty)
                                            {
                                                // The running assembly's file version resource gives
                                                // the product major to compare with.
                                                FileVersionInfo appVersion = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);

                                                majorVersion_major = Convert.ToInt32(majorVersionNode.InnerText);

                                                // With 8 running, a majorver of 9 sets
                                                // IsMajorVersion. A majorver of 8 clears it, and
                                                // break skips every later child of majorversion, so
                                                // majorver must come first for the skip to cover the
                                                // rest.
                                                if (majorVersion_major > appVersion.ProductMajorPart)
                                                {
                                                    this.IsMajorVersion = true;
                                                }
                                                else
                                                {
                                                    this.IsMajorVersion = false;
                                                    break;
                                                }
                                            }
                                        }
                                    }

                                    if (majorVersionNode.Name.ToLower().Trim().Equals("minorver"))
                                    {
                                        if (majorVersionNode.InnerText != null)
                                        {
                                            if (majorVersionNode.InnerText != string.Empty)
                                            {
                                                majorVersion_minor = Convert.ToInt32(majorVersionNode.InnerText);
                                            }
                                        }
                                    }

                                    if (majorVersionNode.Name.ToLower().Trim().Equals("build"))
                                    {
                                        if (majorVersionNode.InnerText != null)
                                        {
                                            if (majorVersionNode.InnerText != string.Empty)
                                            {
                                                majorVersion_build = Convert.ToInt32(majorVersionNode.InnerText);
                                            }
                                        }
                                    }                                    

                                    if (majorVersionNode.Name.ToLower().Trim().Equals("uilink"))
                                    {
                                        if (majorVersionNode.InnerText != null)
                                        {
                                            if (majorVersionNode.InnerText != string.Empty)
                                            {
                                                UpgradeHTML = majorVersionNode.InnerText;

                                                // A uilink without a height attribute makes the
                                                // indexer return null, and reading Value then
                                                // throws.
                                                UpgradeHTMLHeight = Convert.ToInt32(majorVersionNode.Attributes["height"].Value);

                                                webBrowser = new WebBrowser2();

                                                webBrowser.Height = this.UpgradeHTMLHeight;

                                                // Handlers are attached before Navigate, so no event
                                                // from this navigation is missed.
                                                webBrowser.DocumentCompleted += new System.Windows.Forms.WebBrowserDocumentCompletedEventHandler(webBrowser_DocumentCompleted);
                                                webBrowser.NavigateError += new WebBrowserNavigateErrorEventHandler(webBrowser_NavigateError);
                                                webBrowser.Navigated += new System.Windows.Forms.WebBrowserNavigatedEventHandler(webBrowser_Navigated);

                                                webBrowser.Navigate(this.UpgradeHTML);

                                                webBrowser.ScrollBarsEnabled = false;

                                                // The WinForms browser is placed in the WPF grid
                                                // through a WindowsFormsHost.
                                                System.Windows.Forms.Integration.WindowsFormsHost host = new System.Windows.Forms.Integration.WindowsFormsHost();

                                                host.Child = webBrowser;
                                                
                                                this.webBrowserGrid.Children.Add(host);
                                            }
                                        }                                        
                                    }

                                    if (majorVersionNode.Name.ToLower().Trim().Equals("setuplink"))
                                    {
                                        if (majorVersionNode.InnerText != null)
                                        {
                                            if (majorVersionNode.InnerText != string.Empty)
                                            {
                                                this.UpgradeLink = majorVersionNode.InnerText;
                                            }
                                        }
                                    }

                                    if (majorVersionNode.Name.ToLower().Trim().Equals("upgradelink"))
                                    {
                                        if (majorVersionNode.InnerText != null)
                                        {
                                            if (majorVersionNode.InnerText != string.Empty)
                                            {
                                                this.UpgradePrices = majorVersionNode.InnerText;
                                            }
                                        }
                                    }
                                }
                            }
                            #endregion
                        }
                    }
                }

            }
            else
            {
                if (!this.silent)
                    System.Windows.MessageBox.Show("Could not find update information");
            }

            

            #endregion

            return retVal;
        }

        /// <summary>
        /// The page is shown only if no navigation error was recorded before this event.
        /// </summary>
        private void webBrowser_Navigated(object sender, System.Windows.Forms.WebBrowserNavigatedEventArgs e)
        {
            if (!this.navigationError)
            {
                this.ShowHTMLContent = true;
            }
        }

        private void webBrowser_NavigateError(object sender, WebBrowserNavigateErrorEventArgs e)
        {
            this.navigationError = true;
        }

        /// <summary>
        /// DocumentCompleted can fire more than once for a page. Removing each handler before
        /// adding it keeps one subscription per element, since delegates for the same method and
        /// target compare equal.
        /// </summary>
        private void webBrowser_DocumentCompleted(object sender, System.Windows.Forms.WebBrowserDocumentCompletedEventArgs e)
        {
            HtmlElementCollection elements = (sender as WebBrowser2).Document.All;

            // Only elements with the ids installbtn and upgradebtn are wired, so a page without
            // them gets no handlers.
            if (elements["installbtn"] != null)
            {
                elements["installbtn"].Click -= new System.Windows.Forms.HtmlElementEventHandler(installBtnClick);
                elements["installbtn"].Click += new System.Windows.Forms.HtmlElementEventHandler(installBtnClick);
            }

            if (elements["upgradebtn"] != null)
            {
                elements["upgradebtn"].Click -= new System.Windows.Forms.HtmlElementEventHandler(upgradePricesBtnClick);
                elements["upgradebtn"].Click += new System.Windows.Forms.HtmlElementEventHandler(upgradePricesBtnClick);
            }
        }

        private void upgradePricesBtnClick(object sender, System.Windows.Forms.HtmlElementEventArgs e)
        {
            // Puts stickerCode in place of {0}, stores the result back in UpgradePrices and opens
            // it through the shell.
            this.UpgradePrices = string.Format(this.UpgradePrices, this.stickerCode);
            Process.Start(this.UpgradePrices);
        }

        private void installBtnClick(object sender, System.Windows.Forms.HtmlElementEventArgs e)
        {
            Ops.Download download = new Ops.Download(UpgradeLink);

            // The download gets the major-version numbers read from majorversion, not the highest
            // listed build.
            download.DownloadAndInstall(GetProductName(), majorVersion_major, majorVersion_minor, majorVersion_build, this.Icon, null);            
        }

        /// <summary>
        /// Returns the value of the first CPN line in the decoded .ctm file, or an empty string. A
        /// missing file makes ReadAllText throw to the caller.
        /// </summary>
        private string GetProductName()
        {
            string retval = string.Empty;

            string ctmPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Prilaria\\novaPDF 8\\" + this.oemID + "\\" + this.oemID + ".ctm";
            string decryptedText = File.ReadAllText(ctmPath, Encoding.Unicode);

            // Only text starting with NCTM#01 is decoded. Those 7 characters are cut off and the
            // rest is decrypted with DecryptString, while any other prefix returns an empty
            // string.
            if (decryptedText.StartsWith("NCTM#"))
            {
                if (decryptedText.StartsWith("NCTM#01"))
                {
                    decryptedText = NovaCryptUtil.DecryptString(decryptedText.Substring(7), NovaCryptUtil.FILE_ENCRYPTION_PASSWORD);

                    string[] splitLines = decryptedText.Split('\n');

                    foreach (string line in splitLines)
                    {
                        if (line.Contains('='))
                        {
                            // Splits at the first '=', trims both parts and drops line-break
                            // characters, so "CPN = Name\r" gives name "CPN" and value "Name".
                            int currentPos = line.IndexOf("=");
                            string name = line.Substring(0, currentPos).Trim().Replace("\r", "").Replace("\n", "");
                            string value = line.Substring(currentPos + 1, line.Length - currentPos - 1).Trim().Replace("\r", "").Replace("\n", "");
                            switch (name)
                            {
                                case "CPN":
                                    {
                                        retval = value;
                                        return retval;
                                    }
                                default:
                                    break;
                            }
                        }
                    }
                }
            }

            return retval;
        }

        /// <summary>
        /// Decodes the file the same way as GetProductName and returns the first CCL value, which
        /// LoadXML uses as the changelog address. An empty result is passed to
        /// UpdateRules.GetChangelog unchanged.
        /// </summary>
        private string GetUpdatesURL()
        {
            string retval = string.Empty;

            string ctmPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Prilaria\\novaPDF 8\\" + this.oemID + "\\" + this.oemID + ".ctm";
            string decryptedText = File.ReadAllText(ctmPath, Encoding.Unicode);

            if (decryptedText.StartsWith("NCTM#"))
            {
                if (decryptedText.StartsWith("NCTM#01"))
                {
                    decryptedText = NovaCryptUtil.DecryptString(decryptedText.Substring(7), NovaCryptUtil.FILE_ENCRYPTION_PASSWORD);

                    string[] splitLines = decryptedText.Split('\n');

                    foreach (string line in splitLines)
                    {
                        if (line.Contains('='))
                        {
                            int currentPos = line.IndexOf("=");
                            string name = line.Substring(0, currentPos).Trim().Replace("\r", "").Replace("\n", "");
                            string value = line.Substring(currentPos + 1, line.Length - currentPos - 1).Trim().Replace("\r", "").Replace("\n", "");
                            switch (name)
                            {
                                case "CCL":
                                    {
                                        retval = value;
                                        return retval;
                                    }
                                default:
                                    break;
                            }
                        }
                    }
                }
            }

            return retval;
        }

        /// <summary>
        /// Opens the clicked hyperlink's address through the shell.
        /// </summary>
        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            System.Diagnostics.Process.Start(e.Uri.ToString());
        }

        /// <summary>
        /// Follows the same steps as Update but always fetches and ignores LoadXML's result,
        /// leaving updateAvailable as Update set it.
        /// </summary>
        private void RefreshButton_Click(object sender, RoutedEventArgs e)
        {
            WaitForUpdates = true;
            ShowUpdates = false;
            WaitGrid.Refresh();
            TreeScrollViewer.Refresh();
            BottomStackPanel.Refresh();

            this.stickerCode = GetLICInfo("KLK");
            
            LoadXML(this.stickerCode, true);
            WaitForUpdates = false;
            ShowUpdates = true;
            WaitGrid.Refresh();
            TreeScrollViewer.Refresh();
            BottomStackPanel.Refresh();            
        }

        /// <summary>
        /// Decodes the file the same way as GetProductName, but the loop runs over every line, so a
        /// repeated DBC, DTC or DLC name leaves its last value.
        /// </summary>
        private void GetFeaturesLinks()
        {
            string ctmPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Prilaria\\novaPDF 8\\" + this.oemID + "\\" + this.oemID + ".ctm";
            string decryptedText = File.ReadAllText(ctmPath, Encoding.Unicode);

            if (decryptedText.StartsWith("NCTM#"))
            {
                if (decryptedText.StartsWith("NCTM#01"))
                {
                    decryptedText = NovaCryptUtil.DecryptString(decryptedText.Substring(7), NovaCryptUtil.FILE_ENCRYPTION_PASSWORD);

                    string[] splitLines = decryptedText.Split('\n');

                    foreach (string line in splitLines)
                    {
                        if (line.Contains('='))
                        {
                            int currentPos = line.IndexOf("=");
                            string name = line.Substring(0, currentPos).Trim().Replace("\r", "").Replace("\n", "");
                            string value = line.Substring(currentPos + 1, line.Length - currentPos - 1).Trim().Replace("\r", "").Replace("\n", "");
                            switch (name)
                            {
                                case "DBC":
                                    {
                                        this.buyNowLink = value;
                                        break;
                                    }
                                case "DTC":
                                    {
                                        this.tryFreeLink = value;                                
                                        break;
                                    }
                                case "DLC":
                                    {
                                        this.learnMoreLink = value;
                                        break;
                                    }
                                default:
                                    break;
                            }
                        }
                    }
                }
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Releases the lock taken through SingleClient. App releases it itself only when the
        /// window is never shown.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            this.client.releaseMutex();
        }

        private void BuyNowButton_Click(object sender, RoutedEventArgs e)
        {
            // Opens the link through the shell. The buttons that call these handlers are visible
            // only for the OEM id that fills the links.
            System.Diagnostics.Process.Start(this.buyNowLink);
        }

        private void TryFreeButton_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start(this.tryFreeLink);
        }
        private void LearnMoreButton_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start(this.learnMoreLink);
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged only when a handler is attached.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
