// The position of one layout object as its layout preset (LayoutsPreset) stores it, and the
// transform the printer applies to the object. Plain maths and XML (no WPF types), so it runs
// anywhere. The values are read from and written to the preset's serialized XML, one element per
// field, whatever typed class serializes there:
//   FormWidth, FormHeight, OriginalWidth, OriginalHeight   micrometres (the page and the object's own size)
//   anchor Offset                                          micrometres, or percent of the page when UsedPercentage
//   Width, Height, BoundingWidth, BoundingHeight            fractions of the page
//   InitialBoundingWidth/Height, ScaleValues offsets       DIP (1/96 inch)
//   Rotation                                               radians
// ScaleValues holds the affine matrix M11, |M12|, M21, M22, OffsetX, OffsetY (rounded to 4 places)
// that maps the object, in its original size, onto the page (y pointing down); the profile
// service's layout plug-in computes the same values the same way.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using WAFramework;

namespace LayoutEditor
{
    public enum LayoutObjectKind
    {
        Content,
        Overlay,
        TextWatermark,
        ImageWatermark,
        Signature
    }

    public class Anchor
    {
        public bool IsUsed { get; set; }
        public double Offset { get; set; }
        public bool UsedPercentage { get; set; }

        /// <summary>The offset as a fraction of the page side <paramref name="formSize"/> (micrometres).</summary>
        public double Fraction(double formSize)
        {
            return UsedPercentage ? Offset / 100 : Offset / formSize;
        }
    }

    public class LayoutValues
    {
        public static readonly string[] AnchorNames = { "LeftAnchor", "RightAnchor", "TopAnchor", "BottomAnchor", "HorizontalAnchor", "VerticalAnchor" };

        /// <summary>The size a signature is placed with (micrometres).</summary>
        public const double SignatureWidth = 99000, SignatureHeight = 28000;

        public LayoutValues()
        {
            Anchors = AnchorNames.Select(n => new Anchor()).ToArray();
            ScaleValues = new double[] { 1, 0, 0, 1, 0, 0 };
            Unit = "millimeter";
        }

        /// <summary>Left, Right, Top, Bottom, Horizontal, Vertical (the order of AnchorNames).</summary>
        public Anchor[] Anchors { get; private set; }
        public Anchor Left { get { return Anchors[0]; } }
        public Anchor Right { get { return Anchors[1]; } }
        public Anchor Top { get { return Anchors[2]; } }
        public Anchor Bottom { get { return Anchors[3]; } }
        public Anchor Horizontal { get { return Anchors[4]; } }
        public Anchor Vertical { get { return Anchors[5]; } }

