/*
 * Reads an INI-style text file once, in the constructor, into a hashtable keyed by a
 * section-and-key struct. Every section that has at least one key line is also recorded in
 * profiles. GetSetting and EnumSection only query what the constructor loaded, so nothing is read
 * from disk after construction.
 */
using System;
using System.Xml.Serialization;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using ServiceClient;

namespace ProfileManager
{
    public class IniParser
    {
        public struct SectionPair
        {
            public String Section;
            public String Key;
        }

        /// <summary>
        /// Stored even when the file does not exist.
        /// </summary>
        public string iniFilePath;

        /// <summary>
        /// Holds section names that have at least one key line, each added with false; a header
        /// with no keys under it never appears here.
        /// </summary>
        public Dictionary<string, bool> profiles;

        /// <summary>
        ///  KeyPairs contains the key,value pairs in a hashtable. It has a Key and Item
        ///  Key is a structure with the Section and Key name, the Item is the value associated
        ///  with those.
        /// Blank lines are ignored
        /// </summary>
        public Hashtable keyPairs = new Hashtable();

        // Constructor: you pass it the file name to read, it does the rest
        public IniParser(String iniPath)
        {
            string strLine = null;
            string currentRoot = null;
            string[] keyPair = null;

            profiles = new Dictionary<string, bool>();
            iniFilePath = iniPath;
            // A missing file raises no error; both tables simply stay empty.
            if (System.IO.File.Exists(iniPath))
            {
                Utils.WriteLog(Utils.LogClient, Path.GetFileName(new StackFrame(true).GetFileName()), new StackFrame(true).GetFileLineNumber(), "INFO",
                       "IniParser: existing file - " + iniPath);
                TextReader iniFile = null;
                try
                {
                    iniFile = new StreamReader(iniPath);

                    strLine = iniFile.ReadLine();

                    while (strLine != null)
                    {
                        // Trimming lets indented lines parse and makes whitespace-only lines count
                        // as blank.
                        strLine = strLine.Trim();

                        if (strLine != "")
                        {                                
                            if (strLine.StartsWith("[") && strLine.EndsWith("]"))
                            {
                                // "[Office]" gives "Office", and "[]" gives an empty section name.
                                currentRoot = strLine.Substring(1, strLine.Length - 2);
                            }
                            else
                            {
                                // Splits at the first '=' only, so "Path=a=b" yields key "Path"
                                // and value "a=b". A line without '=' yields one element and keeps
                                // a null value.
                                keyPair = strLine.Split(new char[] { '=' }, 2);

                                SectionPair sectionPair;
                                string value = null;                                   

                                if (currentRoot == null)
                                {
                                    // Key lines before any header are filed under the section
                                    // "ROOT".
                                    currentRoot = "ROOT";
                                }

                                sectionPair.Section = currentRoot.Trim();

                                if (!profiles.Keys.Contains(currentRoot.Trim()))
                                {
                                    profiles.Add(currentRoot.Trim(), false);
                                }                                  

                                sectionPair.Key = keyPair[0].Trim();


                                if (keyPair.Length > 1)
                                {
                                    // Untrimmed lines are joined up to the closing marker line,
                                    // and an empty line adds "\r\n". For example, "a", "", "b"
                                    // gives "a\r\nb". If the file ends first, ReadLine returns
                                    // null, Contains throws and the catch below ends the parse.
                                    if (keyPair[1].Contains("SI-END-OF-MULTILINE-TEXT"))
                                    {
                                        value = string.Empty;
                                        strLine = iniFile.ReadLine();
                                        while (!strLine.Contains("SI-END-OF-MULTILINE-TEXT"))
                                        {
                                            if (strLine == string.Empty)
                                            {
                                                value += "\r\n";
                                            }
                                            value += strLine;
                                            strLine = iniFile.ReadLine();
                                        }
                                    }
                                    else
                                    {
                                        value = keyPair[1].Trim();
                                    }
                                }                                  

                                // Hashtable.Add throws on a repeated section and key pair, which
                                // stops reading at that line. The struct key matches by field
                                // values, which lets GetSetting find entries.
                                keyPairs.Add(sectionPair, value);
                            }
                        }

                        strLine = iniFile.ReadLine();
                    }

                }
                catch (Exception ex)
                {
                    // The error is only logged, so the constructor finishes and keeps every pair
                    // added before the failure.
                    Utils.WriteLog(Utils.LogClient, Path.GetFileName(new StackFrame(true).GetFileName()), new StackFrame(true).GetFileLineNumber(), "ERROR",
                         "IniParser: Error reading file with the profiles to be imported - " + ex.Message);

                }
                finally
                {
                    if (iniFile != null)
                    {
                        iniFile.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Only the profile's Key is used. A missing setting and a key line without '=' both return
        /// null, and the lookup is case-sensitive.
        /// </summary>
        public string GetSetting(KeyValuePair<string, bool> profile, string settingName)
        {
            SectionPair sectionPair;
            sectionPair.Section = profile.Key;
            sectionPair.Key = settingName;

            String value = (String)keyPairs[sectionPair];                

            return value;
        }

        // EnumSection is used to find out what keys are in a specific section.
        public String[] EnumSection(String sectionName)
        {
            ArrayList tmpArray = new ArrayList();

            // Scans every stored key, so the order follows the hashtable, not the file; an unknown
            // section returns an empty array.
            foreach (SectionPair pair in keyPairs.Keys)
            {
                if (pair.Section == sectionName)
                    tmpArray.Add(pair.Key);
            }
            return (String[])tmpArray.ToArray(typeof(String));
        }

    }
}
