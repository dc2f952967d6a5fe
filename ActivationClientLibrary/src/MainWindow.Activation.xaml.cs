/*
 * Switches the activation window between its screens and runs both activation paths. CheckStatus
 * turns the OEM's licence keys, the .act file and the profile service's dates into one States
 * value, then sets the message, the Reactivation flag, the visible grids and helpId.
 * ActivateButton_Click gets the answer online and ManualActivationStep2 reads it from a file; both
 * hand it to ActivationCall.ApplyAnswer and pass the resulting resource key to ShowResult.
 * ShowResult records it, broadcasts a licence-change message on success and reruns CheckStatus.
 * The captions and helpId are static, so every window shares them.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Windows;
using NovaPDFUtils.NovaCustomControls;
using Ops;
using ServiceClient;
using ServiceClient.ActivationWebService;
using ServiceClient.WAFService;
using Telemetry;

namespace ActivationClientLibrary
{
    public partial class MainWindow : Window, IAppData
    {
        // Captions and text of the customisation file (CBC, CUC, CMD).
        public static string buyButtonCaption = Constants.DEFAULT_BUY_CAPTION;
        public static string upgradeButtonCaption = Constants.DEFAULT_UPGRADE_CAPTION;
        public static string magazineDescription = Constants.DEFAULT_MAGAZINE_DESC;

        /// <summary>The help topic of the screen shown (a HelpConstants value).</summary>
        public static int helpId = (int)HelpConstants.activate;

        /// <summary>
        /// Shows the licence state read from the OEM's licence and activation files and the
        /// profile service's dates, and the screen that goes with it.
        /// </summary>
        public void CheckStatus()
        {
            ActivationViewModel model = (ActivationViewModel)DataContext;
            // An empty ProductName means the customisation is not yet loaded; a failure is only
            // logged, and the title is then built with whatever ProductName holds.
            if (string.IsNullOrEmpty(ProductName))
            {
                try
                {
                    LoadCTMData();
                }
                catch (Exception e)
                {
                    Utils.WriteLog(LogMonitor.LogModules, LogMonitor.ModuleID, LogMonitor.IsEnabled, Utils.LogClient, Path.GetFileName(new StackFrame(true).GetFileName()), new StackFrame(true).GetFileLineNumber(), "ERROR", "CheckStatus: the customisation file could not be read - " + e.Message);
                }
            }
            Title = string.Format(_resources["ApplicationTitle"].ToString(), ProductName, MajorVersion);
            BuyButton.Content = buyButtonCaption;
            UpgradeButton.Content = upgradeButtonCaption;

            // Only the exact value "1" marks a trial.
            IsTrial = UtilOps.GetKey(model.Oem, "KTR", FileType.XML) == "1";
            activatedProductKey = UtilOps.GetKey(model.Oem, "KLK", FileType.XML);
            // An empty KLK leaves the key the user typed in the model.
            if (activatedProductKey != string.Empty)
            {
                model.ProductKey = activatedProductKey;
            }
            model.HasActivation = UtilOps.GetKey(model.Oem, "KOV", FileType.XML) == "1";
            int licenseType;
            // A missing or non-numeric KLT leaves 0, so LicenseType becomes its zero value.
            int.TryParse(UtilOps.GetKey(model.Oem, "KLT", FileType.XML), out licenseType);
            model.LicenseType = (Ops.LicenseType)licenseType;
            // The first activation is the one with no .act file yet beside <oem>.lic.
            model.FirstActivation = !File.Exists(Path.ChangeExtension(LicensePath(), ".act"));
            model.ManualActivationStarted = Client.IsManualActivationStarted(model.Oem);

            States state;
            // Both flags are reset on each check, so a state found earlier cannot carry over when
            // ShowResult calls CheckStatus again.
            mustReactivateLicense = false;
            gracePeriodLicense = false;
            if (IsTrial)
            {
                DateTime expires = Client.GetExpirationDate(model.Oem);
                // An expiration date of DateTime.MinValue counts as not expired, so the trial
                // stays active.
                state = expires != DateTime.MinValue && expires.CompareTo(DateTime.Now) < 0 ? States.ExpiredCurrentTrial : States.ActiveTrial;
            }
            else if (activatedProductKey == string.Empty)
            {
                // No licence, or one whose signature does not verify.
                state = File.Exists(LicensePath()) ? States.ErrorLicense : States.None;
            }
            else if (UtilOps.ValidActivationLicense(model.Oem))
            {
                state = States.ActiveLicense;
                // An empty or "1" KRC turns the recurrent check on; any other value leaves the
                // state ActiveLicense.
                hasReccurentCheck = UtilOps.GetKey(model.Oem, "KRC", FileType.XML);
                long nextCheck;
                int gracePeriod;
                // The next check is a UTC file time; a missing or unreadable value leaves 0, which
                // skips the check.
                long.TryParse(UtilOps.GetKey(model.Oem, ActivationCodes.RECCURENT_CHECK, FileType.Obfuscated), out nextCheck);
                int.TryParse(UtilOps.GetKey(model.Oem, ActivationCodes.GRACE_PERIOD, FileType.Obfuscated), out gracePeriod);
                if ((hasReccurentCheck == string.Empty || hasReccurentCheck == "1") && nextCheck > 0)
                {
                    // With the check date on day 10 and a grace period of 5 days, a run on day 12
                    // finds GracePeriodLicense and one on day 16 finds MustReactivateLicense. With
                    // a grace period of 0, any past check date forces reactivation.
                    DateTime checkDate = DateTime.FromFileTimeUtc(nextCheck);
                    mustReactivateLicense = checkDate.AddDays(gracePeriod).CompareTo(DateTime.UtcNow) < 0;
                    gracePeriodLicense = !mustReactivateLicense && checkDate.CompareTo(DateTime.UtcNow) < 0;
                    state = mustReactivateLicense ? States.MustReactivateLicense : gracePeriodLicense ? States.GracePeriodLicense : state;
                }
            }
            else if (model.ManualActivationStarted)
            {
                DateTime started = Client.GetManualActivationStartDate(model.Oem);
                // The manual activation expires once its start date plus
                // MANUAL_ACTIVATION_GRACE_PERIOD days lies in the past.
                state = started.AddDays(ActivationCodes.MANUAL_ACTIVATION_GRACE_PERIOD).CompareTo(DateTime.UtcNow) < 0 ? States.GraceExpiredLicenseIncomplete : States.LicenseIncomplete;
            }
            else
            {
                // A key whose activation is not valid, with no manual activation under way, is
                // shown as ValidLicense with the online activation screen visible.
                state = States.ValidLicense;
            }
            // ForceReactivation counts here too, so it must be assigned before CheckStatus runs.
            Reactivation = ForceReactivation || mustReactivateLicense || gracePeriodLicense;
            // The resource key is "State" plus the enum name, for example "StateActiveTrial".
            model.StateMessage = _resources["State" + state].ToString();

            StateGrid.Visibility = Visibility.Visible;
            // The online activation stays visible for every state but ActiveLicense and
            // LicenseIncomplete; the third manual step shows only for LicenseIncomplete.
            OnlineActivationGrid.Visibility = state == States.ActiveLicense || state == States.LicenseIncomplete ? Visibility.Collapsed : Visibility.Visible;
            ManualActivationGrid.Visibility = Visibility.Collapsed;
            ManualActivationGrid2.Visibility = Visibility.Collapsed;
            ManualActivationGrid3.Visibility = state == States.LicenseIncomplete ? Visibility.Visible : Visibility.Collapsed;
            helpId = state == States.ActiveLicense ? (int)HelpConstants.activate : (int)HelpConstants.online_activation;
        }

        /// <summary>
        /// Activates the product key online with the vendor's activation service (the customisation
        /// file's address, the profile service's proxy settings) and shows the answer.
        /// </summary>
        public void ActivateButton_Click(object sender, RoutedEventArgs e)
        {
            ActivationViewModel model = (ActivationViewModel)DataContext;
            // An empty or blank key makes no call; the message is skipped only in a silent run
            // without ShowError.
            if (model.ProductKey.Trim() == string.Empty)
            {
                if (!SilentRun || ShowError)
                {
                    ShowMessage(_resources["NoProductKeyMessage"].ToString());
                }
                return;
            }
            string hwid = UtilOps.GetHardwareId();
            activationClient = new ActivationAPIService();
            if (model.WebServiceURL != string.Empty)
            {
                // Keeps the generated URL's last segment and puts the customisation's folder
                // before it: with folder "W" and a URL ending in "/Api.asmx", the call goes to
                // "W/Api.asmx".
                activationClient.Url = model.WebServiceURL + activationClient.Url.Substring(activationClient.Url.LastIndexOf('/'));
            }
            try
            {
                ProxyData data = Client.GetProxySettings(model.Oem);
                if (data != null && data.UseProxy)
                {
                    // A proxy port of 0 becomes 443.
                    IWebProxy proxyObject = new WebProxy(data.Server, data.Port == 0 ? 443 : data.Port);
                    if (data.RequireAuthentication)
                    {
                        proxyObject.Credentials = new NetworkCredential(data.Username, data.Password);
                    }
                    activationClient.Proxy = proxyObject;
                }
            }
            catch (Exception ex)
            {
                // A failure here is only logged, and the call goes ahead without a proxy.
                Utils.WriteLog(LogMonitor.LogModules, LogMonitor.ModuleID, LogMonitor.IsEnabled, Utils.LogClient, Path.GetFileName(new StackFrame(true).GetFileName()), new StackFrame(true).GetFileLineNumber(), "ERROR", "ActivateButton_Click: Error in setting proxy - " + ex.Message);
            }

            string response = GetActivationServiceResponse(hwid, UtilOps.GetSystemDescription(), UtilOps.GetProductVersion());
            if (response == null)
            {
                // ShowConnectionError has offered the manual activation.
                SaveRegDescription("-1", "connection error");
                return;
            }
            int responseCode;
            // The answer is checked against the trimmed key typed in the window and this machine's
            // hardware ID, and the files are written beside LicensePath().
            ShowResult(ActivationCall.ApplyAnswer(response, model.ProductKey.Trim(), hwid, LicensePath(), out responseCode), responseCode);
        }

        /// <summary>
        /// Manual activation, step 2: imports the vendor's answer (an XML file) to the request of
        /// step 1. The activation file is written only when the answer is for this licence key and
        /// this hardware.
        /// </summary>
        public void ManualActivationStep2(string xmlFile)
        {
            ActivationViewModel model = (ActivationViewModel)DataContext;
            if (string.IsNullOrEmpty(ProductName))
            {
                LoadCTMData();
            }
            // These defaults report an invalid answer with code -1 when the file cannot be read.
            int responseCode = -1;
            string result = "InvalidResponseMessage";
            try
            {
                // Unlike the online path, the key compared is the installed licence's KLK, so the
                // answer must belong to that licence.
                result = ActivationCall.ApplyAnswer(File.ReadAllText(xmlFile), UtilOps.GetKey(model.Oem, "KLK", FileType.XML), UtilOps.GetHardwareId(), LicensePath(), out responseCode);
            }
            catch (Exception e)
            {
                Utils.WriteLog(LogMonitor.LogModules, LogMonitor.ModuleID, LogMonitor.IsEnabled, Utils.LogClient, Path.GetFileName(new StackFrame(true).GetFileName()), new StackFrame(true).GetFileLineNumber(), "ERROR", "ManualActivationStep2: " + xmlFile + " - " + e.Message);
            }
            ShowResult(result, responseCode);
            // When the window was never shown, it closes after the message, which lets OnClosed
            // release its mutex.
            if (!IsVisible)
            {
                Close();
            }
        }

        /// <summary>
        /// Opens the screen for a key change of a trial, once the profile service allows it.
        /// </summary>
        public void TrialButton_Click(object sender, RoutedEventArgs e)
        {
            helpId = (int)HelpConstants.trial;
            try
            {
                // An exception is only logged as a warning; the screen below opens anyway.
                TryUnblockLicensing();
            }
            catch (Exception ex)
            {
                Utils.WriteLog(LogMonitor.LogModules, LogMonitor.ModuleID, LogMonitor.IsEnabled, Utils.LogClient, Path.GetFileName(new StackFrame(true).GetFileName()), new StackFrame(true).GetFileLineNumber(), "WARNING", "TrialButton_Click: " + ex.Message);
            }
            ManualActivationGrid.Visibility = Visibility.Collapsed;
            ManualActivationGrid2.Visibility = Visibility.Collapsed;
            ManualActivationGrid3.Visibility = Visibility.Collapsed;
            OnlineActivationGrid.Visibility = Visibility.Visible;
        }

        private void ManualActivationButton_Click(object sender, RoutedEventArgs e)
        {
            helpId = (int)HelpConstants.manual_activation;
            StateGrid.Visibility = Visibility.Collapsed;
            OnlineActivationGrid.Visibility = Visibility.Collapsed;
            ManualActivationGrid.Visibility = Visibility.Collapsed;
            ManualActivationGrid2.Visibility = Visibility.Visible;
        }

        private void LinkButton_Click(object sender, RoutedEventArgs e)
        {
            string link = null;
            // The clicked button's Name picks the link; an unknown name leaves it null and nothing
            // opens.
            switch (((FrameworkElement)sender).Name)
            {
                case "BuyButton": link = buyNowLink; break;
                // An empty upgradeURL falls back to upgradeProURL, just as an empty
                // addExtraLicenses falls back to buyMoreLink below.
                case "UpgradeButton": link = string.IsNullOrEmpty(upgradeURL) ? upgradeProURL : upgradeURL; break;
                case "RegisterButton": link = registerOnlineLink; break;
                case "AddLicensesButton": link = string.IsNullOrEmpty(addExtraLicenses) ? buyMoreLink : addExtraLicenses; break;
                case "PrivacyButton": link = ((ActivationViewModel)DataContext).PrivacyPolicyURL; break;
            }
            try
            {
                if (!string.IsNullOrEmpty(link))
                {
                    // Process.Start opens the link with the system's default handler; a failure is
                    // only logged.
                    Process.Start(link);
                }
            }
            catch (Exception ex)
            {
                Utils.WriteLog(LogMonitor.LogModules, LogMonitor.ModuleID, LogMonitor.IsEnabled, Utils.LogClient, Path.GetFileName(new StackFrame(true).GetFileName()), new StackFrame(true).GetFileLineNumber(), "WARNING", "LinkButton_Click: error starting link - " + ex.Message);
            }
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            // The host may open the window again.
            if (singleClient != null && SingleInstance)
            {
                singleClient.releaseMutex();
            }
        }

        /// <summary>
        /// Shows the message of an activation answer (a resource key from ActivationCall), records
        /// the result in activation.desc and, after an activation, tells the suite's programs.
        /// </summary>
        private void ShowResult(string resultKey, int responseCode)
        {
            ActivationViewModel model = (ActivationViewModel)DataContext;
            // Success is only the exact key ActivationSuccessMessage; every other key counts as a
            // failure.
            bool success = resultKey == "ActivationSuccessMessage";
            // A key with no resource, such as "Response" plus an undefined code that the enum cast
            // turns into its digits, falls back to ActivationRefusedMessage formatted with the
            // numeric code.
            string text = _resources.Contains(resultKey) ? _resources[resultKey].ToString() : string.Format(_resources["ActivationRefusedMessage"].ToString(), responseCode);
            // Success is recorded as code 0 with empty text; a failure is recorded with its
            // response code and the message text shown.
            SaveRegDescription(success ? "0" : responseCode.ToString(), success ? string.Empty : text);
            if (success)
            {
                // The message name joins the OEM with MSG_LICENSE_CHANGED, so only programs
                // registering the same string receive it; SendNotifyMessage does not wait for
                // windows of other threads to handle it.
                WM_LICENSE_CHANGED = MessageHelper.RegisterWindowMessage(model.Oem + Constants.MSG_LICENSE_CHANGED);
                MessageHelper.SendNotifyMessage(MessageHelper.HWND_BROADCAST, WM_LICENSE_CHANGED, 0, 0);
            }
            if (!SilentRun || ShowError)
            {
                ShowMessage(text);
            }
            // Reruns CheckStatus so the state and screens follow the files just written.
            CheckStatus();
        }

        private void ShowMessage(string text)
        {
            MessageBoxWindow msgWindow = new MessageBoxWindow(MessageBoxWindow.MessageType.Info, MessageBoxWindow.BoxType.OK);
            msgWindow.MessageCaption = string.Format(_resources["ApplicationTitle"].ToString(), ProductName, MajorVersion);
            msgWindow.MessageText = text;
            // Setting the owner fails when this window has not been shown, as in a silent run; the
            // box then opens on its own.
            try
            {
                msgWindow.Icon = this.Icon;
                msgWindow.Owner = this;
                msgWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            catch { }
            msgWindow.ShowDialog();
        }

        private string LicensePath()
        {
            string oem = ((ActivationViewModel)DataContext).Oem;
            // For oem "abc" the path is <CommonApplicationData>\<COMPANY>\<ProductName>
            // <MajorVersion>\abc\abc.lic, using the customisation's ProductName.
            return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\" + Constants.COMPANY + @"\" + ProductName + " " + MajorVersion + '\\' + oem + '\\' + oem + ".lic";
        }
    }
}
