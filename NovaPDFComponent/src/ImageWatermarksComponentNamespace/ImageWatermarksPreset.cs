/*
 * Holds the settings of an image watermark preset: the image file, where it is read from and the
 * account used for it, colour keying (Transparency, TransparentColor, ColorVariation), Opacity,
 * and whether the mark appears when viewing, printing or exporting. Default first applies the base
 * Preset defaults and then resets every one of these fields.
 */
using NovaPDFUtils;
using WAFramework;

namespace NovaPDFComponent.ImageWatermarksComponentNamespace
{
    /// <summary>An image stamped on the pages; its place is the "layout" reference (LayoutsPreset).</summary>
    public class ImageWatermarksPreset : Preset
    {
        public ImageWatermarksPreset()
        {
        }

        public ImageWatermarksPreset(ImageWatermarksPreset other)
            : base(other)
        {
        }

        public string ImageFile { get; set; }
        public NovaUtil.LocationType Location { get; set; }
        public string UserName { get; set; }
        public bool Transparency { get; set; }
        public string TransparentColor { get; set; }
        public int ColorVariation { get; set; }
        public int Opacity { get; set; }
        public bool View { get; set; }
        public bool Print { get; set; }
        public bool Export { get; set; }

        public override void Default()
        {
            base.Default();
            ImageFile = UserName = string.Empty;
            // Password holds what StoredPassword.Write returns for an empty string, which is the
            // form the components read back through StoredPassword.Get.
            Password = StoredPassword.Write(string.Empty);
            Location = NovaUtil.LocationType.Local;
            Transparency = false;
            TransparentColor = "#FFFFFFFF";
            ColorVariation = 0;
            Opacity = 100;
            // All three outputs are switched on, so a new watermark shows when viewing, printing
            // and exporting.
            View = Print = Export = true;
        }
    }
}
