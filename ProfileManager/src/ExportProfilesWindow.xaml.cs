/*
 * Lets the user pick a source database, lists its users with a checkbox each, and writes a new
 * .nvd file holding the chosen presets. Choosing a source, by browsing or with the default radio
 * button, calls LoadPresets, which creates the service client and fills both UsersList and the
 * ListView. OkButton_Click reuses that client. It copies the whole source to the target, calls two
 * cleanup operations on the copy, and then re-saves the public profiles and presets and each
 * checked user's private presets into it. Window_Closing disposes the client and clears the static
 * IsOpened flag.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ServiceClient.WAFService;
using NovaPDFUtils.NovaCustomControls;
using Microsoft.Win32;

namespace ProfileManager
{
    /// <summary>
    /// Interaction logic for ExportProfilesWindow.xaml
    /// </summary>
    public partial class ExportProfilesWindow : Window, INotifyPropertyChanged
    {
        private bool exportDefault;
        /// <summary>
        /// Path of the source database; every read in LoadPresets and OkButton_Click goes to this
        /// file.
        /// </summary>
        private string fileName;
        /// <summary>
        /// Target path; OkButton_Click appends .nvd when it does not already end that way.
        /// </summary>
        private string exportToFileName;
        /// <summary>
        /// Together with exportPrivate, selects the parts of the export that run: public profiles
        /// and presets, and the private presets of checked users.
        /// </summary>
        private bool exportPublic;
        private bool exportPrivate;
        /// <summary>
        /// Filled in step with UsersListView; OkButton_Click reads ToBeExported from this list, not
        /// from the view.
        /// </summary>
        private List<ExportProfile> usersList;
        /// <summary>
        /// Static, so one flag is shared by every instance: the constructor sets it true and
        /// Window_Closing sets it false.
        /// </summary>
        public static bool IsOpened;

        /// <summary>
        /// Created lazily by LoadPresets, reused by OkButton_Click, and disposed and cleared in
        /// Window_Closing.
        /// </summary>
        private WAFServiceContract client;
        /**
         * Atributul exportDefault
         * **/
        public bool ExportDefault
        {
            get { return this.exportDefault; }
            set
            {
                this.exportDefault = value;
                this.OnPropertyChanged("ExportDefault");
            }
        }

        /*
         * Atributul fileName
         * **/
        public string FileName
        {
            get { return this.fileName; }
            set
            {
                this.fileName = value;
                this.OnPropertyChanged("FileName");
            }
        }

        /**
         * Atributul exportToFileName
         * **/
        public string ExportToFileName
        {
            get { return this.exportToFileName; }
            set
            {
                this.exportToFileName = value;
                this.OnPropertyChanged("ExportToFileName");
            }
        }

        /**
         * Atributul exportPublic
         **/
        public bool ExportPublic
        {
            get { return this.exportPublic; }
            set
            {
                this.exportPublic = value;
                OnPropertyChanged("ExportPublic");
            }
        }

        /**
         * Atributul exportPrivate
         **/
        public bool ExportPrivate
        {
            get { return this.exportPrivate; }
            set
            {
                this.exportPrivate = value;
                OnPropertyChanged("ExportPrivate");
            }
        }

        /**
         *  Atributul usersList
         **/
        public List<ExportProfile> UsersList
        {
            get { return this.usersList; }
            set
            {
                this.usersList = value;
                OnPropertyChanged("UsersList");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        ///Constructor
        /// </summary>
        public ExportProfilesWindow(ImageSource icon)
        {
            InitializeComponent();

            // Binding against the window itself gives the XAML access to the properties above.
            this.DataContext = this;

            IsOpened=true;

            this.UsersList = new List<ExportProfile>();

            this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;

            this.Title = App._resources["ExportProfilesWindowTitle"].ToString();

            // All three options start enabled, so by default both public and private presets are
            // exported.
            this.ExportDefault = true;
            this.ExportPublic = true;
            this.ExportPrivate = true;

            this.Icon = icon;
            
        }

        /// <summary>
        /// Browse button for export from profiles
        /// </summary>
        private void BrowseExportFileButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // CheckFileExists is false, so a path to a file that does not exist yet can be
                // picked. Any exception from the dialog or from loading users is shown in an error
                // box instead of being thrown.
                Microsoft.Win32.OpenFileDialog fileDialog = new OpenFileDialog();

                fileDialog.CheckFileExists = false;
                fileDialog.Filter = "Database Files |*.db";

                bool? result = fileDialog.ShowDialog();

                if (result == true)
                {
                    this.FileName = fileDialog.FileName;

                    // Reloading right after the path changes keeps the user list matched to the
                    // chosen database.
                    LoadPresets();
                }

            }
            catch (Exception ex)
            {
                MessageBoxWindow msgWindow = new MessageBoxWindow(MessageBoxWindow.MessageType.Error, MessageBoxWindow.BoxType.OK);

                msgWindow.MessageCaption = this.Title;
                msgWindow.MessageText = App._resources["ErrorExportFile"].ToString();

                msgWindow.Owner = this;
                msgWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                msgWindow.Icon = Icon;
                msgWindow.ShowDialog();
            }
        }

        private void LoadPresets()
        {
            // Both the list and the view are emptied, so a reload replaces the rows instead of
            // appending to them. An exception from clearing Items, such as the one WPF raises
            // while ItemsSource is in use, is swallowed.
            this.UsersList.Clear();
            try
            {
                this.UsersListView.Items.Clear();
            }
            catch { }
            
            if (this.client == null)
            {
                // A non-empty App.Port selects the endpoint at App.RemoteAddress; otherwise the
                // endpoint configured under the same binding name is used.
                if(App.Port != null && App.Port != String.Empty)
                {
                    this.client=new WAFServiceContractClient("BasicHttpBinding_WAFServiceContract",App.RemoteAddress);
                }
                else
                {
                    this.client = new WAFServiceContractClient("BasicHttpBinding_WAFServiceContract");
                }
            }

            // The service returns every user in the source. IsUserValid drops the filtered
            // account, and each user that remains is added already checked (ToBeExported true).
            Collection<User> users=this.client.GetAllUsers(FileName);

            ExportProfile expProfile;
            foreach(User user in users)
            {
                if(IsUserValid(user)==true)
                {
                    expProfile= new ExportProfile();
                    expProfile.ToBeExported = true;
                    expProfile.UserId=user.Id;
                    expProfile.UserName = user.Name;
                    expProfile.Domain = user.Domain;

                    this.UsersList.Add(expProfile);
                    this.UsersListView.Items.Add(expProfile);

                }
                
            }
                this.DataContext = this;//CHEIE
        }

        /// <summary>
        /// Keeps every user except the one hard-coded name and domain pair, which is kept only when
        /// the current Windows session runs under that same name and domain. For example, that
        /// account listed while another account is logged on returns false, and the user is hidden.
        /// </summary>
        private bool IsUserValid(User user)
        {
            if(user.Name == "Admin" && user.Domain == "DEVHOST")
            {
                if(Environment.UserName=="Admin" && Environment.UserDomainName=="DEVHOST")
                {
                    return true;
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Export button click action.
        /// </summary>
        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // Set whenever a "nothing to export" box is shown; the window then stays open instead
            // of closing with DialogResult true.
            bool isMsgBoxOpened=false;

            // Rejects a missing or nonexistent source file, an empty target, and any target that
            // contains a dot but does not end in .nvd. A target without a dot passes and gets .nvd
            // appended later: "out" becomes "out.nvd", while "out.db" is rejected.
            if ((this.FileName == null) || (this.FileName == String.Empty) || (!File.Exists(this.FileName)) || (this.ExportToFileName == null) || (this.ExportToFileName == String.Empty) || ((this.ExportToFileName.Contains('.')) && (!this.ExportToFileName.EndsWith(".nvd"))))
            {
                MessageBoxWindow msgWindow = new MessageBoxWindow(MessageBoxWindow.MessageType.Question, MessageBoxWindow.BoxType.OK);
                msgWindow.MessageCaption = this.Title;
                msgWindow.MessageText = App._resources["ExportFilesErrorMessage"].ToString();

                msgWindow.Owner = this;
                msgWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                msgWindow.Icon = Icon;
                msgWindow.ShowDialog();
                return;
            }
            // Stops when both options are off, or when only private is on and no user is checked.
            // With public on, this check waits until the public collections have been fetched.
            if ((this.ExportPublic == false && this.ExportPrivate == false) || (this.ExportPublic == false && this.ExportPrivate == true && (UsersList == null || UsersList.Count == 0 || UsersList.Count(user => user.ToBeExported == true) == 0)))
            {
                MessageBoxWindow msgWindow = new MessageBoxWindow(MessageBoxWindow.MessageType.Error, MessageBoxWindow.BoxType.OK);

                msgWindow.MessageCaption = this.Title;
                msgWindow.MessageText = App._resources["NothingToBeExportedMessage"].ToString();

                msgWindow.Owner = this;
                msgWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                msgWindow.Icon = Icon;
                msgWindow.ShowDialog();
                isMsgBoxOpened = true;
            }
            else
            {
                if (!ExportToFileName.EndsWith(".nvd"))
                {
                    ExportToFileName += ".nvd";
                }

                // The target is created and then overwritten by a full copy of the source, so the
                // export starts as a duplicate of the whole database.
                FileStream fs = File.Create(ExportToFileName);
                fs.Close();
                File.Copy(FileName, ExportToFileName,true);

                // Both calls take the target path, not the source, and run before any preset is
                // saved into it.
                client.ResetFactoryCustomPath(ExportToFileName);
                client.RemoveLicensingDataCustomPath(ExportToFileName);

                Collection<Preset> publicProfiles;
                Collection<Preset> publicPresets;

                /////PUBLIC
                if (this.ExportPublic == true)
                {
                    // Public profiles and public presets are read from the source in two separate
                    // calls.
                    publicProfiles = client.GetAllPublicProfilesCustomPath(FileName);
                    publicPresets = client.GetAllPublicPresetsCustomPath(FileName);

                    // The warning shows only when both public collections are empty and no checked
                    // user leaves private work to do. The goto then skips the public loops and
                    // lands on the private section, which ExportPrivate gates.
                    if ((publicProfiles == null || publicProfiles.Count == 0) )
                    {
                        if ((publicPresets==null || publicPresets.Count==0))
                        {
                            if ((this.ExportPrivate == false) || (this.ExportPrivate == true && (UsersList == null || UsersList.Count == 0 || UsersList.Count(user => user.ToBeExported == true) == 0)))
                            {
                                MessageBoxWindow msgWindow = new MessageBoxWindow(MessageBoxWindow.MessageType.Error, MessageBoxWindow.BoxType.OK);

                                msgWindow.MessageCaption = this.Title;
                                msgWindow.MessageText = App._resources["NothingToBeExportedMessage"].ToString();

                                msgWindow.Owner = this;
                                msgWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                                msgWindow.Icon = Icon;
                                msgWindow.ShowDialog();
                                isMsgBoxOpened = true;
                                goto outLoop;


                            }
                        }
                        
                    }
                    // Coalescing to an empty collection lets a null result skip the loop without
                    // throwing.
                    foreach (Preset profile in publicProfiles ?? new Collection<Preset>())
                    {
                        // Each tree is loaded from the source and saved into the target. If its
                        // owner is found in the source, a fresh User copying domain, name and id
                        // is attached. If not, and the preset is a vendor one, the fixed vendor
                        // user is attached. Otherwise the tree keeps the User it was loaded with.
                        PresetTreeData presetData = client.LoadPresetTreeCustomPath(profile.Id, FileName);

                        User u = client.GetUserCustomPath(profile.Owner, this.FileName);

                        if (u != null)
                        {
                            presetData.User = new User { Domain = u.Domain, Name = u.Name, Id = u.Id };
                        }
                        else
                        {
                            if (profile.IsVendor)
                            {
                                presetData.User = new User { Domain = "Prilaria", Name = "Vendor", Id = Guid.Parse("E631AA7DD6BB489C8F25CFDB1B4FD367") };
                            }
                        }
                        client.SavePresetTreeCustomPath(presetData, this.ExportToFileName);
                    }

                    // Public presets follow the same load, owner lookup and save steps as the
                    // profiles above.
                    foreach (Preset preset in publicPresets ?? new Collection<Preset>())
                    {
                        PresetTreeData presetData = client.LoadPresetTreeCustomPath(preset.Id, FileName);

                        User u = client.GetUserCustomPath(preset.Owner, this.FileName);

                        if (u != null)
                        {
                            presetData.User = new User { Domain = u.Domain, Name = u.Name, Id = u.Id };
                        }
                        else
                        {
                            if (preset.IsVendor)
                            {
                                presetData.User = new User { Domain = "Prilaria", Name = "Vendor", Id = Guid.Parse("E631AA7DD6BB489C8F25CFDB1B4FD367") };
                            }
                        }

                        client.SavePresetTreeCustomPath(presetData, this.ExportToFileName);
                    }
                }
            // Reached after the public loops, by the goto, or directly when public is off.
            outLoop:
                ////PRIVATE
                if (this.ExportPrivate == true)
                {
                    // Only users still checked in UsersList contribute; their private presets are
                    // queried from the source by user id.
                    foreach (ExportProfile user in this.UsersList)
                    {
                        if (user.ToBeExported == true)
                        {
                            Collection<Preset> privateProfiles = client.GetAllPrivatePresetsCustomPath(FileName, user.UserId);
                            foreach (Preset profile in privateProfiles)
                            {
                                PresetTreeData presetData = client.LoadPresetTreeCustomPath(profile.Id, FileName);

                                User u = client.GetUserCustomPath(profile.Owner, this.FileName);

                                if (u != null)
                                {
                                    presetData.User = new User { Domain = u.Domain, Name = u.Name, Id = u.Id };
                                }
                                else
                                {
                                    if (profile.IsVendor)
                                    {
                                        presetData.User = new User { Domain = "Prilaria", Name = "Vendor", Id = Guid.Parse("E631AA7DD6BB489C8F25CFDB1B4FD367") };
                                    }
                                }
                                client.SavePresetTreeCustomPath(presetData, this.ExportToFileName);

                                // The children of each saved private tree that are not marked
                                // private are also loaded and saved one by one, each with its own
                                // owner resolved in the same way.
                                foreach (Preset pPreset in presetData.Presets)
                                {
                                    if (!pPreset.IsPrivate)
                                    {
                                        PresetTreeData prPresetData = client.LoadPresetTreeCustomPath(pPreset.Id, FileName);

                                        User pPresetOwner = client.GetUserCustomPath(pPreset.Owner, this.FileName);

                                        if (pPresetOwner != null)
                                        {
                                            prPresetData.User = new User { Domain = pPresetOwner.Domain, Name = pPresetOwner.Name, Id = pPresetOwner.Id };
                                        }
                                        else
                                        {
                                            if (pPreset.IsVendor)
                                            {
                                                prPresetData.User = new User { Domain = "Prilaria", Name = "Vendor", Id = Guid.Parse("E631AA7DD6BB489C8F25CFDB1B4FD367") };
                                            }
                                        }

                                        client.SavePresetTreeCustomPath(prPresetData, this.ExportToFileName);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            
            // The window closes with DialogResult true only when no warning was shown, so
            // ShowDialog returns true to the caller.
            if (isMsgBoxOpened == false)
            {
                this.DialogResult = true;
                this.Close();
            }
        }

        /// <summary>
        /// Cancel button action.
        /// </summary>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult to false makes ShowDialog return false to the caller.
            this.DialogResult = false;
            this.Close();
        }

        /// <summary>
        /// Handling Closing event
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Runs on each close, whether from OK, Cancel or the title bar, and resets the static
            // flag.
            IsOpened = false;

            // The client is disposed only if it implements IDisposable. An exception from Dispose
            // is swallowed so the close goes ahead, and the field is cleared either way.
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

        /// <summary>
        /// Handling the Select All button click event
        /// </summary>
        private void SelectAllUsersButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.UsersListView.HasItems == true)
            {
                this.UsersListView.SelectAll();
            }
        }

        /// <summary>
        /// Handling the Unselect All button click event
        /// </summary>
        private void UnselectAllUsersButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.UsersListView.HasItems == true)
            {
                this.UsersListView.UnselectAll();
            }
        }

        /// <summary>
        /// Handles the event when pressing the Browse button
        /// </summary>
        private void ExportToBrowseButton_Click(object sender, RoutedEventArgs e)
        {
            // Any path may be picked, existing or not; the .nvd filter only narrows what the
            // dialog lists, and OkButton_Click performs the real extension check.
            Microsoft.Win32.OpenFileDialog fileDialog = new OpenFileDialog();

            fileDialog.CheckFileExists = false;
            fileDialog.Filter = "Database Files |*.nvd";

            bool? result = fileDialog.ShowDialog();

            if (result == true)
            {
                this.ExportToFileName = fileDialog.FileName;
            }
        }

        private void exportDefaultRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            // Builds the default source path from the common application data folder, a vendor
            // folder, a product folder tagged with the entry assembly's major version, and
            // App.OEMID used as both a subfolder and the file name. For example, version 9 and
            // OEMID "ID" give ...\<vendor>\<product> 9\ID\ID.db. The users are then loaded from
            // that file.
            this.FileName = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Prilaria\novaPDF " + Assembly.GetEntryAssembly().GetName().Version.Major.ToString() + @"\" + App.OEMID + @"\" + App.OEMID + ".db";
            LoadPresets();
        }
    }
}
