using NovaPDFUtils;
using WAFramework;

namespace NovaPDFComponent.OverlaysComponentNamespace
{
    /// <summary>A PDF laid over the pages; its place is the "layout" reference. OverlayRepeat is the number of the repeat mode.</summary>
    public class OverlaysPreset : Preset
    {
        public OverlaysPreset()
        {
        }

        public OverlaysPreset(OverlaysPreset other)
            : base(other)
        {
        }

        public string OverlayFile { get; set; }
        public NovaUtil.LocationType Location { get; set; }
        public string UserName { get; set; }
        public string OverlayPassword { get; set; }
        public int OverlayRepeat { get; set; }

        public override void Default()
        {
            base.Default();
            OverlayFile = UserName = string.Empty;
            Password = OverlayPassword = StoredPassword.Write(string.Empty);
            Location = NovaUtil.LocationType.Local;
            OverlayRepeat = 0;
        }
    }
}
