using System;
using System.IO;
using System.Text;
using ActivationClientLibrary;
using Ops;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Security;
using ServiceClient;
using ServiceClient.ActivationWebService;
using Stubs.ActivationService;
using Xunit;

namespace FrontEnd.Tests.ActivationTests
{
    public class ActivationTests
    {
        private static ActivationCall Call(string url, string folder)
        {
            Directory.CreateDirectory(folder);
            return new ActivationCall
            {
                model = new ActivationViewModel { Oem = "oemA", ProductKey = " KEY-1 " },
                activationClient = new ActivationAPIService { Url = url },
                LogMonitor = new LogRegistryMonitor(),
                licenseActivationPath = Path.Combine(folder, "oemA.lic"),
                GenerateRegInfo = (sku, version) => new[] { "SKU=" + sku, "Version=" + version },
                ShowConnectionError = () => { }
            };
        }

        private static string Code(string response)
        {
            int code;
            ActivationCall.ApplyAnswer(response, "KEY-1", "HW-1", Path.Combine(TestEnvironment.Root, "unused.lic"), out code);
            return ((ActivationResponses)code).ToString();
        }

        [Fact]
        public void RefusedActivationShowsTheRefusalAndWritesNoActivationFile()
        {
            using (ActivationServiceStandIn service = new ActivationServiceStandIn())
            {
                service.Start(TestEnvironment.FreePort());
                string folder = Path.Combine(TestEnvironment.Root, "refused");
                ActivationCall call = Call(service.Url, folder);

                string response = call.GetActivationServiceResponse("HW-1", "sku", "8.0.0");
                int code;
                string message = ActivationCall.ApplyAnswer(response, "KEY-1", "HW-1", call.licenseActivationPath, out code);

                Assert.Equal("ResponseINVALID_STICKER", message);
                Assert.Equal((int)ActivationResponses.INVALID_STICKER, code);
                Assert.False(call.shownMessage);
                Assert.Empty(Directory.GetFiles(folder));
            }
        }

        [Fact]
        public void ExistingActivationDecidesBetweenActivateAndChangeActivation()
        {
            using (ActivationServiceStandIn service = new ActivationServiceStandIn())
            {
                service.Start(TestEnvironment.FreePort());
                string folder = Path.Combine(TestEnvironment.Root, "decision");
                ActivationCall call = Call(service.Url, folder);
                File.WriteAllText(call.licenseActivationPath, "lic");
                File.WriteAllText(Path.ChangeExtension(call.licenseActivationPath, ".act"), "act");

                // The activation file's sticker is the licence key (neither verifies here): a key change...
                Assert.Equal("STICKER_NOT_FOUND_ACT", Code(call.GetActivationServiceResponse("HW-1", "sku", "8")));
                Assert.True(call.newKey);
                // ...or, for a reactivation, Activate with the same key.
                call.Reactivation = true;
                Assert.Equal("INVALID_STICKER", Code(call.GetActivationServiceResponse("HW-1", "sku", "8")));
                Assert.False(call.newKey);
                // The automatic activation replaces the activation and drops the old files.
                call.OnlineAutoActivation = true;
                Assert.Equal("STICKER_NOT_FOUND_ACT", Code(call.GetActivationServiceResponse("HW-1", "sku", "8")));
                Assert.Empty(Directory.GetFiles(folder));
                // Without an activation or a manual registration the key is activated anew.
                File.WriteAllText(call.licenseActivationPath, "lic");
                call.OnlineAutoActivation = false;
                Assert.Equal("INVALID_STICKER", Code(call.GetActivationServiceResponse("HW-1", "sku", "8")));
                Assert.True(call.newKey);
            }
        }

        [Fact]
        public void UnreachableServiceOffersTheManualActivation()
        {
            bool offered = false;
            ActivationCall call = Call("http://127.0.0.1:" + TestEnvironment.FreePort() + "/ActivationAPIService.asmx", Path.Combine(TestEnvironment.Root, "unreachable"));
            call.ShowConnectionError = () => offered = true;

            Assert.Null(call.GetActivationServiceResponse("HW-1", "sku", "8"));
            Assert.True(offered);
            Assert.True(call.shownMessage);
        }

        [Fact]
        public void ActivationFileIsWrittenOnlyForAnAnswerThatVerifies()
        {
            string folder = Path.Combine(TestEnvironment.Root, "answer");
            Directory.CreateDirectory(folder);
            string lic = Path.Combine(folder, "oemA.lic");
            string signed = Sign("StickerCode=KEY-1\nHWID=HW-1\n");
            string answer = "<ActivationResponse><ResponseCode>0</ResponseCode><ActivationFile>" + signed + "</ActivationFile></ActivationResponse>";
            int code;

            Assert.Equal("InvalidResponseMessage", ActivationCall.ApplyAnswer("<html>busy</html>", "KEY-1", "HW-1", lic, out code));
            Assert.Equal(-1, code);
            Assert.Equal("ResponseBLACKLIST", ActivationCall.ApplyAnswer("<r><ResponseCode>4</ResponseCode></r>", "KEY-1", "HW-1", lic, out code));
            // A success whose activation file is not signed with the licence key (a placeholder here,
            // so nothing verifies), or that is for no key, activates nothing.
            Assert.Equal("InvalidActivationFileMessage", ActivationCall.ApplyAnswer(answer, "KEY-1", "HW-1", lic, out code));
            Assert.Equal("InvalidActivationFileMessage", ActivationCall.ApplyAnswer(answer, "", "HW-1", lic, out code));
            Assert.Equal(0, code);
            Assert.Empty(Directory.GetFiles(folder));

            // The activation file is read the way the licence is: its signature must verify.
            File.WriteAllText(Path.Combine(folder, "oemA.act"), signed, Encoding.Unicode);
            Assert.Equal("", UtilOps.GetKey("oemA", "StickerCode", FileType.ActivationFile, folder));
        }

        private static string Sign(string text)
        {
            IAsymmetricCipherKeyPairGenerator generator = GeneratorUtilities.GetKeyPairGenerator("RSA");
            generator.Init(new KeyGenerationParameters(new SecureRandom(), 1024));
            ISigner signer = SignerUtilities.GetSigner("SHA1withRSA");
            signer.Init(true, generator.GenerateKeyPair().Private);
            byte[] content = Encoding.UTF8.GetBytes(text);
            signer.BlockUpdate(content, 0, content.Length);
            return "SLIC#01" + Convert.ToBase64String(content) + "\r\n" + Convert.ToBase64String(signer.GenerateSignature());
        }
    }
}
