// Bookmarks of a profile: the root bookmark, how headings found in the document become bookmarks
// (one HeadingDefinitionData per rule: what to detect and how to show it) and the levels used.
using System.Collections.ObjectModel;
using System.Linq;
using CustomControls;
using WAFramework;

namespace NovaPDFComponent.BookmarksComponentNamespace
{
    /// <summary>What marks a heading in the document: its font, style, size (points, with a margin) and colour.</summary>
    public class HeadingDefinitionDetectionOptionsData
    {
        /// <summary>
        /// Each DetectX flag switches one test on; the value fields below it give what that test
        /// compares against.
        /// </summary>
        public bool DetectFont { get; set; }
        public string FontName { get; set; }
        public bool DetectStyle { get; set; }
        public bool DetectBold { get; set; }
        public bool DetectItalic { get; set; }
        public bool DetectSize { get; set; }
        /// <summary>
        /// Size and margin are doubles, and the detection atom shows them with one decimal place.
        /// </summary>
        public double DetectionSize { get; set; }
        public double DetectionSizeMargin { get; set; }
        public bool DetectColor { get; set; }
        /// <summary>
        /// Kept as a string, like the other colours in this file, and edited in a plain text box.
        /// </summary>
        public string DetectionColor { get; set; }
    }

    /// <summary>How the bookmarks of a heading are shown (colour "#AARRGGBB").</summary>
    public class HeadingDefinitionDisplayOptionsData
    {
        /// <summary>
        /// Applied to bookmarks made from headings that match the detection options.
        /// </summary>
        public bool Bold { get; set; }
        public bool Italic { get; set; }
        /// <summary>
        /// A definition made by AddDefinition starts at "#FF000000".
        /// </summary>
        public string Color { get; set; }
    }

    /// <summary>
    /// One heading rule: a name, an on/off switch, the bookmark level it produces, and how headings
    /// are detected and displayed.
    /// </summary>
    public class HeadingDefinitionData
    {
        public string Name { get; set; }
        public bool Enabled { get; set; }
        public int HeadingLevel { get; set; }
        /// <summary>
        /// Created with each instance, so a newly built definition always has option objects for
        /// the detection and display views to edit.
        /// </summary>
        public HeadingDefinitionDetectionOptionsData DetectionOptions { get; set; } = new HeadingDefinitionDetectionOptionsData();
        public HeadingDefinitionDisplayOptionsData DisplayOptions { get; set; } = new HeadingDefinitionDisplayOptionsData();

        /// <summary>
        /// Returns Name, so showing a definition as text shows its name. That name is null unless
        /// something such as AddDefinition has set it.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>The bookmark all others are placed under.</summary>
    public class RootBookmarkData
    {
        /// <summary>
        /// Default leaves Enabled, Bold and Italic false and sets only Name and Color.
        /// </summary>
        public bool Enabled { get; set; }
        public string Name { get; set; }
        public bool Bold { get; set; }
        public bool Italic { get; set; }
        public string Color { get; set; }
    }

    /// <summary>
    /// Stored bookmark settings: two flags, two level counts, the root bookmark and the ordered
    /// list of heading definitions.
    /// </summary>
    public class BookmarksPreset : Preset
    {
        public BookmarksPreset()
        {
        }

        /// <summary>
        /// The body is empty, so this does only what the base Preset copy constructor does.
        /// </summary>
        public BookmarksPreset(BookmarksPreset other)
            : base(other)
        {
        }

        public bool AllowMultilineBookmarks { get; set; }
        public bool MatchBookmarksRegardlessOfLevel { get; set; }
        public int UseLevels { get; set; }
        public int OpenToLevel { get; set; }
        /// <summary>
        /// Initialised so a new preset has a root object before Default runs; Default then replaces
        /// it.
        /// </summary>
        public RootBookmarkData RootBookmark { get; set; } = new RootBookmarkData();
        /// <summary>
        /// The list object itself is what HeadingDefinitionListView hands out, so changes made
        /// through the component land here.
        /// </summary>
        public ObservableCollection<HeadingDefinitionData> HeadingDefinitionList { get; set; } = new ObservableCollection<HeadingDefinitionData>();

        /// <summary>
        /// Calls base.Default, then resets the values. UseLevels and OpenToLevel start at 1, which
        /// fits the spin minimums of 1 and 0.
        /// </summary>
        public override void Default()
        {
            base.Default();
            AllowMultilineBookmarks = false;
            MatchBookmarksRegardlessOfLevel = false;
            UseLevels = 1;
            OpenToLevel = 1;
            // A fresh root with an empty name and opaque black colour. Enabled, Bold and Italic
            // keep their false defaults.
            RootBookmark = new RootBookmarkData { Name = string.Empty, Color = "#FF000000" };
            // Replaces the collection object rather than clearing it. Any selection held by the
            // component is then no longer Contained, so SelectedDefinitionView returns null.
            HeadingDefinitionList = new ObservableCollection<HeadingDefinitionData>();
        }
    }

