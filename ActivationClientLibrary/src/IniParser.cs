/*
 * Keeps the file's content as an ordered list of sections, each an ordered list of key/value
 * pairs. The constructor may fill it from the file, AddSetting adds or replaces entries, and
 * SaveSettings rewrites the whole file from the list. Sections are written in the order first
 * seen, and a replaced setting moves to the end of its section.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ActivationClientLibrary
{
    /// <summary>
    /// Writes the INI file of the activation's description (activation.desc): [Section] headers and
    /// Key=Value lines. (The profile manager's reading IniParser lives in its own program.)
    /// </summary>
    public class IniParser
    {
        private readonly string iniFilePath;
        private readonly List<KeyValuePair<string, List<KeyValuePair<string, string>>>> sections = new List<KeyValuePair<string, List<KeyValuePair<string, string>>>>();

        /// <summary>With readExisting, the file's settings are kept and the added ones replace theirs.</summary>
        public IniParser(string iniPath, bool readExisting)
        {
            iniFilePath = iniPath;
            if (!readExisting || !File.Exists(iniPath))
            {
                return;
            }
            // Settings before any header go to a section named ROOT, which SaveSettings then
            // writes under an explicit [ROOT] header.
            string section = "ROOT";
            foreach (string rawLine in File.ReadAllLines(iniPath))
            {
                string line = rawLine.Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    section = line.Substring(1, line.Length - 2).Trim();
                }
                else if (line.Contains("="))
                {
                    // Splits at the first '=', so "a=b=c" gives key "a" and value "b=c"; lines
                    // that are neither a header nor contain '=' are dropped.
                    AddSetting(section, line.Substring(0, line.IndexOf('=')).Trim(), line.Substring(line.IndexOf('=') + 1).Trim());
                }
            }
        }

        public void AddSetting(string sectionName, string settingName, string settingValue)
        {
            List<KeyValuePair<string, string>> settings = sections.Where(s => s.Key == sectionName).Select(s => s.Value).FirstOrDefault();
            if (settings == null)
            {
                settings = new List<KeyValuePair<string, string>>();
                sections.Add(new KeyValuePair<string, List<KeyValuePair<string, string>>>(sectionName, settings));
            }
            settings.RemoveAll(s => s.Key == settingName);
            // Line breaks become spaces so each value stays on its one output line; a null value
            // is stored as empty.
            settings.Add(new KeyValuePair<string, string>(settingName, (settingValue ?? string.Empty).Replace("\r", " ").Replace("\n", " ")));
        }

        public void SaveSettings()
        {
            // Overwrites the file, written as UTF-8 by StreamWriter's default.
            using (StreamWriter writer = new StreamWriter(iniFilePath, false))
            {
                foreach (KeyValuePair<string, List<KeyValuePair<string, string>>> section in sections)
                {
                    writer.WriteLine("[" + section.Key + "]");
                    foreach (KeyValuePair<string, string> setting in section.Value)
                    {
                        writer.WriteLine(setting.Key + "=" + setting.Value);
                    }
                }
            }
        }
    }
}
