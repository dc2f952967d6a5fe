// The online activation's call to the vendor's activation service and the check of the vendor's
// answer (online, or imported by hand), for the activation window. It holds no WPF type, so the
// window and the tests take the same path.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Ops;
using ServiceClient;
using ServiceClient.ActivationWebService;

namespace ActivationClientLibrary
{
    public class ActivationCall
    {
        public ActivationViewModel model;
        public ActivationAPIService activationClient;
        public LogRegistryMonitor LogMonitor;
        public bool OnlineAutoActivation;
        public bool Reactivation;
        public bool newKey;
        public bool shownMessage;

        /// <summary>The OEM's licence file (&lt;oem&gt;.lic); its activation file is beside it (.act).</summary>
        public string licenseActivationPath;

        /// <summary>The registration details sent with the call (system description, product version).</summary>
        public Func<string, string, string[]> GenerateRegInfo;

        /// <summary>Tells the user that the service could not be reached.</summary>
        public Action ShowConnectionError;

        /// <summary>
        /// Calls Activate or ChangeActivation as the licence and activation files on disk and the
        /// flags decide, and returns the service's XML answer, or null when the call failed (then
        /// ShowConnectionError has run).
        /// </summary>
        public string GetActivationServiceResponse(string hwdid, string systemDescription, string productVersion)
        {
            string response = null;
            string actActivationPath = licenseActivationPath.Substring(0, licenseActivationPath.Length - 4) + ".act";

            if (File.Exists(licenseActivationPath) && (File.Exists(actActivationPath) || (UtilOps.HasRegistrationInfoInRegistry() && UtilOps.ValidRegistrationInfoInRegistry(UtilOps.GetKey(model.Oem, "KLK", FileType.XML)))))
            {
                if (OnlineAutoActivation)
                {
                    try
                    {
                        if (File.Exists(actActivationPath))
                        {
                            response = activationClient.ChangeActivation(UtilOps.GetKey(model.Oem, "StickerCode", FileType.Obfuscated), model.ProductKey.Trim(), model.Oem, hwdid, model.Quantity, GenerateRegInfo(systemDescription, productVersion));
                            newKey = true;
                            DeleteFile(actActivationPath);
                            DeleteFile(licenseActivationPath);
                        }
                        else
                        {
                            response = activationClient.Activate(model.ProductKey.Trim(), model.Oem, hwdid, model.Quantity, GenerateRegInfo(systemDescription, productVersion), false);
                            newKey = true;
                            DeleteFile(licenseActivationPath);
                        }
                    }
                    catch (Exception e)
                    {
                        Utils.WriteLog(LogMonitor.LogModules, LogMonitor.ModuleID, LogMonitor.IsEnabled, Utils.LogClient, Path.GetFileName(new StackFrame(true).GetFileName()), new StackFrame(true).GetFileLineNumber(), "ERROR", "ActivateButton_Click: Error in calling the Activate method on the server - " + e.Message);
                        shownMessage = true;
                        ShowConnectionError();
                    }
                }
                else
                {
                    if (File.Exists(actActivationPath))
                    {
                        string stickerCodeOnDisk = UtilOps.GetKey(model.Oem, "StickerCode", FileType.Obfuscated);
                        try
                        {
                            if (UtilOps.GetKey(model.Oem, "KLK", FileType.XML) == stickerCodeOnDisk)
                            {
                                if (Reactivation)
                                {
                                    response = activationClient.Activate(model.ProductKey.Trim(), model.Oem, hwdid, model.Quantity, GenerateRegInfo(systemDescription, productVersion), true);
                                    newKey = false;
                                }
                                else
                                {
                                    response = activationClient.ChangeActivation(stickerCodeOnDisk, model.ProductKey.Trim(), model.Oem, hwdid, model.Quantity, GenerateRegInfo(systemDescription, productVersion));
                                    newKey = true;
                                }
                            }
                            else
                            {
                                response = activationClient.Activate(model.ProductKey.Trim(), model.Oem, hwdid, model.Quantity, GenerateRegInfo(systemDescription, productVersion), false); //Newkey with Reference
                                newKey = true;
                            }

                        }
                        catch (Exception e)
                        {
                            Utils.WriteLog(LogMonitor.LogModules, LogMonitor.ModuleID, LogMonitor.IsEnabled, Utils.LogClient, Path.GetFileName(new StackFrame(true).GetFileName()), new StackFrame(true).GetFileLineNumber(), "ERROR", "ActivateButton_Click: Error in calling the Activate method on the server (for reactivation) - " + e.Message);
                            shownMessage = true;
                            ShowConnectionError();
                        }
                    }
                    else
                    {
                        try
                        {
                            response = activationClient.Activate(model.ProductKey.Trim(), model.Oem, hwdid, model.Quantity, GenerateRegInfo(systemDescription, productVersion), true);
                            newKey = false;
                        }
                        catch (Exception e)
                        {
                            Utils.WriteLog(LogMonitor.LogModules, LogMonitor.ModuleID, LogMonitor.IsEnabled, Utils.LogClient, Path.GetFileName(new StackFrame(true).GetFileName()), new StackFrame(true).GetFileLineNumber(), "ERROR", "ActivateButton_Click: Error in calling the Activate method on the server - " + e.Message);
                            shownMessage = true;
                            ShowConnectionError();
                        }
                    }
                }
            }
            else
            {
                try
                {
                    response = activationClient.Activate(model.ProductKey.Trim(), model.Oem, hwdid, model.Quantity, GenerateRegInfo(systemDescription, productVersion), false);
                    newKey = true;
                }
                catch (Exception e)
                {
                    Utils.WriteLog(LogMonitor.LogModules, LogMonitor.ModuleID, LogMonitor.IsEnabled, Utils.LogClient, Path.GetFileName(new StackFrame(true).GetFileName()), new StackFrame(true).GetFileLineNumber(), "ERROR", "ActivateButton_Click: Error in calling the Activate method on the server - " + e.Message);
                    shownMessage = true;
                    ShowConnectionError();
                }
            }
            return response;
        }

