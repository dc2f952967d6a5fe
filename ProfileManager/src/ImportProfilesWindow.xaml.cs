/*
 * Lets the user pick an exported profile file, lists its profiles and presets, and imports the
 * chosen ones into the current preset store. ReadImportFile works out the format from the
 * extension and marks each entry's Status against the current database. A ".nve" file is parsed by
 * IniParser as Version7; a ".nvd" file is read through the service client as Version8 or Version9.
 * OkButton_Click backs up the database file, then either hands the filtered parser to the parent
 * window or loads, rewrites and saves each selected preset tree through the client. The client is
 * created on the first ".nvd" read and disposed on closing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ServiceClient.WAFService;
using System.Diagnostics;
using NovaPDFUtils;
using WAFramework;
using System.Collections.ObjectModel;
using ActivationClientLibrary;
using NovaPDFComponent.EmailMapiComponentNamespace;
using NovaPDFComponent.EmailSmtpComponentNamespace;
using NovaPDFComponent.AfterSaveDeleteComponentNamespace;
using NovaPDFComponent.ActionComponentNamespace;
using NovaPDFComponent.MergeComponentNamespace;
using System.Reflection;
using Preset = ServiceClient.WAFService.Preset;
using Utils = ServiceClient.Utils;

namespace ProfileManager
{
    /// <summary>
    /// Interaction logic for ImportProfilesWindow.xaml
    /// </summary>
    public partial class ImportProfilesWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Owning main window. Its PresetListBox selection is remembered before an import and
        /// passed back to RefreshPresetList afterwards. Its ReadProfiles performs the Version7
        /// import. Its Icon is copied in the constructor, so it must not be null.
        /// </summary>
        private MainWindow parent;
        /// <summary>
        /// Set only when a ".nve" file is read. The Version7 branch of OkButton_Click requires it
        /// to be non-null. The selection handler and the public/private buttons read and write its
        /// PublicProfile keys.
        /// </summary>
        private IniParser parser;
        /// <summary>
        /// Backing list for ProfilesList. ReadImportFile clears and refills it. Each entry is also
        /// added to PublicProfilesListView.Items, so both hold the same objects and a change to an
        /// item's ToBeImported or IsPublic is seen by the import code.
        /// </summary>
        private List<ImportProfile> profilesList;
        private string fileName;
        private bool isAdminMode;
        private bool importAllPresets;
        private bool importAsCurrentUser;
        /// <summary>
        /// Set by ReadImportFile from the file extension and, for ".nvd", from the service's
        /// database-version answer. OkButton_Click and the selection handler branch on it.
        /// </summary>
        private Version importingVersion;
        /// <summary>
        /// Static, so it is shared by every instance. The constructor sets it to true and
        /// Window_Closing sets it back to false.
        /// </summary>
        public static bool IsOpened;
        /// <summary>
        /// Service client, created on the first ".nvd" read and reused for every later call while
        /// the window is open. Window_Closing disposes it and sets it to null. The Version7 path
        /// never creates it.
        /// </summary>
        private WAFServiceContract client;
        /// <summary>
        /// Maps the original id of each vendor preset to the new id it receives on import. It is
        /// recreated at the start of every Version8 or Version9 import and passed to
        /// UpdateLinksModifiedPresets at the end. Within one run, a vendor preset shared by several
        /// imported trees therefore gets a single new id.
        /// </summary>
        private Dictionary<Guid, Guid> modifiedPresets;
        /// <summary>
        /// Maps the id of a save-options preset to the merge preset created for it during a
        /// Version8 import. It is recreated per Version8 run. The stand-alone save-options branch
        /// fills it, and TryAddingMergeOptions reuses its entries instead of creating a second
        /// merge preset.
        /// </summary>
        private Dictionary<Guid, Guid> saveMergeAssociation;
        //*********************** NOTIFY PROPERTY CHANGED ***********************

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The constructor sets DataContext to this, so XAML bindings on the properties below
        /// listen to this event. The null check skips raising it when nothing has subscribed yet.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        //************************ GETTER & SETTER METHODS **********************
        public List<ImportProfile> ProfilesList
        {
            get { return profilesList; }
            set { profilesList = value; OnPropertyChanged("ProfilesList"); }
        }

        public string FileName
        {
            get { return fileName; }
            set { fileName = value; OnPropertyChanged("FileName"); }
        }

        public bool IsAdminMode
        {
            get { return isAdminMode; }
            set { isAdminMode = value; OnPropertyChanged("IsAdminMode"); }
        }

        /// <summary>
        /// When true, every listed entry that is not a profile is imported whatever its
        /// ToBeImported flag. This applies to both the nothing-to-import check and the import loops
        /// of Version8 and Version9.
        /// </summary>
        public bool ImportAllPresets
        {
            get { return importAllPresets; }
            set { importAllPresets = value; OnPropertyChanged("ImportAllPresets"); }
        }

        /// <summary>
        /// When true, imported trees are owned by the Windows user running the program rather than
        /// by the owner recorded in the file. IsDifferentUser reads the backing field directly for
        /// the same choice.
        /// </summary>
        public bool ImportAsCurrentUser
        {
            get
            {
                return importAsCurrentUser;
            }
            set
            {
                importAsCurrentUser = value;
                OnPropertyChanged("ImportAsCurrentUser");
            }
        }

        public Version ImportingVersion
        {
            get { return importingVersion; }
            set { importingVersion = value; OnPropertyChanged("ImportingVersion"); }
        }

        /// <summary>
        /// Binds the window to itself and reads the admin flag from NovaUtil. It disables both
        /// public/private buttons until a Version7 entry is selected in admin mode. Defaults are to
        /// import all presets and keep the file's owners.
        /// </summary>
        public ImportProfilesWindow(MainWindow parent)
        {
            this.InitializeComponent();
            this.DataContext = this;
            this.parent = parent;
            this.ProfilesList = new List<ImportProfile>();
            this.IsAdminMode = NovaUtil.Instance.AdminMode;
            this.PublicProfileButton.IsEnabled = false;
            this.PrivateProfileButton.IsEnabled = false;
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // The resource text is a format string whose placeholder receives the entry assembly's
            // major version. For example, a major version of 9 turns "{0}" into "9".
            this.Title = string.Format(App._resources["ImportProfilesWindowTitle"].ToString(), Assembly.GetEntryAssembly().GetName().Version.Major.ToString());
            IsOpened = true;
            this.ImportAsCurrentUser = false;
            this.ImportAllPresets = true;
            this.Icon = parent.Icon;
        }

        /// <summary>
        /// On OK in the open dialog, stores the chosen path in FileName and calls ReadImportFile.
        /// The OK button is enabled only when that read returns true. Any exception from the
        /// dialog, the read or the service calls inside it shows the ErrorLoadingImportFile
        /// message. The OK button then stays as ReadImportFile left it, which is disabled once that
        /// method has started.
        /// </summary>
        private void BrowseImportFileButton_Click(object sender, RoutedEventArgs e)
        {
            // Configure open file dialog box
            try
            {
                Microsoft.Win32.OpenFileDialog openFileDlg = new Microsoft.Win32.OpenFileDialog();
                // Three filter entries: both extensions together, ".nve" only and ".nvd" only.
                // ReadImportFile then tells the two formats apart by the same extensions.
                openFileDlg.Filter = "All versions |*.nve;*.nvd|Versions 5-7 |*.nve|Versions 8-9 |*.nvd";
                // ShowDialog returns a nullable bool, so the comparison with true treats both
                // false and null as a cancelled dialog.
                Nullable<bool> result = openFileDlg.ShowDialog();

                // Process open file dialog box results
                if (result == true)
                {
                    // Each log call builds a StackTrace with file information and takes frame 0 to
                    // get this method's source file name and line. These are only filled in when
                    // debug symbols are available.
                    Utils.WriteLog(Utils.LogClient, Path.GetFileName(new StackTrace(true).GetFrame(0).GetFileName()), new StackTrace(true).GetFrame(0).GetFileLineNumber(), "INFO", "BrowseImportFileButton_Click: user selected " + openFileDlg.FileName);
                    FileName = openFileDlg.FileName;

                    //If the version of selected file is valid
                    if (ReadImportFile())
                        this.OkButton.IsEnabled = true;
                }

                Utils.WriteLog(Utils.LogClient, Path.GetFileName(new StackTrace(true).GetFrame(0).GetFileName()), new StackTrace(true).GetFrame(0).GetFileLineNumber(), "INFO", "BrowseImportFileButton_Click: end");
            }
            catch (Exception)
            {
                NovaPDFUtils.NovaCustomControls.MessageBoxWindow ErrorMessageBox = new NovaPDFUtils.NovaCustomControls.MessageBoxWindow(NovaPDFUtils.NovaCustomControls.MessageBoxWindow.MessageType.Error, NovaPDFUtils.NovaCustomControls.MessageBoxWindow.BoxType.OK)
                {
                    MessageCaption = this.Title,
                    MessageText = App._resources["ErrorLoadingImportFile"].ToString()
                };
                ErrorMessageBox.Owner = this;
                ErrorMessageBox.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                ErrorMessageBox.Icon = this.Icon;
                ErrorMessageBox.ShowDialog();
            }
        }

        /// <summary>
        /// Rebuilds ProfilesList and the list view from the file named by FileName and sets
        /// ImportingVersion. It returns false when the file does not exist or when the service
        /// returns no public profiles, after showing a message; otherwise it returns true.
        /// Exceptions from the parser or the service are not caught here and reach the caller.
        /// </summary>
        private bool ReadImportFile()
        {
            Utils.WriteLog(Utils.LogClient, Path.GetFileName(new StackTrace(true).GetFrame(0).GetFileName()), new StackTrace(true).GetFrame(0).GetFileLineNumber(), "INFO", "BrowseImportFileButton_Click: before ProfilesList.Clear()");
            //check to see if the ListViews have any items, if so, clear them
            try
            {
                // Any exception from clearing is swallowed, so a reload continues with whatever
                // the list still holds.
                this.ProfilesList.Clear();
            }
            catch (Exception) { } //ignore exception, first time use, ProfilesList is not initialized

            Utils.WriteLog(Utils.LogClient, Path.GetFileName(new StackTrace(true).GetFrame(0).GetFileName()), new StackTrace(true).GetFrame(0).GetFileLineNumber(), "INFO", "BrowseImportFileButton_Click: before PublicProfilesListView.Items.Clear()");
            try
            {
                // The view is cleared separately from ProfilesList because both are filled item by
                // item below. Errors from clearing are ignored as well.
                this.PublicProfilesListView.Items.Clear();
            }
            catch (Exception) { } //ignore exception, first time use, PublicProfilesListView is not initialized

            //the filename is not valid
            this.OkButton.IsEnabled = false;
            
            //determine version of selected file
            if (File.Exists(FileName))
            {
                // EndsWith with a string argument is case-sensitive here. An extension in another
                // letter case matches neither branch, so ImportingVersion keeps the value it held
                // before.
                if (FileName.EndsWith(".nve"))
                {
                    this.ImportingVersion = Version.Version7;
                }
                else if (FileName.EndsWith(".nvd"))
                {
                    // The client is built only once and reused across reads. When App.Port holds
                    // text, the named binding is pointed at App.RemoteAddress; otherwise the
                    // endpoint address from configuration is used.
                    if (this.client == null)
                    {
                        if (App.Port != null && App.Port != String.Empty)
                        {
                            this.client = new WAFServiceContractClient("BasicHttpBinding_WAFServiceContract", App.RemoteAddress);
                        }
                        else
                        {
                            this.client = new WAFServiceContractClient("BasicHttpBinding_WAFServiceContract");
                        }
                    }
                    // Version9 when the service reports a non-empty database version for the file,
                    // and Version8 when it returns null or an empty string.
                    this.ImportingVersion = string.IsNullOrEmpty(this.client.GetDBVersionCustomPath(FileName)) ? Version.Version8 : Version.Version9;
                }

                //if the version is 7 parse the ini file
                if (this.ImportingVersion == Version.Version7)
                {
                    Utils.WriteLog(Utils.LogClient, Path.GetFileName(new StackTrace(true).GetFrame(0).GetFileName()), new StackTrace(true).GetFrame(0).GetFileLineNumber(), "INFO", "BrowseImportFileButton_Click: before IniParser");
                    // Parses the whole ini file. Its profiles map each section name to a bool, and
                    // keyPairs holds the key values per section.
                    this.parser = new IniParser(FileName);

                    // Every section becomes a profile entry that is selected by default. The same
                    // object goes into ProfilesList and into the view.
                    foreach (KeyValuePair<string, bool> section in this.parser.profiles)
                    {
                        ImportProfile profile = new ImportProfile()
                        {
                            ToBeImported = true,
                            ProfileName = section.Key,
                            IsPublic = section.Value,
                            IsProfile = true
                        };

                        //load in list
                        this.ProfilesList.Add(profile);

                        //Add items in view
                        this.PublicProfilesListView.Items.Add(profile);

                        // IsPublic is first taken from the profiles map and then overwritten by
                        // the section's PublicProfile key. Only the exact text "1" counts as
                        // public; any other value makes the entry private.
                        IniParser.SectionPair pair = new IniParser.SectionPair();
                        pair.Key = "PublicProfile";
                        pair.Section = profile.ProfileName;
                        //it is public
                        if (string.Compare(this.parser.keyPairs[pair].ToString(), "1") == 0)
                            profile.IsPublic = true;
                        else
                            profile.IsPublic = false;
                    }
                }
                else
                {
                    //import the public profiles first
                    Collection<Preset> publicProfiles = client.GetAllPublicProfilesCustomPath(FileName);

                    //collection is null on error
                    if (publicProfiles == null)
                    {
                        NovaPDFUtils.NovaCustomControls.MessageBoxWindow ErrorMessageBox = new NovaPDFUtils.NovaCustomControls.MessageBoxWindow(NovaPDFUtils.NovaCustomControls.MessageBoxWindow.MessageType.Error, NovaPDFUtils.NovaCustomControls.MessageBoxWindow.BoxType.OK)
                        {
                            MessageCaption = this.Title,
                            MessageText = App._resources["ImportFromNetworkError"].ToString()
                        };
                        ErrorMessageBox.Owner = this;
                        ErrorMessageBox.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        ErrorMessageBox.Icon = this.Icon;
                        ErrorMessageBox.ShowDialog();

                        // Returning here leaves ProfilesList and the view empty. The OK button
                        // stays disabled because the caller only enables it on true.
                        return false;
                    }
                    
                    // Public profiles are listed first and selected by default. Each one takes its
                    // owner's name and domain from the user record inside the imported file, not
                    // from the current database.
                    foreach(Preset pr in publicProfiles)
                    {
                        //get user info from current database
                        User user = client.GetUserCustomPath(pr.Owner, FileName);

                        ImportProfile profile = new ImportProfile()
                        {
                            ToBeImported = true,
                            ProfileName = pr.Name,
                            IsPublic = true,
                            ID = pr.Id,
                            IsProfile = true,
                            UserId = pr.Owner,
                            UserName = user.Name,
                            Domain = user.Domain,
                            Data = pr.Data,
                            IsVendor = pr.IsVendor,
                            LastSave = pr.LastSave
                        };

                        // An id that is not in the current database gives Status.New. Otherwise
                        // the two last-save values decide the status. For example, imported 200
                        // against current 150 gives Newer, 150 against 200 gives Older, and equal
                        // values give Unchanged.
                        Preset presetInDB = client.GetPreset(profile.ID, App.OEMID);
                        //the profile is already in the database
                        if (presetInDB != null)
                        {
                            long lastSaveImported = client.GetLastSaveDateCustomPath(profile.ID, FileName);
                            long lastSaveCurrent = client.GetLastSaveDate(profile.ID, App.OEMID);

                            if (lastSaveImported > lastSaveCurrent)
                                profile.Status = Status.Newer;
                            else if (lastSaveImported < lastSaveCurrent)
                                profile.Status = Status.Older;
                            else
                                profile.Status = Status.Unchanged;
                        }
                        else
                            profile.Status = Status.New;

                        //load in list
                        this.ProfilesList.Add(profile);

                        //Add items in view
                        this.PublicProfilesListView.Items.Add(profile);

                    }

                    //import public presets
                    Collection<Preset> publicPresets = client.GetAllPublicPresetsCustomPath(FileName);
                    // A null collection is tolerated and skips public presets. These entries start
                    // unselected, so they are only imported when ImportAllPresets is on.
                    if (publicPresets != null)
                    {
                        foreach (Preset pr in publicPresets)
                        {
                            //get user info from current database
                            User user = client.GetUserCustomPath(pr.Owner, FileName);
                            
                            ImportProfile preset = new ImportProfile()
                            {
                                ToBeImported = false,
                                ProfileName = pr.Name,
                                IsPublic = true,
                                ID = pr.Id,
                                IsProfile = false,
                                UserId = pr.Owner,
                                UserName = user.Name,
                                Domain = user.Domain,
                                Data = pr.Data,
                                IsVendor = pr.IsVendor,
                                LastSave = pr.LastSave
                            };

                            // Public vendor presets are dropped here and never appear in the list;
                            // only non-vendor public presets get a status and are added.
                            if (!preset.IsVendor)
                            {
                                Preset presetInDB = client.GetPreset(preset.ID, App.OEMID);
                                //the preset is already in the database
                                if (presetInDB != null)
                                {
                                    long lastSaveImported = client.GetLastSaveDateCustomPath(preset.ID, FileName);
                                    long lastSaveCurrent = client.GetLastSaveDate(preset.ID, App.OEMID);

                                    if (lastSaveImported > lastSaveCurrent)
                                        preset.Status = Status.Newer;
                                    else if (lastSaveImported < lastSaveCurrent)
                                        preset.Status = Status.Older;
                                    else
                                        preset.Status = Status.Unchanged;
                                }
                                else
                                    preset.Status = Status.New;

                                //load in list
                                this.ProfilesList.Add(preset);

                                //Add items in view
                                this.PublicProfilesListView.Items.Add(preset);
                            }
                        }
                    }

                    //import private presets
                    Collection<Preset> privatePresets = client.GetAllPrivatePresetsCustomPath(FileName, Guid.Empty);

                    // Private entries are fetched with Guid.Empty as the user argument. They can
                    // be profiles or presets according to each record's IsProfile, and private
                    // profiles are selected by default.
                    if (privatePresets != null)
                    {
                        foreach (Preset pr in privatePresets)
                        {
                            //get user info from current database
                            User user = client.GetUserCustomPath(pr.Owner, FileName);                            

                            ImportProfile preset = new ImportProfile()
                            {
                                ToBeImported = false,
                                ProfileName = pr.Name,
                                IsPublic = false,
                                ID = pr.Id,
                                IsProfile = pr.IsProfile,
                                UserId = pr.Owner,
                                UserName = user.Name,
                                Domain = user.Domain,
                                Data = pr.Data,
                                IsVendor = pr.IsVendor,
                                LastSave = pr.LastSave
                            };

                            //If the profile is in fact a profile and private, import it by default
                            if (pr.IsProfile)
                                preset.ToBeImported = true;                            

                            // Unlike the public presets above, private entries get a status and
                            // are listed whether or not they are vendor presets.
                            Preset presetInDB = client.GetPreset(preset.ID, App.OEMID);
                            //the profile is already in the database
                            if (presetInDB != null)
                            {
                                long lastSaveImported = client.GetLastSaveDateCustomPath(preset.ID, FileName);
                                long lastSaveCurrent = client.GetLastSaveDate(preset.ID, App.OEMID);

                                if (lastSaveImported > lastSaveCurrent)
                                    preset.Status = Status.Newer;
                                else if (lastSaveImported < lastSaveCurrent)
                                    preset.Status = Status.Older;
                                else
                                    preset.Status = Status.Unchanged;
                            }
                            else
                                preset.Status = Status.New;

                            //load in list
                            this.ProfilesList.Add(preset);

                            //Add items in view
                            this.PublicProfilesListView.Items.Add(preset);

                        }
                    }
                }

            }
            else
            {
                // A path that does not exist shows FileNotFoundError and leaves both lists empty
                // after the clears above.
                NovaPDFUtils.NovaCustomControls.MessageBoxWindow ErrorMessageBox = new NovaPDFUtils.NovaCustomControls.MessageBoxWindow(NovaPDFUtils.NovaCustomControls.MessageBoxWindow.MessageType.Error, NovaPDFUtils.NovaCustomControls.MessageBoxWindow.BoxType.OK)
                {
                    MessageCaption = this.Title,
                    MessageText = App._resources["FileNotFoundError"].ToString()
                };
                ErrorMessageBox.Owner = this;
                ErrorMessageBox.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                ErrorMessageBox.Icon = this.Icon;
                ErrorMessageBox.ShowDialog();
                this.OkButton.IsEnabled = false;
                return false;
            }
            // Reached for any existing file, including one whose extension matched neither branch.
            return true;
        }

        /// <summary>
        /// Copies the database file to a "Temp" backup, then imports according to ImportingVersion.
        /// Any exception during the import restores that backup, deletes it and shows
        /// ErrorImportButton, leaving the window open. Successful Version8 and Version9 imports
        /// call UpdateLinksModifiedPresets, refresh the parent list and close the window. The
        /// backup is left in place after a successful run. SaveHandler.Save runs last in every
        /// outcome.
        /// </summary>
        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            string path;

            // Builds the database path without extension. With FilesPath "F\" and OEMID "K",
            // remote mode gives "F\\K" and local mode gives "F\K\K", to which ".db" or "Temp.db"
            // is appended.
            if (App.Remote)
            {
                path = App.FilesPath + @"\" + App.OEMID;
            }
            else
            {
                path = App.FilesPath + App.OEMID + @"\" + App.OEMID;
            }

            try
            {
                // Overwrites any earlier backup. A failed copy is ignored, so the import still
                // runs, but there is then nothing fresh to restore.
                File.Copy(path + ".db", path + "Temp.db", true);
            }
            catch { } //not none-fatal error, this is only a safety copy in case of an error in import
                        
            try
            {
                // Remembered before anything changes so RefreshPresetList can reselect it
                // afterwards. It is null when nothing is selected or the item is not a
                // WAFramework.Preset.
                WAFramework.Preset originalSelectedPreset = parent.PresetListBox.SelectedItem as WAFramework.Preset;
                int cnt = 0;

                //Do something different for the version 7
                if (this.ImportingVersion == Version.Version7 && this.parser != null)
                {
                    //import all selected profiles
                    foreach (ImportProfile profile in this.ProfilesList)
                    {
                        // Unselected profiles are removed from the parser's profiles map, which is
                        // what parent.ReadProfiles reads. The ini key data stays as it is.
                        if (!profile.ToBeImported)
                        {
                            Utils.WriteLog(Utils.LogClient, Path.GetFileName(new StackTrace(true).GetFrame(0).GetFileName()), new StackTrace(true).GetFrame(0).GetFileLineNumber(), "INFO", "OkButton_Click: Do not import profile " + profile.ProfileName);
                            this.parser.profiles.Remove(profile.ProfileName);
                        }
                        else
                        {
                            Utils.WriteLog(Utils.LogClient, Path.GetFileName(new StackTrace(true).GetFrame(0).GetFileName()), new StackTrace(true).GetFrame(0).GetFileLineNumber(), "INFO", "OkButton_Click: Import profile " + profile.ProfileName);
                            IniParser.SectionPair pair = new IniParser.SectionPair();
                            pair.Key = "PublicProfile";
                            pair.Section = profile.ProfileName;

                            // A selected public profile is also removed when not in admin mode, so
                            // outside admin mode only private profiles reach ReadProfiles.
                            if (string.Compare(this.parser.keyPairs[pair].ToString(), "1") == 0)
                            {
                                cnt++;
                                if (!this.isAdminMode)
                                    this.parser.profiles.Remove(profile.ProfileName);
                            }
                            Utils.WriteLog(Utils.LogClient, Path.GetFileName(new StackTrace(true).GetFrame(0).GetFileName()), new StackTrace(true).GetFrame(0).GetFileLineNumber(), "INFO", "OkButton_Click: Public Profile - " + this.parser.keyPairs[pair].ToString());
                        }
                    }
                    Utils.WriteLog(Utils.LogClient, Path.GetFileName(new StackTrace(true).GetFrame(0).GetFileName()), new StackTrace(true).GetFrame(0).GetFileLineNumber(), "INFO", "OkButton_Click: Before reading profiles");
                    // The parent performs the actual Version7 import from the filtered parser. The
                    // list is then refreshed and this window closed.
                    parent.ReadProfiles(this.parser, this);
                    parent.RefreshPresetList(originalSelectedPreset);
                    this.Close();
                }
                else if (this.ImportingVersion == Version.Version9)
                {
                    //this message will be issued when nothing can be imported
                    if (this.ProfilesList == null || this.ProfilesList.Count == 0 || (ProfilesList.Where(Preset => Preset.IsProfile == true && Preset.ToBeImported == true).Count() == 0 && (!this.ImportAllPresets || (this.ImportAllPresets && this.ProfilesList.Where(Preset => Preset.IsProfile == false && Preset.IsVendor == false).Count() == 0))))
                    {
                        NovaPDFUtils.NovaCustomControls.MessageBoxWindow ErrorMessageBox = new NovaPDFUtils.NovaCustomControls.MessageBoxWindow(NovaPDFUtils.NovaCustomControls.MessageBoxWindow.MessageType.Warning, NovaPDFUtils.NovaCustomControls.MessageBoxWindow.BoxType.OK)
                        {
                            MessageCaption = this.Title,
                            MessageText = App._resources["NothingToBeImportedMessage"].ToString()
                        };
                        ErrorMessageBox.Owner = this;
                        ErrorMessageBox.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        ErrorMessageBox.Icon = this.Icon;
                        ErrorMessageBox.ShowDialog();
                    }
                    else
                    {
                        //Look for selected status profiles or newly selected presets with older or Unchanged status
                        Dictionary<Guid, string> conflicts = new Dictionary<Guid, string>();
                        // askProfileMessage records a selected profile that is Unchanged or Older
                        // locally, meaning it would overwrite something at least as recent.
                        // askDifferentUser records a selected profile that is New or owned by a
                        // different user. Both flags are only ever set, never cleared, during the
                        // scan.
                        bool askProfileMessage = false, askDifferentUser = false;
                        foreach (ImportProfile profile in this.ProfilesList)
                        {
                            //Verify only imported presets or profiles that are to be imported if "import all presets" is selected
                            if (profile.ToBeImported || (this.ImportAllPresets && !profile.IsProfile))
                            {
                                if (!askProfileMessage && profile.IsProfile)
                                {
                                    if (profile.Status == Status.Unchanged || profile.Status == Status.Older)
                                    {
                                        askProfileMessage = true;
                                    }
                                }
                                if (!askDifferentUser && profile.IsProfile)
                                {
                                    // IsDifferentUser may call the service twice. Checking the
                                    // flag first stops those calls once one profile has set it.
                                    if (profile.Status == Status.New || IsDifferentUser(profile))
                                    {
                                        askDifferentUser = true;
                                    }
                                }
                                // Non-profile entries marked Newer or Older are conflicts.
                                // Checking the key first keeps a duplicated id from throwing on
                                // Add.
                                if (!profile.IsProfile && profile.Status != Status.Unchanged && profile.Status != Status.New && !conflicts.Keys.Contains(profile.ID))
                                {
                                    //Get the modified preset name and id
                                    conflicts.Add(profile.ID, profile.ProfileName);
                                }
                            }
                        }
                        //Get the modified preset names in a single string
                        string modified = String.Empty;
                        // Joins the conflicting names with ";". For example, names A, B and C give
                        // "A;B;C". Only whether the result is empty is used below.
                        if (conflicts.Count > 0)
                        {
                            for (int i = 0; i < conflicts.Count - 1; i++)
                            {
                                modified += conflicts.ElementAt(i).Value + ";";
                            }
                            modified += conflicts.ElementAt(conflicts.Count - 1).Value;
                        }

                        // Starts as No, so when none of the three questions is shown the import
                        // goes on only if askDifferentUser is set.
                        NovaPDFUtils.NovaCustomControls.MessageBoxWindow.ActualResult result = NovaPDFUtils.NovaCustomControls.MessageBoxWindow.ActualResult.No;

                        // One of three questions is asked: presets only, profiles and presets, or
                        // profiles only. Nothing is asked when no profile would be overwritten and
                        // there are no preset conflicts.
                        if ((!askProfileMessage) && (modified != String.Empty))
                        {
                            NovaPDFUtils.NovaCustomControls.MessageBoxWindow ConflictMessageBox = new NovaPDFUtils.NovaCustomControls.MessageBoxWindow(NovaPDFUtils.NovaCustomControls.MessageBoxWindow.MessageType.Question, NovaPDFUtils.NovaCustomControls.MessageBoxWindow.BoxType.YesNo)
                            {
                                MessageCaption = this.Title,
                                MessageText = App._resources["ConfirmOverwiteImportedPresets"].ToString()
                            };
                            ConflictMessageBox.Owner = this;
                            ConflictMessageBox.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                            ConflictMessageBox.Icon = this.Icon;
                            ConflictMessageBox.ShowDialog();
                            result = ConflictMessageBox.Result;
                            
                        }
                        else if (askProfileMessage && (modified != String.Empty))
                        {
                            NovaPDFUtils.NovaCustomControls.MessageBoxWindow ConflictMessageBox = new NovaPDFUtils.NovaCustomControls.MessageBoxWindow(NovaPDFUtils.NovaCustomControls.MessageBoxWindow.MessageType.Question, NovaPDFUtils.NovaCustomControls.MessageBoxWindow.BoxType.YesNo)
                            {
                                MessageCaption = this.Title,
                                MessageText = App._resources["ConfirmOverwiteImportedProfilesPresets"].ToString()
                            };
                            ConflictMessageBox.Owner = this;
                            ConflictMessageBox.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                            ConflictMessageBox.Icon = this.Icon;
                            ConflictMessageBox.ShowDialog();
                            result = ConflictMessageBox.Result;                            
                        }
                        else if (askProfileMessage && modified == String.Empty)
                        {
                            NovaPDFUtils.NovaCustomControls.MessageBoxWindow ConflictMessageBox = new NovaPDFUtils.NovaCustomControls.MessageBoxWindow(NovaPDFUtils.NovaCustomControls.MessageBoxWindow.MessageType.Question, NovaPDFUtils.NovaCustomControls.MessageBoxWindow.BoxType.YesNo)
                            {
                                MessageCaption = this.Title,
                                MessageText = App._resources["ConfirmOverwiteImportedProfiles"].ToString()
                            };
                            ConflictMessageBox.Owner = this;
                            ConflictMessageBox.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                            ConflictMessageBox.Icon = this.Icon;
                            ConflictMessageBox.ShowDialog();
                            result = ConflictMessageBox.Result;                            
                        }

                        // askDifferentUser alone lets the import run, even when a question above
                        // was answered No.
                        if (askDifferentUser || result == NovaPDFUtils.NovaCustomControls.MessageBoxWindow.ActualResult.Yes)
                        {              
                            // Fresh map for this run; its content is sent to
                            // UpdateLinksModifiedPresets once every tree has been saved.
                            modifiedPresets = new Dictionary<Guid, Guid>();
                            //import only the selected profiles
                            foreach (ImportProfile profile in this.ProfilesList)
                            {
                                //import selected profiles
                                if (profile.ToBeImported || (this.ImportAllPresets && !profile.IsProfile))
                                {
                                    // Skips only entries that are both Unchanged and vendor;
                                    // everything else that passes the selection test is saved
                                    // again.
                                    if (profile.Status != Status.Unchanged || !profile.IsVendor)
                                    {
                                        //get the complete tree data
                                        PresetTreeData loadTree = client.LoadPresetTreeCustomPath(profile.ID, FileName);

                                        if (this.ImportAsCurrentUser)
                                        {
                                            // Importing as the current user creates a user record
                                            // with the Windows name and domain and a fresh Guid
                                            // for every tree, so two trees in one run get
                                            // different user ids.
                                            loadTree.User = new User { Domain = Environment.UserDomainName, Name = Environment.UserName, Id = Guid.NewGuid() };
                                        }
                                        else
                                        {
                                            // Otherwise the owner record is read again from the
                                            // imported file and copied field by field into a new
                                            // User.
                                            User pUser = client.GetUserCustomPath(profile.UserId, FileName);
                                            loadTree.User = new User { Domain = pUser.Domain, Name = pUser.Name, Id = pUser.Id };
                                        }

                                        // For a vendor entry, every vendor preset in its tree
                                        // becomes a user preset with a new id, and every link that
                                        // points to the old id as parent or child is redirected.
                                        // The entry's own IsVendor is cleared as well.
                                        if (profile.IsVendor)
                                        {
                                            profile.IsVendor = false;
                                            foreach (Preset imported in loadTree.Presets)
                                            {
                                                if (imported.IsVendor)
                                                {
                                                    imported.IsVendor = false;
                                                    Guid oldId = imported.Id;
                                                    // Reuses the id already given to this vendor preset
                                                    // earlier in the run. For example, if old id A first
                                                    // became N1, a later tree containing A also uses N1.
                                                    imported.Id = modifiedPresets.ContainsKey(oldId) ? modifiedPresets[oldId] : Guid.NewGuid();
                                                    foreach (Link importedLink in loadTree.Links)
                                                    {
                                                        if (importedLink.ParentId == oldId)
                                                        {
                                                            importedLink.ParentId = imported.Id;
                                                        }
                                                        if (importedLink.ChildId == oldId)
                                                        {
                                                            importedLink.ChildId = imported.Id;
                                                        }
                                                    }
                                                    modifiedPresets[oldId] = imported.Id;
                                                }
                                            }
                                        }
                                        // A profile whose tree has no "metadata" link gets one to
                                        // the preset the service returns for the current
                                        // "profile/metadata" context path. If the service returns
                                        // null, no link is added.
                                        if (profile.IsProfile)
                                        {
                                            bool hasMetadata = false;
                                            foreach (Link importedLink in loadTree.Links)
                                            {
                                                if (importedLink.Semantic == "metadata")
                                                {
                                                    hasMetadata = true;
                                                    break;
                                                }
                                            }
                                            if (!hasMetadata)
                                            {
                                                GuidPath metaDataComplete = new GuidPath();
                                                metaDataComplete.Guids = (Collection<Guid>)NovaUtil.Instance.GetCurrentStatePath("profile/metadata");
                                                Preset imported = client.GetContextualPreset(metaDataComplete, App.OEMID);
                                                if (imported != null)
                                                {
                                                    loadTree.Links.Add(
                                                        new Link()
                                                        {
                                                            ParentId = profile.ID,
                                                            ChildId = imported.Id,
                                                            LinkId = Guid.NewGuid(),
                                                            ParentLinkId = Guid.Empty,
                                                            Semantic = "metadata",
                                                            Context = profile.ID
                                                        }
                                                    );
                                                }
                                            }
                                        }
                                        
                                        // Saves the rewritten tree into the current store under
                                        // the current OEMID.
                                        client.SaveCompletePresetTree(loadTree, App.OEMID);
                                    }
                                }
                            }
                            // Sends the old-to-new vendor id map so the service can update links
                            // elsewhere, then refreshes the parent list and closes.
                            client.UpdateLinksModifiedPresets(modifiedPresets, App.OEMID);
                            parent.RefreshPresetList(originalSelectedPreset);
                            this.Close();
                        }
                        else
                        {
                            // Reached when a question was answered No and no profile needed the
                            // different-user path; nothing has been saved.
                            NovaPDFUtils.NovaCustomControls.MessageBoxWindow NoModifiedMessageBox = new NovaPDFUtils.NovaCustomControls.MessageBoxWindow(NovaPDFUtils.NovaCustomControls.MessageBoxWindow.MessageType.Warning, NovaPDFUtils.NovaCustomControls.MessageBoxWindow.BoxType.OK)
                            {
                                MessageCaption = this.Title,
                                MessageText = App._resources["NothingToBeImportedMessage"].ToString()
                            };
                            NoModifiedMessageBox.Owner = this;
                            NoModifiedMessageBox.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                            NoModifiedMessageBox.Icon = this.Icon;
                            NoModifiedMessageBox.ShowDialog();
                        }
                    }
                }
                else if (this.ImportingVersion == Version.Version8)
                {
                    //this message will be issued when nothing can be imported
                    if (this.ProfilesList == null || this.ProfilesList.Count == 0 || (ProfilesList.Where(preset => preset.IsProfile && preset.ToBeImported).Count() == 0 && (!this.ImportAllPresets || (this.ImportAllPresets && this.ProfilesList.Where(preset => !preset.IsProfile && !preset.IsVendor).Count() == 0))))
                    {
                        NovaPDFUtils.NovaCustomControls.MessageBoxWindow ErrorMessageBox = new NovaPDFUtils.NovaCustomControls.MessageBoxWindow(NovaPDFUtils.NovaCustomControls.MessageBoxWindow.MessageType.Warning, NovaPDFUtils.NovaCustomControls.MessageBoxWindow.BoxType.OK)
                        {
                            MessageCaption = this.Title,
                            MessageText = App._resources["NothingToBeImportedMessage"].ToString()
                        };
                        ErrorMessageBox.Owner = this;
                        ErrorMessageBox.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        ErrorMessageBox.Icon = this.Icon;
                        ErrorMessageBox.ShowDialog();
                    }
                    else
                    {
                        //Look for selected status profiles or newly selected presets with older or Unchanged status
                        Dictionary<Guid, string> conflicts = new Dictionary<Guid, string>();
                        // Fresh for each Version8 run. The stand-alone save-options branch and
                        // TryAddingMergeOptions both add to it, so a save-options preset gets at
                        // most one merge preset per run.
                        saveMergeAssociation = new Dictionary<Guid, Guid>();
                        bool askProfileMessage = false, askDifferentUser = false;
                        foreach (ImportProfile profile in this.ProfilesList)
                        {
                            //Verify only imported presets or profiles that are to be imported if "import all presets" is selected
                            if (profile.ToBeImported || (this.ImportAllPresets && !profile.IsProfile))
                            {
                                if (!askProfileMessage && profile.IsProfile)
                                {
                                    if (profile.Status == Status.Unchanged || profile.Status == Status.Older)
                                    {
                                        askProfileMessage = true;
                                    }
                                }
                                if (!askDifferentUser && profile.IsProfile)
                                {
                                    if (profile.Status == Status.New || IsDifferentUser(profile))
                                    {
                                        askDifferentUser = true;
                                    }
                                }
                                if (!profile.IsProfile && profile.Status != Status.Unchanged && profile.Status != Status.New && !conflicts.Keys.Contains(profile.ID))
                                {
                                    //Get the modified preset name and id
                                    conflicts.Add(profile.ID, profile.ProfileName);
                                }
                            }
                        }
                        //Get the modified preset names in a single string
                        string modified = String.Empty;
                        if (conflicts.Count > 0)
                        {
                            for (int i = 0; i < conflicts.Count - 1; i++)
                            {
                                modified += conflicts.ElementAt(i).Value + ";";
                            }
                            modified += conflicts.ElementAt(conflicts.Count - 1).Value;
                        }

                        NovaPDFUtils.NovaCustomControls.MessageBoxWindow.ActualResult result = NovaPDFUtils.NovaCustomControls.MessageBoxWindow.ActualResult.No;

                        if ((!askProfileMessage) && (modified != String.Empty))
                        {
                            NovaPDFUtils.NovaCustomControls.MessageBoxWindow ConflictMessageBox = new NovaPDFUtils.NovaCustomControls.MessageBoxWindow(NovaPDFUtils.NovaCustomControls.MessageBoxWindow.MessageType.Question, NovaPDFUtils.NovaCustomControls.MessageBoxWindow.BoxType.YesNo)
                            {
                                MessageCaption = this.Title,
                                MessageText = App._resources["ConfirmOverwiteImportedPresets"].ToString()
                            };
                            ConflictMessageBox.Owner = this;
                            ConflictMessageBox.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                            ConflictMessageBox.Icon = this.Icon;
                            ConflictMessageBox.ShowDialog();
                            result = ConflictMessageBox.Result;
                        }
                        else if (askProfileMessage && (modified != String.Empty))
                        {
                            NovaPDFUtils.NovaCustomControls.MessageBoxWindow ConflictMessageBox = new NovaPDFUtils.NovaCustomControls.MessageBoxWindow(NovaPDFUtils.NovaCustomControls.MessageBoxWindow.MessageType.Question, NovaPDFUtils.NovaCustomControls.MessageBoxWindow.BoxType.YesNo)
                            {
                                MessageCaption = this.Title,
                                MessageText = App._resources["ConfirmOverwiteImportedProfilesPresets"].ToString()
                            };
                            ConflictMessageBox.Owner = this;
                            ConflictMessageBox.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                            ConflictMessageBox.Icon = this.Icon;
                            ConflictMessageBox.ShowDialog();
                            result = ConflictMessageBox.Result;
                        }
                        else if (askProfileMessage && modified == String.Empty)
                        {
                            NovaPDFUtils.NovaCustomControls.MessageBoxWindow ConflictMessageBox = new NovaPDFUtils.NovaCustomControls.MessageBoxWindow(NovaPDFUtils.NovaCustomControls.MessageBoxWindow.MessageType.Question, NovaPDFUtils.NovaCustomControls.MessageBoxWindow.BoxType.YesNo)
                            {
                                MessageCaption = this.Title,
                                MessageText = App._resources["ConfirmOverwiteImportedProfiles"].ToString()
                            };
                            ConflictMessageBox.Owner = this;
                            ConflictMessageBox.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                            ConflictMessageBox.Icon = this.Icon;
                            ConflictMessageBox.ShowDialog();
                            result = ConflictMessageBox.Result;
                        }

                        // Same rule as Version9: askDifferentUser bypasses the answer to any
                        // question.
                        if (askDifferentUser || result == NovaPDFUtils.NovaCustomControls.MessageBoxWindow.ActualResult.Yes)
                        {
                            modifiedPresets = new Dictionary<Guid, Guid>();

                            //the default profile supplies the settings that older profiles do not have
                            Guid defaultProfileType;
                            // The profile used for these steps is the service's default preset for
                            // the type identified by this fixed Guid, loaded as a framework
                            // object. Its references replace vendor references and fill references
                            // missing from imported profiles.
                            Guid.TryParse("24A7772A-B55E-4FAC-8DE2-9811DA6D927C", out defaultProfileType);
                            WAFramework.Preset defaultProfile = NovaUtil.Instance.LoadPreset(client.GetDefaultPresetByTypeGuid(defaultProfileType, App.OEMID).Id, false);

                            //import only the selected profiles
                            foreach (ImportProfile profile in this.ProfilesList)
                            {
                                //import selected profiles
                                if (profile.ToBeImported || (this.ImportAllPresets && !profile.IsProfile))
                                {
                                    // Same skip rule as Version9: only entries that are both
                                    // Unchanged and vendor are left out.
                                    if (profile.Status != Status.Unchanged || !profile.IsVendor)
                                    {
                                        //get the complete tree data
                                        PresetTreeData loadTree = client.LoadPresetTreeCustomPath(profile.ID, FileName);

                                        if (this.ImportAsCurrentUser)
                                        {
                                            loadTree.User = new User { Domain = Environment.UserDomainName, Name = Environment.UserName, Id = Guid.NewGuid() };
                                        }
                                        else
                                        {
                                            User pUser = client.GetUserCustomPath(profile.UserId, FileName);
                                            loadTree.User = new User { Domain = pUser.Domain, Name = pUser.Name, Id = pUser.Id };
                                        }

                                        // Every preset in the tree gets its LastSaved tag set from
                                        // LastSave in the "s" sortable format and its Creator tag
                                        // set to "User". UpdatePresetXmlData leaves the text
                                        // unchanged when a tag is absent.
                                        foreach (Preset treePreset in loadTree.Presets)
                                        {
                                            treePreset.Data = UpdatePresetXmlData(treePreset.Data, "LastSaved", string.Format("{0:s}", treePreset.LastSave));
                                            treePreset.Data = UpdatePresetXmlData(treePreset.Data, "Creator", "User");
                                        }

                                        if (profile.IsVendor)
                                        {
                                            profile.IsVendor = false;
                                            foreach (Preset imported in loadTree.Presets)
                                            {
                                                if (imported.IsVendor)
                                                {
                                                    imported.IsVendor = false;
                                                    Guid oldId = imported.Id;
                                                    // Same remapping as in Version9, spelled out. A new
                                                    // Guid is used unless the old id was already
                                                    // remapped in this run.
                                                    if (!modifiedPresets.Keys.Contains(oldId))
                                                    {
                                                        imported.Id = Guid.NewGuid();
                                                    }
                                                    else
                                                    {
                                                        imported.Id = modifiedPresets[oldId];
                                                    }
                                                    foreach (Link importedLink in loadTree.Links)
                                                    {
                                                        if (importedLink.ParentId == oldId)
                                                        {
                                                            importedLink.ParentId = imported.Id;
                                                        }
                                                        if (importedLink.ChildId == oldId)
                                                        {
                                                            importedLink.ChildId = imported.Id;
                                                        }
                                                    }
                                                    if (!modifiedPresets.Keys.Contains(oldId))
                                                    {
                                                        modifiedPresets.Add(oldId, imported.Id);
                                                    }
                                                    // The preset's XML carries its own Id tag, so the
                                                    // new id is also written there in the hyphenated "D"
                                                    // format.
                                                    imported.Data = UpdatePresetXmlData(imported.Data, "Id", imported.Id.ToString("D"));
                                                }
                                            }
                                        }

                                        // Profile-only conversions follow. They read flags from
                                        // the imported profile's XML, where an absent tag gives an
                                        // empty string and leaves the related links untouched.
                                        if (profile.IsProfile)
                                        {
                                            //drop the after save application if it was not enabled
                                            string flag = GetPresetXmlData(profile.Data, "RunApplication");
                                            // RunApplication set to false removes the "after save
                                            // action" links and their child presets. Text that is
                                            // not a valid bool makes Convert.ToBoolean throw,
                                            // which the outer handler turns into a restore of the
                                            // backup.
                                            if (!string.IsNullOrEmpty(flag) && !Convert.ToBoolean(flag))
                                            {
                                                RemoveLinkPreset(loadTree, "after save action");
                                            }

                                            //convert the old email settings
                                            flag = GetPresetXmlData(profile.Data, "EnableSendEmails");
                                            // Sending switched off removes the four old email link
                                            // kinds and their presets. Sending switched on first
                                            // builds the new email presets, because
                                            // GenerateNewEmailPreset reads those same old links,
                                            // and then removes them.
                                            if (!string.IsNullOrEmpty(flag) && !Convert.ToBoolean(flag))
                                            {
                                                RemoveLinkPreset(loadTree, "email recipient");
                                                RemoveLinkPreset(loadTree, "email template");
                                                RemoveLinkPreset(loadTree, "smtp");
                                                RemoveLinkPreset(loadTree, "send email");
                                            }
                                            else if (!string.IsNullOrEmpty(flag) && Convert.ToBoolean(flag))
                                            {
                                                List<NewEmailData> newEmails = GenerateNewEmailPreset(loadTree, profile.ProfileName);
                                                RemoveLinkPreset(loadTree, "email recipient");
                                                RemoveLinkPreset(loadTree, "email template");
                                                RemoveLinkPreset(loadTree, "smtp");
                                                RemoveLinkPreset(loadTree, "send email");
                                                // Each new email preset takes the profile's
                                                // last-save value and vendor flag and is linked
                                                // under the profile with its own semantic. It then
                                                // gets a child action preset, whose link's
                                                // ParentLinkId points at the email link.
                                                foreach (NewEmailData emailData in newEmails)
                                                {
                                                    emailData.EmailPreset.LastSave = profile.LastSave;
                                                    emailData.EmailPreset.IsVendor = profile.IsVendor;
                                                    emailData.EmailPreset.Data = UpdatePresetXmlData(emailData.EmailPreset.Data, "LastSaved", string.Format("{0:s}", profile.LastSave));
                                                    loadTree.Presets.Add(emailData.EmailPreset);
                                                    Link emailLink = new Link()
                                                    {
                                                        ChildId = emailData.EmailPreset.Id,
                                                        Context = profile.ID,
                                                        LinkId = Guid.NewGuid(),
                                                        ParentId = profile.ID,
                                                        Semantic = emailData.Semantic
                                                    };
                                                    loadTree.Links.Add(emailLink);

                                                    Preset emailAction = AddActionPreset(emailData.EmailPreset, emailData.Creator);
                                                    emailAction.LastSave = profile.LastSave;
                                                    emailAction.IsVendor = profile.IsVendor;
                                                    emailAction.Data = UpdatePresetXmlData(emailAction.Data, "LastSaved", string.Format("{0:s}", profile.LastSave));
                                                    loadTree.Presets.Add(emailAction);
                                                    loadTree.Links.Add(
                                                        new Link()
                                                        {
                                                            ChildId = emailAction.Id,
                                                            Context = profile.ID,
                                                            LinkId = Guid.NewGuid(),
                                                            ParentId = emailData.EmailPreset.Id,
                                                            ParentLinkId = emailLink.LinkId,
                                                            Semantic = "action"
                                                        }
                                                    );

                                                    // When GenerateNewEmailPreset attached a delete
                                                    // preset, it is linked under the profile as "after
                                                    // save delete" with its own action preset, in the
                                                    // same pattern as the email preset.
                                                    if (emailData.DeletePreset != null)
                                                    {
                                                        emailData.DeletePreset.LastSave = profile.LastSave;
                                                        emailData.DeletePreset.IsVendor = profile.IsVendor;
                                                        emailData.DeletePreset.Data = UpdatePresetXmlData(emailData.DeletePreset.Data, "LastSaved", string.Format("{0:s}", profile.LastSave));
                                                        loadTree.Presets.Add(emailData.DeletePreset);
                                                        Link deleteLink = new Link()
                                                        {
                                                            ChildId = emailData.DeletePreset.Id,
                                                            Context = profile.ID,
                                                            LinkId = Guid.NewGuid(),
                                                            ParentId = profile.ID,
                                                            Semantic = "after save delete"
                                                        };
                                                        loadTree.Links.Add(deleteLink);

                                                        Preset deleteAction = AddActionPreset(emailData.DeletePreset, emailData.Creator);
                                                        deleteAction.LastSave = profile.LastSave;
                                                        deleteAction.IsVendor = profile.IsVendor;
                                                        deleteAction.Data = UpdatePresetXmlData(deleteAction.Data, "LastSaved", string.Format("{0:s}", profile.LastSave));
                                                        loadTree.Presets.Add(deleteAction);
                                                        loadTree.Links.Add(
                                                            new Link()
                                                            {
                                                                ChildId = deleteAction.Id,
                                                                Context = profile.ID,
                                                                LinkId = Guid.NewGuid(),
                                                                ParentId = emailData.DeletePreset.Id,
                                                                ParentLinkId = deleteLink.LinkId,
                                                                Semantic = "action"
                                                            }
                                                        );
                                                    }
                                                }
                                            }
                                            // Adds "merge" links for the profile's save options
                                            // that append or insert into existing files.
                                            TryAddingMergeOptions(loadTree);
                                        }
                                        else if (profile.Data.Contains("<SaveOptionsPreset") && !saveMergeAssociation.ContainsKey(profile.ID))
                                        {
                                            //a save options preset that appends to existing files becomes a merge preset
                                            string existsAction = GetPresetXmlData(profile.Data, "FileExistsAction");
                                            if (existsAction == "AppendToExisting" || existsAction == "InsertBefore")
                                            {
                                                // Creator text "Vendor" or "Administrator" maps to
                                                // the matching value; anything else, including an
                                                // absent tag, becomes User.
                                                string creatorText = GetPresetXmlData(profile.Data, "Creator");
                                                PresetCreator creator;
                                                if (creatorText == "Vendor")
                                                {
                                                    creator = PresetCreator.Vendor;
                                                }
                                                else if (creatorText == "Administrator")
                                                {
                                                    creator = PresetCreator.Administrator;
                                                }
                                                else
                                                {
                                                    creator = PresetCreator.User;
                                                }

                                                // Convert.ToBoolean throws when the IsTemporary tag
                                                // is absent or not a bool. That exception reaches
                                                // the outer handler and restores the backup.
                                                MergePreset mergePreset = new MergePreset()
                                                {
                                                    IsDefault = false,
                                                    IsRoot = false,
                                                    IsPrivate = !profile.IsPublic,
                                                    Creator = creator,
                                                    Id = Guid.NewGuid(),
                                                    IsTemporary = Convert.ToBoolean(GetPresetXmlData(profile.Data, "IsTemporary"))
                                                };
                                                // Default runs before MergeType and PDFPassword are
                                                // assigned, so those two values are the ones kept.
                                                mergePreset.Default();
                                                if (existsAction == "AppendToExisting")
                                                {
                                                    mergePreset.MergeType = NovaPDFComponent.MergeComponentNamespace.MergeType.Append;
                                                }
                                                else
                                                {
                                                    mergePreset.MergeType = NovaPDFComponent.MergeComponentNamespace.MergeType.InsertBefore;
                                                }
                                                mergePreset.PDFPassword = GetPresetXmlData(profile.Data, "PDFPassword");
                                                NovaUtil.Instance.SavePreset(mergePreset, false);
                                                saveMergeAssociation.Add(profile.ID, mergePreset.Id);
                                            }
                                        }

                                        //the old email presets are not saved on their own
                                        if (!profile.Data.Contains("<SendEmailsPreset") && !profile.Data.Contains("<SMTPPreset") && !profile.Data.Contains("<EmailRecipientsPreset") && !profile.Data.Contains("<EmailsPreset"))
                                        {
                                            // Keeps non-vendor presets and vendor content or
                                            // layout presets; other vendor presets are dropped
                                            // from the save. Every save-options preset in the tree
                                            // that appended or inserted is switched to
                                            // "Overwrite", since merging now comes from the merge
                                            // preset.
                                            Collection<Preset> keptPresets = new Collection<Preset>();
                                            foreach (Preset treePreset in loadTree.Presets)
                                            {
                                                if (!treePreset.IsVendor || treePreset.Data.Contains("<ContentPreset") || treePreset.Data.Contains("<LayoutsPreset"))
                                                {
                                                    keptPresets.Add(treePreset);
                                                }
                                                if (treePreset.Data.Contains("<SaveOptionsPreset"))
                                                {
                                                    string fileExistsAction = GetPresetXmlData(treePreset.Data, "FileExistsAction");
                                                    if (fileExistsAction == "AppendToExisting" || fileExistsAction == "InsertBefore")
                                                    {
                                                        treePreset.Data = UpdatePresetXmlData(treePreset.Data, "FileExistsAction", "Overwrite");
                                                    }
                                                }
                                            }
                                            // The kept presets are copied back into the existing
                                            // collection rather than assigning a new one.
                                            loadTree.Presets.Clear();
                                            foreach (Preset keptPreset in keptPresets)
                                            {
                                                loadTree.Presets.Add(keptPreset);
                                            }
                                            client.SaveCompletePresetTree(loadTree, App.OEMID);
                                        }

                                        // After saving, the profile is loaded back as a framework
                                        // object to repair its references and action order. It is
                                        // then saved again keeping the original last-save value.
                                        if (profile.IsProfile)
                                        {
                                            // Actions are numbered in a fixed order: generate PDF,
                                            // open viewer, after save action, each "email mapi",
                                            // each "email smtp", then each "after save delete".
                                            // For example, a profile with generate PDF, open
                                            // viewer and two SMTP entries gets indices 0, 1, 2 and
                                            // 3.
                                            int executionIndex = 0;
                                            WAFramework.Preset savedProfile = NovaUtil.Instance.LoadPreset(profile.ID, false);
                                            savedProfile.LastSaved = profile.LastSave;

                                            //vendor references are replaced by the default profile ones
                                            foreach (KeyValuePair<string, Collection<WAFramework.Preset>> reference in savedProfile.References)
                                            {
                                                // Only the first preset of each reference list is
                                                // checked and replaced, and only when the default
                                                // profile has the same key.
                                                if (defaultProfile.References.ContainsKey(reference.Key) && reference.Value[0].Creator == PresetCreator.Vendor)
                                                {
                                                    savedProfile.References[reference.Key][0] = defaultProfile.References[reference.Key][0];
                                                }
                                            }

                                            //missing references are taken from the default profile
                                            foreach (KeyValuePair<string, Collection<WAFramework.Preset>> defaultReference in defaultProfile.References)
                                            {
                                                // References the profile lacks are copied from the
                                                // default profile, one imported preset per default
                                                // entry. In an OEM version an existing "after save
                                                // action" reference is removed first and replaced by
                                                // the default one as well.
                                                if (!savedProfile.References.ContainsKey(defaultReference.Key) || (defaultReference.Key == "after save action" && savedProfile.References.ContainsKey(defaultReference.Key) && App.IsOEMVersion))
                                                {
                                                    if (defaultReference.Key == "after save action" && savedProfile.References.ContainsKey(defaultReference.Key) && App.IsOEMVersion)
                                                    {
                                                        savedProfile.References.Remove("after save action");
                                                    }
                                                    foreach (WAFramework.Preset defaultPreset in defaultReference.Value)
                                                    {
                                                        // The default presets are loaded for import through
                                                        // the service client, and each gets the profile's
                                                        // last-save value before being attached.
                                                        WAFramework.Preset importedPreset = NovaUtil.Instance.LoadPresetForImport(defaultPreset.Id, client, true);
                                                        importedPreset.LastSaved = profile.LastSave;
                                                        savedProfile.AddReference(defaultReference.Key, importedPreset);
                                                    }
                                                }
                                            }

                                            //set the order of the actions
                                            if (savedProfile.References.ContainsKey("generate PDF"))
                                            {
                                                (savedProfile.References["generate PDF"][0].References["action"][0] as ActionPreset).ExecutionIndex = executionIndex;
                                                executionIndex++;
                                            }
                                            if (savedProfile.References.ContainsKey("open viewer"))
                                            {
                                                // OpenDefaultViewer set to false keeps the viewer
                                                // action but stops it from executing. It still takes
                                                // its place in the execution order.
                                                string openViewer = GetPresetXmlData(profile.Data, "OpenDefaultViewer");
                                                if (!string.IsNullOrEmpty(openViewer) && !Convert.ToBoolean(openViewer))
                                                {
                                                    (savedProfile.References["open viewer"][0].References["action"][0] as ActionPreset).Execute = false;
                                                }
                                                (savedProfile.References["open viewer"][0].References["action"][0] as ActionPreset).ExecutionIndex = executionIndex;
                                                executionIndex++;
                                            }
                                            if (savedProfile.References.ContainsKey("after save action"))
                                            {
                                                WAFramework.Preset afterSaveAction = savedProfile.References["after save action"][0];
                                                // An after save action without any action child gets
                                                // a new temporary, removable action named after its
                                                // metadata, so it can be given an index like the
                                                // others.
                                                if (afterSaveAction.References.Count == 0)
                                                {
                                                    ActionPreset action = NovaUtil.CreateNewContextualPreset("profile/generate PDF/action") as ActionPreset;
                                                    action.ActionName = afterSaveAction.Metadata.Name;
                                                    action.FailAction = FailActionType.Cancel;
                                                    action.IsDefault = false;
                                                    action.IsTemporary = true;
                                                    action.AllowRemoval = true;
                                                    action.IsPrivate = afterSaveAction.IsPrivate;
                                                    action.Creator = afterSaveAction.Creator;
                                                    action.Id = Guid.NewGuid();
                                                    action.LastSaved = profile.LastSave;
                                                    afterSaveAction.AddReference("action", action);
                                                }
                                                (afterSaveAction.References["action"][0] as ActionPreset).ExecutionIndex = executionIndex;
                                                executionIndex++;
                                            }
                                            if (savedProfile.References.ContainsKey("email mapi"))
                                            {
                                                foreach (EmailMapiPreset mapiPreset in savedProfile.References["email mapi"])
                                                {
                                                    (mapiPreset.References["action"][0] as ActionPreset).ExecutionIndex = executionIndex;
                                                    executionIndex++;
                                                }
                                            }
                                            if (savedProfile.References.ContainsKey("email smtp"))
                                            {
                                                foreach (EmailSmtpPreset smtpPreset in savedProfile.References["email smtp"])
                                                {
                                                    (smtpPreset.References["action"][0] as ActionPreset).ExecutionIndex = executionIndex;
                                                    executionIndex++;
                                                }
                                            }
                                            if (savedProfile.References.ContainsKey("after save delete"))
                                            {
                                                foreach (AfterSaveDeletePreset deletePreset in savedProfile.References["after save delete"])
                                                {
                                                    (deletePreset.References["action"][0] as ActionPreset).ExecutionIndex = executionIndex;
                                                    executionIndex++;
                                                }
                                            }
                                            // Saves the repaired profile under the tree's owner
                                            // with the original last-save value instead of the
                                            // current time.
                                            NovaUtil.Instance.SavePresetOldDateTime(savedProfile, client, loadTree.User, false, profile.LastSave);
                                        }
                                    }
                                }
                            }
                            // Same finishing steps as Version9: remap links for changed vendor
                            // ids, refresh the parent list with the remembered selection, and
                            // close.
                            client.UpdateLinksModifiedPresets(modifiedPresets, App.OEMID);
                            parent.RefreshPresetList(originalSelectedPreset);
                            this.Close();
                        }
                        else
                        {
                            NovaPDFUtils.NovaCustomControls.MessageBoxWindow NoModifiedMessageBox = new NovaPDFUtils.NovaCustomControls.MessageBoxWindow(NovaPDFUtils.NovaCustomControls.MessageBoxWindow.MessageType.Warning, NovaPDFUtils.NovaCustomControls.MessageBoxWindow.BoxType.OK)
                            {
                                MessageCaption = this.Title,
                                MessageText = App._resources["NothingToBeImportedMessage"].ToString()
                            };
                            NoModifiedMessageBox.Owner = this;
                            NoModifiedMessageBox.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                            NoModifiedMessageBox.Icon = this.Icon;
                            NoModifiedMessageBox.ShowDialog();
                        }
                    }
                }
            }
            catch (Exception)
            {
                //restore the safety copy
                try
                {
                    // Puts the backup back over the database and removes it. Failures here are
                    // ignored, and the error message is shown either way.
                    File.Copy(path + "Temp.db", path + ".db", true);
                    File.Delete(path + "Temp.db");
                }
                catch { } //was copied earlier so don't care about error
                NovaPDFUtils.NovaCustomControls.MessageBoxWindow ErrorMessageBox = new NovaPDFUtils.NovaCustomControls.MessageBoxWindow(NovaPDFUtils.NovaCustomControls.MessageBoxWindow.MessageType.Error, NovaPDFUtils.NovaCustomControls.MessageBoxWindow.BoxType.OK)
                {
                    MessageCaption = this.Title,
                    MessageText = App._resources["ErrorImportButton"].ToString()
                };
                ErrorMessageBox.Owner = this;
                ErrorMessageBox.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                ErrorMessageBox.Icon = this.Icon;
                ErrorMessageBox.ShowDialog();
            }
            // Runs after every path through this method, including the nothing-to-import warnings
            // and the error path.
            MainWindow.controlsManagement.SaveHandler.Save(this); 
        }

        /// <summary>
        /// Decides whether a profile counts as owned by someone else. Importing as the current user
        /// compares the file's owner name and domain with the Windows user. Otherwise the owner of
        /// the same id in the current database is compared by name, domain and id, and a missing
        /// local preset or owner also counts as different.
        /// </summary>
        private bool IsDifferentUser(ImportProfile importProfile)
        {
            if (importAsCurrentUser)
            {
                if (importProfile.UserName != Environment.UserName || importProfile.Domain != Environment.UserDomainName)
                {
                    return true;
                }
            }
            else
            {                
                Preset crt = client.GetPreset(importProfile.ID, App.OEMID);
                if (crt != null)
                {
                    User user = client.GetUser(crt.Owner, App.OEMID);
                    if (user != null)
                    {
                        if (user.Name != importProfile.UserName ||
                            user.Domain != importProfile.Domain ||
                            user.Id != importProfile.UserId)
                        {
                            return true;
                        }
                    }
                    else
                    {
                        return true;
                    }
                }
                else
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Removes every link with the given semantic and every preset that is the child of such a
        /// link, even if other links still refer to it. Both collections are copied with ToList
        /// first, so removing items during the loops is allowed.
        /// </summary>
        private void RemoveLinkPreset(PresetTreeData treeData, string semantic)
        {
            foreach (Link emailLink in treeData.Links.ToList())
            {
                if (emailLink.Semantic == semantic)
                {
                    treeData.Links.Remove(emailLink);
                    foreach (Preset linkPreset in treeData.Presets.ToList())
                    {
                        if (linkPreset.Id == emailLink.ChildId)
                        {
                            treeData.Presets.Remove(linkPreset);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For each "save option" link whose child preset neither prompts nor uses a dialog of its
        /// own ("None" or "Os") and appends to or inserts into existing files, adds a "merge" link
        /// from the same parent. The target is the merge preset already recorded for that save
        /// preset, or a new one that is saved and recorded. Every profile preset in the tree then
        /// gets EnableMerge set to true.
        /// </summary>
        private void TryAddingMergeOptions(PresetTreeData treeData)
        {
            foreach (Link linkSave in treeData.Links.ToList())
            {
                if (linkSave.Semantic == "save option")
                {
                    foreach (Preset savePreset in treeData.Presets.ToList())
                    {
                        if (savePreset.Id == linkSave.ChildId)
                        {
                            string promptSaveType = GetPresetXmlData(savePreset.Data, "PromptSaveType");
                            if (promptSaveType == "None" || promptSaveType == "Os")
                            {
                                string existsAction = GetPresetXmlData(savePreset.Data, "FileExistsAction");
                                if (existsAction == "AppendToExisting" || existsAction == "InsertBefore")
                                {
                                    if (saveMergeAssociation.ContainsKey(savePreset.Id))
                                    {
                                        treeData.Links.Add(
                                            new Link()
                                            {
                                                ParentId = linkSave.ParentId,
                                                ChildId = saveMergeAssociation[savePreset.Id],
                                                Semantic = "merge",
                                                Context = linkSave.ParentId,
                                                LinkId = Guid.NewGuid()
                                            }
                                        );
                                    }
                                    else
                                    {
                                        // The new merge preset copies privacy and temporary state
                                        // from the save preset; MergeType and PDFPassword are set
                                        // after Default.
                                        MergePreset mergePreset = new MergePreset()
                                        {
                                            IsDefault = false,
                                            IsRoot = false,
                                            IsPrivate = savePreset.IsPrivate,
                                            Id = Guid.NewGuid(),
                                            IsTemporary = savePreset.IsTemporary
                                        };
                                        mergePreset.Default();
                                        if (existsAction == "AppendToExisting")
                                        {
                                            mergePreset.MergeType = NovaPDFComponent.MergeComponentNamespace.MergeType.Append;
                                        }
                                        else
                                        {
                                            mergePreset.MergeType = NovaPDFComponent.MergeComponentNamespace.MergeType.InsertBefore;
                                        }
                                        mergePreset.PDFPassword = GetPresetXmlData(savePreset.Data, "PDFPassword");
                                        treeData.Links.Add(
                                            new Link()
                                            {
                                                ParentId = linkSave.ParentId,
                                                ChildId = mergePreset.Id,
                                                Semantic = "merge",
                                                Context = linkSave.ParentId,
                                                LinkId = Guid.NewGuid()
                                            }
                                        );
                                        NovaUtil.Instance.SavePreset(mergePreset, true);
                                        saveMergeAssociation.Add(savePreset.Id, mergePreset.Id);
                                    }
                                    foreach (Preset profilePreset in treeData.Presets)
                                    {
                                        if (profilePreset.Data.Contains("<NovaProfilePreset"))
                                        {
                                            // AddPresetXmlData appends a new element rather than
                                            // replacing one, and it does so for every profile
                                            // preset found in the tree.
                                            profilePreset.Data = AddPresetXmlData(profilePreset.Data, "EnableMerge", "true");
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Converts the old email setup under each "send email" link into new email presets. The
        /// type depends on SendAction: "OpenDefaultClient" or "SendDefaultClient" gives a mapi
        /// preset, anything else an SMTP one. Template and SMTP links whose parent is that email
        /// preset fill in settings, and each matching recipient link yields one entry. A delete
        /// preset is created at most once per call.
        /// </summary>
        private List<NewEmailData> GenerateNewEmailPreset(PresetTreeData treeData, string profileName)
        {
            // emailMapi starts as a plain Preset and is replaced for each send-email link whose
            // child is found. If no child is found, the values from the previous link carry over.
            WAFramework.Preset emailMapi = new WAFramework.Preset(); string semantic = string.Empty;
            String sendAction = string.Empty;
            WAFramework.Preset afterSaveDelete = null;
            List<NewEmailData> returnList = new List<NewEmailData>();
            // Stays true once the first delete preset has been made, so later DeletePDF templates
            // in the same call add none.
            bool dispenseDeletePreset = false;
            foreach (Link linkSendEmail in treeData.Links.ToList())
            {
                if (linkSendEmail.Semantic == "send email")
                {
                    foreach (Preset emailPreset in treeData.Presets)
                    {
                        if (emailPreset.Id == linkSendEmail.ChildId)
                        {
                            //find out which type of email policy it was
                            string emailData = emailPreset.Data;
                            // An absent SendAction gives an empty string, which matches neither
                            // client value and therefore selects the SMTP type.
                            sendAction = GetPresetXmlData(emailData, "SendAction");
                            if (sendAction.Equals("OpenDefaultClient") || sendAction.Equals("SendDefaultClient"))
                            {
                                //this is EmailMapi
                                emailMapi = new NovaPDFComponent.EmailMapiComponentNamespace.EmailMapiPreset();
                                semantic = "email mapi";
                                if (sendAction.Equals("OpenDefaultClient"))
                                {
                                    (emailMapi as EmailMapiPreset).SendAction = SendEmailAction.LaunchClient;
                                }
                                else
                                {
                                    (emailMapi as EmailMapiPreset).SendAction = SendEmailAction.PerformSendWithoutQuit;
                                }
                            }
                            else
                            {
                                emailMapi = new EmailSmtpPreset();
                                semantic = "email smtp";
                            }

                            //set defaults from email preset
                            emailMapi.Id = Guid.NewGuid();
                            // Reads the Metadata block first, then the named tag inside it; either
                            // one missing gives an empty string.
                            emailMapi.Metadata.Name = GetPresetXmlData(GetPresetXmlData(emailData, "Metadata"), "Name");
                            emailMapi.Metadata.Author = GetPresetXmlData(GetPresetXmlData(emailData, "Metadata"), "Author");
                            emailMapi.Metadata.Description = GetPresetXmlData(GetPresetXmlData(emailData, "Metadata"), "Description");
                            emailMapi.IsTemporary = false;
                            // Convert.ToBoolean throws on an absent or non-bool IsPrivate tag, and
                            // that exception reaches the import's error handler.
                            emailMapi.IsPrivate = Convert.ToBoolean(GetPresetXmlData(emailData, "IsPrivate"));
                            // Only "Administrator" is kept; any other creator, including "Vendor",
                            // becomes User.
                            emailMapi.Creator = GetPresetXmlData(emailData, "Creator").Equals("Administrator") ? PresetCreator.Administrator : PresetCreator.User;
                            break;
                        }
                    }
                    //set email client setup
                    afterSaveDelete = null;
                    foreach (Link emailTemplateLink in treeData.Links.ToList())
                    { 
                        if (emailTemplateLink.Semantic == "email template" && linkSendEmail.ChildId == emailTemplateLink.ParentId)
                        {
                            foreach (Preset emailTemplatePreset in treeData.Presets)
                            {
                                if (emailTemplatePreset.Id == emailTemplateLink.ChildId)
                                {
                                    if (emailMapi is EmailMapiPreset)
                                    {
                                        (emailMapi as EmailMapiPreset).Compress = Convert.ToBoolean(GetPresetXmlData(emailTemplatePreset.Data, "Compress"));
                                        (emailMapi as EmailMapiPreset).ChangeExtension = Convert.ToBoolean(GetPresetXmlData(emailTemplatePreset.Data, "ChangeExtension"));
                                        (emailMapi as EmailMapiPreset).ExtensionText = GetPresetXmlData(emailTemplatePreset.Data, "ExtensionText");
                                        (emailMapi as EmailMapiPreset).AttachPDF = Convert.ToBoolean(GetPresetXmlData(emailTemplatePreset.Data, "AttachPDF"));
                                        (emailMapi as EmailMapiPreset).LookupAddress = Convert.ToBoolean(GetPresetXmlData(emailTemplatePreset.Data, "LookupAddress"));
                                        (emailMapi as EmailMapiPreset).AttachOtherFiles = Convert.ToBoolean(GetPresetXmlData(emailTemplatePreset.Data, "AttachOtherFiles"));
                                        (emailMapi as EmailMapiPreset).OtherFiles = GetPresetXmlData(emailTemplatePreset.Data, "OtherFiles");
                                        (emailMapi as EmailMapiPreset).Subject = GetPresetXmlData(emailTemplatePreset.Data, "Subject");
                                        (emailMapi as EmailMapiPreset).Body = GetPresetXmlData(emailTemplatePreset.Data, "Body");
                                    }
                                    else
                                    {
                                        (emailMapi as EmailSmtpPreset).Compress = Convert.ToBoolean(GetPresetXmlData(emailTemplatePreset.Data, "Compress"));
                                        (emailMapi as EmailSmtpPreset).ChangeExtension = Convert.ToBoolean(GetPresetXmlData(emailTemplatePreset.Data, "ChangeExtension"));
                                        (emailMapi as EmailSmtpPreset).ExtensionText = GetPresetXmlData(emailTemplatePreset.Data, "ExtensionText");
                                        (emailMapi as EmailSmtpPreset).AttachPDF = Convert.ToBoolean(GetPresetXmlData(emailTemplatePreset.Data, "AttachPDF"));
                                        (emailMapi as EmailSmtpPreset).LookupAddress = Convert.ToBoolean(GetPresetXmlData(emailTemplatePreset.Data, "LookupAddress"));
                                        (emailMapi as EmailSmtpPreset).AttachOtherFiles = Convert.ToBoolean(GetPresetXmlData(emailTemplatePreset.Data, "AttachOtherFiles"));
                                        (emailMapi as EmailSmtpPreset).OtherFiles = GetPresetXmlData(emailTemplatePreset.Data, "OtherFiles");
                                        (emailMapi as EmailSmtpPreset).Subject = GetPresetXmlData(emailTemplatePreset.Data, "Subject");
                                        (emailMapi as EmailSmtpPreset).Body = GetPresetXmlData(emailTemplatePreset.Data, "Body");
                                    }
                                    // Stops at the first matching template. A DeletePDF value of
                                    // true creates the one delete preset allowed per call. For
                                    // example, with two send-email links whose templates both
                                    // delete the PDF, only the first link's recipient gets a
                                    // delete preset.
                                    if (dispenseDeletePreset || !Convert.ToBoolean(GetPresetXmlData(emailTemplatePreset.Data, "DeletePDF")))
                                    {
                                        break;
                                    }
                                    else
                                    {
                                        dispenseDeletePreset = true;
                                        afterSaveDelete = new AfterSaveDeletePreset();
                                        afterSaveDelete.Id = Guid.NewGuid();
                                        // Name is the profile name, a space and a resource text;
                                        // the description also comes from resources. Author,
                                        // privacy and creator follow the email preset.
                                        afterSaveDelete.Metadata.Name = profileName + " " + App._resources["*AFTERSAVEDELETEN-Original"].ToString();
                                        afterSaveDelete.Metadata.Author = emailMapi.Metadata.Author;
                                        afterSaveDelete.Metadata.Description = App._resources["*AFTERSAVEDELETED-Original"].ToString();
                                        afterSaveDelete.IsTemporary = false;
                                        afterSaveDelete.IsPrivate = emailMapi.IsPrivate;
                                        afterSaveDelete.Creator = emailMapi.Creator;
                                        (afterSaveDelete as AfterSaveDeletePreset).DeleteOriginalSourceFile = true;
                                        break;
                                    }
                                }
                            }
                        }
                        // SMTP server settings are read only when the email preset is of the SMTP
                        // type. Convert.ToInt32 on Port throws when the tag is absent or not a
                        // number.
                        if (emailMapi is EmailSmtpPreset && emailTemplateLink.Semantic == "smtp" && linkSendEmail.ChildId == emailTemplateLink.ParentId)
                        {
                            foreach (Preset smtpPreset in treeData.Presets)
                            {
                                if (smtpPreset.Id == emailTemplateLink.ChildId)
                                {
                                    (emailMapi as EmailSmtpPreset).Server = GetPresetXmlData(smtpPreset.Data, "Server");
                                    (emailMapi as EmailSmtpPreset).Port = Convert.ToInt32(GetPresetXmlData(smtpPreset.Data, "Port"));
                                    (emailMapi as EmailSmtpPreset).RequiresSSL = Convert.ToBoolean(GetPresetXmlData(smtpPreset.Data, "RequiresSSL"));
                                    (emailMapi as EmailSmtpPreset).RequiresTLS = Convert.ToBoolean(GetPresetXmlData(smtpPreset.Data, "RequiresTLS"));
                                    (emailMapi as EmailSmtpPreset).AuthenticationRequired = Convert.ToBoolean(GetPresetXmlData(smtpPreset.Data, "AuthenticationRequired"));
                                    (emailMapi as EmailSmtpPreset).Account = GetPresetXmlData(smtpPreset.Data, "Account");
                                    (emailMapi as EmailSmtpPreset).Password = GetPresetXmlData(smtpPreset.Data, "Password");
                                    break;
                                }
                            }
                        }
                    }

                    // Placeholder, replaced by a copy of the email preset for each matching
                    // recipient link.
                    WAFramework.Preset recipientPreset = new WAFramework.Preset();
                    foreach (Link emailRecipientsLinks in treeData.Links.ToList())
                    {
                        if (emailRecipientsLinks.Semantic == "email recipient" && linkSendEmail.ChildId == emailRecipientsLinks.ParentId)
                        {
                            foreach (Preset emailRecipientsPreset in treeData.Presets)
                            {
                                if (emailRecipientsPreset.Id == emailRecipientsLinks.ChildId)
                                {
                                    if (emailMapi is EmailMapiPreset)
                                    {
                                        // Each recipient entry starts from a copy of the shared
                                        // email preset with its own new id, then gets the four
                                        // address fields.
                                        recipientPreset = new EmailMapiPreset(emailMapi as EmailMapiPreset);
                                        recipientPreset.Id = Guid.NewGuid();
                                        (recipientPreset as EmailMapiPreset).FromAddress = GetPresetXmlData(emailRecipientsPreset.Data, "FromAddress");
                                        (recipientPreset as EmailMapiPreset).ToAddress = GetPresetXmlData(emailRecipientsPreset.Data, "ToAddress");
                                        (recipientPreset as EmailMapiPreset).CCAddress = GetPresetXmlData(emailRecipientsPreset.Data, "CCAddress");
                                        (recipientPreset as EmailMapiPreset).BCCAddress = GetPresetXmlData(emailRecipientsPreset.Data, "BCCAddress");
                                    }
                                    else if (emailMapi is EmailSmtpPreset)
                                    {
                                        recipientPreset = new EmailSmtpPreset(emailMapi as EmailSmtpPreset);
                                        recipientPreset.Id = Guid.NewGuid();
                                        (recipientPreset as EmailSmtpPreset).FromAddress = GetPresetXmlData(emailRecipientsPreset.Data, "FromAddress");
                                        (recipientPreset as EmailSmtpPreset).ToAddress = GetPresetXmlData(emailRecipientsPreset.Data, "ToAddress");
                                        (recipientPreset as EmailSmtpPreset).CCAddress = GetPresetXmlData(emailRecipientsPreset.Data, "CCAddress");
                                        (recipientPreset as EmailSmtpPreset).BCCAddress = GetPresetXmlData(emailRecipientsPreset.Data, "BCCAddress");
                                    }
                                    // Serializes the recipient preset, and the delete preset if
                                    // one is pending, into service presets. The pending delete
                                    // preset is then cleared, so only the first recipient of a
                                    // link receives it.
                                    returnList.Add(new NewEmailData() { EmailPreset = NovaUtil.Instance.SerializePreset(recipientPreset, false), Semantic = semantic, Creator = emailMapi.Creator, DeletePreset = afterSaveDelete == null ? null : NovaUtil.Instance.SerializePreset(afterSaveDelete, false) });
                                    afterSaveDelete = null;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            // Empty when the tree has no "send email" links or none of them has a recipient link.
            return returnList;
        }

        /// <summary>
        /// Builds the action child for a new email or delete preset: named after the parent,
        /// cancelling on failure, temporary and removable. It copies the parent's privacy and takes
        /// the given creator, then returns it serialized for the service.
        /// </summary>
        private Preset AddActionPreset(Preset parentPreset, PresetCreator creator)
        {
            ActionPreset preset = NovaUtil.CreateNewContextualPreset("profile/generate PDF/action") as ActionPreset;
            preset.ActionName = parentPreset.Name;
            preset.FailAction = FailActionType.Cancel;
            preset.IsDefault = false;
            preset.IsTemporary = true;
            preset.IsPrivate = parentPreset.IsPrivate;
            preset.Creator = creator;
            preset.Id = Guid.NewGuid();
            preset.AllowRemoval = true;
            return NovaUtil.Instance.SerializePreset(preset, false);
        }

        /// <summary>
        /// Plain text lookup, not XML parsing: returns the text between the first "&lt;tag&gt;" and
        /// the first "&lt;/tag&gt;". For data "&lt;Port&gt;25&lt;/Port&gt;" and tag "Port", start
        /// is 0 + 4 + 2 = 6 and end is 8, giving "25". A tag with attributes or a self-closing tag
        /// is not matched and gives an empty string.
        /// </summary>
        private string GetPresetXmlData(string presetData, string xmlTag)
        {
            if (presetData.IndexOf("<" + xmlTag + ">") > -1)
            {
                int start = presetData.IndexOf("<" + xmlTag + ">") + xmlTag.Length + 2;
                int end = presetData.IndexOf("</" + xmlTag + ">");
                return presetData.Substring(start, end - start);
            }
            return string.Empty;
        }

        /// <summary>
        /// Replaces the text between the first "&lt;tag&gt;" and "&lt;/tag&gt;" with the new value
        /// and returns the data unchanged when the tag is absent. For example,
        /// "&lt;Creator&gt;Vendor&lt;/Creator&gt;" with "User" becomes
        /// "&lt;Creator&gt;User&lt;/Creator&gt;".
        /// </summary>
        private string UpdatePresetXmlData(string presetData, string xmlTag, string newValue)
        {
            if (presetData.IndexOf("<" + xmlTag + ">") > -1)
            {
                int start = presetData.IndexOf("<" + xmlTag + ">") + xmlTag.Length + 2;
                int end = presetData.IndexOf("</" + xmlTag + ">");
                return presetData.Substring(0, start) + newValue + presetData.Substring(end);
            }
            return presetData;
        }

        private string RemovePresetXmlData(string presetData, string xmlTag)
        {
            if (presetData.IndexOf("<" + xmlTag + ">") > -1)
            {
                int start = presetData.IndexOf("<" + xmlTag + ">");
                int end = presetData.IndexOf("</" + xmlTag + ">") + xmlTag.Length + 2;
                return presetData.Substring(0, start) + presetData.Substring(end);
            }
            return presetData;
        }

        /// <summary>
        /// Inserts a new element just before the first "&lt;/NovaProfilePreset&gt;". For example,
        /// EnableMerge with "true" turns "...&lt;A&gt;1&lt;/A&gt;&lt;/NovaProfilePreset&gt;" into
        /// "...&lt;A&gt;1&lt;/A&gt;&lt;EnableMerge&gt;true&lt;/EnableMerge&gt;&lt;/NovaProfilePreset&gt;".
        /// If that closing tag is absent, IndexOf returns -1 and Substring throws.
        /// </summary>
        private string AddPresetXmlData(string presetData, string xmlTag, string value)
        {
            int end = presetData.IndexOf("</NovaProfilePreset>");
            return presetData.Substring(0, end) + "<" + xmlTag + ">" + value + "</" + xmlTag + ">" + presetData.Substring(end);
        }

        public uint ComputeCRC32(byte[] fileBytes)
        {
            // Delegates the checksum over the given bytes to Ops.UtilOps.ComputeCRC32.
            return Ops.UtilOps.ComputeCRC32(fileBytes);
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Lets the shared cancel handler act on this window before it closes; Window_Closing
            // then releases the client.
            MainWindow.controlsManagement.CancelHandler.Cancel(this);
            this.Close();
        }

        /// <summary>
        /// Outside admin mode the public/private button group is disabled. In admin mode with a
        /// Version7 file, the button that would change the selected profile's current PublicProfile
        /// value is enabled and the other disabled. CancelHandler.Cancel is called after every
        /// selection change.
        /// </summary>
        private void PublicProfilesListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            //Do this check only if in admin mode
            if(!this.IsAdminMode)
            {
                this.PublicPrivateButtons.IsEnabled = false;
            }
            else
            {
                //Use this only for version 7.x
                if (this.ImportingVersion == Version.Version7)
                {
                    IniParser.SectionPair pair = new IniParser.SectionPair();
                    pair.Key = "PublicProfile";
                    pair.Section = ((sender as ListView).SelectedItem as ImportProfile).ProfileName;
                    string keyValue = this.parser.keyPairs[pair].ToString();
                    // Only the exact text "0" counts as private and enables the Public button; any
                    // other value enables the Private button.
                    if (string.Compare(keyValue, "0") == 0)
                    {
                        this.PublicProfileButton.IsEnabled = true;
                        this.PrivateProfileButton.IsEnabled = false;
                    }
                    else
                    {
                        this.PublicProfileButton.IsEnabled = false;
                        this.PrivateProfileButton.IsEnabled = true;
                    }
                }
            }
            MainWindow.controlsManagement.CancelHandler.Cancel(this);
        }

        /// <summary>
        /// Writes "1" into the parser's PublicProfile key for the selected profile and marks the
        /// matching list entry public. OkButton_Click later reads that key to decide what a
        /// non-admin import drops.
        /// </summary>
        private void PublicProfileButton_Click(object sender, RoutedEventArgs e)
        {
            //change the state of the .ini file
            IniParser.SectionPair pair = new IniParser.SectionPair();
            pair.Key = "PublicProfile";
            pair.Section = (this.PublicProfilesListView.SelectedItem as ImportProfile).ProfileName;
            this.parser.keyPairs[pair] = "1";
            this.ProfilesList[this.getProfile(pair.Section)].IsPublic = true;
            //set buttons status
            this.PublicProfileButton.IsEnabled = false;
            this.PrivateProfileButton.IsEnabled = true;
        }

        /// <summary>
        /// Mirror of the public button: writes "0" and marks the matching list entry private.
        /// </summary>
        private void PrivateProfileButton_Click(object sender, RoutedEventArgs e)
        {
            //change the state of the .ini file
            IniParser.SectionPair pair = new IniParser.SectionPair();
            pair.Key = "PublicProfile";
            pair.Section = (this.PublicProfilesListView.SelectedItem as ImportProfile).ProfileName;
            this.parser.keyPairs[pair] = "0";
            this.ProfilesList[this.getProfile(pair.Section)].IsPublic = false;
            //set buttons status
            this.PublicProfileButton.IsEnabled = true;
            this.PrivateProfileButton.IsEnabled = false;
        }

        /// <summary>
        /// Returns the index of the first entry whose name equals the given one exactly, with case
        /// counted, or -1 when none does.
        /// </summary>
        public int getProfile(string name)
        {
            for (int i = 0; i < this.ProfilesList.Count; i++)
            {
                if (this.ProfilesList[i].ProfileName.Equals(name))
                    return i;
            }
            return -1;
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Cleared first so the static flag is reset even if disposing the client throws.
            IsOpened = false;

            // The client is disposed only when it implements IDisposable, and any exception from
            // Dispose is ignored. Setting the field to null means a later read would create a new
            // client.
            IDisposable disposableClient = this.client as IDisposable;
            if (disposableClient != null)
            {
                try
                {
                    disposableClient.Dispose();
                }
                catch { }
            }
            this.client = null;
        }

        private void LoadFileButton_Click(object sender, RoutedEventArgs e)
        {
            // Re-reads whatever FileName holds now, so a path typed by hand can be loaded without
            // the browse dialog.
            if(this.ReadImportFile())
                this.OkButton.IsEnabled = true;
        }

        /// <summary>
        /// Checks for carriage return in text field
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ImportFileNameTextBox_PreviewKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Marks every key-up as handled, not only Return. On Return a successful read enables
            // OK; a failed one moves focus to the browse button.
            e.Handled = true;
            if (sender is TextBox && e.Key == System.Windows.Input.Key.Return)           
            {
                if (this.ReadImportFile())
                {
                    this.OkButton.IsEnabled = true;
                    return;
                }
                this.BrowseImportFileButton.Focus();
            }
        }
    }
}
