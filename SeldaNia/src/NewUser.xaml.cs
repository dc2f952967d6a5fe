using PlanetFaxAPI.Models;
using System.Security.Principal;
using System.Windows;

namespace SeldaNia
{
    /// <summary>
    /// First-run registration of the Windows user with the fax service. The start opens it when the
    /// user is not known yet; once the server takes the user, the start runs again.
    /// </summary>
    public partial class NewUser : Window
    {
        public NewUser()
        {
            InitializeComponent();
        }

        private async void departmentSelect_Loaded(object sender, RoutedEventArgs e)
        {
            departmentSelect.ItemsSource = await Dept.GetAllDepartments();
            departmentSelect.SelectedIndex = 0;
        }

        private void registerButton_Click(object sender, RoutedEventArgs e)
        {
            NewUserRequest r = new NewUserRequest
            {
                // The start looks the user up by this name.
                Username = WindowsIdentity.GetCurrent().Name,
                FirstName = firstNameBox.Text,
                LastName = lastNameBox.Text,
                Email = emailBox.Text,
                PhoneNumber = phoneBox.Text,
                DepartmentID = (int)(departmentSelect.SelectedValue ?? 0),
                AuthKey = Session.AuthKey
            };

            if (Session.NewUser(r))
            {
                App.Begin();
                Close();
            }
            else
            {
                App.ShowNotification("Error", true, this);
            }
        }
    }
}
