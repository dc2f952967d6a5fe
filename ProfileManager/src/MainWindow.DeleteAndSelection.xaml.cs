/*
 * Deletes the selected preset after checks that depend on vendor mode, admin mode and the preset's
 * kind. It also moves the preset list's selection by mouse and keyboard, but only after
 * CheckForSaving has dealt with unsaved changes. Deletion takes one of three paths: a shared root
 * profile that printers use as their active profile, a root profile stored in the user's registry
 * as this printer's active profile, or any other preset, which may be replaced in the profiles
 * that use it. The selection handlers raise IsAppLoading while they work and restore its previous
 * value. CheckForSaving shares _changed and _addedNew with the rest of the window.
 */
#region Includes

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Win32;
using System.IO;
using System.Reflection;
using LayoutEditor;
using NovaPDFComponent;
using NovaPDFComponent.OverlaysComponentNamespace;
using NovaPDFComponent.ImageWatermarksComponentNamespace;
using NovaPDFComponent.TextWatermarksComponentNamespace;
using NovaPDFComponent.AfterSaveActionComponentNamespace;
using NovaPDFComponent.AfterSaveCopyComponentNamespace;
using NovaPDFComponent.AfterSaveDeleteComponentNamespace;
using NovaPDFComponent.OpenViewerComponentNamespace;
using NovaPDFComponent.SignaturesComponentNamespace;
using NovaPDFComponent.NovaProfileComponentNamespace;
using NovaPDFComponent.FTPComponentNamespace;
using NovaPDFComponent.SFTPComponentNamespace;
using NovaPDFComponent.EmailMapiComponentNamespace;
using NovaPDFComponent.EmailSmtpComponentNamespace;

using NovaPDFUtils;
using Telemetry;
using NovaPDFUtils.NovaCustomControls;
using ServiceClient;
using WAFramework;
using System.ServiceModel;


#endregion
namespace ProfileManager
{
    public partial class MainWindow
    {
        #region Events

        #region Save/Delete/Cancel

