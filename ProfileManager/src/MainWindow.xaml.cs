/*
 * Implements the main Profile Manager window and answers application queries for the rest of the
 * program, such as OEM id, names, version, loading state and hover text for the active page. The
 * constructor registers window messages, builds the UI and restores the saved window geometry.
 * DelayedInit then sets the MainWindowViewModel as DataContext, which SelectActiveProfile and the
 * preset-creation methods need before they run. The state functions switch the toolbar, filter
 * controls and current view between unselected, read-only, selected and editing. The New and Copy
 * handlers set the static IsAppLoading flag (and ApplyFilters for New) while they create a preset,
 * give it a unique name with AutoNumberPreset and add it to the view model's list.
 */
using LayoutEditor;
using ActivationClientLibrary;
using CTLUtil;
using Ops;
using ServiceClient;
using NovaPDFUtils;
using NovaPDFUtils.NovaCustomControls;
using NovaPDFUtils.BreadcrumbDefinition;
using ProfileManager.Pages;
using ProfileManager.Groups;
using Telemetry;
using WAFramework;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Shapes;

namespace ProfileManager
{
    public partial class MainWindow : IAppData
    {
        /// <summary>
        /// Entry point of the native ReadString in the 32-bit library, reached only through
        /// ReadString below.
        /// </summary>
        [DllImport("NovaImportx86.dll", EntryPoint = "ReadString")]
        private static extern Int32 ReadString_x86([MarshalAs(UnmanagedType.LPWStr)] string wszVal, [MarshalAs(UnmanagedType.LPWStr)] out string p_pstrValue);
        /// <summary>
        /// Entry point of the same function in the 64-bit library, reached only through ReadString
        /// below.
        /// </summary>
        [DllImport("NovaImportx64.dll", EntryPoint = "ReadString")]
        private static extern Int32 ReadString_x64([MarshalAs(UnmanagedType.LPWStr)] string wszVal, [MarshalAs(UnmanagedType.LPWStr)] out string p_pstrValue);

        /// <summary>
        /// Picks the library that matches the process bitness, because a process can load only
        /// native DLLs of its own bitness. The native Int32 result and the out string are passed
        /// back unchanged.
        /// </summary>
        public static int ReadString([MarshalAs(UnmanagedType.LPWStr)] string wszVal, [MarshalAs(UnmanagedType.LPWStr)] out string p_pstrValue)
        {
            if (Environment.Is64BitProcess)
                return ReadString_x64(wszVal, out p_pstrValue);
            else
                return ReadString_x86(wszVal, out p_pstrValue);
        }

        #region Members

        /// <summary>
        /// Set to true by StateEditNew when a freshly created preset enters edit mode.
        /// </summary>
        private bool _addedNew = false;
        /// <summary>
        /// Cleared by StateEditNew once the new preset is selected and locked for editing.
        /// </summary>
        private bool _changed = false;
        private bool _shouldJump = false;


        private List<NovaCrumb> _deletedNovaCrumbs = new List<NovaCrumb>();
        private Window aboutWindow = null;

        /// <summary>
        /// Set to true around programmatic changes, such as New, Copy and navigation Jump, so that
        /// IsUserInteraction reports false while code rather than the user changes the UI.
        /// </summary>
        public static bool IsAppLoading;
        /// <summary>
        /// Returned by GetPredefinedSelectedValue and reset to an empty string by
        /// SetEmptyPredefinedSelectedValue.
        /// </summary>
        public static string PredefinedSelectedValue;
        public static string SecondAdditionalInfo;

        public static ResourceDictionary _resources;

        public static ControlsManagement controlsManagement;
        public static bool LayoutRefreshed = false;
        public static bool ActionsRefreshed = false;

        /// <summary>
        /// Message ids filled in by the constructor. Each name is prefixed with App.OEMID, so
        /// windows of different OEM builds get distinct registered messages.
        /// </summary>
        private UInt32 WM_LICENSE_CHANGED;
        private UInt32 WM_LICENSE_DEACTIVATED;
        private UInt32 WM_LANGUAGE_CHANGED;
        private UInt32 WM_SEND_TELEMETRY;

