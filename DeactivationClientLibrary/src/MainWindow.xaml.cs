/*
 * Lets the user open the configured deactivation page or send a Base64-encoded XML deactivation
 * request by e-mail, with both links read from the DeactivationViewModel set as DataContext. The
 * constructor claims a single-instance slot keyed by the client name and major version. If another
 * instance holds it, the window is left uninitialised and SingleInstance stays false, which
 * callers can check before showing it. Links are launched through the shell, and failures are
 * logged rather than thrown.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using NovaPDFUtils.NovaCustomControls;
using Ops;
using ServiceClient;

namespace DeactivationClientLibrary
{
    /// <summary>
    /// Manual deactivation, for when the activation service cannot be reached: the deactivation
    /// page, or a deactivation request by e-mail. One window at a time (its callers release
    /// singleClient).
    /// </summary>
    public partial class MainWindow : Window
    {
        public static string HelpFile;

        public ResourceDictionary _resources;
        public SingleClient singleClient = null;
        public bool SingleInstance = false;

        public MainWindow()
        {
            // Putting the major version in the name means different major versions do not block
            // each other.
            singleClient = new SingleClient(Constants.DEACTIVATIONCLIENT_APP + Assembly.GetEntryAssembly().GetName().Version.Major);
            try
            {
                _resources = new ResourceDictionary();
                _resources.Source = new Uri("/DeactivationClientLibrary;component/resources.xaml", UriKind.Relative);
            }
            catch
            {
            }
            // Returning before InitializeComponent leaves the duplicate window with no controls,
            // icon or view model.
            if (singleClient.existingClient)
            {
                Utils.WriteLog(Utils.LogClient, Path.GetFileName(new StackFrame(true).GetFileName()), new StackFrame(true).GetFileLineNumber(), "ERROR", "MainWindow: There is already an existing instance of this application");
                return;
            }
            InitializeComponent();
            Icon = new IconBitmapDecoder(new Uri("pack://application:,,,/DeactivationClientLibrary;component/Images/novapdf.ico"), BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default).Frames[0];
            DataContext = new DeactivationViewModel();
            SingleInstance = true;
        }

        public static void OpenHelp()
        {
            System.Windows.Forms.Help.ShowHelp(null, HelpFile);
        }

        private void DeactivationPageButton_Click(object sender, RoutedEventArgs e)
        {
            // Uses the CDL value loaded into the view model, and Start does nothing when it is
            // empty.
            Start((DataContext as DeactivationViewModel).ManualDeactivationURL);
        }

        /// <summary>
        /// Opens an e-mail to the vendor with the deactivation request (key, OEM, hardware id,
        /// comments) in Base64 between BEGIN and END lines.
        /// </summary>
        private void SendEmailButton_Click(object sender, RoutedEventArgs e)
        {
            DeactivationViewModel model = DataContext as DeactivationViewModel;
            string key = UtilOps.GetKey(model.Oem, "KLK", FileType.KeyFile);
            string hwid = UtilOps.GetHardwareId();
            // A missing key is reported before a missing hardware id. The request is still built,
            // but it is not sent when either value is empty.
            string error = key == string.Empty ? "InvalidLicenceFileErrorMessage" : hwid == string.Empty ? "ErrorGeneratingHardwareIDMessage" : null;
            string request = Convert.ToBase64String(Encoding.UTF8.GetBytes(new XDocument(new XElement("DeactivationRequest",
                new XElement("Sticker", key), new XElement("OEMID", model.Oem), new XElement("HWID", hwid),
                new XElement("RegistrationComments", model.Comments))).ToString()));
            // The limit applies to the Base64 text, which is about four thirds of the XML's UTF-8
            // size; for example, 300 bytes of XML give 400 characters.
            if (error == null && request.Length > Constants.DEACTIVATION_MAX_REQUEST_LENGTH)
            {
                error = "RequestTooLongMessage";
            }
            if (error != null)
            {
                MessageBoxWindow msgWindow = new MessageBoxWindow(MessageBoxWindow.MessageType.Error, MessageBoxWindow.BoxType.OK);
                msgWindow.MessageCaption = Title;
                // error holds a key into the window's resource dictionary.
                msgWindow.MessageText = _resources[error].ToString();
                msgWindow.Owner = this;
                msgWindow.ShowDialog();
                return;
            }
            // The request sits between marker lines in the body, so it can be cut out of the
            // message that the default mail handler opens.
            Start("mailto:" + model.ManualActivationEmail + "?subject=Manual deactivation request&Body=-----BEGIN DEACTIVATION REQUEST-----\r\n" + request + "\r\n-----END DEACTIVATION REQUEST-----");
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private static void Start(string link)
        {
            try
            {
                if (!string.IsNullOrEmpty(link))
                {
                    Process.Start(link);
                }
            }
            catch (Exception ex)
            {
                Utils.WriteLog(Utils.LogClient, Path.GetFileName(new StackFrame(true).GetFileName()), new StackFrame(true).GetFileLineNumber(), "WARNING", "MainWindow: error starting link - " + ex.Message);
            }
        }
    }
}
