/*
 * Tests ActivationCall against a local activation web service started on a free port, or against a
 * port with nothing listening. Call builds an ActivationCall whose model, client, licence path and
 * callbacks are set directly. The tests then drive GetActivationServiceResponse and feed its text
 * to ApplyAnswer, which returns a message name and gives a response code through its out
 * parameter. They check three things: a refused or unverifiable answer leaves the activation
 * folder empty, an existing .lic/.act pair changes the request that is sent, and a failed
 * connection runs ShowConnectionError and yields null.
 */
using System;
using System.IO;
using System.Text;
using ActivationClientLibrary;
using ServiceClient;
using ServiceClient.ActivationWebService;
using Stubs.ActivationService;
using Xunit;

namespace FrontEnd.Tests.ActivationTests
{
    public class ActivationTests
    {
        /// <summary>
        /// Creates the folder first so that files under licensePath can be written by the test.
        /// GenerateRegInfo turns the sku and version it is given into two lines.
        /// ShowConnectionError does nothing unless a test replaces it.
        /// </summary>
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

        /// <summary>
        /// Gives only the enum name of the code that ApplyAnswer reports for a raw response. The
        /// licence path is a file name under TestEnvironment.Root that the assertions never look
        /// at.
        /// </summary>
        private static string Code(string response)
        {
            int code;
            ActivationCall.ApplyAnswer(response, "KEY-1", "HW-1", Path.Combine(TestEnvironment.Root, "unused.lic"), out code);
            // A code with no ActivationResponses member would print as its number rather than a
            // name.
            return ((ActivationResponses)code).ToString();
        }

        [Fact]
        public void RefusedActivationShowsTheRefusalAndWritesNoActivationFile()
        {
            using (ActivationServiceStandIn service = new ActivationServiceStandIn())
            {
                // The using block disposes the service when the test ends, freeing the port.
                service.Start(TestEnvironment.FreePort());
                string folder = Path.Combine(TestEnvironment.Root, "refused");
                ActivationCall call = Call(service.Url, folder);

                string response = call.GetActivationServiceResponse("HW-1", "sku", "8.0.0");
                int code;
                // Both the message and the code come from ApplyAnswer. The folder passed in is the
                // one the test later checks for files.
                string message = ActivationCall.ApplyAnswer(response, "KEY-1", "HW-1", call.licenseActivationPath, out code);

                Assert.Equal("ResponseINVALID_STICKER", message);
                Assert.Equal((int)ActivationResponses.INVALID_STICKER, code);
                // shownMessage stays false because a refusal is an answer from the service, not a
                // connection failure.
                Assert.False(call.shownMessage);
                // The refusal writes no file at all into the folder, not even the .lic file.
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
                // Writes the licence file and a file of the same name with the .act extension,
                // which together make an existing activation.
                File.WriteAllText(call.licenseActivationPath, "lic");
                File.WriteAllText(Path.ChangeExtension(call.licenseActivationPath, ".act"), "act");

                // The activation file's sticker is the licence key (neither verifies here): a key change...
                Assert.Equal("STICKER_NOT_FOUND_ACT", Code(call.GetActivationServiceResponse("HW-1", "sku", "8")));
                // newKey records that the request went out as a change of activation.
                Assert.True(call.newKey);
                // ...or, for a reactivation, Activate with the same key.
                call.Reactivation = true;
                // With Reactivation set, the same files lead to a plain Activate, which this
                // service answers with INVALID_STICKER and which clears newKey.
                Assert.Equal("INVALID_STICKER", Code(call.GetActivationServiceResponse("HW-1", "sku", "8")));
                Assert.False(call.newKey);
            }
        }

        [Fact]
        public void UnreachableServiceOffersTheManualActivation()
        {
            bool offered = false;
            // No service is started on this port, so the request cannot connect.
            ActivationCall call = Call("http://127.0.0.1:" + TestEnvironment.FreePort() + "/ActivationAPIService.asmx", Path.Combine(TestEnvironment.Root, "unreachable"));
            // Replaces the empty callback with one that records that it was called.
            call.ShowConnectionError = () => offered = true;

            // A null response is how GetActivationServiceResponse reports the failed connection,
            // after running the callback and setting shownMessage.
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
            byte[] signature = new byte[128];
            new Random().NextBytes(signature);
            // ResponseCode 0 is followed by an ActivationFile laid out as "SLIC#01", then the
            // Base64 of key=value lines naming sticker KEY-1 and HWID HW-1, then CRLF, then the
            // Base64 signature.
            string answer = "<ActivationResponse><ResponseCode>0</ResponseCode><ActivationFile>SLIC#01" + Convert.ToBase64String(Encoding.UTF8.GetBytes("StickerCode=KEY-1\nHWID=HW-1\n"))
                + "\r\n" + Convert.ToBase64String(signature) + "</ActivationFile></ActivationResponse>";
            int code;

            // A reply that is not the expected XML gives InvalidResponseMessage and code -1.
            Assert.Equal("InvalidResponseMessage", ActivationCall.ApplyAnswer("<html>busy</html>", "KEY-1", "HW-1", lic, out code));
            Assert.Equal(-1, code);
            // A success whose activation file is not signed with the licence key (a placeholder here,
            // so nothing verifies; random bytes as the signature) activates nothing.
            Assert.Equal("InvalidActivationFileMessage", ActivationCall.ApplyAnswer(answer, "KEY-1", "HW-1", lic, out code));
            // The code keeps the service's 0 even though the file is refused.
            Assert.Equal(0, code);
            Assert.Empty(Directory.GetFiles(folder));
        }
    }
}
