using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;

namespace ProfileManager
{
    // Required to support navigation and guided mode
    internal class NovaStateMachine
    {
        #region Members
        static NovaStateMachine _instance;
        System.Collections.ObjectModel.Collection<NovaState> _history;
        NovaState _currentState;
        #endregion

        public class NovaState
        {
            public NovaView View { get; set; }
            public Guid Component { get; set; }
            public WAFramework.Preset Preset { get; set; }
            public string SemanticPath { get; set; }
        }

        NovaStateMachine()
        {
            _history = new System.Collections.ObjectModel.Collection<NovaState>();
            _currentState = null;
        }

        public MainWindow MainWindow { get; set; }

        #region Public Properties

        public static NovaStateMachine Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new NovaStateMachine();
                }
                return _instance;

            }
        }

        public NovaState CurrentState
        {
            get { return _currentState; }
        }

        #endregion

        #region Public Nav Methods

        ///<summary>
        /// Control the back navigation. 
        /// </summary>
        /// <returns>void</returns>
        /// <remarks>
        /// History is held as a flat collection of previously visited components.
        /// Find the current state. Test if we can navigate back i.e. would go out of
        /// bounds of collection. If ok then move back one item. Select the new history
        /// item from the collection.
        /// </remarks>
        public void Back()
        {
            int i = _history.IndexOf(_currentState);
            if (i > 0)
            {
                CheckStateResult result = NovaUtil.CheckState(_history[i - 1].Component);
                if (result != CheckStateResult.None)
                {
                    _currentState = _history[i - 1];
                    CheckNavButtons();
                    UpdateBreadCrumb(_currentState.SemanticPath);
                    DisplayPresetList(_currentState.Component, false, result == CheckStateResult.New, _currentState.SemanticPath);
                    SwitchView(_currentState.View, _currentState.SemanticPath);
                }
            }
        }

        ///<summary>
        /// Control the forward navigation. 
        /// </summary>
        /// <returns>void</returns>
        /// <remarks>
        /// History is held as a flat collection of previously visited components.
        /// Find the current state. Test if we can navigate forward i.e. would go out of
        /// bounds of collection. If ok then move forward one item. Select the new history
        /// item from the collection.
        /// </remarks>
        public void Next()
        {
            int i = _history.IndexOf(_currentState);
            if (i < _history.Count - 1)
            {
                CheckStateResult result = NovaUtil.CheckState(_history[i + 1].Component);
                if (result != CheckStateResult.None)
                {
                    _currentState = _history[i + 1];
                    CheckNavButtons();
                    UpdateBreadCrumb(_currentState.SemanticPath);
                    DisplayPresetList(_currentState.Component, true, result == CheckStateResult.New, _currentState.SemanticPath);
                    SwitchView(_currentState.View, _currentState.SemanticPath);
                }

            }
        }

        ///<summary>
        /// Control the jump to navigation. 
        /// </summary>
        /// <param name="guid">GUID of the component to jump to</param>
        /// <param name="semanticPath">The semantic path to the component</param>
        /// <returns>void</returns>
        /// <remarks>
        /// History is held as a flat collection of previously visited components.
        /// Try to find history item with the componet specified by the arc. If
        /// we find one then make that our current state.
        /// If a component is not found in the history then we need to work out
        /// where to add the new component to the history. We want/need to add
        /// the new component AFTER the current one and replace whatever follows.
        /// NOTE: special case is when we are travelling backwards through our
        /// navigation and we hit a component we haven't visited before.
        /// </remarks>
        public void Jump(Guid guid, string semanticPath)
        {
            try
            {
                if (!this.MainWindow.CheckForSaving(this.MainWindow.PresetListBox.SelectedItem as WAFramework.Preset, this.MainWindow.PresetListBox))
                {
                    return;
                }

                bool IsLoading = ProfileManager.MainWindow.IsAppLoading;

                ProfileManager.MainWindow.IsAppLoading = true;

                NovaView view = NovaUtil.Instance.Views[guid];
                if (_currentState != null)
                {
                    bool found = false;
                    bool back = false;
                    // Iterate through history looking for our target view
                    foreach (NovaState state in _history)
                    {
                        if (state == _currentState)
                        {
                            back = true;
                        }
                        if (state.View == view)
                        {
                            // we have arrived back to a previous history state by going back and forth
                            found = true;
                            CheckStateResult oldFound = NovaUtil.CheckState(state.Component);
                            {
                                if (oldFound != CheckStateResult.None)
                                {
                                    _currentState = state;
                                    DisplayPresetList(_currentState.Component, back, oldFound == CheckStateResult.New, _currentState.SemanticPath);
                                    SwitchView(view, _currentState.SemanticPath);
                                    CheckNavButtons();
                                }
                            }
                            break;
                        }
                    }
                    if (!found)
                    {
                        // see where we are in history
                        int currentIndex = _history.IndexOf(_currentState);
                        if (currentIndex != _history.Count - 1)
                        {
                            if (_history[currentIndex + 1].View != view)
                            {
                                // remove history
                                while (_history.Count != currentIndex + 1)
                                {
                                    _history.RemoveAt(_history.Count - 1);
                                }

                                // add new history and navigate to it
                                CheckStateResult result = NovaUtil.CheckState(guid);
                                if (result != CheckStateResult.None)
                                {
                                    _currentState = AddHistory(guid, null, semanticPath);
                                    DisplayPresetList(_currentState.Component, true, result == CheckStateResult.New, _currentState.SemanticPath);
                                    SwitchView(view, _currentState.SemanticPath);
                                    CheckNavButtons();
                                }
                            }
                            else
                            {
                                // move forward one in history
                                CheckStateResult result = NovaUtil.CheckState(_history[currentIndex + 1].Component);
                                if (result != CheckStateResult.None)
                                {
                                    _currentState = _history[currentIndex + 1];
                                    DisplayPresetList(_currentState.Component, true, result == CheckStateResult.New, _currentState.SemanticPath);
                                    SwitchView(view, _currentState.SemanticPath);
                                    CheckNavButtons();
                                }
                            }
                        }
                        else
                        {
                            // at the end of history, not previously visited so valid
                            CheckStateResult result = NovaUtil.CheckState(guid);
                            if (result != CheckStateResult.None)
                            {
                                _currentState = AddHistory(guid, null, semanticPath);
                                DisplayPresetList(_currentState.Component, true, result == CheckStateResult.New, _currentState.SemanticPath);
                                SwitchView(view, _currentState.SemanticPath);
                                CheckNavButtons();
                            }
                        }
                    }
                }
                else
                {
                    // first time in, we have to start somewhere in the view model 
                    CheckStateResult result = NovaUtil.CheckState(guid);
                    if (result != CheckStateResult.None)
                    {
                        _currentState = AddHistory(guid, null, semanticPath);
                        SwitchView(view, _currentState.SemanticPath);
                        DisplayPresetList(_currentState.Component, true, result == CheckStateResult.New, _currentState.SemanticPath);
                    }
                }

                ProfileManager.MainWindow.IsAppLoading = IsLoading;
            }
            catch (Exception ex)
            {
                ServiceClient.Utils.WriteLog(ServiceClient.Utils.LogClient, Path.GetFileName(new System.Diagnostics.StackFrame(true).GetFileName()), new System.Diagnostics.StackFrame(true).GetFileLineNumber(), "ERROR", "Jump: Error - " + ex.Message);
            }
        }

        ///<summary>
        /// Navigation when we come into Nova via a tile
        /// a like Jump - but this method sets everything up for
        /// display.
        /// </summary>
        public void Manage(Guid guid, WAFramework.Preset selectedPreset, bool createNew, string semanticPath)
        {
            ServiceClient.Utils.WriteLog(ServiceClient.Utils.LogClient, Path.GetFileName(new System.Diagnostics.StackFrame(true).GetFileName()), new System.Diagnostics.StackFrame(true).GetFileLineNumber(), "TRACE", "Manage: start");

            if (!this.MainWindow.CheckForSaving(this.MainWindow.PresetListBox.SelectedItem as WAFramework.Preset, this.MainWindow.PresetListBox))
            {
                return;
            }

            ServiceClient.Utils.WriteLog(ServiceClient.Utils.LogClient, Path.GetFileName(new System.Diagnostics.StackFrame(true).GetFileName()), new System.Diagnostics.StackFrame(true).GetFileLineNumber(), "TRACE", "Manage: before getting view");

            NovaView view = NovaUtil.Instance.Views[guid];

            ServiceClient.Utils.WriteLog(ServiceClient.Utils.LogClient, Path.GetFileName(new System.Diagnostics.StackFrame(true).GetFileName()), new System.Diagnostics.StackFrame(true).GetFileLineNumber(), "TRACE", "Manage: after getting view");

            // see where we are in history
            int currentIndex = _history.IndexOf(_currentState);
            if (currentIndex != _history.Count - 1)
            {
                if (_history[currentIndex + 1].View != view)
                {
                    // remove history
                    while (_history.Count != currentIndex + 1)
                    {
                        _history.RemoveAt(_history.Count - 1);
                    }

                    // add new history and navigate to it
                    CheckStateResult result = NovaUtil.CheckState(guid);
                    if (result != CheckStateResult.None)
                    {
                        _currentState = AddHistory(guid, selectedPreset, semanticPath);
                        DisplayPresetList(_currentState.Component, true, (result == CheckStateResult.New) ? true : createNew, _currentState.SemanticPath);
                        SwitchView(view, semanticPath);
                        if ((result == CheckStateResult.New) || createNew) this.MainWindow.ScrollUp(selectedPreset);
                        CheckNavButtons();
                        UpdateBreadCrumb(_currentState.SemanticPath);
                    }
                }
                else
                {
                    // move forward one in history
                    CheckStateResult result = NovaUtil.CheckState(_history[currentIndex + 1].Component);
                    if (result != CheckStateResult.None)
                    {
                        _currentState = _history[currentIndex + 1];
                        _currentState.Preset = selectedPreset;

                        DisplayPresetList(_currentState.Component, true, (result == CheckStateResult.New) ? true : createNew, _currentState.SemanticPath);
                        SwitchView(view, _currentState.SemanticPath);
                        if ((result == CheckStateResult.New) || createNew) this.MainWindow.ScrollUp(selectedPreset);
                        CheckNavButtons();
                        UpdateBreadCrumb(_currentState.SemanticPath);
                    }
                }
            }
            else
            {
                // at the end of history, not previously visited so valid
                CheckStateResult result = NovaUtil.CheckState(guid);
                if (result != CheckStateResult.None)
                {
                    _currentState = AddHistory(guid, selectedPreset, semanticPath);
                    DisplayPresetList(_currentState.Component, true, (result == CheckStateResult.New) ? true : createNew, _currentState.SemanticPath);
                    SwitchView(view, _currentState.SemanticPath);
                    if ((result == CheckStateResult.New) || createNew) this.MainWindow.ScrollUp(selectedPreset);
                    CheckNavButtons();
                    UpdateBreadCrumb(_currentState.SemanticPath);
                }
            }

            ServiceClient.Utils.WriteLog(ServiceClient.Utils.LogClient, Path.GetFileName(new System.Diagnostics.StackFrame(true).GetFileName()), new System.Diagnostics.StackFrame(true).GetFileLineNumber(), "TRACE", "Manage: end");

        }

        #endregion

        #region Private Methods


        ///<summary>
        /// Control the enabling/disabling of the nav buttons. 
        /// </summary>
        /// <returns>void</returns>
        /// <remarks>
        /// We enable/disable the buttons so that the user knows which
        /// way (if any) they can travel. 
        /// </remarks>
        private void CheckNavButtons()
        {
            int currentIndex = _history.IndexOf(_currentState);
            this.MainWindow.BackButton.IsEnabled = (currentIndex == 0) ? false : true;
            this.MainWindow.NextButton.IsEnabled = (currentIndex == _history.Count - 1) ? false : true;
        }

        ///<summary>
        /// Control the selection in the breadcrumb.
        /// </summary>
        /// <param name="semanticPath">The semantic path to the view to select in the breadcrumb</param>
        /// <returns>void</returns>
        public void UpdateBreadCrumb(string semanticPath)
        {
            string name = String.Empty;

            string[] jumps = semanticPath.Split(new char[] { '/' });
            foreach (string s in jumps)
            {
                foreach (KeyValuePair<Guid, NovaView> pair in NovaUtil.Instance.Views)
                {
                    if ((pair.Value.Crumb != null) && (pair.Value.Crumb.SemanticName.ToLower().Equals(s.ToLower())))
                    {
                        name += pair.Value.Crumb.Name + "\\";
                        break;
                    }
                }
            }

            this.MainWindow.SelectCrumb(name);
        }

        ///<summary>
        /// Add a new component to the end of the history held in our flat collection.
        /// </summary>
        private NovaState AddHistory(Guid guid, WAFramework.Preset preset, string semanticPath)
        {
            NovaState state = new NovaState { View = NovaUtil.Instance.Views[guid], Component = guid, Preset = preset, SemanticPath = semanticPath };
            _history.Add(state);
            return state;
        }

        ///<summary>
        /// Switch the selected item in the main tab control.
        /// </summary>
        /// <param name="view">NovaView - the view to switch into view</param>
        /// <param name="semanticPath">The semantic path to the view in the breadcrumb</param>
        /// <returns>void</returns>
        /// <remarks>
        /// If the current state has no preset, a new default based preset is
        /// set on the view before its tab is selected.
        /// </remarks>
        public void SwitchView(NovaView view, string semanticPath)
        {
            try
            {
                if (_currentState.Preset == null)
                {
                    // No preset chosen yet, show a default based one
                    WAFramework.Preset defaultPreset = NovaUtil.CreateNewDefaultBasedPreset(_currentState.Component);
                    view.GuiHandler.SetPreset(defaultPreset, true);
                }

                this.MainWindow.ManagementTabControl.SelectedIndex = view.TabIndex;
            }
            catch (Exception ex)
            {
                ServiceClient.Utils.WriteLog(ServiceClient.Utils.LogClient, Path.GetFileName(new System.Diagnostics.StackFrame(true).GetFileName()), new System.Diagnostics.StackFrame(true).GetFileLineNumber(), "ERROR", "SwitchView: Error - " + ex.Message);
            }
        }

        ///<summary>
        /// Render a preset list for the UI to display.
        /// </summary>
        /// <param name="component">What component are we displaying in the list for?</param>
        /// <param name="forward">is the user traveling forwards or backwards?</param>
        /// <param name="semanticPath">semanticPath of the target view</param>
        /// <param name="createNew">if true create a new preset</param>
        /// <returns>void</returns>
        private void DisplayPresetList(Guid component, bool forward, bool createNew, string semanticPath)
        {
            try
            {
                this.MainWindow.CheckEditMode();

                MainWindowViewModel wafVM = this.MainWindow.DataContext as MainWindowViewModel;

                NovaUtil.RefreshPresetCollection(wafVM.PresetList, component, false);

                if (component == Guid.Parse("24A7772A-B55E-4FAC-8DE2-9811DA6D927C"))
                {
                    //all profiles
                    this.MainWindow.CurrentPresetListTitle.Content = App._resources["AllProfilesLabel"].ToString();
                    this.MainWindow.CurrentPresetListSubTitle.Visibility = Visibility.Collapsed;
                    this.MainWindow.ShowSelectProfilesCheck.Visibility = Visibility.Visible;
                }
                else
                {
                    this.MainWindow.CurrentPresetListSubTitle.Visibility = Visibility.Visible;
                    this.MainWindow.ShowSelectProfilesCheck.Visibility = Visibility.Collapsed;
                    this.MainWindow.CurrentPresetListTitle.Content = NovaUtil.Instance.Views[component].Crumb.Name + " - " + App._resources["PresetsLabel"].ToString();
                    ResourceDictionary dict = new ResourceDictionary();
                    dict.Source = new Uri("pack://application:,,,/WAFramework;component/presetsresources.xaml", UriKind.RelativeOrAbsolute);
                    string[] path = semanticPath.Split(new char[] { '/' });
                    string key = string.Empty;
                    if ((path != null) && (path.Length > 0))
                    {
                        string[] words = path[path.Length - 1].Split(new char[] { ' ' });
                        if ((words != null) && (words.Length > 0))
                        {
                            foreach (string s in words)
                            {
                                key += System.Globalization.CultureInfo.CurrentCulture.TextInfo.ToTitleCase(s.ToLower());
                            }
                        }
                        key += "Question";
                    }
                    this.MainWindow.CurrentPresetListSubTitle.Content = (dict[key] != null) ? dict[key].ToString() : string.Empty;
                }
                if (createNew)
                {
                    // Create and select a new preset for this component
                    this.MainWindow.CreateNewPresetByComponent(component);
                }
                else if ((_currentState.Preset != null) && (!_currentState.Preset.IsTemporary))
                {
                    // Move on from last time if this is an older preset which exists
                    this.MainWindow.PresetListBox.SelectedItem = WAFramework.Util.SelectPresetInList(wafVM.PresetList, _currentState.Preset);
                }
                else
                {
                    // Otherwise select the first item
                    if (this.MainWindow.PresetListBox.Items.Count > 0) this.MainWindow.PresetListBox.SelectedIndex = 0;
                }
            }
            catch (Exception ex)
            {
                ServiceClient.Utils.WriteLog(ServiceClient.Utils.LogClient, Path.GetFileName(new System.Diagnostics.StackFrame(true).GetFileName()), new System.Diagnostics.StackFrame(true).GetFileLineNumber(), "ERROR", "DisplayPresetList: Error - " + ex.Message);
            }
        }
        #endregion
    }
}
