using System;
using System.Runtime.CompilerServices;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.ComponentModel;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Controls;
using System.Reflection;
using System.IO;
using System.Text;
using System.Linq;
using System.Windows.Media.Imaging;
using System.Security.Cryptography;
using System.Windows.Input;
using Microsoft.Win32;
using System.Management;
using System.Net;
using System.Xml;
using System.Collections.Generic;
using Ops;
using CryptUtil;
using ActivationClientLibrary;
using DeactivationClientLibrary;
using ServiceClient;
using ServiceClient.WAFService;
using ServiceClient.ActivationWebService;
using WAFramework;
using NovaPDFUtils.NovaCustomControls;

namespace Startup
{
    public class AboutWindow : System.Windows.Controls.UserControl, System.ComponentModel.INotifyPropertyChanged, System.Windows.Markup.IComponentConnector {
        private string oemCopyright;
        private string productName;
        private string oemProductVersion;
        private string OEMSiteLink;
        private string oemSiteLinkName;
        private string extraText;
        private bool isSDKVersion;
        private bool isOEMVersion;
        private string edition;
        private bool isTrial;
        private bool isFreeware;
        private bool hasActivation;
        private string licenseCount;
        private string licensedTo;
        private string licensedUse;
        private string licensedSector;
        private string licenseKey;
        private string expiresOn;
        private bool hasExpirationDate;
        private string computerCode;
        private bool manualActivationStarted;
        private bool showManualExpired;
        private System.DateTime manualActivationStartDate;
        private bool registerOnline;
        private string registerOnlineLink;
        private bool isMagazineEdition;
        private bool isTrialExpired;
        private ReactivationStatusType reactivationStatus;
        private int licenseType;

        internal System.Windows.Controls.StackPanel AboutForm;
        internal System.Windows.Controls.Border ImageBorder;
        internal System.Windows.Controls.StackPanel AllInfoStackPanel;
        internal System.Windows.Controls.StackPanel MainInfoStackPanel;
        internal System.Windows.Controls.Label ProductNameLabel;
        internal System.Windows.Controls.StackPanel AdditionalInfoStackPanel;
        internal System.Windows.Controls.Label VersionLabel;
        internal System.Windows.Controls.StackPanel SiteLinkPanel;
        internal System.Windows.Controls.Button SiteLink;
        internal System.Windows.Controls.Label AboutOSName;
        internal System.Windows.Controls.TextBox EditionLabel;
        internal System.Windows.Controls.TextBox TrialEditionLabel;
        internal System.Windows.Controls.StackPanel notTrialStackPanel;
        internal System.Windows.Controls.TextBox LicensedUseLabel;
        internal System.Windows.Controls.TextBox LicensedSectorLabel;
        internal System.Windows.Controls.Label ExpirationLabel;
        internal System.Windows.Controls.Label ExpirationDaysLabel;
        internal System.Windows.Controls.TextBox LicensedToLabel;
        internal System.Windows.Controls.Label PartialLicenseKeyLabel;
        internal System.Windows.Controls.TextBox LicensedKeyLabel;
        internal System.Windows.Controls.TextBox ComputerCodeLabel;
        internal System.Windows.Controls.Label ManualExpiredLabel;
        internal System.Windows.Controls.Label LicenseTypeLabel;
        internal System.Windows.Controls.Label ExpiresOnLabel;
        internal System.Windows.Controls.Label ExpiresOnValue;
        internal System.Windows.Controls.StackPanel BasicEditionStackPanel;
        internal System.Windows.Controls.Button ProductKeyButton;
        internal System.Windows.Controls.Button RegisterOnlineButton;
        internal System.Windows.Controls.Button ChangeTrialButton;
        internal System.Windows.Controls.Button ReactivateButton;
        internal System.Windows.Controls.StackPanel Links;
        internal System.Windows.Controls.Label ExtraTextLabel;
        private bool _contentLoaded;

        public string Version {
            get {
                return Assembly.GetEntryAssembly().GetName().Version.Major.ToString() + "." + Assembly.GetEntryAssembly().GetName().Version.Minor.ToString();
            }
        }

        public string BuildNr {
            get {
                return " " + Assembly.GetEntryAssembly().GetName().Version.Build.ToString() + " ";
            }
        }

        public string PrinterDriverVersion {
            get; set;
        }

        public string OEMCopyright {
            get {
                return oemCopyright;
            }
            set {
                oemCopyright = value;
                this.OnPropertyChanged("OEMCopyright");
            }
        }

        public string ProductName {
            get {
                return productName;
            } 
            set {
                productName = value;
                this.OnPropertyChanged("ProductName");
            }
        }

        public string OEMProductVersion {
            get {
                return oemProductVersion;
            }
            set {
                oemProductVersion = value;
                this.OnPropertyChanged("OEMProductVersion");
            }
        }

        public string oemSiteLink {
            get {
                return OEMSiteLink;
            }
            set {
                OEMSiteLink = value;
                this.OnPropertyChanged("OEMSiteLink");
            }
        }

        public string OEMSiteLinkName {
            get {
                return oemSiteLinkName;
            }
            set {
                oemSiteLinkName = value;
                this.OnPropertyChanged("OEMSiteLinkName");
            }
        }

        public string ExtraText {
            get {
                return extraText;
            }
            set {
                extraText = value;
                this.OnPropertyChanged("ExtraText");
            }
        }

        public bool IsSDKVersion {
            get {
                return isSDKVersion;
            }
            set {
                isSDKVersion = value;
                this.OnPropertyChanged("IsSDKVersion");
            }
        }

        public bool IsOEMVersion {
            get {
                return isOEMVersion;
            }
            set {
                isOEMVersion = value;
                this.OnPropertyChanged("IsOEMVersion");
            }
        }

        public string Edition {
            get {
                return edition;
            }
            set {
                edition = value;
                this.OnPropertyChanged("Edition");
            }
        }

        public bool IsTrial {
            get {
                return isTrial;
            }
            set {
                isTrial = value;
                this.OnPropertyChanged("IsTrial");
            }
        }

