/*
 * An administration window that lists the service's users, edits the selected one and saves it.
 * The constructor loads the list, and the search box reloads it filtered on FullName. Selecting a
 * user copies that object into the fields through UpdateFields. Save copies the fields back into
 * the same object and sends it with the session's key and user id. The new-user button puts an
 * unsaved user with id 0 into the fields. The identity button starts the tray program for the
 * selected user.
 */
using PlanetFaxAPI;
using PlanetFaxAPI.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace SeldaNia
{
    /// <summary>
    /// Interaction logic for SettingsWindow.xaml
    /// </summary>
    public partial class SettingsWindow : PlanetWindow
    {
        /// <summary>
        /// The signed-in user, read once when the window is built. It is used only to decide which
        /// controls are visible on load.
        /// </summary>
        private UserResponse _user = Session.User();
        /// <summary>
        /// The list currently shown; it is replaced on every reload.
        /// </summary>
        private List<UserResponse> _users = null;
        /// <summary>
        /// The very object edited and saved. When it comes from the list, save changes the list
        /// item in memory even if sending then fails.
        /// </summary>
        private UserResponse _selectedUser;
        private DepartmentResponse _selectedDepartment;

        public SettingsWindow()
        {
            InitializeComponent();
            UpdateList();
        }
        /// <summary>
        /// Each call fetches every user again from the service and filters on the client. If the
        /// fetch fails, an error is shown and the previous list stays.
        /// </summary>
        private async void UpdateList(string filter = null)
        {
            List<UserResponse> users = new List<UserResponse>();
            try
            {
                users = (await UserLib.GetAllUsers()).ToList();
            }
            catch
            {
                App.ShowNotification("Error", true, this);
                return;
            }
            if (string.IsNullOrWhiteSpace(filter))
            {
                _users = users;
            }
            else
            {
                // string.Contains is ordinal and case-sensitive, so "ann" does not match "Ann
                // Lee".
                _users = users.Where(a => a.FullName.Contains(filter)).ToList();
            }

            usersList.ItemsSource = _users;
            usersList.DisplayMemberPath = "FullName";
        }
        /// <summary>
        /// Any exception is swallowed. With no user selected, the first line throws and every field
        /// keeps its old value.
        /// </summary>
        private void UpdateFields()
        {
            try
            {
                firstNameBox.Text = _selectedUser.FirstName;
                lastNameBox.Text = _selectedUser.LastName;
                emailBox.Text = _selectedUser.Email;
                if (_selectedUser.PhoneNumber != null)
                {
                    phoneBox.Text = _selectedUser.PhoneNumber;
                }
                else
                {
                    phoneBox.Text = string.Empty;
                }
                createCompanyContactCheck.IsChecked = _selectedUser.CanCreateCompanyContact;
                modifyCompanyContactCheck.IsChecked = _selectedUser.CanModifyCompanyContact;
                deleteCompanyContactCheck.IsChecked = _selectedUser.CanDeleteCompanyContact;
                createDepartmentContactCheck.IsChecked = _selectedUser.CanCreateDepartmentContact;
                modifyDepartmentContactCheck.IsChecked = _selectedUser.CanModifyDepartmentContact;
                deleteDepartmentContactCheck.IsChecked = _selectedUser.CanDeleteDepartmentContact;
                modifyAllCheck.IsChecked = _selectedUser.CanModifyAllUsers;
                modifyDepartmentCheck.IsChecked = _selectedUser.CanModifyDepartmentUsers;
                createDepartmentCheck.IsChecked = _selectedUser.CanCreateDepartment;
                // Matched against the "id" path set when the department list loads.
                departmentSelect.SelectedValue = _selectedUser.DepartmentID;
            }
            catch
            {

            }
        }
        /// <summary>
        /// Copies the fields back in the same order. IsChecked.Value throws on an indeterminate
        /// box, and the cast throws when no department is selected. Fields assigned before the
        /// throw stay changed, and the caller's catch reports "Error".
        /// </summary>
        private void UpdateSelectedUserWithFields()
        {
            _selectedUser.FirstName = firstNameBox.Text;
            _selectedUser.LastName = lastNameBox.Text;
            _selectedUser.PhoneNumber = phoneBox.Text;
            _selectedUser.Email = emailBox.Text;
            _selectedUser.DepartmentID = (int)departmentSelect.SelectedValue;
            _selectedUser.CanCreateCompanyContact = createCompanyContactCheck.IsChecked.Value;
            _selectedUser.CanModifyCompanyContact = modifyCompanyContactCheck.IsChecked.Value;
            _selectedUser.CanDeleteCompanyContact = deleteCompanyContactCheck.IsChecked.Value;
            _selectedUser.CanCreateDepartmentContact = createDepartmentContactCheck.IsChecked.Value;
            _selectedUser.CanModifyDepartmentContact = modifyDepartmentContactCheck.IsChecked.Value;
            _selectedUser.CanDeleteDepartmentContact = deleteDepartmentContactCheck.IsChecked.Value;
            _selectedUser.CanModifyAllUsers = modifyAllCheck.IsChecked.Value;
            _selectedUser.CanModifyDepartmentUsers = modifyDepartmentCheck.IsChecked.Value;
            _selectedUser.CanCreateDepartment = createDepartmentCheck.IsChecked.Value;
        }
        private void userPageSearchBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            UpdateList(userPageSearchBox.Text);
        }

        private void usersList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A cleared selection gives null.
            _selectedUser = (UserResponse)usersList.SelectedItem;
            UpdateFields();
        }

        private async void departmentSelect_Loaded(object sender, RoutedEventArgs e)
        {
            departmentSelect.ItemsSource = await Dept.GetAllDepartments();
            departmentSelect.DisplayMemberPath = "Name";
            // Makes SelectedValue the department's int id, which both copy methods rely on.
            departmentSelect.SelectedValuePath = "id";
        }

        private void PlanetWindow_Loaded(object sender, RoutedEventArgs e)
        {
            if(_user.CanModifyDepartmentUsers)
            {
                // Users with department-level rights do not see the all-users permission box.
                modifyAllCheck.Visibility = Visibility.Hidden;
            }
        }

        private void phoneBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Only Backspace on exactly "+1" is swallowed, which keeps that prefix from being
            // erased key by key; other edits still go through.
            if (e.Key == Key.Back && phoneBox.Text == "+1")
            {
                e.Handled = true;
            }
        }

        private void newUserButton_Click(object sender, RoutedEventArgs e)
        {
            // Not added to the list. It reaches the service only when Save is clicked, and the
            // list is not reloaded afterwards.
            _selectedUser = new UserResponse()
            {
                FirstName = "New",
                LastName = "User",
                Email = "newuser@domain.com"
            };
            UpdateFields();
        }

        private async void saveButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                UpdateSelectedUserWithFields();
                // The session's user is sent as the one making the change.
                await UserLib.UpdateUser(_selectedUser.ToRequest(Session.AuthKey, Session.UserID));
                App.ShowNotification("Saved user: " + _selectedUser.FullName, false, this);
            }
            catch
            {
                App.ShowNotification("Error", true, this);
            }
        }

        private void assumeIdentityButton_Click(object sender, RoutedEventArgs e)
        {
            if (_selectedUser != null)
            {
                // Starts PlanetFaxTray.exe from the application folder with the selected id as its
                // only argument. Nothing happens without a selection.
                System.Diagnostics.Process.Start(AppDomain.CurrentDomain.BaseDirectory + "PlanetFaxTray.exe", _selectedUser.id.ToString());
            }
        }
    }
}
