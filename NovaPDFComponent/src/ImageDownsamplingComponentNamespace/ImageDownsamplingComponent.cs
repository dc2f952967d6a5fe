using WAFramework;

namespace NovaPDFComponent.ImageDownsamplingComponentNamespace
{
    public class ImageDownsamplingComponent : Component
    {
        public bool DownsampleHCView { get { return GetView<bool>("DownsampleHC"); } set { SetView("DownsampleHC", value); } }
        /// <summary>
        /// An enum value, which DownsampleAtom shows through AddChoice as a choice among the enum's
        /// values.
        /// </summary>
        public DownsampleType DownsampleTypeHCView { get { return GetView<DownsampleType>("DownsampleTypeHC"); } set { SetView("DownsampleTypeHC", value); } }
        public int ResolutionHCView { get { return GetView<int>("ResolutionHC"); } set { SetView("ResolutionHC", value); } }
        public bool DownsampleIView { get { return GetView<bool>("DownsampleI"); } set { SetView("DownsampleI", value); } }
        public DownsampleType DownsampleTypeIView { get { return GetView<DownsampleType>("DownsampleTypeI"); } set { SetView("DownsampleTypeI", value); } }
        public int ResolutionIView { get { return GetView<int>("ResolutionI"); } set { SetView("ResolutionI", value); } }
        public bool DownsampleMView { get { return GetView<bool>("DownsampleM"); } set { SetView("DownsampleM", value); } }
        public DownsampleType DownsampleTypeMView { get { return GetView<DownsampleType>("DownsampleTypeM"); } set { SetView("DownsampleTypeM", value); } }
        public int ResolutionMView { get { return GetView<int>("ResolutionM"); } set { SetView("ResolutionM", value); } }
    }

    public class ImageDownsamplingSelectionAtom : SelectionAtom
    {
    }

    /// <summary>Downsampling of one kind of image: on/off, method and resolution.</summary>
    public class DownsampleAtom : FieldsAtom
    {
        /// <summary>
        /// Kind "M" gives DownsampleMView, DownsampleTypeMView and ResolutionMView, so a new kind
        /// needs all three view properties.
        /// </summary>
        protected DownsampleAtom(string kind)
        {
            Add("Downsample" + kind + "View", AtomControlKind.CheckBox);
            AddChoice("DownsampleType" + kind + "View", typeof(DownsampleType), "DownsampleType");
            // The control limits resolution to 9–2400. Default sets 150 for high colour and
            // indexed images and 300 for monochrome ones.
            Add("Resolution" + kind + "View", AtomControlKind.Numeric, "Resolution").Range(9, 2400);
        }
    }

    public class DownsampleHighColorImagesAtom : DownsampleAtom
    {
        public DownsampleHighColorImagesAtom() : base("HC") { }
    }

    public class DownsampleIndexedImagesAtom : DownsampleAtom
    {
        public DownsampleIndexedImagesAtom() : base("I") { }
    }

    public class DownsampleMonochromeImagesAtom : DownsampleAtom
    {
        public DownsampleMonochromeImagesAtom() : base("M") { }
    }
}
