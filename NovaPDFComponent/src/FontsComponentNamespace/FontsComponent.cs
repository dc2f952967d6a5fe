// Fonts of a profile: which fonts are embedded in the PDF, as subsets or whole, and the fonts always
// or never embedded whatever the other settings say.
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using CustomControls;
using WAFramework;

namespace NovaPDFComponent.FontsComponentNamespace
{
    /// <summary>A font embedded always or never.</summary>
    public class FontInfo
    {
        public string FontName { get; set; }
        public bool AlwaysEmbedFont { get; set; }
        /// <summary>
        /// AddFont always sets this flag as the opposite of AlwaysEmbedFont.
        /// </summary>
        public bool NeverEmbedFont { get; set; }

        /// <summary>
        /// Returns the bare name, so the font shows by name wherever it is turned into text.
        /// </summary>
        public override string ToString()
        {
            return FontName;
        }
    }

    public class FontsPreset : Preset
    {
        public FontsPreset()
        {
        }

        public FontsPreset(FontsPreset other)
            : base(other)
        {
        }

        public bool EmbedAllUsedFonts { get; set; }
        public bool EmbedFontSubsets { get; set; }
        public bool ForceEmbeddingOfProtectedFonts { get; set; }

        /// <summary>Percentage of a font's characters used above which the whole font is embedded instead of a subset.</summary>
        public int FontSubsetEmbedThreshold { get; set; }

        /// <summary>
        /// Initialised inline, so a preset built by either constructor has a list. Default assigns
        /// a new empty collection instead of clearing this one, so anything still holding the old
        /// instance keeps its items.
        /// </summary>
        public ObservableCollection<FontInfo> FontInfoList { get; set; } = new ObservableCollection<FontInfo>();

        public override void Default()
        {
            base.Default();
            EmbedAllUsedFonts = true;
            EmbedFontSubsets = true;
            ForceEmbeddingOfProtectedFonts = false;
            // FontSubsetEmbedThresholdAtom limits this value to 0–100.
            FontSubsetEmbedThreshold = 100;
            FontInfoList = new ObservableCollection<FontInfo>();
        }
    }

    public class FontsComponent : Component
    {
        /// <summary>
        /// This can still point at a font from an earlier list. SelectedFontView filters it out.
        /// </summary>
        private FontInfo _selectedFont;
        private string _newFontName;

        public bool EmbedAllUsedFontsView { get { return GetView<bool>("EmbedAllUsedFonts"); } set { SetView("EmbedAllUsedFonts", value); } }
        public bool EmbedFontSubsetsView { get { return GetView<bool>("EmbedFontSubsets"); } set { SetView("EmbedFontSubsets", value); } }
        public bool ForceEmbeddingOfProtectedFontsView { get { return GetView<bool>("ForceEmbeddingOfProtectedFonts"); } set { SetView("ForceEmbeddingOfProtectedFonts", value); } }
        public int FontSubsetEmbedThresholdView { get { return GetView<int>("FontSubsetEmbedThreshold"); } set { SetView("FontSubsetEmbedThreshold", value); } }

        public ObservableCollection<FontInfo> FontInfoListView
        {
            // Null when the current preset is not a FontsPreset. AddFont and SelectedFontView
            // check for that before touching the list.
            get { return CurrentPreset is FontsPreset ? ((FontsPreset)CurrentPreset).FontInfoList : null; }
        }

        public FontInfo SelectedFontView
        {
            // Returns the stored selection only while the current list contains that very
            // instance. FontInfo does not override Equals, so Contains compares references. After
            // a preset switch or a removal, the selection reads as null without clearing the
            // field.
            get { return FontInfoListView != null && FontInfoListView.Contains(_selectedFont) ? _selectedFont : null; }
            set
            {
                _selectedFont = value;
                OnPropertyChanged("SelectedFontView");
            }
        }

        /// <summary>The name of the font the next AddFont puts in the list.</summary>
        public string NewFontNameView
        {
            get { return _newFontName; }
            set
            {
                _newFontName = value;
                OnPropertyChanged("NewFontNameView");
            }
        }

