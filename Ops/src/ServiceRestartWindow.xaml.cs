/*
 * Dialog that asks the user to confirm a service restart. Its title and info text come from
 * Resources.xaml, and the restart button shows a shield icon when one is available. OK closes it
 * with DialogResult true and Cancel with false.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Reflection;

namespace Ops
{
    /// <summary>
    /// Interaction logic for ServiceRestartWindow.xaml
    /// </summary>
    public partial class ServiceRestartWindow : Window
    {
        ResourceDictionary resources;
        System.Windows.Media.Imaging.BitmapSource shieldIcon;
        
        /// <summary>
        /// serviceName is a format string whose {0} receives the entry assembly's major version.
        /// With version 11 that slot becomes 11, followed by the InfoLabel resource text.
        /// </summary>
        public ServiceRestartWindow(string serviceName = "novaPDF {0} Server ")
        {
            InitializeComponent();

            resources = new ResourceDictionary();
            resources.Source = new Uri("pack://application:,,,/Ops;component/Resources.xaml",
                UriKind.RelativeOrAbsolute);

            // GetShieldIcon may return null, and the button image then keeps its XAML source.
            shieldIcon = UtilOps.GetShieldIcon(true);
            if(shieldIcon != null)
                RestartButtonImage.Source = shieldIcon;

            // Both the StartServiceWindowTitle and InfoLabel keys must exist in Resources.xaml for
            // these ToString calls to succeed.
            Title = resources["StartServiceWindowTitle"].ToString();
            InfoLabel.Text = string.Format(serviceName, Assembly.GetEntryAssembly().GetName().Version.Major.ToString()) + resources["InfoLabel"].ToString();
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}