        #endregion Members

        public string GetOemID()
        {
            return App.OEMID;
        }

        public string GetPredefinedSelectedValue()
        {
            return PredefinedSelectedValue;
        }

        public void SetEmptyPredefinedSelectedValue()
        {
            PredefinedSelectedValue = String.Empty;
        }

        /// <summary>
        /// Uses the executing assembly, which contains this class, while GetAppVersion below reads
        /// the entry assembly, so the two can describe different assemblies when this code is
        /// hosted by another program.
        /// </summary>
        public string GetAppName()
        {
            return Assembly.GetExecutingAssembly().GetName().Name;
        }

        public System.Version GetAppVersion()
        {
            return Assembly.GetEntryAssembly().GetName().Version;
        }

        public string GetProductName()
        {
            return App.ProductName;
        }

        /// <summary>
        /// True only when no programmatic change is in progress and the layout editor reports that
        /// its update has finished.
        /// </summary>
        public bool IsUserInteraction()
        {
            return (!IsAppLoading && LayoutEditorControl.FinishedUpdateEvent.FinishedUpdate());
        }

        public string GetRemoteAddress()
        {
            return App.RemoteAddress;
        }

        /// <summary>
        /// Returns the hover text of the Actions page or the Layout editor, whichever is on the
        /// selected profile tab and under the mouse. Otherwise it returns an empty string.
        /// Dispatcher.Invoke runs the lambda synchronously on the UI thread, so the captured local
        /// is set before the method returns.
        /// </summary>
        public string GetAdditionalInfo()
        {
            string sAdditionalInformation = String.Empty;
            try
            {
                ProfilePages currentProfilePages = null;

                this.Dispatcher.Invoke(new Action(() =>
                {
                    // A Border as tab content means the selected management tab holds no profile
                    // pages, so the result stays empty.
                    if (((TabItem)this.ManagementTabControl.SelectedItem).Content is Border) return;

                    currentProfilePages = ((TabItem)this.ManagementTabControl.SelectedItem).Content as ProfilePages;
                    TabControl profileTabControl = currentProfilePages.ProfileTabControl;
                    if (((TabItem)profileTabControl.SelectedItem).Name == "Actions")
                        if (ManageProfilePages.ActionsPage.IsMouseOver)
                        {
                            sAdditionalInformation = ManageProfilePages.ActionsPage.AdditionalInfo;
                        }
                    if (((TabItem)profileTabControl.SelectedItem).Name == "Layout")
                        if (ManageProfilePages.LayoutEditor.IsMouseOver)
                        {
                            sAdditionalInformation = ManageProfilePages.LayoutEditor.AdditionalInfo;
                        }
                }));
            }
            finally { }
            return sAdditionalInformation;
        }

        /// <summary>
        /// Works like GetAdditionalInfo but reads the secondary hover text of the same two pages.
        /// </summary>
        public string GetSecondAdditionalInfo()
        {
            string sAdditionalInformation = string.Empty;
            try
            {
                ProfilePages currentProfilePages = null;

                this.Dispatcher.Invoke(new Action(() =>
                {
                    if (((TabItem)this.ManagementTabControl.SelectedItem).Content is Border) return;

                    currentProfilePages = ((TabItem)this.ManagementTabControl.SelectedItem).Content as ProfilePages;
                    TabControl profileTabControl = currentProfilePages.ProfileTabControl;
                    if (((TabItem)profileTabControl.SelectedItem).Name == "Actions")
                        if (ManageProfilePages.ActionsPage.IsMouseOver)
                        {
                            sAdditionalInformation = ManageProfilePages.ActionsPage.SecondaryAdditionalInfo;
                        }
                    if (((TabItem)profileTabControl.SelectedItem).Name == "Layout")
                        if (ManageProfilePages.LayoutEditor.IsMouseOver)
                        {
                            sAdditionalInformation = ManageProfilePages.LayoutEditor.SecondaryAdditionalInfo;
                        }
                }));
            }
            finally
            {
            }
            return sAdditionalInformation;
        }

