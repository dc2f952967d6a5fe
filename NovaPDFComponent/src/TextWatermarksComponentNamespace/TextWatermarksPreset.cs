using NovaPDFUtils;
using WAFramework;

namespace NovaPDFComponent.TextWatermarksComponentNamespace
{
    /// <summary>
    /// A text stamped on the pages; its place is the "layout" reference. Color is a colour string
    /// ("#AARRGGBB"), FontSize in points. The layout plug-in (006) writes TextCorrection,
    /// UnderlinePosition and UnderlineThickness, the measures of the text it computed.
    /// </summary>
    public class TextWatermarksPreset : Preset
    {
        public TextWatermarksPreset()
        {
        }

        public TextWatermarksPreset(TextWatermarksPreset other)
            : base(other)
        {
        }

        public string WatermarkText { get; set; }
        public string FontName { get; set; }
        public double FontSize { get; set; }
        public NovaUtil.FontType FontType { get; set; }
        public bool Bold { get; set; }
        public bool Italic { get; set; }
        public bool Underline { get; set; }
        public bool Outline { get; set; }
        public string Color { get; set; }
        public int Opacity { get; set; }
        public bool View { get; set; }
        public bool Print { get; set; }
        public bool Export { get; set; }
        public double TextCorrection { get; set; }
        public double UnderlinePosition { get; set; }
        public double UnderlineThickness { get; set; }

        public override void Default()
        {
            base.Default();
            WatermarkText = string.Empty;
            FontName = "Arial";
            FontSize = 36;
            FontType = NovaUtil.FontType.Regular;
            Bold = Italic = Underline = Outline = false;
            Color = "#FF808080";
            Opacity = 50;
            View = Print = Export = true;
            TextCorrection = UnderlinePosition = UnderlineThickness = 0;
        }
    }
}
