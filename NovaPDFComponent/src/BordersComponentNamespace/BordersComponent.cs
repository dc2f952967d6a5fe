// The border drawn around a link or a content area (colour "#AARRGGBB", width in points).
using WAFramework;

namespace NovaPDFComponent.BordersComponentNamespace
{
    /// <summary>The PDF border styles, in the order the imported profiles number them.</summary>
    public enum BorderStyle
    {
        Solid,
        Dashed,
        Beveled,
        Inset,
        Underline
    }

    public class BordersPreset : Preset
    {
        public BordersPreset()
        {
        }

        public BordersPreset(BordersPreset other)
            : base(other)
        {
        }

        public BorderStyle BorderStyle { get; set; }
        public double BorderWidth { get; set; }
        public string BorderColor { get; set; }

        public override void Default()
        {
            base.Default();
            BorderStyle = BorderStyle.Solid;
            BorderWidth = 1;
            BorderColor = "#FF000000";
        }
    }

    public class BordersComponent : Component
    {
    }
}