        #region Constructor

        /// <summary>
        /// The message registrations come first, so they are in place even if building the UI
        /// fails. On a failure the constructor logs the error, shows a warning owned by this window
        /// and returns before the saved geometry is applied.
        /// </summary>
        public MainWindow()
        {
            WM_LICENSE_CHANGED = MessageHelper.RegisterWindowMessage(App.OEMID + "LicenseChanged");
            WM_LANGUAGE_CHANGED = MessageHelper.RegisterWindowMessage(App.OEMID + "LanguageChanged");
            WM_LICENSE_DEACTIVATED = MessageHelper.RegisterWindowMessage(App.OEMID + "LicenseDeactivated");
            WM_SEND_TELEMETRY = MessageHelper.RegisterWindowMessage(App.OEMID + "SendTelemetry");

            try
            {
                InitializeComponent();
                // A class-level binding on Window applies to every window in the process, so the
                // Help command in any of them raises the Click of this window's Help menu item.
                CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(ApplicationCommands.Help, (x, y) =>
                {
                    HelpMenuItem.RaiseEvent(new RoutedEventArgs(MenuItem.ClickEvent));
                }));
            }
            catch (Exception ex)
            {
                Utils.WriteLog(Utils.LogClient, System.IO.Path.GetFileName(new StackFrame(true).GetFileName()), new StackFrame(true).GetFileLineNumber(), "ERROR", "MainWindow: Exception caught - " + ex.Message);
                MessageBoxWindow messageWindow = new MessageBoxWindow(MessageBoxWindow.MessageType.Warning, MessageBoxWindow.BoxType.OK)
                {
                    MessageCaption = App._resources["MainWindowTitle"].ToString(),
                    MessageText = "There was en error initializing Profile Manager's UI components"
                };
                messageWindow.Owner = this;
                messageWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                messageWindow.Icon = Icon;
                messageWindow.ShowDialog();
                return;
            }

            // A maximized window ignores the stored size and position. Otherwise all four saved
            // values are restored.
            if (App.UserPrefs.Maximized)
            {
                WindowState = WindowState.Maximized;
            }
            else
            {
                Height = App.UserPrefs.WindowHeight;
                Width = App.UserPrefs.WindowWidth;

                Top = App.UserPrefs.WindowTop;
                Left = App.UserPrefs.WindowLeft;
            }
        }

