/*
 * Handles the main window's option and help menus, context-sensitive help, the export dialog, a
 * hook for custom window messages, and the printer's active-profile state. The active profile
 * comes first from printer-level settings found through a GUID stored in the printer's driver
 * data. When that yields none, it comes from a per-user registry value. The resulting
 * ActiveProfileID and the InvisibleProfiles list on the view model decide whether ActiveButton and
 * ShowSelectProfilesCheck are enabled. The message hook is installed in OnSourceInitialized, and
 * the profile-change message re-runs SetActiveProfile followed by EnableActiveButton.
 * GetImageWatermark renders a watermark preview by hosting the caller's preset in a fresh
 * component, changing the preset for a while and restoring it before returning.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.ServiceModel;
using System.Reflection;
using System.Diagnostics;
using System.Runtime.InteropServices;

using Microsoft.Win32;

using WAFramework;
using NovaPDFComponent.ImageWatermarksComponentNamespace;

using NovaPDFUtils;
using NovaPDFUtils.NovaCustomControls;

using Ops;

using ServiceClient;
using ServiceClient.WAFService;
using System.Security;
using Preset = WAFramework.Preset;

namespace ProfileManager
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, Telemetry.IAppData
    {
        /// <summary>
        /// Builds a preview Image for an image watermark preset in a new ImageWatermarksComponent.
        /// The caller's preset object is changed while this runs: its ImageFile may be replaced and
        /// is then restored. The result is null when GetPreview fails before returning an image.
        /// </summary>
        private Image GetImageWatermark(ImageWatermarksPreset imagePreset)
        {
            // tempImage records that the default image was substituted, so the caller's original
            // null or empty ImageFile can be put back at the end.
            bool tempImage = false;
            string oldImageFile = null;
           
            //if there is no file we should use the default one
            if (null == imagePreset.ImageFile || imagePreset.ImageFile.Length == 0)
            {
                Utils.WriteLog(Utils.LogClient, Path.GetFileName(new StackFrame(true).GetFileName()), new StackFrame(true).GetFileLineNumber(), "INFO", "GetImageWatermark: use default image");
                oldImageFile = imagePreset.ImageFile;
                imagePreset.ImageFile = App.FilesPath + "\\DefaultFiles\\default.png";
                tempImage = true;
            }

            // The last backslash splits folder from file name. For "\\srv\share\a.png" the folder
            // "\\srv\share" is passed to ConnectToServer. With no backslash i is -1 and no
            // connection is made.
            int i = imagePreset.ImageFile.LastIndexOf("\\");

            if (imagePreset.Location == NovaUtil.LocationType.Server && i >= 0)
            {
                Utils.WriteLog(Utils.LogClient, Path.GetFileName(new StackFrame(true).GetFileName()), new StackFrame(true).GetFileLineNumber(), "INFO", "GetImageWatermark: connecting to server");
                LayoutEditor.LayoutEditorControl.ConnectToServer(imagePreset.ImageFile.Substring(0, i), imagePreset.UserName, imagePreset.Password);
            }

            Utils.WriteLog(Utils.LogClient, Path.GetFileName(new StackFrame(true).GetFileName()), new StackFrame(true).GetFileLineNumber(), "INFO", "GetImageWatermark: before creating imageComponent");
            ImageWatermarksComponent imageComponent = new ImageWatermarksComponent();
            imageComponent.InitView();
            // Subscribing the new component and then raising OnValuesUpdated pushes the current
            // global values into it before the preset is applied.
            WafGlobalInformation.Instance.ValuesUpdated += new WafGlobalEventHandler(imageComponent.GlobalInformationUpdated);
            WafGlobalInformation.Instance.OnValuesUpdated();
            Utils.WriteLog(Utils.LogClient, Path.GetFileName(new StackFrame(true).GetFileName()), new StackFrame(true).GetFileLineNumber(), "INFO", "GetImageWatermark: after imageComponent initView");

            // The preset is added to the component's list before it is made current. An exception
            // from setting CurrentPreset is swallowed, so the preview is still attempted.
            imageComponent.Presets.Add(imagePreset);
            try
            {
                imageComponent.CurrentPreset = imagePreset;
            }
            catch(Exception)
            {
                //do nothing
            }
                      
            Utils.WriteLog(Utils.LogClient, Path.GetFileName(new StackFrame(true).GetFileName()), new StackFrame(true).GetFileLineNumber(), "INFO", "GetImageWatermark: getting image preview");
            Image preview = null;
            try
            {
                // If GetPreview returns something other than an Image, or the image has no Source,
                // the lines below throw. The catch only logs, so the method returns whatever
                // preview holds at that point, possibly null or an unsized Image.
                preview = imageComponent.GetPreview(-1, -1) as Image;

                preview.Height = preview.Source.Height;
                preview.Width = preview.Source.Width;
            }
            catch (Exception ex)
            {
                Utils.WriteLog(Utils.LogClient, Path.GetFileName(new StackFrame(true).GetFileName()), new StackFrame(true).GetFileLineNumber(), "INFO", "GetImageWatermark: Error getting image preview - " + ex.Message);
            }

            // Restores the caller's original ImageFile so the substituted default path never leaks
            // back into the preset.
            if (tempImage)
            {
                imagePreset.ImageFile = oldImageFile;
            }

            // Runs for every server-located preset and passes ImageFile after the restore above,
            // that is the caller's original value rather than the folder used to connect.
            if (imagePreset.Location == NovaUtil.LocationType.Server)
            {
                Utils.WriteLog(Utils.LogClient, Path.GetFileName(new StackFrame(true).GetFileName()), new StackFrame(true).GetFileLineNumber(), "INFO", "GetImageWatermark: disconnecting from server");
                LayoutEditor.LayoutEditorControl.DisconnectFromServer(imagePreset.ImageFile);
            }

            return preview;
        }

        /// <summary>
        /// Picks the help topic ID for the current view. Open About, Import and Export windows are
        /// checked in that order and win over the tab. Otherwise the tab index of the current
        /// state's component view decides. Tab 0 is further split by the selected profile sub-tab.
        /// </summary>
        private int GetHelpContext()
        {
            if(AboutWindow.IsOpened)
            {
                return 1529;
            }

            if (ImportProfilesWindow.IsOpened)
            {
                return 1558;
            }

            if (ExportProfilesWindow.IsOpened)
            {
                return 1777;
            }
            
            int tabIndex = NovaUtil.Instance.Views[NovaStateMachine.Instance.CurrentState.Component].TabIndex;

            switch(tabIndex)
            {
                case 0:
                    // Example: main tab 0 with ProfileTabControl.SelectedIndex 3 returns 8. A
                    // sub-tab index outside 0 to 8 reaches the break below.
                    switch (ManageProfilePages.ProfileTabControl.SelectedIndex)
                    {
                    case 0:
                        return 1480;
                    case 1:
                        return 10;
                    case 2:
                        return 9;
                    case 3:
                        return 8;
                    case 4:
                        return 26;
                    case 5:
                        return 11;
                    case 6:
                        return 1478;
                    case 7:
                        return 1479;
                    case 8:
                        return 1494;
                    }
                    // Falls out of the outer switch to the -1 return, the same as an unknown tab
                    // index.
                    break;
                case 1:
                    return 1484;
                case 2:
                    return 19;
                case 3:
                    return 1485;
                case 4:
                    return 1678;
                case 5:
                    return 27;
                case 6:
                    return 40;
                case 7:
                    return 1489;
                case 8:
                    return 1490;
                case 9:
                    return 42;
                case 10:
                    return 41;
                case 11:
                    return 44;
                case 12:
                    return 1300;
                case 13:
                    return 1481;
                case 14:
                    return 1491;
                case 15:
                    return 1327;
                case 16:
                    return 45;
                case 17:
                    return 1483;
                case 18:
                    return 1679;  
                case 19:
                    return 1680;
                case 20:
                    return 1681;
                case 21:
                    return 1682;
                case 22:
                    return 1677;
                case 23:
                    return 1683;
                case 24:
                    return 1684;
                case 25:
                    return 1713;
                case 26:
                    return 1674;
                case 27:
                    return 1676;
            }

            // -1 means no context. HelpOption_Click treats any value of 0 or less as "use the
            // general topic".
            return -1;
        }
        
        /// <summary>
        /// Opens the compiled help file at the topic for the current view.
        /// </summary>
        private void HelpOption_Click(object sender, RoutedEventArgs e)
        {
            string HelpFile = String.Empty;

            // Remote and local paths are joined differently. With FilesPath "P" and OEMID "X",
            // remote gives "P\X.chm" while local gives "PX\X.chm", so local mode relies on
            // FilesPath already ending in a separator.
            if (App.Remote == true)
            {
                HelpFile = App.FilesPath + @"\" + App.OEMID + ".chm";
            }
            else
            {
                HelpFile = App.FilesPath + App.OEMID + @"\" + App.OEMID + ".chm";
            }

            int context = GetHelpContext();
            // Example: context 1484 gives "1484", while -1 falls back to HelpConstants.general.
            // The string is passed as a TopicId with no parent control.
            string helpContext = context > 0 ? context.ToString() : HelpConstants.general.ToString();
            System.Windows.Forms.Help.ShowHelp(null, HelpFile, System.Windows.Forms.HelpNavigator.TopicId, helpContext);
        }
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }

        /// <summary>
        /// Opens OptionsMenu under the button while the toggle is checked and closes it when
        /// unchecked. IsChecked is cast straight to bool, so the toggle is expected to be
        /// two-state. The context-menu handlers are registered each time the menu opens.
        /// </summary>
        private void ToggleButton_Click(object sender, RoutedEventArgs e)
        {
            if((bool)(sender as ToggleButton).IsChecked)
            {
                OptionsMenu.PlacementTarget = sender as UIElement;
                OptionsMenu.IsOpen = true;
                controlsManagement.AddContextMenuEventHandler(OptionsMenu, null, false);
            }
            else
            {
                OptionsMenu.IsOpen = false;
            }
        }

        /// <summary>
        /// Setting IsChecked in code does not raise Click, so this only resets the toggle. The menu
        /// closes by its own means.
        /// </summary>
        private void OptionsMenu_MouseLeave(object sender, MouseEventArgs e)
        {
            OptionsButton.IsChecked = false;
        }

        /// <summary>
        /// Same open and close pattern as ToggleButton_Click, applied to HelpMenu and the help
        /// toggle.
        /// </summary>
        private void HelpButton_Click(object sender, RoutedEventArgs e)
        {
            if ((bool)(sender as ToggleButton).IsChecked)
            {
                HelpMenu.PlacementTarget = sender as UIElement;
                HelpMenu.IsOpen = true;
                controlsManagement.AddContextMenuEventHandler(HelpMenu, null, false);
            }
            else
            {
                HelpMenu.IsOpen = false;
            }
        }

        /// <summary>
        /// Only unchecks the help toggle, as OptionsMenu_MouseLeave does for the options toggle.
        /// </summary>
        private void HelpMenu_MouseLeave(object sender, MouseEventArgs e)
        {
            HelpButton.IsChecked = false;
        }

        /// <summary>
        /// Shows the export dialog modally, owned by this window, with window event handlers
        /// attached before it opens.
        /// </summary>
        private void ExportProfilesButton_Click(object sender, RoutedEventArgs e)
        {
            ExportProfilesWindow exp = new ExportProfilesWindow(Icon);
            exp.Owner = this;

            controlsManagement.AddWindowEventHandlers(exp, false);

            bool? result = exp.ShowDialog();
            // A dialog result of true goes to SaveHandler. Both false and null, such as closing
            // the window, go to CancelHandler.
            if (result == true)
            {
                controlsManagement.SaveHandler.Save(exp);
            }
            else
            {
                controlsManagement.CancelHandler.Cancel(exp);
            }
        }

        /// <summary>
        /// OnSourceInitialized is the first point where the window's HwndSource exists, so the hook
        /// is added here to see every message sent to this window.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            var source = PresentationSource.FromVisual(this) as HwndSource;
            source.AddHook(WndProc);
        }

        /// <summary>
        /// Reacts to custom window messages. It always returns IntPtr.Zero and never sets handled,
        /// so every message still reaches default processing.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_LICENSE_CHANGED
                || msg == WM_LANGUAGE_CHANGED)
            {
                // The CancelEventArgs is created fresh and its result is not inspected, so
                // shutdown follows whatever the save attempt decides. The 3-second sleep blocks
                // the UI thread before the same executable is restarted with the original command
                // line.
                TrySaveBeforeClosing(false, new System.ComponentModel.CancelEventArgs());
                // if the change is from remote server, give server time to clean registries
                System.Threading.Thread.Sleep(3000);
                Process.Start(Application.ResourceAssembly.Location, App.commandLine);
                Application.Current.Shutdown();
            }
            else if (msg == WM_LICENSE_DEACTIVATED)
            {
                // Deactivation saves and shuts down without restarting.
                TrySaveBeforeClosing(false, new System.ComponentModel.CancelEventArgs());
                Application.Current.Shutdown();
            }
            // This is a separate if chain, so it is evaluated even after the license and language
            // branches above run.
            if(msg == NovaUtil.WM_PROFILE_ACTIVE_CHANGED)
            {
                SetActiveProfile();
                EnableActiveButton();
            }
            else if (msg == WM_SEND_TELEMETRY)
            {
                //Telemetry enabled remote
                if ((int)wParam == 1)
                {
                    //add event handlers and send AppExec
                    controlsManagement.AddWindowEventHandlers(this, true);                    
                }

                // Only a wParam of exactly 1 enables sending, and any other value disables it.
                // Event handlers are added only on enable and are not removed here.
                controlsManagement.SetSendingFlag((int)wParam == 1);  
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Sets the active profile from list as local active profile
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ActiveButton_Click(object sender, RoutedEventArgs e)
        {
            // Printer-level settings are found through the GUID stored on the printer named by
            // App.RemotePrinterName.
            PrinterProfilesData printerActiveProfileData = NovaUtil.GetPrinterActiveProfileData(GetPrinterGUID(App.RemotePrinterName));

            // A non-null sender, which is a real click, is blocked whenever the printer enforces
            // an active profile. Calling with a null sender skips this check.
            if (sender != null && printerActiveProfileData != null && !String.IsNullOrEmpty(printerActiveProfileData.ActiveProfile))
            {
                MessageBoxWindow mb = new MessageBoxWindow(MessageBoxWindow.MessageType.Warning, MessageBoxWindow.BoxType.OkOnly);
                mb.MessageCaption = App._resources["MainWindowTitle"].ToString();
                mb.MessageText = App._resources["ActiveProfileNotAllowed"] as string;
                mb.Owner = this;
                mb.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                mb.Icon = Icon;
                mb.ShowDialog();
            }
            else
            {
                // Requires a selected Preset. Its Id is wrapped in braces, for example
                // "{0f8e...}", before being stored. The button is then disabled because the
                // selection is now the active profile.
                NovaUtil.ReplaceLocalActiveProfile("{" + (PresetListBox.SelectedItem as Preset).Id + "}");
                SetActiveProfile();
                NovaUtil.Instance.BroadcastChangedActiveMessage();
                ActiveButton.IsEnabled = false;
            }
        }

  
        /// <summary>
        /// Reads the printer's "nvUID" driver value into a 100-byte buffer, which holds 50 UTF-16
        /// characters, enough for a 38-character braced GUID. The value is decoded as UTF-16 and
        /// trailing nulls are trimmed. The first and last characters are then stripped, so "{A-B}"
        /// becomes "A-B". The results of OpenPrinter and GetPrinterData are not checked. If fewer
        /// than two characters were read, Substring throws to the caller.
        /// </summary>
        public string GetPrinterGUID(string printerName)
        {
            IntPtr hPrinter;
            NovaUtil.PrinterUtils.OpenPrinter(printerName, out hPrinter, IntPtr.Zero);

            uint pdwType;
            byte[] buffer = new byte[100];
            uint len;
            NovaUtil.PrinterUtils.GetPrinterData(hPrinter, "nvUID", out pdwType, buffer, 100, out len);

            string testString = System.Text.Encoding.Unicode.GetString(buffer);
            testString = testString.TrimEnd('\0');
            NovaUtil.PrinterUtils.ClosePrinter(hPrinter);

            return testString.Substring(1, testString.Length - 2);
        }
        
        /// <summary>
        /// Recomputes whether the selected preset can be made active. The hint tooltip is shown
        /// only when the printer's own settings cause the disable.
        /// </summary>
        public void EnableActiveButton()
        {
            bool changePreset = false;
            PrinterProfilesData printerActiveProfileData = NovaUtil.GetPrinterActiveProfileData(GetPrinterGUID(App.RemotePrinterName));

            // An enforced printer-level active profile, or AllowPrivateProfiles set to false,
            // disables the button no matter what is selected.
            if (printerActiveProfileData != null && (!String.IsNullOrEmpty(printerActiveProfileData.ActiveProfile) ||
                printerActiveProfileData.AllowPrivateProfiles == false))
            {
                ActiveButton.IsEnabled = false;
                changePreset = true;
            }
            else if (PresetListBox.SelectedItems != null && PresetListBox.SelectedItems.Count > 0)
            {
                Preset selectedPreset = ((Preset)PresetListBox.SelectedItems[0]);
                // Both GUID strings are lowercased before comparing. InvisibleProfiles.Contains
                // compares against Id.ToString() as it stands, so entries must use the same text
                // format.
                if (selectedPreset.Id.ToString().ToLower().Equals((DataContext as MainWindowViewModel).ActiveProfileID.ToString().ToLower())
                    || (DataContext as MainWindowViewModel).InvisibleProfiles.Contains(selectedPreset.Id.ToString()))
                {
                    ActiveButton.IsEnabled = false;
                }
                else
                {
                    ActiveButton.IsEnabled = true;
                }
            }
            else
            {
                ActiveButton.IsEnabled = false;
            }

            // A missing resource key makes ToString throw. That failure is swallowed so the
            // enabled state already set is kept.
            try
            {
                if(!ActiveButton.IsEnabled && changePreset == true)
                {
                    ActiveButton.ToolTip = App._resources["ShowSelectHint"].ToString();
                }
                else
                {
                    ActiveButton.ToolTip = null;
                }

            }
            catch { }
        }

        /// <summary>
        /// Sets ActiveProfileID on the view model. A printer-enforced profile wins and locks the
        /// checkbox. Otherwise the per-user registry value is used, and the checkbox is enabled
        /// unless the printer shows the select dialog without allowing it to be hidden.
        /// </summary>
        public void SetActiveProfile()
        {
            try
            {
                PrinterProfilesData printerActiveProfileData = NovaUtil.GetPrinterActiveProfileData(GetPrinterGUID(App.RemotePrinterName));

                // Guid.Parse throws on malformed text. In this branch it is caught only by the
                // outer handler, which skips the tooltip update.
                if (printerActiveProfileData != null && !String.IsNullOrEmpty(printerActiveProfileData.ActiveProfile))
                {
                    (this.DataContext as MainWindowViewModel).ActiveProfileID = Guid.Parse(printerActiveProfileData.ActiveProfile);
                    ShowSelectProfilesCheck.IsEnabled = false;
                }
                else
                {
                    // The key path embeds the entry assembly's major version and OEMID, with
                    // backslashes in the printer name turned into commas. For example "\\srv\P"
                    // becomes ",,srv,P".
                    String keyName = @"SOFTWARE\Prilaria\novaPDF " + Assembly.GetEntryAssembly().GetName().Version.Major + @"\" + App.OEMID + @"\" + App.RemotePrinterName.Replace('\\', ',');

                    // Opens the registry key for the current user
                    RegistryKey k = Registry.CurrentUser.OpenSubKey(keyName);

                    // A missing key yields Guid.Empty. A missing value makes GetValue return null,
                    // so ToString throws and is logged, and ActiveProfileID keeps its previous
                    // value.
                    try
                    {
                        // Get the 'ActiveProfileGUID' key value
                        string activeProfile = k != null ? k.GetValue("ActiveProfileGUID").ToString() : null;

                        if (!String.IsNullOrEmpty(activeProfile))
                        {
                            (this.DataContext as MainWindowViewModel).ActiveProfileID =  Guid.Parse(activeProfile);
                        }
                        else
                        {
                            (this.DataContext as MainWindowViewModel).ActiveProfileID = Guid.Empty;
                        }
                    }
                    catch(Exception ex)
                    {
                        Utils.WriteLog(Utils.LogClient, Path.GetFileName(new StackFrame(true).GetFileName()), new StackFrame(true).GetFileLineNumber(), "INFO", "SetActiveProfile: cannot read ActiveProfileGUID key - " + ex.Message);
                    }

                    // Example: with ShowSelectProfile true and AllowHideDialog false, the checkbox
                    // is disabled. With no printer data, it is enabled.
                    if (printerActiveProfileData == null
                        || printerActiveProfileData.ShowSelectProfile == false
                        || (printerActiveProfileData.ShowSelectProfile == true && printerActiveProfileData.AllowHideDialog == true))
                    {
                        ShowSelectProfilesCheck.IsEnabled = true;
                    }
                    else
                    {
                        ShowSelectProfilesCheck.IsEnabled = false;
                    }
                }

                try
                {
                    if (!ShowSelectProfilesCheck.IsEnabled)
                    {
                        ShowSelectProfilesCheck.ToolTip = App._resources["ShowSelectHint"].ToString();
                    }
                    else
                    {
                        ShowSelectProfilesCheck.ToolTip = null;
                    }

                }
                catch(Exception ex)
                {
                    Utils.WriteLog(Utils.LogClient, Path.GetFileName(new StackFrame(true).GetFileName()), new StackFrame(true).GetFileLineNumber(), "ERROR", "RefreshPresetList: " + ex.Message);
                }
            }
            catch (Exception ex)
            {
                Utils.WriteLog(Utils.LogClient, Path.GetFileName(new StackFrame(true).GetFileName()), new StackFrame(true).GetFileLineNumber(), "ERROR", "SetActiveProfile: Error - " + ex.Message);
            }
        }
        
        /// <summary>
        /// ActiveButton is shown only while the tab named "ProfileTab" is selected. The previous
        /// IsAppLoading value is restored afterwards rather than forced to false.
        /// </summary>
        private void ManagementTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            //avoid RefreshDataContext() from ManageManagers.cs
            bool wasAppLoading = IsAppLoading;
            IsAppLoading = true;

            if (((sender as System.Windows.Controls.TabControl).SelectedItem as TabItem).Name == "ProfileTab")
            {
                ActiveButton.Visibility = Visibility.Visible;
            }
            else
            {
                ActiveButton.Visibility = Visibility.Collapsed;
            }

            IsAppLoading = wasAppLoading;
        }

        /// <summary>
        /// Saves the view model's ShowSelectProfiles as the string "1" or "0" under the same
        /// per-user key, opened for writing. If the key does not exist, OpenSubKey returns null and
        /// the write throws and is logged. The key is not created.
        /// </summary>
        private void ShowSelectProfilesCheck_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                String keyName = @"SOFTWARE\Prilaria\novaPDF " + Assembly.GetEntryAssembly().GetName().Version.Major + @"\" + App.OEMID + @"\" + App.RemotePrinterName.Replace('\\', ',');

                // Opens the registry key for the current user
                RegistryKey k = Registry.CurrentUser.OpenSubKey(keyName, true);

                k.SetValue("ShowSelectProfileDialog", (this.DataContext as MainWindowViewModel).ShowSelectProfiles == true ? "1" : "0", RegistryValueKind.String);
                k.Close();
            }
            catch (Exception ex)
            {
                Utils.WriteLog(Utils.LogClient, Path.GetFileName(new StackFrame(true).GetFileName()), new StackFrame(true).GetFileLineNumber(), "INFO", "ShowSelectProfilesCheck_Click: cannot set ShowSelectProfileDialog key - " + ex.Message);
            }
        }

        /// <summary>
        /// Reverse of ShowSelectProfilesCheck_Click. "1" gives true, any other non-empty text gives
        /// false, and an empty string leaves the current value. A missing key or value throws, and
        /// the catch sets the flag to false.
        /// </summary>
        public void GetShowSelectProfileDialog()
        {
            try
            {
                String keyName = @"SOFTWARE\Prilaria\novaPDF " + Assembly.GetEntryAssembly().GetName().Version.Major + @"\" + App.OEMID + @"\" + App.RemotePrinterName.Replace('\\', ',');

                // Opens the registry key for the current user
                RegistryKey k = Registry.CurrentUser.OpenSubKey(keyName);

                string showSelecteDialog = k.GetValue("ShowSelectProfileDialog").ToString();

                if (!String.IsNullOrEmpty(showSelecteDialog))
                {
                    (this.DataContext as MainWindowViewModel).ShowSelectProfiles = (showSelecteDialog == "1");
                }
                k.Close();
            }
            catch (Exception ex)
            {
                Utils.WriteLog(Utils.LogClient, Path.GetFileName(new StackFrame(true).GetFileName()), new StackFrame(true).GetFileLineNumber(), "INFO", "ShowSelectProfilesCheck_Click: cannot set ShowSelectProfileDialog key - " + ex.Message);
                (this.DataContext as MainWindowViewModel).ShowSelectProfiles = false;
            }
        }

        /// <summary>
        /// Appends the ProfileGuid of each entry whose IsVisible is false. The list is not cleared
        /// first, so repeated calls add the same GUIDs again.
        /// </summary>
        public void GetInvisibleProfiles()
        {
            try
            {
                Collection<PrinterInfo> collection = NovaUtil.GetInvisibleProfiles();

                foreach(PrinterInfo pi in collection)
                {
                    if (!pi.IsVisible)
                    {
                        (this.DataContext as MainWindowViewModel).InvisibleProfiles.Add(pi.ProfileGuid);
                    }
                }                
            }
            catch (Exception ex)
            {
                Utils.WriteLog(Utils.LogClient, Path.GetFileName(new StackFrame(true).GetFileName()), new StackFrame(true).GetFileLineNumber(), "ERROR", "GetInvisibleProfiles: Error - " + ex.Message);
            }
        }

        /// <summary>
        /// Registers handlers for a context menu. On the "Actions" tab it passes the selected
        /// preset's Id with the flag true. On other tabs it passes the current component's root
        /// GUID with the flag false. With no selection the id is null in both cases.
        /// </summary>
        public void AddContextMenuHandler(object sender, ContextMenu contextMenu)
        {
            if ((ManagementTabControl.SelectedItem as TabItem).Name == "Actions")
            {
                controlsManagement.AddContextMenuEventHandler(contextMenu, (PresetListBox.SelectedItems != null && PresetListBox.SelectedItems.Count > 0) ? (PresetListBox.SelectedItems[0] as Preset).Id.ToString() : null, true);
            }
            else
            {
                controlsManagement.AddContextMenuEventHandler(contextMenu, (PresetListBox.SelectedItems != null && PresetListBox.SelectedItems.Count > 0) ?
                    NovaUtil.Instance.Views[NovaStateMachine.Instance.CurrentState.Component].GuiHandler.RootComponent.GUID.ToString() : null, false);
            }
        }
    }
}
