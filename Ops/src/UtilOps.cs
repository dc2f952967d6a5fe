using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Management;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using CryptUtil;
using Microsoft.Win32;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;
using ServiceClient;
using ServiceClient.WAFService;

namespace Ops
{
    /// <summary>
    /// Helpers the parts share: licence values, the suite's programs, machine descriptions, the
    /// update checksum and the log monitor.
    /// </summary>
    public static class UtilOps
    {
        /// <summary>
        /// The product's name as its registry keys and data folders spell it.
        /// </summary>
        public const string PRODUCT = "novaPDF";

        public static LogRegistryMonitor LogMonitor;
        public static string ProductName;

        /// <summary>
        /// The machine's hardware id, filled by GetHardwareId.
        /// </summary>
        public static string ComputerCode;

        #region Log monitor

        /// <summary>
        /// Runs on its own thread: polls again each minute until the log service is installed.
        /// </summary>
        public static void CheckLog(object obj)
        {
            while (!LogMonitor.Installed)
            {
                Thread.Sleep(60000);
                try
                {
                    LogMonitor.StopRegistryMonitoring();
                }
                catch
                {
                }
                LogMonitor = new LogRegistryMonitor();
            }
        }

        private static void Log(string level, string message)
        {
            if (LogMonitor == null)
            {
                LogMonitor = new LogRegistryMonitor();
                if (!LogMonitor.Installed)
                {
                    Thread logCheckThread = new Thread(CheckLog);
                    logCheckThread.IsBackground = true;
                    logCheckThread.Start();
                }
            }
            StackFrame caller = new StackFrame(1, true);
            Utils.WriteLog(LogMonitor.LogModules, LogMonitor.ModuleID, LogMonitor.IsEnabled, Utils.LogClient,
                Path.GetFileName(caller.GetFileName()), caller.GetFileLineNumber(), level, message);
        }

        #endregion

        #region Paths

        private static int MajorVersion()
        {
            return (Assembly.GetEntryAssembly() ?? typeof(UtilOps).Assembly).GetName().Version.Major;
        }

        /// <summary>
        /// HKLM key of the installed product: DriverPath (the install folder), ServicePort.
        /// </summary>
        private static string ProductKeyPath()
        {
            return Constants.SOFTWARE_KEY + "\\" + Constants.COMPANY + "\\" + PRODUCT + " " + MajorVersion();
        }

