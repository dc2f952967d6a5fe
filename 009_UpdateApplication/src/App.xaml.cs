using System;
using System.Linq;
using System.Windows;
using Ops;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;
using System.IO;
using System.Diagnostics;
using System.Runtime.InteropServices;
using UpdateApplication.Properties;
using System.Windows.Controls;

namespace UpdateApplication
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        [DllImport("user32")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        private string oemID;

        protected override void OnStartup(StartupEventArgs e)
        {
            string newArgs = String.Empty;

            foreach (string arg in e.Args)
            {
                newArgs += arg + " ";
            }

            newArgs = newArgs.TrimEnd();

            foreach (string subArg in newArgs.Split('/'))
            {
                var keyValue = subArg.Trim().Split('=');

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

            base.OnStartup(e);
        }

        public static bool forceUpdate = false;
        private bool silentRun = false;

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            if (oemID != null)
            {
                SingleClient client = new SingleClient(oemID + "UpdateApplication");

                if (!client.existingClient)
                {
                    var ccu = GetCTMInfo(oemID, "CCU");

                    if (ccu != null && ccu.Equals("1"))
                    {
                        if (forceUpdate)
                        {
                            if (!OpenUpdateApp(oemID, client, true))
                            {
                                client.releaseMutex();
                                Shutdown();
                                return;
                            }
                        }
                        else
                        {
                            string oemPath = @"SOFTWARE\Prilaria\novaPDF 8\" + oemID;

                            RegistryKey oemKey = Registry.CurrentUser.OpenSubKey(oemPath);

                            string automatic = "1";
                            string updateInterval = "W";
                            string updateDate = null;

                            bool setAutomatic = false;
                            bool setInterval = false;

                            if (oemKey != null)
                            {
                                try
                                {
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
                                    updateDate = oemKey.GetValue("UpdateDate").ToString();
                                }
                                catch (Exception)
                                {

                                }
                            }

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

                            if (oemKey == null || (oemKey != null && automatic.Trim().Equals("1")))
                            {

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
                                        oldDate = Convert.ToDateTime(updateDate);
                                    }
                                    catch (Exception)
                                    {
                                        dateConvert = false;
                                    }

                                    if (dateConvert && oldDate != DateTime.MinValue)
                                    {
                                        if (oldDate.AddDays(intervalDays).CompareTo(
                                            DateTime.Now) <= 0)
                                        {
                                            if (!OpenUpdateApp(oemID, client, true))
                                            {
                                                client.releaseMutex();
                                                Shutdown();
                                                return;
                                            }
                                        }
                                        else
                                        {
                                            client.releaseMutex();
                                            Shutdown();
                                            return;
                                        }

                                    }
                                    else
                                    {
                                        if (!OpenUpdateApp(oemID, client, true))
                                        {
                                            client.releaseMutex();
                                            Shutdown();
                                            return;
                                        }
                                    }
                                }
                                else
                                {
                                    if (!OpenUpdateApp(oemID, client, true))
                                    {
                                        client.releaseMutex();
                                        Shutdown();
                                        return;
                                    }
                                }
                            }
                            else
                            {
                                client.releaseMutex();
                                Shutdown();
                                return;
                            }
                        }
                    }
                    else
                    {
                        client.releaseMutex();
                        Shutdown();
                        return;
                    }
                }
                else
                {
                    Process[] runningUp = Process.GetProcessesByName("UpdateApplication");

                    if (runningUp.Length > 0)
                    {
                        SetForegroundWindow(runningUp[0].MainWindowHandle);
                    }

                    Shutdown();
                    return;
                }
            }
            else
            {
                Shutdown();
            }
        }

        private bool OpenUpdateApp(string oemID, SingleClient client, bool checkUpdate)
        {
            MainWindow mainWindow = new MainWindow(client, oemID, silentRun);
            mainWindow.Title = GetCTMInfo(oemID, "CPN") + " 8 " + mainWindow.Title;

            if (forceUpdate || mainWindow.showWindow || mainWindow.mustShowNews)
            {
                if (mainWindow.mustShowNews)
                {
                    string oemPath = @"SOFTWARE\Prilaria\novaPDF 8\" + oemID;

                    RegistryKey oemKey = Registry.CurrentUser.OpenSubKey(oemPath, true);

                    if (oemKey != null)
                    {
                        try
                        {
                            oemKey.SetValue("LastMustShowDate", mainWindow.lastMustShow, RegistryValueKind.String);
                        }
                        catch (Exception)
                        {

                        }

                    }
                }

                mainWindow.Show();

                try
                {
                    Microsoft.WindowsAPICodePack.Taskbar.TaskbarManager.Instance.SetApplicationIdForSpecificWindow(
                    new System.Windows.Interop.WindowInteropHelper(mainWindow).Handle, oemID);
                }
                catch
                {

                }


                mainWindow.Update(checkUpdate);
                return true;
            }
            else
            {
                mainWindow.Update(checkUpdate);
                return false;
            }
        }

        private string GetCTMInfo(string eomID, string info)
        {
            string result = null;
            string filePath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) +
                @"\Softland\novaPDF 8\" + eomID + @"\" + eomID + @".ctm";

            if (File.Exists(filePath))
            {
                string text = File.ReadAllText(filePath, Encoding.Unicode);

                if (text.StartsWith("NCTM#") && text.StartsWith("NCTM#01"))
                {
                    text = CryptUtil.NovaCryptUtil.DecryptString(text.Substring(7), "<CTM_DECRYPTION_KEY>");
                    string[] splitedTemp = text.Split('\n');

                    foreach (string temp in splitedTemp)
                    {
                        if (temp.Contains('='))
                        {
                            int index = temp.IndexOf("=");
                            string var = temp.Substring(0, index).Trim().Replace("\r", "").Replace("\n", "");
                            string val = temp.Substring(index + 1, temp.Length - index - 1).Trim().Replace("\r", "").Replace("\n", "");

                            if (var.Equals(info.Trim()))
                            {
                                return val;
                            }
                        }
                    }
                }
            }

            return result;
        }

    }
}
