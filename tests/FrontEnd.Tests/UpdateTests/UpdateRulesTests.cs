/*
 * Tests the updater's rules: command-line switches, whether an update check is due, version
 * comparison, and the changelog download. The constructor points DataFolder at the temporary root.
 * NewOem creates a new OEM there and can give it an encrypted customisation file, so each test
 * works on its own OEM. Schedule settings go under the per-OEM registry key that OemKey opens or
 * creates.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using CryptUtil;
using Microsoft.Win32;
using UpdateApplication;
using Xunit;

namespace FrontEnd.Tests.UpdateTests
{
    public class UpdateRulesTests
    {
        public UpdateRulesTests()
        {
            // A trailing separator is needed because paths are built by plain concatenation with
            // DataFolder.
            UpdateRules.DataFolder = TestEnvironment.Root + Path.DirectorySeparatorChar;
        }

        private static string NewOem(string ctm)
        {
            // A new GUID keeps each OEM's folder and registry key apart from those of other tests.
            string oem = "upd" + Guid.NewGuid().ToString("N");
            if (ctm != null)
            {
                string path = UpdateRules.DataFolder + oem + @"\" + oem + ".ctm";
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                // The file holds "NCTM#01" followed by the encrypted text and is written as
                // UTF-16. With a null argument, no file is written at all.
                File.WriteAllText(path, "NCTM#01" + NovaCryptUtil.EncryptString(ctm, NovaCryptUtil.FILE_ENCRYPTION_PASSWORD), Encoding.Unicode);
            }
            return oem;
        }

        private static RegistryKey OemKey(string oem)
        {
            return Registry.CurrentUser.CreateSubKey(@"SOFTWARE\" + Ops.Constants.COMPANY + @"\" + Ops.UtilOps.PRODUCT + @" 8\" + oem);
        }

        [Fact]
        public void SwitchesGiveTheOemForceAndSilent()
        {
            string oem = null;
            bool force = false, silent = false;
            // "/OEM=oem1" sets the OEM, and "/Force" sets force but not silent.
            UpdateRules.ParseArgs(new[] { "/OEM=oem1", "/Force" }, ref oem, ref force, ref silent);
            Assert.Equal("oem1", oem);
            Assert.True(force);
            Assert.False(silent);

            oem = null;
            // With no "/OEM=" switch, the OEM stays null.
            UpdateRules.ParseArgs(new[] { "/silent" }, ref oem, ref force, ref silent);
            Assert.Null(oem);
            Assert.True(silent);
        }

        [Fact]
        public void OnlyTheCustomisationFilesFlagAllowsACheck()
        {
            // With no customisation file, or with CCU=0, no check is allowed even when the second
            // argument is true.
            Assert.False(UpdateRules.CheckDue(NewOem(null), true));
            Assert.False(UpdateRules.CheckDue(NewOem("CPN=Product\r\nCCU=0\r\n"), true));
            string oem = NewOem("CPN=Product\r\nCCU=1\r\n");
            Assert.Equal("Product", UpdateRules.GetCTMInfo(oem, "CPN"));
            // With CCU=1 a check is due for both values of the second argument; this OEM has no
            // registry settings.
            Assert.True(UpdateRules.CheckDue(oem, true));
            Assert.True(UpdateRules.CheckDue(oem, false));
        }

        /// <summary>
        /// A daily check two days later is due. A weekly check after two days, a monthly one after
        /// 29 days, or any check with automatic update off is not due.
        /// </summary>
        [Theory]
        [InlineData("1", "D", 2, true)]
        [InlineData("1", "W", 2, false)]
        [InlineData("1", "M", 29, false)]
        [InlineData("0", "D", 2, false)]
        public void ScheduleFollowsTheUsersSettings(string automatic, string interval, int daysAgo, bool due)
        {
            string oem = NewOem("CCU=1");
            using (RegistryKey key = OemKey(oem))
            {
                key.SetValue("AutomaticUpdate", automatic);
                key.SetValue("UpdateInterval", interval);
                // The date is written with DateTime.ToString(), which uses the current culture's
                // format.
                key.SetValue("UpdateDate", DateTime.Now.AddDays(-daysAgo).ToString());
            }
            Assert.Equal(due, UpdateRules.CheckDue(oem, false));
        }

        [Fact]
        public void MissingIntervalIsWrittenAndABadDateChecks()
        {
            string oem = NewOem("CCU=1");
            using (RegistryKey key = OemKey(oem))
            {
                key.SetValue("AutomaticUpdate", "1");
                key.SetValue("UpdateDate", "not a date");
            }
            // A date that cannot be read counts as due, and the missing interval is written back
            // as "W".
            Assert.True(UpdateRules.CheckDue(oem, false));
            using (RegistryKey key = OemKey(oem))
            {
                Assert.Equal("W", key.GetValue("UpdateInterval"));
            }
        }

        [Fact]
        public void OnlyBuildsNewerThanThisOneAreListed()
        {
            // This build is expected to be 8.0.0. Versions up to and including it count as lower;
            // 8.0.1 and anything above do not.
            Assert.True(UpdateRules.IsLowerVersion(8, 0, 0));
            Assert.True(UpdateRules.IsLowerVersion(7, 9, 9));
            Assert.False(UpdateRules.IsLowerVersion(8, 0, 1));
            Assert.False(UpdateRules.IsLowerVersion(8, 1, 0));
            Assert.False(UpdateRules.IsLowerVersion(9, 0, 0));
        }

        [Fact]
        public void ChangelogComesFromTheCustomisationFilesAddress()
        {
            int port = TestEnvironment.FreePort();
            string body = "<changelog><builds/></changelog>";
            string asked = null;
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            // The server answers every request with the current value of body and records the
            // query string, so changing body later changes the next reply.
            Thread server = new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        HttpListenerContext context = listener.GetContext();
                        asked = context.Request.Url.Query;
                        byte[] data = Encoding.UTF8.GetBytes(body);
                        context.Response.OutputStream.Write(data, 0, data.Length);
                        context.Response.Close();
                    }
                }
                catch (Exception) { }
            }) { IsBackground = true };
            server.Start();

            try
            {
                // The CCL address is a format string: {0} is filled with the sticker and {1} with
                // the version, as the next assertion shows.
                string oem = NewOem("CCU=1\nCCL=http://127.0.0.1:" + port + "/changelog?sticker={0}&version={1}");
                string folder = Path.Combine(TestEnvironment.Root, oem);
                Directory.CreateDirectory(folder);
                string changelog = Path.Combine(folder, "changelog.xml"), newChangelog = Path.Combine(folder, "newchangelog.xml");
                string url = UpdateRules.GetCTMInfo(oem, "CCL");
                DateTime time;

                // The first download is written to changelog.xml, and no newchangelog.xml is left
                // behind.
                Assert.True(UpdateRules.GetChangelog(url, "AB12", oem, changelog, newChangelog, out time));
                Assert.Equal("?sticker=AB12&version=8_0_0", asked);
                Assert.Equal(body, File.ReadAllText(changelog));
                Assert.False(File.Exists(newChangelog));
                using (RegistryKey key = OemKey(oem))
                {
                    key.SetValue("AutomaticUpdate", "1");
                }
                // The successful download is expected to count as a check, so with automatic
                // update on, none is due right after.
                Assert.False(UpdateRules.CheckDue(oem, false));

                // An unchanged changelog returns false. Once a build is added, the download
                // returns true and changelog.xml is replaced.
                Assert.False(UpdateRules.GetChangelog(url, "AB12", oem, changelog, newChangelog, out time));
                body = "<changelog><builds><build/></builds></changelog>";
                Assert.True(UpdateRules.GetChangelog(url, "AB12", oem, changelog, newChangelog, out time));
                Assert.Equal(body, File.ReadAllText(changelog));
            }
            finally
            {
                // Closing the listener also stops the server thread.
                listener.Close();
            }
        }
    }
}