        /// <summary>
        /// Refusals come first. In vendor mode the vendor's default preset is refused. In admin
        /// mode outside vendor mode every vendor-created preset is refused. Outside admin mode
        /// every default or non-private preset is refused. Each refusal shows an error box and
        /// deletes nothing.
        /// </summary>
        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            if (PresetListBox.SelectedItems.Count > 0)
            {
                var preset = PresetListBox.SelectedItem as Preset;
                // The position is kept so that, after a delete, the item that moves up into it is
                // selected, or the new last item when the deleted one was last.
                int listIndex = PresetListBox.SelectedIndex;
                bool deleted = false;
                if (App.VendorMode && preset.Creator == PresetCreator.Vendor && preset.IsDefault)
                {
                    var messageBoxError = new MessageBoxWindow(MessageBoxWindow.MessageType.Error, MessageBoxWindow.BoxType.OK);
                    messageBoxError.MessageCaption = App._resources["MainWindowTitle"].ToString();
                    messageBoxError.MessageText = App._resources["DeleteVendorDefault"] as string;
                    messageBoxError.Owner = this;
                    messageBoxError.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    messageBoxError.Icon = this.Icon;
                    messageBoxError.ShowDialog();
                }
                else if (NovaUtil.Instance.AdminMode && preset.Creator == PresetCreator.Vendor && !App.VendorMode)
                {
                    var messageBoxError = new MessageBoxWindow(MessageBoxWindow.MessageType.Error, MessageBoxWindow.BoxType.OK);
                    messageBoxError.MessageCaption = App._resources["MainWindowTitle"].ToString();
                    messageBoxError.MessageText = App._resources["DeleteMessageOnDefault"] as string;
                    messageBoxError.Owner = this;
                    messageBoxError.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    messageBoxError.Icon = this.Icon;
                    messageBoxError.ShowDialog();
                }
                else
                {
                    // Outside admin mode a user may delete only a preset that is private and not a
                    // default.
                    if (!NovaUtil.Instance.AdminMode && (preset.IsDefault || !preset.IsPrivate))
                    {
                        var messageBoxError = new MessageBoxWindow(MessageBoxWindow.MessageType.Error, MessageBoxWindow.BoxType.OK);
                        messageBoxError.MessageCaption = App._resources["MainWindowTitle"].ToString();
                        messageBoxError.MessageText = App._resources["DeleteMessageOnDefault"] as string;
                        messageBoxError.Owner = this;
                        messageBoxError.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        messageBoxError.Icon = this.Icon;
                        messageBoxError.ShowDialog();
                    }
                    else
                    {
                        var vm = this.DataContext as MainWindowViewModel;
                        // These are the printers whose public active profile is this preset. A
                        // null result sends the flow to the local active-profile check below; a
                        // non-null one, together with a public root preset, takes the first path.
                        var printers = NovaUtil.GetPrintersWhereActiveProfile(preset.Id.ToString());
                        if (preset.IsRoot == true && preset.IsPrivate == false && printers != null)
                        {
                            // When the count is 0, a plain Yes/No confirmation is enough.
                            // Otherwise a window lists the printers and the other profiles so that
                            // one can be chosen in this profile's place.
                            if (NovaUtil.GetProfilesCount(preset.Id, true) == 0)
                            {
                                MessageBoxWindow messageBoxOk = new MessageBoxWindow(MessageBoxWindow.MessageType.Question, MessageBoxWindow.BoxType.YesNo);
                                messageBoxOk.MessageCaption = App._resources["MainWindowTitle"].ToString();
                                messageBoxOk.MessageText = App._resources["ConfirmDeleteActiveProfileMessage"] as string;
                                messageBoxOk.Owner = this;
                                messageBoxOk.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                                messageBoxOk.Icon = this.Icon;
                                bool? result;
                                result = messageBoxOk.ShowDialog();
                                if (result.HasValue && result == true)
                                {
                                    // On this path the printers' public active profile is cleared
                                    // before removal. RemoveAndReplacePreset gets the preset's own
                                    // id as the replacement, whereas the general path below may
                                    // pass the id of a preset the user picked.
                                    NovaUtil.UpdatePrintersPublicActiveProfile(printers, null);
                                    NovaUtil.RemoveAndReplacePreset(preset.Id, preset.Id);

                                    vm.PresetList.Remove(preset);
                                    // The same closing steps follow every successful delete. The
                                    // selection is dropped, a save is broadcast, and the current
                                    // view is loaded with its default preset and locked read-only.
                                    // The layout editor's recorded actions are then cleared.
                                    StateUnselected();
                                    NovaUtil.Instance.BroadcastSaveMessage();
                                    // The component of the state machine's current state picks the
                                    // view, and that view's semantic path picks the default preset
                                    // shown in place of the removed one.
                                    string semantic = NovaUtil.Instance.Views[NovaStateMachine.Instance.CurrentState.Component].GuiHandler.SemanticPath;
                                    NovaUtil.Instance.Views[NovaStateMachine.Instance.CurrentState.Component].GuiHandler.SetPreset(NovaUtil.GetDefaultContextualPreset(semantic), true);
                                    StateReadOnly();
                                    LayoutEditor.LayoutEditorControl.ActionsCleaner.ClearActions();
                                    deleted = true;
                                }
                            }
                            else
                            {
                                // The replacement choices are every profile GetProfiles(true)
                                // returns, except the one being deleted.
                                var collection = new ObservableCollection<ServiceClient.WAFService.Preset>();

                                var allLocalProfiles = NovaUtil.GetProfiles(true);
                                foreach (var prof in allLocalProfiles)
                                {
                                    if (prof.Id != preset.Id)
                                        collection.Add(prof);
                                }
                                var list = printers as Collection<string>;
                                // The last argument is true on this public path and false on the
                                // local path below, matching the flag given here to GetProfiles
                                // and GetProfilesCount.
                                var window = new ActiveProfileDeleteWindow(list, preset.Id.ToString(), collection, Icon, true);
                                window.Title = App._resources["MainWindowTitle"].ToString();
                                window.Owner = this;
                                window.Icon = this.Icon;
                                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                                // The window is registered with the telemetry controls, and its
                                // outcome is reported to them as a save or a cancel of that
                                // window.
                                controlsManagement.AddWindowEventHandlers(window, false);
                                bool? result;
                                result = window.ShowDialog();
                                if (result.HasValue && result == true)
                                {
                                    NovaUtil.RemoveAndReplacePreset(preset.Id, preset.Id);

                                    vm.PresetList.Remove(preset);
                                    StateUnselected();
                                    NovaUtil.Instance.BroadcastSaveMessage();
                                    string semantic = NovaUtil.Instance.Views[NovaStateMachine.Instance.CurrentState.Component].GuiHandler.SemanticPath;
                                    NovaUtil.Instance.Views[NovaStateMachine.Instance.CurrentState.Component].GuiHandler.SetPreset(NovaUtil.GetDefaultContextualPreset(semantic), true);
                                    StateReadOnly();
                                    LayoutEditor.LayoutEditorControl.ActionsCleaner.ClearActions();
                                    deleted = true;

                                    controlsManagement.SaveHandler.Save(window);
                                }
                                else
                                    controlsManagement.CancelHandler.Cancel(window);
                            }
                        }
                        else
                        {
                            // This is the user's registry key for this OEM and printer under the
                            // product's key. Backslashes in the printer name become commas, so
                            // \\srv\prn gives the key name ,,srv,prn.
                            RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Prilaria\novaPDF " + Assembly.GetEntryAssembly().GetName().Version.Major + @"\" + App.OEMID + @"\" + App.PrinterName.Replace('\\', ','));
                            string localActiveProfileId = null;
                            try
                            {
                                // GetValue returns null when ActiveProfileGUID is missing, and
                                // ToString on that throws. The empty catch turns this into a null
                                // id, and the finally closes the key in every case.
                                localActiveProfileId = registryKey != null ? registryKey.GetValue("ActiveProfileGUID").ToString() : null;
                            }
                            catch
                            {
                            }
                            finally
                            {
                                if (registryKey != null)
                                    registryKey.Close();
                            }

                            // The registry stores the id in braces, and both sides are lowered
                            // before the compare. For example, a stored {1A2B-...} matches the
                            // preset id 1a2b-.... Only a root preset that no printer uses publicly
                            // and that is this printer's local active profile takes this path.
                            if (preset.IsRoot == true && printers == null && !string.IsNullOrEmpty(localActiveProfileId) && localActiveProfileId.ToLower() == '{' + preset.Id.ToString().ToLower() + '}')
                            {
                                if (NovaUtil.GetProfilesCount(preset.Id, false) == 0)
                                {
                                    MessageBoxWindow messageBoxOk = new MessageBoxWindow(MessageBoxWindow.MessageType.Question, MessageBoxWindow.BoxType.YesNo);
                                    messageBoxOk.MessageCaption = App._resources["MainWindowTitle"].ToString();
                                    messageBoxOk.MessageText = App._resources["ConfirmDeleteActiveProfileMessage"] as string;
                                    messageBoxOk.Owner = this;
                                    messageBoxOk.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                                    messageBoxOk.Icon = this.Icon;
                                    bool? result;
                                    result = messageBoxOk.ShowDialog();
                                    if (result.HasValue && result == true)
                                    {
                                        NovaUtil.RemoveAndReplacePreset(preset.Id, preset.Id);

                                        vm.PresetList.Remove(preset);
                                        StateUnselected();
                                        NovaUtil.Instance.BroadcastSaveMessage();

                                        string semantic = NovaUtil.Instance.Views[NovaStateMachine.Instance.CurrentState.Component].GuiHandler.SemanticPath;
                                        NovaUtil.Instance.Views[NovaStateMachine.Instance.CurrentState.Component].GuiHandler.SetPreset(NovaUtil.GetDefaultContextualPreset(semantic), true);
                                        StateReadOnly();
                                        LayoutEditor.LayoutEditorControl.ActionsCleaner.ClearActions();

                                        // Only this local path empties the registry-held active
                                        // profile, and it does so after removal. The public path
                                        // instead cleared the printers' profile before removal.
                                        NovaUtil.ReplaceLocalActiveProfile(string.Empty);
                                        NovaUtil.Instance.BroadcastChangedActiveMessage();
                                        deleted = true;
                                    }
                                }
                                else
                                {
                                    // The replacement choices are every profile from
                                    // GetProfiles(false) except the deleted one, the same list the
                                    // public path builds from the public profiles.
                                    var collection = new ObservableCollection<ServiceClient.WAFService.Preset>();

                                    var allLocalProfiles = NovaUtil.GetProfiles(false);
                                    foreach (var prof in allLocalProfiles)
                                    {
                                        if (prof.Id != preset.Id)
                                            collection.Add(prof);
                                    }
                                    var list = printers as Collection<string>;
                                    var window = new ActiveProfileDeleteWindow(list, preset.Id.ToString(), collection, Icon, false);
                                    window.Title = App._resources["MainWindowTitle"].ToString();
                                    window.Owner = this;
                                    window.Icon = this.Icon;
                                    window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                                    controlsManagement.AddWindowEventHandlers(window, false);
                                    bool? result;
                                    result = window.ShowDialog();
                                    if (result.HasValue && result == true)
                                    {
                                        NovaUtil.RemoveAndReplacePreset(preset.Id, preset.Id);
                                        vm.PresetList.Remove(preset);
                                        StateUnselected();
                                        NovaUtil.Instance.BroadcastSaveMessage();
                                        string semantic = NovaUtil.Instance.Views[NovaStateMachine.Instance.CurrentState.Component].GuiHandler.SemanticPath;
                                        NovaUtil.Instance.Views[NovaStateMachine.Instance.CurrentState.Component].GuiHandler.SetPreset(NovaUtil.GetDefaultContextualPreset(semantic), true);
                                        StateReadOnly();
                                        LayoutEditor.LayoutEditorControl.ActionsCleaner.ClearActions();
                                        deleted = true;

                                        controlsManagement.SaveHandler.Save(window);
                                    }
                                    else
                                        controlsManagement.CancelHandler.Cancel(window);
                                }
                            }
                            else
                            {
                                // This is the general path. If the preset is in use and is not one
                                // of the listed kinds, the box offers a replacement. For the
                                // listed kinds it only warns that the preset is in use and hides
                                // the replacement controls. For an unused preset it just confirms.
                                DeleteBox box = new DeleteBox(this.Icon);
                                box.Owner = this;
                                box.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                                bool storagePrivate = false;
                                if (NovaUtil.IsPresetUsed(preset.Id))
                                {
                                    if (!(preset is ImageWatermarksPreset) &&
                                        !(preset is TextWatermarksPreset) &&
                                        !(preset is OverlaysPreset) &&
                                        !(preset is SignaturesPreset) &&
                                        !(preset is OpenViewerPreset) &&
                                        !(preset is AfterSaveActionPreset) &&
                                        !(preset is AfterSaveCopyPreset) &&
                                        !(preset is AfterSaveDeletePreset) &&
                                        !(preset is EmailMapiPreset) &&
                                        !(preset is EmailSmtpPreset) &&
                                        !(preset is FTPPreset) &&
                                        !(preset is SFTPPreset))
                                    {
                                        // Every other preset in the list is a replacement choice,
                                        // except the vendor's defaults.
                                        foreach (var pre in vm.PresetList)
                                        {
                                            if (pre != preset)
                                            {
                                                if (pre.Creator != PresetCreator.Vendor || pre.IsDefault == false)
                                                {
                                                    box.PresetList.Add(pre);
                                                }
                                            }
                                        }
                                        // When a public profile uses the preset, the box shows a
                                        // warning. The chosen replacement is later made public and
                                        // saved before it takes the deleted preset's place.
                                        if (NovaUtil.IsPresetUsedByPublicProfile(preset.Id) == true)
                                        {
                                            box.WarningPrivatePublicTextBlock.Visibility = Visibility.Visible;
                                            storagePrivate = true;
                                        }
                                    }
                                    else
                                    {
                                        box.ConfirmDeletePresetTextBlock.Text = App._resources["UsedPreset"].ToString() + ". " + box.ConfirmDeletePresetTextBlock.Text;
                                        box.ReplaceLabel.Visibility = System.Windows.Visibility.Collapsed;
                                        box.ReplaceComboBox.Visibility = System.Windows.Visibility.Collapsed;
                                    }
                                }
                                else
                                {
                                    box.ReplaceLabel.Visibility = System.Windows.Visibility.Collapsed;
                                    box.ReplaceComboBox.Visibility = System.Windows.Visibility.Collapsed;
                                }
                                controlsManagement.AddWindowEventHandlers(box, false);
                                bool? result;
                                result = box.ShowDialog();
                                if (result.HasValue && result == true)
                                {
                                    // Watermark, overlay and signature presets are removed
                                    // outright. Every other kind goes through
                                    // RemoveAndReplacePreset, with the picked preset as the
                                    // replacement or, when none was picked, the preset's own id.
                                    if (preset is ImageWatermarksPreset ||
                                        preset is TextWatermarksPreset ||
                                        preset is OverlaysPreset ||
                                        preset is SignaturesPreset)
                                    {
                                        NovaUtil.RemovePreset(preset.Id);
                                    }
                                    else
                                    {
                                        // For example, the user deletes A and picks B. If a public
                                        // profile used A, B is saved as public first, and then B
                                        // replaces A in the profiles.
                                        var replacePreset = box.SelectedPreset != null ? box.SelectedPreset : preset;
                                        if (storagePrivate)
                                        {
                                            replacePreset.IsPrivate = false;
                                            NovaUtil.Instance.SavePreset(replacePreset, true);
                                        }

                                        NovaUtil.RemoveAndReplacePreset(preset.Id, replacePreset.Id);
                                    }
                                    vm.PresetList.Remove(preset);
                                    StateUnselected();
                                    NovaUtil.Instance.BroadcastSaveMessage();
                                    string semantic = NovaUtil.Instance.Views[NovaStateMachine.Instance.CurrentState.Component].GuiHandler.SemanticPath;
                                    NovaUtil.Instance.Views[NovaStateMachine.Instance.CurrentState.Component].GuiHandler.SetPreset(NovaUtil.GetDefaultContextualPreset(semantic), true);
                                    StateReadOnly();
                                    LayoutEditor.LayoutEditorControl.ActionsCleaner.ClearActions();
                                    deleted = true;

                                    controlsManagement.SaveHandler.Save(box);
                                }
                                else
                                    controlsManagement.CancelHandler.Cancel(box);
                            }
                        }
                        // This runs after every path of this branch, whether a delete happened or
                        // the user cancelled.
                        SetActiveProfile();
                    }
                }
                // For example, deleting index 4 of 6 leaves 5 items and selects the new item 4.
                // Deleting index 5 of 6 selects the new last item, 4. Nothing is selected when the
                // list is now empty.
                if (deleted && PresetListBox.Items.Count > 0)
                {
                    if (PresetListBox.Items.Count > listIndex)
                        PresetListBox.SelectedIndex = listIndex;
                    else
                        PresetListBox.SelectedIndex = PresetListBox.Items.Count - 1;
                }
            }
        }
        #endregion

