using System.Windows;

namespace SeldaNia
{
    /// <summary>
    /// Edits the name, company and fax number of the contact in the view model's request and saves it.
    /// </summary>
    public partial class EditContact : PlanetWindow
    {
        private readonly EditContactViewModel _viewModel;

        public EditContact(EditContactViewModel viewModel)
        {
            InitializeComponent();
            _viewModel = viewModel;

            nameBox.Text = viewModel.Request.Name;
            companyBox.Text = viewModel.Request.CompanyName;
            faxNumberBox.Text = viewModel.Request.FaxNumber;
        }

        private async void saveButton_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.Request.Name = nameBox.Text;
            _viewModel.Request.CompanyName = companyBox.Text;
            _viewModel.Request.FaxNumber = faxNumberBox.Text;

            await _viewModel.Save();
            Close();
        }
    }
}