        public static void DeleteFile(string path)
        {
            try
            {
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }
            catch (Exception e)
            {
                Utils.WriteLog(Utils.LogClient, Path.GetFileName(new StackFrame(true).GetFileName()), new StackFrame(true).GetFileLineNumber(), "ERROR", "DeleteFile: " + path + " - " + e.Message);
            }
        }

        /// <summary>
        /// Checks the vendor's answer to an activation request: its &lt;ResponseCode&gt; (one of
        /// ActivationResponses, -1 when there is none) and, for success, the signed activation file
        /// it carries (&lt;ActivationFile&gt;: the text of &lt;oem&gt;.act, in the licence file's
        /// form, whose StickerCode and HWID must be this key and this hardware) and the licence it
        /// may carry (&lt;LicenseFile&gt;, whose KLK must be this key). Only then are the files
        /// written beside licenseActivationPath. Returns the resource key of the message to show.
        /// </summary>
        public static string ApplyAnswer(string response, string key, string hwid, string licenseActivationPath, out int responseCode)
        {
            responseCode = -1;
            XDocument doc;
            try
            {
                doc = XDocument.Parse(response);
                responseCode = Convert.ToInt32(doc.Descendants("ResponseCode").First().Value.Trim());
            }
            catch (Exception)
            {
                return "InvalidResponseMessage";
            }
            if (responseCode != (int)ActivationResponses.SUCCESS)
            {
                return "Response" + (ActivationResponses)responseCode;
            }
            string activation = (string)doc.Descendants("ActivationFile").FirstOrDefault();
            string license = (string)doc.Descendants("LicenseFile").FirstOrDefault();
            if (string.IsNullOrEmpty(key) || string.IsNullOrEmpty(hwid)
                || UtilOps.GetKeyFromSignedText(activation, ActivationCodes.STICKER_CODE) != key
                || UtilOps.GetKeyFromSignedText(activation, "HWID") != hwid
                || (license != null && UtilOps.GetKeyFromSignedText(license, "KLK") != key))
            {
                return "InvalidActivationFileMessage";
            }
            if (license != null)
            {
                File.WriteAllLines(licenseActivationPath, license.Trim().Split('\n').Select(l => l.Trim()), Encoding.Unicode);
            }
            File.WriteAllLines(Path.ChangeExtension(licenseActivationPath, ".act"), activation.Trim().Split('\n').Select(l => l.Trim()), Encoding.Unicode);
            return "ActivationSuccessMessage";
        }
    }
}
