namespace SeldaNia
{
    #region USING DIRECTIVES

    using AutoUpdaterDotNET;
    using PlanetFaxAPI.Models;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;


    #endregion

    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : PlanetWindow
    {
        /// <summary>
        /// The setter is the only place that changes the send button's state. It is true while a
        /// contact is selected in any grid.
        /// </summary>
        public bool AbleToSend
        {
            get { return _ableToSend; }
            set
            {
                _ableToSend = value;

                if (_ableToSend)
                {
                    sendFaxButton.IsEnabled = true;
                }
                else
                {
                    sendFaxButton.IsEnabled = false;
                }
            }
        }

        /// <summary>
        /// This stays false until the send button is clicked.
        /// </summary>
        private bool _faxSent;
        private bool _ableToSend;

        /// <summary>
        /// Only one of the four selected-contact properties is non-null at a time. The grid
        /// selection handlers enforce this.
        /// </summary>
        public UserContactResponse SelectedUserContact { get; set; }
        public UserContactResponse SelectedRecentContact { get; set; }
        public CompanyContactResponse SelectedCompanyContact { get; set; }
        public DepartmentContactResponse SelectedDepartmentContact { get; set; }
        public DepartmentResponse SelectedDepartment { get; set; }
        public UserResponse User { get; set; }

        public MainWindow()
        {
            InitializeComponent();

            // Set path passed from app args to document source
            if (App.PdfPath != string.Empty)
            {
                // Document is passed through command line args.
                this.pdfView.OpenDocument(App.PdfPath);
                this.pdfView.ZoomMode = DevExpress.Xpf.DocumentViewer.ZoomMode.FitAlways;
            }
            else
            {
                // No document was passed: the viewer holds none yet.
                App.PdfPath = this.pdfView.DocumentSource?.ToString() ?? string.Empty;
            }

            // This starts false so the send button stays disabled until a contact is picked.
            this.AbleToSend = false;
            // User has to be set before UpdatePermissions, which reads its permission flags.
            User = Session.User();
            userNameLabel.Content = User.Username;

            // PlanetWindow_Closing reads this to decide whether to warn about quitting before a
            // fax was sent.
            _faxSent = false;

            // Only administrators check for application updates
            if (Lib.IsAdmin())
            {
                AutoUpdater.Start(Properties.Settings.Default.UpdateAddr);
            }

            // Permissions only disable controls. Nothing here re-enables them, so this runs once
            // per window.
            UpdatePermissions();
        }
        
        /// <summary>
        /// Updates whether certain buttons/tabs are enabled depending on the permissions held by the logged in user
        /// </summary>
        public void UpdatePermissions()
        {
            // Company tab
            if (!User.CanCreateCompanyContact)
            {
                // The label is disabled together with the inputs so the whole new-contact area
                // looks inactive.
                newCompanyContactCompanyNameBox.IsEnabled = false;
                newCompanyContactFaxNumberBox.IsEnabled = false;
                newCompanyContactNameBox.IsEnabled = false;
                newCompanyContactSaveButton.IsEnabled = false;
                newCompanyContactLabel.IsEnabled = false;
            }
            // The whole context menu is disabled if either the modify or the delete permission is
            // missing, which turns off both Edit and Delete.
            if (!User.CanModifyCompanyContact | !User.CanDeleteCompanyContact)
            {
                companyContactsDataGrid.ContextMenu.IsEnabled = false;
            }

            // Department tab
            if (!User.CanCreateDepartmentContact)
            {
                newDepartmentContactCompanyBox.IsEnabled = false;
                newDepartmentContactFaxNumberBox.IsEnabled = false;
                newDepartmentContactNameBox.IsEnabled = false;
                saveDepartmentContactButton.IsEnabled = false;
                newDepartmentContactLabel.IsEnabled = false;
            }
            if (!User.CanModifyDepartmentContact | !User.CanDeleteDepartmentContact)
            {
                departmentContactsDataGrid.ContextMenu.IsEnabled = false;
            }

            // Settings button
            if (!User.CanModifyAllUsers & !User.CanModifyDepartmentUsers)
            {
                settingsButton.IsEnabled = false;
            }
        }

        /// <summary>
        /// When the department select box is loaded, load departments into combobox from the backend
        /// </summary>
        private async void departmentSelect_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again when the tab is shown again, so this fetch and the reset to
            // the user's own department repeat then.
            IEnumerable<DepartmentResponse> depts = await Dept.GetAllDepartments();

            this.departmentSelect.ItemsSource = depts;
            // SelectedValuePath is "id" in the XAML, so this selects the department whose id
            // equals the user's DepartmentID. Setting it raises SelectionChanged, which refreshes
            // the grids before the next line runs.
            this.departmentSelect.SelectedValue = User.DepartmentID;
            SelectedDepartment = (DepartmentResponse)this.departmentSelect.SelectedItem;
        }