    public class BookmarksComponent : Component
    {
        /// <summary>
        /// Backing field for the selection. It can keep pointing at a definition that was removed
        /// or belongs to another preset; SelectedDefinitionView screens that out.
        /// </summary>
        private HeadingDefinitionData _selectedDefinition;

        /// <summary>
        /// The 'as' cast yields null when the current preset is null or not a BookmarksPreset.
        /// Every getter below checks for that.
        /// </summary>
        private BookmarksPreset Bookmarks
        {
            get { return CurrentPreset as BookmarksPreset; }
        }

        /// <summary>
        /// Null whenever Bookmarks is null, so the root views fall back to false or null.
        /// </summary>
        private RootBookmarkData Root
        {
            get { return Bookmarks == null ? null : Bookmarks.RootBookmark; }
        }

        /// <summary>
        /// Follows the selection, so the detection views always address the selected definition's
        /// options. They are null when nothing valid is selected.
        /// </summary>
        private HeadingDefinitionDetectionOptionsData Detection
        {
            get { return SelectedDefinitionView == null ? null : SelectedDefinitionView.DetectionOptions; }
        }

        private HeadingDefinitionDisplayOptionsData Display
        {
            get { return SelectedDefinitionView == null ? null : SelectedDefinitionView.DisplayOptions; }
        }

        /// <summary>
        /// Top-level views pass GetView and SetView the BookmarksPreset property name as a string.
        /// </summary>
        public bool AllowMultilineBookmarksView { get { return GetView<bool>("AllowMultilineBookmarks"); } set { SetView("AllowMultilineBookmarks", value); } }
        public bool MatchBookmarksRegardlessOfLevelView { get { return GetView<bool>("MatchBookmarksRegardlessOfLevel"); } set { SetView("MatchBookmarksRegardlessOfLevel", value); } }
        public int UseLevelsView { get { return GetView<int>("UseLevels"); } set { SetView("UseLevels", value); } }
        public int OpenToLevelView { get { return GetView<int>("OpenToLevel"); } set { SetView("OpenToLevel", value); } }

        /// <summary>
        /// These views address the RootBookmarkData object directly. Getters return false or null
        /// without a root; setters give SetView the root object and its property name.
        /// </summary>
        public bool RootBookmarkEnabledView { get { return Root != null && Root.Enabled; } set { SetView(Root, "Enabled", value); } }
        public string RootBookmarkNameView { get { return Root == null ? null : Root.Name; } set { SetView(Root, "Name", value); } }
        public bool RootBookmarkBoldView { get { return Root != null && Root.Bold; } set { SetView(Root, "Bold", value); } }
        public bool RootBookmarkItalicView { get { return Root != null && Root.Italic; } set { SetView(Root, "Italic", value); } }
        public string RootBookmarkColorView { get { return Root == null ? null : Root.Color; } set { SetView(Root, "Color", value); } }

        #region heading definitions

        /// <summary>
        /// Returns the preset's own collection, not a copy, so Add and Remove through it change the
        /// stored list. Returns null without a bookmarks preset.
        /// </summary>
        public ObservableCollection<HeadingDefinitionData> HeadingDefinitionListView
        {
            get { return Bookmarks == null ? null : Bookmarks.HeadingDefinitionList; }
        }

        /// <summary>The definition the definition atoms edit (one of the current preset's).</summary>
        public HeadingDefinitionData SelectedDefinitionView
        {
            // Returns the stored selection only while the current list contains it, compared by
            // reference since HeadingDefinitionData does not override Equals. For example, after
            // RemoveDefinition the field still holds the removed item, so this returns null.
            get { return HeadingDefinitionListView != null && HeadingDefinitionListView.Contains(_selectedDefinition) ? _selectedDefinition : null; }
            set
            {
                _selectedDefinition = value;
                // Only this component's field changes, not the preset. The empty name reports
                // every property as changed, since all definition, detection and display views
                // depend on the selection.
                OnPropertyChanged(string.Empty);
            }
        }

