/*
 * Tests Ops helpers and the registry-driven behaviour of UtilOps. The checks cover SHA-1 hashing,
 * fixed ComputeCRC32 results, licence lookups that fail on a signature that does not verify, and
 * default paper chosen from the registry country code. They also cover SingleClient's one-per-name
 * rule and the command lines StartApplication builds, which are recorded by shell scripts standing
 * in the programs' places.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Microsoft.Win32;
using NovaPDFUtils;
using Ops;
using Xunit;

namespace FrontEnd.Tests.OpsTests
{
    public class OpsTests
    {
        [Fact]
        public void AdministratorPasswordIsSentAsTheLowercaseHexOfItsSha1()
        {
            // This is the well-known SHA-1 of "abc", written in lowercase hex.
            Assert.Equal("a9993e364706816aba3e25717850c26c9cd0d89d", Cryptography.SHA1Hash("abc"));
        }

        [Fact]
        public void ChecksumSumsInChunksAcrossTheBoundary()
        {
            // Empty input gives 0. The other expectations fix the results for three, four and 1280
            // bytes, the last counting 0 to 255 five times over.
            Assert.Equal(0u, UtilOps.ComputeCRC32(new byte[0]));
            Assert.Equal(0xfffffed9u, UtilOps.ComputeCRC32(Encoding.ASCII.GetBytes("abc")));
            Assert.Equal(0xfffffffeu, UtilOps.ComputeCRC32(new byte[] { 1, 0, 0, 0 }));
            Assert.Equal(0x205f9ee1u, UtilOps.ComputeCRC32(Enumerable.Range(0, 1280).Select(i => (byte)i).ToArray()));
        }

        [Fact]
        public void LicenceValuesNeedTheLicenceKeysSignature()
        {
            // The shipped public key is a placeholder that does not parse: no licence verifies.
            Assert.Null(Cryptography.DecodeRSAPublicKey());

            string folder = Path.Combine(TestEnvironment.Root, "licence");
            Directory.CreateDirectory(folder);
            // A signature of random bytes, refused as one made with any other key is.
            byte[] signature = new byte[128];
            new Random().NextBytes(signature);
            // Two UTF-16 lines: "SLIC#01" with the Base64 of KLK, KTR and KST values, then the
            // Base64 signature.
            File.WriteAllLines(Path.Combine(folder, "oem1.lic"), new[] { "SLIC#01" + Convert.ToBase64String(Encoding.UTF8.GetBytes("KLK=ABCD-1234\nKTR=1\nKST=1\n")), Convert.ToBase64String(signature) }, Encoding.Unicode);

            // Without a verified signature, the licence lookup gives "", the XML lookup with the
            // last flag set gives null, and an unknown oem gives "" and false.
            Assert.Equal("", UtilOps.GetKey("oem1", "KLK", FileType.License, folder));
            Assert.Null(UtilOps.GetKey("oem1", "KBD", FileType.XML, folder, true));
            Assert.Equal("", UtilOps.GetKeyFromCustomPath("KLK", Path.Combine(folder, "oem1.lic")));
            Assert.Equal("", UtilOps.GetKey("no-such-oem", "KLK"));
            Assert.False(UtilOps.IsTrial("no-such-oem"));
            Assert.False(UtilOps.ValidActivationLicense("no-such-oem"));
        }

        [Theory]
        [InlineData("44", "A4")]
        [InlineData("1", "Letter")]
        [InlineData("abc", "Legal")]
        public void NewPrinterTakesThePaperOfTheCountry(string country, string paper)
        {
            // iCountry under the current user's International key decides the paper: 44 gives A4,
            // 1 gives Letter, and "abc" gives Legal, the first entry in Pages.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Control Panel\International"))
            {
                key.SetValue("iCountry", country);
            }
            PrinterData printer = new PrinterData(Pages(), new List<int>());
            Assert.Equal(paper, printer.SelectedPageSize.Name);
            Assert.Equal(paper, printer.PageName);
            // With an empty resolution list, SelectedPageResolution is -1.
            Assert.Equal(-1, printer.SelectedPageResolution);
        }

        [Fact]
        public void SecondClientOfANameIsRefused()
        {
            // The Guid makes the name unique to this run.
            string name = "OpsTests" + Guid.NewGuid().ToString("N");
            SingleClient first = new SingleClient(name);
            Assert.False(first.existingClient);
            SingleClient second = new SingleClient(name);
            Assert.True(second.existingClient);
            // A different name does not collide with the first client.
            Assert.False(new SingleClient(name + "2").existingClient);

            // A refused client lets go of the mutex it found, so the name is free once the first ends.
            second.releaseMutex();
            first.releaseMutex();
            SingleClient next = new SingleClient(name);
            Assert.False(next.existingClient);
            next.releaseMutex();
        }

        [Fact]
        public void ToolsPanelStartsEachProgramWithItsSwitchesAndTheUpdaterWithoutAPort()
        {
            // The install folder holds, in the programs' places, scripts that write down how they were started.
            string folder = Directory.CreateDirectory(Path.Combine(TestEnvironment.Root, "install")).FullName, log = Path.Combine(folder, "started.txt");
            string[] programs = { "PrinterManager.exe", "ActivationClient.exe", "UpdateApplication.exe" };
            foreach (string program in programs)
            {
                File.WriteAllText(Path.Combine(folder, program), "#!/bin/sh\necho \"${0##*/} $*\" >> " + log + "\n");
            }
            // The programs only run as shell scripts once chmod makes them executable, which needs
            // a Unix system.
            Process.Start(new ProcessStartInfo("chmod", "+x " + string.Join(" ", programs)) { WorkingDirectory = folder, UseShellExecute = false }).WaitForExit();
            // StartApplication finds the programs through DriverPath and the port value through
            // ServicePort. Both sit in a key built from company, product and major version.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\" + Constants.COMPANY + @"\" + UtilOps.PRODUCT + " " + new Version(UtilOps.GetProductVersion()).Major))
            {
                key.SetValue("DriverPath", folder);
                key.SetValue("ServicePort", 8090);
            }

            // Tab 3 appears as /tab=3; the -1 in the next call adds no tab switch.
            UtilOps.StartApplication("oem1", "PrinterManager", 3);
            UtilOps.StartApplication("oem1", "ActivationClient", -1);
            // The updater call passes "/force" and the two flags, and gets no /port.
            UtilOps.StartApplication("oem1", Constants.UPDATEAPPLICATION_APP, -1, "/force", false, true);

            // The programs run on their own, so this polls every 100 ms, for at most about 10 s,
            // until three lines are written.
            for (int i = 0; i < 100 && (!File.Exists(log) || File.ReadAllLines(log).Length < 3); i++)
            {
                Thread.Sleep(100);
            }
            // Lines are sorted because the programs may finish in any order.
            Assert.Equal(new[] { "ActivationClient.exe /oem=oem1 /port=8090", "PrinterManager.exe /oem=oem1 /port=8090 /tab=3", "UpdateApplication.exe /oem=oem1 /force" }, File.ReadAllLines(log).OrderBy(l => l));
        }

        private static List<NovaUtil.PageSize> Pages()
        {
            return new List<NovaUtil.PageSize>
            {
                new NovaUtil.PageSize { ID = 1, Name = "Legal", Width = 215900, Height = 355600 },
                new NovaUtil.PageSize { ID = 2, Name = "Letter", Width = 215900, Height = 279400 },
                new NovaUtil.PageSize { ID = 3, Name = "A4", Width = 210000, Height = 297000 }
            };
        }
    }
}
