/*
 * Manages the profile's ordered list of actions that run after a PDF is saved. Each list entry is
 * an ActionItemTemplate that pairs an ActionComponent, which wraps an ActionPreset holding the
 * execution index, the Execute flag and the fail behaviour, with a component of the concrete
 * action type that wraps the object preset it runs. RefreshPresetsLists fills one catalog
 * component per action type for the drop-down buttons, and RefreshActionPresets rebuilds the list
 * from the profile's references, sorted by execution index. Adding, deleting, moving and editing
 * entries keep the profile references and ExecutionIndexView values in step. Semantic strings such
 * as "ftp" are the shared key for profile reference lists, _childrenData entries and panel choice,
 * and the mutable selectedSemantic field carries that key between handlers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Xml.Schema;
using NovaPDFComponent.ActionComponentNamespace;
using NovaPDFComponent.AfterSaveActionComponentNamespace;
using NovaPDFComponent.AfterSaveCopyComponentNamespace;
using NovaPDFComponent.AfterSaveDeleteComponentNamespace;
using NovaPDFComponent.EmailMapiComponentNamespace;
using NovaPDFComponent.EmailSmtpComponentNamespace;
using NovaPDFComponent.FTPComponentNamespace;
using NovaPDFComponent.GeneratePDFComponent;
using NovaPDFComponent.OpenViewerComponentNamespace;
using NovaPDFComponent.SFTPComponentNamespace;
using NovaPDFUtils;
using NovaPDFUtils.NovaCustomControls;
using WAFramework;
using ProfileManager.Groups;
using System.Xml.Linq;
using LayoutEditor;
using Telemetry;
using System.Windows.Media;
using System.Windows.Input;
using NovaPDFComponent.SaveOptionsComponentNamespace;
using System.Windows;
using System.Windows.Controls;
using Component = WAFramework.Component;
using ActionComponentNamespace = NovaPDFComponent.ActionComponentNamespace;

namespace ProfileManager.Pages
{
	/// <summary>
	/// Interaction logic for ActionsPage.xaml
	/// </summary>
	public partial class ActionsPage : NovaWork, INotifyPropertyChanged
	{
		/// <summary>
		/// Catalog component for one action type, created by RefreshPresetsLists and refilled on
		/// each refresh. It holds the presets offered in that type's drop-down. List entries get
		/// their own component instances, so editing an entry never works on this object directly.
		/// </summary>
		public AfterSaveActionComponent RunApplicationComponent { get; set; }

		public AfterSaveCopyComponent AfterSaveCopyComponent { get; set; }

		public AfterSaveDeleteComponent AfterSaveDeleteComponent { get; set; }


		public EmailMapiComponent EmailMapiComponent { get; set; }

		public EmailSmtpComponent EmailSmtpComponent { get; set; }

		/// <summary>
		/// Created, initialized and cleared together with the other catalog components in
		/// RefreshPresetsLists, but no presets are copied into it there. Generate PDF list entries
		/// build their own GeneratePDFComponent in RefreshActionPresets.
		/// </summary>
		public GeneratePDFComponent GeneratePDFComponent { get; set; }

		public OpenViewerComponent OpenViewerComponent { get; set; }

		public FTPComponent FTPComponent { get; set; }

		public SFTPComponent SFTPComponent { get; set; }

		/// <summary>
		/// DropDownButtonClick rebuilds this list every time a drop-down opens. Items are added in
		/// the same order as selectedComponent.Presets, and ComboBoxListSelectionChanged relies on
		/// that order when it maps the selected index back to a preset.
		/// </summary>
		private Collection<DropDownItemTemplate> _listBoxPresets;
		public Collection<DropDownItemTemplate> ListBoxPresets
		{
			get { return _listBoxPresets; }
			set { _listBoxPresets = value; }
		}

		private Preset _currentProfile;
		/// <summary>
		/// RefreshPresetsLists loads this from ActionsData. Its References dictionary, keyed by
		/// semantic string, is the data that AddAction, deleteButton_Click and
		/// PostModifyCustomValue edit. The setter raises PropertyChanged so bindings follow a
		/// profile switch.
		/// </summary>
		public Preset CurrentProfile
		{
			get { return _currentProfile; }
			set
			{
				_currentProfile = value;
				OnPropertyChanged("CurrentProfile");
			}
		}

		/// <summary>
		/// Supplies the current profile, the edition, preset catalogs, restrictions and new
		/// contextual presets. It must be set before RefreshPresetsLists or AddNewActionComponent
		/// runs, because both dereference it without a check.
		/// </summary>
		public IAfterSaveActionsData ActionsData { get; set; }
		public NovaUtil.EditionType Edition { get; set; }

		/// <summary>
		/// Attached with += to every list-entry component when that component is built, so the
		/// value is read at that moment. Changing this property later does not affect entries that
		/// already exist.
		/// </summary>
		public Component.PreModifyEventHandler PreModifyHandler { get; set; }

		/// <summary>
		/// Short type tag from GetAdditionalInfo for the selected entry's semantic, refreshed on
		/// every selection. deleteButton_Click copies it into SecondaryAdditionalInfo before it
		/// removes the entry.
		/// </summary>
		public string AdditionalInfo;
		public string SecondaryAdditionalInfo;

		/// <summary>
		/// The catalog component picked by the last drop-down button. The New and Manage buttons,
		/// ComboBoxListSelectionChanged and the catalog swap in PostModifyCustomValue all use it.
		/// It is null until a drop-down has been opened.
		/// </summary>
		private Component selectedComponent;
		/// <summary>
		/// Set by DropDownButtonClick, and overwritten by GetObjectStackPanel whenever a panel is
		/// looked up for a preset. It therefore tracks the type of whatever entry or button was
		/// handled last, and CreateGroup and PostModifyCustomValue use it as the reference key.
		/// </summary>
		private string selectedSemantic = string.Empty;
		/// <summary>
		/// Derived from selectedSemantic in GetActionStackPanel, for example "ftp/action". It is
		/// the _childrenData key used for the per-entry action settings group.
		/// </summary>
		private string selectedActionSemantic = string.Empty;
		/// <summary>
		/// Index of the last selected list row, starting at -1 for none. RefreshActionPresets
		/// reselects this row after it rebuilds the list.
		/// </summary>
		private int selectedAction;

		/// <summary>
		/// These static event holders are reassigned in the constructor. Outside code that raises
		/// them reaches the handlers of the most recently constructed page.
		/// </summary>
		public static RefreshListsEventDef ListsRefresher;
		public static AddLayoutEventDef AddLayoutEv;
		public static UpdateActionsReferencesEventDef UpdateReferences;

		/// <summary>
		/// Behaviors keyed by atom name, as returned for "after save actions manager".
		/// ApplyRestrictions replaces the dictionary on every call.
		/// </summary>
		private Dictionary<string, AtomBehavior> _actionsBehaviors;

		/// <summary>
		/// Offset added to the list count when a new action is numbered. At 0, a third action added
		/// after two existing entries gets ExecutionIndexView 2.
		/// </summary>
		int hiddenExecutionIndexCount = 0;

		/// <summary>
		/// InitializeComponent must run first, because the later lines style and bind named XAML
		/// elements. InitComponents registers the group types that CreateGroup later creates on
		/// demand, keyed by semantic.
		/// </summary>
		public ActionsPage()
		{
			this.InitializeComponent();
			// Created before anything binds to it. RefreshActionPresets later swaps in a new
			// instance.
			this.ActionComponentsList = new ObservableCollection<ActionItemTemplate>();
			this.OpenViewerButton.SetCenterContainerStyle();
			this.RunAppButton.SetCenterContainerStyle();
			this.CopyActionButton.SetCenterContainerStyle();
			this.DeleteActionButton.SetCenterContainerStyle();
			this.EmailMapiButton.SetCenterContainerStyle();
			this.EmailSmtpButton.SetCenterContainerStyle();
			this.FTPButton.SetCenterContainerStyle();
			this.SFTPButton.SetCenterContainerStyle();
			// With the page as its own DataContext, XAML bindings resolve to page properties such
			// as ActionComponentsList and ListBoxPresets.
			this.DataContext = this;

			// The three static events are created here and wired to this instance's handlers, so
			// outside code can ask the page to reload lists, add an action for a preset, or update
			// references.
			ListsRefresher = new RefreshListsEventDef();
			ListsRefresher.RefreshListEvent += new RefreshListsEventDef.RefreshListsDelegate(ActionsManager_RefreshListEvent);

			UpdateReferences = new UpdateActionsReferencesEventDef();
			UpdateReferences.UpdateActionsReferencesEvent += new UpdateActionsReferencesEventDef.UpdateActionsReferencesDelegate(UpdateReferences_UpdateActionsReferencesEvent);

			AddLayoutEv = new AddLayoutEventDef();
			AddLayoutEv.AddLayoutEvent += new AddLayoutEventDef.AddLayoutDelegate(AddLayoutEv_AddLayoutEvent);

			this.DropDownButtons.DataContext = this;
			this.InitComponents(true);
			// PostModifyCustomValue only acts while RootLevelGroup is false. A selectedAction of
			// -1 means there is no row to restore after a refresh.
			RootLevelGroup = false;
			this.selectedAction = -1;
		}

		/// <summary>
		/// Clears the Execute flag on every open viewer and email MAPI entry. These are the same
		/// two types that CheckBox_Checked and ComboBoxListSelectionChanged refuse when the save
		/// location is a server.
		/// </summary>
		private void UpdateReferences_UpdateActionsReferencesEvent(object sender, EventArgs e)
		{
			//turn off the execution of the open viewer and email mapi actions
			foreach (ActionItemTemplate item in ActionComponentsList)
			{
				if (item.ActualComponent is OpenViewerComponent)
				{
					if (item.ActionComponent.ExecuteView)
					{
						item.ActionComponent.ExecuteView = false;
					}
				}
				else
				if (item.ActualComponent is EmailMapiComponent)
				{
					if (item.ActionComponent.ExecuteView)
					{
						item.ActionComponent.ExecuteView = false;
					}
				}
			}
		}



		/// <summary>
		/// Fills _childrenData with semantic keys that map to a group type and the StackPanel that
		/// hosts it. Top-level keys take their header title from App._resources and hide the second
		/// header. The matching "/action" keys all use ActionGroup, and their names must equal
		/// selectedSemantic plus "/action" as GetActionStackPanel builds them.
		/// </summary>
		public override void InitComponents(bool enableManagement)
		{
			_childrenData.Add("open viewer", new SubGroupData() { GroupType = typeof(ProfileManager.Groups.OpenViewerGroup), StackPanelName = "OpenViewerPanel", GroupName = App._resources["OpenViewerName"].ToString(), HideSecondGroupHeader = true });
			_childrenData.Add("after save action", new SubGroupData() { GroupType = typeof(ProfileManager.Groups.AfterSaveActionGroup), StackPanelName = "AfterSaveRunPanel", GroupName = App._resources["AfterSaveRunName"].ToString(), HideSecondGroupHeader = true });
			_childrenData.Add("after save copy", new SubGroupData() { GroupType = typeof(ProfileManager.Groups.AfterSaveCopyGroup), StackPanelName = "AfterSaveCopyPanel", GroupName = App._resources["AfterSaveCopyName"].ToString(), HideSecondGroupHeader = true });
			_childrenData.Add("after save delete", new SubGroupData() { GroupType = typeof(ProfileManager.Groups.AfterSaveDeleteGroup), StackPanelName = "AfterSaveDeletePanel", GroupName = App._resources["AfterSaveDeleteName"].ToString(), HideSecondGroupHeader = true });
			_childrenData.Add("email mapi", new SubGroupData() { GroupType = typeof(ProfileManager.Groups.EmailMapiGroup), StackPanelName = "EmailMAPIPanel", GroupName = App._resources["EmailMAPIName"].ToString(), HideSecondGroupHeader = true });
			_childrenData.Add("email smtp", new SubGroupData() { GroupType = typeof(ProfileManager.Groups.EmailSmtpGroup), StackPanelName = "EmailSMTPPanel", GroupName = App._resources["EmailSMTPName"].ToString(), HideSecondGroupHeader = true });
			_childrenData.Add("ftp", new SubGroupData() { GroupType = typeof(ProfileManager.Groups.FTPGroup), StackPanelName = "FTPPanel", GroupName = App._resources["FTPName"].ToString(), HideSecondGroupHeader = true });
			_childrenData.Add("sftp", new SubGroupData() { GroupType = typeof(ProfileManager.Groups.SFTPGroup), StackPanelName = "SFTPPanel", GroupName = App._resources["SFTPName"].ToString(), HideSecondGroupHeader = true });

			// These entries leave GroupName null and HideSecondGroupHeader false, so CreateGroup
			// writes a null title and keeps the second header visible.
			_childrenData.Add("open viewer/action", new SubGroupData() { GroupType = typeof(ProfileManager.Groups.ActionGroup), StackPanelName = "OpenViewerActionPanel" });
			_childrenData.Add("after save action/action", new SubGroupData() { GroupType = typeof(ProfileManager.Groups.ActionGroup), StackPanelName = "AfterSaveRunActionPanel" });
			_childrenData.Add("after save copy/action", new SubGroupData() { GroupType = typeof(ProfileManager.Groups.ActionGroup), StackPanelName = "AfterSaveCopyActionPanel" });
			_childrenData.Add("after save delete/action", new SubGroupData() { GroupType = typeof(ProfileManager.Groups.ActionGroup), StackPanelName = "AfterSaveDeleteActionPanel" });
			_childrenData.Add("email mapi/action", new SubGroupData() { GroupType = typeof(ProfileManager.Groups.ActionGroup), StackPanelName = "EmailMAPIActionPanel" });
			_childrenData.Add("email smtp/action", new SubGroupData() { GroupType = typeof(ProfileManager.Groups.ActionGroup), StackPanelName = "EmailSMTPActionPanel" });
			_childrenData.Add("ftp/action", new SubGroupData() { GroupType = typeof(ProfileManager.Groups.ActionGroup), StackPanelName = "FTPActionPanel" });
			_childrenData.Add("sftp/action", new SubGroupData() { GroupType = typeof(ProfileManager.Groups.ActionGroup), StackPanelName = "SFTPActionPanel" });
		}

		/// <summary>
		/// Catalogs are refreshed first because RefreshPresetsLists also reloads CurrentProfile,
		/// which RefreshActionPresets then reads.
		/// </summary>
		public void ActionsManager_RefreshListEvent(object sender, EventArgs e)
		{
			//here we update all the dropdown lists 
			this.RefreshPresetsLists();
			this.RefreshActionPresets();

		}

		/// <summary>
		/// Maps the preset's runtime type to its semantic key and adds it as a new action. A preset
		/// of any other type leaves semantic empty and nothing is added.
		/// </summary>
		void AddLayoutEv_AddLayoutEvent(object sender, Preset objectPreset)
		{
			string semantic = string.Empty;
			if (objectPreset is OpenViewerPreset)
				semantic = "open viewer";
			if (objectPreset is AfterSaveActionPreset)
				semantic = "after save action";
			else
			if (objectPreset is AfterSaveCopyPreset)
				semantic = "after save copy";
			else
			if (objectPreset is AfterSaveDeletePreset)
				semantic = "after save delete";
			else
			if (objectPreset is EmailMapiPreset)
				semantic = "email mapi";
			else
			if (objectPreset is EmailSmtpPreset)
				semantic = "email smtp";
			else
			if (objectPreset is FTPPreset)
				semantic = "ftp";
			else
			if (objectPreset is SFTPPreset)
				semantic = "sftp";

			if (semantic != string.Empty)
			{
				AddAction(objectPreset, semantic);
			}
		}
		/// <summary>
		/// A profile reference is added only when no list entry uses this preset's Id yet, because
		/// the count is taken before AddNewActionComponent appends the new entry. For example,
		/// adding FTP preset X twice gives one X under References["ftp"] and two ActionPresets
		/// under X's "action" references. References[semantic] must exist by the foreach, which
		/// holds after the first AddReference.
		/// </summary>
		public Component AddAction(Preset selectedPreset, string semantic)
		{
			if (GetNumberOfOccurencesById(selectedPreset, ActionComponentsList) == 0)
			{
				CurrentProfile.AddReference(semantic, selectedPreset);
			}
			ActionItemTemplate component = AddNewActionComponent(selectedPreset);
			// The new ActionPreset is attached to every profile reference whose Id matches, which
			// links the list entry to its object preset for saving and deletion.
			foreach (Preset preset in CurrentProfile.References[semantic])
			{
				if (preset.Id == selectedPreset.Id)
				{
					preset.AddReference("action", component.ActionComponent.CurrentPreset);
				}
			}
			// Returns the type-specific component rather than the list item, so
			// ComboBoxListSelectionChanged can bind it to the settings panel.
			return component.ActualComponent;
		}
		/// <summary>
		/// Counts list entries whose object preset has the same Id, including any entry being
		/// deleted. AddAction treats 0 as "first use", and deleteButton_Click treats 1 as "last
		/// use".
		/// </summary>
		private int GetNumberOfOccurencesById(Preset preset, Collection<ActionItemTemplate> presets)
		{
			int occurence = 0;

			foreach (ActionItemTemplate givenPreset in presets)
			{
				if (givenPreset.ActualPreset.Id.Equals(preset.Id))
					occurence++;
			}

			return occurence;
		}
		/// <summary>
		/// Builds a list entry from an object preset. It requests a new ActionPreset from the
		/// "profile/generate PDF/action" context and marks it temporary, user-created, executable,
		/// removable and stopping the operation on failure, with a fresh Guid. It mirrors those
		/// values into the ActionComponent view fields, creates the concrete component that matches
		/// the preset type, and wires the shared handlers before it appends and selects the entry.
		/// </summary>
		private ActionItemTemplate AddNewActionComponent(Preset preset)
		{
			ActionComponent actionComponent = new ActionComponent();
			actionComponent.InitView();
			// If the request returns anything other than an ActionPreset, the as cast yields null
			// and the assignments below throw.
			ActionPreset actionPreset =
				ActionsData.RequestNewContextualPreset("profile/generate PDF/action") as ActionPreset;
			actionPreset.ActionName = preset.Metadata.Name;
			actionPreset.FailAction = FailActionType.StopOperation;
			actionPreset.IsDefault = false;
			actionPreset.IsTemporary = true;
			actionPreset.IsPrivate = false;
			actionPreset.Creator = PresetCreator.User;
			actionPreset.Id = Guid.NewGuid();
			actionPreset.ShowSettingsDlg = false;
			actionPreset.Execute = true;
			actionPreset.AllowRemoval = true;
			actionComponent.Presets.Add(actionPreset);


			actionComponent.ActionNameView = preset.Metadata.Name;
			actionComponent.FailActionView = FailActionType.StopOperation;
			actionComponent.CurrentPreset = actionPreset;
			// The index is taken before the Add, so the entry is numbered by its final position.
			// With offset 0 and three entries listed, it gets 3, which is its index after the Add.
			actionComponent.ExecutionIndexView = hiddenExecutionIndexCount + ActionComponentsList.Count; ;
			actionComponent.PresetNameView = preset.Metadata.Name;
			actionComponent.Name = preset.Metadata.Name;
			actionComponent.ShowSettingsDlgView = false;
			actionComponent.ExecuteView = true;

			// The base Component stays only when the preset matches none of the eight types below.
			Component actualComp = new Component();

			if (preset is OpenViewerPreset)
				actualComp = new OpenViewerComponent();
			else
			if (preset is AfterSaveActionPreset)
				actualComp = new AfterSaveActionComponent();
			else
			if (preset is AfterSaveCopyPreset)
				actualComp = new AfterSaveCopyComponent();
			else
			if (preset is AfterSaveDeletePreset)
				actualComp = new AfterSaveDeleteComponent();
			else
			if (preset is EmailMapiPreset)
				actualComp = new EmailMapiComponent();
			else
			if (preset is EmailSmtpPreset)
				actualComp = new EmailSmtpComponent();
			else
			if (preset is FTPPreset)
				actualComp = new FTPComponent();
			else
			if (preset is SFTPPreset)
				actualComp = new SFTPComponent();

			actualComp.InitView();

			// The handler is subscribed first, and then OnValuesUpdated is raised so the new
			// component receives the current global values at once. This raises ValuesUpdated for
			// all subscribers, not just this one.
			WafGlobalInformation.Instance.ValuesUpdated += new WafGlobalEventHandler(actualComp.GlobalInformationUpdated);
			WafGlobalInformation.Instance.OnValuesUpdated();

			actualComp.Presets.Add(preset);

			actualComp.CurrentPreset = preset;
			actualComp.SelectedPreset = preset;
			actualComp.PreModifyEvent += PreModifyHandler;
			// The lambda captures actualComp, so PostModifyCustomValue always receives this
			// entry's component whatever sender is reported.
			actualComp.PostModifyCustomEvent += (sender) => PostModifyCustomValue(sender, actualComp);
			actualComp.ChangedValueEvent += ChangedValueHandler;

			var item = new ActionItemTemplate() { ActualPreset = preset, ActionComponent = actionComponent, Name = actionPreset.Metadata.Name, ActualComponent = actualComp };
			this.ActionComponentsList.Add(item);
			// Selecting the new last row makes the ListView raise
			// selectedActionsObjects_SelectionChanged, which binds the settings panels to this
			// entry.
			this.selectedActionsObjects.SelectedIndex = ActionComponentsList.Count - 1;

			actionComponent.PreModifyEvent += PreModifyHandler;
			// PreModifyHandler is attached before OnPreModify is raised, so the handler sees this
			// notification for the newly added action.
			actionComponent.OnPreModify();
			actionComponent.ChangedValueEvent += ChangedValueHandler;
			return item;
		}

		/// <summary>
		/// Moves the selected entry one slot up. The ExecutionIndexView values of the two rows are
		/// swapped, and the entry is then removed and reinserted as a new ActionItemTemplate that
		/// reuses the same component objects. For example, with A(0), B(1) and B selected, B
		/// becomes 0, A becomes 1, the list reads B, A and the selection is 0.
		/// ComboBoxListSelectionChanged calls this with null arguments, which is allowed because
		/// only the list control is read.
		/// </summary>
		private void upButton_Click(object sender, RoutedEventArgs e)
		{
			int index = selectedActionsObjects.SelectedIndex;
			if (index > 0)
			{
				var item = selectedActionsObjects.SelectedItem;
				if (item != null)
				{
					ActionComponent actionComponent = ActionComponentsList[index].ActionComponent;
					Component actualComponent = ActionComponentsList[index].ActualComponent;
					// Swapping the stored indices keeps ExecutionIndexView in step with list order
					// without renumbering the other rows.
					int index1 = ActionComponentsList[index].ActionComponent.ExecutionIndexView;
					int index2 = ActionComponentsList[index - 1].ActionComponent.ExecutionIndexView;
					ActionComponentsList[index].ActionComponent.ExecutionIndexView = index2;
					ActionComponentsList[index - 1].ActionComponent.ExecutionIndexView = index1;
					Preset preset = ActionComponentsList[index].ActualPreset;
					this.ActionComponentsList.RemoveAt(index);
					// The new template takes its Name from PresetNameView, not from the old
					// template's Name.
					this.ActionComponentsList.Insert(index - 1, new ActionItemTemplate() { ActualPreset = preset, ActualComponent = actualComponent, ActionComponent = actionComponent, Name = actionComponent.PresetNameView });
					selectedActionsObjects.SelectedIndex = index - 1;
				}
			}
		}

		/// <summary>
		/// Mirror of upButton_Click. The bound stops at the second-to-last row, because the last
		/// row has no successor to swap with.
		/// </summary>
		private void downButton_Click(object sender, RoutedEventArgs e)
		{
			int index = selectedActionsObjects.SelectedIndex;
			if ((index >= 0) && (index < selectedActionsObjects.Items.Count - 1))
			{
				var item = selectedActionsObjects.SelectedItem;
				if (item != null)
				{
					ActionComponent actionComponent = ActionComponentsList[index].ActionComponent;
					Component actualComponent = ActionComponentsList[index].ActualComponent;
					int index1 = ActionComponentsList[index].ActionComponent.ExecutionIndexView;
					int index2 = ActionComponentsList[index + 1].ActionComponent.ExecutionIndexView;
					ActionComponentsList[index].ActionComponent.ExecutionIndexView = index2;
					ActionComponentsList[index + 1].ActionComponent.ExecutionIndexView = index1;
					Preset preset = ActionComponentsList[index].ActualPreset;
					this.ActionComponentsList.RemoveAt(index);
					this.ActionComponentsList.Insert(index + 1, new ActionItemTemplate() { ActualPreset = preset, ActualComponent = actualComponent, ActionComponent = actionComponent, Name = actionComponent.PresetNameView});
					selectedActionsObjects.SelectedIndex = index + 1;
				}
			}
		}

		/// <summary>
		/// GetObjectStackPanel sets selectedSemantic from the preset's type as a side effect, so
		/// the CreateGroup call below uses the matching _childrenData key. The settings group is
		/// created once per panel and reused, and only its DataContext changes to the given
		/// component.
		/// </summary>
		public void AddEssentials(Preset objectPreset, Component actualComponent)
		{
			var panel = GetObjectStackPanel(objectPreset);
			if (panel.Children.Count == 0)
			{
				NovaWork group = CreateGroup(selectedSemantic, _childrenData[selectedSemantic]);
				panel.Children.Add(group);
			}
			panel.DataContext = actualComponent;

			SetPanelsVisibility(panel);
			var actionPanel = GetActionStackPanel(objectPreset);
			SetActionAtomsVisibility(actionPanel);
		}

		/// <summary>
		/// Shows the given panel only when the selected entry's AllowRemovalView is true, and
		/// collapses every other StackPanel in LocalPanel. A selected item must exist, because its
		/// ActionComponent is dereferenced. If the panel is null, every panel is collapsed.
		/// </summary>
		private void SetPanelsVisibility(StackPanel selectedPanel)
		{
			foreach (var panel in LocalPanel.Children)
			{
				if (panel is StackPanel)
				{
					if (panel == selectedPanel && (selectedActionsObjects.SelectedItem as ActionItemTemplate).ActionComponent.AllowRemovalView == true)
					{
						(panel as StackPanel).Visibility = Visibility.Visible;
					}
					else
					{
						(panel as StackPanel).Visibility = Visibility.Collapsed;
					}
				}
			}
		}

		/// <summary>
		/// Same show-one-collapse-rest rule for the per-entry action panels, without the
		/// AllowRemovalView condition.
		/// </summary>
		private void SetActionAtomsVisibility(StackPanel selectedPanel)
		{
			foreach (var panel in this.ActionAtomsPanel.Children)
			{
				if (panel is StackPanel)
				{
					if (panel == selectedPanel)
					{
						(panel as StackPanel).Visibility = Visibility.Visible;
					}
					else
					{
						(panel as StackPanel).Visibility = Visibility.Collapsed;
					}
				}
			}
		}

		/// <summary>
		/// Removes the selected entry. For its object preset, the handler finds the matching
		/// profile reference by Id and removes the ActionPreset that matches this entry. It then
		/// drops the object preset from the profile only when this entry is its last user in the
		/// list. For example, if FTP preset X backs two entries, deleting one keeps X under "ftp"
		/// because the count is 2. Deleting the other removes X because the count is 1. Generate
		/// PDF entries match no branch, so their profile references are left as they are.
		/// </summary>
		private void deleteButton_Click(object sender, RoutedEventArgs e)
		{
			// Keeps the type tag of the entry being deleted, because the selection change below
			// overwrites AdditionalInfo.
			SecondaryAdditionalInfo = AdditionalInfo;
			int index = selectedActionsObjects.SelectedIndex;
			if (index >= 0 && index <= selectedActionsObjects.Items.Count - 1)
			{
				// Each branch scans the profile list for its semantic key. The break stops
				// enumerating the "action" references right after one has been removed, so the
				// loop does not continue over a changed collection.
				if (ActionComponentsList[index].ActualPreset is OpenViewerPreset)
				{
					foreach (OpenViewerPreset viewerPreset in CurrentProfile.References["open viewer"])
					{
						if (viewerPreset.Id == ActionComponentsList[index].ActualPreset.Id)
						{
							foreach (ActionPreset actionPreset in viewerPreset.References["action"])
							{
								if (actionPreset.Id == ActionComponentsList[index].ActionComponent.CurrentPreset.Id)
								{
									viewerPreset.RemoveReference("action", actionPreset);
									break;
								}
							}
						}
					}
					// The count still includes the entry being deleted, because RemoveAt happens
					// later. A result of 1 therefore means no other entry uses this preset.
					if (GetNumberOfOccurencesById(ActionComponentsList[index].ActualPreset, ActionComponentsList) == 1)
					CurrentProfile.RemoveReference("open viewer", ActionComponentsList[index].ActualPreset);
				}
				if (ActionComponentsList[index].ActualPreset is AfterSaveActionPreset)
				{
					foreach (AfterSaveActionPreset runPreset in CurrentProfile.References["after save action"])
					{
						if (runPreset.Id == ActionComponentsList[index].ActualPreset.Id)
						{
							foreach (ActionPreset actionPreset in runPreset.References["action"])
							{
								if (actionPreset.Id == ActionComponentsList[index].ActionComponent.CurrentPreset.Id)
								{
									runPreset.RemoveReference("action", actionPreset);
									break;
								}
							}
						}
					}
					if (GetNumberOfOccurencesById(ActionComponentsList[index].ActualPreset, ActionComponentsList) == 1)
					CurrentProfile.RemoveReference("after save action", ActionComponentsList[index].ActualPreset);
				}
				else
				if (ActionComponentsList[index].ActualPreset is AfterSaveCopyPreset)
				{
					foreach (AfterSaveCopyPreset copyPreset in CurrentProfile.References["after save copy"])
					{
						if (copyPreset.Id == ActionComponentsList[index].ActualPreset.Id)
						{
							foreach (ActionPreset actionPreset in copyPreset.References["action"])
							{
								if (actionPreset.Id == ActionComponentsList[index].ActionComponent.CurrentPreset.Id)
								{
									copyPreset.RemoveReference("action", actionPreset);
									break;
								}
							}
						}
					}
					if (GetNumberOfOccurencesById(ActionComponentsList[index].ActualPreset, ActionComponentsList) == 1)
						CurrentProfile.RemoveReference("after save copy", ActionComponentsList[index].ActualPreset);
				}
				else
				if (ActionComponentsList[index].ActualPreset is AfterSaveDeletePreset)
				{
					foreach (AfterSaveDeletePreset deletePreset in CurrentProfile.References["after save delete"])
					{
						if (deletePreset.Id == ActionComponentsList[index].ActualPreset.Id)
						{
							foreach (ActionPreset actionPreset in deletePreset.References["action"])
							{
								if (actionPreset.Id == ActionComponentsList[index].ActionComponent.CurrentPreset.Id)
								{
									deletePreset.RemoveReference("action", actionPreset);
									break;
								}
							}
						}
					}
					if (GetNumberOfOccurencesById(ActionComponentsList[index].ActualPreset, ActionComponentsList) == 1)
					CurrentProfile.RemoveReference("after save delete", ActionComponentsList[index].ActualPreset);
				}
				else
				if (ActionComponentsList[index].ActualPreset is EmailMapiPreset)
				{
					foreach (EmailMapiPreset mapiPreset in CurrentProfile.References["email mapi"])
					{
						if (mapiPreset.Id == ActionComponentsList[index].ActualPreset.Id)
						{
							foreach (ActionPreset actionPreset in mapiPreset.References["action"])
							{
								if (actionPreset.Id == ActionComponentsList[index].ActionComponent.CurrentPreset.Id)
								{
									mapiPreset.RemoveReference("action", actionPreset);
									break;
								}
							}
						}
					}
					if (GetNumberOfOccurencesById(ActionComponentsList[index].ActualPreset, ActionComponentsList) == 1)
					CurrentProfile.RemoveReference("email mapi", ActionComponentsList[index].ActualPreset);
				}
				else
				if (ActionComponentsList[index].ActualPreset is EmailSmtpPreset)
				{
					foreach (EmailSmtpPreset smtpPreset in CurrentProfile.References["email smtp"])
					{
						if (smtpPreset.Id == ActionComponentsList[index].ActualPreset.Id)
						{
							foreach (ActionPreset actionPreset in smtpPreset.References["action"])
							{
								if (actionPreset.Id == ActionComponentsList[index].ActionComponent.CurrentPreset.Id)
								{
									smtpPreset.RemoveReference("action", actionPreset);
									break;
								}
							}
						}
					}
					if (GetNumberOfOccurencesById(ActionComponentsList[index].ActualPreset, ActionComponentsList) == 1)
					CurrentProfile.RemoveReference("email smtp", ActionComponentsList[index].ActualPreset);
				}
				else
				if (ActionComponentsList[index].ActualPreset is FTPPreset)
				{
					foreach (FTPPreset ftpPreset in CurrentProfile.References["ftp"])
					{
						if (ftpPreset.Id == ActionComponentsList[index].ActualPreset.Id)
						{
							foreach (ActionPreset actionPreset in ftpPreset.References["action"])
							{
								if (actionPreset.Id == ActionComponentsList[index].ActionComponent.CurrentPreset.Id)
								{
									ftpPreset.RemoveReference("action", actionPreset);
									break;
								}
							}
						}
					}
					if (GetNumberOfOccurencesById(ActionComponentsList[index].ActualPreset, ActionComponentsList) == 1)
					CurrentProfile.RemoveReference("ftp", ActionComponentsList[index].ActualPreset);
				}
				else
				if (ActionComponentsList[index].ActualPreset is SFTPPreset)
				{
					foreach (SFTPPreset ftpPreset in CurrentProfile.References["sftp"])
					{
						if (ftpPreset.Id == ActionComponentsList[index].ActualPreset.Id)
						{
							foreach (ActionPreset actionPreset in ftpPreset.References["action"])
							{
								if (actionPreset.Id == ActionComponentsList[index].ActionComponent.CurrentPreset.Id)
								{
									ftpPreset.RemoveReference("action", actionPreset);
									break;
								}
							}
						}
					}
					if (GetNumberOfOccurencesById(ActionComponentsList[index].ActualPreset, ActionComponentsList) == 1)
					CurrentProfile.RemoveReference("sftp", ActionComponentsList[index].ActualPreset);
				}
				// OnPreModify is raised before the list changes, while the entry and its action
				// preset are still present.
				ActionComponent component = ActionComponentsList[index].ActionComponent;
				component.OnPreModify();

				// The selection moves to the previous row, or to the next one when deleting the
				// first row, before RemoveAt. This way the ListView never points at the removed
				// item. For example, deleting index 0 of 3 selects index 1, which becomes index 0
				// after the removal.
				if (index - 1 >= 0)
				{
					selectedActionsObjects.SelectedIndex = index - 1;
					selectedActionsObjects.SelectedItem = ActionComponentsList[index - 1];
				}
				else if (index + 1 <= selectedActionsObjects.Items.Count-1)
				{
					selectedActionsObjects.SelectedIndex = index + 1;
					selectedActionsObjects.SelectedItem = ActionComponentsList[index + 1];
				}

				this.ActionComponentsList.RemoveAt(index);

				// Closes the gap in execution numbering. Deleting index 1 from entries numbered 0,
				// 1, 2, 3 leaves 0, 1, 2.
				for (int i = index; i < ActionComponentsList.Count; i++)
				{
					ActionComponentsList[i].ActionComponent.ExecutionIndexView -= 1;
				}
			}
		}

		/// <summary>
		/// Asks ActionsData to create a new preset for the catalog component chosen by the last
		/// drop-down. The true argument is what distinguishes New from Manage. selectedComponent
		/// must already be set.
		/// </summary>
		private void Action_NewButtonClick(object sender, RoutedEventArgs e)
		{
			this.ActionsData.SendObjectRequest(this.selectedComponent.GUID, null, true, this.selectedSemantic);
		}

		/// <summary>
		/// Same request as New, with false in place of true, for managing the existing presets of
		/// the selected type.
		/// </summary>
		private void Action_ManageButtonClick(object sender, RoutedEventArgs e)
		{
			this.ActionsData.SendObjectRequest(this.selectedComponent.GUID, null, false, this.selectedSemantic);
		}


		/// <summary>
		/// Marks the event handled and rebuilds the drop-down items for the clicked button. The
		/// button Name selects the catalog component and the semantic. An unrecognised name leaves
		/// the previous selection in place. Items keep the order of selectedComponent.Presets, so a
		/// list index maps straight back to a preset.
		/// </summary>
		private void DropDownButtonClick(object sender, RoutedEventArgs e)
		{
			e.Handled = true;
			// This can happen when the preset components is requesting a new preset, but the new page is not yet loaded in the interface
			// The same event occurs when the PM is selecting the global preset from top of the interface, but the setting pages are not yet
			// loaded
			if (this.CurrentProfile == null)
				return;

			(sender as DropDownButton).SetLinkVsibility(true);

			// The property type is Collection, but the value is created as an ObservableCollection
			// so that controls bound to it see the later Clear and Add calls.
			if (ListBoxPresets == null)
				ListBoxPresets = new ObservableCollection<DropDownItemTemplate>();
			else
				ListBoxPresets.Clear();

			switch (((DropDownButton)e.Source).Name)
			{
				case "OpenViewerButton":
					selectedComponent = this.OpenViewerComponent;
					selectedSemantic = "open viewer";
					break;
				case "RunAppButton":
					selectedComponent = this.RunApplicationComponent;
					selectedSemantic = "after save action";
					break;
				case "CopyActionButton":
					selectedComponent = this.AfterSaveCopyComponent;
					selectedSemantic = "after save copy";
					break;
				case "DeleteActionButton":
					selectedComponent = this.AfterSaveDeleteComponent;
					selectedSemantic = "after save delete";
					break;
				case "EmailMapiButton":
					selectedComponent = this.EmailMapiComponent;
					selectedSemantic = "email mapi";
					break;
				case "EmailSmtpButton":
					selectedComponent = this.EmailSmtpComponent;
					selectedSemantic = "email smtp";
					break;
				case "FTPButton":
					selectedComponent = this.FTPComponent;
					selectedSemantic = "ftp";
					break;
				case "SFTPButton":
					selectedComponent = this.SFTPComponent;
					selectedSemantic = "sftp";
					break;
			}
			if (selectedComponent != null)
				if (selectedComponent.Presets != null)
				{
					foreach (Preset preset in selectedComponent.Presets)
					{
						string temp;
						// A name shared by more than one preset gets the author appended. Two
						// presets named "Backup" by authors "Admin" and "Ops" show as
						// "Backup(Admin)" and "Backup(Ops)", while a unique name is shown alone.
						if (GetNumberOfOccurencesByName(preset, selectedComponent.Presets) > 1)
						{
							temp = preset.Metadata.Name.ToString() + "(" + preset.Metadata.Author.ToString() + ")";
						}
						else
						{
							temp = preset.Metadata.Name.ToString();
						}
						ListBoxPresets.Add(new OverlayItemTemplate() { Name = temp, Description = preset.Metadata.Description });
					}
				}

			(sender as DropDownButton).ItemsList = ListBoxPresets;

		}

		/// <summary>
		/// The count includes givenPreset itself, so a unique name returns 1 and any duplicate
		/// returns 2 or more.
		/// </summary>
		private int GetNumberOfOccurencesByName(Preset givenPreset, Collection<Preset> presets)
		{
			int occurence = 0;

			foreach (Preset preset in presets)
			{
				if (preset.Metadata.Name == givenPreset.Metadata.Name)
					occurence++;
			}

			return occurence;
		}

		/// <summary>
		/// Adds the preset picked from a drop-down list as a new action. The profile's first "save
		/// option" reference must be a SaveOptionsPreset. When its location is a server, open
		/// viewer and email MAPI are refused with an error box. Otherwise the preset is found by
		/// index in selectedComponent.Presets, which has the same order as the list, and is added
		/// and bound. Then the popup is closed and the new last row is selected.
		/// </summary>
		private void ComboBoxListSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			
			// alegerea unei optiuni dintr-un combobox
			// This can happen when the preset components is requesting a new preset, but the new page is not yet loaded in the interface
			// The same event occurs when the PM is selecting the global preset from top of the interface, but the setting pages are not yet
			// loaded
			if (this.CurrentProfile != null)
					if (((ListBox)e.OriginalSource).SelectedIndex > -1) // daca s-a selectat o alta valoare in comboox
					{
						SaveOptionsPreset genericPreset = CurrentProfile.References["save option"][0] as SaveOptionsPreset;
						// Blocked only when the location is a server and the chosen type is open
						// viewer or email MAPI. Every other combination falls through to the add.
						if (!(genericPreset.Location == NovaUtil.LocationType.IsServer && ((selectedComponent == this.OpenViewerComponent) || (selectedComponent == this.EmailMapiComponent))))
						{
							int index = (e.OriginalSource as ListBox).SelectedIndex;
							var item = (e.OriginalSource as ListBox).SelectedItem;
							Preset preset = null;
							if (item != null)
							{
								preset = selectedComponent.Presets[index];

								// AddAction appends the entry and profile references, and
								// AddEssentials binds the type's settings panel to the new
								// component and shows it.
								Component addedAction = AddAction(preset, this.selectedSemantic);
								AddEssentials(preset, addedAction);
							}
							// Rebinding guarantees the ListView shows the current collection
							// instance, which RefreshActionPresets may have replaced.
							selectedActionsObjects.ItemsSource = ActionComponentsList;
							selectedActionsObjects.DataContext = ActionComponentsList;
							((((((e.OriginalSource as ListBox).Parent as ScrollViewer).Parent as StackPanel).Parent as Border).Parent as System.Windows.Controls.Primitives.Popup)).IsOpen = false;

							// The last row is selected again after the rebind, because resetting
							// ItemsSource can clear the selection.
							selectedActionsObjects.SelectedIndex = ActionComponentsList.Count - 1;

							if (App.IsOEMVersion)
							{
								//Delete always the last
								if (ActionComponentsList.Count >= 2 && ActionComponentsList[ActionComponentsList.Count - 2].ActualPreset is AfterSaveDeletePreset)
								{
									// The new entry is moved above a delete action. Adding FTP to
									// [Generate, Delete] gives [Generate, Delete, FTP], and this
									// call turns it into [Generate, FTP, Delete] with their
									// indices swapped.
									upButton_Click(null, null);
								}
							}
							// Records the vendor name only for system-created presets, so
							// MainWindow can tell predefined choices from the user's own.
							if (preset.Creator == PresetCreator.System)
								MainWindow.PredefinedSelectedValue = preset.VendorName;
							else
								MainWindow.PredefinedSelectedValue = String.Empty;
						}
						else
						{
							var messageBox = new MessageBoxWindow(MessageBoxWindow.MessageType.OK, MessageBoxWindow.BoxType.Error) { MessageCaption = App._resources["MainWindowTitle"].ToString(), MessageText = App._resources["ServerLocationActionsError"].ToString() };
							messageBox.ShowDialog();
						}

					}
		}
		#region INotifyPropertyChanged

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Raises PropertyChanged for the given property name when anything is subscribed.
		/// </summary>
		protected void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
		#endregion



		private ObservableCollection<ActionItemTemplate> _actionComponentsList;
		/// <summary>
		/// The setter raises PropertyChanged, but RefreshActionPresets replaces the instance, so
		/// selectedActionsObjects.ItemsSource is also reassigned by hand after each rebuild.
		/// </summary>
		public ObservableCollection<ActionItemTemplate> ActionComponentsList
		{
			get { return _actionComponentsList; }
			set
			{
				_actionComponentsList = value;
				OnPropertyChanged("ActionComponentsList");
			}
		}

		/// <summary>
		/// The first call, when RunApplicationComponent is null, creates and initializes all nine
		/// catalog components. Later calls only empty their preset lists, and any exception there
		/// is swallowed. Then the current profile and edition are reloaded, and each catalog is
		/// filled with the presets ActionsData returns for its component GUID. Restrictions are
		/// applied last.
		/// </summary>
		public void RefreshPresetsLists()
		{
			if (this.RunApplicationComponent == null)
			{
				this.OpenViewerComponent = new OpenViewerComponent();
				this.RunApplicationComponent = new AfterSaveActionComponent();
				this.AfterSaveCopyComponent = new AfterSaveCopyComponent();
				this.AfterSaveDeleteComponent = new AfterSaveDeleteComponent();
				this.EmailMapiComponent = new EmailMapiComponent();
				this.EmailSmtpComponent = new EmailSmtpComponent();
				this.GeneratePDFComponent = new GeneratePDFComponent();
				this.FTPComponent = new FTPComponent();
				this.SFTPComponent = new SFTPComponent();

				this.OpenViewerComponent.InitView();
				this.RunApplicationComponent.InitView();
				this.AfterSaveCopyComponent.InitView();
				this.AfterSaveDeleteComponent.InitView();
				this.EmailMapiComponent.InitView();
				this.EmailSmtpComponent.InitView();
				this.GeneratePDFComponent.InitView();
				this.FTPComponent.InitView();
				this.SFTPComponent.InitView();
			}
			else
			{
				try
				{
					this.OpenViewerComponent.Presets.Clear();
					this.RunApplicationComponent.Presets.Clear();
					this.AfterSaveCopyComponent.Presets.Clear();
					this.AfterSaveDeleteComponent.Presets.Clear();
					this.EmailMapiComponent.Presets.Clear();
					this.EmailSmtpComponent.Presets.Clear();
					this.GeneratePDFComponent.Presets.Clear();
					this.FTPComponent.Presets.Clear();
					this.SFTPComponent.Presets.Clear();
				}
				catch
				{
				}
			}

			// CurrentProfile is reloaded on every refresh, so a profile switch reaches both the
			// catalogs and, through RefreshActionPresets, the action list.
			this.CurrentProfile = ActionsData.GetCurrentProfile();
			this.Edition = ActionsData.GetEdition();

			// Get the presets for the Actions -> RunApplication
			Collection<Preset> RunApplicationPresets = ActionsData.GetPresetsForComponent(Guid.Parse("8C373EFD5FD64DF6BA795C1861059BF6"));
			//  Add these presets to the Component
			CopyPresetsInComponent(RunApplicationPresets, this.RunApplicationComponent, true);

			// Same two-step pattern for each type: fetch the presets by the type's component GUID,
			// then copy them into its catalog component.
			Collection<Preset> OpenViewerPresets = ActionsData.GetPresetsForComponent(Guid.Parse("5891437e57c04065bd4d6e86b034df23"));
			CopyPresetsInComponent(OpenViewerPresets, this.OpenViewerComponent, true);

			Collection<Preset> AfterSaveCopyPresets = ActionsData.GetPresetsForComponent(Guid.Parse("9F680557C7A044108E03B2D41D5E00FC"));
			CopyPresetsInComponent(AfterSaveCopyPresets, this.AfterSaveCopyComponent, true);

			Collection<Preset> DeleteActionPresets = ActionsData.GetPresetsForComponent(Guid.Parse("B016D61F5B5542328792714B88414CAC"));
			CopyPresetsInComponent(DeleteActionPresets, this.AfterSaveDeleteComponent, true);

			Collection<Preset> EmailMAPIPresets = ActionsData.GetPresetsForComponent(Guid.Parse("dc0a340984c74a02bad612d522ada14e"));
			CopyPresetsInComponent(EmailMAPIPresets, this.EmailMapiComponent, true);

			Collection<Preset> EmailSMTPPresets = ActionsData.GetPresetsForComponent(Guid.Parse("c3550d3ea6364bb8b1a79043723c1ca9"));
			// SMTP, FTP and SFTP pass false, so their default presets stay in the drop-down.
			CopyPresetsInComponent(EmailSMTPPresets, this.EmailSmtpComponent, false);

			Collection<Preset> FTPPresets = ActionsData.GetPresetsForComponent(Guid.Parse("E3368B0B0E4A456CAF98B8511B96DD19"));
			CopyPresetsInComponent(FTPPresets, this.FTPComponent, false);

			Collection<Preset> SFTPPresets = ActionsData.GetPresetsForComponent(Guid.Parse("aa1828a2b2a2493f91b6d366d2e7d2d0"));
			CopyPresetsInComponent(SFTPPresets, this.SFTPComponent, false);

			// ApplyRestrictions runs after the catalogs are filled, so button visibility reflects
			// the restrictions loaded for this profile.
			this.ApplyRestrictions();
		}

		/// <summary>
		/// Fills a catalog component. With ignoreDefaults, presets [Default, A, B] yield A and B,
		/// while a lone [Default] is kept because Count is 1. A null collection adds nothing but
		/// still resets the handler.
		/// </summary>
		private void CopyPresetsInComponent(Collection<Preset> presets, Component component, bool ignoreDefaults)
		{
			if (presets != null)
			{
				foreach (Preset preset in presets)
				{
					if (ignoreDefaults)
					{
						// The default presets have no info. They are for display only
						if (preset.IsDefault == false || presets.Count <= 1)
							component.Presets.Add(preset);
					}
					else
						component.Presets.Add(preset);
				}
			}
			// Removing before adding leaves one ChangedValueHandler subscription after repeated
			// refreshes instead of stacking several.
			component.ChangedValueEvent -= ChangedValueHandler;
			component.ChangedValueEvent += ChangedValueHandler;
		}




		/// <summary>
		/// Loads the behaviors for "after save actions manager" and applies them to the eight add
		/// buttons. A group's label, and separator where there is one, is collapsed when every
		/// button in that group is collapsed.
		/// </summary>
		private void ApplyRestrictions()
		{
			if (this._actionsBehaviors == null)
				this._actionsBehaviors = new Dictionary<string, AtomBehavior>();
			else
				this._actionsBehaviors.Clear();
			// get behaviors restrictions
			this._actionsBehaviors = ActionsData.GetRestrictions("after save actions manager");


			// Each button is looked up by its XAML Name, for example "FTPButton", in the behaviors
			// dictionary.
			ApplyAtomRestriction(_actionsBehaviors, this.RunAppButton);
			ApplyAtomRestriction(_actionsBehaviors, this.CopyActionButton);
			ApplyAtomRestriction(_actionsBehaviors, this.DeleteActionButton);
			ApplyAtomRestriction(_actionsBehaviors, this.EmailMapiButton);
			ApplyAtomRestriction(_actionsBehaviors, this.EmailSmtpButton);
			ApplyAtomRestriction(_actionsBehaviors, this.OpenViewerButton);
			ApplyAtomRestriction(_actionsBehaviors, this.FTPButton);
			ApplyAtomRestriction(_actionsBehaviors, this.SFTPButton);

			// The local group is open viewer, delete, copy and run application. Its label and
			// separator are collapsed only when all four buttons are collapsed.
			if (this.OpenViewerButton.Visibility == Visibility.Collapsed && this.DeleteActionButton.Visibility == Visibility.Collapsed && this.CopyActionButton.Visibility == Visibility.Collapsed && this.RunAppButton.Visibility == Visibility.Collapsed)
			{
				this.LocalGroupLabel.Visibility = Visibility.Collapsed;
				this.LocalGroupSeparator.Visibility = Visibility.Collapsed;
			}

			if (this.EmailMapiButton.Visibility == Visibility.Collapsed && this.EmailSmtpButton.Visibility == Visibility.Collapsed)
			{
				this.EmailGroupLabel.Visibility = Visibility.Collapsed;
				this.EmailGroupSeparator.Visibility = Visibility.Collapsed;
			}

			// The upload group has no separator to hide, only its label.
			if (this.FTPButton.Visibility == Visibility.Collapsed && this.SFTPButton.Visibility == Visibility.Collapsed)
			{
				this.UploadGroupLabel.Visibility = Visibility.Collapsed;
			}

		}

		/// <summary>
		/// An empty dictionary gives the atom full availability and visibility. Otherwise only an
		/// entry whose key equals the atom's Name changes it, and atoms with no entry keep their
		/// current state. For example, {"FTPButton": IsVisible false} collapses FTPButton and
		/// leaves the others alone. Visible is the only visibility kept, and anything else ends as
		/// Collapsed.
		/// </summary>
		private void ApplyAtomRestriction(Dictionary<string, AtomBehavior> behaviors, Atom atom)
		{
			if (behaviors.Count == 0)
			{
				atom.Behavior = new AtomBehavior() { IsAvailable = true, IsCollapsable = false, IsVisible = true };

				atom.Enable(atom.Behavior.IsAvailable);
				atom.Visibility = atom.Behavior.IsVisible == true ? Visibility.Visible : Visibility.Hidden;
				//Guard for hidden visibility because the UI behaves wrong 
				if (atom.Visibility == Visibility.Hidden)
				{
					atom.Visibility = Visibility.Collapsed;
				}
				return;
			}
			// The break stops at the first key match, so one behavior is applied per atom.
			foreach (KeyValuePair<string, AtomBehavior> kvp in behaviors)
			{
				if (kvp.Key == atom.Name)
				{
					atom.Behavior = kvp.Value;

					atom.Enable(atom.Behavior.IsAvailable);
					atom.Visibility = atom.Behavior.IsVisible == true ? Visibility.Visible : Visibility.Hidden;
					//Guard for hidden visibility because the UI behaves wrong 
					if (atom.Visibility == Visibility.Hidden)
					{
						atom.Visibility = Visibility.Collapsed;
					}
					break;
				}
			}
		}

        /// <summary>
        /// Same defaults for an empty dictionary as ApplyAtomRestriction. Otherwise it applies the
        /// first enumerated entry whatever its key, and then stops.
        /// </summary>
        private void ApplyActionAtomRestriction(Dictionary<string, AtomBehavior> behaviors, Atom atom)
        {
            if (behaviors.Count == 0)
            {
                atom.Behavior = new AtomBehavior() { IsAvailable = true, IsCollapsable = false, IsVisible = true };

                atom.Enable(atom.Behavior.IsAvailable);
                atom.Visibility = atom.Behavior.IsVisible == true ? Visibility.Visible : Visibility.Hidden;
                //Guard for hidden visibility because the UI behaves wrong 
                if (atom.Visibility == Visibility.Hidden)
                {
                    atom.Visibility = Visibility.Collapsed;
                }
                return;
            }
            foreach (KeyValuePair<string, AtomBehavior> kvp in behaviors)
            {
                    atom.Behavior = kvp.Value;

                    atom.Enable(atom.Behavior.IsAvailable);
                    atom.Visibility = atom.Behavior.IsVisible == true ? Visibility.Visible : Visibility.Hidden;
                    //Guard for hidden visibility because the UI behaves wrong 
                    if (atom.Visibility == Visibility.Hidden)
                    {
                        atom.Visibility = Visibility.Collapsed;
                    }
                    break;
            }
        }

		/// <summary>
		/// Rebuilds the action list from the profile. For each reference type in turn, every
		/// ActionPreset under every object preset becomes an entry placed by GetInsertIndex. The
		/// list ends up ordered by ExecutionIndex whatever the walk order. The Execute flag is
		/// cleared where a required license feature is off. Finally the list is rebound, the cached
		/// settings groups are dropped, and the previous selection is restored.
		/// </summary>
		public void RefreshActionPresets()
		{
			// Unsubscribing the old components stops them from receiving global value updates once
			// they leave the list. Removing a handler that was never added, as with generate PDF
			// entries, does nothing.
			foreach (ActionItemTemplate oldItem in this.ActionComponentsList)
			{
				if (oldItem.ActualComponent != null)
					WafGlobalInformation.Instance.ValuesUpdated -= new WafGlobalEventHandler(oldItem.ActualComponent.GlobalInformationUpdated);
			}
			try
			{
				this.ActionComponentsList.Clear();
			}
			catch
			{
			}
			// A fresh collection replaces the cleared one, so the setter notifies bindings of the
			// new instance.
			this.ActionComponentsList = new ObservableCollection<ActionItemTemplate>();
			
			// get the referenced presets
			// get the components using the presets and add it to the component's ActionComponent.Presets

			int itemCount = 0;
			// itemCount counts the entries built for every type except after-save delete. The OEM
			// delete branch uses it as that entry's execution number.
			if (this.CurrentProfile != null)
			{
				// The generate PDF entry uses the action preset's name for both its title and its
				// list Name. It gets no license check and no global information subscription.
				if (this.CurrentProfile.References.ContainsKey("generate PDF"))
				{
					Collection<Preset> generatePDFPresets = this.CurrentProfile.References["generate PDF"];
					if (generatePDFPresets != null && generatePDFPresets.Count > 0)
					{
						Preset generatePDFPreset = generatePDFPresets[0]; // only one generate PDF preset in the profile
						// Get the referenced action presets
						if (generatePDFPreset.References.ContainsKey("action"))
						{
							if (generatePDFPreset.References["action"].Count > 0)
							{
								foreach (ActionPreset actionPreset in generatePDFPreset.References["action"])
								{
									itemCount++;
									// The position is computed from the entries already inserted,
									// before this one is added.
									int insertIndex = GetInsertIndex(actionPreset as ActionComponentNamespace.ActionPreset);

									ActionComponent actionComponnentView = new ActionComponent();
									actionComponnentView.InitView();
									actionComponnentView.CurrentPreset = (actionPreset as ActionComponentNamespace.ActionPreset);
									actionComponnentView.Presets.Add((actionPreset as ActionComponentNamespace.ActionPreset));
									// The view takes the stored ExecutionIndex. upButton_Click,
									// downButton_Click and deleteButton_Click later change only
									// ExecutionIndexView.
									actionComponnentView.ExecutionIndexView = (actionPreset as ActionComponentNamespace.ActionPreset).ExecutionIndex;
									actionComponnentView.ActionNameView = actionPreset.Metadata.Name;

									GeneratePDFComponent actualComponent = new GeneratePDFComponent();

									actualComponent.InitView();
									actualComponent.Presets.Add(generatePDFPreset);
									actualComponent.CurrentPreset = generatePDFPreset;
									// The description shown for a generate PDF entry comes from
									// the action preset, not from the generate PDF preset.
									actualComponent.PresetDescriptionView = actionPreset.Metadata.Description;
									actualComponent.PreModifyEvent += PreModifyHandler;
									actualComponent.PostModifyCustomEvent += (sender) => PostModifyCustomValue(sender, actualComponent);
									this.ActionComponentsList.Insert(insertIndex, new ActionItemTemplate() { ActualPreset = generatePDFPreset, ActualComponent = actualComponent, ActionComponent = actionComponnentView, Name = actionPreset.Metadata.Name });
									actionComponnentView.PreModifyEvent += PreModifyHandler;
									actionComponnentView.ChangedValueEvent += ChangedValueHandler;
									actualComponent.ChangedValueEvent += ChangedValueHandler;
								}
							}
						}
					}
				}
				if(this.CurrentProfile.References.ContainsKey("open viewer"))
				{
					Collection<Preset> openViewerPresets = this.CurrentProfile.References["open viewer"];
					if (openViewerPresets != null && openViewerPresets.Count > 0)
					{
						foreach (Preset openViewerPreset in openViewerPresets)
						{
							if (openViewerPreset.References.ContainsKey("action"))
							{
								if (openViewerPreset.References["action"].Count > 0)
								{
									foreach (ActionPreset actionPreset in openViewerPreset.References["action"])
									{
										itemCount++;
										int insertIndex = GetInsertIndex(actionPreset as ActionComponentNamespace.ActionPreset);

										ActionComponent actionComponnentView = new ActionComponent();
										actionComponnentView.InitView();
										actionComponnentView.CurrentPreset = (actionPreset as ActionComponentNamespace.ActionPreset);
										actionComponnentView.Presets.Add((actionPreset as ActionComponentNamespace.ActionPreset));
										actionComponnentView.ExecutionIndexView = (actionPreset as ActionComponentNamespace.ActionPreset).ExecutionIndex;
										actionComponnentView.ActionNameView = openViewerPreset.Metadata.Name;
										// Without the "pdfAfterSaveAction" feature, open viewer
										// entries are loaded with Execute cleared.
										// CheckBox_Checked refuses to set it again under the same
										// condition.
										if (NovaUtil.Instance.LicenseFeatures[NovaUtil.Instance.Codes.featuresCodes["pdfAfterSaveAction"]] == false)
										{
											if (actionComponnentView.ExecuteView == true)
											{
												actionComponnentView.ExecuteView = false;
											}
										}
										OpenViewerComponent actualComponent = new OpenViewerComponent();
										actualComponent.InitView();
										actualComponent.Presets.Add(openViewerPreset);
										actualComponent.CurrentPreset = openViewerPreset;
										actualComponent.PreModifyEvent += PreModifyHandler;
										actualComponent.SelectedPreset = openViewerPreset;
										actualComponent.PostModifyCustomEvent += (sender) => PostModifyCustomValue(sender, actualComponent);
										// As in AddNewActionComponent, the subscription is
										// followed by OnValuesUpdated so the new component starts
										// with the current global values.
										WafGlobalInformation.Instance.ValuesUpdated += new WafGlobalEventHandler(actualComponent.GlobalInformationUpdated);
										WafGlobalInformation.Instance.OnValuesUpdated();
										this.ActionComponentsList.Insert(insertIndex, new ActionItemTemplate() { ActualPreset = openViewerPreset, ActionComponent = actionComponnentView, Name = actionPreset.Metadata.Name, ActualComponent = actualComponent });
										actionComponnentView.PreModifyEvent += PreModifyHandler;
										actionComponnentView.ChangedValueEvent += ChangedValueHandler;
										actualComponent.ChangedValueEvent += ChangedValueHandler;
									}
								}
							}
						}
					}
				}
				if (this.CurrentProfile.References.ContainsKey("after save action"))
				{
					Collection<Preset> runPresets = this.CurrentProfile.References["after save action"];
					if (runPresets != null && runPresets.Count > 0)
					{
						foreach (Preset runPreset in runPresets)
						{
							if (runPreset.References.ContainsKey("action"))
							{
								if (runPreset.References["action"].Count > 0)
								{
									foreach (ActionPreset actionPreset in runPreset.References["action"])
									{
										itemCount++;
										int insertIndex = GetInsertIndex(actionPreset as ActionComponentNamespace.ActionPreset);

										ActionComponent actionComponnentView = new ActionComponent();
										actionComponnentView.InitView();
										actionComponnentView.CurrentPreset = (actionPreset as ActionComponentNamespace.ActionPreset);
										actionComponnentView.Presets.Add((actionPreset as ActionComponentNamespace.ActionPreset));
										actionComponnentView.ExecutionIndexView = (actionPreset as ActionComponentNamespace.ActionPreset).ExecutionIndex;

										// On the OEM version, system-created run presets show a
										// fixed resource name instead of the preset's own name.
										if (runPreset.Creator == PresetCreator.System && App.IsOEMVersion)
											actionComponnentView.ActionNameView = App._resources["RunAppAction"].ToString();
										else
											actionComponnentView.ActionNameView = runPreset.Metadata.Name;
										// The OEM version keeps Execute set even without the
										// "pdfAfterSaveActionExtra" feature. Other editions clear
										// it.
										if (NovaUtil.Instance.LicenseFeatures[NovaUtil.Instance.Codes.featuresCodes["pdfAfterSaveActionExtra"]] == false)
										{
											if (actionComponnentView.ExecuteView == true && !App.IsOEMVersion)
											{
												actionComponnentView.ExecuteView = false;
											}
										}
										AfterSaveActionComponent actualComponent = new AfterSaveActionComponent();
										actualComponent.InitView();
										actualComponent.Presets.Add(runPreset);
										actualComponent.CurrentPreset = runPreset;
										actualComponent.PreModifyEvent += PreModifyHandler;
										WafGlobalInformation.Instance.ValuesUpdated += new WafGlobalEventHandler(actualComponent.GlobalInformationUpdated);
										WafGlobalInformation.Instance.OnValuesUpdated();
										actualComponent.PostModifyCustomEvent += (sender) => PostModifyCustomValue(sender, actualComponent);
										this.ActionComponentsList.Insert(insertIndex, new ActionItemTemplate() { ActualPreset = runPreset, ActualComponent = actualComponent, ActionComponent = actionComponnentView, Name = actionPreset.Metadata.Name });
										actionComponnentView.PreModifyEvent += PreModifyHandler;
										actionComponnentView.ChangedValueEvent += ChangedValueHandler;
										actualComponent.ChangedValueEvent += ChangedValueHandler;
									}
								}
							}
						}
					}
				}
				if (this.CurrentProfile.References.ContainsKey("after save copy"))
				{
					Collection<Preset> copyPresets = this.CurrentProfile.References["after save copy"];
					if (copyPresets != null && copyPresets.Count > 0)
					{
						foreach (Preset copyPreset in copyPresets)
						{
							if (copyPreset.References.ContainsKey("action"))
							{
								if (copyPreset.References["action"].Count > 0)
								{
									foreach (ActionPreset actionPreset in copyPreset.References["action"])
									{
										itemCount++;
										int insertIndex = GetInsertIndex(actionPreset as ActionComponentNamespace.ActionPreset);

										ActionComponent actionComponnentView = new ActionComponent();
										actionComponnentView.InitView();
										actionComponnentView.CurrentPreset = (actionPreset as ActionComponentNamespace.ActionPreset);
										actionComponnentView.Presets.Add((actionPreset as ActionComponentNamespace.ActionPreset));
										actionComponnentView.ExecutionIndexView = (actionPreset as ActionComponentNamespace.ActionPreset).ExecutionIndex;
										actionComponnentView.ActionNameView = copyPreset.Metadata.Name;
										if (NovaUtil.Instance.LicenseFeatures[NovaUtil.Instance.Codes.featuresCodes["pdfAfterSaveCommand"]] == false)
										{
											if (actionComponnentView.ExecuteView == true)
											{
												actionComponnentView.ExecuteView = false;
											}
										}
										AfterSaveCopyComponent actualComponent = new AfterSaveCopyComponent();
										actualComponent.InitView();
										actualComponent.Presets.Add(copyPreset);
										actualComponent.CurrentPreset = copyPreset;
										actualComponent.PreModifyEvent += PreModifyHandler;
										WafGlobalInformation.Instance.ValuesUpdated += new WafGlobalEventHandler(actualComponent.GlobalInformationUpdated);
										WafGlobalInformation.Instance.OnValuesUpdated();
										actualComponent.PostModifyCustomEvent += (sender) => PostModifyCustomValue(sender, actualComponent);
										this.ActionComponentsList.Insert(insertIndex, new ActionItemTemplate() { ActualPreset = copyPreset, ActualComponent = actualComponent, ActionComponent = actionComponnentView, Name = actionPreset.Metadata.Name });
										actionComponnentView.PreModifyEvent += PreModifyHandler;
										actionComponnentView.ChangedValueEvent += ChangedValueHandler;
										actualComponent.ChangedValueEvent += ChangedValueHandler;
									}
								}
							}
						}
					}
				}
				if (this.CurrentProfile.References.ContainsKey("email mapi"))
				{
					Collection<Preset> mapiPresets = this.CurrentProfile.References["email mapi"];
					if (mapiPresets != null && mapiPresets.Count > 0)
					{
						foreach (Preset mapiPreset in mapiPresets)
						{
							if (mapiPreset.References.ContainsKey("action"))
							{
								if (mapiPreset.References["action"].Count > 0)
								{
									foreach (ActionPreset actionPreset in mapiPreset.References["action"])
									{
										itemCount++;
										int insertIndex = GetInsertIndex(actionPreset as ActionComponentNamespace.ActionPreset);

										ActionComponent actionComponnentView = new ActionComponent();
										actionComponnentView.InitView();
										actionComponnentView.CurrentPreset = (actionPreset as ActionComponentNamespace.ActionPreset);
										actionComponnentView.Presets.Add((actionPreset as ActionComponentNamespace.ActionPreset));
										actionComponnentView.ExecutionIndexView = (actionPreset as ActionComponentNamespace.ActionPreset).ExecutionIndex;
										actionComponnentView.ActionNameView = mapiPreset.Metadata.Name;
										// Email MAPI needs both the general email feature and the
										// MAPI feature. Missing either one clears Execute.
										if (NovaUtil.Instance.LicenseFeatures[NovaUtil.Instance.Codes.featuresCodes["pdfEmail"]] == false || NovaUtil.Instance.LicenseFeatures[NovaUtil.Instance.Codes.featuresCodes["pdfSendEmailMapi"]] == false)
										{
											if (actionComponnentView.ExecuteView == true)
											{
												actionComponnentView.ExecuteView = false;
											}
										}
										EmailMapiComponent actualComponent = new EmailMapiComponent();
										actualComponent.InitView();
										actualComponent.Presets.Add(mapiPreset);
										actualComponent.CurrentPreset = mapiPreset;
										actualComponent.PreModifyEvent += PreModifyHandler;
										WafGlobalInformation.Instance.ValuesUpdated += new WafGlobalEventHandler(actualComponent.GlobalInformationUpdated);
										WafGlobalInformation.Instance.OnValuesUpdated();
										actualComponent.PostModifyCustomEvent += (sender) => PostModifyCustomValue(sender, actualComponent);
										this.ActionComponentsList.Insert(insertIndex, new ActionItemTemplate() { ActualPreset = mapiPreset, ActualComponent = actualComponent, ActionComponent = actionComponnentView, Name = actionPreset.Metadata.Name });
										actionComponnentView.PreModifyEvent += PreModifyHandler;
										actionComponnentView.ChangedValueEvent += ChangedValueHandler;
										actualComponent.ChangedValueEvent += ChangedValueHandler;
									}
								}
							}
						}
					}
				}
				if (this.CurrentProfile.References.ContainsKey("email smtp"))
				{
					Collection<Preset> smtpPresets = this.CurrentProfile.References["email smtp"];
					if (smtpPresets != null && smtpPresets.Count > 0)
					{
						foreach (Preset smtpPreset in smtpPresets)
						{
							if (smtpPreset.References.ContainsKey("action"))
							{
								if (smtpPreset.References["action"].Count > 0)
								{
									foreach (ActionPreset actionPreset in smtpPreset.References["action"])
									{
										itemCount++;
										int insertIndex = GetInsertIndex(actionPreset as ActionComponentNamespace.ActionPreset);

										ActionComponent actionComponnentView = new ActionComponent();
										actionComponnentView.InitView();
										actionComponnentView.CurrentPreset = (actionPreset as ActionComponentNamespace.ActionPreset);
										actionComponnentView.Presets.Add((actionPreset as ActionComponentNamespace.ActionPreset));
										actionComponnentView.ExecutionIndexView = (actionPreset as ActionComponentNamespace.ActionPreset).ExecutionIndex;
										actionComponnentView.ActionNameView = smtpPreset.Metadata.Name;
										if (NovaUtil.Instance.LicenseFeatures[NovaUtil.Instance.Codes.featuresCodes["pdfEmail"]] == false || NovaUtil.Instance.LicenseFeatures[NovaUtil.Instance.Codes.featuresCodes["pdfSmtp"]] == false)
										{
											if (actionComponnentView.ExecuteView == true)
											{
												actionComponnentView.ExecuteView = false;
											}
										}
										EmailSmtpComponent actualComponent = new EmailSmtpComponent();
										actualComponent.InitView();
										actualComponent.Presets.Add(smtpPreset);
										actualComponent.CurrentPreset = smtpPreset;
										actualComponent.PreModifyEvent += PreModifyHandler;
										WafGlobalInformation.Instance.ValuesUpdated += new WafGlobalEventHandler(actualComponent.GlobalInformationUpdated);
										WafGlobalInformation.Instance.OnValuesUpdated();
										actualComponent.PostModifyCustomEvent += (sender) => PostModifyCustomValue(sender, actualComponent);
										this.ActionComponentsList.Insert(insertIndex, new ActionItemTemplate() { ActualPreset = smtpPreset, ActualComponent = actualComponent, ActionComponent = actionComponnentView, Name = actionPreset.Metadata.Name });
										actionComponnentView.PreModifyEvent += PreModifyHandler;
										actionComponnentView.ChangedValueEvent += ChangedValueHandler;
										actualComponent.ChangedValueEvent += ChangedValueHandler;
									}
								}
							}
						}
					}
				}
				if (this.CurrentProfile.References.ContainsKey("ftp"))
				{
					Collection<Preset> ftpPresets = this.CurrentProfile.References["ftp"];
					if (ftpPresets != null && ftpPresets.Count > 0)
					{
						foreach (Preset ftpPreset in ftpPresets)
						{
							if (ftpPreset.References.ContainsKey("action"))
							{
								if (ftpPreset.References["action"].Count > 0)
								{
									foreach (ActionPreset actionPreset in ftpPreset.References["action"])
									{
										itemCount++;
										int insertIndex = GetInsertIndex(actionPreset as ActionComponentNamespace.ActionPreset);

										ActionComponent actionComponnentView = new ActionComponent();
										actionComponnentView.InitView();
										actionComponnentView.CurrentPreset = (actionPreset as ActionComponentNamespace.ActionPreset);
										actionComponnentView.Presets.Add((actionPreset as ActionComponentNamespace.ActionPreset));
										actionComponnentView.ExecutionIndexView = (actionPreset as ActionComponentNamespace.ActionPreset).ExecutionIndex;
										actionComponnentView.ActionNameView = ftpPreset.Metadata.Name;
										if (NovaUtil.Instance.LicenseFeatures[NovaUtil.Instance.Codes.featuresCodes["pdfFTP"]] == false)
										{
											if (actionComponnentView.ExecuteView == true)
											{
												actionComponnentView.ExecuteView = false;
											}
										}
										FTPComponent actualComponent = new FTPComponent();
										actualComponent.InitView();
										actualComponent.Presets.Add(ftpPreset);
										actualComponent.CurrentPreset = ftpPreset;
										actualComponent.PreModifyEvent += PreModifyHandler;
										WafGlobalInformation.Instance.ValuesUpdated += new WafGlobalEventHandler(actualComponent.GlobalInformationUpdated);
										WafGlobalInformation.Instance.OnValuesUpdated();
										actualComponent.PostModifyCustomEvent += (sender) => PostModifyCustomValue(sender, actualComponent);
										this.ActionComponentsList.Insert(insertIndex, new ActionItemTemplate() { ActualPreset = ftpPreset, ActualComponent = actualComponent, ActionComponent = actionComponnentView, Name = actionPreset.Metadata.Name });
										actionComponnentView.PreModifyEvent += PreModifyHandler;
										actionComponnentView.ChangedValueEvent += ChangedValueHandler;
										actualComponent.ChangedValueEvent += ChangedValueHandler;
									}
								}
							}
						}
					}
				}
				if (this.CurrentProfile.References.ContainsKey("sftp"))
				{
					Collection<Preset> ftpPresets = this.CurrentProfile.References["sftp"];
					if (ftpPresets != null && ftpPresets.Count > 0)
					{
						foreach (Preset ftpPreset in ftpPresets)
						{
							if (ftpPreset.References.ContainsKey("action"))
							{
								if (ftpPreset.References["action"].Count > 0)
								{
									foreach (ActionPreset actionPreset in ftpPreset.References["action"])
									{
										itemCount++;
										int insertIndex = GetInsertIndex(actionPreset as ActionComponentNamespace.ActionPreset);

										ActionComponent actionComponnentView = new ActionComponent();
										actionComponnentView.InitView();
										actionComponnentView.CurrentPreset = (actionPreset as ActionComponentNamespace.ActionPreset);
										actionComponnentView.Presets.Add((actionPreset as ActionComponentNamespace.ActionPreset));
										actionComponnentView.ExecutionIndexView = (actionPreset as ActionComponentNamespace.ActionPreset).ExecutionIndex;
										actionComponnentView.ActionNameView = ftpPreset.Metadata.Name;
										if (NovaUtil.Instance.LicenseFeatures[NovaUtil.Instance.Codes.featuresCodes["pdfSFTP"]] == false)
										{
											if (actionComponnentView.ExecuteView == true)
											{
												actionComponnentView.ExecuteView = false;
											}
										}
										SFTPComponent actualComponent = new SFTPComponent();
										actualComponent.InitView();
										actualComponent.Presets.Add(ftpPreset);
										actualComponent.CurrentPreset = ftpPreset;
										actualComponent.PreModifyEvent += PreModifyHandler;
										WafGlobalInformation.Instance.ValuesUpdated += new WafGlobalEventHandler(actualComponent.GlobalInformationUpdated);
										WafGlobalInformation.Instance.OnValuesUpdated();
										actualComponent.PostModifyCustomEvent += (sender) => PostModifyCustomValue(sender, actualComponent);
										this.ActionComponentsList.Insert(insertIndex, new ActionItemTemplate() { ActualPreset = ftpPreset, ActualComponent = actualComponent, ActionComponent = actionComponnentView, Name = actionPreset.Metadata.Name });
										actionComponnentView.PreModifyEvent += PreModifyHandler;
										actionComponnentView.ChangedValueEvent += ChangedValueHandler;
										actualComponent.ChangedValueEvent += ChangedValueHandler;
									}
								}
							}
						}
					}
				}
				if (this.CurrentProfile.References.ContainsKey("after save delete"))
				{
					Collection<Preset> copyPresets = this.CurrentProfile.References["after save delete"];
					if (copyPresets != null && copyPresets.Count > 0)
					{
						foreach (Preset copyPreset in copyPresets)
						{
							if (copyPreset.References.ContainsKey("action"))
							{
								if (copyPreset.References["action"].Count > 0)
								{
									foreach (ActionPreset actionPreset in copyPreset.References["action"])
									{
										// itemCount is not incremented in this loop, so on the OEM
										// version every delete entry receives the count of the
										// non-delete entries.
										ActionComponent actionComponnentView = new ActionComponent();
										actionComponnentView.InitView();
										actionComponnentView.CurrentPreset = (actionPreset as ActionComponentNamespace.ActionPreset);
										actionComponnentView.Presets.Add((actionPreset as ActionComponentNamespace.ActionPreset));
										actionComponnentView.ExecutionIndexView = (actionPreset as ActionComponentNamespace.ActionPreset).ExecutionIndex;

										// As with run presets, system-created delete presets on
										// the OEM version show a fixed resource name.
										if (copyPreset.Creator == PresetCreator.System && App.IsOEMVersion)
											actionComponnentView.ActionNameView = App._resources["DeleteAction"].ToString();
										else
											actionComponnentView.ActionNameView = copyPreset.Metadata.Name;
										if (NovaUtil.Instance.LicenseFeatures[NovaUtil.Instance.Codes.featuresCodes["pdfAfterSaveCommand"]] == false)
										{
											if (actionComponnentView.ExecuteView == true && !App.IsOEMVersion)
											{
												actionComponnentView.ExecuteView = false;
											}
										}
										AfterSaveDeleteComponent actualComponent = new AfterSaveDeleteComponent();
										actualComponent.InitView();
										actualComponent.Presets.Add(copyPreset);
										actualComponent.CurrentPreset = copyPreset;
										actualComponent.PreModifyEvent += PreModifyHandler;
										WafGlobalInformation.Instance.ValuesUpdated += new WafGlobalEventHandler(actualComponent.GlobalInformationUpdated);
										WafGlobalInformation.Instance.OnValuesUpdated();

										actualComponent.PostModifyCustomEvent += (sender) => PostModifyCustomValue(sender, actualComponent);
										
										// Outside the OEM version, delete entries are sorted like
										// the rest. On the OEM version they are appended at the
										// end and numbered after all other entries. With three
										// other entries, the delete entry gets ExecutionIndexView
										// 3.
										if (!App.IsOEMVersion)
										{
											int insertIndex = GetInsertIndex(actionPreset as ActionComponentNamespace.ActionPreset);
											this.ActionComponentsList.Insert(insertIndex, new ActionItemTemplate() { ActualPreset = copyPreset, ActualComponent = actualComponent, ActionComponent = actionComponnentView, Name = actionPreset.Metadata.Name });
										}
										else
										{
											this.ActionComponentsList.Add(new ActionItemTemplate() { ActualPreset = copyPreset, ActualComponent = actualComponent, ActionComponent = actionComponnentView, Name = actionPreset.Metadata.Name });
											actionComponnentView.ExecutionIndexView = itemCount;
										}

										actionComponnentView.PreModifyEvent += PreModifyHandler;
										actionComponnentView.ChangedValueEvent += ChangedValueHandler;
										actualComponent.ChangedValueEvent += ChangedValueHandler;
									}
								}
							}
						}
					}
				}
				// The new collection is bound by hand, because the ListView's ItemsSource still
				// points at the old instance.
				this.selectedActionsObjects.ItemsSource = ActionComponentsList;
				this.selectedActionsObjects.DataContext = ActionComponentsList;

				// Emptying every panel drops groups that are bound to components from before the
				// refresh. The next selection recreates them through CreateGroup. Exceptions here
				// are swallowed.
				try
				{
					this.OpenViewerPanel.Children.Clear();
					this.AfterSaveRunPanel.Children.Clear();
					this.AfterSaveCopyPanel.Children.Clear();
					this.AfterSaveDeletePanel.Children.Clear();
					this.EmailMAPIPanel.Children.Clear();
					this.EmailSMTPPanel.Children.Clear();
					this.FTPPanel.Children.Clear();
					this.SFTPPanel.Children.Clear();

					//Specific per action panel
					this.OpenViewerActionPanel.Children.Clear();
					this.AfterSaveRunActionPanel.Children.Clear();
					this.AfterSaveCopyActionPanel.Children.Clear();
					this.AfterSaveDeleteActionPanel.Children.Clear();
					this.EmailMAPIActionPanel.Children.Clear();
					this.EmailSMTPActionPanel.Children.Clear();
					this.FTPActionPanel.Children.Clear();
					this.SFTPActionPanel.Children.Clear();
				}
				catch
				{
				}
			}
			// The disabled check runs before the restore. A disabled page with selectedAction 2 is
			// first set to -1 and then back to 2.
			if (this.IsEnabled == false)
				selectedActionsObjects.SelectedIndex = -1;
			if (selectedAction > -1)
				selectedActionsObjects.SelectedIndex = selectedAction;
		}

		/// <summary>
		/// Starts with both buttons enabled. A single entry disables both, the first row disables
		/// up, and the last row disables down. On the OEM version the first row is pinned and a
		/// trailing delete action stays last. With [Generate, FTP, Copy, Delete], row 0 disables
		/// both buttons, row 1 disables up, row 2 disables down, and row 3 disables both.
		/// </summary>
		public void EnableSideButtons(int index)
		{
			this.upButton.IsEnabled = true;
			this.downButton.IsEnabled = true;
			// daca e unul singur nu bifam nici up nici down
			if (ActionComponentsList.Count == 1)
			{
				this.upButton.IsEnabled = false;
				this.downButton.IsEnabled = false;
			}
			//daca e primul bifat dezactivam sus
			else
			if (index == 0)
			{
				this.upButton.IsEnabled = false;
			}
			//daca e ultimul bifat dezactivam jos
			else
			if (index == ActionComponentsList.Count - 1)
			{
				this.downButton.IsEnabled = false;
			}
			//For the OEM product
			if (App.IsOEMVersion)
			{
				// When the last entry is a delete action, that row cannot move, and the row above
				// it cannot move down past it.
				if (ActionComponentsList[ActionComponentsList.Count - 1].ActualPreset is AfterSaveDeletePreset)
				{
					if (ActionComponentsList.Count - 1 == index)
					{
						this.upButton.IsEnabled = false;
						this.downButton.IsEnabled = false;
					}
					else
					if (ActionComponentsList.Count >= 2 && index == ActionComponentsList.Count - 2)
					{
						this.downButton.IsEnabled = false;

					}
				}
				// Row 1 cannot move up and row 0 cannot move down, so the first two rows never
				// swap on the OEM version.
				if (index == 1)
				{
					upButton.IsEnabled = false;
				}
				if (index == 0)
				{
					downButton.IsEnabled = false;
				}
			}
		}

		/// <summary>
		/// Returns the position that keeps the list ascending by ExecutionIndex. An index at least
		/// equal to the last entry's appends. Otherwise the first row whose index is not smaller is
		/// chosen. For existing [0, 2, 5], a new 3 gives 2, a new 2 gives 1, and a new 7 gives 3.
		/// An empty list gives 0, and any exception inside also returns 0, which inserts at the
		/// front.
		/// </summary>
		private int GetInsertIndex(ActionPreset preset)
		{
			int insertIndex = 0;
			try
			{
				if (ActionComponentsList != null && ActionComponentsList.Count != 0)
				{
					// Comparing with the last entry first handles the common in-order case without
					// scanning the list.
					if (preset.ExecutionIndex >= ((ActionComponentsList[ActionComponentsList.Count - 1].ActionComponent.CurrentPreset) as ActionPreset).ExecutionIndex)
						insertIndex = ActionComponentsList.Count;
					else
					{
						int i;
						for (i = 0; preset.ExecutionIndex > ((ActionComponentsList[i].ActionComponent.CurrentPreset) as ActionPreset).ExecutionIndex && i < ActionComponentsList.Count; i++) { }
						insertIndex = i;
					}
				}
			}
			catch { }
			return insertIndex;
		}

		/// <summary>
		/// Runs when a row is selected. It updates the move buttons, finds the object panel for the
		/// row's preset type, which also sets selectedSemantic, and computes AdditionalInfo. It
		/// creates the type's settings group and action group on first use and binds them to the
		/// row's two components. For a generate PDF row the panel is null, so only the object
		/// panels are collapsed.
		/// </summary>
		private void selectedActionsObjects_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if ((sender as ListView).SelectedIndex > -1)
			{
				EnableSideButtons((sender as ListView).SelectedIndex);
				StackPanel panel = GetObjectStackPanel(this.ActionComponentsList[(sender as ListView).SelectedIndex].ActualPreset);
				AdditionalInfo = GetAdditionalInfo(selectedSemantic);
				if (panel != null)
				{
					// Clearing DataContext first makes the reassignment a real change even when
					// the same component is selected again. It is the new value that rebinds the
					// reused group.
					panel.DataContext = null;

					// A group is created only while the panel is empty, so each panel holds one
					// group that later selections rebind.
					if (panel.Children.Count == 0)
					{
						NovaWork group = CreateGroup(selectedSemantic, _childrenData[selectedSemantic]);
						panel.Children.Add(group);
					}
					panel.DataContext = this.ActionComponentsList[(sender as ListView).SelectedIndex].ActualComponent;
					panel.IsEnabled = true;
					// Remembered so RefreshActionPresets can reselect this row after a rebuild.
					selectedAction = (sender as ListView).SelectedIndex;
					StackPanel actionPanel = GetActionStackPanel(this.ActionComponentsList[(sender as ListView).SelectedIndex].ActualPreset);
					if (actionPanel.Children.Count == 0)
					{
						NovaWork group = CreateGroup(selectedActionSemantic, _childrenData[selectedActionSemantic]);
						actionPanel.Children.Add(group);
					}
					actionPanel.DataContext = this.ActionComponentsList[(sender as ListView).SelectedIndex].ActionComponent;
					SetActionAtomsVisibility(actionPanel);
				}
				SetPanelsVisibility(panel);
			}
		}

		/// <summary>
		/// Maps a semantic key to a short tag. Any other key, generate PDF included, gives an empty
		/// string.
		/// </summary>
		private string GetAdditionalInfo(string semantic)
		{
			switch (semantic)
			{
				case "open viewer":
					return "Open";
				case "after save action":
					return "Run";
				case "after save copy":
					return "Copy";
				case "after save delete":
					return "Delete";
				case "email mapi":
					return "MAPI";
				case "email smtp":
					return "SMTP";
				case "ftp":
					return "FTP";
				case "sftp":
					return "SFTP";
				default:
					return string.Empty;
			}
		}
		/// <summary>
		/// Returns the settings panel for the preset's runtime type and sets selectedSemantic to
		/// the matching key. CreateGroup, GetActionStackPanel and PostModifyCustomValue depend on
		/// that side effect.
		/// </summary>
		private StackPanel GetObjectStackPanel(Preset objectPreset)
		{
			if (objectPreset is OpenViewerPreset)
			{
				selectedSemantic = "open viewer";
				return this.OpenViewerPanel;
			}
			if (objectPreset is AfterSaveActionPreset)
			{
				selectedSemantic = "after save action";
				return this.AfterSaveRunPanel;
			}
			if (objectPreset is AfterSaveCopyPreset)
			{
				selectedSemantic = "after save copy";
				return this.AfterSaveCopyPanel;
			}
			if (objectPreset is AfterSaveDeletePreset)
			{
				selectedSemantic = "after save delete";
				return this.AfterSaveDeletePanel;
			}
			if (objectPreset is EmailMapiPreset)
			{
				selectedSemantic = "email mapi";
				return this.EmailMAPIPanel;
			}
			if (objectPreset is EmailSmtpPreset)
			{
				selectedSemantic = "email smtp";
				return this.EmailSMTPPanel;
			}
			if (objectPreset is FTPPreset)
			{
				selectedSemantic = "ftp";
				return this.FTPPanel;
			}
			if (objectPreset is SFTPPreset)
			{
				selectedSemantic = "sftp";
				return this.SFTPPanel;
			}
			// Other preset types, such as generate PDF, return null and leave selectedSemantic
			// unchanged.
			return null;
		}
		private StackPanel GetActionStackPanel(Preset objectPreset)
		{
			// Built from selectedSemantic before the type checks, so GetObjectStackPanel must run
			// first for the same preset. An FTP preset gives "ftp/action".
			selectedActionSemantic = selectedSemantic + "/action";
			if (objectPreset is OpenViewerPreset)
			{
				return this.OpenViewerActionPanel;
			}
			if (objectPreset is AfterSaveActionPreset)
			{
				return this.AfterSaveRunActionPanel;
			}
			if (objectPreset is AfterSaveCopyPreset)
			{
				return this.AfterSaveCopyActionPanel;
			}
			if (objectPreset is AfterSaveDeletePreset)
			{
				return this.AfterSaveDeleteActionPanel;
			}
			if (objectPreset is EmailMapiPreset)
			{
				return this.EmailMAPIActionPanel;
			}
			if (objectPreset is EmailSmtpPreset)
			{
				return this.EmailSMTPActionPanel;
			}
			if (objectPreset is FTPPreset)
			{
				return this.FTPActionPanel;
			}
			if (objectPreset is SFTPPreset)
			{
				return this.SFTPActionPanel;
			}
			return null;
		}

		/// <summary>
		/// Runs after an entry's type component changes a value. If the edited preset is not
		/// temporary, it is cloned into a temporary user preset with a new Id. The clone replaces
		/// the original only for the selected entry. That entry's ActionPreset moves from the old
		/// reference to the clone, and the component and catalog are updated. For example, if FTP
		/// preset X backs entries E1 and E2 and E1 is edited, X keeps E2's action and a clone of X
		/// gets E1's action. Later edits of E1 modify the temporary clone in place.
		/// </summary>
		protected void PostModifyCustomValue(object sender, Component actualComponent)
		{
			// Skipped for root-level groups. The constructor sets this page to non-root, so entry
			// edits take this path.
			if (!RootLevelGroup)
			{
				IsAppChanging = true;

				(selectedActionsObjects.SelectedItem as ActionItemTemplate).UpdateInfo = true;
				Preset referencedPreset = actualComponent.CurrentPreset;
				if (referencedPreset.IsTemporary == false)
				{
					// Each preset type needs a public constructor that accepts the source preset.
					// Otherwise Activator.CreateInstance throws MissingMethodException.
					Preset temp = Activator.CreateInstance(referencedPreset.GetType(), referencedPreset) as Preset;
					temp.Id = Guid.NewGuid();
					temp.Creator = PresetCreator.User;
					temp.IsDefault = false;
					temp.IsTemporary = true;

					//REMOVE OLD REFERENCE

					for (int i = 0; i < CurrentProfile.References[selectedSemantic].Count; i++)
					{
						// selectedSemantic must match the edited entry's type. GetObjectStackPanel
						// sets it when the row is selected.
						if (CurrentProfile.References[selectedSemantic][i].Id == referencedPreset.Id)
						{
							foreach (ActionPreset actionPreset in CurrentProfile.References[selectedSemantic][i].References["action"])
							{
								if (actionPreset.Id == (selectedActionsObjects.SelectedItem as ActionItemTemplate).ActionComponent.CurrentPreset.Id)
								{
									CurrentProfile.References[selectedSemantic][i].RemoveReference("action", actionPreset);
									// An old reference with no actions left is removed from the
									// profile, so deleting the only user of a shared preset leaves
									// no orphan reference.
									if (CurrentProfile.References[selectedSemantic][i].References["action"].Count == 0)
										CurrentProfile.RemoveReference(selectedSemantic, CurrentProfile.References[selectedSemantic][i]);
									break;
								}
							}
						}
					}
					//Add new modified preset

					CurrentProfile.References[selectedSemantic].Add(temp);

					// The clone inherits the original's other references, but its "action" list is
					// emptied and then holds only the selected entry's ActionPreset.
					temp.CopyReferences(referencedPreset.References);
					if (temp.References.ContainsKey("action"))
					{
						if (temp.References["action"].Count > 0)
						{
							temp.References["action"].Clear();
						}
					}
					temp.AddReference("action", (selectedActionsObjects.SelectedItem as ActionItemTemplate).ActionComponent.CurrentPreset);

					// The component now offers only the clone, so later edits hit the temporary
					// preset and skip the cloning block.
					actualComponent.Presets.Clear();
					actualComponent.Presets.Add(temp);
					actualComponent.CurrentPreset = temp;
					// StoreEnabled is off only while SelectedPreset is assigned to the clone, and
					// is switched back on right after.
					actualComponent.StoreEnabled = false;
					actualComponent.SelectedPreset = Util.SelectPresetInList(actualComponent.Presets, temp);
					actualComponent.StoreEnabled = true;

					// The stored preset fetched by the original Id replaces the edited object at
					// the same position in the catalog. The drop-down therefore offers the stored
					// version rather than the one just changed.
					Preset newActionPreset = NovaUtil.Instance.GetPreset(referencedPreset.Id);
					foreach (Preset preset in actualComponent.Presets)
					{
						if (preset.Id == referencedPreset.Id)
						{
							referencedPreset = preset;
							break;
						}
					}
					if (selectedComponent != null)
					{
						if (selectedComponent.Presets != null)
						{
							if (selectedComponent.Presets.Contains(referencedPreset))
							{
								int index = selectedComponent.Presets.IndexOf(referencedPreset);
								selectedComponent.Presets.Insert(index, newActionPreset);
								selectedComponent.Presets.Remove(referencedPreset);
							}
						}
					}
				}
				(selectedActionsObjects.SelectedItem as ActionItemTemplate).UpdateInfo = false;
				// Cleared together with UpdateInfo once the preset swap is done, on both the clone
				// path and the temporary-preset path.
				IsAppChanging = false;
			}
		}

		/// <summary>
		/// Creates a settings group of the registered type. Its SemanticPath is this page's path
		/// plus "/" plus the semantic, for example ending in "/ftp/action". Restrictions and
		/// components are initialized, and the header title and second-header visibility come from
		/// groupData. When a MainWindow parent is found, the group's changes are routed to that
		/// window's context menu handler.
		/// </summary>
		protected override NovaWork CreateGroup(string semantic, SubGroupData groupData)
		{
			NovaWork wk = Activator.CreateInstance(groupData.GroupType) as NovaWork;
			wk.SemanticPath = this.SemanticPath + "/" + semantic;
			wk.ApplyRestrictions(null);

			wk.RootLevelGroup = false;
			wk.InitComponents(true);

			GroupHeader navigator = wk.FindName("GroupHeader") as GroupHeader;
			if (navigator != null)
			{
				navigator.GroupTitle = groupData.GroupName;
			}
			navigator = wk.FindName("SecondGroupHeader") as GroupHeader;
			if (navigator != null && groupData.HideSecondGroupHeader)
			{
				navigator.Visibility = System.Windows.Visibility.Collapsed;
			}
			// Registers this page's window event handlers with the shared controls manager every
			// time a group is created.
			MainWindow.controlsManagement.AddWindowEventHandlers(this, true);
			MainWindow w = MainWindow.controlsManagement.FindWindowParent(this) as MainWindow;
			if (w != null)
			{
				wk.ChangedValueHandler = new Component.ChangedValueEventHandler(w.AddContextMenuHandler);
			}

			return wk;
		}

		/// <summary>
		/// Handles the Execute check box in a list row. It walks up the visual tree to the row's
		/// ListViewItem to find the index, selects that row, and names the box by creator and
		/// index, for example "CustomPresetExecuteCheckBox2", before recording its state. It then
		/// enforces the rules: unticking is refused for generate PDF, and on the OEM version for
		/// run and delete. Ticking is refused for open viewer and MAPI on a server location, and
		/// for any type whose license feature is off.
		/// </summary>
		private void CheckBox_Checked(object sender, RoutedEventArgs e)
		{
			if (this.CurrentProfile != null)
			{
				// The walk stops at a ListViewItem or at a Selector. If it reaches the list itself
				// instead of a row, the index lookup below does not find a row container.
				DependencyObject dep = (DependencyObject)sender;

				// iteratively traverse the visual tree
				while ((dep != null) && !(dep is ListViewItem))
				{
					if (dep is System.Windows.Controls.Primitives.Selector) break;
					dep = VisualTreeHelper.GetParent(dep);
				}

				var listView = ItemsControl.ItemsControlFromItemContainer(dep) as ListView;
				int index = listView.ItemContainerGenerator.IndexFromContainer(dep);
				// The state is captured before any rule below resets IsChecked, so the recorded
				// change is what the user clicked.
				string currentState = (sender as CheckBox).IsChecked == true ? "true" : "false";
				selectedActionsObjects.SelectedIndex = index;
				(sender as CheckBox).Name = (selectedActionsObjects.Items[index] as ActionItemTemplate).ActualPreset.Creator == PresetCreator.System ? "VendorPreset" : "CustomPreset";
				(sender as CheckBox).Name += "ExecuteCheckBox" + index;
				MainWindow.controlsManagement.AddControlChange(sender as CheckBox, currentState);

				if ((sender as CheckBox).IsChecked == false)
				{
					// On the OEM version, unticking run or delete shows an error and ticks the box
					// again. Execution then continues to the generate PDF check, which does not
					// match these types.
					if (App.IsOEMVersion)
					{
						if ((selectedActionsObjects.Items[index] as ActionItemTemplate).ActualComponent is AfterSaveActionComponent || (selectedActionsObjects.Items[index] as ActionItemTemplate).ActualComponent is AfterSaveDeleteComponent)
						{
							var messageBox = new MessageBoxWindow(MessageBoxWindow.MessageType.OK, MessageBoxWindow.BoxType.Error) { MessageCaption = App._resources["MainWindowTitle"].ToString(), MessageText = App._resources["MissingFeatureError"].ToString() };
							messageBox.ShowDialog();
							(sender as CheckBox).IsChecked = true;
						}
					}
					// A generate PDF entry cannot be excluded from execution. The box is ticked
					// again and the handler returns.
					if ((selectedActionsObjects.Items[index] as ActionItemTemplate).ActualComponent is GeneratePDFComponent)
					{
						System.Windows.MessageBox.Show(App._resources["UncheckGenerateError"].ToString(), App._resources["MainWindowTitle"].ToString(), MessageBoxButton.OK, MessageBoxImage.Stop);
						(sender as CheckBox).IsChecked = true;
						return;
					}					
				}
				else
				{
					// As in ComboBoxListSelectionChanged, the first "save option" reference must
					// be a SaveOptionsPreset.
					SaveOptionsPreset genericPreset = CurrentProfile.References["save option"][0] as SaveOptionsPreset;
					if (genericPreset.Location == NovaUtil.LocationType.IsServer)
					{
						if ((selectedActionsObjects.Items[index] as ActionItemTemplate).ActualComponent is OpenViewerComponent || (selectedActionsObjects.Items[index] as ActionItemTemplate).ActualComponent is EmailMapiComponent)
						{
							System.Windows.MessageBox.Show(App._resources["ServerLocationActionsError"].ToString(), App._resources["MainWindowTitle"].ToString(), MessageBoxButton.OK, MessageBoxImage.Stop);
							(sender as CheckBox).IsChecked = false;
							return;
						}						
					}
					// These are the same license features that RefreshActionPresets checks when it
					// clears Execute on load. An entry that loads unticked for a missing feature
					// cannot be ticked here either.
					if (((selectedActionsObjects.Items[index] as ActionItemTemplate).ActualComponent is OpenViewerComponent && NovaUtil.Instance.LicenseFeatures[NovaUtil.Instance.Codes.featuresCodes["pdfAfterSaveAction"]] == false) ||
						((selectedActionsObjects.Items[index] as ActionItemTemplate).ActualComponent is AfterSaveActionComponent && NovaUtil.Instance.LicenseFeatures[NovaUtil.Instance.Codes.featuresCodes["pdfAfterSaveActionExtra"]] == false) ||
						((selectedActionsObjects.Items[index] as ActionItemTemplate).ActualComponent is AfterSaveCopyComponent && NovaUtil.Instance.LicenseFeatures[NovaUtil.Instance.Codes.featuresCodes["pdfAfterSaveCommand"]] == false) ||
						((selectedActionsObjects.Items[index] as ActionItemTemplate).ActualComponent is AfterSaveDeleteComponent && NovaUtil.Instance.LicenseFeatures[NovaUtil.Instance.Codes.featuresCodes["pdfAfterSaveCommand"]] == false) ||
						((selectedActionsObjects.Items[index] as ActionItemTemplate).ActualComponent is FTPComponent && NovaUtil.Instance.LicenseFeatures[NovaUtil.Instance.Codes.featuresCodes["pdfFTP"]] == false) ||
						((selectedActionsObjects.Items[index] as ActionItemTemplate).ActualComponent is SFTPComponent && NovaUtil.Instance.LicenseFeatures[NovaUtil.Instance.Codes.featuresCodes["pdfSFTP"]] == false) ||
						((selectedActionsObjects.Items[index] as ActionItemTemplate).ActualComponent is EmailMapiComponent && (NovaUtil.Instance.LicenseFeatures[NovaUtil.Instance.Codes.featuresCodes["pdfEmail"]] == false || NovaUtil.Instance.LicenseFeatures[NovaUtil.Instance.Codes.featuresCodes["pdfSendEmailMapi"]] == false)) ||
						((selectedActionsObjects.Items[index] as ActionItemTemplate).ActualComponent is EmailSmtpComponent && (NovaUtil.Instance.LicenseFeatures[NovaUtil.Instance.Codes.featuresCodes["pdfEmail"]] == false || NovaUtil.Instance.LicenseFeatures[NovaUtil.Instance.Codes.featuresCodes["pdfSmtp"]] == false)))
					{
						System.Windows.MessageBox.Show(App._resources["MissingFeatureError"].ToString(), App._resources["MainWindowTitle"].ToString(), MessageBoxButton.OK, MessageBoxImage.Stop);
						(sender as CheckBox).IsChecked = false;
						return;
					}
				}
			}
		}


		/// <summary>
		/// Records the stop-on-failure check box change for a list row, found and named the same
		/// way as the Execute box but with "StopCheckBox" in the name. No rules apply to this box.
		/// </summary>
		private void StopCheckBox_Click(object sender, RoutedEventArgs e)
		{
			if (this.CurrentProfile != null)
			{
				DependencyObject dep = (DependencyObject)sender;

				// iteratively traverse the visual tree
				while ((dep != null) && !(dep is ListViewItem))
				{
					if (dep is System.Windows.Controls.Primitives.Selector) break;
					dep = VisualTreeHelper.GetParent(dep);
				}

				var listView = ItemsControl.ItemsControlFromItemContainer(dep) as ListView;
				int index = listView.ItemContainerGenerator.IndexFromContainer(dep);
				string currentState = (sender as CheckBox).IsChecked == true ? "true" : "false";
				selectedActionsObjects.SelectedIndex = index;
				(sender as CheckBox).Name = (selectedActionsObjects.Items[index] as ActionItemTemplate).ActualPreset.Creator == PresetCreator.System ? "VendorPreset" : "CustomPreset";
				(sender as CheckBox).Name += "StopCheckBox" + index;
				MainWindow.controlsManagement.AddControlChange(sender as CheckBox, currentState);
			}
		}

	}
}
