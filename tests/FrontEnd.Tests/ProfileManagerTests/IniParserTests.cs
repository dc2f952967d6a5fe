/*
 * Checks how the INI reader turns a file into sections and key values. Each test writes its lines
 * to a new file under the shared temporary root, builds the parser on that file, and reads the
 * results through GetSetting or the public profiles and keyPairs collections.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;
using IniFile = ProfileManager.IniParser;

namespace FrontEnd.Tests.ProfileManagerTests
{
    /// <summary>The INI rules the import of older profiles (.nve) rests on.</summary>
    public class IniParserTests
    {
        private static IniFile Parse(params string[] lines)
        {
            // The parser reads the file in its constructor, so each call gets a new GUID file name
            // to keep files from different tests apart in the shared root.
            string path = Path.Combine(TestEnvironment.Root, Guid.NewGuid().ToString("N") + ".nve");
            File.WriteAllLines(path, lines);
            return new IniFile(path);
        }

        private static string Value(IniFile parser, string section, string key)
        {
            // The section is passed as a pair with a false flag, the same flag the first test
            // expects every parsed profile to carry.
            return parser.GetSetting(new KeyValuePair<string, bool>(section, false), key);
        }

        [Fact]
        public void SectionsWithKeysBecomeProfilesAndEarlierKeysGoToRoot()
        {
            // "Orphan=1" comes before any header, so it is expected under ROOT. "[Empty]" holds
            // only a blank line, so it is expected to be absent. " Office " is expected to be
            // trimmed to "Office".
            IniFile parser = Parse("Orphan=1", "[ Office ]", "PublicProfile=1", "[Empty]", "", "[Home]", "PublicProfile=0");

            Assert.Equal(new[] { "ROOT", "Office", "Home" }, parser.profiles.Keys);
            Assert.All(parser.profiles.Values, Assert.False);
            Assert.Equal("1", Value(parser, "Office", "PublicProfile"));
            Assert.Equal("1", Value(parser, "ROOT", "Orphan"));
            Assert.Null(Value(parser, "Home", "Missing"));
        }

        [Fact]
        public void ValueSplitsAtTheFirstEqualsAndALineWithoutOneHasNone()
        {
            // Only the first "=" splits the line, so " Document Title = a=b " gives the trimmed
            // key "Document Title" and the value "a=b".
            IniFile parser = Parse("[P]", " Document Title = a=b ", "Flag");

            Assert.Equal("a=b", Value(parser, "P", "Document Title"));
            Assert.Null(Value(parser, "P", "Flag"));
            Assert.Contains("Flag", parser.EnumSection("P"));
        }

        [Fact]
        public void MultiLineTextJoinsLinesAndAnEmptyLineIsALineBreak()
        {
            // The text after the marker on the key line is dropped. The lines up to the closing
            // marker then give "first " + "\r\n" (from the empty line) + "second", and reading
            // goes on normally after the marker.
            IniFile parser = Parse("[P]", "Text=SI-END-OF-MULTILINE-TEXT ignored", "first ", "", "second", "SI-END-OF-MULTILINE-TEXT", "After=1");

            Assert.Equal("first \r\nsecond", Value(parser, "P", "Text"));
            Assert.Equal("1", Value(parser, "P", "After"));
        }

        [Fact]
        public void RepeatedKeyStopsReadingAndKeepsWhatWasRead()
        {
            // "A=2" repeats A, so reading stops there. "B=3" and all of section Q are never
            // reached, and the first A value is kept.
            IniFile parser = Parse("[P]", "A=1", "A=2", "B=3", "[Q]", "C=4");

            Assert.Equal("1", Value(parser, "P", "A"));
            Assert.Null(Value(parser, "P", "B"));
            Assert.Equal(new[] { "P" }, parser.profiles.Keys);
        }

        [Fact]
        public void MissingFileGivesNothing()
        {
            IniFile parser = new IniFile(Path.Combine(TestEnvironment.Root, "none.nve"));

            Assert.Empty(parser.profiles);
            Assert.Empty(parser.keyPairs);
        }
    }
}