        /// <summary>
        /// When the selection of the department combobox is changed, refresh the data grids
        /// </summary>
        private async void departmentSelect_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // This also runs when departmentSelect_Loaded sets SelectedValue, so the first refresh
            // already uses the user's department.
            SelectedDepartment = (DepartmentResponse)this.departmentSelect.SelectedItem;

            await RefreshGrids();
        }

        /// <summary>
        /// When the user contact data grid is loaded, load user's private contacts into the grid
        /// </summary>
        private async void userContactsDataGrid_Loaded(object sender, RoutedEventArgs e)
        {
            // Each grid loads itself on Loaded. Later updates go through RefreshGrids.
            IEnumerable<UserContactResponse> userContacts = await Contact.GetAllUserContacts();
            this.userContactsDataGrid.ItemsSource = userContacts;
        }

        /// <summary>
        /// When the save button under the user contacts tab is clicked, save the new user contact to the database
        /// and clear the text fields. If the fields are not filled in properly, the fields will turn red to show error.
        /// </summary>
        private async void saveUserContactButton_Click(object sender, RoutedEventArgs e)
        {
            // All three fields are checked before deciding, so every empty box turns red at once.
            // The red border is cleared only by ClearContactTextFields after a successful save.
            bool canSave = true;

            // Check that the name box doesnt have errors
            if (string.IsNullOrWhiteSpace(newUserContactNameBox.Text))
            {
                this.newUserContactNameBox.BorderBrush = Brushes.Red;
                canSave = false;
            }

            // Check that the company name box doesnt have errors
            if (string.IsNullOrWhiteSpace(newUserContactCompanyBox.Text))
            {
                this.newUserContactCompanyBox.BorderBrush = Brushes.Red;
                canSave = false;
            }

            // Check that the fax number box doesnt have errors
            if (string.IsNullOrWhiteSpace(newUserContactFaxNumberBox.PhoneNumberText.Text))
            {
                this.newUserContactFaxNumberBox.BorderBrush = Brushes.Red;
                canSave = false;
            }

            if (canSave)
            {
                // Attempt to save the contact and then clear text boxes to display success
                await Contact.NewUserContact(newUserContactNameBox.Text, newUserContactCompanyBox.Text, newUserContactFaxNumberBox.Text);
                // This clears the new-contact boxes on all three tabs, not just this one. Text
                // typed on another tab is lost.
                ClearContactTextFields();
                await RefreshGrids();
            }
        }

        /// <summary>
        /// When the user's user contacts data grid is changed, set the window's currently selected user
        /// contact to match the selection of the grid
        /// </summary>
        private void userContactsDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedItem is null when the grid has no selection. The send button is then
            // disabled, and the sending-to labels keep their last text.
            this.SelectedUserContact = (UserContactResponse)this.userContactsDataGrid.SelectedItem;

            if (SelectedUserContact != null)
            {
                this.AbleToSend = true;
                this.sendingToName.Content = SelectedUserContact.Name;
                this.sendingToNumber.Content = SelectedUserContact.FaxNumber;
            }
            else
            {
                this.AbleToSend = false;
            }

            // Clearing the other three selections keeps the rule that only one contact is ever
            // chosen; sendFaxButton_Click picks the target by which field is non-null.
            this.SelectedRecentContact = null;
            this.SelectedCompanyContact = null;
            this.SelectedDepartmentContact = null;
        }

        /// <summary>
        /// When the deletion button of a user contact is clicked, delete the highlighted user contact the
        /// request gathers from the window's variable. Refresh the data grid to show recent changes.
        /// </summary>
        private async void userContactDelete_Click(object sender, RoutedEventArgs e)
        {
            // This deletes whichever contact the grid selection last set. The other grids'
            // selection handlers null this field.
            await Contact.DeleteUserContact(SelectedUserContact.id);
            await RefreshGrids();
        }

        /// <summary>
        /// When the edit button of a user contact is clicked, open the new edit contact window. The request passed
        /// is an Edit User Contact request.
        /// </summary>
        private void userContactEdit_Click(object sender, RoutedEventArgs e)
        {
            EditContactViewModel viewModel = new EditContactViewModel();

            // The request starts with the contact's current values plus the session's auth key and
            // user id, so the edit window opens pre-filled.
            viewModel.UserReq = new UpdateUserContactRequest
            {
                ContactID = SelectedUserContact.id,
                Name = SelectedUserContact.Name,
                CompanyName = SelectedUserContact.CompanyName,
                FaxNumber = SelectedUserContact.FaxNumber,
                AuthKey = Session.AuthKey,
                UserID = Session.UserID
            };

            EditContact editView = new EditContact(viewModel);
            editView.Center = Center;
            // Show is used rather than ShowDialog, so this window stays usable while the edit
            // window is open. The grids are not refreshed from here after an edit.
            editView.Show();
        }

        /// <summary>
        /// When the recent contacts data grid is loaded, load the most recently sent-to contacts from the backend
        /// </summary>
        private async void recentContactsDataGrid_Loaded(object sender, RoutedEventArgs e)
        {
            // Recent contacts use the same response type as personal contacts.
            IEnumerable<UserContactResponse> recentContacts = await Contact.GetRecentUserContacts();
            this.recentContactsDataGrid.ItemsSource = recentContacts;
        }

        /// <summary>
        /// When the selection of the data grid of recent contacts is changed, set which contact is currently selected
        /// </summary>
        private void recentContactsDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.SelectedRecentContact = (UserContactResponse)this.recentContactsDataGrid.SelectedItem;

            if (SelectedRecentContact != null)
            {
                this.AbleToSend = true;
                this.sendingToName.Content = SelectedRecentContact.Name;
                this.sendingToNumber.Content = SelectedRecentContact.FaxNumber;
            }
            else
            {
                this.AbleToSend = false;
            }

            this.SelectedUserContact = null;
            this.SelectedCompanyContact = null;
            this.SelectedDepartmentContact = null;
        }

        /// <summary>
        /// When the company contact data grid is loaded, load the company's contacts into the grid
        /// </summary>
        private async void companyContactsDataGrid_Loaded(object sender, RoutedEventArgs e)
        {
            IEnumerable<CompanyContactResponse> companyContacts = await Contact.GetAllCompanyContacts();
            this.companyContactsDataGrid.ItemsSource = companyContacts;
        }

        /// <summary>
        /// When the save button is clicked underneath the company contacts, save the new company contact in the
        /// database and clear the text boxes. Turn text boxes red if information is not input correctly.
        /// </summary>
        private async void newCompanyContactSaveButton_Click(object sender, RoutedEventArgs e)
        {
            bool canSave = true;

            // Check that the contact name box doesnt have errors
            if (string.IsNullOrWhiteSpace(newCompanyContactNameBox.Text))
            {
                this.newCompanyContactNameBox.BorderBrush = Brushes.Red;
                canSave = false;
            }

            // Check that the company name box doesnt have errors
            if (string.IsNullOrWhiteSpace(newCompanyContactCompanyNameBox.Text))
            {
                this.newCompanyContactCompanyNameBox.BorderBrush = Brushes.Red;
                canSave = false;
            }

            // Check that the fax number box doesnt have errors
            if (string.IsNullOrWhiteSpace(newCompanyContactFaxNumberBox.PhoneNumberText.Text))
            {
                this.newCompanyContactFaxNumberBox.BorderBrush = Brushes.Red;
                canSave = false;
            }

            if (canSave)
            {
                // Attempt to save the contact and then clear text boxes to display success
                await Contact.NewCompanyContact(newCompanyContactNameBox.Text, newCompanyContactCompanyNameBox.Text, newCompanyContactFaxNumberBox.Text);
                ClearContactTextFields();
                await RefreshGrids();
            }
        }
        
        /// <summary>
        /// When the edit button in the company contacts data grid menu is clicked, open up a new Edit Contact window
        /// and give it a request to edit the highlighted contact.
        /// </summary>
        private void companyContactEdit_Click(object sender, RoutedEventArgs e)
        {
            EditContactViewModel viewModel = new EditContactViewModel();

            // Company edits also carry the contact's CompanyID along with the session credentials.
            viewModel.CompanyReq = new UpdateCompanyContactRequest
            {
                ContactID = SelectedCompanyContact.id,
                Name = SelectedCompanyContact.Name,
                CompanyName = SelectedCompanyContact.CompanyName,
                FaxNumber = SelectedCompanyContact.FaxNumber,
                CompanyID = SelectedCompanyContact.CompanyID,
                AuthKey = Session.AuthKey,
                UserID = Session.UserID
            };

            EditContact editView = new EditContact(viewModel);
            editView.Center = Center;
            editView.Show();

        }

        /// <summary>
        /// When the selection of the data grid for company contacts changes, set the window's selected contact
        /// to the user's selection from the data grid
        /// </summary>
        private void companyContactsDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.SelectedCompanyContact = (CompanyContactResponse)this.companyContactsDataGrid.SelectedItem;

            if (SelectedCompanyContact != null)
            {
                this.AbleToSend = true;
                this.sendingToName.Content = SelectedCompanyContact.Name;
                this.sendingToNumber.Content = SelectedCompanyContact.FaxNumber;
            }
            else
            {
                this.AbleToSend = false;
            }

            this.SelectedUserContact = null;
            this.SelectedRecentContact = null;
            this.SelectedDepartmentContact = null;
        }

        /// <summary>
        /// When the delete button is clicked in the context menu for a company contact, delete the highlighted
        /// contact from the database.
        /// </summary>
        private async void companyContactDelete_Click(object sender, RoutedEventArgs e)
        {
            await Contact.DeleteCompanyContact(SelectedCompanyContact.id);
            await RefreshGrids();
        }

        /// <summary>
        /// After the department contacts data grid is loaded, populate it with the user's department's contacts.
        /// </summary>
        private async void departmentContactsDataGrid_Loaded(object sender, RoutedEventArgs e)
        {
            // Unlike RefreshGrids, this initial load passes no department id.
            IEnumerable<DepartmentContactResponse> departmentContacts = await Contact.GetAllDepartmentContacts();
            this.departmentContactsDataGrid.ItemsSource = departmentContacts;
        }

        /// <summary>
        /// When the save button is clicked underneath the department contacts, save the new department contact
        /// and clear the text boxes. If requirements for saving the new contact are not met, turn text boxes red
        /// to tell user they did not input something correctly.
        /// </summary>
        private async void newDepartmentContactSaveButton_Click(object sender, RoutedEventArgs e)
        {
            bool canSave = true;

            // Check that the contact name box doesnt have errors
            if (string.IsNullOrWhiteSpace(newDepartmentContactNameBox.Text))
            {
                this.newDepartmentContactNameBox.BorderBrush = Brushes.Red;
                canSave = false;
            }

            // Check that the company name box doesnt have errors
            if (string.IsNullOrWhiteSpace(newDepartmentContactCompanyBox.Text))
            {
                this.newDepartmentContactCompanyBox.BorderBrush = Brushes.Red;
                canSave = false;
            }

            // Check that the fax number box doesnt have errors
            if (string.IsNullOrWhiteSpace(newDepartmentContactFaxNumberBox.PhoneNumberText.Text))
            {
                this.newDepartmentContactFaxNumberBox.BorderBrush = Brushes.Red;
                canSave = false;
            }

            if (canSave)
            {
                // Attempt to save the contact and then clear text boxes to display success
                await Contact.NewDepartmentContact(newDepartmentContactNameBox.Text, newDepartmentContactCompanyBox.Text, newDepartmentContactFaxNumberBox.Text);
                ClearContactTextFields();
                await RefreshGrids();
            }
        }

        /// <summary>
        /// When the edit button in the context menu is clicked for a department contact, open a new Edit Contact
        /// window, passing the view model with the request for a department contact edit.
        /// </summary>
        private void departmentContactEdit_Click(object sender, RoutedEventArgs e)
        {
            EditContactViewModel viewModel = new EditContactViewModel();

            // Department edits carry both CompanyID and DepartmentID of the contact being edited.
            viewModel.DepartmentReq = new UpdateDepartmentContactRequest
            {
                ContactID = SelectedDepartmentContact.id,
                Name = SelectedDepartmentContact.Name,
                CompanyName = SelectedDepartmentContact.CompanyName,
                FaxNumber = SelectedDepartmentContact.FaxNumber,
                CompanyID = SelectedDepartmentContact.CompanyID,
                DepartmentID = SelectedDepartmentContact.DepartmentID,
                AuthKey = Session.AuthKey,
                UserID = Session.UserID
            };

            EditContact editView = new EditContact(viewModel);
            editView.Center = Center;
            editView.Show();
        }

        /// <summary>
        /// When the selection of the department contacts data grid is changed, set the window's selected contact
        /// to the user's selection from the data grid.
        /// </summary>
        private void departmentContactsDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.SelectedDepartmentContact = (DepartmentContactResponse)this.departmentContactsDataGrid.SelectedItem;

            if (SelectedDepartmentContact != null)
            {
                this.AbleToSend = true;
                this.sendingToName.Content = SelectedDepartmentContact.Name;
                this.sendingToNumber.Content = SelectedDepartmentContact.FaxNumber;
            }
            else
            {
                this.AbleToSend = false;
            }

            this.SelectedUserContact = null;
            this.SelectedCompanyContact = null;
            this.SelectedRecentContact = null;
        }

        /// <summary>
        /// When the delete button is clicked in the context menu for a department contact, delete the highlighted
        /// contact from the database.
        /// </summary>
        private async void departmentContactDelete_Click(object sender, RoutedEventArgs e)
        {
            await Contact.DeleteDepartmentContact(SelectedDepartmentContact.id);
            await RefreshGrids();
        }

        /// <summary>
        /// Clears all of the text boxes in the contact tabs for validation purposes
        /// </summary>
        private void ClearContactTextFields()
        {
            this.newUserContactNameBox.Text = String.Empty;
            this.newUserContactCompanyBox.Text = String.Empty;
            this.newUserContactFaxNumberBox.Text = String.Empty;
            this.newUserContactNameBox.BorderBrush = null;
            this.newUserContactCompanyBox.BorderBrush = null;
            this.newUserContactFaxNumberBox.BorderBrush = null;

            this.newCompanyContactNameBox.Text = String.Empty;
            this.newCompanyContactCompanyNameBox.Text = String.Empty;
            this.newCompanyContactFaxNumberBox.Text = String.Empty;
            this.newCompanyContactNameBox.BorderBrush = null;
            this.newCompanyContactCompanyNameBox.BorderBrush = null;
            this.newCompanyContactFaxNumberBox.BorderBrush = null;

            this.newDepartmentContactNameBox.Text = String.Empty;
            this.newDepartmentContactCompanyBox.Text = String.Empty;
            this.newDepartmentContactFaxNumberBox.Text = String.Empty;
            this.newDepartmentContactNameBox.BorderBrush = null;
            this.newDepartmentContactCompanyBox.BorderBrush = null;
            this.newDepartmentContactFaxNumberBox.BorderBrush = null;
        }

        /// <summary>
        /// Refreshes the contents of the company's contacts, the department's contacts, the user's private contacts, and recent contacts
        /// </summary>
        private async Task RefreshGrids()
        {
            IEnumerable<CompanyContactResponse> companyContacts = await Contact.GetAllCompanyContacts();
            IEnumerable<UserContactResponse> userContacts = await Contact.GetAllUserContacts();
            IEnumerable<UserContactResponse> recentContacts = await Contact.GetRecentUserContacts();
            // Until the Department tab has chosen a department, no department id is passed, which
            // means the user's own department, as in the loaded-time fetch.
            IEnumerable<DepartmentContactResponse> departmentContacts = await Contact.GetAllDepartmentContacts(SelectedDepartment?.id);

            // The grids are assigned only after all four fetches finish, so if any fetch throws,
            // none of the grids changes.
            this.userContactsDataGrid.ItemsSource = userContacts;
            this.recentContactsDataGrid.ItemsSource = recentContacts;
            this.companyContactsDataGrid.ItemsSource = companyContacts;
            this.departmentContactsDataGrid.ItemsSource = departmentContacts;
        }
        
        /// <summary>
        /// When the send fax button is clicked, send a fax to the highlighted contact. Will send a cover sheet if user has
        /// checked the cover sheet box. After the job is sent, ask the user if they would like to send to another contact;
        /// any answer other than yes closes the application.
        /// </summary>
        private void sendFaxButton_Click(object sender, RoutedEventArgs e)
        {
            // Each grid's SelectionChanged handler clears the other three selections, so at most
            // one of these four contacts is non-null and exactly one SendFax call runs per click.
            if (SelectedRecentContact != null)
            {
                // Recent contacts are UserContactResponse items, so they are sent with the "user"
                // contact type.
                Fax.SendFax("user", SelectedRecentContact.id, Session.UserID, Session.AuthKey, 
                    this.coverSheetCheck.IsChecked.Value, CoverSheet.comment, CoverSheet.subject, CoverSheet.coverTemplate);
            }
            if (SelectedUserContact != null)
            {
                Fax.SendFax("user", SelectedUserContact.id, Session.UserID, Session.AuthKey, 
                    this.coverSheetCheck.IsChecked.Value, CoverSheet.comment, CoverSheet.subject, CoverSheet.coverTemplate);
            }
            else if (SelectedCompanyContact != null)
            {
                Fax.SendFax("company", SelectedCompanyContact.id, Session.UserID, Session.AuthKey, 
                    this.coverSheetCheck.IsChecked.Value, CoverSheet.comment, CoverSheet.subject, CoverSheet.coverTemplate);
            }
            else if (SelectedDepartmentContact != null)
            {
                Fax.SendFax("department", SelectedDepartmentContact.id, Session.UserID, Session.AuthKey, 
                    this.coverSheetCheck.IsChecked.Value, CoverSheet.comment, CoverSheet.subject, CoverSheet.coverTemplate);
            }
            // This is set after the SendFax calls so the close prompt no longer warns about an
            // unsent fax.
            _faxSent = true;

            // Only Yes keeps the window open with the current selection. No and Cancel both shut
            // down.
            MessageBoxResult restart = MessageBox.Show("Would you like to send to another contact?", "Send again?", MessageBoxButton.YesNoCancel);

            if (restart != MessageBoxResult.Yes)
            {
                // _faxSent is already true at this point, so PlanetWindow_Closing does not ask
                // again during shutdown.
                Application.Current.Shutdown();
            }
        }

        private void coverSheetCheck_Checked(object sender, RoutedEventArgs e)
        {
            // Only Checked is handled, so each time the box is ticked a new CoverSheet window
            // opens. The send reads the cover sheet values from CoverSheet's static fields at send
            // time.
            CoverSheet coverSheetWindow = new CoverSheet();
            coverSheetWindow.Center = Center;

            coverSheetWindow.Show();
        }

        /// <summary>
        /// When the window is closed, ensure the user wanted to close.
        /// </summary>
        private void PlanetWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The quit prompt appears only before a fax has been sent. Yes ends the program, and
            // No cancels the close.
            if (_faxSent == false)
            {
                MessageBoxResult result = MessageBox.Show("Are you sure you want to quit? You have not sent this fax yet.", "Quit?", MessageBoxButton.YesNo);

                if (result == MessageBoxResult.Yes)
                {
                    // End is called from inside Closing, so the viewer document is closed before
                    // Shutdown runs.
                    End();
                }
                else if (result == MessageBoxResult.No)
                {
                    e.Cancel = true;
                    return;
                }
            }
        }

        /// <summary>
        /// Method for safely exiting the program
        /// </summary>
        private void End()
        {
            // The document is closed and the source cleared before Shutdown, in that order.
            this.pdfView.CloseDocumentCommand.Execute(null);
            this.pdfView.DocumentSource = null;

            Application.Current.Shutdown();
        }

        private void settingsButton_Click(object sender, RoutedEventArgs e)
        {
            SettingsWindow settingsWindow = new SettingsWindow();
            settingsWindow.Center = Center;

            settingsWindow.Show();
        }
    }
}
