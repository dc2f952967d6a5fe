/*
 * Exposes the image conversion settings of the current preset as bindable view properties and lays
 * them out in three atoms, one per kind of content: high colour images (HC), indexed images (I)
 * and text and graphics (TG). Each view property reads and writes the preset value named in its
 * key string, which is the property name without the View suffix. ConvertAtom builds its field
 * names from a kind suffix, so every field it adds needs a view property of exactly that name
 * here.
 */
using WAFramework;

namespace NovaPDFComponent.ImageConversionComponentNamespace
{
    public class ImageConversionComponent : Component
    {
        public bool ConvertHCView { get { return GetView<bool>("ConvertHC"); } set { SetView("ConvertHC", value); } }
        public int ConvertTypeHCView { get { return GetView<int>("ConvertTypeHC"); } set { SetView("ConvertTypeHC", value); } }
        public bool DitherHCView { get { return GetView<bool>("DitherHC"); } set { SetView("DitherHC", value); } }
        public DitherType DitherTypeHCView { get { return GetView<DitherType>("DitherTypeHC"); } set { SetView("DitherTypeHC", value); } }
        /// <summary>
        /// "Treshold" is spelt this way in the preset, in these keys and in the atom's names. All
        /// three spellings must stay the same.
        /// </summary>
        public int TresholdHCView { get { return GetView<int>("TresholdHC"); } set { SetView("TresholdHC", value); } }
        public bool ConvertIView { get { return GetView<bool>("ConvertI"); } set { SetView("ConvertI", value); } }
        public int ConvertTypeIView { get { return GetView<int>("ConvertTypeI"); } set { SetView("ConvertTypeI", value); } }
        public bool DitherIView { get { return GetView<bool>("DitherI"); } set { SetView("DitherI", value); } }
        public DitherType DitherTypeIView { get { return GetView<DitherType>("DitherTypeI"); } set { SetView("DitherTypeI", value); } }
        public int TresholdIView { get { return GetView<int>("TresholdI"); } set { SetView("TresholdI", value); } }
        public bool ConvertTGView { get { return GetView<bool>("ConvertTG"); } set { SetView("ConvertTG", value); } }
        public int ConvertTypeTGView { get { return GetView<int>("ConvertTypeTG"); } set { SetView("ConvertTypeTG", value); } }
        public int TresholdTGView { get { return GetView<int>("TresholdTG"); } set { SetView("TresholdTG", value); } }
    }

    public class ImageConversionSelectionAtom : SelectionAtom
    {
    }

    /// <summary>Conversion of one kind of content: on/off, target kind, dithering and threshold.</summary>
    public class ConvertAtom : FieldsAtom
    {
        /// <summary>
        /// Property names are built from the kind. For example, "HC" gives ConvertHCView,
        /// ConvertTypeHCView, DitherHCView, DitherTypeHCView and TresholdHCView.
        /// </summary>
        protected ConvertAtom(string kind, bool dither)
        {
            Add("Convert" + kind + "View", AtomControlKind.CheckBox);
            // The target kind is a number that the control limits to 0–9.
            Add("ConvertType" + kind + "View", AtomControlKind.Numeric, "ConvertType").Range(0, 9);
            // Text and graphics pass false and get no dithering fields. This matches
            // ImageConversionComponent, which has no dithering views for TG.
            if (dither)
            {
                Add("Dither" + kind + "View", AtomControlKind.CheckBox, "Dither");
                AddChoice("DitherType" + kind + "View", typeof(DitherType), "DitherType");
            }
            // The threshold is limited to 0–255. The preset's Default sets it to 128.
            Add("Treshold" + kind + "View", AtomControlKind.Numeric, "Treshold").Range(0, 255);
        }
    }

    public class ConvertHighColorImagesAtom : ConvertAtom
    {
        public ConvertHighColorImagesAtom() : base("HC", true) { }
    }

    public class ConvertIndexedImagesAtom : ConvertAtom
    {
        public ConvertIndexedImagesAtom() : base("I", true) { }
    }

    public class ConvertTextAndGraphicsAtom : ConvertAtom
    {
        public ConvertTextAndGraphicsAtom() : base("TG", false) { }
    }
}