        public bool IsFreeware {
            get {
                return isFreeware;
            }
            set {
                isFreeware = value;
                this.OnPropertyChanged("IsFreeware");
            }
        }

        public bool HasActivation {
            get {
                return hasActivation;
            }
            set {
                hasActivation = value;
                this.OnPropertyChanged("HasActivation");
            }
        }

        public string LicenseCount {
            get {
                return licenseCount;
            }
            set {
                licenseCount = value;
                this.OnPropertyChanged("LicenseCount");
            }
        }

        public string LicensedTo {
            get {
                return licensedTo;
            }
            set {
                licensedTo = value;
                this.OnPropertyChanged("LicensedTo");
            }
        }

        public string LicenseUse {
            get {
                return licensedUse;
            }
            set {
                licensedUse = value;
                this.OnPropertyChanged("LicenseUse");
            }
        }

        public string LicensedSector {
            get {
                return licensedSector;
            }
            set {
                licensedSector = value;
                this.OnPropertyChanged("LicensedSector");
            }
        }

        public string LicenseKey {
            get {
                return licenseKey;
            }
            set {
                licenseKey = value;
                this.OnPropertyChanged("LicenseKey");
            }
        }

        public string ExpiresOn {
            get {
                return expiresOn;
            }
            set {
                expiresOn = value;
                this.OnPropertyChanged("ExpiresOn");
            }
        }

        public bool HasExpirationDate {
            get {
                return hasExpirationDate;
            }
            set {
                hasExpirationDate = value;
                this.OnPropertyChanged("HasExpirationDate");
            }
        }

        public string ComputerCode {
            get {
                return computerCode;
            }
            set {
                computerCode = value;
                this.OnPropertyChanged("ComputerCode");
            }
        }

        public bool ManualActivationStarted {
            get {
                return manualActivationStarted;
            }
            set {
                manualActivationStarted = value;
                this.OnPropertyChanged("ManualActivationStarted");
            }
        }

        public bool ManualActivationExpired {
            get {
                return showManualExpired;
            }
            set {
                showManualExpired = value;
                this.OnPropertyChanged("ManualActivationExpired");
            }
        }

        public System.DateTime ManualActivationStartDate {
            get {
                return manualActivationStartDate;
            }
            set {
                manualActivationStartDate = value;
                this.OnPropertyChanged("ManualActivationStartDate");
            }
        }

        public bool RegisterOnline {
            get {
                return registerOnline;
            }
            set {
                registerOnline = value;
                this.OnPropertyChanged("RegisterOnline");
            }
        }

        public string RegisterOnlineLink {
            get {
                return registerOnlineLink;
            }
            set {
                registerOnlineLink = value;
                this.OnPropertyChanged("RegisterOnlineLink");
            }
        }

        public bool IsMagazineEdition {
            get {
                return isMagazineEdition;
            }
            set {
                isMagazineEdition = value;
                this.OnPropertyChanged("IsMagazineEdition");
            }
        }

        public bool IsTrialExpired {
            get {
                return isTrialExpired;
            }
            set {
                isTrialExpired = value;
                this.OnPropertyChanged("IsTrialExpired");
            }
        }

        public ReactivationStatusType ReactivationStatus {
            get {
                return reactivationStatus;
            }
            set {
                reactivationStatus = value;
                this.OnPropertyChanged("ReactivationStatus");
            }
        }

        public int LicenseType {
            get {
                return licenseType;
            }
            set {
                licenseType = value;
                this.OnPropertyChanged("LicenseType");
            }
        }

        public string ManualDeactivationURL { get; set; }

        public string ManualActivationEmail { get; set; }

        public AboutWindow() {
            InitializeComponent();
            GetOSInfo();
            string fullPath = System.Environment.SystemDirectory + "\\spool\\drivers\\" + (Environment.Is64BitOperatingSystem ? "x64" : "w32x86") + "\\3\\novacl8.exe";
            FileVersionInfo pdfPrinterFileVersion = FileVersionInfo.GetVersionInfo(fullPath);
            this.PrinterDriverVersion = " " + pdfPrinterFileVersion.FileVersion + ")";
            this.ManualActivationStarted = false;
            this.ManualActivationExpired = false;
            this.ReactivationStatus = ReactivationStatusType.None;
        }
        
        private void GetOSInfo() {
            try {
                using (ManagementObjectSearcher mos = new ManagementObjectSearcher("SELECT * FROM Win32_OperatingSystem"))
                using (ManagementObjectCollection moc = mos.Get())
                foreach (ManagementObject mo in moc) {
                    string SystemName = mo["Caption"].ToString().Trim();
                    SystemName = SystemName.Replace("Microsoft", "");
                    SystemName = SystemName.Replace("(R)", "");
                    if (SystemName.ToLower().Contains("business") || SystemName.ToLower().Contains("server") || SystemName.ToLower().Contains("enterprise") || SystemName.ToLower().Contains("home") || SystemName.ToLower().Contains("basic") || SystemName.ToLower().Contains("premium") || SystemName.ToLower().Contains("standard") || SystemName.ToLower().Contains("starter") || SystemName.ToLower().Contains("storage") || SystemName.ToLower().Contains("express") || SystemName.ToLower().Contains("workgroup") || SystemName.ToLower().Contains("ultimate") || SystemName.ToLower().Contains("professional") || SystemName.ToLower().Contains("center")) {
                        if (!SystemName.ToLower().Contains("edition")) {
                            SystemName = SystemName + " Edition";
                        }
                    }
                    else
                        if (SystemName.ToLower().Contains("edition")) {
                        SystemName = SystemName.Remove(SystemName.ToLower().IndexOf("edition"), "edition".Length);
                    }

                    AboutOSName.Content = SystemName.Trim();
                    int servicePackMajor = Convert.ToInt32(mo["ServicePackMajorVersion"].ToString());
                    if (servicePackMajor > 0) {
                        AboutOSName.Content = AboutOSName.Content + " (SP " + mo["ServicePackMajorVersion"].ToString() + ")" + " - Version: ";
                    }
                    else {
                        AboutOSName.Content = AboutOSName.Content + " - Version: ";
                    }
                    AboutOSName.Content = AboutOSName.Content + mo["Version"].ToString();                    
                    var majorVersion = Convert.ToInt32(mo["Version"].ToString().Substring(0, mo["Version"].ToString().IndexOf('.')));
                    if (majorVersion < 6) {
                        using (ManagementObjectSearcher computerSystemSearcher = new ManagementObjectSearcher("SELECT * FROM Win32_ComputerSystem"))
                        using (ManagementObjectCollection computerSystems = computerSystemSearcher.Get())
                        foreach (ManagementObject computerSystem in computerSystems) {
                            AboutOSName.Content = AboutOSName.Content + (computerSystem["SystemType"].ToString().Contains("64") ? " (x64)" : " (x86)");
                        }
                    }
                    else {
                        AboutOSName.Content = AboutOSName.Content + (mo["OSArchitecture"].ToString().Contains("64") ? " (x64)" : " (x86)");
                    }
                }
            }
            catch (Exception ex) {
            }
        }

