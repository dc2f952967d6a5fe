// Content compression of a profile: per kind of content (text and graphics TG, high colour images HC,
// indexed images I, monochrome images M) whether it is compressed, with which method and how much.
using WAFramework;

namespace NovaPDFComponent.ContentCompressionComponentNamespace
{
    /// <summary>
    /// The method used when a kind's Compress flag is on. ChooseFrom(typeof(CompressType)) labels
    /// the choices by the resources "CompressType_Flate" and "CompressType_Lzw".
    /// </summary>
    public enum CompressType
    {
        Flate,
        Lzw
    }

    /// <summary>
    /// How hard each kind is compressed. The combo box shows these through the resources
    /// "CompressLevel_Minimum", "CompressLevel_Medium" and "CompressLevel_High".
    /// </summary>
    public enum CompressLevel
    {
        Minimum,
        Medium,
        High
    }

    /// <summary>
    /// Four groups of three values, one group per kind. The suffix (TG, HC, I, M) names the kind,
    /// and CompressionAtom builds its view names by appending that suffix, so each group must keep
    /// the pattern Compress+kind, CompressType+kind, CompressLevel+kind.
    /// </summary>
    public class ContentCompressionPreset : Preset
    {
        public ContentCompressionPreset()
        {
        }

        public ContentCompressionPreset(ContentCompressionPreset other)
            : base(other)
        {
        }

        public bool CompressTG { get; set; }
        public CompressType CompressTypeTG { get; set; }
        public CompressLevel CompressLevelTG { get; set; }
        public bool CompressHC { get; set; }
        public CompressType CompressTypeHC { get; set; }
        public CompressLevel CompressLevelHC { get; set; }
        public bool CompressI { get; set; }
        public CompressType CompressTypeI { get; set; }
        public CompressLevel CompressLevelI { get; set; }
        public bool CompressM { get; set; }
        public CompressType CompressTypeM { get; set; }
        public CompressLevel CompressLevelM { get; set; }

        /// <summary>
        /// base.Default runs first so the base values are set before this preset's own values.
        /// Every kind then starts compressed with Flate at Medium.
        /// </summary>
        public override void Default()
        {
            base.Default();
            CompressTG = CompressHC = CompressI = CompressM = true;
            CompressTypeTG = CompressTypeHC = CompressTypeI = CompressTypeM = CompressType.Flate;
            CompressLevelTG = CompressLevelHC = CompressLevelI = CompressLevelM = CompressLevel.Medium;
        }
    }

    public class ContentCompressionComponent : Component
    {
        /// <summary>
        /// Each group of views is found by name through string concatenation. For example,
        /// CompressionAtom("HC") binds "CompressHCView", "CompressTypeHCView" and
        /// "CompressLevelHCView". A misspelt view name here is not caught by the compiler.
        /// </summary>
        public bool CompressTGView { get { return GetView<bool>("CompressTG"); } set { SetView("CompressTG", value); } }
        public CompressType CompressTypeTGView { get { return GetView<CompressType>("CompressTypeTG"); } set { SetView("CompressTypeTG", value); } }
        public CompressLevel CompressLevelTGView { get { return GetView<CompressLevel>("CompressLevelTG"); } set { SetView("CompressLevelTG", value); } }
        public bool CompressHCView { get { return GetView<bool>("CompressHC"); } set { SetView("CompressHC", value); } }
        public CompressType CompressTypeHCView { get { return GetView<CompressType>("CompressTypeHC"); } set { SetView("CompressTypeHC", value); } }
        public CompressLevel CompressLevelHCView { get { return GetView<CompressLevel>("CompressLevelHC"); } set { SetView("CompressLevelHC", value); } }
        public bool CompressIView { get { return GetView<bool>("CompressI"); } set { SetView("CompressI", value); } }
        public CompressType CompressTypeIView { get { return GetView<CompressType>("CompressTypeI"); } set { SetView("CompressTypeI", value); } }
        public CompressLevel CompressLevelIView { get { return GetView<CompressLevel>("CompressLevelI"); } set { SetView("CompressLevelI", value); } }
        public bool CompressMView { get { return GetView<bool>("CompressM"); } set { SetView("CompressM", value); } }
        public CompressType CompressTypeMView { get { return GetView<CompressType>("CompressTypeM"); } set { SetView("CompressTypeM", value); } }
        public CompressLevel CompressLevelMView { get { return GetView<CompressLevel>("CompressLevelM"); } set { SetView("CompressLevelM", value); } }
    }

    /// <summary>
    /// Declared empty so that it has a class name of its own, which serves as the key of its label.
    /// </summary>
    public class ContentCompressionSelectionAtom : SelectionAtom { }

    /// <summary>Compression of one kind of content (the suffix of its views): on/off, method and level.</summary>
    public class CompressionAtom : FieldsAtom
    {
        /// <summary>
        /// For kind "HC", the check box bound to CompressHCView takes the atom's own label
        /// (HighColorImagesAtom). The two combo boxes are labelled "CompressType" and
        /// "CompressLevel", so all four kinds share those two labels.
        /// </summary>
        public CompressionAtom(string kind)
        {
            Add("Compress" + kind + "View", AtomControlKind.CheckBox);
            AddChoice("CompressType" + kind + "View", typeof(CompressType), "CompressType");
            AddChoice("CompressLevel" + kind + "View", typeof(CompressLevel), "CompressLevel");
        }
    }

    /// <summary>
    /// Each subclass only fixes the suffix, and its class name is the label key of its check box.
    /// </summary>
    public class TextAndGraphicsAtom : CompressionAtom { public TextAndGraphicsAtom() : base("TG") { } }
    public class HighColorImagesAtom : CompressionAtom { public HighColorImagesAtom() : base("HC") { } }
    public class IndexedImagesAtom : CompressionAtom { public IndexedImagesAtom() : base("I") { } }
    public class MonochromeImagesAtom : CompressionAtom { public MonochromeImagesAtom() : base("M") { } }
}
