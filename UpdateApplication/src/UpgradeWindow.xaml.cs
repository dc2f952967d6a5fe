/*
 * Shows a prompt asking whether to upgrade a product to a given major.minor.build version. The
 * constructor stores the version and link in fields because the Yes handler needs them after the
 * dialog text is built. Yes closes the window and passes them to Ops.Download; No only closes.
 */
using System.Windows;
using System.Windows.Controls;


namespace UpdateApplication
{
    /// <summary>
    /// Interaction logic for UpgradeWindow.xaml
    /// </summary>
    public partial class UpgradeWindow : Window
    {

        #region Datamembers

        private int minorVersion;
        private int majorVersion;
        private int buildVersion;
        private string versionLink;
        private string productName;

        #endregion

        #region ConstructorHandler

        public UpgradeWindow(string productName, string oemID, int major, int minor, int build, string link)
        {
            InitializeComponent();
            minorVersion = minor;
            majorVersion = major;
            buildVersion = build;
            versionLink = link;
            this.productName = productName;

            // For major 3, minor 1 and build 7 this reads "Do you want to upgrade to X version
            // 3.1.7?".
            UpgradeMessage.Text = "Do you want to upgrade to " + productName + " version "
               + majorVersion + "." + minorVersion +"."+ buildVersion + "?";
            UpgradeInfoMessage.Text = productName + " can download and install the new version for you";
            // Only the major version goes into the title, so 3.1.7 shows as "X 3".
            this.Title = productName + " " + majorVersion;

            YesButtonImage.Source = Ops.UtilOps.GetShieldIcon(true);

        }

        private void YesButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();

            // The download gets the link stored by the constructor, and the window's own Icon is
            // passed along.
            Ops.Download download = new Ops.Download(versionLink);
            download.DownloadAndInstall(productName, majorVersion, minorVersion, buildVersion, this.Icon, null);
        }

        private void NoButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        #endregion
    }
}