        /// <summary>Puts NewFontNameView in the list as always (or never) embedded; a font already listed changes its flags.</summary>
        public void AddFont(bool always)
        {
            // Does nothing without a list or with a null, empty or whitespace-only name.
            if (FontInfoListView == null || string.IsNullOrWhiteSpace(NewFontNameView))
            {
                return;
            }
            string name = NewFontNameView.Trim();
            // Names are compared exactly after trimming, so " Arial " matches "Arial" but "arial"
            // adds a second entry.
            FontInfo font = FontInfoListView.FirstOrDefault(f => f.FontName == name);
            // Stops when the font is already listed with the same choice. For example, adding
            // "Arial" as always when it is already always leaves the list alone and raises no
            // notices.
            if (font != null && font.AlwaysEmbedFont == always && font.NeverEmbedFont != always)
            {
                return;
            }
            // OnPreModify runs before the list changes and OnViewChanged after, so the two bracket
            // the edit.
            OnPreModify("FontInfoListView");
            if (font != null)
            {
                // An entry with the opposite flags is removed, then a new one is appended.
                // FontInfo raises no change notifications, so editing the entry in place would not
                // refresh the one-way bound check box.
                FontInfoListView.Remove(font);
            }
            font = new FontInfo { FontName = name, AlwaysEmbedFont = always, NeverEmbedFont = !always };
            FontInfoListView.Add(font);
            // The new entry becomes the selection. The field is set directly, and the selection
            // notice is raised only after the list notice.
            _selectedFont = font;
            OnViewChanged("FontInfoListView");
            OnPropertyChanged("SelectedFontView");
        }

        public void RemoveFont()
        {
            // Does nothing when nothing is selected or the selection is no longer in the current
            // list. Afterwards the removed font is not in the list, so SelectedFontView reads
            // null.
            if (SelectedFontView != null)
            {
                OnPreModify("FontInfoListView");
                FontInfoListView.Remove(SelectedFontView);
                OnViewChanged("FontInfoListView");
            }
        }
    }

    public class FontsSelectionAtom : SelectionAtom { }

    public class EmbedAllUsedFontsAtom : PropertyAtom { public EmbedAllUsedFontsAtom() : base("EmbedAllUsedFontsView", AtomControlKind.CheckBox) { } }
    public class EmbedFontSubsetsAtom : PropertyAtom { public EmbedFontSubsetsAtom() : base("EmbedFontSubsetsView", AtomControlKind.CheckBox) { } }
    public class ForceEmbeddingOfProtectedFontsAtom : PropertyAtom { public ForceEmbeddingOfProtectedFontsAtom() : base("ForceEmbeddingOfProtectedFontsView", AtomControlKind.CheckBox) { } }

    public class FontSubsetEmbedThresholdAtom : PropertyAtom
    {
        public FontSubsetEmbedThresholdAtom()
            : base("FontSubsetEmbedThresholdView", AtomControlKind.Numeric)
        {
            ((NumericSpin)ValueControl).Minimum = 0;
            ((NumericSpin)ValueControl).Maximum = 100;
        }
    }

    /// <summary>The fonts always (checked) or never (unchecked) embedded; a font is chosen from the installed ones or typed.</summary>
    public class FontsListAtom : ListAtom
    {
        /// <summary>
        /// Binds the list to FontInfoListView and its selection to SelectedFontView, both named as
        /// strings.
        /// </summary>
        public FontsListAtom()
            : base("FontInfoListView", "SelectedFontView")
        {
            FrameworkElementFactory always = new FrameworkElementFactory(typeof(CheckBox));
            // The check box only shows AlwaysEmbedFont. The binding is one way and the box takes
            // no hit tests, so a click cannot change the flag; only the buttons below can.
            always.SetBinding(ToggleButton.IsCheckedProperty, new Binding("AlwaysEmbedFont") { Mode = BindingMode.OneWay });
            always.SetValue(IsHitTestVisibleProperty, false);
            always.SetBinding(ContentControl.ContentProperty, new Binding("FontName"));
            List.ItemTemplate = new DataTemplate { VisualTree = always };

            // Lists the installed font family names sorted by name. The box is editable, so a name
            // that is not installed can be typed.
            ComboBox fonts = new ComboBox { IsEditable = true, MinWidth = 160, ItemsSource = Fonts.SystemFontFamilies.Select(f => f.Source).OrderBy(n => n).ToList() };
            // Updates NewFontNameView on every keystroke, so the buttons see the typed text at
            // once.
            fonts.SetBinding(ComboBox.TextProperty, new Binding("NewFontNameView") { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            AddControl(fonts);
            // Checked entries come from AddFont(true) and unchecked ones from AddFont(false).
            AddButton("FontsListAlways", c => ((FontsComponent)c).AddFont(true));
            AddButton("FontsListNever", c => ((FontsComponent)c).AddFont(false));
            AddButton("FontsListRemove", c => ((FontsComponent)c).RemoveFont());
        }
    }
}
