using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Microsoft.Win32;
using NovaPDFUtils;
using Ops;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Security;
using Xunit;

namespace FrontEnd.Tests.OpsTests
{
    public class OpsTests
    {
        [Fact]
        public void HashesGiveTheKnownValues()
        {
            Assert.Equal("zhRzz4DGs/2o49/ABq3DFQ==", Cryptography.GetHash("abc"));
            Assert.Equal("kAFQmDzST7DWlj99KOF/cg==", Cryptography.GetHash(Encoding.ASCII.GetBytes("abc")));
            Assert.Equal("a9993e364706816aba3e25717850c26c9cd0d89d", Cryptography.SHA1Hash("abc"));
            Assert.Equal("BA7816BF8F01CFEA414140DE5DAE2223B00361A396177A9CB410FF61F20015AD", Cryptography.Sha256Hash(Encoding.ASCII.GetBytes("abc")));
            string salted = Cryptography.ComputeHashString("pw", new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 });
            Assert.Equal("IAzyO53wKSaU3Ft3shHBay1zLykBAgMEBQYHCA==", salted);
            Assert.True(Cryptography.VerifyHash("pw", salted));
            Assert.False(Cryptography.VerifyHash("pW", salted));
            Assert.False(Cryptography.VerifyHash("pw", Convert.ToBase64String(new byte[19])));
        }

        [Fact]
        public void ChecksumSumsInChunksAcrossTheBoundary()
        {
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
            string text = "KLK=ABCD-1234\nKTR=1\nKST=1\n";
            IAsymmetricCipherKeyPairGenerator generator = GeneratorUtilities.GetKeyPairGenerator("RSA");
            generator.Init(new KeyGenerationParameters(new SecureRandom(), 1024));
            AsymmetricCipherKeyPair pair = generator.GenerateKeyPair();
            ISigner signer = SignerUtilities.GetSigner("SHA1withRSA");
            signer.Init(true, pair.Private);
            byte[] content = Encoding.UTF8.GetBytes(text);
            signer.BlockUpdate(content, 0, content.Length);
            File.WriteAllLines(Path.Combine(folder, "oem1.lic"), new[] { "SLIC#01" + Convert.ToBase64String(content), Convert.ToBase64String(signer.GenerateSignature()) }, Encoding.Unicode);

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
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Control Panel\International"))
            {
                key.SetValue("iCountry", country);
            }
            PrinterData printer = new PrinterData(Pages(), new List<int>());
            Assert.Equal(paper, printer.SelectedPageSize.Name);
            Assert.Equal(paper, printer.PageName);
            Assert.Equal(-1, printer.SelectedPageResolution);
        }

        [Fact]
        public void CopiedPrinterKeepsEverySetting()
        {
            PrinterData printer = new PrinterData(Pages(), new List<int> { 300, 600 })
            {
                Printer = "P", Port = "LPT1", Guid = "g", PageUnit = Unit.Inches, Orientation = PaperOrientation.Landscape, Copies = 3,
                Collate = true, Scale = 50, MaxCopies = 9, SelectedPageResolution = 600, SharedPrinter = true, SharedPrinterName = "S",
                DefaultPrinter = true, HasActiveProfile = true, ActiveProfile = "a", AllowHideDialog = false, ShowSelectProfile = true,
                AllowPrivateProfiles = false, AllowPaperChange = false, AllowResolutionChange = false, AllowCopiesChange = false,
                AllowCollateChange = false, AllowScaleChange = false, AllowOrientationChange = false
            };
            printer.SelectedPageSize = printer.PageSizes[2];
            printer.UseExistingPageSize = true;

            PrinterData copy;
            printer.CopyPrinter(out copy);
            foreach (PropertyInfo property in typeof(PrinterData).GetProperties())
            {
                Assert.True(Equals(property.GetValue(printer), property.GetValue(copy)), property.Name);
            }
            Assert.Equal(printer.Guid, copy.Guid);
        }

        [Fact]
        public void SecondClientOfANameIsRefused()
        {
            string name = "OpsTests" + Guid.NewGuid().ToString("N");
            SingleClient first = new SingleClient(name);
            Assert.False(first.existingClient);
            Assert.True(new SingleClient(name).existingClient);
            Assert.False(new SingleClient(name + "2").existingClient);
            first.releaseMutex();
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
