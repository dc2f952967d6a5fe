/*
 * Implements a WPF group control for editing presets that can hold nested copies of itself. Each
 * group binds its local panel's atoms to a RootComponent, and a parent keeps child groups in named
 * StackPanels, one visible child per entry in its current preset's References list for that
 * semantic key. SetPreset loads a preset and, when recursive, grows or collapses child groups to
 * match. The add, remove and selection handlers edit the panel and the References list at the same
 * index, and children report edits upward through ChildChangedEvent. IsAppChanging makes
 * PresetSelectionChanged skip its work while presets are loaded in code, and ApplyRestrictions
 * shows or enables parts from the semantic node for SemanticPath.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using WAFramework;
using ServiceClient;
using ProfileManager.Pages;

namespace ProfileManager
{
    public class NovaWork : Atom
    {
        #region protected members

        /// <summary>
        /// Name passed to FindName for the panel that holds this group's own atoms;
        /// ApplyRestrictions, ApplyComponent, FocusName and GroupHeader_Expand all use it, and the
        /// constructor sets it to LocalPanel.
        /// </summary>
        protected string _localPanelName;
        /// <summary>
        /// Child group kinds keyed by the semantic segment that also keys the preset's References;
        /// each SubGroupData gives the control type to create, the StackPanel that hosts those
        /// children and header settings. Both GetGroupData overloads search its values one by one.
        /// </summary>
        protected Dictionary<string, SubGroupData> _childrenData;

        #endregion protected members

        #region dependency properties

        /// <summary>
        /// Slash-separated path of this group; CreateGroup builds a child's path from the parent
        /// path, a slash and the child's key, and ApplyRestrictions looks up its restriction node
        /// with the full path. Defaults to an empty string.
        /// </summary>
        public static DependencyProperty SemanticPathProperty = DependencyProperty.Register("SemanticPath", typeof(string), typeof(NovaWork), new PropertyMetadata(""));

        /// <summary>
        /// Bubbling routed event; PresetsBoxList_SelectionChanged raises it by retagging the list's
        /// own selection arguments, so ancestors listening for NewActionAdded receive the selection
        /// change.
        /// </summary>
        public static readonly RoutedEvent NewActionAddedEvent = EventManager.RegisterRoutedEvent("NewActionAdded", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ActionsPage));

        #endregion dependency properties

        #region event members

        public delegate void ChildChangedHandler(object sender);
        /// <summary>
        /// Raised by OnChildChanged with this group as sender; CreateGroup subscribes the parent's
        /// ChildChangedEventHandler, so the parent can store the child's newly selected preset in
        /// its References.
        /// </summary>
        public event ChildChangedHandler ChildChangedEvent;

        public event RoutedEventHandler NewActionAdded
        {
            add { AddHandler(NewActionAddedEvent, value); }
            remove { RemoveHandler(NewActionAddedEvent, value); }
        }

        #endregion event members

        #region constructor

        /// <summary>
        /// Every group starts as a root-level group with an empty child map; CreateGroup sets
        /// RootLevelGroup to false on the groups it makes, which lets PostModifyValue act on them.
        /// </summary>
        public NovaWork()
        {
            IsAppChanging = false;
            _childrenData = new Dictionary<string, SubGroupData>();
            _localPanelName = "LocalPanel";
            RootLevelGroup = true;
        }

        #endregion constructor

        #region methods

        /// <summary>
        /// Empty in the base class; CreateGroup calls it with true before ApplyComponent on every
        /// child it makes.
        /// </summary>
        public virtual void InitComponents(bool enableManagement)
        {
        }

        /// <summary>
        /// This and the next two helpers look up a named atom and change only its Visibility; when
        /// the name is not found in this group they do nothing.
        /// </summary>
        public virtual void ShowAdminTools()
        {
            var atom = FindName("AdminToolsAtom") as Atom;
            if (atom != null)
            {
                atom.Visibility = Visibility.Visible;
            }            
        }
        public virtual void ShowAdminDefault()
        {
            var atom = FindName("AdminDefaultAtom") as Atom;
            if (atom != null)
            {
                atom.Visibility = Visibility.Visible;
            }            
        }
        public virtual void HideAdminDefault()
        {
            var atom = FindName("AdminDefaultAtom") as Atom;
            if (atom != null)
            {
                atom.Visibility = Visibility.Collapsed;
            }            
        }
        /// <summary>
        /// Empty in the base class.
        /// </summary>
        public virtual void DelayedLink()
        {
        }

        /// <summary>
        /// Pass null to restrict the local panel, or the name of another StackPanel. The node's
        /// Hidden and Disabled flags apply to this group, its header and its separator, and they
        /// override each child's own flags: a hidden node hides every matched child atom even when
        /// that child is not hidden itself.
        /// </summary>
        public virtual void ApplyRestrictions(string groupName)
        {
            // When no StackPanel of that name exists the method changes nothing, not even this
            // group's own visibility.
            StackPanel panel = FindName((groupName == null) ? _localPanelName : groupName) as StackPanel;
            if (panel != null)
            {
                // The node is looked up with the full SemanticPath, while CheckViewAvailability
                // uses only the last segment of a path.
                CTLUtil.ContentType node = NovaUtil.Instance.GetSemanticNode(this.SemanticPath);

                // Behavior flags are stored as well as applied, so the stored state matches what
                // Show and the panel's IsEnabled display.
                this.Behavior.IsVisible = !node.Hidden;
                this.Behavior.IsAvailable = !node.Disabled;

                Show((!node.Hidden));
                panel.IsEnabled = (!node.Disabled);

                GroupHeader header = FindName("GroupHeader") as GroupHeader;
                if (header != null)
                {
                    header.Visibility = (node.Hidden) ? Visibility.Collapsed : Visibility.Visible;
                    header.IsEnabled = (!node.Disabled);
                }

                SeparatorAtom separator = FindName("SeparatorAtom") as SeparatorAtom;
                if (separator != null)
                {
                    separator.Visibility = (node.Hidden) ? Visibility.Collapsed : Visibility.Visible;
                    separator.IsEnabled = (!node.Disabled);
                }

                // Only direct children of the panel are examined: atoms are matched to content
                // nodes by Name, and nested StackPanels are treated as sub-group containers.
                foreach (UIElement element in panel.Children)
                {
                    //If the control is atom, apply all behaviors
                    if (element is Atom)
                    {
                        Atom atom = element as Atom;
                        foreach (CTLUtil.ContentType child in node.ContentNode)
                        {
                            // The first content node carrying the atom's name is applied and the
                            // search stops; atoms with no matching node keep their current state.
                            if (child.Name == atom.Name)
                            {
                                if (node.Hidden)
                                {                                    
                                    atom.Behavior.IsVisible = false;
                                    atom.Show(false);
                                }
                                else
                                {
                                    atom.Behavior.IsVisible = !child.Hidden;
                                    atom.Show(!child.Hidden);
                                }
                                if (node.Disabled)
                                {
                                    atom.Behavior.IsAvailable = false;
                                    atom.Enable(false);
                                }
                                else
                                {
                                    atom.Behavior.IsAvailable = !child.Disabled;
                                    atom.Enable(!child.Disabled);
                                }
                                // Collapsible is copied and the atom is then collapsed at once, so
                                // a restriction pass leaves each matched atom collapsed.
                                atom.Behavior.IsCollapsable = child.Collapsible;
                                atom.Collapse(true);
                                break;
                            }
                        }
                    }
                    //If the control is a group, recursive check for restrictions
                    else if (element is StackPanel)
                    {
                        StackPanel group = element as StackPanel;
                        // A hidden or disabled parent node only collapses or disables a nested
                        // panel as a whole; the NovaWork children inside apply their own
                        // restrictions only when neither flag is set.
                        if (node.Hidden)
                        {                            
                            group.Visibility = Visibility.Collapsed;                            
                        }
                        else if(node.Disabled)
                        {
                            group.IsEnabled = false;
                        }
                        else
                        {
                        // Each child group passes null, so it restricts its own local panel using
                        // its own SemanticPath.
                        foreach (UIElement child in group.Children)
                        {
                            if (child is NovaWork)
                            {
                                ((NovaWork)child).ApplyRestrictions(null);
                            }
                        }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds one child group for the given key. Order matters: SemanticPath is set before
        /// ApplyRestrictions reads it, and the handlers and RootLevelGroup are set before
        /// InitComponents and ApplyComponent run. The child receives this parent's select, add and
        /// remove handlers, so those clicks are handled by the parent that owns the panel and the
        /// References list.
        /// </summary>
        protected virtual NovaWork CreateGroup(string semantic, SubGroupData groupData)
        {
            // GroupType must derive from NovaWork and have a parameterless constructor, because
            // the result of CreateInstance is used without a null check.
            NovaWork newComponent = Activator.CreateInstance(groupData.GroupType) as NovaWork;
            // Example: a parent at Profile with key Bookmarks gives the child the path
            // Profile/Bookmarks.
            newComponent.SemanticPath = SemanticPath + "/" + semantic;
            newComponent.ApplyRestrictions(null);
            //force get children components values
            newComponent.PreModifyHandler = PreModifyHandler;
            newComponent.ChangedValueHandler = ChangedValueHandler;
            newComponent.RootLevelGroup = false;
            newComponent.InitComponents(true);            
            newComponent.ApplyComponent();
            // Lets the child report a new selection to ChildChangedEventHandler, which writes it
            // into this parent's References at the child's index.
            newComponent.ChildChangedEvent += new ChildChangedHandler(ChildChangedEventHandler);
            newComponent.SetEventHandlers(new RoutedEventHandler(PresetSelectionChanged),
                                          new RoutedEventHandler(AddButton_Click),
                                          new RoutedEventHandler(RemoveButton_Click));

            // The first header shows the group's display name; the second is only collapsed when
            // HideSecondGroupHeader is set, and is otherwise left as it is.
            GroupHeader header = newComponent.FindName("GroupHeader") as GroupHeader;
            if (header != null)
            {
                header.GroupTitle = groupData.GroupName;
            }
            header = newComponent.FindName("SecondGroupHeader") as GroupHeader;
            if (header != null)
            {
                if (groupData.HideSecondGroupHeader)
                {
                    header.Visibility = Visibility.Collapsed;
                }
            }

            // Registers window event handlers for this parent control, once for each child
            // created.
            MainWindow.controlsManagement.AddWindowEventHandlers(this, true);
            return newComponent;
        }

        #endregion methods

        #region properties

        /// <summary>
        /// Both handler properties are copied from parent to child in CreateGroup.
        /// </summary>
        public WAFramework.Component.PreModifyEventHandler PreModifyHandler
        {
            get;
            set;
        }

        public WAFramework.Component.ChangedValueEventHandler ChangedValueHandler
        {
            get;
            set;
        }

        /// <summary>
        /// Component whose CurrentPreset, Presets, SelectedPreset and PredefinedSelectedValue this
        /// group reads and writes; ApplyComponent makes it the DataContext of the local panel's
        /// children, and most methods here assume it is set.
        /// </summary>
        public WAFramework.Component RootComponent
        {
            get;
            set;
        }

        /// <summary>
        /// True for a group built directly, false for one made by CreateGroup; PostModifyValue
        /// creates a custom preset only when it is false.
        /// </summary>
        public bool RootLevelGroup
        {
            get;
            set;
        }

        /// <summary>
        /// Set true while SetPreset or PostModifyValue change selections in code;
        /// PresetSelectionChanged skips its work for a node while that node's flag is set.
        /// </summary>
        public bool IsAppChanging
        {
            get;
            set;
        }

        public string SemanticPath
        {
            get { return GetValue(SemanticPathProperty) as string; }
            set { SetValue(SemanticPathProperty, value); }
        }

        #endregion properties

        #region event handlers

        /// <summary>
        /// Both click handlers act on the nearest NovaWork ancestor of the clicked element, not
        /// necessarily this instance, and pass true for New or false for Manage. The view opens
        /// only when CheckViewAvailability allows it.
        /// </summary>
        protected void PresetNew_Click(object sender, RoutedEventArgs args)
        {
            NovaWork newGroupControl = (Util.TryFindParentByBase(sender as DependencyObject, typeof(NovaWork)) as NovaWork);
            if(newGroupControl != null && CheckViewAvailability(newGroupControl.SemanticPath, true))
            {                
                //Manage current preset
                NovaStateMachine.Instance.Manage(newGroupControl.RootComponent.GUID, newGroupControl.RootComponent.SelectedPreset, true, newGroupControl.SemanticPath);
            }
            // IsAppLoading is cleared in every case, including when no ancestor is found or the
            // view is unavailable.
            MainWindow.IsAppLoading = false;
        }

        protected void PresetManage_Click(object sender, RoutedEventArgs args)
        {
            NovaWork newGroupControl = (Util.TryFindParentByBase(sender as DependencyObject, typeof(NovaWork)) as NovaWork);            
            if (newGroupControl != null && CheckViewAvailability(newGroupControl.SemanticPath, false))
            {                
                //Manage current preset
                NovaStateMachine.Instance.Manage(newGroupControl.RootComponent.GUID, newGroupControl.RootComponent.SelectedPreset, false, newGroupControl.SemanticPath);
            }
            MainWindow.IsAppLoading = false;
        }

        /// <summary>
        /// The lists are refreshed first, so the current preset is then selected in the refreshed
        /// content.
        /// </summary>
        protected void ComboBox_Expanded(object sender, RoutedEventArgs args)
        {
            RefreshComboLists();
            SelectCurrentPreset();
        }

        /// <summary>
        /// Expanding shows and collapsing hides each atom in the local panel; non-atom children
        /// such as nested group panels are left alone.
        /// </summary>
        protected void GroupHeader_Expand(object sender, ExpandClickEventArgs e)
        {
            StackPanel localPanel = this.FindName(_localPanelName) as StackPanel;
            foreach (UIElement element in localPanel.Children)
            {
                if (element is Atom)
                {
                    (element as Atom).Collapse(!e.IsExpanded);
                }
            }
            e.Handled = true;
        }

        /// <summary>
        /// Like GroupHeader_Expand but over ProfileLocalPanel; AdminDefaultAtom follows the header
        /// only in admin or vendor mode and otherwise keeps its current state.
        /// </summary>
        protected void GeneralHeader_Expand(object sender, ExpandClickEventArgs e)
        {
            StackPanel localPanel = this.FindName("ProfileLocalPanel") as StackPanel;
            foreach (UIElement element in localPanel.Children)
            {
                if (element is Atom)
                {
                    
                    if (!(element as Atom).Name.Equals("AdminDefaultAtom")
                        || ((element as Atom).Name.Equals("AdminDefaultAtom") && (NovaUtil.Instance.AdminMode || App.VendorMode)))
                    {
                        (element as Atom).Collapse(!e.IsExpanded);
                    }
                }
            }
            e.Handled = true;
        }

        /// <summary>
        /// Adds a sibling right after the group whose button was clicked. A collapsed child is
        /// reused before a new one is created; the default contextual preset is inserted into
        /// References at the same position, keeping panel order and References order aligned.
        /// Example: visible A and B plus collapsed C, add clicked on A: C moves to index 1, giving
        /// A, C, B, and the preset goes to References index 1.
        /// </summary>
        public void AddButton_Click(object sender, RoutedEventArgs e)
        {
            // node is the clicked child group; its runtime type selects the SubGroupData entry, so
            // that type must be registered in _childrenData.
            NovaWork node = (Util.TryFindParentByBase(sender as DependencyObject, typeof(NovaWork)) as NovaWork);
            KeyValuePair<string, SubGroupData> groupData = GetGroupData(node.GetType());
            StackPanel parentPanel = this.FindName(groupData.Value.StackPanelName) as StackPanel;
            string semantic = groupData.Key;
            NovaWork childComponent = null;
            Preset childpreset = NovaUtil.GetDefaultContextualPreset(node.SemanticPath);
            // Collapsed children always come after the visible ones, because RemoveButton_Click
            // moves them to the end and SetPreset collapses only trailing ones, so the first
            // collapsed child found can be reused.
            foreach (UIElement childElem in parentPanel.Children)
            {
                if (childElem.Visibility == Visibility.Collapsed)
                {
                    childComponent = childElem as NovaWork;
                    break;
                }
            }

            if (childComponent != null)
            {
                childComponent.Visibility = Visibility.Visible;
                parentPanel.Children.Remove(childComponent);
                // The index is read after the reused child is taken out, so it is the clicked
                // group's position among the remaining children.
                int index = parentPanel.Children.IndexOf(node);
                parentPanel.Children.Insert(index + 1, childComponent);

                RootComponent.CurrentPreset.References[semantic].Insert(index + 1, childpreset);
            }
            else
            {
                // With nothing to reuse, a new group is appended and its preset appended to
                // References; both land at the end because no collapsed child follows.
                childComponent = CreateGroup(semantic, _childrenData[semantic]);
                parentPanel.Children.Add(childComponent);

                RootComponent.CurrentPreset.References[semantic].Add(childpreset);
            }
            // Loads the default preset into the child and all of its nested groups, then refreshes
            // the remove buttons and notifies the root component.
            childComponent.SetPreset(childpreset, true);
            UpdateRemoveButtons(parentPanel);

            RootComponent.OnPreModify();
        }

        /// <summary>
        /// Removing keeps the control: it is collapsed and moved to the end of the panel for
        /// AddButton_Click to reuse, and the References entry at its former index is dropped.
        /// Example: A, B, C with B removed leaves visible A, C plus collapsed B, and References
        /// index 1 is removed.
        /// </summary>
        public void RemoveButton_Click(object sender, RoutedEventArgs e)
        {
            NovaWork node = (Util.TryFindParentByBase(sender as DependencyObject, typeof(NovaWork)) as NovaWork);
            KeyValuePair<string, SubGroupData> groupData = GetGroupData(node.GetType());
            StackPanel parentPanel = this.FindName(groupData.Value.StackPanelName) as StackPanel;
            string semantic = groupData.Key;
            // Read before the control is moved, since this index identifies the matching
            // References entry.
            int index = parentPanel.Children.IndexOf(node);

            parentPanel.Children.Remove(node);
            node.Visibility = Visibility.Collapsed;
            parentPanel.Children.Add(node);

            RootComponent.CurrentPreset.References[semantic].RemoveAt(index);

            UpdateRemoveButtons(parentPanel);

            RootComponent.OnPreModify();
        }

        /// <summary>
        /// Handles a new choice in a child group's preset list. It returns early when no item was
        /// removed, and does nothing while the node is loading presets in code. A deselected
        /// temporary preset is dropped from the list, and the new preset replaces the References
        /// entry at the child's index and is loaded without recursion.
        /// </summary>
        public void PresetSelectionChanged(object sender, RoutedEventArgs args)
        {
            if (args is SelectionChangedEventArgs)
            {
                Utils.WriteLog(Utils.LogClient, System.IO.Path.GetFileName((new System.Diagnostics.StackFrame(true)).GetFileName()), (new System.Diagnostics.StackFrame(true)).GetFileLineNumber(), "TRACE", "PresetSelectionChanged: start");
                SelectionChangedEventArgs selectionArgs = (SelectionChangedEventArgs)args;
                NovaWork node = (Util.TryFindParentByBase(sender as DependencyObject, typeof(NovaWork)) as NovaWork);

                //avoid empty removal
                if (selectionArgs.RemovedItems.Count == 0)
                {
                    return;
                }

                if (node != null && !node.IsAppChanging)
                {
                    //remove last temporary preset
                    Preset removedPreset = selectionArgs.RemovedItems[0] as Preset;
                    // Only the first removed item is checked; temporary presets are the ones
                    // PostModifyValue creates when a nested group is edited.
                    if (removedPreset != null && removedPreset.IsTemporary)
                    {
                        node.RootComponent.Presets.Remove(removedPreset);
                    }

                    KeyValuePair<string, SubGroupData> groupData = GetGroupData(node.GetType());
                    StackPanel parentPanel = this.FindName(groupData.Value.StackPanelName) as StackPanel;
                    string semantic = groupData.Key;
                    // Panel position equals References index because collapsed children only
                    // follow the visible ones.
                    int index = parentPanel.Children.IndexOf(node);

                    Utils.WriteLog(Utils.LogClient, System.IO.Path.GetFileName((new System.Diagnostics.StackFrame(true)).GetFileName()), (new System.Diagnostics.StackFrame(true)).GetFileLineNumber(), "TRACE", "PresetSelectionChanged: before setting new preset");
                    if (node.RootComponent.SelectedPreset != null)
                    {
                        // PredefinedSelectedValue holds the vendor resource name for vendor
                        // presets and is emptied for any other creator; MainWindow receives the
                        // same value.
                        if (node.RootComponent.SelectedPreset.Creator == PresetCreator.VENDOR)
                        {
                            /*  This handles the case when the user changes from a Custom profile subprofile
                                to a value corresponding to a Vendor profile subprofile.
                                This is done in order to show a (Selected custom) label and a combo with Vendor items
                            */
                            RootComponent.PredefinedSelectedValue = node.RootComponent.SelectedPreset.VendorName;
                        }
                        else
                        {
                            RootComponent.PredefinedSelectedValue = string.Empty;
                        }
                        MainWindow.PredefinedSelectedValue = RootComponent.PredefinedSelectedValue;
                        // The References of the entry being replaced go to CopyReferences first,
                        // because the next line overwrites that entry.
                        node.RootComponent.SelectedPreset.CopyReferences(RootComponent.CurrentPreset.References[semantic][index].References);
                        RootComponent.CurrentPreset.References[semantic][index] = node.RootComponent.SelectedPreset;
                        //recursive load new data
                        node.SetPreset(node.RootComponent.SelectedPreset, false);
                        // The child was loaded with recursive false, so its nested panels keep
                        // their current controls; the root component is then notified.
                        RootComponent.OnPreModify();
                    }
                    Utils.WriteLog(Utils.LogClient, System.IO.Path.GetFileName((new System.Diagnostics.StackFrame(true)).GetFileName()), (new System.Diagnostics.StackFrame(true)).GetFileLineNumber(), "TRACE", "PresetSelectionChanged: after setting new preset");
                }
                Utils.WriteLog(Utils.LogClient, System.IO.Path.GetFileName((new System.Diagnostics.StackFrame(true)).GetFileName()), (new System.Diagnostics.StackFrame(true)).GetFileLineNumber(), "TRACE", "PresetSelectionChanged: end");
            }
        }

        /// <summary>
        /// Writes the sender's selected preset into this parent's References at the sender's panel
        /// index; a null selection leaves the entry unchanged. The sender must be a registered
        /// child type that sits in its StackPanel.
        /// </summary>
        public void ChildChangedEventHandler(object sender)
        {
            NovaWork node = sender as NovaWork;
            KeyValuePair<string, SubGroupData> groupData = GetGroupData(node.GetType());
            StackPanel parentPanel = this.FindName(groupData.Value.StackPanelName) as StackPanel;
            string semantic = groupData.Key;
            int index = parentPanel.Children.IndexOf(node);
            if (node.RootComponent.SelectedPreset != null)
            {
                RootComponent.CurrentPreset.References[semantic][index] = node.RootComponent.SelectedPreset;
            }
        }

        /// <summary>
        /// Called from PostModifyValue after a nested group creates a temporary preset, so the
        /// parent's References entry is switched to it.
        /// </summary>
        public void OnChildChanged()
        {
            if (ChildChangedEvent != null)
            {
                ChildChangedEvent(this);
            }
        }

        // Named by the Bookmarks and SFTP groups' XAML. The atoms change the view values
        // themselves; these tell the window that the preset changed, or reapply the restrictions.
        protected void PresetMetadata_Click(object sender, RoutedEventArgs e)
        {
            RootComponent.OnPreModify();
        }

        protected void PresetMetadata_TagChanged(object sender, RoutedEventArgs e)
        {
            RootComponent.OnPreModify();
        }

        protected void AdminToolsAtom_Admin(object sender, RoutedEventArgs e)
        {
            RootComponent.OnPreModify();
        }

        protected void EnforceRestrictions_Click(object sender, RoutedEventArgs e)
        {
            // Reapplying also collapses every matched atom again, as ApplyRestrictions does on
            // each pass.
            ApplyRestrictions(null);
        }

        private void PresetsBoxList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The same SelectionChangedEventArgs object is retagged and raised from this control,
            // so NewActionAdded handlers see the original added and removed items.
            e.RoutedEvent = NewActionAddedEvent;
            RaiseEvent(e);
        }

        #endregion event handlers

        #region layout controller overridable methods

        /// <summary>
        /// Loads a preset: it becomes CurrentPreset and the only entry in Presets, vendor text is
        /// translated, and it is selected. With recursive true, each References key that has child
        /// data gets exactly that many visible child groups, each loaded recursively with its own
        /// entry. IsAppChanging stays true throughout, so selection handlers skip these changes.
        /// </summary>
        public virtual void SetPreset(Preset preset, bool recursive)
        {
            Utils.WriteLog(Utils.LogClient, System.IO.Path.GetFileName((new System.Diagnostics.StackFrame(true)).GetFileName()), (new System.Diagnostics.StackFrame(true)).GetFileLineNumber(), "TRACE", "SetPreset: start for preset with id: " + preset.Id + " and recursive: " + recursive);

            //avoid comboboxes load reset
            IsAppChanging = true;
            Utils.WriteLog(Utils.LogClient, System.IO.Path.GetFileName((new System.Diagnostics.StackFrame(true)).GetFileName()), (new System.Diagnostics.StackFrame(true)).GetFileLineNumber(), "TRACE", "SetPreset: after set isAppChanging");

            // This check only decides what is logged; the steps below still use RootComponent.
            if (RootComponent == null)
            {
                Utils.WriteLog(Utils.LogClient, System.IO.Path.GetFileName((new System.Diagnostics.StackFrame(true)).GetFileName()), (new System.Diagnostics.StackFrame(true)).GetFileLineNumber(), "TRACE", "SetPreset: rootcomponent is null");
            }
            else
            {
                Utils.WriteLog(Utils.LogClient, System.IO.Path.GetFileName((new System.Diagnostics.StackFrame(true)).GetFileName()), (new System.Diagnostics.StackFrame(true)).GetFileLineNumber(), "TRACE", "SetPreset: rootcomponent has id " + RootComponent.GUID);
            }

            try
            {
                Utils.WriteLog(Utils.LogClient, System.IO.Path.GetFileName((new System.Diagnostics.StackFrame(true)).GetFileName()), (new System.Diagnostics.StackFrame(true)).GetFileLineNumber(), "TRACE", "SetPreset: before setting current preset");
                // A failure while setting CurrentPreset is logged and loading continues.
                RootComponent.CurrentPreset = preset;
                Utils.WriteLog(Utils.LogClient, System.IO.Path.GetFileName((new System.Diagnostics.StackFrame(true)).GetFileName()), (new System.Diagnostics.StackFrame(true)).GetFileLineNumber(), "TRACE", "SetPreset: after setting current preset");
            }
            catch (Exception ex)
            {
                Utils.WriteLog(Utils.LogClient, System.IO.Path.GetFileName((new System.Diagnostics.StackFrame(true)).GetFileName()), (new System.Diagnostics.StackFrame(true)).GetFileLineNumber(), "ERROR", "SetPreset: exception setting current preset - " + ex.Message);
            }

            // Afterwards Presets holds only the loaded preset, so SelectCurrentPreset below
            // selects it from a one-item list.
            RootComponent.Presets.Clear();
            Utils.WriteLog(Utils.LogClient, System.IO.Path.GetFileName((new System.Diagnostics.StackFrame(true)).GetFileName()), (new System.Diagnostics.StackFrame(true)).GetFileLineNumber(), "TRACE", "SetPreset: after clearing presets list");
            RootComponent.Presets.Add(preset);
            Utils.WriteLog(Utils.LogClient, System.IO.Path.GetFileName((new System.Diagnostics.StackFrame(true)).GetFileName()), (new System.Diagnostics.StackFrame(true)).GetFileLineNumber(), "TRACE", "SetPreset: after adding new preset");

            try
            {
                // Outside vendor mode, a non-root vendor preset whose name is a resource key gets
                // the translated name, while VendorName keeps the key for PresetSelectionChanged
                // to use as PredefinedSelectedValue. The description is translated the same way
                // without keeping its key, and a text that is not a key stays unchanged.
                if (!App.VendorMode && preset.Creator == PresetCreator.VENDOR && !preset.IsRoot)
                {
                    if (App._resources.Contains(preset.Metadata.Name))
                    {
                        preset.VendorName = preset.Metadata.Name;
                        preset.Metadata.Name = App._resources[preset.Metadata.Name] as string;
                    }
                    if (App._resources.Contains(preset.Metadata.Description))
                    {
                        preset.Metadata.Description = App._resources[preset.Metadata.Description] as string;
                    }
                }
                Utils.WriteLog(Utils.LogClient, System.IO.Path.GetFileName((new System.Diagnostics.StackFrame(true)).GetFileName()), (new System.Diagnostics.StackFrame(true)).GetFileLineNumber(), "TRACE", "SetPreset: after searching for translations ");
            }
            catch (Exception ex)
            {
                Utils.WriteLog(Utils.LogClient, System.IO.Path.GetFileName((new System.Diagnostics.StackFrame(true)).GetFileName()), (new System.Diagnostics.StackFrame(true)).GetFileLineNumber(), "ERROR", "SetPreset: error searching for translations - " + ex.Message);
            }

            Utils.WriteLog(Utils.LogClient, System.IO.Path.GetFileName((new System.Diagnostics.StackFrame(true)).GetFileName()), (new System.Diagnostics.StackFrame(true)).GetFileLineNumber(), "TRACE", "SetPreset: before SelectCurrentPreset()");
            SelectCurrentPreset();
            Utils.WriteLog(Utils.LogClient, System.IO.Path.GetFileName((new System.Diagnostics.StackFrame(true)).GetFileName()), (new System.Diagnostics.StackFrame(true)).GetFileLineNumber(), "TRACE", "SetPreset: after SelectCurrentPreset()");

            // Only keys with an entry in _childrenData are loaded; other References keys are
            // ignored.
            if (recursive)
            {
                // An exception anywhere here is logged and stops loading the remaining keys and
                // children, but IsAppChanging is still reset at the end.
                try
                {
                    foreach (string semantic in preset.References.Keys)
                    {
                        if (_childrenData.ContainsKey(semantic))
                        {
                            StackPanel panel = this.FindName(_childrenData[semantic].StackPanelName) as StackPanel;
                            int refCount = preset.References[semantic].Count;

                            // Example: 2 children and 4 references append two new groups; 3
                            // children and 1 reference collapse children 1 and 2, which are kept
                            // for reuse.
                            if (panel.Children.Count < refCount)
                            {
                                while (panel.Children.Count < refCount)
                                {
                                    panel.Children.Add(CreateGroup(semantic, _childrenData[semantic]));
                                }
                            }
                            else if (panel.Children.Count > refCount)
                            {
                                for (int i = panel.Children.Count - 1; i >= refCount; --i)
                                {
                                    (panel.Children[i] as NovaWork).Visibility = Visibility.Collapsed;
                                }
                            }

                            // Runs after the visible count is settled and before the children load
                            // their presets.
                            UpdateRemoveButtons(panel);

                            // Child i receives References entry i, so panel order must match
                            // References order; collapsed trailing children are not loaded.
                            for (int i = 0; i < refCount; ++i)
                            {
                                NovaWork childComponent = panel.Children[i] as NovaWork;
                                childComponent.Visibility = Visibility.Visible;
                                childComponent.SetPreset(preset.References[semantic][i], recursive);
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    Utils.WriteLog(Utils.LogClient, System.IO.Path.GetFileName((new System.Diagnostics.StackFrame(true)).GetFileName()), (new System.Diagnostics.StackFrame(true)).GetFileLineNumber(), "ERROR", "SetPreset: error loading controls");
                }
            }
            Utils.WriteLog(Utils.LogClient, System.IO.Path.GetFileName((new System.Diagnostics.StackFrame(true)).GetFileName()), (new System.Diagnostics.StackFrame(true)).GetFileLineNumber(), "TRACE", "SetPreset: ending");
            IsAppChanging = false;
        }

        /// <summary>
        /// Each child is cast to FrameworkElement, so the local panel must hold only such elements;
        /// only the first PresetMetadataAtom gets focus.
        /// </summary>
        public void FocusName()
        {
            StackPanel localPanel = this.FindName(_localPanelName) as StackPanel;
            if (localPanel != null)
            {
                foreach (UIElement element in localPanel.Children)
                {
                    if ((element as FrameworkElement).Name == "PresetMetadataAtom")
                    {
                        Atom metadata = element as Atom;
                        metadata.FocusDefault();
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Binds each child of the local panel to RootComponent; CreateGroup calls this after
        /// InitComponents.
        /// </summary>
        public virtual void ApplyComponent()
        {
            StackPanel localPanel = this.FindName(_localPanelName) as StackPanel;
            if (localPanel != null)
            {
                foreach (UIElement element in localPanel.Children)
                {
                    (element as FrameworkElement).DataContext = this.RootComponent;
                }
            }
        }

        /// <summary>
        /// Empty in the base class; CreateGroup passes the parent's PresetSelectionChanged,
        /// AddButton_Click and RemoveButton_Click, in that order.
        /// </summary>
        public virtual void SetEventHandlers(RoutedEventHandler select, RoutedEventHandler add, RoutedEventHandler remove)
        {
        }

        #endregion layout controller overridable methods

        /// <summary>
        /// Delegates to NovaUtil for RootComponent; ComboBox_Expanded calls this before reselecting
        /// the current preset.
        /// </summary>
        public void RefreshComboLists()
        {
            Utils.WriteLog(Utils.LogClient, System.IO.Path.GetFileName((new System.Diagnostics.StackFrame(true)).GetFileName()), (new System.Diagnostics.StackFrame(true)).GetFileLineNumber(), "TRACE", "RefreshComboLists: before RefreshComboBoxContent()");
            NovaUtil.RefreshComboBoxContent(RootComponent);
            Utils.WriteLog(Utils.LogClient, System.IO.Path.GetFileName((new System.Diagnostics.StackFrame(true)).GetFileName()), (new System.Diagnostics.StackFrame(true)).GetFileLineNumber(), "TRACE", "RefreshComboLists: after RefreshComboBoxContent()");
        }

        /// <summary>
        /// StoreEnabled is off only while SelectedPreset is assigned and is turned back on
        /// afterwards, the same pattern PostModifyValue uses.
        /// </summary>
        public void SelectCurrentPreset()
        {
            RootComponent.StoreEnabled = false;

            RootComponent.SelectedPreset = Util.SelectPresetInList(RootComponent.Presets, RootComponent.CurrentPreset);

            RootComponent.StoreEnabled = true;
        }
        
        #region helper methods

        /// <summary>
        /// Returns false and shows a message when the node for the path's last segment is hidden;
        /// isNew picks the New or Manage text.
        /// </summary>
        private bool CheckViewAvailability(string semanticPath, bool isNew)
        {
            // Example: Profile/Bookmarks gives Bookmarks; a path with no slash gives LastIndexOf
            // of -1, so the whole string is used.
            string semantic = semanticPath.Substring(semanticPath.LastIndexOf('/') + 1);
            CTLUtil.ContentType content = NovaUtil.Instance.GetSemanticNode(semantic);
            if (content.Hidden)
            {
                if (isNew)
                {
                    MessageBox.Show(App._resources["SelectionNewClick"].ToString(), App._resources["MainWindowTitle"].ToString(), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
                else
                {
                    MessageBox.Show(App._resources["SelectionManageClick"].ToString(), App._resources["MainWindowTitle"].ToString(), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Called after a value changes. For a nested group whose current preset is not yet
        /// temporary, the preset is copied into a new temporary custom preset, which becomes
        /// current and selected, and the parent is told through OnChildChanged. A preset that is
        /// already temporary is edited in place with no further copy. Root-level groups only pass
        /// PredefinedSelectedValue to MainWindow.
        /// </summary>
        protected void PostModifyValue()
        {
            MainWindow.PredefinedSelectedValue = RootComponent.PredefinedSelectedValue;
            if (!RootLevelGroup)
            {
                // Held true until the end, so the selection changes below are skipped by
                // PresetSelectionChanged for this node.
                IsAppChanging = true;

                Preset oldCurrentPreset = RootComponent.CurrentPreset;
                if (!oldCurrentPreset.IsTemporary)
                {
                    //Make a new preset
                    Preset newPreset = Activator.CreateInstance(RootComponent.CurrentPreset.GetType(), RootComponent.CurrentPreset) as Preset;
                    // The copy comes from the runtime type's constructor that takes a preset, and
                    // the new Guid makes it distinct from the original.
                    newPreset.Id = Guid.NewGuid();
                    newPreset.Metadata.Name = App._resources["CustomPresetName"] as string;
                    newPreset.Creator = PresetCreator.CUSTOM;
                    if (App._resources.Contains("*CUSTOM-DESCRIPTION"))
                    {
                        newPreset.Metadata.Description = App._resources["*CUSTOM-DESCRIPTION"] as string;
                    }
                    newPreset.IsDefault = false;
                    newPreset.IsTemporary = true;
                    // IsPrivate comes from the current preset of the state machine's current view
                    // root, not from the preset being copied.
                    newPreset.IsPrivate = NovaStateMachine.Instance.CurrentState.View.GuiHandler.RootComponent.CurrentPreset.IsPrivate;
                    newPreset.CopyReferences(oldCurrentPreset.References);
                    //Assign as current
                    RootComponent.Presets.Add(newPreset);
                    RootComponent.CurrentPreset = newPreset;

                    RootComponent.StoreEnabled = false;

                    //Load and select in collection
                    RootComponent.SelectedPreset = Util.SelectPresetInList(RootComponent.Presets, newPreset);

                    RootComponent.StoreEnabled = true;

                    //update preset from comboboxlist with the old one if it exists
                    Preset colPreset = NovaUtil.Instance.GetPreset(oldCurrentPreset.Id);
                    // The loop swaps oldCurrentPreset for the list entry with the same Id, and
                    // that entry is then replaced at the same position by the copy from NovaUtil.
                    // Example: A, B, temp with A as the old preset becomes stored A, B, temp.
                    foreach (Preset pre in RootComponent.Presets)
                    {
                        if (pre.Id == oldCurrentPreset.Id)
                        {
                            oldCurrentPreset = pre;
                            break;
                        }
                    }
                    if (RootComponent.Presets.Contains(oldCurrentPreset))
                    {
                        RootComponent.Presets.Insert(RootComponent.Presets.IndexOf(oldCurrentPreset), colPreset);
                        RootComponent.Presets.Remove(oldCurrentPreset);
                    }
                    // Runs only when a new temporary preset was made, so the parent's References
                    // entry for this child points to it.
                    OnChildChanged();
                }
                IsAppChanging = false;
            }
        }

        /// <summary>
        /// Matches the exact runtime type, not a base type; with no match the pair carries a null
        /// SubGroupData, so callers need a registered type.
        /// </summary>
        protected KeyValuePair<string, SubGroupData> GetGroupData(Type groupType)
        {
            foreach (var pairData in _childrenData)
            {
                if (pairData.Value.GroupType == groupType)
                {
                    return pairData;
                }
            }
            return new KeyValuePair<string, SubGroupData>("", null);
        }

        /// <summary>
        /// Same lookup by StackPanelName, returning the same null-valued pair when nothing matches.
        /// </summary>
        protected KeyValuePair<string, SubGroupData> GetGroupData(string stackPanelName)
        {
            foreach (var pairData in _childrenData)
            {
                if (pairData.Value.StackPanelName == stackPanelName)
                {
                    return pairData;
                }
            }
            return new KeyValuePair<string, SubGroupData>("", null);
        }

        /// <summary>
        /// Shows the remove button on each child header when more than one child is visible, and
        /// hides it on child 0 when exactly one is, so the last visible group cannot be removed.
        /// With no visible children nothing changes.
        /// </summary>
        private void UpdateRemoveButtons(StackPanel panel)
        {
            var count = panel.Children.OfType<UIElement>().Where(c => c.Visibility == Visibility.Visible).Count();
            if (count > 0)
            {
                if (count == 1)
                {
                    // With one visible child it is at index 0, since collapsed children come after
                    // the visible ones.
                    NovaWork groupControl = panel.Children[0] as NovaWork;
                    GroupHeader header = groupControl.FindName("GroupHeader") as GroupHeader;
                    if (header != null)
                    {
                        header.RemoveButtonVisibility = Visibility.Collapsed;
                    }
                }
                else if (count > 1)
                {
                    // Collapsed children are included, so a reused child already shows its remove
                    // button.
                    foreach (UIElement childControl in panel.Children)
                    {
                        GroupHeader header = (childControl as NovaWork).FindName("GroupHeader") as GroupHeader;
                        if (header != null)
                        {
                            header.RemoveButtonVisibility = Visibility.Visible;
                        }

                    }
                }
            }
        }
        #endregion helper methods
    }
}
