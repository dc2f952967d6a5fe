/*
 * Modal download progress dialog that shows the product name and version. It closes with
 * DialogResult true once its progress bar reaches 100, or false when the close button is pressed.
 */
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

namespace Ops
{
    /// <summary>
    /// Interaction logic for DownloadWindow.xaml
    /// </summary>
    public partial class DownloadWindow : Window, INotifyPropertyChanged
    {
        public DownloadWindow(string productName, string version)
        {
            InitializeComponent();
            // The label's XAML text is a format string whose {0} receives the product name, and
            // the version is appended after it.
            InstallVersionLabel.Content = string.Format(InstallVersionLabel.Content.ToString(), productName) +
                version;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            // The event is raised only when there are subscribers.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        //close button pressed
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void downloadProgressBar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // This checks for exactly 100, which the whole-number percentages fed into the bar do
            // reach.
            if (e.NewValue == 100)
            {
                DialogResult = true;
                Close();
            }
        }
    }
}
