using WAFramework;

namespace NovaPDFComponent.LayoutComponentNamespace
{
    /// <summary>Ties one side (or the centre line) of an object to the page: Offset in µm, or in percent when UsedPercentage.</summary>
    public class Anchor
    {
        public bool IsUsed { get; set; }
        public double Offset { get; set; }
        public bool UsedPercentage { get; set; }
    }

    /// <summary>
    /// Where an object (watermark, overlay, signature, content) stands on the page. The layout plug-in
    /// (006 NovaPlugin) reads and rewrites this XML: FormWidth/FormHeight and OriginalWidth/OriginalHeight
    /// in µm, Width/Height/BoundingWidth/BoundingHeight as page fractions, Initial*Bounding* in DIPs,
    /// Rotation in radians, ScaleValues the 6 values of the placing matrix (M11, M12, M21, M22, OffsetX, OffsetY).
    /// </summary>
    public class LayoutsPreset : Preset
    {
        public LayoutsPreset()
        {
        }

        public LayoutsPreset(LayoutsPreset other)
            : base(other)
        {
        }

        public Anchor LeftAnchor { get; set; }
        public Anchor RightAnchor { get; set; }
        public Anchor TopAnchor { get; set; }
        public Anchor BottomAnchor { get; set; }
        public Anchor HorizontalAnchor { get; set; }
        public Anchor VerticalAnchor { get; set; }
        /// <summary>The unit the editor shows the values in: millimeter, centimeter or inch (the values stay in µm).</summary>
        public string Unit { get; set; }
        public double Rotation { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public double FormWidth { get; set; }
        public double FormHeight { get; set; }
        public double OriginalWidth { get; set; }
        public double OriginalHeight { get; set; }
        public double BoundingWidth { get; set; }
        public double BoundingHeight { get; set; }
        public double InitialFormWidth { get; set; }
        public double InitialFormHeight { get; set; }
        public double InitialBoundingWidth { get; set; }
        public double InitialBoundingHeight { get; set; }
        public double TempInitialBoundingWidth { get; set; }
        public double TempInitialBoundingHeight { get; set; }
        public double XStretching { get; set; }
        public double YStretching { get; set; }
        public double RotationXStretching { get; set; }
        public double RotationYStretching { get; set; }
        public bool AllowStretching { get; set; }
        public bool UseAspectRatio { get; set; }
        public bool WidthHeightSet { get; set; }
        public double[] ScaleValues { get; set; }
        public int ZIndex { get; set; }
        public bool AllPages { get; set; }
        public bool FirstPage { get; set; }
        public bool LastPage { get; set; }
        public bool Pages { get; set; }
        public string RangePages { get; set; }

        /// <summary>An object on the whole of an A4 page, tied to its top left corner.</summary>
        public override void Default()
        {
            base.Default();
            LeftAnchor = new Anchor { IsUsed = true };
            RightAnchor = new Anchor();
            TopAnchor = new Anchor { IsUsed = true };
            BottomAnchor = new Anchor();
            HorizontalAnchor = new Anchor();
            VerticalAnchor = new Anchor();
            Unit = "millimeter";
            Rotation = 0;
            Width = Height = BoundingWidth = BoundingHeight = 1;
            FormWidth = InitialFormWidth = OriginalWidth = 210000;
            FormHeight = InitialFormHeight = OriginalHeight = 297000;
            InitialBoundingWidth = InitialBoundingHeight = TempInitialBoundingWidth = TempInitialBoundingHeight = 0;
            XStretching = YStretching = RotationXStretching = RotationYStretching = 1;
            AllowStretching = false;
            UseAspectRatio = true;
            WidthHeightSet = false;
            ScaleValues = new double[] { 1, 0, 0, 1, 0, 0 };
            ZIndex = 0;
            AllPages = true;
            FirstPage = LastPage = Pages = false;
            RangePages = string.Empty;
        }
    }

    /// <summary>Conversions between the layout's units.</summary>
    public static class Convertors
    {
        /// <summary>Device-independent pixels (1/96 inch) to millimetres.</summary>
        public static double DIPToMillimeters(double dip)
        {
            return dip * 25.4 / 96;
        }
    }
}
