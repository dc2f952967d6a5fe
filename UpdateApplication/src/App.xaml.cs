/*
 * Runs the update check for the OEM given on the command line. A second instance for the same OEM
 * only brings the running one forward. A first instance asks UpdateRules whether a check is due,
 * and OpenUpdateApp runs the check before deciding to show the window. Each path that ends without
 * a shown window shuts the application down.
 */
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
            // base.OnStartup raises the Startup event, so parsing first makes oemID and both flags
            // ready for its handlers.
            UpdateRules.ParseArgs(e.Args, ref oemID, ref forceUpdate, ref silentRun);

            base.OnStartup(e);
        }

        public static bool forceUpdate = false;
        private bool silentRun = false;

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            if (oemID != null)
            {
                // The instance name joins the OEM id and a fixed suffix, so only a second run for
                // the same OEM counts as existing.
                SingleClient client = new SingleClient(oemID + "UpdateApplication");

                if (!client.existingClient)
                {
                    // When no check is due, OpenUpdateApp is never called. In either failing case
                    // the instance lock is released before shutting down.
                    if (!UpdateRules.CheckDue(oemID, forceUpdate) || !OpenUpdateApp(oemID, client, true))
                    {
                        client.releaseMutex();
                        Shutdown();
                        return;
                    }
                }
                else
                {
                    // Only processes named UpdateApplication, other than this one, are candidates,
                    // and the first of them is brought to the foreground.
                    Process[] runningUp = Process.GetProcessesByName("UpdateApplication").Where(p => p.Id != Process.GetCurrentProcess().Id).ToArray();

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
            mainWindow.Title = UpdateRules.GetCTMInfo(oemID, "CPN") + " 8 " + mainWindow.Title;
            mainWindow.Update(checkUpdate);

            // Update has already run, so showWindow and mustShowNews reflect the loaded changelog.
            // forceUpdate shows the window even when neither flag is set.
            if (forceUpdate || mainWindow.showWindow || mainWindow.mustShowNews)
            {
                if (mainWindow.mustShowNews)
                {
                    // LoadXML compares news dates with this stored value, so storing the newest
                    // must-show date makes later runs flag only newer must-show news. Write
                    // failures are ignored.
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

                // This is called after Show because the upgrade offer is owned by this window.
                mainWindow.ShowUpgradeWindow();
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
