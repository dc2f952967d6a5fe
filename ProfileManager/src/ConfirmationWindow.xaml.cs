using System.Windows;

namespace ProfileManager
{
    /// <summary>
    /// Asks whether a newly saved profile becomes the active profile, and whether to ask again.
    /// </summary>
    public partial class ConfirmationWindow : Window
    {
        public ConfirmationWindow()
        {
            InitializeComponent();
        }

        public bool SetActiveProfile { get; private set; }

        public bool DoNotShowAgain
        {
            get { return DoNotShowAgainCheckBox.IsChecked == true; }
        }

        private void YesButton_Click(object sender, RoutedEventArgs e)
        {
            SetActiveProfile = true;
            Close();
        }

        private void NoButton_Click(object sender, RoutedEventArgs e)
        {
            SetActiveProfile = false;
            Close();
        }
    }
}