        #region Selection

        /// <summary>
        /// Handles a click on an unselected row itself. The click is marked handled so the list
        /// does not change the selection on its own. The row is selected only if CheckForSaving
        /// allows leaving the current preset. IsAppLoading goes back to its earlier value, not to
        /// false, so a call during start-up keeps the flag set.
        /// </summary>
        private void PreviewMouseDownHandler(object sender, RoutedEventArgs e)
        {
            bool oldIsAppLoading = IsAppLoading;
            IsAppLoading = true;
            var list = (sender as ListBox);
            var vm = this.DataContext as MainWindowViewModel;
            // A hit test at the pointer, followed by a walk up from the hit visual, finds the
            // clicked ListBoxItem. A click on empty space finds no row, and a click on the
            // selected row does nothing, so both are left to the list.
            var hitTest = VisualTreeHelper.HitTest(sender as Visual, Mouse.GetPosition(list));
            var parent = Util.TryFindParentByType(hitTest.VisualHit, typeof(ListBoxItem)) as ListBoxItem;
            if (parent != null && !parent.IsSelected)
            {
                var newPreset = (Preset)parent.DataContext;
                if (CheckForSaving(list.SelectedItem as Preset, list))
                {
                    // CheckForSaving may remove an unsaved new preset from the view model's list.
                    // The clicked preset is therefore resolved against that list before it is
                    // selected.
                    PresetListBox.SelectedItem = Util.SelectPresetInList(vm.PresetList, newPreset);
                }
                parent.Focus();
                e.Handled = true;
            }
            IsAppLoading = oldIsAppLoading;
        }