        /// <summary>
        /// Each definition-level view returns false, 0 or null with no valid selection. Its setter
        /// passes the selected definition and the HeadingDefinitionData property name to SetView.
        /// </summary>
        public bool DefinitionEnabledView { get { return SelectedDefinitionView != null && SelectedDefinitionView.Enabled; } set { SetView(SelectedDefinitionView, "Enabled", value); } }
        public int DefinitionLevelView { get { return SelectedDefinitionView == null ? 0 : SelectedDefinitionView.HeadingLevel; } set { SetView(SelectedDefinitionView, "HeadingLevel", value); } }

        /// <summary>
        /// Detection views work the same way, through the selected definition's DetectionOptions
        /// object.
        /// </summary>
        public bool DetectFontView { get { return Detection != null && Detection.DetectFont; } set { SetView(Detection, "DetectFont", value); } }
        public string DetectionFontNameView { get { return Detection == null ? null : Detection.FontName; } set { SetView(Detection, "FontName", value); } }
        public bool DetectStyleView { get { return Detection != null && Detection.DetectStyle; } set { SetView(Detection, "DetectStyle", value); } }
        public bool DetectBoldView { get { return Detection != null && Detection.DetectBold; } set { SetView(Detection, "DetectBold", value); } }
        public bool DetectItalicView { get { return Detection != null && Detection.DetectItalic; } set { SetView(Detection, "DetectItalic", value); } }
        public bool DetectSizeView { get { return Detection != null && Detection.DetectSize; } set { SetView(Detection, "DetectSize", value); } }
        public double DetectionSizeView { get { return Detection == null ? 0 : Detection.DetectionSize; } set { SetView(Detection, "DetectionSize", value); } }
        public double DetectionSizeMarginView { get { return Detection == null ? 0 : Detection.DetectionSizeMargin; } set { SetView(Detection, "DetectionSizeMargin", value); } }
        public bool DetectColorView { get { return Detection != null && Detection.DetectColor; } set { SetView(Detection, "DetectColor", value); } }
        public string DetectionColorView { get { return Detection == null ? null : Detection.DetectionColor; } set { SetView(Detection, "DetectionColor", value); } }

        /// <summary>
        /// Display views edit the selected definition's DisplayOptions in the same way.
        /// </summary>
        public bool DisplayBoldView { get { return Display != null && Display.Bold; } set { SetView(Display, "Bold", value); } }
        public bool DisplayItalicView { get { return Display != null && Display.Italic; } set { SetView(Display, "Italic", value); } }
        public string DisplayColorView { get { return Display == null ? null : Display.Color; } set { SetView(Display, "Color", value); } }

        /// <summary>Adds an enabled definition named "DefinitionNN" (the next free number) and selects it.</summary>
        public void AddDefinition()
        {
            // Does nothing when there is no bookmarks preset to add to.
            if (HeadingDefinitionListView == null)
            {
                return;
            }
            // Finds the smallest number whose name is unused, so gaps are reused. With
            // Definition01 and Definition03 present, 1 is taken and 2 is free, giving
            // Definition02.
            int number = 1;
            while (HeadingDefinitionListView.Any(d => d.Name == Name(number)))
            {
                number++;
            }
            // The collection change is bracketed by OnPreModify before and OnViewChanged after,
            // the same order RemoveDefinition uses.
            OnPreModify("HeadingDefinitionListView");
            HeadingDefinitionData definition = new HeadingDefinitionData { Name = Name(number), Enabled = true };
            // Only the display colour and Enabled get values. HeadingLevel stays 0, every
            // detection flag stays false and the detection strings stay null.
            definition.DisplayOptions.Color = "#FF000000";
            HeadingDefinitionListView.Add(definition);
            // Sets the field directly rather than through SelectedDefinitionView, so one
            // OnViewChanged call covers both the new item and the new selection.
            _selectedDefinition = definition;
            OnViewChanged(string.Empty);
        }

        /// <summary>Removes the selected definition.</summary>
        public void RemoveDefinition()
        {
            // Does nothing unless a definition in the current list is selected.
            if (SelectedDefinitionView != null)
            {
                OnPreModify("HeadingDefinitionListView");
                // The field keeps the removed item afterwards, but since the list no longer
                // contains it, SelectedDefinitionView reports no selection.
                HeadingDefinitionListView.Remove(SelectedDefinitionView);
                OnViewChanged(string.Empty);
            }
        }

        /// <summary>
        /// Pads numbers below 10 with a zero: 9 gives "Definition09", 10 gives "Definition10", and
        /// 100 gives "Definition100".
        /// </summary>
        private static string Name(int number)
        {
            return (number < 10 ? "Definition0" : "Definition") + number;
        }

        #endregion
    }

    /// <summary>
    /// Declares no members of its own; everything comes from SelectionAtom.
    /// </summary>
    public class BookmarksSelectionAtom : SelectionAtom { }

