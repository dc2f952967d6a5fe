/*
 * Defines a settings component for a text watermark: view properties keyed by the same names as
 * TextWatermarksPreset's properties and read and written through GetView and SetView, plus atom
 * classes that each name one or more of those view properties with a control kind. GetPreview
 * builds a WPF TextBlock straight from the current preset. The preview atom reaches GetPreview by
 * casting its component, so it works only on a TextWatermarksComponent. InitView installs the
 * selection atom before the base initialisation runs.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using WAFramework;

namespace NovaPDFComponent.TextWatermarksComponentNamespace
{
    public class TextWatermarksComponent : Component
    {
        public override void InitView()
        {
            // Assigned before base.InitView() so the selection atom is already in place while the
            // base initialisation runs.
            Selection = new TextWatermarksSelectionAtom();
            base.InitView();
        }

        /// <summary>
        /// The string key passed to GetView and SetView matches a TextWatermarksPreset property
        /// name, while the atoms refer to these members by their C# names such as
        /// "WatermarkTextView".
        /// </summary>
        public string WatermarkTextView { get { return GetView<string>("WatermarkText"); } set { SetView("WatermarkText", value); } }
        public string FontNameView { get { return GetView<string>("FontName"); } set { SetView("FontName", value); } }
        public double FontSizeView { get { return GetView<double>("FontSize"); } set { SetView("FontSize", value); } }
        public bool BoldView { get { return GetView<bool>("Bold"); } set { SetView("Bold", value); } }
        public bool ItalicView { get { return GetView<bool>("Italic"); } set { SetView("Italic", value); } }
        public bool UnderlineView { get { return GetView<bool>("Underline"); } set { SetView("Underline", value); } }
        public bool OutlineView { get { return GetView<bool>("Outline"); } set { SetView("Outline", value); } }
        public string ColorView { get { return GetView<string>("Color"); } set { SetView("Color", value); } }
        public int OpacityView { get { return GetView<int>("Opacity"); } set { SetView("Opacity", value); } }
        public bool ViewView { get { return GetView<bool>("View"); } set { SetView("View", value); } }
        public bool PrintView { get { return GetView<bool>("Print"); } set { SetView("Print", value); } }
        public bool ExportView { get { return GetView<bool>("Export"); } set { SetView("Export", value); } }

        /// <summary>The current preset's text in its font, style, colour and opacity (sizes above 72 points shown at 72).</summary>
        public object GetPreview()
        {
            TextWatermarksPreset preset = CurrentPreset as TextWatermarksPreset;
            if (preset == null)
            {
                // No preset, or a preset of another type (the as-cast yields null), gives no
                // preview object.
                return null;
            }
            // FontSize is clamped to 1..72 points and turned into WPF device-independent units by
            // *96/72: a 36-point preset gives 36*96/72 = 48, and a 0.5-point one is raised to 1
            // and gives about 1.33. Opacity 0..100 becomes 0..1, so the default 50 gives 0.5, and
            // an empty FontName falls back to Arial.
            TextBlock text = new TextBlock
            {
                Text = preset.WatermarkText,
                FontFamily = new FontFamily(string.IsNullOrEmpty(preset.FontName) ? "Arial" : preset.FontName),
                FontSize = Math.Max(1, Math.Min(preset.FontSize, 72)) * 96 / 72,
                FontWeight = preset.Bold ? FontWeights.Bold : FontWeights.Normal,
                FontStyle = preset.Italic ? FontStyles.Italic : FontStyles.Normal,
                TextDecorations = preset.Underline ? TextDecorations.Underline : null,
                Opacity = preset.Opacity / 100.0,
                TextWrapping = TextWrapping.Wrap
            };
            try
            {
                // BrushConverter accepts strings such as the preset default "#FF808080" and throws
                // FormatException for text it cannot parse.
                text.Foreground = (Brush)new BrushConverter().ConvertFromString(preset.Color);
            }
            catch (FormatException)
            {
                // a colour being typed: the preview keeps the default colour
            }
            return text;
        }
    }

    public class TextWatermarksSelectionAtom : SelectionAtom
    {
    }

    public class TextAtom : ValueAtom
    {
        public TextAtom() : base("WatermarkTextView", AtomControlKind.TextBox) { }
    }

    public class TextPropertiesAtom : FieldsAtom
    {
        public TextPropertiesAtom()
        {
            Add("FontNameView", AtomControlKind.TextBox);
            // The box allows up to 1000 points, but GetPreview draws anything above 72 at 72, so
            // the preview stops growing past that size.
            Add("FontSizeView", AtomControlKind.Numeric).Range(1, 1000);
            Add("BoldView", AtomControlKind.CheckBox);
            Add("ItalicView", AtomControlKind.CheckBox);
            Add("UnderlineView", AtomControlKind.CheckBox);
            Add("OutlineView", AtomControlKind.CheckBox);
        }
    }

    public class TextWatermarksColorAtom : FieldsAtom
    {
        public TextWatermarksColorAtom()
        {
            Add("ColorView", AtomControlKind.TextBox);
            // Kept to 0..100 because GetPreview divides it by 100 to get WPF's 0..1 opacity.
            Add("OpacityView", AtomControlKind.Numeric).Range(0, 100);
        }
    }

    public class TextWatermarkPreviewAtom : PreviewAtom
    {
        /// <summary>
        /// The delegate casts whatever component it is handed to TextWatermarksComponent; on any
        /// other component the cast throws InvalidCastException.
        /// </summary>
        public TextWatermarkPreviewAtom() : base(c => ((TextWatermarksComponent)c).GetPreview()) { }
    }

    public class TextWatermarksVisibilityAtom : FieldsAtom
    {
        public TextWatermarksVisibilityAtom()
        {
            Add("ViewView", AtomControlKind.CheckBox);
            Add("PrintView", AtomControlKind.CheckBox);
            Add("ExportView", AtomControlKind.CheckBox);
        }
    }
}
