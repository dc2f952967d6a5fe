/*
 * Saves the preset selected in the main window's list. SaveButton_Click first commits the layout
 * editor's pending state, then calls SavePreset, and only broadcasts and runs the save handler if
 * SavePreset reports success through its out flag. SavePreset validates the preset and asks for a
 * name when one is required. In admin mode it reconciles public and private presets, writes the
 * preset, and may make a newly added profile the printer's active one. The state shared across
 * these steps is the list selection, the component views held by NovaUtil.Instance, and the
 * _addedNew and _changed flags. CheckDefaultFile turns bare file names into paths under a shared
 * default-files folder.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using LayoutEditor;
using NovaPDFUtils.NovaCustomControls;
using Path = System.IO.Path;
using Application = System.Windows.Application;
using Preset = WAFramework.Preset;
using WAFramework;
using Telemetry;
using System.Reflection;
using Microsoft.Win32;
using NovaPDFUtils;
using System.ServiceModel;
using ServiceClient.WAFService;
using System.ServiceModel.Description;
using System.Linq;
using NovaPDFComponent;
using NovaPDFComponent.NovaProfileComponentNamespace;
using NovaPDFComponent.ImageWatermarksComponentNamespace;
using NovaPDFComponent.SignaturesComponentNamespace;
using NovaPDFComponent.OverlaysComponentNamespace;

namespace ProfileManager
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, IAppData
    {
        /// <summary>
        /// A file name with no backslash counts as a bare name. It gets the prefix
        /// CommonApplicationData\&lt;company&gt;\&lt;product&gt; &lt;entry assembly major
        /// version&gt;\&lt;OEMID&gt;\DefaultFiles\, so "logo.png" with major version 11 ends as
        /// ...\&lt;product&gt; 11\&lt;OEMID&gt;\DefaultFiles\logo.png. Only the first branch whose
        /// preset type matches runs. For image watermarks the built path goes to the current
        /// component's ImageFileView, not to the preset; the other two types write it back into the
        /// preset itself.
        /// </summary>
        private void CheckDefaultFile(Preset selectedPreset)
        {
            if (selectedPreset is ImageWatermarksPreset && !(selectedPreset as ImageWatermarksPreset).ImageFile.Contains("\\"))
            {
                (NovaUtil.Instance.Views[NovaStateMachine.Instance.CurrentState.Component].GuiHandler.RootComponent as ImageWatermarksComponent).ImageFileView = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData) + @"\" + Ops.Constants.COMPANY + @"\novaPDF " + System.Reflection.Assembly.GetEntryAssembly().GetName().Version.Major + @"\" + App.OEMID + @"\DefaultFiles\" + (selectedPreset as ImageWatermarksPreset).ImageFile;
            }
            else if (selectedPreset is SignaturesPreset && !(selectedPreset as SignaturesPreset).ImageFileName.Contains("\\"))
            {
                (selectedPreset as SignaturesPreset).ImageFileName = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData) + @"\" + Ops.Constants.COMPANY + @"\novaPDF " + System.Reflection.Assembly.GetEntryAssembly().GetName().Version.Major + @"\" + App.OEMID + @"\DefaultFiles\" + (selectedPreset as SignaturesPreset).ImageFileName;
            }
            else if (selectedPreset is OverlaysPreset && !(selectedPreset as OverlaysPreset).OverlayFile.Contains("\\"))
            {
                (selectedPreset as OverlaysPreset).OverlayFile = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData) + @"\" + Ops.Constants.COMPANY + @"\novaPDF " + System.Reflection.Assembly.GetEntryAssembly().GetName().Version.Major + @"\" + App.OEMID + @"\DefaultFiles\" + ((selectedPreset as OverlaysPreset).OverlayFile);
            }
        }


        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            // Marks the editor operation as a modification and flushes layout transforms and
            // z-order before the preset is read, so the saved preset reflects what the editor
            // currently shows.
            LayoutEditorControl.Operation = OperationType.Modify;

            LayoutEditorControl.SaveTransformsForLayouts.SaveTransforms();

            LayoutEditorControl.CheckZIndexesEvent.CheckZIndexes();
            Preset selectedPreset = PresetListBox.SelectedItem as Preset;
            bool saved;

            // SavePreset reports through saved whether the preset was actually written; a
            // validation failure, a refused name prompt or a cancelled dialog all leave it false.
            SavePreset(selectedPreset, out saved);

            if (saved)
            {
                // Notification and the window-level save handler run only after a successful
                // write, so a cancelled save leaves other listeners unaware of any change.
                NovaUtil.Instance.BroadcastSaveMessage();

                controlsManagement.SaveHandler.Save(this);
            }
        }

        /// <summary>
        /// saved starts true and every early exit sets it to false. allGood separately tracks
        /// whether the name rule is met and gates the whole write phase below.
        /// </summary>
        private void SavePreset(Preset savedPreset, out bool saved)
        {
            saved = true;

            bool allGood = true;

            // The root component of the preset's view owns the CurrentPreset being edited; every
            // following check reads that object, not savedPreset.
            Component component = NovaUtil.Instance.Views[savedPreset.Component].GuiHandler.RootComponent;

            bool isValid = ValidateSavePreset(component);

            if (!isValid)
            {
                saved = false;
                return;
            }

            // Names longer than 256 characters are rejected with an information box; a null name
            // passes this check and is handled by the empty-name rule below.
            if (component.CurrentPreset.Metadata.Name != null && component.CurrentPreset.Metadata.Name.Length > 256)
            {
                MessageBoxWindow anotherWindow = new MessageBoxWindow(MessageBoxWindow.MessageType.Information, MessageBoxWindow.BoxType.None)
                {
                    MessageCaption = App._resources["MainWindowTitle"].ToString(),
                    MessageText = App._resources["NameTooLongError"].ToString()
                };
                anotherWindow.Owner = this;
                anotherWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                anotherWindow.Icon = Icon;
                anotherWindow.ShowDialog();
                saved = false;
                return;
            }

            // Outside vendor mode every preset needs a non-empty name; in vendor mode only
            // non-root presets do, so a root preset may be saved unnamed.
            if (!App.VendorMode)
               if ((component.CurrentPreset.Metadata.Name == null ||
                    component.CurrentPreset.Metadata.Name == string.Empty)) 
                   allGood = false;
            if (  App.VendorMode && (!component.CurrentPreset.IsRoot))
                 if( (component.CurrentPreset.Metadata.Name == null ||
                    component.CurrentPreset.Metadata.Name == string.Empty))
                      allGood = false;
            
            if (!allGood)
            {
                // The prompt is shown with a text input, a Yes button labelled as save, and the No
                // button hidden. An empty input leaves allGood false, so the method falls through
                // without saving and with saved set to false.
                MessageBoxWindow anotherWindow = new MessageBoxWindow(MessageBoxWindow.MessageType.Confirmation, MessageBoxWindow.BoxType.YesNo)
                {
                    MessageCaption = App._resources["MainWindowTitle"].ToString(),
                    MessageText = App._resources["EmptyNamePreset"].ToString()
                };
                anotherWindow.Owner = this;
                anotherWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                anotherWindow.Icon = Icon;

                anotherWindow.SetYesButtonContent(App._resources["MainSaveButton"].ToString());
                anotherWindow.SetNoButtonVisibility(Visibility.Collapsed);
                anotherWindow.SetInputTextBoxVisibility(Visibility.Visible);

                anotherWindow.ShowDialog();
                if (string.IsNullOrEmpty(anotherWindow.Input))
                {
                    saved = false;
                }
                else
                {
                    allGood = true;
                    // The typed name is stored on the component of the preset selected in the
                    // list. When called from SaveButton_Click that is the same component as above.
                    NovaUtil.Instance.Views[(PresetListBox.SelectedItem as Preset).Component].GuiHandler.RootComponent.CurrentPreset.Metadata.Name = anotherWindow.Input;
                }
            }

            if (allGood)
            {
                // In admin mode, saving a public preset has to make the presets it depends on
                // public as well. GetSemanticPaths fills tempPresets with those presets and
                // presetPaths with display paths for them.
                if (NovaUtil.Instance.AdminMode && !component.CurrentPreset.IsPrivate)
                {
                    var presetPaths = new ObservableCollection<string>();
                    var tempPresets = new ObservableCollection<Preset>();

                    NovaUtil.Instance.GetSemanticPaths(component.CurrentPreset, presetPaths, tempPresets, App._resources["NovaProfile"].ToString());

                    if (tempPresets.Count > 0)
                    {
                        int count = 0;

                        // Temporary dependents are made public silently and counted, so count <
                        // tempPresets.Count means at least one non-temporary dependent needs the
                        // user's consent.
                        foreach (var temp in tempPresets)
                            if (temp.IsTemporary)
                            {
                                temp.IsPrivate = false;
                                count++;
                            }

                        if (count < tempPresets.Count)
                        {
                            var privatePresets = new PrivatePresets(Icon);

                            privatePresets.PresetPaths = presetPaths;

                            privatePresets.Owner = this;

                            controlsManagement.AddWindowEventHandlers(privatePresets, false);

                            // Accepting the dialog makes each non-temporary dependent public and
                            // saves it. Declining aborts the whole save through the cancel
                            // handler, so the main preset is not written either.
                            if (privatePresets.ShowDialog() == true)
                            {
                                foreach (var temp in tempPresets)
                                    if (!temp.IsTemporary)
                                    {
                                        temp.IsPrivate = false;
                                        NovaUtil.Instance.SavePreset(temp, false);
                                    }
                                controlsManagement.SaveHandler.Save(privatePresets);
                            }
                            else
                            {
                                saved = false;
                                controlsManagement.CancelHandler.Cancel(this);
                                return;
                            }
                        }
                    }
                }
                else if (NovaUtil.Instance.AdminMode && component.CurrentPreset.IsPrivate)
                {
                    int count = 0;

                    var profiles = NovaUtil.GetProfiles(true);

                    foreach (var profile in profiles)
                    {
                        isUsedByPublicProfile(profile, component.CurrentPreset, ref count);
                        if (count > 0)
                        {
                            MessageBoxWindow anotherWindow = new MessageBoxWindow(MessageBoxWindow.MessageType.Information, MessageBoxWindow.BoxType.None)
                            {
                                MessageCaption = App._resources["MainWindowTitle"].ToString(),
                                MessageText = App._resources["PrivatePresetErrorMessage"].ToString()
                            };
                            anotherWindow.Owner = this;
                            anotherWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                            anotherWindow.Icon = Icon;
                            anotherWindow.ShowDialog();
                            saved = false;
                            return;
                        }
                    }
                }

                // The preset is written only after all name and visibility checks have passed.
                NovaUtil.Instance.SavePreset(component.CurrentPreset, true);

                // This branch runs only for a newly added profile. If it is the only entry in the
                // list it is activated directly; with several entries, activation depends on the
                // printer having no active profile and on the user's answer or stored preference.
                if ((component is NovaProfileComponent) && (_addedNew))
                {
                    if ((DataContext as MainWindowViewModel).PresetList.Count() == 1)
                    {
                        ActiveButton_Click(null, null);
                    }
                    else if ((DataContext as MainWindowViewModel).PresetList.Count() > 1)
                    {
                        PrinterProfilesData printerData = NovaUtil.GetPrinterActiveProfileData(GetPrinterGUID(App.RemotePrinterName));

                        if (printerData == null || (printerData != null && string.IsNullOrEmpty(printerData.ActiveProfile)))
                        {
                            // The per-printer settings key lives under HKCU. Backslashes in the
                            // printer name become commas because a backslash would start a new
                            // registry subkey. If the key does not exist, no prompt appears and
                            // nothing is activated.
                            string regLocation = "SOFTWARE" + "\\" + "Prilaria" + "\\" + "novaPDF " + Assembly.GetEntryAssembly().GetName().Version.Major + "\\" + App.OEMID + "\\" + App.PrinterName.Replace('\\', ',');
                            RegistryKey rk = Registry.CurrentUser.OpenSubKey(regLocation, true);
                            if (rk != null)
                            {
                                string doNotShowAgain = null;
                                try
                                {
                                    // If the value is missing, GetValue returns null and ToString
                                    // throws. The empty catch turns that into a null
                                    // doNotShowAgain, which means the prompt is shown.
                                    doNotShowAgain = rk.GetValue("ActiveProfileDoNotShowWarning").ToString();
                                }
                                catch { }
                                if (string.IsNullOrEmpty(doNotShowAgain))
                                {
                                    ConfirmationWindow confirmationWindow = new ConfirmationWindow();
                                    confirmationWindow.Icon = Icon;
                                    confirmationWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                                    confirmationWindow.Owner = this;
                                    confirmationWindow.Title = App._resources["ConfirmationWindowTitle"].ToString();

                                    controlsManagement.AddWindowEventHandlers(confirmationWindow, false);

                                    confirmationWindow.ShowDialog();
                                    // Choosing "do not show again" stores the flag as 1 together
                                    // with the current choice as "1" or "0", so later saves can
                                    // apply the choice without asking.
                                    if (confirmationWindow.DoNotShowAgain)
                                    {
                                        rk.SetValue("ActiveProfileDoNotShowWarning", 1);
                                        rk.SetValue("SetActiveProfile", confirmationWindow.SetActiveProfile ? "1" : "0");
                                    }
                                    if (confirmationWindow.SetActiveProfile)
                                    {
                                        // The active profile is recorded locally by the preset Id
                                        // in braces, then the UI is updated and other listeners
                                        // are told the active profile changed.
                                        NovaUtil.ReplaceLocalActiveProfile("{" + (PresetListBox.SelectedItem as Preset).Id + "}");
                                        SetActiveProfile();
                                        NovaUtil.Instance.BroadcastChangedActiveMessage();
                                        ActiveButton.IsEnabled = false;//make it grey - at this point it certainly is the active preset
                                    }
                                    controlsManagement.SaveHandler.Save(confirmationWindow);
                                }
                                else if (doNotShowAgain.ToString() == "1")
                                {
                                    string setActiveProfile = null;
                                    try
                                    {
                                        setActiveProfile = rk.GetValue("SetActiveProfile").ToString();
                                    }
                                    catch { }
                                    if (!string.IsNullOrEmpty(setActiveProfile) && setActiveProfile == "1")
                                    {
                                        NovaUtil.ReplaceLocalActiveProfile("{" + (PresetListBox.SelectedItem as Preset).Id + "}");
                                        SetActiveProfile();
                                        NovaUtil.Instance.BroadcastChangedActiveMessage();
                                        ActiveButton.IsEnabled = false;//make it grey - at this point it certainly is the active preset
                                    }
                                }
                                rk.Close();
                            }
                        }
                    }
                }

                // Clearing the flags after a successful write keeps the next save from treating
                // this profile as new again. The list is then rebuilt with the saved preset
                // selected.
                _addedNew = false;
                _changed = false;

                RefreshPresetList(component.CurrentPreset);

                StateSelected();
            }
        }

        /// <summary>
        /// Depth-first walk over a profile's child presets, counting children whose Id equals the
        /// preset's. Once a match is found, deeper recursion stops, but the remaining siblings in
        /// the current loop are still compared, so count can exceed one. Callers only test count
        /// &gt; 0.
        /// </summary>
        void isUsedByPublicProfile(ServiceClient.WAFService.Preset profile, Preset preset, ref int count)
        {
            var children = NovaUtil.GetAllChildren(profile.Id);
            foreach (var child in children)
            {
                if (child.Id == preset.Id)
                    count++;

                if (count == 0)
                    isUsedByPublicProfile(child, preset, ref count);
            }
        }
    }
}