        /// <summary>
        /// Moves the selection by keys only after CheckForSaving agrees. Setting e.Handled stops
        /// the list from moving the selection itself, and this applies to every key except Tab. Tab
        /// returns early unhandled so that focus can leave the list.
        /// </summary>
        private void PreviewKeyDownHandler(object sender, RoutedEventArgs e)
        {
            bool oldIsAppLoading = IsAppLoading;
            IsAppLoading = true;
            var keyEventArgs = e as KeyEventArgs;
            var list = (sender as ListBox);
            var vm = this.DataContext;

            switch (keyEventArgs.Key)
            {
                case Key.Down:
                    // With no selection (index -1), Down goes to the first row. Up tests for an
                    // index above 0, so it does nothing in that case.
                    if (list.SelectedIndex < list.Items.Count - 1)
                    {
                        if (CheckForSaving(list.SelectedItem as Preset, list))
                        {
                            PresetListBox.SelectedIndex += 1;
                        }
                    }
                    break;
                case Key.PageDown:
                    if (list.SelectedIndex < list.Items.Count - 1)
                    {
                        if (CheckForSaving(list.SelectedItem as Preset, list))
                        {
                            // PageDown steps ten rows, clamped to the last row. For example, index
                            // 3 of 8 rows gives 3+10=13, which is past 7, so the selection goes to
                            // 7.
                            if (list.SelectedIndex + 10 <= list.Items.Count - 1)
                                PresetListBox.SelectedIndex += 10;
                            else
                                PresetListBox.SelectedIndex = list.Items.Count - 1;
                        }
                    }
                    break;
                case Key.End:
                    if (list.SelectedIndex < list.Items.Count - 1)
                    {
                        if (CheckForSaving(list.SelectedItem as Preset, list))
                        {
                            PresetListBox.SelectedIndex = list.Items.Count - 1;
                        }
                    }
                    break;
                case Key.Up:
                    if (list.SelectedIndex > 0)
                    {
                        if (CheckForSaving(list.SelectedItem as Preset, list))
                        {
                            PresetListBox.SelectedIndex -= 1;
                        }
                    }
                    break;
                case Key.PageUp:
                    // PageUp and Home test for an index other than 0, so with no selection (-1)
                    // they also move to the first row.
                    if (list.SelectedIndex != 0)
                    {
                        if (CheckForSaving(list.SelectedItem as Preset, list))
                        {
                            // PageUp steps ten rows back, clamped to 0. Index 12 goes to 2, and
                            // index 6 goes to 0.
                            if (list.SelectedIndex - 10 >= 0)
                                PresetListBox.SelectedIndex -= 10;
                            else
                                PresetListBox.SelectedIndex = 0;
                        }
                    }
                    break;
                case Key.Home:
                    if (list.SelectedIndex != 0)
                    {
                        if (CheckForSaving(list.SelectedItem as Preset, list))
                        {
                            PresetListBox.SelectedIndex = 0;
                        }
                    }
                    break;
                case Key.Tab:
                    IsAppLoading = oldIsAppLoading;
                    return;
                default:
                    break;
            }
            e.Handled = true;
            IsAppLoading = oldIsAppLoading;
        }

