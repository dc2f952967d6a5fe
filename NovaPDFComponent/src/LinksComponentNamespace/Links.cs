using WAFramework;

namespace NovaPDFComponent.LinksComponentNamespace
{
    /// <summary>Turns URLs (and file names, when DetectFileNames) in the text into links; their border is the "border" reference.</summary>
    public class LinksPreset : Preset
    {
        public LinksPreset()
        {
        }

        public LinksPreset(LinksPreset other)
            : base(other)
        {
        }

        public bool DetectFileNames { get; set; }
        public bool CheckFileExists { get; set; }
        public bool Underline { get; set; }
        public bool OverwriteColor { get; set; }
        public string LinkBorderColor { get; set; }

        public override void Default()
        {
            base.Default();
            DetectFileNames = CheckFileExists = Underline = OverwriteColor = false;
            LinkBorderColor = "#FF0000FF";
        }
    }

    public class LinksComponent : Component
    {
    }
}
