/*
 * Decides whether the update job runs a check, and records each check, from three sources: the
 * command-line switches, one value of the OEM's encrypted customisation file, and per-OEM values
 * under the current user's registry key. CheckDue first needs CCU from GetCTMInfo to be "1", then
 * reads AutomaticUpdate, UpdateInterval and UpdateDate from the registry. GetChangelog stores a
 * fresh UpdateDate after each download, and the next CheckDue measures its interval from that
 * date. IsLowerVersion compares this executable's product version with a build offered to it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Linq;
using System.Text;
using Microsoft.Win32;
using Ops;

namespace UpdateApplication
{
    /// <summary>
    /// The update job's rules, apart from the windows: the switches, the customisation file and the
    /// schedule of the checks.
    /// </summary>
    public static class UpdateRules
    {
        /// <summary>
        /// The folder of the OEMs' files, ending in a separator.
        /// </summary>
        public static string DataFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) +
            @"\" + Constants.COMPANY + @"\novaPDF 8\";

        /// <summary>
        /// The switches /oem=&lt;id&gt;, /force and /silent.
        /// </summary>
        public static void ParseArgs(string[] args, ref string oemID, ref bool forceUpdate, ref bool silentRun)
        {
            // The arguments are joined with spaces and split again on '/', so a switch is found
            // however the shell broke the line; e.g. {"/oem=ABC", "/silent"} becomes "/oem=ABC
            // /silent", then "", "oem=ABC " and "silent".
            string newArgs = String.Empty;

            foreach (string arg in args)
            {
                newArgs += arg + " ";
            }

            newArgs = newArgs.TrimEnd();

            // The piece before the first '/' (empty when the line starts with one) and any unknown
            // switch match no case and are skipped; an absent switch leaves the caller's ref value
            // unchanged.
            foreach (string subArg in newArgs.Split('/'))
            {
                // The value is keyValue[1], the text between the first and a second '=', so
                // "oem=a=b" gives "a".
                var keyValue = subArg.Trim().Split('=');

                // Switch names are matched in any case, but the OEM id keeps its own.
                switch (keyValue[0].ToLower())
                {
                    case "oem":
                        oemID = keyValue[1];
                        break;
                    case "force":
                        forceUpdate = true;
                        break;
                    case "silent":
                        silentRun = true;
                        break;
                }
            }
        }

        /// <summary>
        /// Whether to check for updates now. The customisation file must allow it (CCU); /force checks
        /// at once, otherwise the user's automatic setting and interval decide.
        /// </summary>
        public static bool CheckDue(string oemID, bool forceUpdate)
        {
            // Without a CCU value of exactly "1" (no file, no such line or any other value) no
            // check is made, not even with /force.
            var ccu = GetCTMInfo(oemID, "CCU");

            if (ccu != null && ccu.Equals("1"))
            {
                if (forceUpdate)
                {
                    return true;
                }
                else
                {
                    string oemPath = @"SOFTWARE\Prilaria\novaPDF 8\" + oemID;

                    RegistryKey oemKey = Registry.CurrentUser.OpenSubKey(oemPath);

                    // These defaults apply when the OEM key is missing: automatic checks on,
                    // weekly, never checked before.
                    string automatic = "1";
                    string updateInterval = "W";
                    string updateDate = null;

                    bool setAutomatic = false;
                    bool setInterval = false;

                    if (oemKey != null)
                    {
                        try
                        {
                            // A missing value makes GetValue return null and ToString throw; the
                            // catch keeps the default and marks the value to be written below.
                            automatic = oemKey.GetValue("AutomaticUpdate").ToString();
                        }
                        catch (Exception)
                        {
                            setAutomatic = true;
                        }

                        try
                        {
                            updateInterval = oemKey.GetValue("UpdateInterval").ToString();
                        }
                        catch (Exception)
                        {
                            setInterval = true;
                        }

                        try
                        {
                            // A missing UpdateDate leaves null, which is treated below as never
                            // checked.
                            updateDate = oemKey.GetValue("UpdateDate").ToString();
                        }
                        catch (Exception)
                        {

                        }
                    }

                    // Values are written back only when the key existed but lacked them, since the
                    // flags are set only inside the oemKey branch; the value is stored as the
                    // string "1".
                    if (setAutomatic)
                    {
                        Registry.SetValue("HKEY_CURRENT_USER\\SOFTWARE\\Prilaria\\novaPDF 8\\" + oemID,
                            "AutomaticUpdate", 1, RegistryValueKind.String);
                    }

                    if (setInterval)
                    {
                        Registry.SetValue("HKEY_CURRENT_USER\\SOFTWARE\\Prilaria\\novaPDF 8\\" + oemID,
                            "UpdateInterval", "W", RegistryValueKind.String);
                    }

                    // A missing key counts as automatic; otherwise only "1", spaces ignored,
                    // allows a scheduled check.
                    if (oemKey == null || (oemKey != null && automatic.Trim().Equals("1")))
                    {

                        // An interval letter other than D, W or M keeps seven days.
                        int intervalDays = 7;

                        if (updateInterval.Trim().Equals("D"))
                        {
                            intervalDays = 1;
                        }
                        else if (updateInterval.Trim().Equals("W"))
                        {
                            intervalDays = 7;
                        }
                        else if (updateInterval.Trim().Equals("M"))
                        {
                            intervalDays = 30;
                        }

                        //Interval is not null - registry record found
                        if (updateDate != null && updateDate.Trim() != String.Empty)
                        {
                            bool dateConvert = true;
                            DateTime oldDate = DateTime.MinValue;

                            try
                            {
                                // Convert.ToDateTime parses with the current culture, the same
                                // culture DateTime.ToString used when GetChangelog wrote the
                                // value.
                                oldDate = Convert.ToDateTime(updateDate);
                            }
                            catch (Exception)
                            {
                                dateConvert = false;
                            }

                            // A date that cannot be parsed counts as due, so the check runs and a
                            // new date is stored.
                            if (dateConvert && oldDate != DateTime.MinValue)
                            {
                                // The check is due once the last date plus the interval has
                                // passed; e.g. a check on day 1 at 10:00 with "W" is due from day
                                // 8 at 10:00.
                                if (oldDate.AddDays(intervalDays).CompareTo(
                                    DateTime.Now) <= 0)
                                {
                                    return true;
                                }
                                else
                                {
                                    return false;
                                }

                            }
                            else
                            {
                                return true;
                            }
                        }
                        else
                        {
                            return true;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Fetches the changelog from changelogUrl ({0} the licence's sticker code, {1} this version)
        /// into changelogPath and stores the time of the check (UpdateDate). False when it is the same
        /// as the one kept from the last check.
        /// </summary>
        public static bool GetChangelog(string changelogUrl, string stickerCode, string oemID, string changelogPath, string newChangelogPath, out DateTime updateTime)
        {
            // Stays true unless the downloaded text equals the copy kept from the last check.
            bool showWindow = true;

            // {1} becomes Major_Minor_Build of the executing assembly, e.g. version 8.2.345 gives
            // "8_2_345". A failed request throws out of this method before anything is written or
            // UpdateDate is stored.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(string.Format(changelogUrl, stickerCode, Assembly.GetExecutingAssembly().GetName().Version.Major + "_" + Assembly.GetExecutingAssembly().GetName().Version.Minor + "_" + Assembly.GetExecutingAssembly().GetName().Version.Build));
            HttpWebResponse response = (HttpWebResponse)request.GetResponse();
            Stream dataStream = response.GetResponseStream();
            StreamReader reader = new StreamReader(dataStream);
            // The whole body goes first to newChangelogPath; it is compared and then copied over
            // changelogPath.
            StreamWriter writer = new StreamWriter(newChangelogPath);

            writer.Write(reader.ReadToEnd());
            reader.Close();
            writer.Close();
            dataStream.Close();

            if (File.Exists(changelogPath))
            {
                // The CRC32 of both files' bytes decides; equal sums leave the kept copy as it is
                // and suppress the window.
                var oldCrc = UtilOps.ComputeCRC32(File.ReadAllBytes(changelogPath));
                var newCrc = UtilOps.ComputeCRC32(File.ReadAllBytes(newChangelogPath));
                
                if (oldCrc == newCrc)
                {
                    showWindow = false;
                }
                else
                {
                    // The kept copy is replaced so the next check compares against this download.
                    File.Copy(newChangelogPath, changelogPath, true);
                }
            }
            else
            {
                File.Copy(newChangelogPath, changelogPath);
            }

            // The temporary file is removed whichever branch ran.
            File.Delete(newChangelogPath);


            // The time is stored even when the text is unchanged, so CheckDue's interval restarts
            // from every successful download.
            updateTime = DateTime.Now;
            string oem_keyPath = "HKEY_CURRENT_USER\\SOFTWARE\\Prilaria\\novaPDF 8\\" + oemID;
            Registry.SetValue(oem_keyPath, "UpdateDate", updateTime.ToString(), RegistryValueKind.String);

            return showWindow;
        }

        /// <summary>
        /// True when this program's version is the given build or newer: such a build is not offered.
        /// </summary>
        public static bool IsLowerVersion(int majorVersion, int minorVersion, int buildVersion)
        {
            // This is the product version of the executable file, which can differ from the
            // assembly version used in GetChangelog's URL.
            Assembly currentAssembly = Assembly.GetExecutingAssembly();
            FileVersionInfo verInfo = FileVersionInfo.GetVersionInfo(currentAssembly.Location);

            // Parts are compared in order and the first difference decides; e.g. running 8.5.100
            // against 8.5.99 gives true, against 8.6.0 false; an equal build also gives true.
            int major = verInfo.ProductMajorPart;
            if (major > majorVersion)
            {
                return true;
            }
            else if (major == majorVersion)
            {
                int minor = verInfo.ProductMinorPart;
                if (minor > minorVersion)
                {
                    return true;
                }
                else if (minor == minorVersion)
                {
                    int build = verInfo.ProductBuildPart;
                    if (build >= buildVersion)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// A value of the OEM's customisation file (DataFolder\<oem>\<oem>.ctm), or null.
        /// </summary>
        public static string GetCTMInfo(string oemID, string info)
        {
            string result = null;
            // DataFolder already ends in a separator, so this gives DataFolder\<oem>\<oem>.ctm.
            string filePath = DataFolder + oemID + @"\" + oemID + @".ctm";

            if (File.Exists(filePath))
            {
                // The file is read as UTF-16 text.
                string text = File.ReadAllText(filePath, Encoding.Unicode);

                // Only a file starting with the seven characters "NCTM#01" is read; everything
                // after them is decrypted with the fixed file password.
                if (text.StartsWith("NCTM#") && text.StartsWith("NCTM#01"))
                {
                    text = CryptUtil.NovaCryptUtil.DecryptString(text.Substring(7), CryptUtil.NovaCryptUtil.FILE_ENCRYPTION_PASSWORD);
                    // Lines are split on '\n', and '\r' is removed from name and value, so both
                    // line endings work.
                    string[] lines = text.Split('\n');

                    foreach (string line in lines)
                    {
                        if (line.Contains('='))
                        {
                            // Only the first '=' separates, so a value may itself contain '=';
                            // e.g. "CCU = 1" gives name "CCU" and value "1".
                            int index = line.IndexOf("=");
                            string name = line.Substring(0, index).Trim().Replace("\r", "").Replace("\n", "");
                            string value = line.Substring(index + 1, line.Length - index - 1).Trim().Replace("\r", "").Replace("\n", "");

                            // Names are compared case-sensitively after trimming, and the first
                            // matching line wins.
                            if (name.Equals(info.Trim()))
                            {
                                return value;
                            }
                        }
                    }
                }
            }

            // Null when the file is missing, its header differs or no line has the name.
            return result;
        }
    }
}