        /// <summary>
        /// Returns whether the caller may leave the current preset. With unsaved changes it asks
        /// Save, Discard or Cancel. Save stores the view's current preset and returns false if that
        /// fails. Discard drops a newly added preset from the list. Cancel returns false. With no
        /// changes, a new preset is dropped without asking.
        /// </summary>
        public bool CheckForSaving(Preset preset, ListBox listBox)
        {
            bool result = true;
            var vm = this.DataContext as MainWindowViewModel;
            if (_changed == true)
            {
                bool generateName = false;
                // A preset with a null or empty name gets the box's input field so the user can
                // type one. In vendor mode this applies only to non-root presets. These checks
                // read PresetListBox's selected item, not the preset parameter.
                if (!App.VendorMode &&
                    (NovaUtil.Instance.Views[(PresetListBox.SelectedItem as Preset).Component].GuiHandler.RootComponent.CurrentPreset.Metadata.Name == null ||
                    NovaUtil.Instance.Views[(PresetListBox.SelectedItem as Preset).Component].GuiHandler.RootComponent.CurrentPreset.Metadata.Name == string.Empty))
                {
                    generateName = true;
                }
                else if (App.VendorMode && NovaUtil.Instance.Views[(PresetListBox.SelectedItem as Preset).Component].GuiHandler.RootComponent.CurrentPreset.IsRoot == false &&
                    (NovaUtil.Instance.Views[(PresetListBox.SelectedItem as Preset).Component].GuiHandler.RootComponent.CurrentPreset.Metadata.Name == null ||
                    NovaUtil.Instance.Views[(PresetListBox.SelectedItem as Preset).Component].GuiHandler.RootComponent.CurrentPreset.Metadata.Name == string.Empty))
                {
                    generateName = true;
                }

                var messageBoxError = new MessageBoxWindow(MessageBoxWindow.MessageType.Info, MessageBoxWindow.BoxType.SaveDiscardCancel);
                messageBoxError.MessageCaption = App._resources["MainWindowTitle"].ToString();
                messageBoxError.MessageText = (generateName == true ? App._resources["SaveBeboreClosingWithProfileNameMessage"] as string : App._resources["SaveMessage"] as string);
                if (generateName == true)
                {
                    messageBoxError.SetInputTextBoxVisibility(System.Windows.Visibility.Visible);
                }

                messageBoxError.Owner = this;
                messageBoxError.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                messageBoxError.Icon = this.Icon;
                var res = messageBoxError.ShowDialog();
                if (res != null)
                {
                    // If Result is none of the three cases, nothing is changed and the method
                    // returns true.
                    switch (messageBoxError.Result)
                    {
                        case MessageBoxWindow.ActualResult.OK:
                            // The view's live CurrentPreset is saved, not the list entry. Its
                            // name, possibly just typed, is copied back to the entry afterwards so
                            // that the list shows it.
                            Preset presetToSave = NovaUtil.Instance.Views[preset.Component].GuiHandler.RootComponent.CurrentPreset;
                            if (generateName == true)
                            {
                                presetToSave.Metadata.Name = messageBoxError.Input;
                            }
                            bool saved;
                            SavePreset(presetToSave, out saved);

                            // When the save fails, both flags stay set and the caller keeps the
                            // current selection.
                            if (saved == false)
                                return false;
                            preset.Metadata.Name = presetToSave.Metadata.Name;
                            if (listBox.SelectedItems.Count > 0)
                                RefreshPresetList(listBox.SelectedItems[0] as Preset);
                            _changed = false;
                            _addedNew = false;
                            break;
                        case MessageBoxWindow.ActualResult.Discard:
                            // Only a preset added in this session and never saved is removed on
                            // Discard. An existing preset stays in the list, and its edits are
                            // dropped when another preset is loaded.
                            if (_addedNew == true)
                            {
                                vm.PresetList.Remove(preset);
                            }
                            _changed = false;
                            _addedNew = false;
                            break;
                        case MessageBoxWindow.ActualResult.Cancel:
                            result = false;
                            break;
                    }
                }
            }
            else
            {
                // A new preset left without any change is removed rather than kept, and _changed
                // is already false here.
                if (_addedNew == true)
                {
                    vm.PresetList.Remove(preset);
                    _addedNew = false;
                }
            }
            return result;
        }

