/*
 * Edits an image watermark: the image file and how it is located and read, transparency and
 * opacity, and whether the watermark shows when viewing, printing or exporting. The view
 * properties read and write the current preset by name, and the password goes through
 * StoredPassword. GetPreview loads the preset's image from disk and returns a scaled Image with
 * the preset's opacity. ImageWatermarkPreviewAtom asks for that preview within 240 × 160, while
 * the other atoms group the fields.
 */
using System;
using System.IO;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using NovaPDFUtils;
using WAFramework;

namespace NovaPDFComponent.ImageWatermarksComponentNamespace
{
    public class ImageWatermarksComponent : Component
    {
        public string ImageFileView { get { return GetView<string>("ImageFile"); } set { SetView("ImageFile", value); } }
        public NovaUtil.LocationType LocationView { get { return GetView<NovaUtil.LocationType>("Location"); } set { SetView("Location", value); } }
        public string UserNameView { get { return GetView<string>("UserName"); } set { SetView("UserName", value); } }
        public string PasswordView { get { return StoredPassword.Get(CurrentPreset, "Password"); } set { StoredPassword.Set(this, CurrentPreset, "Password", value, "PasswordView"); } }
        public bool TransparencyView { get { return GetView<bool>("Transparency"); } set { SetView("Transparency", value); } }
        public string TransparentColorView { get { return GetView<string>("TransparentColor"); } set { SetView("TransparentColor", value); } }
        public int ColorVariationView { get { return GetView<int>("ColorVariation"); } set { SetView("ColorVariation", value); } }
        public int OpacityView { get { return GetView<int>("Opacity"); } set { SetView("Opacity", value); } }
        /// <summary>
        /// The view property for the preset's View flag, named by adding the usual View suffix.
        /// </summary>
        public bool ViewView { get { return GetView<bool>("View"); } set { SetView("View", value); } }
        public bool PrintView { get { return GetView<bool>("Print"); } set { SetView("Print", value); } }
        public bool ExportView { get { return GetView<bool>("Export"); } set { SetView("Export", value); } }

        /// <summary>
        /// The current preset's image (an Image at its own size in DIPs, with the preset's opacity),
        /// shrunk to fit width × height when both are positive; null without a readable file.
        /// </summary>
        public object GetPreview(int width, int height)
        {
            ImageWatermarksPreset preset = CurrentPreset as ImageWatermarksPreset;
            // Returns no preview when the preset is of another type, the path is empty, or no file
            // exists at that path.
            if (preset == null || string.IsNullOrEmpty(preset.ImageFile) || !File.Exists(preset.ImageFile))
            {
                return null;
            }
            BitmapImage bitmap = new BitmapImage();
            bitmap.BeginInit();
            // OnLoad reads the whole image during EndInit, so the file is not held open after the
            // preview is built.
            bitmap.CacheOption = BitmapCacheOption.OnLoad;
            // GetFullPath resolves a relative path against the current directory, because Uri
            // needs an absolute path here.
            bitmap.UriSource = new Uri(Path.GetFullPath(preset.ImageFile));
            bitmap.EndInit();
            // The scale fits the image inside width × height and never enlarges it, because
            // Math.Min is taken with 1. For example, a 480 × 160 image in 240 × 160 gives min(1,
            // min(0.5, 1)) = 0.5, so 240 × 80. A zero or negative size keeps a scale of 1.
            double scale = width > 0 && height > 0 ? Math.Min(1, Math.Min(width / bitmap.Width, height / bitmap.Height)) : 1;
            // Explicit Width and Height with Stretch.Fill draw the bitmap at the scaled size.
            // Opacity maps the 0–100 percentage to 0–1, so 40 gives 0.4.
            return new Image { Source = bitmap, Stretch = Stretch.Fill, Width = bitmap.Width * scale, Height = bitmap.Height * scale, Opacity = preset.Opacity / 100.0 };
        }
    }

    public class ImageWatermarksSelectionAtom : SelectionAtom
    {
    }

    public class ImageFileAtom : FieldsAtom
    {
        public ImageFileAtom()
        {
            Add("ImageFileView", AtomControlKind.TextBox);
            // The location field offers Locations.Values, labelled through Locations.LabelKey.
            Add("LocationView", AtomControlKind.ComboBox, "Location").ChooseFrom(Locations.Values, Locations.LabelKey);
            Add("UserNameView", AtomControlKind.TextBox);
            Add("PasswordView", AtomControlKind.Password);
        }
    }

    public class ImageWatermarksColorAtom : FieldsAtom
    {
        public ImageWatermarksColorAtom()
        {
            Add("TransparencyView", AtomControlKind.CheckBox);
            Add("TransparentColorView", AtomControlKind.TextBox);
            // Both percentages are limited to 0–100. GetPreview divides the opacity by 100.
            Add("ColorVariationView", AtomControlKind.Numeric).Range(0, 100);
            Add("OpacityView", AtomControlKind.Numeric).Range(0, 100);
        }
    }

    public class ImageWatermarkPreviewAtom : PreviewAtom
    {
        /// <summary>
        /// Asks for a preview bounded by 240 × 160. Smaller images keep their own size.
        /// </summary>
        public ImageWatermarkPreviewAtom() : base(c => ((ImageWatermarksComponent)c).GetPreview(240, 160)) { }
    }

    public class ImageWatermarksVisibilityAtom : FieldsAtom
    {
        public ImageWatermarksVisibilityAtom()
        {
            Add("ViewView", AtomControlKind.CheckBox);
            Add("PrintView", AtomControlKind.CheckBox);
            Add("ExportView", AtomControlKind.CheckBox);
        }
    }
}