        private bool LoadCTMData() {
            bool loadSuccess = true;
            string content = File.ReadAllText(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Prilaria\\novaPDF 8\\" + MainWindow.OemID + "\\" + MainWindow.OemID + ".ctm", Encoding.Unicode);
            if (content.StartsWith("NCTM#")) {
                if (content.StartsWith("NCTM#01")) {

                    content = NovaCryptUtil.DecryptString(content.Substring(7), NovaCryptUtil.FILE_ENCRYPTION_PASSWORD);
                    string[] fileContent = content.Split('\n');
                    foreach (string fileLine in fileContent) {
                        if (fileLine.Contains("=")) {
                            string[] lineArray = new string[2];
                            int foundEqual = fileLine.IndexOf("=");
                            lineArray[0] = fileLine.Substring(0, foundEqual).Trim().Replace("\r", "").Replace("\n", "");
                            lineArray[1] = fileLine.Substring(foundEqual + 1, fileLine.Length - foundEqual - 1).Trim().Replace("\r", "").Replace("\n", "");
                            switch (lineArray[0]) {
                                case "CPN": {
                                        this.ProductName = lineArray[1];
                                        break;
                                    }
                                case "CEK": {
                                        IsSDKVersion = (lineArray[1] == "1") ? true : false;
                                        break;
                                    }
                                case "CEO": {
                                        IsOEMVersion = (lineArray[1] == "1") ? true : false;
                                        break;
                                    }
                                case "CCP": {
                                        this.OEMCopyright = lineArray[1];
                                        break;
                                    }
                                case "CVN": {
                                        this.OEMProductVersion = lineArray[1];
                                        break;
                                    }
                                case "CLN": {
                                        this.OEMSiteLinkName = lineArray[1];
                                        break;
                                    }
                                case "CLK": {
                                        this.oemSiteLink = lineArray[1];
                                        break;
                                    }
                                case "CVB": {
                                        this.LicenseCount = lineArray[1];
                                        break;
                                    }
                                case "COR": {
                                        RegisterOnline = (lineArray[1] == "1") && !IsTrial ? true : false;
                                        break;
                                    }
                                case "CRL": {
                                        this.RegisterOnlineLink = lineArray[1];
                                        break;
                                    }
                                case "CDL": {
                                        this.ManualDeactivationURL = lineArray[1];
                                        break;
                                    }
                                case "CAE": {
                                        this.ManualActivationEmail = lineArray[1];
                                        break;
                                    }
                                case "CLF": {
                                        IsMagazineEdition = (lineArray[1] == "1") ? true : false;
                                        break;
                                    }
                                case "CET": {
                                        string[] fileExtraText = null;
                                        try {
                                            fileExtraText = lineArray[1].Split(new string[] { "||" }, StringSplitOptions.RemoveEmptyEntries);
                                        }
                                        catch (Exception ex) {
                                        }
                                        if (fileExtraText != null && fileExtraText.Length > 0) {
                                            Links.Children.Clear();
                                            ExtraText = fileExtraText[0].Trim();
                                            Links.Children.Add(ExtraTextLabel);
                                            for (int linkTextIndex = 1; linkTextIndex < fileExtraText.Length; ++linkTextIndex) {
                                                int splitPosition = Math.Max(0, fileExtraText[linkTextIndex].IndexOf("www"));
                                                StackPanel linkStackPanel = new StackPanel();
                                                linkStackPanel.Orientation = Orientation.Horizontal;

                                                Label textLabel = new Label();
                                                textLabel.Content = fileExtraText[linkTextIndex].Substring(0, splitPosition);
                                                textLabel.Padding = new Thickness(0);
                                                linkStackPanel.Children.Add(textLabel);

                                                Button linkButton = new Button();
                                                linkButton.Content = fileExtraText[linkTextIndex].Substring(splitPosition);
                                                linkButton.Style = this.FindResource("LinkButtonStyle") as System.Windows.Style;
                                                linkButton.Click += new System.Windows.RoutedEventHandler(ProjectLinkButton_Click);
                                                linkButton.Padding = new Thickness(0);
                                                linkStackPanel.Children.Add(linkButton);

                                                Links.Children.Add(linkStackPanel);
                                            }
                                        }
                                    } break;
                                case "CLG": {
                                    byte[] fileImage = StringToByteArray(lineArray[1]);

                                    // Convert byte[] to memory stream because the built in BitmapImage converter is throwing an exception that i cosnidered that it's due to the built in converter used by the Windows Presentation package in .NET 3.0 (seems that byte[] to bitmap conversion is not correctly implemented there).
                                    MemoryStream ms = new MemoryStream(fileImage); ms.Seek(0, SeekOrigin.Begin);

                                    // Convert "binary" data to a format that can be passed to the Image property
                                    BitmapImage imageSource = new BitmapImage();
                                    imageSource.BeginInit();
                                    System.IO.MemoryStream ms2 = new System.IO.MemoryStream(fileImage);
                                    ms2.Seek(0, System.IO.SeekOrigin.Begin);
                                    System.Drawing.Image imgTemp = System.Drawing.Image.FromStream(ms2);
                                    imgTemp.Dispose(); ms2.Dispose();
                                    imageSource.StreamSource = ms; imageSource.EndInit();                                    

                                    Image imgLink = new Image(); imgLink.Source = imageSource;
                                    imgLink.Width = imgLink.Source.Width;
                                    imgLink.Height = imgLink.Source.Height;

                                    Viewbox viewBox = new Viewbox();
                                    viewBox.Child = imgLink;

                                    // Pre-masure and arrange and then update the layout so the bitmap is update with the latest layout
                                    viewBox.Measure(new Size(imageSource.Width, imageSource.Height));
                                    viewBox.Arrange(new Rect(0, 0, imageSource.Width, imageSource.Height));
                                    viewBox.UpdateLayout();

                                    // Dump the vieuwbox to the RenderTargetBitmap.
                                    RenderTargetBitmap bmp = new RenderTargetBitmap((int)imageSource.Width, (int)imageSource.Height, 72.0, 72.0, PixelFormats.Pbgra32);
                                    bmp.Render(viewBox);

                                    var m = PresentationSource.FromVisual(Application.Current.MainWindow).CompositionTarget.TransformToDevice;
                                    var dpiTransform = new ScaleTransform(m.M11, m.M22);

                                    // setting cacheing for Image control
                                    Image imgrender = new Image(); imgrender.Source = bmp; imgrender.Width = imgLink.Width;
                                    imgrender.Height = imgLink.Height;
                                    ImageBorder.Child = imgrender;
                                    ImageBorder.Height = imgrender.Height + 4;
                                    imgrender.VerticalAlignment = VerticalAlignment.Center;
                                    imgrender.HorizontalAlignment = HorizontalAlignment.Center;
                                    imgrender.Margin = new Thickness(25, 0, 0, -18);
                                    break;
                                }
                            }
                        }
                    }
                }
                else {
                    loadSuccess = false;
                }
            }
            else {
                loadSuccess = false;
            }
            return loadSuccess;
        }

        public static byte[] StringToByteArray(string hex) {
            return Enumerable.Range(0, hex.Length).Where(x => x % 2 == 0).Select(x => Convert.ToByte(hex.Substring(x, 2), 16)).ToArray();
        }   

        public bool LoadData() {
            if (UtilOps.ComputerCode == null || UtilOps.ComputerCode == string.Empty) {
                UtilOps.GetHardwareId();
            }
            // BEGIN:ComputerCode*************************************************************************
            string tempComputerCode = string.Empty;
            if (UtilOps.ComputerCode != string.Empty && UtilOps.ComputerCode != null) {
                Crc32 crcHasher = new Crc32();

                byte[] hashBytes = crcHasher.ComputeHash(Encoding.UTF8.GetBytes(UtilOps.ComputerCode));
                string result = "";
                foreach (byte b in hashBytes) {
                    result += b.ToString("x2").ToLower();
                }
                
                while (result.Length >= 4) {
                    tempComputerCode += result.Substring(0, 4).ToUpper() + "-";
                    result = result.Substring(4);
                }
            }
            if (tempComputerCode.EndsWith("-")) {
                tempComputerCode = tempComputerCode.Substring(0, tempComputerCode.Length - 1);
            }

            this.ComputerCode = " " + tempComputerCode;
            // END:ComputerCode*************************************************************************

            this.IsSDKVersion = false;
            this.IsOEMVersion = false;
            this.IsTrial = false;
            this.IsFreeware = false;
            this.IsMagazineEdition = false;
            if (MainWindow.Client.IsManualActivationStarted(MainWindow.OemID)) {
                ManualActivationStarted = true;
                ManualActivationStartDate = MainWindow.Client.GetManualActivationStartDate(MainWindow.OemID);
            }
            else {
                ManualActivationStarted = false;
            }
            ReactivationStatus = ReactivationStatusType.None;
            DateTime reactivationStartDate = MainWindow.Client.GetReactivationStartDate(MainWindow.OemID);
            string actFilePath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Prilaria\\novaPDF 8\\" + MainWindow.OemID + "\\" + MainWindow.OemID + ".act";

            if (File.Exists(actFilePath) && reactivationStartDate == DateTime.MinValue) {
                if (!UtilOps.IsTrial(MainWindow.OemID) && UtilOps.ValidActivationLicense(MainWindow.OemID)) {
                    long recurrentCheckDate = Convert.ToInt64(UtilOps.GetKey(MainWindow.OemID, "RecurrentCheck", FileType.ActivationFile));
                    if (recurrentCheckDate > 0) {
                        DateTime nextRecurrentCheck = DateTime.SpecifyKind(DateTime.FromFileTimeUtc(recurrentCheckDate), DateTimeKind.Utc);
                        if (nextRecurrentCheck.CompareTo(DateTime.Now) < 0) {
                            ReactivationStatus = ReactivationStatusType.Needed;
                        }
                    }
                }
            }
            else 
                if (reactivationStartDate != DateTime.MinValue) {
                    ReactivationStatus = ReactivationStatusType.Started;
                }
            LoadLicenseData();
            if (LoadCTMData() == false)
                return false;
            AboutForm.DataContext = this;
            return true;

        }

        private void SiteLink_Click(object sender, RoutedEventArgs e) {
            System.Diagnostics.Process process = new System.Diagnostics.Process();
            process.StartInfo.UseShellExecute = true;
            process.StartInfo.FileName = OEMSiteLink;
            process.Start();
        }

        private void ReactivateButton_Click(object sender, RoutedEventArgs e) {
            if ((sender as Button).Content == MainWindow._resources["ManualActivationMessage"]) {
                ActivationClientLibrary.MainWindow win = new ActivationClientLibrary.MainWindow("StartupSelectActivationFileLink");
                if (win.SingleInstance) {
                    ActivationViewModel model = win.DataContext as ActivationViewModel;
                    model.Oem = MainWindow.OemID;
                    win.StartGUI = false;
                    win.CalledBySetup = false;
                    win.Client = MainWindow.Client;
                    model.LoadCTMData(model.Oem);

                    Microsoft.Win32.OpenFileDialog importActivationFilesDialog = new Microsoft.Win32.OpenFileDialog();
                    importActivationFilesDialog.CheckFileExists = true;
                    importActivationFilesDialog.DefaultExt = ".xml";
                    importActivationFilesDialog.Filter = "Applications (*.xml)|*.xml";
                    bool? result = importActivationFilesDialog.ShowDialog();
                    if (result != null && (bool)result && result.HasValue == true) {
                        win.ManualActivationStep2(importActivationFilesDialog.FileName);
                    }
                    else {
                        win.Close();
                    }
                }
                else {
                    win.CheckStatus();
                    win.ShowDialog();
                }
            }
            else {
                ForceReactivation(true);
            }

            if (!App.licenseFailed) {
                LoadData();
            }
        }

        private void LoadLicenseData() {
            this.Edition = " " + UtilOps.GetKey(MainWindow.OemID, "KEN", FileType.KeyFile) + " ";
            this.LicenseUse = " " + UtilOps.GetKey(MainWindow.OemID, "KLU", FileType.KeyFile);
            this.LicensedSector = " " + UtilOps.GetKey(MainWindow.OemID, "KLS", FileType.KeyFile);
            this.LicenseKey = " " + UtilOps.GetKey(MainWindow.OemID, "KLK", FileType.KeyFile);
            string trialKey = UtilOps.GetKey(MainWindow.OemID, "KTR", FileType.KeyFile);

            IsTrial = trialKey == "1";
            HasActivation = UtilOps.GetKey(MainWindow.OemID, "KOV", FileType.KeyFile) == "1";
            IsFreeware = UtilOps.GetKey(MainWindow.OemID, "KLT", FileType.KeyFile) == "7"; //7-freeware
            this.LicensedTo = null;
            this.ExpiresOn = null;
            if (IsTrial == false) {
                // BEGIN:ComputerCode*************************************************************************
                string tempComputerCode = string.Empty;
                if (UtilOps.ComputerCode == null || UtilOps.ComputerCode == string.Empty) {
                    UtilOps.GetHardwareId();
                }

                if (UtilOps.ComputerCode != string.Empty && UtilOps.ComputerCode != null) {
                    Crc32 crcHasher = new Crc32();

                    byte[] hashBytes = crcHasher.ComputeHash(Encoding.UTF8.GetBytes(UtilOps.ComputerCode));
                    string result = "";
                    foreach (byte b in hashBytes) {
                        result += b.ToString("x2").ToLower();
                    }
                    
                    while (result.Length >= 4) {
                        tempComputerCode += result.Substring(0, 4).ToUpper() + "-";
                        result = result.Substring(4);
                    }
                }
                if (tempComputerCode.EndsWith("-")) {
                    tempComputerCode = tempComputerCode.Substring(0, tempComputerCode.Length - 1);
                }


                this.ComputerCode = " " + tempComputerCode;
                // END:ComputerCode*************************************************************************

                this.ExpiresOn = UtilOps.GetKey(MainWindow.OemID, "KED", FileType.KeyFile);
                if (ExpiresOn != null && ExpiresOn != string.Empty) {
                    HasExpirationDate = true;
                    this.ExpiresOn = " " + DateTime.SpecifyKind(DateTime.FromFileTimeUtc(Convert.ToInt64(ExpiresOn)), DateTimeKind.Utc).ToShortDateString().ToString();
                }
                else {
                    ExpiresOnLabel.Visibility = Visibility.Collapsed;
                }
                string licenseTypeString = UtilOps.GetKey(MainWindow.OemID, "KLT", FileType.KeyFile);
                string actFilePath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Prilaria\\novaPDF 8\\" + MainWindow.OemID + "\\" + MainWindow.OemID + ".act";

                try {
                    LicenseType = Convert.ToInt32(licenseTypeString);
                    if (!HasActivation || (LicenseType >= 1 && LicenseType <= 3)) { // OEM
                        PartialLicenseKeyLabel.Visibility = Visibility.Visible;
                        PartialLicenseKeyLabel.Content = "(" + MainWindow._resources["PartialLicenseKey"].ToString() + ")";
                    }
                    else {
                        PartialLicenseKeyLabel.Visibility = Visibility.Collapsed;
                    }
                    LicensedTo = " " + UtilOps.GetKey(MainWindow.OemID, "RegistrationName", FileType.ActivationFile);

                    if (LicenseType >= 1 && LicenseType <= 3) {
                        string areaString = string.Empty;
                        switch (LicenseType) {
                            case 1:
                                areaString = "Site";
                                break;
                            case 2:
                                areaString = "Country";
                                break;
                            case 3:
                                areaString = "Worldwide";
                                break;
                        }
                        LicenseCount = " " + MainWindow._resources["LicenseCount"].ToString() + " - " + MainWindow._resources["AreaLabel"].ToString() + ": " + areaString;
                    }
                    else
                        if (File.Exists(actFilePath)) {
                        LicenseCount = " " + UtilOps.GetKey(MainWindow.OemID, "Quantity", FileType.ActivationFile);
                    }
                    else {
                        LicenseCount = " " + UtilOps.GetKey(MainWindow.OemID, "KLC", FileType.KeyFile);

                    }
                }
                catch (Exception ex) {
                }

                notTrialStackPanel.Visibility = Visibility.Visible;
                if (ManualActivationStarted) {
                    DateTime today = DateTime.Now;
                    bool isManuallyActivationExpired = !today.Subtract(Convert.ToDateTime(ManualActivationStartDate).AddDays(7)).ToString().StartsWith("-");
                    if (isManuallyActivationExpired) {
                        // Check if small activation sticker has been used.
                        bool isSmallStickerUsed = (File.Exists(actFilePath) && UtilOps.GetKey(MainWindow.OemID, "KLK", FileType.KeyFile) == UtilOps.GetKey(MainWindow.OemID, "StickerCode", FileType.ActivationFile));
                        if (!isSmallStickerUsed) {
                            ManualActivationExpired = true;
                            ManualExpiredLabel.Visibility = Visibility.Visible;
                            if (!File.Exists(actFilePath)) {
                                ManualExpiredLabel.Content = MainWindow._resources["AboutActivation"].ToString();
                            }
                        }
                        else {
                            ManualExpiredLabel.Visibility = Visibility.Collapsed;
                        }
                    }
                    else {
                        ManualExpiredLabel.Visibility = Visibility.Collapsed;
                    }
                }
            }
            else {
                ManualActivationStarted = false;
                ManualExpiredLabel.Visibility = Visibility.Collapsed;
                ExpirationLabel.Content = MainWindow._resources["ExpiresInMessage"].ToString();
                System.DateTime expiredOn = MainWindow.Client.GetExpirationDate(MainWindow.OemID);
                if (expiredOn != System.DateTime.MinValue) {
                    System.TimeSpan next = expiredOn.Subtract(System.DateTime.Now);
                    if (!next.ToString().StartsWith("-")) {
                        ExpirationDaysLabel.Content = string.Format(MainWindow._resources["ExpirationDaysNumber"].ToString(), next.Days.ToString("00"));
                        ExpirationDaysLabel.Content = " " + ExpirationDaysLabel.Content;
                        ExpiresOnLabel.Visibility = Visibility.Collapsed;
                        IsTrialExpired = false;
                    }
                    else {
                        ExpirationDaysLabel.Content = null;
                        ExpirationDaysLabel.Visibility = Visibility.Collapsed;
                        ExpiresOnLabel.Visibility = Visibility.Collapsed;
                        ExpirationLabel.Content = ExpiresOnLabel.Content + " " + MainWindow._resources["ExpiredMessage"].ToString();
                        IsTrialExpired = true;
                    }
                }
                else {
                    ExpirationDaysLabel.Content = null;
                    ExpirationDaysLabel.Visibility = Visibility.Collapsed;
                }
                notTrialStackPanel.Visibility = Visibility.Collapsed;
            }
        }

        private void RegisterOnlineButton_Click(object sender, RoutedEventArgs e) {
            string keyActivation = UtilOps.GetKey(MainWindow.OemID, "KLK", FileType.KeyFile);
            string hwid = UtilOps.GetHardwareId();
            System.Text.Encoding enc = System.Text.Encoding.Default;
            byte[] bytetext = enc.GetBytes((keyActivation + "," + hwid));
            RegisterOnlineLink = String.Format(RegisterOnlineLink, Convert.ToBase64String(bytetext));
            System.Diagnostics.Process.Start(RegisterOnlineLink);
        }

        private void ProjectLinkButton_Click(object sender, RoutedEventArgs e) {
            System.Diagnostics.Process.Start((sender as Button).Content.ToString());
        }

        private void ProductKey_Click(object sender, RoutedEventArgs e) {
            ActivationClientLibrary.MainWindow win = new ActivationClientLibrary.MainWindow("StartupProductKeyLink");

            if (win.SingleInstance) {
                ActivationViewModel model = win.DataContext as ActivationViewModel;
                model.Oem = MainWindow.OemID;
                ActivationClientLibrary.MainWindow.HelpFile = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Prilaria\\novaPDF 8\\" + model.Oem + "\\" + model.Oem + ".chm";

                win.StartGUI = false;
                win.CalledBySetup = false;
                win.Client = MainWindow.Client;
                model.LoadCTMData(model.Oem);
                if ((sender as Button).Content == MainWindow._resources["ManualActivationMessage"]) {
                    Microsoft.Win32.OpenFileDialog importActivationFilesDialog = new Microsoft.Win32.OpenFileDialog();
                    importActivationFilesDialog.CheckFileExists = true;
                    importActivationFilesDialog.DefaultExt = ".xml";
                    importActivationFilesDialog.Filter = "Applications (*.xml)|*.xml";
                    bool? result = importActivationFilesDialog.ShowDialog();
                    if (result != null && (bool)result && result.HasValue == true) {
                        win.ManualActivationStep2(importActivationFilesDialog.FileName);
                    }
                    else {
                        win.Close();
                    }
                }
                else {
                    win.CheckStatus();
                    CommandManager.RegisterClassCommandBinding(typeof(ActivationClientLibrary.MainWindow), new CommandBinding(ApplicationCommands.Help, (x, y) => ActivationClientLibrary.MainWindow.OpenHelp()));
                    win.ShowDialog();
                }

                if (!App.licenseFailed) {
                    LoadData();
                }
            }
            else {
                win.Close();
            }
        }

        private void ChangeTrialButton_Click(object sender, RoutedEventArgs e) {
            ActivationClientLibrary.MainWindow win = new ActivationClientLibrary.MainWindow("StartupChangeTrialLink");

            if (win.SingleInstance) {
                ActivationViewModel model = win.DataContext as ActivationViewModel;
                model.Oem = MainWindow.OemID;
                ActivationClientLibrary.MainWindow.HelpFile = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Prilaria\\novaPDF 8\\" + model.Oem + "\\" + model.Oem + ".chm";

                win.StartGUI = false;
                win.CalledBySetup = false;
                win.Client = MainWindow.Client;
                model.LoadCTMData(model.Oem);

                win.CheckStatus();
                CommandManager.RegisterClassCommandBinding(typeof(ActivationClientLibrary.MainWindow), new CommandBinding(ApplicationCommands.Help, (x, y) => ActivationClientLibrary.MainWindow.OpenHelp()));
                win.TrialButton_Click(null, null);
                win.ShowDialog();
                if (!App.licenseFailed) {
                    LoadData();
                }
            }
            else {
                win.Close();
            }
        }

        private void DeactivateButton_Click(object sender, RoutedEventArgs e) {
            DeactivationClientLibrary.MainWindow win = new DeactivationClientLibrary.MainWindow();
            if (win.SingleInstance) {
                string buttonContent = MainWindow._resources["ConfirmDeactivation"].ToString();
                MessageBoxWindow mbw = new MessageBoxWindow(MessageBoxWindow.MessageType.Question, MessageBoxWindow.BoxType.Left) { MessageCaption = string.Format(MainWindow._resources["MainWindowTitle"].ToString(), MainWindow.ProductName), MessageText = buttonContent };
                mbw.ShowDialog();
                if (mbw.Result != MessageBoxWindow.ActualResult.Yes) {
                    win.singleClient.releaseMutex();
                    win.Close();
                }
                else {
                    DeactivationViewModel model = win.DataContext as DeactivationViewModel;
                    model.Oem = MainWindow.OemID;
                    model.ManualDeactivationURL = ManualDeactivationURL;
                    model.ManualActivationEmail = ManualActivationEmail;
                    model.LoadCTMData(model.Oem);
                    DeactivationClientLibrary.MainWindow.HelpFile = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Prilaria\\novaPDF 8\\" + model.Oem + "\\" + model.Oem + ".chm";

                    // Deactivate printer ...
                    string keyActivation = string.Empty;
                    string hwid = string.Empty;
                    try {
                        keyActivation = UtilOps.GetKey(model.Oem, "KLK", FileType.KeyFile);
                        if (keyActivation == string.Empty) {
                            System.Windows.Forms.MessageBox.Show(win._resources["InvalidLicenceFileErrorMessage"].ToString(), string.Format(win._resources["MainWindowTitle"].ToString(), ProductName), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                            win.singleClient.releaseMutex();
                            win.Close();
                            return;
                        }
                        hwid = UtilOps.GetHardwareId();
                        if (hwid == string.Empty) {
                            System.Windows.Forms.MessageBox.Show(win._resources["ErrorGeneratingHardwareIDMessage"].ToString(), string.Format(win._resources["MainWindowTitle"].ToString(), ProductName), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                            string folderPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Prilaria\\novaPDF 8\\" + model.Oem + "\\";
                            string fileLicPath = folderPath + model.Oem + ".lic";
                            string fileActPath = folderPath + model.Oem + ".act";
                            string fileProPath = folderPath + model.Oem + "Pro.lic";

                            File.Delete(fileLicPath);
                            File.Delete(fileActPath);

                            if (File.Exists(fileProPath)) {
                                File.Copy(fileProPath, fileLicPath, true);
                                UtilOps.UpdateZipLicFile(model.Oem);

                                MainWindow.Client.AddTrialData(model.Oem);
                            }
                            else {
                                UtilOps.RemoveZipLicFile(model.Oem);

                                System.Windows.Forms.MessageBox.Show(win._resources["RebrandedDeactivation"].ToString(), string.Format(win._resources["MainWindowTitle"].ToString(), ProductName), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                                win.Close();
                                Environment.Exit(0);
                            }
                            UtilOps.RemoveActivationDateKey();
                            win.Close();
                        }
                    }
                    catch {
                        // ignored
                    }

                    try {

                        ServiceClient.ActivationWebService.ActivationAPIService aas = new ServiceClient.ActivationWebService.ActivationAPIService();
                        ServiceClient.WAFService.ProxyData data = MainWindow.Client.GetProxySettings(model.Oem);
                        if (data != null && data.UseProxy) {
                            if (data.Port == 0) {
                                data.Port = 443;
                            }
                            try {
                                IWebProxy proxyObject = new WebProxy(data.Server, data.Port);
                                if (data.RequireAuthentication) {
                                    proxyObject.Credentials = new NetworkCredential(data.Username, data.Password);
                                }
                                aas.Proxy = proxyObject;
                            }
                            catch (Exception ex) {
                                ServiceClient.Utils.WriteLog(ServiceClient.Utils.LogClient, Path.GetFileName(new StackFrame(true).GetFileName()), new StackFrame(true).GetFileLineNumber(), "ERROR", "DeactivateButton_Click: Error in setting proxy :" + ex.Message);
                            }
                        }
                        string[] commentTokens = new string[] { "RegistrationName=" + UtilOps.GetKey(model.Oem, "RegistrationName", FileType.ActivationFile),
                                                                    "RegistrationComments=" + model.Comments,
                                                                    "RegistrationSource=StartupDeactivateLink",
                                                                    "SKU=" + UtilOps.GetSystemDescription(),
                                                                    "Version=" + UtilOps.GetProductVersion()};
                        string response = aas.DeactivateEx(keyActivation, model.Oem, hwid, commentTokens);

                        if (ProductKeyButton.Content != MainWindow._resources["ManualActivationMessage"]) {
                            bool noLicFileReplaced = false;

                            if (keyActivation != string.Empty && hwid != string.Empty) {
                                string folderPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Prilaria\\novaPDF 8\\" + model.Oem + "\\";
                                string fileLicPath = folderPath + model.Oem + ".lic";
                                string fileActPath = folderPath + model.Oem + ".act";
                                string fileProPath = folderPath + model.Oem + "Pro.lic";

                                File.Delete(fileLicPath);
                                File.Delete(fileActPath);

                                if (File.Exists(fileProPath)) {
                                    File.Copy(fileProPath, fileLicPath, true);
                                    UtilOps.UpdateZipLicFile(model.Oem);
                                    MainWindow.Client.AddTrialData(model.Oem);
                                }
                                else {
                                    UtilOps.RemoveZipLicFile(model.Oem);
                                    System.Windows.Forms.MessageBox.Show(win._resources["RebrandedDeactivation"].ToString(), string.Format(win._resources["MainWindowTitle"].ToString(), ProductName), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                                    noLicFileReplaced = true;
                                    win.Close();
                                    Environment.Exit(0);
                                }
                                UtilOps.RemoveActivationDateKey();
                            }
                            if (noLicFileReplaced == false) {
                                ShowDeactivationResult(response, win);
                            }
                        }
                    }
                    catch (Exception ex) {
                        // show login window anyway
                        CommandManager.RegisterClassCommandBinding(typeof(ActivationClientLibrary.MainWindow), new CommandBinding(ApplicationCommands.Help, (x, y) => DeactivationClientLibrary.MainWindow.OpenHelp()));
                        win.ShowDialog();
                    }
                    win.singleClient.releaseMutex();
                    win.Close();
                    LoadData();
                }
            }
            else {
                win.Close();
            }
        }

        private void ShowDeactivationResult(string response, DeactivationClientLibrary.MainWindow mainWindow) {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(new StringReader(response));
            XmlNodeList list = doc.GetElementsByTagName("ResponseCode");
            int result = Convert.ToInt32(list[0].InnerText);
            switch (result) {
                case (int)DeactivationResultEnum.Success:
                    System.Windows.Forms.MessageBox.Show(mainWindow._resources["DeactivationSuccess"].ToString(), string.Format(mainWindow._resources["MainWindowTitle"].ToString(), ProductName), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                    break;
                case (int)DeactivationResultEnum.StickerCodeNotFound:
                    System.Windows.Forms.MessageBox.Show(mainWindow._resources["StickerNotFound"].ToString(), string.Format(mainWindow._resources["MainWindowTitle"].ToString(), ProductName), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                    break;
                case (int)DeactivationResultEnum.ActivationNotFound:
                    System.Windows.Forms.MessageBox.Show(mainWindow._resources["NoActivation"].ToString(), string.Format(mainWindow._resources["MainWindowTitle"].ToString(), ProductName), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                    break;
                default:
                    break;
            }
        }

        public static void ForceReactivation(bool showReactivationStatus) {
            string key = @"SOFTWARE\Prilaria\novaPDF 8";
            RegistryKey basekey = Registry.LocalMachine.OpenSubKey(key);
            if (basekey != null) {
                string fileClient = basekey.GetValue("DriverPath").ToString() + "\\ActivationClient.exe";
                ProcessStartInfo proc = new System.Diagnostics.ProcessStartInfo() {
                    FileName = fileClient,
                    Arguments = "/oem=" + MainWindow.OemID + " " + "/port=" + MainWindow.Port + " " + "/silent " + "/forceReactivation" + " /source=StartupReactivationLink"
                };

                if (showReactivationStatus) {
                    proc.Arguments = proc.Arguments + " /showReactivationStatus";
                }
                Process p = System.Diagnostics.Process.Start(proc);
                p.WaitForExit();
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;        

        protected void OnPropertyChanged(string propertyName) {
            if (PropertyChanged != null) {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/StartupDo;component/aboutwindow.xaml", System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId) {
                case 1:
                    this.AboutForm = ((System.Windows.Controls.StackPanel)(target));
                    return;
                case 2:
                    this.ImageBorder = ((System.Windows.Controls.Border)(target));
                    return;
                case 3:
                    this.AllInfoStackPanel = ((System.Windows.Controls.StackPanel)(target));
                    return;
                case 4:
                    this.MainInfoStackPanel = ((System.Windows.Controls.StackPanel)(target));
                    return;
                case 5:
                    this.ProductNameLabel = ((System.Windows.Controls.Label)(target));
                    return;
                case 6:
                    this.AdditionalInfoStackPanel = ((System.Windows.Controls.StackPanel)(target));
                    return;
                case 7:
                    this.VersionLabel = ((System.Windows.Controls.Label)(target));
                    return;
                case 8:
                    this.SiteLinkPanel = ((System.Windows.Controls.StackPanel)(target));
                    return;
                case 9:
                    this.SiteLink = ((System.Windows.Controls.Button)(target));
                    this.SiteLink.Click += new System.Windows.RoutedEventHandler(this.SiteLink_Click);
                    return;
                case 10:
                    this.AboutOSName = ((System.Windows.Controls.Label)(target));
                    return;
                case 11:
                    this.EditionLabel = ((System.Windows.Controls.TextBox)(target));
                    return;
                case 12:
                    this.TrialEditionLabel = ((System.Windows.Controls.TextBox)(target));
                    return;
                case 13:
                    this.notTrialStackPanel = ((System.Windows.Controls.StackPanel)(target));
                    return;
                case 14:
                    this.LicensedUseLabel = ((System.Windows.Controls.TextBox)(target));
                    return;
                case 15:
                    this.LicensedSectorLabel = ((System.Windows.Controls.TextBox)(target));
                    return;
                case 16:
                    this.ExpirationLabel = ((System.Windows.Controls.Label)(target));
                    return;
                case 17:
                    this.ExpirationDaysLabel = ((System.Windows.Controls.Label)(target));
                    return;
                case 18:
                    this.LicensedToLabel = ((System.Windows.Controls.TextBox)(target));
                    return;
                case 19:
                    this.PartialLicenseKeyLabel = ((System.Windows.Controls.Label)(target));
                    return;
                case 20:
                    this.LicensedKeyLabel = ((System.Windows.Controls.TextBox)(target));
                    return;
                case 21:
                    this.ComputerCodeLabel = ((System.Windows.Controls.TextBox)(target));
                    return;
                case 22:
                    this.ManualExpiredLabel = ((System.Windows.Controls.Label)(target));
                    return;
                case 23:
                    this.LicenseTypeLabel = ((System.Windows.Controls.Label)(target));
                    return;
                case 24:
                    this.ExpiresOnLabel = ((System.Windows.Controls.Label)(target));
                    return;
                case 25:
                    this.ExpiresOnValue = ((System.Windows.Controls.Label)(target));
                    return;
                case 26:
                    this.BasicEditionStackPanel = ((System.Windows.Controls.StackPanel)(target));
                    return;
                case 27:
                    this.ProductKeyButton = ((System.Windows.Controls.Button)(target));
                    this.ProductKeyButton.Click += new System.Windows.RoutedEventHandler(this.ProductKey_Click);
                    return;
                case 28:
                    this.RegisterOnlineButton = ((System.Windows.Controls.Button)(target));
                    this.RegisterOnlineButton.Click += new System.Windows.RoutedEventHandler(this.RegisterOnlineButton_Click);
                    return;
                case 29:
                    this.ChangeTrialButton = ((System.Windows.Controls.Button)(target));
                    this.ChangeTrialButton.Click += new System.Windows.RoutedEventHandler(this.ChangeTrialButton_Click);
                    return;
                case 30:
                    ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.DeactivateButton_Click);
                    return;
                case 31:
                    this.ReactivateButton = ((System.Windows.Controls.Button)(target));
                    this.ReactivateButton.Click += new System.Windows.RoutedEventHandler(this.ReactivateButton_Click);
                    return;
                case 32:
                    this.Links = ((System.Windows.Controls.StackPanel)(target));
                    return;
                case 33:
                    this.ExtraTextLabel = ((System.Windows.Controls.Label)(target));
                    return;
            }
            this._contentLoaded = true;
        }
    }
}