        /// <summary>
        /// Loads the newly selected preset into the current view and chooses the read-only or
        /// editable state. An empty selection sets the unselected state. Any exception is logged
        /// and swallowed, and IsAppLoading is restored afterwards in either case.
        /// </summary>
        private void PresetList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            bool oldIsAppLoading = IsAppLoading;
            IsAppLoading = true;
            try
            {
                if ((sender as ListBox).SelectedItems.Count > 0)
                {
                    Utils.WriteLog(Utils.LogClient, Path.GetFileName(new StackFrame(true).GetFileName()), new StackFrame(true).GetFileLineNumber(),
                        "TRACE", "PresetList_SelectionChanged: non zero selected items");
                    Preset preset = (sender as ListBox).SelectedItems[0] as Preset;
                    if (preset != null)
                    {
                        Utils.WriteLog(Utils.LogClient, Path.GetFileName(new StackFrame(true).GetFileName()), new StackFrame(true).GetFileLineNumber(),
                            "TRACE", "PresetList_SelectionChanged: selected item : " + preset.Id);
                    }
                    else
                    {
                        Utils.WriteLog(Utils.LogClient, Path.GetFileName(new StackFrame(true).GetFileName()), new StackFrame(true).GetFileLineNumber(),
                            "TRACE", "PresetList_SelectionChanged: selected is null");
                    }

                    // Selecting a profile marks the layout and the actions as not yet refreshed.
                    if (preset is NovaProfilePreset)
                    {
                        LayoutRefreshed = false;
                        ActionsRefreshed = false;
                    }

                    int pos = -1;
                    // For a local image watermark, the folder part of the path is connected with
                    // the preset's credentials before loading, and disconnected at the end. For
                    // example, \\srv\share\logo.png gives pos 11 and the folder \\srv\share.
                    if (preset is ImageWatermarksPreset && (preset as ImageWatermarksPreset).Location == NovaUtil.LocationType.Local)
                    {
                        pos = (preset as ImageWatermarksPreset).ImageFile.LastIndexOf("\\");
                        if (pos >= 0)
                        {
                            LayoutEditorControl.ConnectToServer((preset as ImageWatermarksPreset).ImageFile.Substring(0, pos),
                                (preset as ImageWatermarksPreset).UserName, (preset as ImageWatermarksPreset).Password);
                        }
                    }

                    // An existing preset is reloaded by id, so the view gets its stored form. A
                    // preset added in this session (_addedNew) is used as it stands.
                    if (_addedNew == false && (sender as ListBox).SelectedItems.Count > 0)
                        preset = NovaUtil.Instance.LoadPreset(preset.Id, false);

                    Utils.WriteLog(Utils.LogClient, Path.GetFileName(new StackFrame(true).GetFileName()), new StackFrame(true).GetFileLineNumber(),
                        "TRACE", "PresetList_SelectionChanged: before set preset");
                    NovaUtil.Instance.Views[NovaStateMachine.Instance.CurrentState.Component].GuiHandler.SetPreset(preset, true);
                    Utils.WriteLog(Utils.LogClient, Path.GetFileName(new StackFrame(true).GetFileName()), new StackFrame(true).GetFileLineNumber(),
                        "TRACE", "PresetList_SelectionChanged: after set preset");

                    // For signatures the connection is made only after SetPreset and is held
                    // around the component's LoadData. pos is reused for the signature image's
                    // path.
                    if (preset is SignaturesPreset)
                    {
                        if ((preset as SignaturesPreset).ImageLocation == NovaUtil.LocationType.Local)
                        {
                            pos = (preset as SignaturesPreset).ImageFileName.LastIndexOf("\\");
                            if (pos >= 0)
                            {
                                LayoutEditorControl.ConnectToServer((preset as SignaturesPreset).ImageFileName.Substring(0, pos),
                                    (preset as SignaturesPreset).ImageUserName, (preset as SignaturesPreset).ImagePassword);
                            }
                        }
                        NovaUtil.Instance.Views[NovaStateMachine.Instance.CurrentState.Component].GuiHandler.RootComponent.LoadData();
                    }

                    // The current state keeps the preset actually loaded, which may be the
                    // reloaded copy rather than the list entry.
                    NovaStateMachine.Instance.CurrentState.Preset = preset;

                    // These are the same rules the delete handler enforces. In admin mode, vendor
                    // presets are read-only outside vendor mode. Outside admin mode, default and
                    // shared presets are read-only.
                    if (NovaUtil.Instance.AdminMode)
                    {
                        if (preset.Creator == PresetCreator.Vendor && !App.VendorMode)
                        {
                            StateReadOnly();
                        }
                        else
                        {
                            StateSelected();
                        }
                    }
                    else
                    {
                        if (preset.IsDefault || !preset.IsPrivate)
                            StateReadOnly();
                        else
                            StateSelected();
                    }

                    // The disconnect happens only when a folder was found. A path without a
                    // backslash leaves pos at -1, and then nothing was connected.
                    if (preset is ImageWatermarksPreset && (preset as ImageWatermarksPreset).Location == NovaUtil.LocationType.Local)
                    {
                        if (pos >= 0)
                        {
                            LayoutEditorControl.DisconnectFromServer((preset as ImageWatermarksPreset).ImageFile.Substring(0, pos));
                        }
                    }
                    else if (preset is SignaturesPreset && (preset as SignaturesPreset).ImageLocation == NovaUtil.LocationType.Local && pos >= 0)
                    {
                        LayoutEditorControl.DisconnectFromServer((preset as SignaturesPreset).ImageFileName.Substring(0, pos));
                    }

                    // The general page shows the id of the loaded preset.
                    ManageProfilePages.GeneralPage.GUIDSection.GUIDText.Text = preset.Id.ToString();
                }
                else
                {
                    StateUnselected();
                }
                e.Handled = true;
            }
            catch (Exception ex)
            {
                Utils.WriteLog(Utils.LogClient, Path.GetFileName(new StackFrame(true).GetFileName()), new StackFrame(true).GetFileLineNumber(),
                        "ERROR", "PresetList_SelectionChanged: Error - " + ex.Message);
            }
            IsAppLoading = oldIsAppLoading;
        }
        #endregion
        #endregion
    }
}
