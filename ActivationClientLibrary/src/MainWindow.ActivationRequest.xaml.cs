/*
 * Handles the license side of the main window: online activation through an ActivationCall object,
 * choosing a license file, and manual activation, where a signed request is built as XML and then
 * either emailed or saved to disk. GenerateActivationRequest checks the chosen .lic file's header
 * and RSA signature before it builds any request. Both manual buttons then run the same steps:
 * OverwriteLicense, a start date recorded through Client, and SaveRegDescription. Several methods
 * call LoadCTMData first when ProductName is empty, because the paths they build contain
 * ProductName and MajorVersion. The ActivationViewModel in DataContext is the shared state that
 * all of these methods read and write.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Security.Authentication;
using System.Text;
using System.Windows;
using CustomControls;
using NovaPDFUtils.NovaCustomControls;
using Microsoft.Win32;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;
using System.Net.Sockets;
using Ops;
using ServiceClient;
using ServiceClient.ActivationWebService;
using ServiceClient.WAFService;
using WinForms = System.Windows.Forms;
using System.Windows.Controls;
using CryptUtil;
using System.Xml.Linq;
using Telemetry;

namespace ActivationClientLibrary
{
    public partial class MainWindow : Window, IAppData
    {
        /// <summary>
        /// Fills an ActivationCall with the window's state and callbacks, runs it, then copies its
        /// results back into the window's fields.
        /// </summary>
        private string GetActivationServiceResponse(string hwdid, string systemDescription, string productVersion)
        {
            ActivationViewModel model = (ActivationViewModel)DataContext;
            // The path has the form CommonApplicationData\COMPANY\ProductName
            // MajorVersion\Oem\Oem.lic, so Oem "X1" with version "9" ends in "... 9\X1\X1.lic".
            // This method does not call LoadCTMData first, so it uses ProductName exactly as it is
            // at this moment.
            string licenseActivationPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\" + Constants.COMPANY + @"\" + ProductName + " " + MajorVersion + '\\' + model.Oem + '\\' + model.Oem + ".lic";
            ActivationCall call = new ActivationCall
            {
                model = model,
                activationClient = activationClient,
                LogMonitor = LogMonitor,
                OnlineAutoActivation = OnlineAutoActivation,
                Reactivation = Reactivation,
                licenseActivationPath = licenseActivationPath,
                GenerateRegInfo = GenerateRegInfo,
                ShowConnectionError = ShowConnectionError
            };
            string response = call.GetActivationServiceResponse(hwdid, systemDescription, productVersion);
            newKey = call.newKey;
            // The OR keeps the flag true if an earlier step already showed a message, even when
            // this call showed none.
            shownMessage = shownMessage || call.shownMessage;
            return response;
        }

        /// <summary>
        /// Returns key=value pairs for the online request. Each user field goes through
        /// ExpandEnvironmentVariables, so a value containing %NAME% is replaced by that variable's
        /// value. InstallId is created and stored if it does not exist yet.
        /// </summary>
        private string[] GenerateRegInfo(string systemDescription, string productVersion)
        {
            ActivationViewModel model = (ActivationViewModel)DataContext;
            return new string[]
            {
                "RegistrationFirstName=" + Environment.ExpandEnvironmentVariables(model.FirstName),
                "RegistrationLastName=" + Environment.ExpandEnvironmentVariables(model.LastName),
                "RegistrationEmail=" + Environment.ExpandEnvironmentVariables(model.Email),
                "RegistrationCompanyName=" + Environment.ExpandEnvironmentVariables(model.Company),
                "RegistrationComments=" + Environment.ExpandEnvironmentVariables(model.Comments),
                "RegistrationSource=" + RegistrationSource,
                "SKU=" + systemDescription,
                "Version=" + productVersion,
                "InstallId=" + GetInstallationUniqueGuid(true)
            };
        }

        /// <summary>
        /// Reads the encrypted InstallGuid value from the HKLM Install key and decrypts it. When
        /// set is true and no value was found, it creates a new braced GUID and tries to store it
        /// encrypted. When set is false and nothing is stored, it returns an empty string.
        /// </summary>
        private string GetInstallationUniqueGuid(bool set)
        {
            string installGuid = string.Empty;
            if (string.IsNullOrEmpty(ProductName))
            {
                // ProductName is part of the registry path below, so it must be loaded first.
                LoadCTMData();
            }
            string installKeyPath = @"SOFTWARE\Prilaria\" + ProductName + " " + MajorVersion + @"\Install";
            // Opened writable so the same handle can also store a new GUID. The result is null
            // when the key does not exist.
            RegistryKey installKey = Registry.LocalMachine.OpenSubKey(installKeyPath, true);
            if (installKey != null)
            {
                // Any exception while reading or decrypting is ignored here.
                try
                {
                    installGuid = installKey.GetValue("InstallGuid") as string;
                    if (!string.IsNullOrEmpty(installGuid))
                    {
                        installGuid = NovaCryptUtil.DecryptString(installGuid, NovaCryptUtil.STRING_ENCRYPTION_PASSWORD);
                    }
                }
                catch { }
            }
            if (set && string.IsNullOrEmpty(installGuid))
            {
                // Guid.ToString() uses the hyphenated format, so the result looks like
                // "{xxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx}".
                installGuid = "{" + Guid.NewGuid().ToString() + "}";
                // When the Install key is missing, the new GUID is returned but not stored, so the
                // next call with set=true creates a different one.
                if (installKey != null)
                {
                    try
                    {
                        installKey.SetValue("InstallGuid", NovaCryptUtil.EncryptString(installGuid, NovaCryptUtil.STRING_ENCRYPTION_PASSWORD));
                    }
                    catch (Exception) { }
                    installKey.Close();
                }
            }
            return installGuid;
        }

        /// <summary>
        /// Reads the OEM's license values from the XML key store and works out the owner type from
        /// them. When Client reports that unlicensing is not allowed, a non-trial license has a
        /// future unblocking end date applied, and a trial license with a positive quantity has its
        /// license change reset.
        /// </summary>
        private void TryUnblockLicensing()
        {
            ActivationViewModel model = (ActivationViewModel)DataContext;

            int unblockingEndDateError = Convert.ToInt32(UtilOps.GetKey(model.Oem, "KBD", FileType.XML, null, true));
            int unblockingStatus = Convert.ToInt32(UtilOps.GetKey(model.Oem, "KBU", FileType.XML));
            // The owner is Customer only when KBU is 1 or 2 and KBD is 0. For example, KBU=2 with
            // KBD=0 gives Customer, while KBU=2 with KBD=1, or KBU=3, gives Partner.
            OwnerType licOwnerType = (unblockingStatus == 1 || unblockingStatus == 2) && unblockingEndDateError == 0 ? OwnerType.Customer : OwnerType.Partner;

            IsTrial = UtilOps.GetKey(model.Oem, "KTR", FileType.XML) == "1";
            model.HasActivation = UtilOps.GetKey(model.Oem, "KOV", FileType.XML) == "1";
            model.LicenseType = (Ops.LicenseType)Convert.ToInt32(UtilOps.GetKey(model.Oem, "KLT", FileType.XML));
            // Stays int.MaxValue when KCA is missing or not numeric, because the conversion error
            // is swallowed.
            int maxPositions = int.MaxValue;
            try
            {
                maxPositions = Convert.ToInt32(UtilOps.GetKey(model.Oem, "KCA", FileType.XML));
            }
            catch { }

            if (!Client.IsUnlicensingAllowed(model.Oem, licOwnerType, maxPositions))
            {
                if (!IsTrial)
                {
                    string unblockingEndDate = null;
                    try
                    {
                        unblockingEndDate = UtilOps.GetKey(model.Oem, "KAU", FileType.XML, null, true);
                    }
                    catch { }
                    // KAU holds a FILETIME value as text. A null or empty value skips the
                    // unblocking step.
                    if (unblockingEndDate != null && unblockingEndDate != string.Empty)
                    {
                        // The number is read as 100-nanosecond intervals since 1601 UTC, and the
                        // code goes on only when that date is later than the current time.
                        if (DateTime.SpecifyKind(DateTime.FromFileTimeUtc(Convert.ToInt64(unblockingEndDate)), DateTimeKind.Utc).CompareTo(DateTime.Now) > 0)
                        {
                            // The license change is reset only after Client has accepted the end
                            // date.
                            if (Client.SetUnblockingEndDate(model.Oem, unblockingEndDate))
                                Client.ResetLicenceChange(model.Oem);
                        }
                    }
                }
                else
                {
                    // In this branch IsTrial is already true, so only the Quantity test decides
                    // the outcome.
                    if (IsTrial && model.Quantity > 0)
                    {
                        Client.ResetLicenceChange(model.Oem);
                    }
                }
            }
        }

        /// <summary>
        /// Opens a .lic file picker that starts in the current license file's folder, or in
        /// Documents otherwise. When the user confirms, it stores the chosen path and reads KLK
        /// from that file as the product key. If the read fails, the old key is kept.
        /// </summary>
        private void BuyLicBrowseButton_Click(object sender, RoutedEventArgs e)
        {
            ActivationViewModel model = (ActivationViewModel)DataContext;

            WinForms.OpenFileDialog ofd = new WinForms.OpenFileDialog();
            ofd.Filter = _resources["LicenseFilter"].ToString() + " (.lic)|*.lic";
            ofd.Multiselect = false;

            if (!string.IsNullOrEmpty(model.LicenseFilePath) && File.Exists(model.LicenseFilePath))
            {
                // The path is split at the last backslash: "C:\Lic\a.lic" gives the folder
                // "C:\Lic" and the name "a.lic". A backslash at index 0 or no backslash at all
                // falls back to Documents.
                int lastBackSlash = model.LicenseFilePath.LastIndexOf(@"\");
                if (lastBackSlash > 0)
                {
                    ofd.InitialDirectory = model.LicenseFilePath.Substring(0, lastBackSlash);
                    // Length - 1 - lastBackSlash is the number of characters after the separator.
                    // For "C:\Lic\a.lic" that is 12 - 1 - 6 = 5.
                    ofd.FileName = model.LicenseFilePath.Substring(lastBackSlash + 1, model.LicenseFilePath.Length - 1 - lastBackSlash);
                }
                else
                {
                    ofd.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                    ofd.FileName = string.Empty;
                }
            }
            else
            {
                ofd.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                ofd.FileName = string.Empty;
            }

            if (ofd.ShowDialog() == WinForms.DialogResult.OK)
            {
                model.LicenseFilePath = ofd.FileName;
                try
                {
                    model.ProductKey = UtilOps.GetKeyFromCustomPath("KLK", model.LicenseFilePath);
                }
                catch { }
            }
        }

        #region manual activation
        /// <summary>
        /// Builds the request XML and Base64-encodes it. If the result is longer than 1536
        /// characters, it shows a message and stops. Otherwise it opens a mailto link whose body
        /// holds the request between BEGIN and END markers, and then records manual activation the
        /// same way the save button does.
        /// </summary>
        private void SendEmailRequestButton_Click(object sender, RoutedEventArgs e)
        {
            // GenerateActivationRequest(true) has already shortened the XML where it could. This
            // check catches a request that is still too long after that.
            XDocument doc = GenerateActivationRequest(true);
            if (string.IsNullOrEmpty(ProductName))
            {
                LoadCTMData();
            }

            if (doc != null)
            {
                // The length limit applies to the Base64 text of the whole XML string, declaration
                // included. Base64 produces 4 characters for every 3 bytes.
                string requestInBase64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(doc.ToString()));

                if (requestInBase64.Length > 1536)    //max characters in a email body
                {
                    MessageBoxWindow msgWindow = new MessageBoxWindow(MessageBoxWindow.MessageType.Info, MessageBoxWindow.BoxType.OK);
                    msgWindow.MessageCaption = string.Format(_resources["ApplicationTitle"].ToString(), ProductName, MajorVersion);
                    msgWindow.MessageText = _resources["CannotSendEmailError"].ToString();
                    try
                    {
                        msgWindow.Icon = this.Icon;
                        msgWindow.Owner = this;
                        msgWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    }
                    catch { }
                    msgWindow.ShowDialog();
                    return;
                }

                StringBuilder sb = new StringBuilder();
                // ManualActivationEmail comes from the view model, not from the
                // manualActivationEmail field that LoadCTMData sets.
                sb.Append(@"mailto:").Append((DataContext as ActivationViewModel).ManualActivationEmail).Append(@"?subject=Manual activation request").Append(@"&Body=")
                .Append("-----BEGIN ACTIVATION REQUEST-----\r\n")
                .Append(requestInBase64)
                .Append("\r\n-----END ACTIVATION REQUEST-----");

                using (Process Proc = new Process())
                {
                    Proc.StartInfo.FileName = sb.ToString();
                    Proc.StartInfo.UseShellExecute = true;
                    Proc.StartInfo.RedirectStandardOutput = false;
                    // A failure to start the mail handler is only logged. The method goes on and
                    // still marks manual activation as started.
                    try { Proc.Start(); }
                    catch (Exception exc)
                    {
                        Utils.WriteLog(LogMonitor.LogModules, LogMonitor.ModuleID, LogMonitor.IsEnabled, Utils.LogClient, Path.GetFileName(new StackFrame(true).GetFileName()), new StackFrame(true).GetFileLineNumber(), "WARNING", "SendEmailRequestButton_Click: error starting link - " + exc.Message);
                    }
                }
            }
            else
            {
                return;
            }

            // Reached only when a request was built. The license is copied into place before the
            // grids switch and the start date is recorded.
            OverwriteLicense();
            ManualActivationGrid2.Visibility = Visibility.Hidden;
            ManualActivationGrid3.Visibility = Visibility.Visible;
            Client.AddStartDate((DataContext as ActivationViewModel).Oem, DateTime.UtcNow.ToString(), StartDateType.ManualActivation);
            SaveRegDescription(); //Manual Activation
        }

        /// <summary>
        /// Same final steps as the email path, but the request is saved as an XML file. Nothing
        /// changes unless the user confirms the save dialog.
        /// </summary>
        private void SaveRequestButton_Click(object sender, RoutedEventArgs e)
        {
            XDocument doc = GenerateActivationRequest(false);
            if (doc != null)
            {
                WinForms.SaveFileDialog sfd = new WinForms.SaveFileDialog();
                sfd.Filter = _resources["ActivationFilter"].ToString() + " (.xml)|*.xml";
                sfd.FileName = "activation-request.xml";
                if (sfd.ShowDialog() == WinForms.DialogResult.OK)
                {
                    doc.Save(sfd.FileName);
                    OverwriteLicense();
                    ManualActivationGrid2.Visibility = Visibility.Hidden;
                    ManualActivationGrid3.Visibility = Visibility.Visible;
                    Client.AddStartDate((DataContext as ActivationViewModel).Oem, DateTime.UtcNow.ToString(), StartDateType.ManualActivation);
                    SaveRegDescription();
                }
            }
        }

        /// <summary>
        /// Writes the registration fields and the last error to the activation.desc INI file in the
        /// OEM folder, creating an empty file first if needed. The defaults "0" and "" record that
        /// there was no error.
        /// </summary>
        private void SaveRegDescription(string errorNr = "0", string errorMsg = "")
        {
            if (string.IsNullOrEmpty(ProductName))
            {
                LoadCTMData();
            }
            string DestinationFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\" + Constants.COMPANY + @"\" + ProductName + " " + MajorVersion + @"\" + (DataContext as ActivationViewModel).Oem + @"\";

            if (!File.Exists(DestinationFolder + "activation.desc"))
            {
                // File.Create returns an open stream. Closing it right away releases the file so
                // IniParser can open it.
                File.Create(DestinationFolder + "activation.desc").Close();
            }
            IniParser parser = new IniParser(DestinationFolder + "activation.desc", true);
            parser.AddSetting("Activation", "RegQuantity", (DataContext as ActivationViewModel).Quantity.ToString());
            parser.AddSetting("Activation", "RegFirstName", (DataContext as ActivationViewModel).FirstName);
            parser.AddSetting("Activation", "RegLastName", (DataContext as ActivationViewModel).LastName);
            parser.AddSetting("Activation", "RegCompany", (DataContext as ActivationViewModel).Company);
            parser.AddSetting("Activation", "RegEmail", (DataContext as ActivationViewModel).Email);
            parser.AddSetting("Activation", "RegComment", (DataContext as ActivationViewModel).Comments);
            parser.AddSetting("Activation", "ActError", errorNr);
            parser.AddSetting("Activation", "ActErrorMsg", errorMsg);
            // Stores Unix time in seconds, truncated to Int32. For example, 1970-01-02 00:00 UTC
            // gives "86400".
            parser.AddSetting("Activation", "ActLastErrDate", ((Int32)(DateTime.UtcNow.Subtract(new System.DateTime(1970,1,1))).TotalSeconds).ToString());

            parser.SaveSettings();
        }

        /// <summary>
        /// Does anything only when no .act file exists. It copies the chosen license to the
        /// standard .lic location unless it is already there. If no manual start date is recorded
        /// yet, it records a recurrent-check start date, sets ManualActivationStarted, and stores
        /// the encrypted product key in the registry.
        /// </summary>
        private void OverwriteLicense()
        {
            ActivationViewModel model = (ActivationViewModel)DataContext;
            if (string.IsNullOrEmpty(ProductName))
            {
                LoadCTMData();
            }
            string licenseActivationPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\" + Constants.COMPANY + @"\" + ProductName + " " + MajorVersion + '\\' + (DataContext as ActivationViewModel).Oem + '\\' + (DataContext as ActivationViewModel).Oem + ".lic";
            // Replaces the last four characters, ".lic", with ".act", so "...\X1\X1.lic" becomes
            // "...\X1\X1.act".
            string actActivationPath = licenseActivationPath.Substring(0, licenseActivationPath.Length - 4) + ".act";
            if (!File.Exists(actActivationPath))
            {
                if (model.LicenseFilePath != string.Empty)
                {
                    if (model.LicenseFilePath != licenseActivationPath)
                    {
                        // The true argument allows an existing .lic at the target path to be
                        // overwritten.
                        File.Copy(model.LicenseFilePath, licenseActivationPath, true);
                    }

                    // DateTime.MinValue from Client means that no manual activation start date is
                    // stored, so this block runs only once per start.
                    if (Client.GetManualActivationStartDate((DataContext as ActivationViewModel).Oem) == DateTime.MinValue)
                    {
                        Client.AddStartDate((DataContext as ActivationViewModel).Oem, DateTime.UtcNow.ToString(), StartDateType.ReccurentCheck); //recurent check
                        model.ManualActivationStarted = true;
                        UtilOps.AddRegistryInfo("Manual", NovaCryptUtil.EncryptString((DataContext as ActivationViewModel).ProductKey, NovaCryptUtil.FILE_ENCRYPTION_PASSWORD));
                    }
                }
            }
        }

        /// <summary>
        /// Checks the prerequisites and the license file, then builds the ActivationRequest XML. On
        /// any failure it shows a message and returns null, which both callers treat as "stop". The
        /// Sticker sent is the KLK value taken from the verified file content.
        /// </summary>
        private XDocument GenerateActivationRequest(bool sendByEmail)
        {
            ActivationViewModel model = (ActivationViewModel)DataContext;
            string prevSticker = string.Empty;
            // For any activation after the first, a non-empty .act file must exist. The previous
            // StickerCode is read and sent as OldSticker.
            if (!model.FirstActivation)
            {
                string actFile = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\" + Constants.COMPANY + @"\" + ProductName + " " + MajorVersion + '\\' + model.Oem + '\\' + model.Oem + ".act";
                if (!File.Exists(actFile) || File.ReadAllLines(actFile, Encoding.Unicode) == null || File.ReadAllLines(actFile, Encoding.Unicode).Count() == 0)
                {
                    MessageBoxWindow msgWindow = new MessageBoxWindow(MessageBoxWindow.MessageType.Info, MessageBoxWindow.BoxType.OK);
                    msgWindow.MessageCaption = string.Format(_resources["ApplicationTitle"].ToString(), ProductName, MajorVersion);
                    msgWindow.MessageText = _resources["InvalidActivationFileMessage"].ToString();
                    try
                    {
                        msgWindow.Icon = this.Icon;
                        msgWindow.Owner = this;
                        msgWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    }
                    catch { }
                    msgWindow.ShowDialog();
                    return null;
                }

                try
                {
                    prevSticker = UtilOps.GetKey(model.Oem, "StickerCode", FileType.Obfuscated);
                }
                catch { }
            }
            // An empty path is rejected here only on first activation. On later activations the
            // read below fails on the empty path and ends in the invalid-file message.
            if (model.LicenseFilePath == string.Empty)
            {
                if (model.FirstActivation)
                {
                    MessageBoxWindow msgWindow = new MessageBoxWindow(MessageBoxWindow.MessageType.Info, MessageBoxWindow.BoxType.OK);
                    msgWindow.MessageCaption = string.Format(_resources["ApplicationTitle"].ToString(), ProductName, MajorVersion);
                    msgWindow.MessageText = _resources["NoLicFileErrorMessage"].ToString();
                    try
                    {
                        msgWindow.Icon = this.Icon;
                        msgWindow.Owner = this;
                        msgWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    }
                    catch { }
                    msgWindow.ShowDialog();
                    return null;
                }
            }

            // This value is replaced by KLK once the signature verifies. Every other path returns
            // null, so the view model key itself is never sent.
            string prodKey = model.ProductKey.Trim();
            string[] allLines = null;
            try
            {
                // The license file is read as UTF-16 text. Line one is "SLIC#01" followed by
                // Base64 content, and line two is a Base64 signature.
                allLines = File.ReadAllLines(model.LicenseFilePath, Encoding.Unicode);
                if (allLines[0].StartsWith("SLIC#"))
                {
                    // Only version 01 is accepted. Substring(7) removes the seven characters of
                    // "SLIC#01".
                    if (allLines[0].StartsWith("SLIC#01"))
                        allLines[0] = allLines[0].Substring(7);
                    else
                    {
                        MessageBoxWindow msgWindow = new MessageBoxWindow(MessageBoxWindow.MessageType.Info, MessageBoxWindow.BoxType.OK);
                        msgWindow.MessageCaption = string.Format(_resources["ApplicationTitle"].ToString(), ProductName, MajorVersion);
                        msgWindow.MessageText = _resources["InvalidLicFileErrorMessage"].ToString();
                        try
                        {
                            msgWindow.Icon = this.Icon;
                            msgWindow.Owner = this;
                            msgWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        }
                        catch { }
                        msgWindow.ShowDialog();
                        return null;
                    }
                }
                else
                {
                    MessageBoxWindow msgWindow = new MessageBoxWindow(MessageBoxWindow.MessageType.Info, MessageBoxWindow.BoxType.OK);
                    msgWindow.MessageCaption = string.Format(_resources["ApplicationTitle"].ToString(), ProductName, MajorVersion);
                    msgWindow.MessageText = _resources["InvalidLicFileErrorMessage"].ToString();
                    try
                    {
                        msgWindow.Icon = this.Icon;
                        msgWindow.Owner = this;
                        msgWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    }
                    catch { }
                    msgWindow.ShowDialog();
                    return null;
                }
            }
            catch
            {
                MessageBoxWindow msgWindow = new MessageBoxWindow(MessageBoxWindow.MessageType.Info, MessageBoxWindow.BoxType.OK);
                msgWindow.MessageCaption = string.Format(_resources["ApplicationTitle"].ToString(), ProductName, MajorVersion);
                msgWindow.MessageText = _resources["InvalidLicFileErrorMessage"].ToString();
                try
                {
                    msgWindow.Icon = this.Icon;
                    msgWindow.Owner = this;
                    msgWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                }
                catch { }
                msgWindow.ShowDialog();
                return null;
            }


            if (allLines == null || allLines.Count() == 0)
            {
                MessageBoxWindow msgWindow = new MessageBoxWindow(MessageBoxWindow.MessageType.Info, MessageBoxWindow.BoxType.OK);
                msgWindow.MessageCaption = string.Format(_resources["ApplicationTitle"].ToString(), ProductName, MajorVersion);
                msgWindow.MessageText = _resources["InvalidLicFileErrorMessage"].ToString();
                try
                {
                    msgWindow.Icon = this.Icon;
                    msgWindow.Owner = this;
                    msgWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                }
                catch { }
                msgWindow.ShowDialog();
                return null;
            }

            // The Base64 is decoded to UTF-8 text and then encoded back to UTF-8 bytes, so the
            // signature is checked against the UTF-8 bytes of the decoded content.
            string fileContent = Encoding.UTF8.GetString(Convert.FromBase64String(allLines[0]));

            byte[] allLinesContent = new UTF8Encoding().GetBytes(fileContent);
            // The second line of the file holds the signature.
            byte[] allLinesSignature = Convert.FromBase64String(allLines[1]);

            RsaKeyParameters publicKey = Cryptography.DecodeRSAPublicKey();
            if (publicKey == null)
            {
                // Without the licence key no licence file verifies.
                ShowMessage(_resources["InvalidLicFileErrorMessage"].ToString());
                return null;
            }

            // Init(false, …) puts the BouncyCastle signer into verification mode, using RSA PKCS#1
            // v1.5 with SHA-1 and the embedded public key.
            ISigner sig = SignerUtilities.GetSigner("Sha1WithRSAEncryption");
            sig.Init(false, publicKey);
            sig.BlockUpdate(allLinesContent, 0, allLinesContent.Length);
            if (sig.VerifySignature(allLinesSignature))
            {
                StringReader fileLines = new StringReader(fileContent);
                bool found = false;

                // Scans the decoded content and takes the first line starting with KLK. The value
                // is everything after the first '=', trimmed, so "KLK = AB-12" gives "AB-12".
                string line = fileLines.ReadLine();
                while (line != null)
                {
                    if (line.StartsWith("KLK"))
                    {
                        prodKey = line.Substring(line.IndexOf('=') + 1).Trim();
                        found = true;
                        break;
                    }
                    line = fileLines.ReadLine();
                }
                if (!found)
                {
                    MessageBoxWindow msgWindow = new MessageBoxWindow(MessageBoxWindow.MessageType.Info, MessageBoxWindow.BoxType.OK);
                    msgWindow.MessageCaption = string.Format(_resources["ApplicationTitle"].ToString(), ProductName, MajorVersion);
                    msgWindow.MessageText = _resources["InvalidLicFileErrorMessage"].ToString();
                    try
                    {
                        msgWindow.Icon = this.Icon;
                        msgWindow.Owner = this;
                        msgWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    }
                    catch { }
                    msgWindow.ShowDialog();
                    return null;
                }
                fileLines.Close();
            }
            else
            {
                MessageBoxWindow msgWindow = new MessageBoxWindow(MessageBoxWindow.MessageType.Info, MessageBoxWindow.BoxType.OK);
                msgWindow.MessageCaption = string.Format(_resources["ApplicationTitle"].ToString(), ProductName, MajorVersion);
                msgWindow.MessageText = _resources["InvalidLicFileErrorMessage"].ToString();
                try
                {
                    msgWindow.Icon = this.Icon;
                    msgWindow.Owner = this;
                    msgWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                }
                catch { }
                msgWindow.ShowDialog();
                return null;
            }

            string hwdid = UtilOps.GetHardwareId();
            // Sent as "0" on first activation and "1" on any later one.
            int IsReccurentCheck = model.FirstActivation ? 0 : 1;

            XDocument doc = new XDocument(new XDeclaration("1.0", "utf-8", "yes"),
                new XElement("ActivationRequest",
                    new XElement("Sticker", prodKey),
                    new XElement("OEMID", model.Oem),
                    new XElement("HWID", hwdid),
                    new XElement("Quantity", model.Quantity.ToString()),
                    new XElement("CanModifyQuantity", "1"),
                    new XElement("OldSticker", prevSticker),
                    new XElement("RegistrationInfo",
                        new XElement("RegistrationName", ""),
                        new XElement("RegistrationFirstName", model.FirstName),
                        new XElement("RegistrationLastName", model.LastName),
                        new XElement("RegistrationEmail", model.Email),
                        new XElement("RegistrationCompanyName", model.Company),
                        new XElement("RegistrationComments", model.Comments),
                        new XElement("RegistrationSource", "GenerateActivationRequest"),
                        new XElement("SKU", UtilOps.GetSystemDescription()),
                        new XElement("Version", UtilOps.GetProductVersion()),
                        new XElement("InstallId", GetInstallationUniqueGuid(true))
                    ),
                    new XElement("IsReccurentCheck", IsReccurentCheck.ToString())
                )
            );

            // For email, the request is shortened in up to three stages, with the Base64 length
            // checked against 1536 before each one: first a short SKU, then the comments are
            // cleared, then the SKU is cleared. The caller checks the final length again.
            if (sendByEmail)
            {
                if (Convert.ToBase64String(Encoding.UTF8.GetBytes(doc.ToString())).Length > 1536)
                {
                    doc.Root.Element("RegistrationInfo").Element("SKU").Value = UtilOps.GetShortSystemDescription();
                }

                if (Convert.ToBase64String(Encoding.UTF8.GetBytes(doc.ToString())).Length > 1536)
                {
                    doc.Root.Element("RegistrationInfo").Element("RegistrationComments").Value = string.Empty;
                }

                // Last stage: if the request is still too long, it is returned as is and the
                // caller refuses to send it.
                if (Convert.ToBase64String(Encoding.UTF8.GetBytes(doc.ToString())).Length > 1536)
                {
                    doc.Root.Element("RegistrationInfo").Element("SKU").Value = string.Empty;
                }
            }

            return doc;
        }
        #endregion

        #region Online Auto Activation GUI
        /// <summary>
        /// Shows the manual activation grid after a connection failure, when the run mode allows
        /// it. For a forced silent reactivation started from the driver GUI, it also checks the
        /// recurrent-check grace period and shows this window modally if that period has run out.
        /// </summary>
        public void ShowConnectionError()
        {
            // True for any non-silent run, for a silent run with ShowError set, or for a silent
            // forced reactivation from the driver GUI.
            if (!SilentRun || (SilentRun && ShowError) || (SilentRun && ForceReactivation && ForceSilent && DriverGUI))
            {
                OnlineActivationGrid.Visibility = Visibility.Hidden;
                StateGrid.Visibility = Visibility.Hidden;
                // string.Format fills the product name into the text's placeholder. Once the
                // placeholder has been replaced, later calls leave the text unchanged.
                ConnectionMessageStart.Text = string.Format(ConnectionMessageStart.Text, ProductName);
                ManualActivationGrid.Visibility = Visibility.Visible;

                if (SilentRun && ForceReactivation && ForceSilent && DriverGUI)
                {
                    ActivationViewModel model = (ActivationViewModel)DataContext;
                    hasReccurentCheck = UtilOps.GetKey(model.Oem, "KRC", FileType.XML);
                    // The check applies when KRC is empty or "1". Any other value skips the grace
                    // test.
                    if (hasReccurentCheck == string.Empty || hasReccurentCheck == "1")
                    {
                        // RecurrentCheck holds the FILETIME of the last check. A value of 0 or
                        // less skips the grace test.
                        long lastCheckUtcTime = Convert.ToInt64(UtilOps.GetKey(model.Oem, "RecurrentCheck", FileType.Obfuscated));
                        if (lastCheckUtcTime > 0)
                        {
                            DateTime lastCheckDate = DateTime.SpecifyKind(DateTime.FromFileTimeUtc(lastCheckUtcTime), DateTimeKind.Utc);
                            int gracePeriod = Convert.ToInt32(UtilOps.GetKey(model.Oem, "GracePeriod", FileType.Obfuscated));
                            // The grace period has expired when the last check plus GracePeriod
                            // days is earlier than now. For example, a check 10 days ago with
                            // GracePeriod 7 opens the dialog, and one 5 days ago does not.
                            if (lastCheckDate.AddDays(gracePeriod).CompareTo(DateTime.UtcNow) < 0)
                            {
                                this.ShowDialog();
                            }
                        }
                    }
                }
            }
        }
        #endregion
    }
}