        /// <summary>
        /// %ProgramData%\Company\Product major\oem: the OEM's licence, activation and help files.
        /// </summary>
        private static string OemFolder(string oem)
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                Constants.COMPANY, PRODUCT + " " + MajorVersion(), oem);
        }

        /// <summary>
        /// A remote file set (path) holds the OEM's files directly; the local ones are in OemFolder.
        /// </summary>
        private static string OemFile(string oem, string path, string extension)
        {
            return Path.Combine(path ?? OemFolder(oem), oem + extension);
        }

        #endregion

        #region Licence values

        /// <summary>
        /// A value of the OEM's licence (License and its aliases) or activation file, or "" (null
        /// with nullIfMissing) when the file, the key or a valid signature is missing. path names a
        /// remote file set.
        /// </summary>
        public static string GetKey(string oem, string key, FileType fileType = FileType.License, string path = null, bool nullIfMissing = false)
        {
            // The activation file (<oem>.act) is signed text in the licence file's form.
            string value = FindValue(ReadSignedLicense(OemFile(oem, path, fileType == FileType.License ? ".lic" : ".act")), key);
            return value ?? (nullIfMissing ? null : string.Empty);
        }

        /// <summary>
        /// A value of the licence file at path (one the user picked), or "".
        /// </summary>
        public static string GetKeyFromCustomPath(string key, string path)
        {
            return FindValue(ReadSignedLicense(path), key) ?? string.Empty;
        }

        public static bool IsTrial(string oem)
        {
            return GetKey(oem, "KTR") == "1";
        }

        /// <summary>
        /// The OEM has an activation file whose sticker code is the licence key.
        /// </summary>
        public static bool ValidActivationLicense(string oem)
        {
            string sticker = GetKey(oem, ActivationCodes.STICKER_CODE, FileType.ActivationFile);
            return File.Exists(OemFile(oem, null, ".act")) && sticker.Length > 0 && sticker == GetKey(oem, "KLK");
        }

        /// <summary>
        /// The value of key in signed text of a licence or activation file, or null unless the
        /// text verifies and holds the key.
        /// </summary>
        public static string GetKeyFromSignedText(string text, string key)
        {
            return text == null ? null : FindValue(ReadSignedLines(text.Replace("\r", "").Split('\n'), "signed text"), key);
        }

        private static string ReadSignedLicense(string path)
        {
            try
            {
                return path == null || !File.Exists(path) ? null : ReadSignedLines(File.ReadAllLines(path, Encoding.Unicode), path);
            }
            catch (Exception ex)
            {
                Log("ERROR", "ReadSignedLicense: " + path + " - " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// The text of a signed licence or activation file: "SLIC#01" and the Base64 of its UTF-8
        /// KEY=VALUE lines on the first line, the Base64 SHA1withRSA signature of those lines on the
        /// second, checked with the licence key of Cryptography.DecodeRSAPublicKey(). null unless it
        /// verifies.
        /// </summary>
        private static string ReadSignedLines(string[] lines, string path)
        {
            try
            {
                if (lines.Length < 2 || !lines[0].StartsWith("SLIC#01"))
                {
                    return null;
                }
                byte[] content = Convert.FromBase64String(lines[0].Substring(7));
                RsaKeyParameters publicKey = Cryptography.DecodeRSAPublicKey();
                if (publicKey == null)
                {
                    Log("ERROR", "ReadSignedLicense: the licence public key could not be read");
                    return null;
                }
                ISigner signer = SignerUtilities.GetSigner("SHA1withRSA");
                signer.Init(false, publicKey);
                signer.BlockUpdate(content, 0, content.Length);
                if (!signer.VerifySignature(Convert.FromBase64String(lines[1])))
                {
                    Log("WARNING", "ReadSignedLicense: the signature of " + path + " does not verify");
                    return null;
                }
                return Encoding.UTF8.GetString(content);
            }
            catch (Exception ex)
            {
                Log("ERROR", "ReadSignedLicense: " + path + " - " + ex.Message);
                return null;
            }
        }

        private static string FindValue(string text, string key)
        {
            if (text == null)
            {
                return null;
            }
            foreach (string line in text.Split('\n'))
            {
                int equals = line.IndexOf('=');
                if (equals > 0 && line.Substring(0, equals).Trim() == key)
                {
                    return line.Substring(equals + 1).Trim();
                }
            }
            return null;
        }

        /// <summary>
        /// The KEY=value lines of the OEM's customisation file (&lt;oem&gt;.ctm: Unicode, "NCTM#01" and
        /// the lines encrypted with NovaCryptUtil), or null when it is missing or of another version.
        /// </summary>
        public static Dictionary<string, string> ReadCustomization(string oem)
        {
            try
            {
                string content = File.ReadAllText(OemFile(oem, null, ".ctm"), Encoding.Unicode);
                if (!content.StartsWith("NCTM#01"))
                {
                    Log("ERROR", "ReadCustomization: invalid CTM file version");
                    return null;
                }
                Dictionary<string, string> values = new Dictionary<string, string>();
                foreach (string line in NovaCryptUtil.DecryptString(content.Substring(7), NovaCryptUtil.FILE_ENCRYPTION_PASSWORD).Split('\n'))
                {
                    int equals = line.IndexOf('=');
                    if (equals > 0)
                    {
                        values[line.Substring(0, equals).Trim()] = line.Substring(equals + 1).Trim();
                    }
                }
                return values;
            }
            catch (Exception ex)
            {
                Log("ERROR", "ReadCustomization: " + ex.Message);
                return null;
            }
        }

        #endregion

        #region Registration info and licence files

        private static string ActivationKeyPath()
        {
            return ProductKeyPath() + "\\" + Constants.ACTIVATION_KEY;
        }

        /// <summary>
        /// Stores a value of the manual activation (HKLM product key\Activation).
        /// </summary>
        public static void AddRegistryInfo(string name, string value)
        {
            try
            {
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(ActivationKeyPath()))
                {
                    key.SetValue(name, value);
                }
            }
            catch (Exception ex)
            {
                Log("ERROR", "AddRegistryInfo: " + ex.Message);
            }
        }

        public static bool HasRegistrationInfoInRegistry()
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(ActivationKeyPath()))
            {
                return key != null && key.GetValue(Constants.MANUAL_KEY) != null;
            }
        }

        /// <summary>
        /// The manual activation was started with this licence key (AddRegistryInfo keeps it
        /// encrypted).
        /// </summary>
        public static bool ValidRegistrationInfoInRegistry(string licenseKey)
        {
            try
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(ActivationKeyPath()))
                {
                    string stored = key == null ? null : key.GetValue(Constants.MANUAL_KEY) as string;
                    return !string.IsNullOrEmpty(licenseKey) && stored != null
                        && NovaCryptUtil.DecryptString(stored, NovaCryptUtil.FILE_ENCRYPTION_PASSWORD) == licenseKey;
                }
            }
            catch (Exception ex)
            {
                Log("ERROR", "ValidRegistrationInfoInRegistry: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Forgets the manual activation's registration info.
        /// </summary>
        public static void RemoveActivationDateKey()
        {
            try
            {
                Registry.LocalMachine.DeleteSubKeyTree(ActivationKeyPath(), false);
            }
            catch (Exception ex)
            {
                Log("ERROR", "RemoveActivationDateKey: " + ex.Message);
            }
        }

        /// <summary>
        /// Rebuilds the OEM's licence archive (oem.zip beside the licence) from its licence and
        /// activation files.
        /// </summary>
        public static void UpdateZipLicFile(string oem)
        {
            try
            {
                RemoveZipLicFile(oem);
                using (ZipArchive zip = ZipFile.Open(OemFile(oem, null, ".zip"), ZipArchiveMode.Create))
                {
                    foreach (string extension in new[] { ".lic", ".act" })
                    {
                        if (File.Exists(OemFile(oem, null, extension)))
                        {
                            zip.CreateEntryFromFile(OemFile(oem, null, extension), oem + extension);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log("ERROR", "UpdateZipLicFile: " + ex.Message);
            }
        }

        public static void RemoveZipLicFile(string oem)
        {
            try
            {
                File.Delete(OemFile(oem, null, ".zip"));
            }
            catch (Exception ex)
            {
                Log("ERROR", "RemoveZipLicFile: " + ex.Message);
            }
        }

        #endregion

        #region Machine and product

        /// <summary>
        /// The processor id, board serial and machine UUID (WMI), or "" when none can be read.
        /// Also kept in ComputerCode.
        /// </summary>
        public static string GetHardwareId()
        {
            List<string> parts = new List<string>();
            try
            {
                foreach (string query in new[] { "ProcessorId FROM Win32_Processor", "SerialNumber FROM Win32_BaseBoard", "UUID FROM Win32_ComputerSystemProduct" })
                {
                    string value = ReadWmi(query)[0];
                    if (value.Length > 0)
                    {
                        parts.Add(value);
                    }
                }
            }
            catch (Exception ex)
            {
                Log("ERROR", "GetHardwareId: " + ex.Message);
            }
            ComputerCode = string.Join(":", parts.ToArray());
            return ComputerCode;
        }

        /// <summary>
        /// The first instance's values of the selected properties, "" where absent.
        /// </summary>
        private static string[] ReadWmi(string selection)
        {
            string[] names = selection.Substring(0, selection.IndexOf(" FROM ")).Split(',');
            string[] values = new string[names.Length];
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT " + selection))
            {
                foreach (ManagementBaseObject item in searcher.Get())
                {
                    for (int i = 0; i < names.Length; i++)
                    {
                        object value = item[names[i].Trim()];
                        values[i] = value == null ? string.Empty : value.ToString().Trim();
                    }
                    break;
                }
            }
            for (int i = 0; i < values.Length; i++)
            {
                values[i] = values[i] ?? string.Empty;
            }
            return values;
        }

        /// <summary>
        /// Operating system, its version and architecture, the machine and the .NET version.
        /// </summary>
        public static string GetSystemDescription()
        {
            try
            {
                string[] os = ReadWmi("Caption, Version, OSArchitecture FROM Win32_OperatingSystem");
                string[] machine = ReadWmi("Manufacturer, Model FROM Win32_ComputerSystem");
                return string.Join(" ", os) + "; " + string.Join(" ", machine) + "; .NET " + Environment.Version;
            }
            catch (Exception ex)
            {
                Log("WARNING", "GetSystemDescription: " + ex.Message);
                return GetShortSystemDescription() + "; .NET " + Environment.Version;
            }
        }

        /// <summary>
        /// Operating system and version only (for requests that must stay short).
        /// </summary>
        public static string GetShortSystemDescription()
        {
            return Environment.OSVersion.VersionString + (Environment.Is64BitOperatingSystem ? " 64-bit" : " 32-bit");
        }

        /// <summary>
        /// Major.minor.build of the running program.
        /// </summary>
        public static string GetProductVersion()
        {
            return (Assembly.GetEntryAssembly() ?? typeof(UtilOps).Assembly).GetName().Version.ToString(3);
        }

        public static string GetProductName()
        {
            return PRODUCT;
        }

        /// <summary>
        /// The Windows shield icon (marks an action that needs administrator rights).
        /// </summary>
        public static BitmapSource GetShieldIcon(bool small)
        {
            try
            {
                BitmapSizeOptions size = small ? BitmapSizeOptions.FromWidthAndHeight(16, 16) : BitmapSizeOptions.FromEmptyOptions();
                return Imaging.CreateBitmapSourceFromHIcon(SystemIcons.Shield.Handle, Int32Rect.Empty, size);
            }
            catch (Exception ex)
            {
                Log("WARNING", "GetShieldIcon: " + ex.Message);
                return null;
            }
        }

        #endregion

        #region Programs

        /// <summary>
        /// Starts one of the suite's programs (application.exe in the install folder, HKLM DriverPath)
        /// with /oem=, /port= (the profile service's port; not for programs that take none),
        /// /tab= (when tab is not -1) and the given arguments.
        /// </summary>
        public static void StartApplication(string oem, string application, int tab, string arguments = "", bool waitForExit = false, bool noPort = false)
        {
            string commandLine = "/oem=" + oem;
            object port = ReadProductValue(Constants.SERVICE_PORT);
            if (!noPort && port != null)
            {
                commandLine += " /port=" + port;
            }
            if (tab >= 0)
            {
                commandLine += " /tab=" + tab;
            }
            if (!string.IsNullOrEmpty(arguments))
            {
                commandLine += " " + arguments;
            }
            RunProgram(application, commandLine, waitForExit);
        }

        /// <summary>
        /// Starts the profile manager on the OEM's profiles, with the printer to open. Its switches
        /// are the names of its CommandLineParameter fields; they carry no printer id.
        /// </summary>
        public static void StartProfileManager(WAFServiceContract client, string oem, int port, string printer, string printerGuid, bool inPrinterManager = false)
        {
            string commandLine = "/OemID=" + oem + " /Port=" + port;
            if (!string.IsNullOrEmpty(printer))
            {
                commandLine += " /PrinterName=" + printer;
            }
            RunProgram("ProfileManager", commandLine, false);
        }

        private static object ReadProductValue(string name)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(ProductKeyPath()))
            {
                return key == null ? null : key.GetValue(name);
            }
        }

        private static void RunProgram(string application, string commandLine, bool waitForExit)
        {
            try
            {
                object folder = ReadProductValue(Constants.DRIVER_PATH);
                if (folder == null)
                {
                    Log("ERROR", "RunProgram: no install folder for " + application);
                    return;
                }
                Process process = Process.Start(new ProcessStartInfo(Path.Combine(folder.ToString(), application + ".exe"), commandLine));
                if (waitForExit && process != null)
                {
                    process.WaitForExit();
                }
            }
            catch (Exception ex)
            {
                Log("ERROR", "RunProgram: " + application + " - " + ex.Message);
            }
        }

        #endregion

        #region Checksum

        /// <summary>
        /// The checksum the profile service also computes: a ones'-complement 32-bit sum of the
        /// bytes, taken in 1024-byte chunks.
        /// </summary>
        public static uint ComputeCRC32(Byte[] fileBytes)
        {
            int bufferLen = fileBytes.Length;
            uint sum32 = 0;
            int lastIndex = 0;
            while (bufferLen > 1024)
            {
                sum32 = GetCheckSum(sum32, fileBytes, lastIndex, 1024);
                bufferLen -= 1024;
                lastIndex += 1024;
            }

            if (bufferLen > 0)
                sum32 = GetCheckSum(sum32, fileBytes, lastIndex, bufferLen);

            return sum32;
        }

        private static UInt32 GetCheckSum(UInt32 startCRC, Byte[] array, int startIndex, int count)
        {
            UInt32 sum1 = startCRC;
            UInt32 saveSum = 0;
            UInt32 sumHigh = 0;

            while (count > 3)
            {
                unchecked
                {
                    sum1 += BitConverter.ToUInt32(array, startIndex);
                    startIndex += 4;
                    count -= 4;

                    if (sum1 < saveSum)
                        sumHigh++;

                    saveSum = sum1;
                }
            }

            while (count > 0)
            {
                unchecked
                {
                    sum1 += array[startIndex];
                    startIndex++;
                    count--;
                }

                if (sum1 < saveSum)
                    sumHigh++;

                saveSum = sum1;
            }

            sum1 += sumHigh;

            return ~sum1;
        }

        #endregion
    }
}
