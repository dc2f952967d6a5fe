/*
 * Binds the save settings of the current preset to the profile pages: where the PDF is saved,
 * which save dialog appears and what happens when the file already exists. The location choices
 * are a ViewItem list built once per component. LocationView maps the preset's LocationType to an
 * item by using the enum's number as a list index. One check box and three options all write the
 * single PromptSaveType value through SetPromptSaveType. That method then raises a change for
 * every property, so the other choices show the new state.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using NovaPDFUtils;
using WAFramework;

namespace NovaPDFComponent.SaveOptionsComponentNamespace
{
    public class SaveOptionsComponent : Component
    {
        /// <summary>Read by the profile pages with a change of LocationView; nothing here changes a location back.</summary>
        public static bool changeBack;

        /// <summary>
        /// Filled lazily by LocationListView and never rebuilt, so each component instance reads
        /// the labels from the resources only once.
        /// </summary>
        private List<ViewItem> _locations;

        /// <summary>The places the PDF can be saved to, in LocationType order (Index 1 is Network).</summary>
        public List<ViewItem> LocationListView
        {
            get
            {
                if (_locations == null)
                {
                    _locations = new List<ViewItem>();
                    // The order here has to match the LocationType numbers, because LocationView
                    // uses the numeric value as an index into this list.
                    foreach (NovaUtil.LocationType location in new[] { NovaUtil.LocationType.Local, NovaUtil.LocationType.Network, NovaUtil.LocationType.Server })
                    {
                        // The as cast leaves Text null when the resource found under
                        // Locations.LabelKey is not a string.
                        _locations.Add(new ViewItem { Index = (int)location, Value = location, Text = Atom.FrameworkResources[Locations.LabelKey(location)] as string });
                    }
                }
                return _locations;
            }
        }

        public ViewItem LocationView
        {
            // Returns null when there is no preset. Otherwise it casts Location to int and indexes
            // the list, so Network gives item 1.
            get { return CurrentPreset == null ? null : LocationListView[(int)GetView<NovaUtil.LocationType>("Location")]; }
            // Stores the item's Value, which is the LocationType boxed when the list was built, or
            // null when no item is given.
            set { SetView("Location", value == null ? null : value.Value); }
        }

        public bool PromptSaveDialogView
        {
            // True for Normal, Basic or Os. NoDialog (and its alias None) and DisableShowPrompt
            // read as unchecked, as does having no preset.
            get { return CurrentPreset != null && IsDialog(GetView<PromptSaveDialogTypes>("PromptSaveType")); }
            set
            {
                // Writing the value the box already shows does nothing. This keeps Basic or Os
                // when the box is rebound as checked, instead of resetting it to Normal.
                if (value != PromptSaveDialogView)
                {
                    // Checking the box picks Normal and unchecking it picks DisableShowPrompt.
                    // chosen is passed as true so the write always happens, and CallerMemberName
                    // reports "PromptSaveDialogView" as the view.
                    SetPromptSaveType(true, value ? PromptSaveDialogTypes.Normal : PromptSaveDialogTypes.DisableShowPrompt);
                }
            }
        }

        /// <summary>
        /// Setting any of these three to false does nothing; the type changes only when another
        /// option is set to true. For example, PromptSaveOsView = true stores Os, after which
        /// PromptSaveBasicView and PromptSaveExtendedView read false.
        /// </summary>
        public bool PromptSaveBasicView { get { return IsPromptSaveType(PromptSaveDialogTypes.Basic); } set { SetPromptSaveType(value, PromptSaveDialogTypes.Basic); } }
        public bool PromptSaveExtendedView { get { return IsPromptSaveType(PromptSaveDialogTypes.Normal); } set { SetPromptSaveType(value, PromptSaveDialogTypes.Normal); } }
        public bool PromptSaveOsView { get { return IsPromptSaveType(PromptSaveDialogTypes.Os); } set { SetPromptSaveType(value, PromptSaveDialogTypes.Os); } }
        public int SelectedFolderTypeView { get { return GetView<int>("SelectedFolderType"); } set { SetView("SelectedFolderType", value); } }
        public string SelectedFolderView { get { return GetView<string>("SelectedFolder"); } set { SetView("SelectedFolder", value); } }
        public string FileNameView { get { return GetView<string>("FileName"); } set { SetView("FileName", value); } }
        public FileExistsActionTypes FileExistsActionView { get { return GetView<FileExistsActionTypes>("FileExistsAction"); } set { SetView("FileExistsAction", value); } }

        private static bool IsDialog(PromptSaveDialogTypes type)
        {
            // The three dialog kinds; the two other distinct members are the cases with no dialog.
            return type == PromptSaveDialogTypes.Normal || type == PromptSaveDialogTypes.Basic || type == PromptSaveDialogTypes.Os;
        }

        private bool IsPromptSaveType(PromptSaveDialogTypes type)
        {
            // False without a preset, so no option reads as checked then.
            return CurrentPreset != null && GetView<PromptSaveDialogTypes>("PromptSaveType") == type;
        }

        /// <summary>A choice of the dialog was checked: it becomes the type and the other choices are read again.</summary>
        private void SetPromptSaveType(bool chosen, PromptSaveDialogTypes type, [CallerMemberName] string view = null)
        {
            if (chosen)
            {
                // view holds the calling property's name through CallerMemberName, for example
                // "PromptSaveBasicView".
                SetView("PromptSaveType", type, view);
                // An empty property name signals that every property changed, so the sibling
                // options and PromptSaveDialogView are read again with the new type.
                OnPropertyChanged(string.Empty);
            }
        }
    }

    public class SaveOptionsSelectionAtom : SelectionAtom
    {
    }

    public class PromptSaveDialogAtom : ValueAtom
    {
        public PromptSaveDialogAtom() : base("PromptSaveDialogView", AtomControlKind.CheckBox) { }
    }

    public class PromptSaveDialogExtendedAtom : OptionAtom
    {
        public PromptSaveDialogExtendedAtom() : base("PromptSaveExtendedView") { }
    }

    public class PromptSaveDialogBasicAtom : OptionAtom
    {
        public PromptSaveDialogBasicAtom() : base("PromptSaveBasicView") { }
    }

    public class PromptSaveDialogOsAtom : OptionAtom
    {
        public PromptSaveDialogOsAtom() : base("PromptSaveOsView") { }
    }

    /// <summary>Which folder the PDF is saved to (the number of the folder kind; SelectedFolder is the folder of kind 3).</summary>
    public class DestinationAtom : ValueAtom
    {
        /// <summary>
        /// Limits the folder kind to 0 through 3; the preset starts at 0.
        /// </summary>
        public DestinationAtom() : base("SelectedFolderTypeView", AtomControlKind.Numeric) { Range(0, 3); }
    }

    public class FolderAtom : ValueAtom
    {
        public FolderAtom() : base("SelectedFolderView", AtomControlKind.TextBox) { }
    }

    public class FileNameAtom : ValueAtom
    {
        public FileNameAtom() : base("FileNameView", AtomControlKind.TextBox) { }
    }

    public class FileExistsAtom : ValueAtom
    {
        /// <summary>
        /// Fills the combo box from the FileExistsActionTypes enum; the preset starts at Prompt.
        /// </summary>
        public FileExistsAtom() : base("FileExistsActionView", AtomControlKind.ComboBox) { ChooseFrom(typeof(FileExistsActionTypes)); }
    }
}
