/*
 * Manages the main window's preset list and navigation. Cancel reloads the edited preset from
 * storage or drops an unsaved new one, RefreshPresetList re-reads the list for the current
 * component, and Back, Next and breadcrumb clicks pass through CheckForSaving before they move
 * NovaStateMachine. The flags _addedNew and _changed mark pending edits, and _shouldJump lets
 * SelectCrumb change the breadcrumb path without jumping. Most handlers set IsAppLoading while
 * they change the view programmatically. SetGuiHandlers must run before any method that reads
 * Views[...].GuiHandler. On close, Window_Closing validates, then TrySaveBeforeClosing offers to
 * save, stores window placement and runs the close handler.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.IO;
using System.Windows.Controls.Primitives;
using System.Resources;
using System.Linq;
using WAFramework;
using Telemetry;

using System.Diagnostics;
using System.Runtime.InteropServices;

using NovaPDFComponent;
using NovaPDFComponent.NovaProfileComponentNamespace;
using NovaPDFComponent.BordersComponentNamespace;
using NovaPDFComponent.LinksComponentNamespace;
using NovaPDFComponent.EmailMapiComponentNamespace;
using NovaPDFComponent.EmailSmtpComponentNamespace;
using NovaPDFComponent.AdvancedOptionsComponentNamespace;
using NovaPDFComponent.AfterSaveActionComponentNamespace;
using NovaPDFComponent.AfterSaveCopyComponentNamespace;
using NovaPDFComponent.AfterSaveDeleteComponentNamespace;
using NovaPDFComponent.OpenViewerComponentNamespace;
using NovaPDFComponent.FTPComponentNamespace;
using NovaPDFComponent.SFTPComponentNamespace;
using NovaPDFComponent.BookmarksComponentNamespace;
using NovaPDFComponent.ContentCompressionComponentNamespace;
using NovaPDFComponent.DocumentInfoComponentNamespace;
using NovaPDFComponent.FontsComponentNamespace;
using NovaPDFComponent.ImageConversionComponentNamespace;
using NovaPDFComponent.ImageDownsamplingComponentNamespace;
using NovaPDFComponent.ImageWatermarksComponentNamespace;
using NovaPDFComponent.OverlaysComponentNamespace;
using NovaPDFComponent.SaveOptionsComponentNamespace;
using NovaPDFComponent.SecurityComponentNamespace;
using NovaPDFComponent.SignaturesComponentNamespace;
using NovaPDFComponent.TextWatermarksComponentNamespace;
using NovaPDFComponent.ViewerOptionsComponentNamespace;
using NovaPDFComponent.DocumentRightsComponentNamespace;
using NovaPDFComponent.MergeComponentNamespace;
using NovaPDFComponent.MetadataComponentNamespace;

using LayoutEditor;
using NovaPDFUtils;
using NovaPDFUtils.BreadcrumbDefinition;
using ProfileManager.Pages;

using System.Reflection.Emit;
using NovaPDFUtils.NovaCustomControls;

namespace ProfileManager
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, IAppData
    {

        /// <summary>
        /// Discards pending edits for the selected preset. ResetDefaultOption_Click also calls it
        /// with null arguments, so it must not use sender or e. An existing preset (_addedNew
        /// false) is reloaded from storage. A newly added one is removed and the page falls back to
        /// the component's default preset.
        /// </summary>
        void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            LayoutEditorControl.Operation = OperationType.View;
            // Captured before any selection change, so the else branch still removes the new
            // preset after UnselectAll clears the selection.
            Preset selectedPreset = PresetListBox.SelectedItem as Preset;

            MainWindowViewModel data = this.DataContext as MainWindowViewModel;

            if (!_addedNew)
            {
                // With nothing selected, this branch does nothing, but the cancel handler and
                // action clearing at the end still run.
                if (PresetListBox.SelectedItems.Count > 0)
                {
                    // The edited instance is taken out and a freshly loaded copy with the same Id
                    // is added back. The copy goes in with Add rather than into the old slot, and
                    // it is then reselected.
                    data.PresetList.Remove(selectedPreset);
                    selectedPreset = NovaUtil.Instance.LoadPreset(selectedPreset.Id, false);
                    data.PresetList.Add(selectedPreset);
                    PresetListBox.SelectedItem = selectedPreset;

                    // Hands the reloaded preset to the page of the current state's component so
                    // the form shows the stored values again.
                    NovaUtil.Instance.Views[NovaStateMachine.Instance.CurrentState.Component].GuiHandler.SetPreset(selectedPreset, true);
                    StateSelected();
                    _addedNew = false;
                    _changed = false;
                }

            }
            else
            {
                _changed = false;
                _addedNew = false;
                PresetListBox.UnselectAll();

                // remove the newly added preset
                data.PresetList.Remove(selectedPreset);

                // and show default for current component
                string semanticPath = NovaUtil.Instance.Views[NovaStateMachine.Instance.CurrentState.Component].GuiHandler.SemanticPath;
                // With no preset selected, the page shows the default preset chosen by the
                // handler's semantic path.
                NovaUtil.Instance.Views[NovaStateMachine.Instance.CurrentState.Component].GuiHandler.SetPreset(NovaUtil.GetDefaultContextualPreset(semanticPath), true);
                StateReadOnly();

                // The layout editor and actions page lists are refreshed after the new preset is
                // gone, so neither still offers entries from it.
                LayoutEditorControl.ListsRefresher.Refresh();
                ProfileManager.Pages.ActionsPage.ListsRefresher.Refresh();
                StateUnselected();
                _addedNew = false;
                _changed = false;
            }

            // Runs after both branches; _changed is cleared again and layout editor actions are
            // dropped whichever path was taken.
            controlsManagement.CancelHandler.Cancel(this);
            _changed = false;
            LayoutEditorControl.ActionsCleaner.ClearActions();
        }

        /// <summary>
        /// Scrolls the current management tab to the top and selects and focuses the NameBox field.
        /// A tab whose content is a Border holds the ScrollViewer directly. A ProfilePages tab is
        /// switched to its first inner tab to reach the field, then restored. IsAppLoading is
        /// restored to its earlier value, not simply cleared.
        /// </summary>
        public void ScrollUp(Preset preset)
        {
            bool isLoading = IsAppLoading;
            IsAppLoading = true;

            ScrollViewer scrollView = null;
            int selectedIndex = -1;
            // The two tab layouts are told apart by content type. Anything that is neither a
            // Border nor a ProfilePages makes the cast at 127 yield null and the access throw.
            if ((ManagementTabControl.SelectedItem as TabItem).Content is Border)
            {
                scrollView = ((ManagementTabControl.SelectedItem as TabItem).Content as Border).Child as ScrollViewer;
            }
            else
            {
                TabControl tabControl = ((ManagementTabControl.SelectedItem as TabItem).Content as ProfilePages).ProfileTabControl;

                selectedIndex = tabControl.SelectedIndex;
                // The Name field lives on the first inner tab. Example: selectedIndex 2 switches
                // to 0 here, then back to 2 at 150.
                tabControl.SelectedIndex = 0;

                scrollView = (tabControl.SelectedItem as TabItem).Content as ScrollViewer;
            }

            if (scrollView != null)
            {
                scrollView.ScrollToHome();
                
                // give focus to Name field
                DependencyObject nameBox = Util.TryFindFirstChildByName(scrollView, "NameBox");
                // The element found under NameBox is treated as a TextBox for SelectAll and as a
                // FrameworkElement for Focus.
                if (nameBox != null)
                {
                    (nameBox as TextBox).SelectAll();
                    (nameBox as FrameworkElement).Focus();
                }
            }
            // A NovaProfilePreset stays on the first inner tab. When selectedIndex is 0 or -1
            // (Border layout) no restore is needed.
            if (selectedIndex > 0 && !(preset is NovaProfilePreset))
            {
                TabControl tabControl = ((ManagementTabControl.SelectedItem as TabItem).Content as ProfilePages).ProfileTabControl;
                tabControl.SelectedIndex = selectedIndex;
            }
            IsAppLoading = isLoading;
        }

        /// <summary>
        /// Reloads data.PresetList for the current state's component, then reselects the entry
        /// matching selectedPreset through Util.SelectPresetInList, and updates the active profile.
        /// Any exception is logged and not rethrown. IsAppLoading is restored after the catch, so
        /// it is reset on both paths.
        /// </summary>
        public void RefreshPresetList(Preset selectedPreset)
        {
            bool isLoading = IsAppLoading;
            IsAppLoading = true;

            try
            {
                MainWindowViewModel data = this.DataContext as MainWindowViewModel;

                // Each log call builds StackFrame(true) for file name and line. Without debug
                // symbols GetFileName returns null and Path.GetFileName passes the null through.
                ServiceClient.Utils.WriteLog(ServiceClient.Utils.LogClient, Path.GetFileName(new StackFrame(true).GetFileName()), new StackFrame(true).GetFileLineNumber(), "INFO", "RefreshPresetList: before refreshing all presets");
                NovaUtil.RefreshPresetCollection(data.PresetList, NovaStateMachine.Instance.CurrentState.Component, false);
                ServiceClient.Utils.WriteLog(ServiceClient.Utils.LogClient, Path.GetFileName(new StackFrame(true).GetFileName()), new StackFrame(true).GetFileLineNumber(), "INFO", "RefreshPresetList: after refreshing all presets");

                // A null selectedPreset leaves the selection to whatever the refresh produced.
                if (selectedPreset != null)
                {
                    PresetListBox.SelectedItem = Util.SelectPresetInList(data.PresetList, selectedPreset);
                }
                
                SetActiveProfile();
            }
            catch (Exception ex)
            {
                ServiceClient.Utils.WriteLog(ServiceClient.Utils.LogClient, Path.GetFileName(new StackFrame(true).GetFileName()), new StackFrame(true).GetFileLineNumber(), "ERROR", "RefreshPresetList: Error - " + ex.Message);
            }
            IsAppLoading = isLoading;
        }
        
        /// <summary>
        /// Binds each component's view, looked up by the GUID that ComponentGuids gives for its
        /// type, to the page that edits it. Later code reaches pages only through
        /// Views[guid].GuiHandler, so this must run first. It also gives the state machine this
        /// window and routes actions page value changes to AddContextMenuHandler.
        /// </summary>
        public void SetGuiHandlers()
        {
            // set gui handlers
            NovaUtil novaUtil = NovaUtil.Instance;
            novaUtil.Views[novaUtil.ComponentGuids[typeof(NovaProfileComponent)]].GuiHandler = ManageProfilePages;
            novaUtil.Views[novaUtil.ComponentGuids[typeof(BordersComponent)]].GuiHandler = ManagementBordersPage;
            novaUtil.Views[novaUtil.ComponentGuids[typeof(LinksComponent)]].GuiHandler = ManagementLinksPage;
            novaUtil.Views[novaUtil.ComponentGuids[typeof(EmailMapiComponent)]].GuiHandler = ManagementEmailMapiPage;
            novaUtil.Views[novaUtil.ComponentGuids[typeof(EmailSmtpComponent)]].GuiHandler = ManagementEmailSmtpPage;
            novaUtil.Views[novaUtil.ComponentGuids[typeof(AdvancedOptionsComponent)]].GuiHandler = ManagementAdvancedOptionsPage;
            novaUtil.Views[novaUtil.ComponentGuids[typeof(AfterSaveActionComponent)]].GuiHandler = ManagementAfterSaveActionPage;
            novaUtil.Views[novaUtil.ComponentGuids[typeof(AfterSaveCopyComponent)]].GuiHandler = ManagementAfterSaveCopyPage;
            novaUtil.Views[novaUtil.ComponentGuids[typeof(AfterSaveDeleteComponent)]].GuiHandler = ManagementAfterSaveDeletePage;
            novaUtil.Views[novaUtil.ComponentGuids[typeof(OpenViewerComponent)]].GuiHandler = ManagementOpenViewerPage;
            novaUtil.Views[novaUtil.ComponentGuids[typeof(FTPComponent)]].GuiHandler = ManagementFTPPage;
            novaUtil.Views[novaUtil.ComponentGuids[typeof(SFTPComponent)]].GuiHandler = ManagementSFTPPage;
            novaUtil.Views[novaUtil.ComponentGuids[typeof(BookmarksComponent)]].GuiHandler = ManagementBookmarksPage;
            novaUtil.Views[novaUtil.ComponentGuids[typeof(ContentCompressionComponent)]].GuiHandler = ManagementContentCompressionPage;
            novaUtil.Views[novaUtil.ComponentGuids[typeof(DocumentInfoComponent)]].GuiHandler = ManagementDocumentInfoPage;
            novaUtil.Views[novaUtil.ComponentGuids[typeof(FontsComponent)]].GuiHandler = ManagementFontsPage;
            novaUtil.Views[novaUtil.ComponentGuids[typeof(ImageConversionComponent)]].GuiHandler = ManagementImageConversionPage;
            novaUtil.Views[novaUtil.ComponentGuids[typeof(ImageDownsamplingComponent)]].GuiHandler = ManagementImageDownsamplingPage;
            novaUtil.Views[novaUtil.ComponentGuids[typeof(ImageWatermarksComponent)]].GuiHandler = ManagementImageWatermarksPage;
            novaUtil.Views[novaUtil.ComponentGuids[typeof(OverlaysComponent)]].GuiHandler = ManagementOverlaysPage;
            novaUtil.Views[novaUtil.ComponentGuids[typeof(SaveOptionsComponent)]].GuiHandler = ManagementSaveOptionsPage;
            novaUtil.Views[novaUtil.ComponentGuids[typeof(SecurityComponent)]].GuiHandler = ManagementSecurityPage;
            novaUtil.Views[novaUtil.ComponentGuids[typeof(SignaturesComponent)]].GuiHandler = ManagementSignaturesPage;
            novaUtil.Views[novaUtil.ComponentGuids[typeof(TextWatermarksComponent)]].GuiHandler = ManagementTextWatermarksPage;
            novaUtil.Views[novaUtil.ComponentGuids[typeof(ViewerOptionsComponent)]].GuiHandler = ManagementViewerOptionsPage;
            novaUtil.Views[novaUtil.ComponentGuids[typeof(DocumentRightsComponent)]].GuiHandler = ManagementDocumentRightsPage;
            novaUtil.Views[novaUtil.ComponentGuids[typeof(MergeComponent)]].GuiHandler = ManagementMergePage;
            novaUtil.Views[novaUtil.ComponentGuids[typeof(MetadataComponent)]].GuiHandler = ManagementMetadataPage;

            // set state machine main window instance
            NovaStateMachine.Instance.MainWindow = this;

            // handle the changes of the values
            ManageProfilePages.ActionsPage.ChangedValueHandler = AddContextMenuHandler;
        }
        
        /// <summary>
        /// While a new or modified preset is pending, the list selection is cleared.
        /// </summary>
        public void CheckEditMode()
        {
            if (_addedNew || _changed)
            {
                PresetListBox.UnselectAll();
            }
        }
        
        /// <summary>
        /// Sets the breadcrumb path without navigating. _shouldJump is cleared first. If setting
        /// Path raises SelectedBreadcrumbChanged, that handler skips the jump and sets the flag
        /// back to true. If it does not, the next breadcrumb change is the one that skips.
        /// </summary>
        public void SelectCrumb(string crumb)
        { 
              _shouldJump = false;
              breadcrumb.Path = crumb;
        }
        
        /// <summary>
        /// Moves the state machine back only when CheckForSaving allows it. IsAppLoading is set to
        /// false afterwards whatever it was before, unlike the methods that restore a saved value.
        /// </summary>
        void BackButton_Click(object sender, RoutedEventArgs e)
        {
            IsAppLoading = true;
            if (CheckForSaving(PresetListBox.SelectedItem as Preset, PresetListBox))
            {
                NovaStateMachine.Instance.Back();
            }
            IsAppLoading = false;
        }
        
        /// <summary>
        /// Hides a profile tab when every semantic node behind it is hidden. Fonts is also hidden
        /// when the pdfFonts license feature is off. The page is Collapsed and its paired element
        /// Hidden. Nothing here makes a tab visible again, so a hidden tab stays hidden.
        /// </summary>
        public void HideUnnecessaryTabs()
        {
            // hide bookmarks tab if not licensed
            if (NovaUtil.Instance.GetSemanticNode("bookmark").Hidden)
            {
                ManageProfilePages.BookmarksPage.Visibility = System.Windows.Visibility.Collapsed; ManageProfilePages.Bookmarks.Visibility = System.Windows.Visibility.Hidden;
            }
            // The document tab goes only when both document info and viewer options are hidden. If
            // either is visible the tab stays.
            if (NovaUtil.Instance.GetSemanticNode("document info").Hidden && NovaUtil.Instance.GetSemanticNode("viewer option").Hidden)
            {
                ManageProfilePages.DocumentPage.Visibility = System.Windows.Visibility.Collapsed; ManageProfilePages.Document.Visibility = System.Windows.Visibility.Hidden;
            }

            // hide fonts tab if not licensed
            if (NovaUtil.Instance.GetSemanticNode("font").Hidden || !NovaUtil.Instance.LicenseFeatures[NovaUtil.Instance.Codes.featuresCodes["pdfFonts"]])
            {
                ManageProfilePages.FontsPage.Visibility = System.Windows.Visibility.Collapsed; ManageProfilePages.Fonts.Visibility = System.Windows.Visibility.Hidden;
            }

            // hide graphics tab if not licensed
            if(NovaUtil.Instance.GetSemanticNode("image conversion").Hidden && NovaUtil.Instance.GetSemanticNode("image downsampling").Hidden && NovaUtil.Instance.GetSemanticNode("content compression").Hidden)
            {
                ManageProfilePages.GraphicsPage.Visibility = System.Windows.Visibility.Collapsed; ManageProfilePages.Graphics.Visibility = System.Windows.Visibility.Hidden;
            }

            // hide other tab if not licensed
            if (NovaUtil.Instance.GetSemanticNode("link").Hidden && NovaUtil.Instance.GetSemanticNode("advanced option").Hidden)
            {
                ManageProfilePages.OtherPage.Visibility = System.Windows.Visibility.Collapsed; ManageProfilePages.Other.Visibility = System.Windows.Visibility.Hidden;
            }

            // hide security tab if not licensed
            if (NovaUtil.Instance.GetSemanticNode("security").Hidden)
            {
                ManageProfilePages.SecurityPage.Visibility = System.Windows.Visibility.Collapsed; ManageProfilePages.Security.Visibility = System.Windows.Visibility.Hidden;
            }

            // The actions tab is removed only when all eight action kinds are hidden.
            if (NovaUtil.Instance.GetSemanticNode("open viewer").Hidden && NovaUtil.Instance.GetSemanticNode("after save action").Hidden && NovaUtil.Instance.GetSemanticNode("after save copy").Hidden && NovaUtil.Instance.GetSemanticNode("after save delete").Hidden && NovaUtil.Instance.GetSemanticNode("email mapi").Hidden && NovaUtil.Instance.GetSemanticNode("email smtp").Hidden && NovaUtil.Instance.GetSemanticNode("ftp").Hidden && NovaUtil.Instance.GetSemanticNode("sftp").Hidden)
            {
                ManageProfilePages.ActionsPage.Visibility = System.Windows.Visibility.Collapsed; ManageProfilePages.Actions.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        /// <summary>
        /// Same as BackButton_Click but steps forward. IsAppLoading again ends as false.
        /// </summary>
        void NextButton_Click(object sender, RoutedEventArgs e)
        {
            IsAppLoading = true;
            if (CheckForSaving(PresetListBox.SelectedItem as Preset, PresetListBox))
            {
                NovaStateMachine.Instance.Next();
            }
            IsAppLoading = false;
        }

        /// <summary>
        /// Turns the clicked breadcrumb into a semantic path and jumps the state machine there. The
        /// path is built by walking from the selected item up through its parents. Each level finds
        /// the view whose crumb Name equals the item's TraceValue, ignoring case, and prepends "/"
        /// plus that view's SemanticName. Errors, including an empty path, are logged and
        /// swallowed.
        /// </summary>
        void breadcrumb_SelectedBreadcrumbChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                NovaCrumb selectedCrumb = (sender as BreadcrumbBar).SelectedBreadcrumb.Data as NovaCrumb;
                if (_shouldJump)
                {
                    BreadcrumbItem selectedButton = (sender as BreadcrumbBar).SelectedBreadcrumb;
                    string txtPath = string.Empty;

                    // Example: an item whose view has SemanticName "security" under one with
                    // "profile" gives "/profile/security", and the jump receives
                    // "profile/security". A level with no matching view adds nothing.
                    while (selectedButton != null)
                    {
                        foreach (KeyValuePair<Guid, NovaView> kvp in NovaUtil.Instance.Views)
                        {
                            if (kvp.Value.Crumb != null && kvp.Value.Crumb.Name.ToLower().Equals(selectedButton.TraceValue.ToLower()))
                            {
                                txtPath = "/" + kvp.Value.Crumb.SemanticName + txtPath;
                                break;
                            }
                        }
                        selectedButton = selectedButton.ParentBreadcrumbItem;
                    }

                    // A path containing the Content resource text, but not ContentCompression,
                    // goes to the root component at "Profile\\" instead. The checks use
                    // case-sensitive Contains against the built path.
                    if (txtPath.Contains((App._resources["Content"]).ToString()) && !txtPath.Contains(App._resources["ContentCompression"] as string))
                    {
                        NovaCrumb root = (sender as BreadcrumbBar).RootItem.Data as NovaCrumb;
                        NovaStateMachine.Instance.Jump(root.Component, "Profile\\");
                        // SelectCrumb clears _shouldJump, and 341 sets it back to true afterwards
                        // either way.
                        SelectCrumb("Profile\\");
                    }
                    else
                    {
                        // If no level matched, txtPath is empty and Substring(1) throws; the catch
                        // below logs it and no jump happens.
                        NovaStateMachine.Instance.Jump(selectedCrumb.Component, txtPath.Substring(1));
                    }

                    // Only the exact path "/profile" gets the create-profile hint; every other
                    // path, including sub-paths of profile, gets the create-preset hint.
                    if (txtPath.Equals("/profile"))
                    {
                        EmptyPresetListLabel.Content = App._resources["CreateNewProfile"].ToString();
                    }
                    else
                    {
                        EmptyPresetListLabel.Content = App._resources["CreateNewPreset"].ToString();
                    }
                }
                _shouldJump = true;

                // Marks the routed event handled so it stops bubbling past this handler.
                e.Handled = true;
            }
            catch (Exception ex)
            {
                ServiceClient.Utils.WriteLog(ServiceClient.Utils.LogClient, Path.GetFileName(new StackFrame(true).GetFileName()), new StackFrame(true).GetFileLineNumber(), "ERROR", "breadcrumb_SelectedBreadcrumbChanged: Error - " + ex.Message);
            }
        }

        /// <summary>
        /// Page edits call this: it marks the preset changed, switches to the edit-existing state
        /// and clears IsAppLoading if set.
        /// </summary>
        public void ModifyChanged()
        {
            _changed = true;
            StateEditExisting();
            if (IsAppLoading)
            {
                IsAppLoading = false;
            }
        }

        /// <summary>
        /// Resets default presets after confirmation. GetPresetsUsedByOtherUsers has three
        /// outcomes. Null means the current user has no presets, so only an OK notice is shown. An
        /// empty string gets the plain question. Any other text gets the question with a warning.
        /// Both questions pass that same string to ResetDefaults.
        /// </summary>
        void ResetDefaultOption_Click(object sender, RoutedEventArgs e)
        {
            bool IsLoading = IsAppLoading;
            IsAppLoading = true;

            // get the presets used by other user who share the same registry branch            
            string usersUsingDefaults = NovaUtil.GetPresetsUsedByOtherUsers();

            if (usersUsingDefaults == null)
            {
                MessageBoxWindow message = new MessageBoxWindow(MessageBoxWindow.MessageType.Question, MessageBoxWindow.BoxType.OK);
                message.MessageCaption = (App._resources["MainWindowTitle"]).ToString();
                message.MessageText = App._resources["NoPresetsCurrentUser"] as string;
                message.Owner = this;
                message.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                message.Icon = this.Icon;
                message.ShowDialog();
            }
            else
            {
                MessageBoxWindow pmb;
                if (usersUsingDefaults != string.Empty)
                {
                    pmb = new MessageBoxWindow(MessageBoxWindow.MessageType.Question, MessageBoxWindow.BoxType.YesNo);
                    pmb.MessageCaption = (App._resources["MainWindowTitle"]).ToString();
                    pmb.MessageText = App._resources["RemoveDefaultQuestionWithWarning"] as string;
                }
                else
                {
                    pmb = new MessageBoxWindow(MessageBoxWindow.MessageType.Question, MessageBoxWindow.BoxType.YesNo);
                    pmb.MessageCaption = (App._resources["MainWindowTitle"]).ToString();
                    pmb.MessageText = App._resources["RemoveDefaultQuestion"] as string;
                }

                pmb.Owner = this;
                pmb.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                pmb.Icon = this.Icon;
                pmb.ShowDialog();

                if (pmb.Result == MessageBoxWindow.ActualResult.Yes)
                {
                    NovaUtil.ResetDefaults(usersUsingDefaults);

                    // After the reset, a selected preset is reloaded through CancelButton_Click so
                    // the form matches storage; the reload can throw when the preset no longer
                    // exists, which is ignored.
                    if (PresetListBox.SelectedItems.Count > 0)
                    {
                        try
                        {
                            CancelButton_Click(null, null);
                        }
                        catch (Exception)//if preset has been deleted, the items are not loaded in list
                        {
                        }
                    }
                }
            }
            // The loading flag goes back to its value from before the dialog.
            IsAppLoading = IsLoading;
        }
        
        /// <summary>
        /// After confirmation, restores factory settings and empties the preset list, leaving the
        /// window in the unselected state. Answering No changes nothing.
        /// </summary>
        void ResetFactoryOption_Click(object sender, RoutedEventArgs e)
        {
            bool IsLoading = IsAppLoading;
            IsAppLoading = true;
            //start message box window
            MessageBoxWindow mb = new MessageBoxWindow(MessageBoxWindow.MessageType.Question, MessageBoxWindow.BoxType.YesNo);
            mb.MessageCaption = (App._resources["MainWindowTitle"]).ToString();
            mb.MessageText = App._resources["RemoveFactoryQuestion"] as string;
            mb.Owner = this;
            mb.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            mb.Icon = this.Icon;
            mb.ShowDialog();
            //end message box window

            if (mb.Result == MessageBoxWindow.ActualResult.Yes)
            {
                NovaUtil.ResetFactory();

                MainWindowViewModel data = this.DataContext as MainWindowViewModel;
                data.PresetList.Clear();
                StateUnselected();
            }
            IsAppLoading = IsLoading;
        }
        
        /// <summary>
        /// Takes the Content and GeneratePDF crumbs out of the root's children while a breadcrumb
        /// drop-down is open, and keeps them in _deletedNovaCrumbs. Only the first match of each
        /// name is removed. The Closed handler below must run to put them back.
        /// </summary>
        void breadcrumb_BreadcrumbItemDropDownOpened(object sender, BreadcrumbItemEventArgs e)
        {
            //removed unnecessary crumb(Content and GeneratePDF)
            ObservableCollection<NovaCrumb> tbCollection = ((sender as BreadcrumbBar).Root as NovaCrumb).Crumbs;

            var list = tbCollection.Where(p => p.Name == App._resources["Content"].ToString());
            if (list.Count() > 0)
            {
                // list is materialised into a List before the Remove, so removing from
                // tbCollection does not disturb the query being read.
                _deletedNovaCrumbs.Add(list.ToList()[0]);
                tbCollection.Remove(_deletedNovaCrumbs.Last());
            }
            list = tbCollection.Where(p => p.Name == App._resources["GeneratePDF"].ToString());
            if (list.Count() > 0)
            {
                _deletedNovaCrumbs.Add(list.ToList()[0]);
                tbCollection.Remove(_deletedNovaCrumbs.Last());
            }
        }
        
        /// <summary>
        /// Restores the crumbs removed when the drop-down opened and empties the holding list.
        /// Restored crumbs are appended, so they return at the end of Crumbs rather than their old
        /// positions. The Contains check keeps a crumb from being added twice.
        /// </summary>
        void breadcrumb_BreadcrumbItemDropDownClosed(object sender, BreadcrumbItemEventArgs e)
        {
            //added removed ption crumb (Content and GeneratePDF)
            NovaCrumb tbCollection = (sender as BreadcrumbBar).Root as NovaCrumb;

            foreach (NovaCrumb deletedNovaCrumb in _deletedNovaCrumbs)
            {
                if (!tbCollection.Crumbs.Contains(deletedNovaCrumb))
                {
                    tbCollection.Crumbs.Add(deletedNovaCrumb);
                }
            }
            _deletedNovaCrumbs.Clear();
        }
        
        /// <summary>
        /// If a preset is selected with unsaved changes (Save enabled) and fails validation,
        /// closing is cancelled outright. Otherwise TrySaveBeforeClosing runs with cancel allowed.
        /// </summary>
        void Window_Closing(object sender, CancelEventArgs e)
        {
            bool canSave = true;
            if (PresetListBox.SelectedItem != null && SaveButton.IsEnabled)
            {
                canSave = ValidateSavePreset(NovaUtil.Instance.Views[(PresetListBox.SelectedItem as Preset).Component].GuiHandler.RootComponent);
            }

            if (canSave)
            {
                TrySaveBeforeClosing(true, e);
            }
            else
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Offers to save unsaved changes, then stores window placement and runs shutdown steps.
        /// allowCancel picks OK/Cancel buttons; otherwise Yes/No. Only Cancel with allowCancel
        /// stops the close. Answering No closes without saving.
        /// </summary>
        private void TrySaveBeforeClosing(bool allowCancel, CancelEventArgs e)
        {
            if (SaveButton.IsEnabled && PresetListBox.SelectedItem != null)
            {
                //save profile
                bool nameNotSet = false;
                // A name is required: outside vendor mode any preset with a null or empty name
                // needs one; in vendor mode only a non-root preset does.
                if (!App.VendorMode)
                {
                    if (NovaUtil.Instance.Views[(PresetListBox.SelectedItem as Preset).Component].GuiHandler.RootComponent.CurrentPreset.Metadata.Name == null ||
                    NovaUtil.Instance.Views[(PresetListBox.SelectedItem as Preset).Component].GuiHandler.RootComponent.CurrentPreset.Metadata.Name == string.Empty)
                    {
                        nameNotSet = true;
                    }
                }

                if (App.VendorMode && !NovaUtil.Instance.Views[(PresetListBox.SelectedItem as Preset).Component].GuiHandler.RootComponent.CurrentPreset.IsRoot)
                {
                    if (NovaUtil.Instance.Views[(PresetListBox.SelectedItem as Preset).Component].GuiHandler.RootComponent.CurrentPreset.Metadata.Name == null ||
                        NovaUtil.Instance.Views[(PresetListBox.SelectedItem as Preset).Component].GuiHandler.RootComponent.CurrentPreset.Metadata.Name == string.Empty)
                    {
                        nameNotSet = true;
                    }
                }
                

                MessageBoxWindow mb;
                if (allowCancel)
                {
                    mb = new MessageBoxWindow(MessageBoxWindow.MessageType.Question, MessageBoxWindow.BoxType.OKCancel);
                }
                else
                {
                    mb = new MessageBoxWindow(MessageBoxWindow.MessageType.Question, MessageBoxWindow.BoxType.YesNo);
                }
                mb.MessageCaption = (App._resources["MainWindowTitle"]).ToString();
                mb.MessageText = nameNotSet ? App._resources["SaveBeboreClosingWithProfileNameMessage"] as string : App._resources["SaveBeboreClosingMessage"] as string;

                if (nameNotSet)
                {
                    // With no name set, the dialog shows a text box; its text becomes the preset
                    // name before saving.
                    mb.SetInputTextBoxVisibility(Visibility.Visible);
                }

                mb.Owner = this;
                mb.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                mb.Icon = this.Icon;

                bool? dialogResult = mb.ShowDialog();

                // The result is acted on only when ShowDialog returned a value; then mb.Result,
                // not the bool, decides between save and cancel.
                if (dialogResult.HasValue)
                {
                    if (mb.Result == MessageBoxWindow.ActualResult.Yes || mb.Result == MessageBoxWindow.ActualResult.OK)
                    {
                        if (nameNotSet)
                        {
                            NovaUtil.Instance.Views[(PresetListBox.SelectedItem as Preset).Component].GuiHandler.RootComponent.CurrentPreset.Metadata.Name = mb.Input;
                        }
                        // Saving goes through the normal Save button handler with null arguments,
                        // so that handler must accept them.
                        SaveButton_Click(null, null);
                    }
                    else
                    {
                        if (allowCancel && mb.Result == MessageBoxWindow.ActualResult.Cancel)
                        {
                            e.Cancel = true;
                        }
                    }
                }
            }

            try
            {
                //save new settings configuration
                App.UserPrefs.Maximized = this.WindowState == System.Windows.WindowState.Maximized;
                App.UserPrefs.WindowHeight = this.Height;
                App.UserPrefs.WindowWidth = this.Width;
                App.UserPrefs.WindowTop = this.Top;
                App.UserPrefs.WindowLeft = this.Left;
                App.UserPrefs.Save();

                //uninit telemetry
                if (!e.Cancel)
                {
                    try
                    {
                        // Errors from the close handler are ignored so the following
                        // StartApplication call still runs.
                        controlsManagement.CloseHandler.Close();
                    }
                    catch
                    { }
                    Ops.UtilOps.StartApplication(App.OEMID, "GoogleAnalytics", -1, "", false, false);
                }
            }
            catch
            {
            }
        }
        
        /// <summary>
        /// Shows the About dialog modally at a fixed 720 by 560 size. aboutWindow is reused only if
        /// it is still set; the Closed handler resets it to null, so after a normal close the next
        /// click builds a fresh one. AboutWindow.IsOpened is a static flag true while the dialog is
        /// up.
        /// </summary>
        void AboutButton_Click(object sender, RoutedEventArgs e)
        {
            AboutWindow aboutC = new AboutWindow(App.GetComputerCode(), this.Icon);

            if (aboutWindow == null)
            {
                aboutWindow = aboutC;
                aboutWindow.ShowInTaskbar = false;
                aboutWindow.Closed += new EventHandler(aboutWindow_Closed);
            }

            aboutWindow.Width = 720;
            aboutWindow.Height = 560;
            aboutWindow.Icon = this.Icon;

            aboutC.LoadData(false);

            AboutWindow.IsOpened = true;

            aboutWindow.Owner = this;
            aboutWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            aboutWindow.ResizeMode = ResizeMode.NoResize;
            aboutWindow.ShowDialog();
        }
        
        /// <summary>
        /// Clears the open flag and the window reference, so a later click hooks Closed on a new
        /// instance.
        /// </summary>
        void aboutWindow_Closed(object sender, EventArgs e)
        {
            AboutWindow.IsOpened = false;
            aboutWindow = null;
        }
        
        /// <summary>
        /// Turns off all three scope filters and clears the name filter.
        /// </summary>
        void FilterClear_Click(object sender, RoutedEventArgs e)
        {
            MainWindowViewModel data = this.DataContext as MainWindowViewModel;
            data.PrivateFilter = false;
            data.PublicFilter = false;
            data.AllFilter = false;
            data.NameFilter = string.Empty;
        }

        /// <summary>
        /// Clearing only the name also turns the all filter back on, unlike FilterClear_Click,
        /// which leaves every flag off.
        /// </summary>
        void FilterNameClear_Click(object sender, RoutedEventArgs e)
        {
            MainWindowViewModel data = this.DataContext as MainWindowViewModel;
            data.NameFilter = string.Empty;
            data.AllFilter = true;
        }

        /// <summary>
        /// Puts the caret at the end of the filter text with nothing selected; this uses the
        /// view-model's NameFilter length, so it assumes the box text equals NameFilter.
        /// </summary>
        void NameFilterBox_Focus(object sender, RoutedEventArgs e)
        {
            MainWindowViewModel data = this.DataContext as MainWindowViewModel;
            nameFilterBox.CaretIndex = data.NameFilter.Length;
            nameFilterBox.SelectionLength = 0;
        }

        /// <summary>
        /// Marks three keys handled before the box sees them: Right or Delete with the caret at the
        /// end of the text, and End when the text is empty. Example: text "abc" with caret at 3
        /// swallows Right; caret at 1 lets it through.
        /// </summary>
        private void nameFilterBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            MainWindowViewModel data = this.DataContext as MainWindowViewModel;


            if (e.Key == System.Windows.Input.Key.Right && data.NameFilter.Length == nameFilterBox.CaretIndex)
            {
                e.Handled = true;
                return;
            }

            if (e.Key == System.Windows.Input.Key.Delete && data.NameFilter.Length == nameFilterBox.CaretIndex)
            {
                e.Handled = true;
                return;
            }

            if (e.Key == System.Windows.Input.Key.End && data.NameFilter.Length == 0)
            {
                e.Handled = true;
                return;
            }
        }

        /// <summary>
        /// The breadcrumb menu selection runs only after CheckForSaving agrees; it then re-raises
        /// Click on the menu item that started it. A refusal returns without raising it, so the
        /// selection does not proceed.
        /// </summary>
        void breadcrumb_MenuSelectionChanging(object sender, RoutedEventArgs e)
        {
            if (!CheckForSaving(PresetListBox.SelectedItem as Preset, PresetListBox)) return;
            (e.OriginalSource as MenuItem).RaiseEvent(new RoutedEventArgs(MenuItem.ClickEvent));
        }

        /// <summary>
        /// Same gate for breadcrumb buttons: the clicked element's BreadcrumbButton ancestor gets a
        /// Click and its SelectCommand runs, only after the save check passes.
        /// </summary>
        void breadcrumb_ButtonSelectionChanging(object sender, RoutedEventArgs e)
        {
            if (!CheckForSaving(PresetListBox.SelectedItem as Preset, PresetListBox)) return;
            BreadcrumbButton button = Util.TryFindParentByType(e.OriginalSource as DependencyObject, typeof(BreadcrumbButton)) as BreadcrumbButton;
            button.RaiseEvent(new RoutedEventArgs(BreadcrumbButton.ClickEvent));
            BreadcrumbButton.SelectCommand.Execute(null, button);
        }

        /// <summary>
        /// Opens the import window modally. Event handlers are attached through controlsManagement
        /// before ShowDialog, because ShowDialog blocks until the window closes.
        /// </summary>
        void ImportProfiles_Click(object sender, RoutedEventArgs e)
        {
            ImportProfilesWindow win = new ImportProfilesWindow(this);
            win.Owner = this;

            controlsManagement.AddWindowEventHandlers(win, false);
            win.ShowDialog();
        }
    }
}