        /// <summary>
        /// Must run before any method that casts DataContext to MainWindowViewModel, or those casts
        /// yield null. The New, Copy and Delete buttons are collapsed when their semantic nodes are
        /// marked hidden.
        /// </summary>
        public void DelayedInit()
        {
            var viewModel = new MainWindowViewModel();
            DataContext = viewModel;
            breadcrumb.Root = viewModel.NavTree;
            
            ContentType newType = NovaUtil.Instance.GetSemanticNode("management actions/new");
            ContentType copyType = NovaUtil.Instance.GetSemanticNode("management actions/copy");
            ContentType deleteType = NovaUtil.Instance.GetSemanticNode("management actions/delete");
            if (newType.Hidden)
                NewButton.Visibility = Visibility.Collapsed;

            if (copyType.Hidden)
                CopyButton.Visibility = Visibility.Collapsed;

            if (deleteType.Hidden)
                DeleteButton.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Selects the first preset whose Id equals App.ActiveProfile parsed as a Guid. An empty or
        /// unparsable value, or no match, leaves the selection unchanged, and any exception is only
        /// logged.
        /// </summary>
        public void SelectActiveProfile()
        {
            try
            {
                Guid idActiveProfile = Guid.Empty;
                if (App.ActiveProfile != string.Empty && Guid.TryParse(App.ActiveProfile, out idActiveProfile))
                {
                    MainWindowViewModel viewModel = this.DataContext as MainWindowViewModel;
                    IEnumerable<Preset> presetList = viewModel.PresetList.Where(p => p.Id == idActiveProfile);
                    if (presetList.Count() > 0)
                    {
                        PresetListBox.SelectedItem = presetList.ToList()[0];
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.WriteLog(Utils.LogClient, System.IO.Path.GetFileName(new StackFrame(true).GetFileName()), new StackFrame(true).GetFileLineNumber(), "ERROR", "SelectActiveProfile: Error - " + ex.Message);
            }
        }

        /// <summary>
        /// Only views with a tab index of 0 or more get DelayedLink. Views with -1 are not on a tab
        /// and are skipped.
        /// </summary>
        public void DelayedLink()
        {
            try
            {
                foreach (NovaView view in NovaUtil.Instance.Views.Values)
                {
                    if (view.TabIndex > -1) view.GuiHandler.DelayedLink();
                }
            }
            catch (Exception ex)
            {
                Utils.WriteLog(Utils.LogClient, System.IO.Path.GetFileName(new StackFrame(true).GetFileName()), new StackFrame(true).GetFileLineNumber(), "ERROR", "DelayedLink: Error - " + ex.Message);
            }
        }

        #endregion Constructor

        #region State functions -- called when state changed

        /// <summary>
        /// With nothing selected the current view is disabled, and only New plus the filter
        /// controls can be used.
        /// </summary>
        public void StateUnselected()
        {
            NovaStateMachine.Instance.CurrentState.View.GuiHandler.Enable(false);

            NewButton.IsEnabled = true;
            CopyButton.IsEnabled = false;
            DeleteButton.IsEnabled = false;
            SaveButton.IsEnabled = false;
            CancelButton.IsEnabled = false;

            nameFilterBox.IsEnabled = true;
            publicFilterRadioButton.IsEnabled = true;
            privateFilterRadioButton.IsEnabled = true;
            ClearFilterButton.IsEnabled = true;
            ActiveButton.IsEnabled = false;
        }

        /// <summary>
        /// The view is disabled, and New and Copy are available while Delete, Save and Cancel are
        /// not. ActiveButton is enabled only when something is selected; otherwise it keeps its
        /// previous state.
        /// </summary>
        public void StateReadOnly()
        {
            NovaStateMachine.Instance.CurrentState.View.GuiHandler.Enable(false);

            NewButton.IsEnabled = true;
            CopyButton.IsEnabled = true;
            DeleteButton.IsEnabled = false;
            SaveButton.IsEnabled = false;
            CancelButton.IsEnabled = false;

            nameFilterBox.IsEnabled = true;
            publicFilterRadioButton.IsEnabled = true;
            privateFilterRadioButton.IsEnabled = true;
            ClearFilterButton.IsEnabled = true;

            if(PresetListBox.SelectedItems != null && PresetListBox.SelectedItems.Count > 0)
                EnableActiveButton();
        }

        /// <summary>
        /// Selects the item only if the list already has entries, scrolls it into view and applies
        /// the editing button set. _changed is cleared last, so whatever those steps did, the new
        /// preset starts out unchanged.
        /// </summary>
        public void StateEditNew(Preset item)
        {
            _addedNew = true;

            if (PresetListBox.Items.Count > 0)
            {
                PresetListBox.SelectedItem = item;
            }
            ScrollUp(item);

            StateEditExisting();

            _changed = false;
        }

        /// <summary>
        /// Same as read-only except that the view is enabled and Delete is available.
        /// </summary>
        public void StateSelected()
        {
            NovaStateMachine.Instance.CurrentState.View.GuiHandler.Enable(true);

            NewButton.IsEnabled = true;
            CopyButton.IsEnabled = true;
            DeleteButton.IsEnabled = true;
            SaveButton.IsEnabled = false;
            CancelButton.IsEnabled = false;

            nameFilterBox.IsEnabled = true;
            publicFilterRadioButton.IsEnabled = true;
            privateFilterRadioButton.IsEnabled = true;
            ClearFilterButton.IsEnabled = true;

            if (PresetListBox.SelectedItems != null && PresetListBox.SelectedItems.Count > 0)
                EnableActiveButton();
        }

        /// <summary>
        /// Only Save and Cancel stay enabled, and the filters are locked so the edited preset
        /// cannot be filtered out of the list. The view's enabled state is left as it is.
        /// </summary>
        public void StateEditExisting()
        {
            NewButton.IsEnabled = false;
            CopyButton.IsEnabled = false;
            DeleteButton.IsEnabled = false;
            SaveButton.IsEnabled = true;
            CancelButton.IsEnabled = true;

            nameFilterBox.IsEnabled = false;
            publicFilterRadioButton.IsEnabled = false;
            privateFilterRadioButton.IsEnabled = false;
            ClearFilterButton.IsEnabled = false;

            ActiveButton.IsEnabled = false;
        }

        /// <summary>
        /// Gives the preset a name unique in presetList. Special regex characters in futureName are
        /// escaped, and names equal to futureName, optionally followed by " (n)", are collected.
        /// Example: with "Default" and "Default (2)" in the list, 2 is used and the name becomes
        /// "Default (3)". With only "Default (2)" the result is also "Default (3)", because any
        /// match triggers numbering. With no match at all, futureName is used unchanged.
        /// </summary>
        private void AutoNumberPreset(Preset preset, string futureName, System.Collections.ObjectModel.ObservableCollection<Preset> presetList)
        {
            string _oldName = preset.Metadata.Name;
            string regexFutureName = futureName.Replace("\\", "\\\\")
                                        .Replace(".", "\\.")
                                        .Replace("(", "\\(")
                                        .Replace(")", "\\)")
                                        .Replace("+", "\\+")
                                        .Replace("?", "\\?")
                                        .Replace("*", "\\*")
                                        .Replace("{", "\\{")
                                        .Replace("}", "\\}")
                                        .Replace("[", "\\[")
                                        .Replace("]", "\\]")
                                        .Replace("|", "\\|")
                                        .Replace("^", "\\^")
                                        .Replace("$", "\\$");

            IEnumerable<string> presets = presetList
                .Where(p => System.Text.RegularExpressions.Regex.IsMatch(p.Metadata.Name, "^(" + regexFutureName + ")(\\s\\([0-9]+\\))?$"))
                .Select(p => p.Metadata.Name);

            List<string> el = presets.ToList();
            if (el.Count == 0)
            {
                preset.Metadata.Name = futureName;
            }
            else
            {
                List<int> usedNumbers = new List<int>();
                foreach (string cPreset in el)
                {
                    // Splitting on both parentheses turns "Default (4)" into "Default ", "4" and
                    // "". The number must be the next-to-last part and the last part must be
                    // empty, so the ")" has to end the name. A bare "Default" gives one part and
                    // adds no number.
                    string[] splitCPreset = cPreset.Split(new char[] { '(', ')' });
                    int splitCPresetLength = splitCPreset.Count();
                    int currentIndex;
                    if (splitCPresetLength > 2 && int.TryParse(splitCPreset[splitCPresetLength - 2], out currentIndex) && splitCPreset[splitCPresetLength - 1] == string.Empty)
                    {
                        usedNumbers.Add(currentIndex);
                    }
                }
                // The search starts at 2, so the first duplicate of a bare name becomes " (2)".
                // The lowest unused number wins, which fills gaps.
                for (int si = 2; si < int.MaxValue; ++si)
                {
                    if (!usedNumbers.Contains(si))
                    {
                        preset.Metadata.Name = futureName + " (" + si.ToString() + ")";
                        break;
                    }
                }
            }
            // A name longer than 256 characters reverts to the name the preset had on entry.
            if (preset.Metadata.Name.Length > 256)
            {
                preset.Metadata.Name = _oldName;
            }
        }

        #endregion State functions

        #region Click Handlers

        /// <summary>
        /// Filters are off while the preset is created, so the new preset is not hidden by the name
        /// or public/private filters before editing starts. IsAppLoading marks the changes as
        /// programmatic.
        /// </summary>
        private void NewButton_Click(object sender, RoutedEventArgs e)
        {
            IsAppLoading = true;
            ApplyFilters = false;
            CreateNewPresetByComponent(NovaStateMachine.Instance.CurrentState.Component);
            ApplyFilters = true;
            IsAppLoading = false;
        }

        /// <summary>
        /// Name and description may be resource keys. Outside vendor mode they are replaced with
        /// the resource text before numbering, so the uniqueness check compares displayed names.
        /// The preset is marked private, added to the list unsaved and put in edit-new state.
        /// </summary>
        public void CreateNewPresetByComponent(Guid component)
        {
            Preset newPreset = NovaUtil.CreateNewDefaultBasedPreset(component);

            newPreset.IsPrivate = true;
            MainWindowViewModel viewModel = this.DataContext as MainWindowViewModel;
            if (!App.VendorMode && App._resources.Contains(newPreset.Metadata.Name))
                AutoNumberPreset(newPreset, App._resources[newPreset.Metadata.Name].ToString(), viewModel.PresetList);
            else
                AutoNumberPreset(newPreset, newPreset.Metadata.Name, viewModel.PresetList);

            if (!App.VendorMode && App._resources.Contains(newPreset.Metadata.Description))
                newPreset.Metadata.Description = App._resources[newPreset.Metadata.Description].ToString();

            viewModel.PresetList.Add(newPreset);
            StateEditNew(newPreset);
        }

        /// <summary>
        /// Does the same work as CreateNewPresetByComponent and also returns the created preset.
        /// </summary>
        public Preset CreateNewPresetByComponentTest(Guid component)
        {
            Preset newPreset = NovaUtil.CreateNewDefaultBasedPreset(component);

            newPreset.IsPrivate = true;
            MainWindowViewModel viewModel = this.DataContext as MainWindowViewModel;
            if (!App.VendorMode && App._resources.Contains(newPreset.Metadata.Name))
                AutoNumberPreset(newPreset, App._resources[newPreset.Metadata.Name].ToString(), viewModel.PresetList);
            else
                AutoNumberPreset(newPreset, newPreset.Metadata.Name, viewModel.PresetList);

            if (!App.VendorMode && App._resources.Contains(newPreset.Metadata.Description))
                newPreset.Metadata.Description = App._resources[newPreset.Metadata.Description].ToString();

            viewModel.PresetList.Add(newPreset);
            StateEditNew(newPreset);
            return newPreset;
        }

        /// <summary>
        /// Does nothing without a selection. Otherwise it loads the selected preset through
        /// LoadPreset with true as the second argument and names it with " - Copy" plus
        /// auto-numbering. It then saves it at once and refreshes the list with the copy as
        /// argument.
        /// </summary>
        private void CopyButton_Click(object sender, RoutedEventArgs e)
        {
            IsAppLoading = true;
            if (PresetListBox.SelectedItems.Count > 0)
            {
                Preset selectedPreset = PresetListBox.SelectedItem as Preset;
                Preset copiedPreset = NovaUtil.Instance.LoadPreset(selectedPreset.Id, true);

                if (!App.VendorMode && App._resources.Contains(copiedPreset.Metadata.Name))
                    AutoNumberPreset(copiedPreset, App._resources[copiedPreset.Metadata.Name].ToString() + " - Copy", (DataContext as MainWindowViewModel).PresetList);
                else
                    AutoNumberPreset(copiedPreset, copiedPreset.Metadata.Name + " - Copy", (DataContext as MainWindowViewModel).PresetList);

                // only the admin can make the copy private
                if (NovaUtil.Instance.AdminMode == true)
                {
                    // Outside admin mode the copy keeps whatever IsPrivate value LoadPreset
                    // returned.
                    copiedPreset.IsPrivate = selectedPreset.IsPrivate;
                }

                if (!App.VendorMode && App._resources.Contains(copiedPreset.Metadata.Description))
                    copiedPreset.Metadata.Description = App._resources[copiedPreset.Metadata.Description].ToString();

                NovaUtil.Instance.SavePreset(copiedPreset, true);
                RefreshPresetList(copiedPreset);
            }
            IsAppLoading = false;
        }

        #endregion Click Handlers
    }
}
