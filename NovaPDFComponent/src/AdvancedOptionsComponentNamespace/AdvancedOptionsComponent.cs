// Advanced options of a profile: how pages, text and graphics are processed while the PDF is made.
using WAFramework;

namespace NovaPDFComponent.AdvancedOptionsComponentNamespace
{
    /// <summary>
    /// Stored advanced options: page-processing flags plus a page list. Default decides which flags
    /// start on.
    /// </summary>
    public class AdvancedOptionsPreset : Preset
    {
        public AdvancedOptionsPreset()
        {
        }

        /// <summary>
        /// The body is empty, so this does only what the base Preset copy constructor does.
        /// </summary>
        public AdvancedOptionsPreset(AdvancedOptionsPreset other)
            : base(other)
        {
        }

        /// <summary>
        /// Each flag is read and written through the view property of the same name plus "View" on
        /// AdvancedOptionsComponent.
        /// </summary>
        public bool IgnoreEmptyPages { get; set; }
        public bool SilentPrint { get; set; }
        public bool OptimizeText { get; set; }
        public bool OptimizeImageSequences { get; set; }
        public bool CorrectFillColors { get; set; }
        public bool CorrectLineWidth { get; set; }
        public bool IgnoreWhiteRectangles { get; set; }
        public bool ImagePlaceholders { get; set; }

        /// <summary>The pages to print, e.g. "1-3;5" ("" means all pages).</summary>
        public string PrintOnlyThesePages { get; set; }

        public bool CheckCreateFile { get; set; }
        public bool InsertEmptyPages { get; set; }

        /// <summary>
        /// Calls base.Default, then turns on only OptimizeText and OptimizeImageSequences. Every
        /// other flag is false and the page list is empty.
        /// </summary>
        public override void Default()
        {
            base.Default();
            IgnoreEmptyPages = false;
            SilentPrint = false;
            OptimizeText = true;
            OptimizeImageSequences = true;
            CorrectFillColors = false;
            CorrectLineWidth = false;
            IgnoreWhiteRectangles = false;
            ImagePlaceholders = false;
            // An empty string here is the all-pages case that the property's summary describes.
            PrintOnlyThesePages = string.Empty;
            CheckCreateFile = false;
            InsertEmptyPages = false;
        }
    }

    /// <summary>
    /// Exposes the current preset's advanced options through view properties. Each one passes
    /// GetView and SetView the preset property's name as a string, so renaming a preset property
    /// means changing its key here too.
    /// </summary>
    public class AdvancedOptionsComponent : Component
    {
        public bool IgnoreEmptyPagesView { get { return GetView<bool>("IgnoreEmptyPages"); } set { SetView("IgnoreEmptyPages", value); } }
        public bool SilentPrintView { get { return GetView<bool>("SilentPrint"); } set { SetView("SilentPrint", value); } }
        public bool OptimizeTextView { get { return GetView<bool>("OptimizeText"); } set { SetView("OptimizeText", value); } }
        public bool OptimizeImageSequencesView { get { return GetView<bool>("OptimizeImageSequences"); } set { SetView("OptimizeImageSequences", value); } }
        public bool CorrectFillColorsView { get { return GetView<bool>("CorrectFillColors"); } set { SetView("CorrectFillColors", value); } }
        public bool CorrectLineWidthView { get { return GetView<bool>("CorrectLineWidth"); } set { SetView("CorrectLineWidth", value); } }
        public bool IgnoreWhiteRectanglesView { get { return GetView<bool>("IgnoreWhiteRectangles"); } set { SetView("IgnoreWhiteRectangles", value); } }
        public bool ImagePlaceholdersView { get { return GetView<bool>("ImagePlaceholders"); } set { SetView("ImagePlaceholders", value); } }
        /// <summary>
        /// The page list is passed through as text; nothing in this class parses or checks a value
        /// such as "1-3;5".
        /// </summary>
        public string PrintOnlyThesePagesView { get { return GetView<string>("PrintOnlyThesePages"); } set { SetView("PrintOnlyThesePages", value); } }
        public bool CheckCreateFileView { get { return GetView<bool>("CheckCreateFile"); } set { SetView("CheckCreateFile", value); } }
        public bool InsertEmptyPagesView { get { return GetView<bool>("InsertEmptyPages"); } set { SetView("InsertEmptyPages", value); } }
    }

    /// <summary>
    /// Declares no members of its own; everything comes from SelectionAtom.
    /// </summary>
    public class AdvancedOptionsSelectionAtom : SelectionAtom { }

    /// <summary>
    /// Each atom names a view property of AdvancedOptionsComponent by string and picks its control
    /// kind. Every option is a check box except the page list.
    /// </summary>
    public class IgnoreEmptyPagesAtom : PropertyAtom { public IgnoreEmptyPagesAtom() : base("IgnoreEmptyPagesView", AtomControlKind.CheckBox) { } }
    public class SilentPrintAtom : PropertyAtom { public SilentPrintAtom() : base("SilentPrintView", AtomControlKind.CheckBox) { } }
    public class OptimizeTextAtom : PropertyAtom { public OptimizeTextAtom() : base("OptimizeTextView", AtomControlKind.CheckBox) { } }
    public class OptimizeImageSequencesAtom : PropertyAtom { public OptimizeImageSequencesAtom() : base("OptimizeImageSequencesView", AtomControlKind.CheckBox) { } }
    public class CorrectFillColorsAtom : PropertyAtom { public CorrectFillColorsAtom() : base("CorrectFillColorsView", AtomControlKind.CheckBox) { } }
    public class CorrectLineWidthAtom : PropertyAtom { public CorrectLineWidthAtom() : base("CorrectLineWidthView", AtomControlKind.CheckBox) { } }
    public class IgnoreWhiteRectanglesAtom : PropertyAtom { public IgnoreWhiteRectanglesAtom() : base("IgnoreWhiteRectanglesView", AtomControlKind.CheckBox) { } }
    public class ImagePlaceholdersAtom : PropertyAtom { public ImagePlaceholdersAtom() : base("ImagePlaceholdersView", AtomControlKind.CheckBox) { } }
    /// <summary>
    /// A text box, because PrintOnlyThesePages is a free-form string rather than a flag.
    /// </summary>
    public class PrintOnlyThesePagesAtom : PropertyAtom { public PrintOnlyThesePagesAtom() : base("PrintOnlyThesePagesView", AtomControlKind.TextBox) { } }
    public class CheckCreateFileAtom : PropertyAtom { public CheckCreateFileAtom() : base("CheckCreateFileView", AtomControlKind.CheckBox) { } }
    public class InsertEmptyPagesAtom : PropertyAtom { public InsertEmptyPagesAtom() : base("InsertEmptyPagesView", AtomControlKind.CheckBox) { } }
}