    public class AllowMultilineBookmarksAtom : PropertyAtom { public AllowMultilineBookmarksAtom() : base("AllowMultilineBookmarksView", AtomControlKind.CheckBox) { } }
    public class MatchBookmarksRegardlessOfLevelAtom : PropertyAtom { public MatchBookmarksRegardlessOfLevelAtom() : base("MatchBookmarksRegardlessOfLevelView", AtomControlKind.CheckBox) { } }
    /// <summary>
    /// Casts the control made for the Numeric kind to NumericSpin to set a lower bound of 1,
    /// matching the preset default. OpenToLevel below allows 0.
    /// </summary>
    public class UseLevelsAtom : PropertyAtom { public UseLevelsAtom() : base("UseLevelsView", AtomControlKind.Numeric) { ((NumericSpin)ValueControl).Minimum = 1; } }
    public class OpenToLevelAtom : PropertyAtom { public OpenToLevelAtom() : base("OpenToLevelView", AtomControlKind.Numeric) { ((NumericSpin)ValueControl).Minimum = 0; } }

    /// <summary>
    /// Puts all five root bookmark views into one atom; each later field gets an extra string
    /// argument.
    /// </summary>
    public class RootBookmarkAtom : FieldsAtom
    {
        public RootBookmarkAtom()
        {
            Add("RootBookmarkEnabledView", AtomControlKind.CheckBox);
            Add("RootBookmarkNameView", AtomControlKind.TextBox, "BookmarkName");
            Add("RootBookmarkBoldView", AtomControlKind.CheckBox, "Bold");
            Add("RootBookmarkItalicView", AtomControlKind.CheckBox, "Italic");
            Add("RootBookmarkColorView", AtomControlKind.TextBox, "Color");
        }
    }

    /// <summary>The heading definitions, with Add and Remove; the definition atoms edit the selected one.</summary>
    public class HeadingDefinitionsAtom : ListAtom
    {
        /// <summary>
        /// Takes the names of the list view and the selection view, which connect the list to
        /// SelectedDefinitionView.
        /// </summary>
        public HeadingDefinitionsAtom()
            : base("HeadingDefinitionListView", "SelectedDefinitionView")
        {
            // The button handlers cast the component to BookmarksComponent, so this atom only fits
            // that component.
            AddButton("DefinitionAdd", c => ((BookmarksComponent)c).AddDefinition());
            AddButton("DefinitionRemove", c => ((BookmarksComponent)c).RemoveDefinition());
        }
    }

    /// <summary>
    /// Level spin with a minimum of 0, paired with the definition's enabled check box.
    /// </summary>
    public class DefinitionLevelAtom : FieldsAtom
    {
        public DefinitionLevelAtom()
        {
            ((NumericSpin)Add("DefinitionLevelView", AtomControlKind.Numeric).ValueControl).Minimum = 0;
            Add("DefinitionEnabledView", AtomControlKind.CheckBox, "DefinitionEnabled");
        }
    }

    /// <summary>
    /// Detection fields of the selected definition. Each check box is followed by the value it
    /// switches on.
    /// </summary>
    public class DefinitionDetectionAtom : FieldsAtom
    {
        public DefinitionDetectionAtom()
        {
            Add("DetectFontView", AtomControlKind.CheckBox);
            Add("DetectionFontNameView", AtomControlKind.TextBox, "FontName");
            Add("DetectStyleView", AtomControlKind.CheckBox);
            Add("DetectBoldView", AtomControlKind.CheckBox, "Bold");
            Add("DetectItalicView", AtomControlKind.CheckBox, "Italic");
            // The size and margin spins that follow show one decimal place, for example 10.5,
            // because both values are doubles.
            Add("DetectSizeView", AtomControlKind.CheckBox);
            ((NumericSpin)Add("DetectionSizeView", AtomControlKind.Numeric).ValueControl).DecimalPlaces = 1;
            ((NumericSpin)Add("DetectionSizeMarginView", AtomControlKind.Numeric).ValueControl).DecimalPlaces = 1;
            Add("DetectColorView", AtomControlKind.CheckBox);
            Add("DetectionColorView", AtomControlKind.TextBox, "Color");
        }
    }

    /// <summary>
    /// Display fields of the selected definition: bold, italic and a colour text box.
    /// </summary>
    public class DefinitionDisplayAtom : FieldsAtom
    {
        public DefinitionDisplayAtom()
        {
            Add("DisplayBoldView", AtomControlKind.CheckBox);
            Add("DisplayItalicView", AtomControlKind.CheckBox, "Italic");
            Add("DisplayColorView", AtomControlKind.TextBox, "Color");
        }
    }
}