        public double Rotation { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public bool WidthHeightSet { get; set; }
        public bool UseAspectRatio { get; set; }
        public bool AllowStretching { get; set; }
        public double FormWidth { get; set; }
        public double FormHeight { get; set; }
        public double OriginalWidth { get; set; }
        public double OriginalHeight { get; set; }
        public int ZIndex { get; set; }
        public string Unit { get; set; }

        public double BoundingWidth { get; private set; }
        public double BoundingHeight { get; private set; }
        public double InitialBoundingWidth { get; private set; }
        public double InitialBoundingHeight { get; private set; }
        public double XStretching { get; private set; }
        public double YStretching { get; private set; }
        public double RotationXStretching { get; private set; }
        public double RotationYStretching { get; private set; }
        public double[] ScaleValues { get; private set; }

        /// <summary>What the user sets (anchors, rotation, size, aspect ratio), to tell whether an edit changed anything.</summary>
        public string InputKey
        {
            get
            {
                return string.Join(";", Anchors.Select(a => a.IsUsed + "," + a.Offset + "," + a.UsedPercentage))
                    + ";" + Rotation + ";" + Width + ";" + Height + ";" + WidthHeightSet + ";" + UseAspectRatio;
            }
        }

        #region units

        /// <summary>DIPs of a page side given in micrometres.</summary>
        public static double ToDip(double micrometres)
        {
            return micrometres * 96 / 25400;
        }

        /// <summary>Micrometres in the preset's Unit (millimeter, centimeter or inch).</summary>
        public static double ToUnit(double micrometres, string unit)
        {
            return micrometres / UnitSize(unit);
        }

        public static double FromUnit(double value, string unit)
        {
            return value * UnitSize(unit);
        }

        private static double UnitSize(string unit)
        {
            switch ((unit ?? string.Empty).Trim().ToLowerInvariant())
            {
                case "centimeter":
                    return 10000;
                case "inch":
                    return 25400;
                default:
                    return 1000;
            }
        }

        #endregion

        #region XML

        /// <summary>Reads the values from a layout preset's XML; missing elements keep their defaults.</summary>
        public static LayoutValues Read(string xml)
        {
            XElement root = XElement.Parse(xml);
            LayoutValues v = new LayoutValues();
            for (int i = 0; i < AnchorNames.Length; i++)
            {
                XElement anchor = root.Element(AnchorNames[i]);
                if (anchor != null)
                {
                    v.Anchors[i].IsUsed = Bool(anchor, "IsUsed", false);
                    v.Anchors[i].Offset = Double(anchor, "Offset", 0);
                    v.Anchors[i].UsedPercentage = Bool(anchor, "UsedPercentage", false);
                }
            }
            v.Rotation = Double(root, "Rotation", 0);
            v.Width = Double(root, "Width", 1);
            v.Height = Double(root, "Height", 1);
            v.WidthHeightSet = Bool(root, "WidthHeightSet", false);
            v.UseAspectRatio = Bool(root, "UseAspectRatio", false);
            v.AllowStretching = Bool(root, "AllowStretching", false);
            v.FormWidth = Double(root, "FormWidth", 0);
            v.FormHeight = Double(root, "FormHeight", 0);
            v.OriginalWidth = Double(root, "OriginalWidth", 0);
            v.OriginalHeight = Double(root, "OriginalHeight", 0);
            v.ZIndex = (int)Double(root, "ZIndex", 0);
            v.Unit = (string)root.Element("Unit") ?? v.Unit;
            XElement scale = root.Element("ScaleValues");
            if (scale != null && scale.Elements().Count() == 6)
            {
                v.ScaleValues = scale.Elements().Select(e => XmlConvert.ToDouble(e.Value)).ToArray();
            }
            return v;
        }

        /// <summary>Writes the values into a layout preset's XML (elements it lacks are added) and returns the new XML.</summary>
        public string Write(string xml)
        {
            XElement root = XElement.Parse(xml);
            for (int i = 0; i < AnchorNames.Length; i++)
            {
                XElement anchor = Element(root, AnchorNames[i]);
                Set(anchor, "IsUsed", Anchors[i].IsUsed);
                Set(anchor, "Offset", Anchors[i].Offset);
                Set(anchor, "UsedPercentage", Anchors[i].UsedPercentage);
            }
            Set(root, "Rotation", Rotation);
            Set(root, "Width", Width);
            Set(root, "Height", Height);
            Set(root, "WidthHeightSet", WidthHeightSet);
            Set(root, "UseAspectRatio", UseAspectRatio);
            Set(root, "FormWidth", FormWidth);
            Set(root, "FormHeight", FormHeight);
            Set(root, "OriginalWidth", OriginalWidth);
            Set(root, "OriginalHeight", OriginalHeight);
            Set(root, "ZIndex", ZIndex);
            if (FormWidth > 0 && FormHeight > 0)
            {
                Set(root, "BoundingWidth", BoundingWidth);
                Set(root, "BoundingHeight", BoundingHeight);
                Set(root, "InitialBoundingWidth", InitialBoundingWidth);
                Set(root, "InitialBoundingHeight", InitialBoundingHeight);
                Set(root, "TempInitialBoundingWidth", InitialBoundingWidth);
                Set(root, "TempInitialBoundingHeight", InitialBoundingHeight);
                Set(root, "InitialFormWidth", FormWidth);
                Set(root, "InitialFormHeight", FormHeight);
                if (AllowStretching)
                {
                    Set(root, "XStretching", XStretching);
                    Set(root, "YStretching", YStretching);
                    Set(root, "RotationXStretching", RotationXStretching);
                    Set(root, "RotationYStretching", RotationYStretching);
                }
                Set(root, "AllowStretching", AllowStretching);
                Element(root, "ScaleValues").ReplaceNodes(ScaleValues.Select(d => new XElement("double", XmlConvert.ToString(d))));
            }
            return root.ToString(SaveOptions.DisableFormatting);
        }

        private static XElement Element(XElement parent, string name)
        {
            XElement element = parent.Element(name);
            if (element == null)
            {
                element = new XElement(name);
                parent.Add(element);
            }
            return element;
        }

        private static void Set(XElement parent, string name, object value)
        {
            Element(parent, name).Value = value is bool ? XmlConvert.ToString((bool)value) : value is double ? XmlConvert.ToString((double)value) : value.ToString();
        }

        private static double Double(XElement parent, string name, double fallback)
        {
            XElement element = parent.Element(name);
            return element == null || element.Value.Length == 0 ? fallback : XmlConvert.ToDouble(element.Value);
        }

        private static bool Bool(XElement parent, string name, bool fallback)
        {
            XElement element = parent.Element(name);
            return element == null || element.Value.Length == 0 ? fallback : XmlConvert.ToBoolean(element.Value.ToLowerInvariant());
        }

        /// <summary>Copies the values of a typed preset's XML (as Write returns it) into the preset itself.</summary>
        public static void Apply(Preset target, string xml)
        {
            Preset updated = Preset.Deserialize(xml, target.GetType());
            foreach (PropertyInfo property in target.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (property.CanRead && property.CanWrite && property.GetIndexParameters().Length == 0 && !property.IsDefined(typeof(XmlIgnoreAttribute), true))
                {
                    property.SetValue(target, property.GetValue(updated, null), null);
                }
            }
        }

        #endregion

        #region transform

        /// <summary>
        /// Works out the object's size, bounding box, stretching and ScaleValues from the anchors,
        /// rotation and size. Overlays and content take the form size as their original size,
        /// signatures a fixed size; text and image objects keep the OriginalWidth/Height given.
        /// A side anchored on both ends takes its size from the anchors; one anchored on one end
        /// keeps the aspect ratio (UseAspectRatio), the size set (WidthHeightSet) or the original size.
        /// </summary>
        public void Compute(LayoutObjectKind kind)
        {
            double pw = ToDip(FormWidth), ph = ToDip(FormHeight);
            double c = Math.Abs(Math.Cos(Rotation)), s = Math.Abs(Math.Sin(Rotation));
            bool widthAnchors = Left.IsUsed && Right.IsUsed, heightAnchors = Top.IsUsed && Bottom.IsUsed;
            double width = 1, height = 1, bw = -1, bh = -1;

            if (widthAnchors)
            {
                bw = (1 - Left.Fraction(FormWidth) - Right.Fraction(FormWidth)) * pw;
            }
            else if (kind != LayoutObjectKind.TextWatermark)
            {
                width = Width;
            }
            if (heightAnchors)
            {
                bh = (1 - Top.Fraction(FormHeight) - Bottom.Fraction(FormHeight)) * ph;
            }
            else if (kind != LayoutObjectKind.TextWatermark)
            {
                height = Height;
            }

            if (kind == LayoutObjectKind.Overlay || kind == LayoutObjectKind.Content)
            {
                OriginalWidth = FormWidth;
                OriginalHeight = FormHeight;
            }
            else if (kind == LayoutObjectKind.Signature)
            {
                OriginalWidth = SignatureWidth;
                OriginalHeight = SignatureHeight;
            }
            double ow = OriginalWidth, oh = OriginalHeight;

            if (widthAnchors && !heightAnchors)
            {
                width = (bw - height * ph * s) / (pw * c);
                height = UseAspectRatio ? width * pw * oh / (ow * ph) : WidthHeightSet ? Height : oh / FormHeight;
            }
            else if (!widthAnchors && heightAnchors)
            {
                height = (bh - width * pw * s) / (ph * c);
                width = UseAspectRatio ? height * ph * ow / (oh * pw) : WidthHeightSet ? Width : ow / FormWidth;
            }
            else if (widthAnchors && heightAnchors)
            {
                if (Rotation != 0)
                {
                    // bw = c*w*pw + s*h*ph and bh = s*w*pw + c*h*ph, solved for w and h
                    width = (bh - c * bw / s) / ((s - c * c / s) * pw);
                    height = (bw - c * width * pw) / (s * ph);
                }
                else
                {
                    width = bw / pw;
                    height = bh / ph;
                }
                UseAspectRatio = false;
            }
            else if (WidthHeightSet)
            {
                width = Width;
                height = Height;
                UseAspectRatio = false;
            }
            else
            {
                width = ow / FormWidth;
                height = oh / FormHeight;
            }

            if (!widthAnchors)
            {
                bw = c * width * pw + s * height * ph;
            }
            if (!heightAnchors)
            {
                bh = s * width * pw + c * height * ph;
            }
            Width = width;
            Height = height;

            // the object may stretch with the page only while it keeps its original size
            bool stretch = AllowStretching && Math.Abs(Math.Round(ow / FormWidth, 4) - Math.Round(width, 4)) <= 0.01 && Math.Abs(Math.Round(oh / FormHeight, 4) - Math.Round(height, 4)) <= 0.01;
            XStretching = widthAnchors && stretch ? (1 - Left.Fraction(FormWidth) - Right.Fraction(FormWidth)) / (bw / pw) : 1;
            YStretching = heightAnchors && stretch ? (1 - Top.Fraction(FormHeight) - Bottom.Fraction(FormHeight)) / (bh / ph) : 1;
            BoundingWidth = bw / pw;
            BoundingHeight = bh / ph;
            InitialBoundingWidth = ow / FormWidth * pw;
            InitialBoundingHeight = oh / FormHeight * ph;
            RotationXStretching = stretch ? InitialBoundingWidth / bw : 1;
            RotationYStretching = stretch ? InitialBoundingHeight / bh : 1;
            AllowStretching = stretch;

            double[] m = { 1, 0, 0, 1, 0, 0 };
            if (!stretch)
            {
                double x = 0, y = 0;
                if (Left.IsUsed)
                {
                    x = BoundingWidth / 2 + Left.Fraction(FormWidth);
                }
                else if (Right.IsUsed)
                {
                    x = 1 - BoundingWidth / 2 - Right.Fraction(FormWidth);
                }
                if (Top.IsUsed)
                {
                    y = 1 - BoundingHeight / 2 - Top.Fraction(FormHeight);
                }
                else if (Bottom.IsUsed)
                {
                    y = BoundingHeight / 2 + Bottom.Fraction(FormHeight);
                }
                if (Vertical.IsUsed)
                {
                    y = 0.5 + Vertical.Fraction(FormHeight);
                }
                if (Horizontal.IsUsed)
                {
                    x = 0.5 + Horizontal.Fraction(FormWidth);
                }

                // scale to size, turn about the centre, move the y axis to the page bottom, place the
                // centre at (x, y) counted from the bottom left, and flip back to y pointing down
                double angle = -Rotation;
                m = Multiply(Scale(width * FormWidth / ow, height * FormHeight / oh), Translate(-width / 2 * pw, -height / 2 * ph));
                m = Multiply(m, new[] { Math.Cos(angle), Math.Sin(angle), -Math.Sin(angle), Math.Cos(angle), 0, 0 });
                m = Multiply(m, Translate(0, ph));
                m = Multiply(m, Scale(1, -1));
                m = Multiply(m, Translate(x * pw, y * ph));
                m = Multiply(m, Scale(1, -1));
            }
            ScaleValues = new[] { Math.Round(m[0], 4), Math.Abs(Math.Round(m[1], 4)), Math.Round(m[2], 4), Math.Round(m[3], 4), Math.Round(m[4], 4), Math.Round(m[5], 4) };
        }

        private static double[] Scale(double x, double y)
        {
            return new[] { x, 0, 0, y, 0, 0 };
        }

        private static double[] Translate(double x, double y)
        {
            return new[] { 1, 0, 0, 1, x, y };
        }

        /// <summary>a then b, for row vectors (M11, M12, M21, M22, OffsetX, OffsetY).</summary>
        private static double[] Multiply(double[] a, double[] b)
        {
            return new[]
            {
                a[0] * b[0] + a[1] * b[2], a[0] * b[1] + a[1] * b[3],
                a[2] * b[0] + a[3] * b[2], a[2] * b[1] + a[3] * b[3],
                a[4] * b[0] + a[5] * b[2] + b[4], a[4] * b[1] + a[5] * b[3] + b[5]
            };
        }

        #endregion
    }
}
