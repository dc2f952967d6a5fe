/*
 * Recomputes the size, position and transform of one object placed on a page layout, and stores
 * the results in the layout's XML preset through a web service client. Run parses a layout id, an
 * object id and an OEM id, fetches both presets, infers the object kind from the object preset's
 * root element, and passes everything to ComputeLayoutValues before saving the layout back.
 * ComputeLayoutValues reads anchors, rotation and form size, and derives width and height as page
 * fractions, bounding boxes and stretch factors. It then asks GenerateNewValues for a WPF
 * TransformGroup whose matrix is written out as six ScaleValues. Text watermarks are first
 * measured by GetPreview, which expands placeholder macros through ConvertMacro.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Windows.Media;
using System.Windows;
using System.Windows.Markup;
using NovaPlugin.ServiceReference;
using WAFServicePlugin;

namespace NovaPlugin
{
    /// <summary>
    /// Plugin entry point. Run is the only method that talks to the service; the other methods work
    /// on XML and numbers.
    /// </summary>
    public class LayoutComposition : IPlugin
    {
        public bool Run(params object[] list)
        {
            try
            {
                // The single argument must be a string "layoutGuid;objectGuid;oemId". Empty
                // segments are dropped, so "a;;b;c" still yields three parts. A non-string
                // argument, fewer than three parts or a bad GUID throws into the catch, and Run
                // returns false.
                string paramsReceived = list[0] as string;

                string[] param = paramsReceived.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries); //separated by ;
                Guid layoutId = Guid.Parse(param[0]);
                Guid objectId = Guid.Parse(param[1]);
                string oemId = param[2];

                // The endpoint is looked up by this configuration name, so the host configuration
                // must define it; a missing entry throws and Run returns false.
                WAFServiceContractClient client = new WAFServiceContractClient("BasicHttpBinding_WAFServiceContract");
                Preset layoutPreset = client.GetPreset(layoutId, oemId);
                Preset objectPreset = client.GetPreset(objectId, oemId);

                // Only the object preset's root element name is checked, in a fixed order, and the
                // first match wins. If no name matches, the object stays an image watermark
                // because of this initial value.
                LayoutObjectType objectType = LayoutObjectType.ImageWatermark;
                bool typeFound = false;
                XmlDocument xd = new XmlDocument();
                // A null object preset or malformed XML throws here, so the layout is never
                // updated in that case.
                xd.LoadXml(objectPreset.Data);
                XmlNode node = xd.SelectSingleNode("TextWatermarksPreset");
                if (node != null)
                {
                    typeFound = true;
                    objectType = LayoutObjectType.TextWatermark;
                }

                if (!typeFound)
                {
                    node = xd.SelectSingleNode("ImageWatermarksPreset");
                    if (node != null)
                    {
                        typeFound = true;
                        objectType = LayoutObjectType.ImageWatermark;
                    }
                }

                if (!typeFound)
                {
                    node = xd.SelectSingleNode("OverlaysPreset");
                    if (node != null)
                    {
                        typeFound = true;
                        objectType = LayoutObjectType.Overlay;
                    }
                }

                if (!typeFound)
                {
                    node = xd.SelectSingleNode("SignaturesPreset");
                    if (node != null)
                    {
                        typeFound = true;
                        objectType = LayoutObjectType.Signature;
                    }
                }

                if (!typeFound)
                {
                    node = xd.SelectSingleNode("ContentPreset");
                    if (node != null)
                    {
                        typeFound = true;
                        objectType = LayoutObjectType.Content;
                    }
                }

                // ComputeLayoutValues catches its own errors and then returns the preset with its
                // original Data. In that case the update below still runs and sends the layout
                // unchanged.
                layoutPreset = ComputeLayoutValues(layoutPreset, objectType, objectPreset);
                client.UpdatePreset(layoutPreset, oemId);
            }
            catch (Exception)
            {
                // Any failure, including the service calls, is reported only as false; the
                // exception itself is discarded.
                return false;
            }
            return true;
        }

        public string GetName()
        {
            return "LayoutComposition";
        }

        /// <summary>
        /// Works on a parsed copy of the layout XML and assigns layoutPreset.Data only at the very
        /// end. Any exception, such as a missing element or an unparsable number or boolean, is
        /// swallowed, and the preset comes back with its Data as it came in. Sizes live in three
        /// scales: form units (FormWidth, FormHeight), pixels at 96 per inch (pageWidth,
        /// pageHeight), and fractions of the page (width, height). objectPreset may be null only
        /// for non-text objects, because GetPreview dereferences it.
        /// </summary>
        public Preset ComputeLayoutValues(Preset layoutPreset, LayoutObjectType objectType, Preset objectPreset)
        {
            try
            {
                XmlDocument xd = new XmlDocument();
                xd.LoadXml(layoutPreset.Data);
                // The root must be LayoutsPreset; otherwise presetNode is null, the next line
                // throws, and the preset is returned unchanged.
                XmlNode presetNode = xd.SelectSingleNode("LayoutsPreset");
                List<Anchor> anchorsList = new List<Anchor>();

                // Rotation is in radians: it feeds Math.Sin and Math.Cos directly and is turned
                // into degrees only in GenerateNewValues. Numbers are parsed with the current
                // culture, and the values written back later use ToString in that same culture.
                double rotation = Convert.ToDouble(presetNode["Rotation"].InnerText);

                // Each of the six anchor elements is optional. A present one must have IsUsed,
                // Offset and UsedPercentage children, or the whole computation aborts. GetAnchor
                // later supplies a bare anchor for each absent type.
                XmlNode anchorNode = presetNode.SelectSingleNode("LeftAnchor");
                if (anchorNode != null)
                {
                    anchorsList.Add(new Anchor
                    {
                        type = AnchorType.Left,
                        isUsed = Convert.ToBoolean(anchorNode.SelectSingleNode("IsUsed").InnerText),
                        offset = Convert.ToDouble(anchorNode.SelectSingleNode("Offset").InnerText),
                        usedPercentage = Convert.ToBoolean(anchorNode.SelectSingleNode("UsedPercentage").InnerText),

                    });
                }

                anchorNode = presetNode.SelectSingleNode("RightAnchor");
                if (anchorNode != null)
                {
                    anchorsList.Add(new Anchor
                    {
                        type = AnchorType.Right,
                        isUsed = Convert.ToBoolean(anchorNode.SelectSingleNode("IsUsed").InnerText),
                        offset = Convert.ToDouble(anchorNode.SelectSingleNode("Offset").InnerText),
                        usedPercentage = Convert.ToBoolean(anchorNode.SelectSingleNode("UsedPercentage").InnerText),
                    });
                }

                anchorNode = presetNode.SelectSingleNode("TopAnchor");
                if (anchorNode != null)
                {
                    anchorsList.Add(new Anchor
                    {
                        type = AnchorType.Top,
                        isUsed = Convert.ToBoolean(anchorNode.SelectSingleNode("IsUsed").InnerText),
                        offset = Convert.ToDouble(anchorNode.SelectSingleNode("Offset").InnerText),
                        usedPercentage = Convert.ToBoolean(anchorNode.SelectSingleNode("UsedPercentage").InnerText),
                    });
                }

                anchorNode = presetNode.SelectSingleNode("BottomAnchor");
                if (anchorNode != null)
                {
                    anchorsList.Add(new Anchor
                    {
                        type = AnchorType.Bottom,
                        isUsed = Convert.ToBoolean(anchorNode.SelectSingleNode("IsUsed").InnerText),
                        offset = Convert.ToDouble(anchorNode.SelectSingleNode("Offset").InnerText),
                        usedPercentage = Convert.ToBoolean(anchorNode.SelectSingleNode("UsedPercentage").InnerText),
                    });
                }

                anchorNode = presetNode.SelectSingleNode("HorizontalAnchor");
                if (anchorNode != null)
                {
                    anchorsList.Add(new Anchor
                    {
                        type = AnchorType.Horizontal,
                        isUsed = Convert.ToBoolean(anchorNode.SelectSingleNode("IsUsed").InnerText),
                        offset = Convert.ToDouble(anchorNode.SelectSingleNode("Offset").InnerText),
                        usedPercentage = Convert.ToBoolean(anchorNode.SelectSingleNode("UsedPercentage").InnerText),
                    });
                }

                anchorNode = presetNode.SelectSingleNode("VerticalAnchor");
                if (anchorNode != null)
                {
                    anchorsList.Add(new Anchor
                    {
                        type = AnchorType.Vertical,
                        isUsed = Convert.ToBoolean(anchorNode.SelectSingleNode("IsUsed").InnerText),
                        offset = Convert.ToDouble(anchorNode.SelectSingleNode("Offset").InnerText),
                        usedPercentage = Convert.ToBoolean(anchorNode.SelectSingleNode("UsedPercentage").InnerText),
                    });
                }

                // determine if user mode is applied
                bool widthHeightSet = false;
                // WidthHeightSet is optional. A missing element or an unparsable value leaves it
                // false instead of aborting, unlike the other fields read here.
                try
                {
                    widthHeightSet = Convert.ToBoolean(presetNode["WidthHeightSet"].InnerText);
                }
                catch { }

                // Both flags are required, and both may be overwritten below. keepAspectRatio is
                // cleared whenever explicit or anchored sizes win, and allowStretching is cleared
                // when the final size departs from the natural one.
                bool keepAspectRatio = Convert.ToBoolean(presetNode["UseAspectRatio"].InnerText);
                bool allowStretching = Convert.ToBoolean(presetNode["AllowStretching"].InnerText);

                //page dimensions
                double formWidth = Convert.ToDouble(presetNode.SelectSingleNode("FormWidth").InnerText);
                double formHeight = Convert.ToDouble(presetNode.SelectSingleNode("FormHeight").InnerText);
                // Matching trims and lower-cases the unit text, so " Inch " selects Inch. Any
                // other text keeps the Millimeter default.
                string selectedUnitText = presetNode.SelectSingleNode("Unit").InnerText;
                MeasurementUnit selectedUnit = MeasurementUnit.Millimeter;

                if (selectedUnitText.Trim().ToLower().Equals("millimeter"))
                    selectedUnit = MeasurementUnit.Millimeter;
                else if (selectedUnitText.Trim().ToLower().Equals("centimeter"))
                    selectedUnit = MeasurementUnit.Centimeter;
                else if (selectedUnitText.Trim().ToLower().Equals("inch"))
                    selectedUnit = MeasurementUnit.Inch;

                // Every type gets an anchor here even if its element was absent, so the isUsed
                // checks below always have an object to read.
                Anchor leftAnchor = GetAnchor(anchorsList, AnchorType.Left);
                Anchor rightAnchor = GetAnchor(anchorsList, AnchorType.Right);
                Anchor topAnchor = GetAnchor(anchorsList, AnchorType.Top);
                Anchor bottomAnchor = GetAnchor(anchorsList, AnchorType.Bottom);
                Anchor hAnchor = GetAnchor(anchorsList, AnchorType.Horizontal);
                Anchor vAnchor = GetAnchor(anchorsList, AnchorType.Vertical);

                // Converts form units to pixels at 96 per inch. Dividing by 1000, then 10, then
                // 2.54 treats FormWidth as thousandths of a millimetre. For example, a FormWidth
                // of 210000 is 21 cm, about 8.27 inches, so pageWidth is about 793.7.
                double pageWidth = formWidth / 1000 / 10 * 96 / 2.54;
                double pageHeight = formHeight / 1000 / 10 * 96 / 2.54;

                // width and height are page fractions. Text watermarks keep 1 wherever no anchor
                // pair or stored value replaces it. Every stretch factor starts at 1, which means
                // no stretch.
                double width = 1;
                double height = 1;
                double xStretching = 1;
                double yStretching = 1;
                double rotationXStretching = 1;
                double rotationYStretching = 1;

                bool widthAnchors = false;
                bool heightAnchors = false;

                // -1 marks a bounding size that is not yet known. It is replaced either from the
                // anchor pair or, further down, from the rotated object size.
                double boundingWidth = -1;
                double boundingHeight = -1;
                if (leftAnchor.isUsed && rightAnchor.isUsed)
                {
                    widthAnchors = true;
                    // With both side anchors, the box must fill the gap between them. Example:
                    // left 10 percent and right 10 percent on a 793.7 pixel page give (1 - 0.1 -
                    // 0.1) * 793.7, about 635 pixels.
                    boundingWidth = (1 - GetAnchorValue(leftAnchor.usedPercentage, leftAnchor.offset, formWidth, selectedUnit) - GetAnchorValue(rightAnchor.usedPercentage, rightAnchor.offset, formWidth, selectedUnit)) * pageWidth;
                }
                else if (objectType != LayoutObjectType.TextWatermark)
                    width = Convert.ToDouble(presetNode.SelectSingleNode("Width").InnerText);

                if (topAnchor.isUsed && bottomAnchor.isUsed)
                {
                    heightAnchors = true;
                    // The same rule applies vertically: the top and bottom offsets, each as a
                    // fraction of FormHeight, are taken off the full page height.
                    boundingHeight = (1 - GetAnchorValue(topAnchor.usedPercentage, topAnchor.offset, formHeight, selectedUnit) - GetAnchorValue(bottomAnchor.usedPercentage, bottomAnchor.offset, formHeight, selectedUnit)) * pageHeight;
                }
                else if (objectType != LayoutObjectType.TextWatermark)
                    height = Convert.ToDouble(presetNode.SelectSingleNode("Height").InnerText);


                // The object XML is parsed only when a preset was passed. The text watermark
                // branch writes measured values into this parsed copy.
                XmlDocument dxmlObject = new XmlDocument();
                if (objectPreset != null)
                    dxmlObject.LoadXml(objectPreset.Data);


                // wich ar the object original dimensions
                double originalWidth = width * formWidth;
                // This is the natural size in form units. The default derives it from the current
                // fractions, and the branches below replace it for each object type.
                double originalHeight = height * formHeight;

                XmlNode watermarkNode;
                if (objectType == LayoutObjectType.ImageWatermark)
                {
                    // Image watermarks take their natural size from the layout preset, which is
                    // why these two values are not written back further down.
                    originalWidth = Convert.ToDouble(presetNode.SelectSingleNode("OriginalWidth").InnerText);
                    originalHeight = Convert.ToDouble(presetNode.SelectSingleNode("OriginalHeight").InnerText);
                }
                else if (objectType == LayoutObjectType.TextWatermark)
                {
                    // compute text real dimension (converts form pixels in original text dimensions)
                    double[] textPreview = GetPreview(objectPreset, -1, -1);
                    // GetPreview measures the text in pixels at 96 per inch. Multiplying by 1000,
                    // 10 and 2.54 and dividing by 96 inverts the pageWidth formula, giving form
                    // units: a text 96 pixels wide becomes 25400.
                    originalWidth = textPreview[0] * 1000 * 10 * 2.54 / 96;
                    originalHeight = textPreview[1] * 1000 * 10 * 2.54 / 96;

                    // The TextCorrection, UnderlinePosition and UnderlineThickness elements must
                    // exist in the object XML, or the whole computation aborts.
                    watermarkNode = dxmlObject.SelectSingleNode("TextWatermarksPreset");
                    watermarkNode.SelectSingleNode("TextCorrection").InnerText = textPreview[2].ToString();
                    watermarkNode.SelectSingleNode("UnderlinePosition").InnerText = textPreview[3].ToString();
                    watermarkNode.SelectSingleNode("UnderlineThickness").InnerText = textPreview[4].ToString();
                }
                else if (objectType == LayoutObjectType.Overlay || objectType == LayoutObjectType.Content)
                {
                    // Overlays and content take the whole form as their natural size, so their
                    // natural fractions are 1.
                    originalWidth = formWidth;
                    originalHeight = formHeight;
                }
                else if (objectType == LayoutObjectType.Signature)
                {
                    // Signatures use a fixed natural size in form units, independent of both
                    // presets.
                    originalWidth = 99000;
                    originalHeight = 28000;
                }

                // Only left and right anchors are set. The rotated bounding width in pixels is
                // |cos|*w + |sin|*h, so width is solved from boundingWidth using the current
                // height. Example at rotation 0 with boundingWidth 635 and pageWidth 793.7: width
                // = 0.8.
                if (widthAnchors == true && heightAnchors == false)
                {
                    width = (boundingWidth - height * pageHeight * Math.Abs(Math.Sin(rotation))) / (pageWidth * Math.Abs(Math.Cos(rotation)));
                    if (keepAspectRatio == true)
                    {
                        // Keeps the pixel aspect ratio of the natural size: the width in pixels
                        // times originalHeight/originalWidth, expressed as a fraction of
                        // pageHeight.
                        height = width * pageWidth * originalHeight / (originalWidth * pageHeight);
                    }
                    else if (widthHeightSet == true)
                    {
                        // An explicit user height wins over the natural one. Because width now
                        // comes from anchors, aspect locking is turned off and that setting is
                        // saved.
                        height = Convert.ToDouble(presetNode.SelectSingleNode("Height").InnerText);
                        keepAspectRatio = false;
                        presetNode.SelectSingleNode("UseAspectRatio").InnerText = keepAspectRatio.ToString().ToLower();
                    }
                    else
                    {
                        // Otherwise height is the natural height as a page fraction; for example,
                        // 28000 over 297000 is about 0.094.
                        height = originalHeight / formHeight;
                    }
                }
                else if (widthAnchors == false && heightAnchors != false)
                {
                    // Mirrors the width-only case: height is solved from the anchored
                    // boundingHeight using the current width.
                    height = (boundingHeight - width * pageWidth * Math.Abs(Math.Sin(rotation))) / (pageHeight * Math.Abs(Math.Cos(rotation)));
                    if (keepAspectRatio == true)
                    {
                        width = height * pageHeight * originalWidth / (originalHeight * pageWidth);
                    }
                    else if (widthHeightSet == true)
                    {
                        width = Convert.ToDouble(presetNode.SelectSingleNode("Width").InnerText);
                        keepAspectRatio = false;
                        presetNode.SelectSingleNode("UseAspectRatio").InnerText = keepAspectRatio.ToString().ToLower();
                    }
                    else
                    {
                        width = originalWidth / formWidth;
                    }
                }
                else if (widthAnchors == true && heightAnchors != false)
                {
                    // Both pairs are fixed. The rotated box gives Bw = c*W + s*H and Bh = s*W +
                    // c*H, with c = |cos|, s = |sin| and W, H in pixels. The code solves the first
                    // equation for H, substitutes it into the second, and divides by pageWidth and
                    // pageHeight to get fractions.
                    if (rotation != 0)
                    {
                        width = (boundingHeight - Math.Abs(Math.Cos(rotation)) * boundingWidth / Math.Abs(Math.Sin(rotation))) / ((Math.Abs(Math.Sin(rotation)) - (Math.Pow((Math.Abs(Math.Cos(rotation))), 2)) / (Math.Abs(Math.Sin(rotation)))) * pageWidth);
                        height = (boundingWidth - Math.Abs(Math.Cos(rotation)) * width * pageWidth) / (Math.Abs(Math.Sin(rotation)) * pageHeight);
                    }
                    else
                    {
                        // Without rotation, the box is the object itself, so each fraction is the
                        // box size over the page size.
                        width = boundingWidth / pageWidth;
                        height = boundingHeight / pageHeight;
                    }

                    // Anchors on all four sides dictate both sizes, so aspect locking is always
                    // cleared and saved in this case.
                    keepAspectRatio = false;
                    presetNode.SelectSingleNode("UseAspectRatio").InnerText = keepAspectRatio.ToString().ToLower();
                }
                else if (widthHeightSet == true)
                {
                    // With no anchor pair, explicit user sizes win and unlock the aspect ratio.
                    // Otherwise the natural size is used.
                    width = Convert.ToDouble(presetNode.SelectSingleNode("Width").InnerText);
                    height = Convert.ToDouble(presetNode.SelectSingleNode("Height").InnerText);
                    keepAspectRatio = false;
                    presetNode.SelectSingleNode("UseAspectRatio").InnerText = keepAspectRatio.ToString().ToLower();
                }
                else
                {
                    // The natural size as a page fraction; for example, originalWidth 105000 on
                    // FormWidth 210000 gives 0.5.
                    width = originalWidth / formWidth;
                    height = originalHeight / formHeight;
                }


                // A dimension not fixed by anchors takes its bounding size from the final rotated
                // object: |cos|*w + |sin|*h in pixels. For example, a 400 by 200 pixel object at
                // 90 degrees has a bounding width of 200.
                if (widthAnchors == false)
                {
                    boundingWidth = Math.Abs(Math.Cos(rotation)) * width * pageWidth + Math.Abs(Math.Sin(rotation)) * height * pageHeight;
                }

                if (heightAnchors == false)
                {
                    boundingHeight = Math.Abs(Math.Sin(rotation)) * width * pageWidth + Math.Abs(Math.Cos(rotation)) * height * pageHeight;
                }

                // Width and Height are stored as page fractions. OriginalWidth and OriginalHeight
                // are refreshed only for the types whose natural size was derived here.
                presetNode.SelectSingleNode("Width").InnerText = width.ToString();
                presetNode.SelectSingleNode("Height").InnerText = height.ToString();
                if (objectType != LayoutObjectType.ImageWatermark)
                {
                    presetNode.SelectSingleNode("OriginalWidth").InnerText = originalWidth.ToString();
                    presetNode.SelectSingleNode("OriginalHeight").InnerText = originalHeight.ToString();
                }

                // Compares the final and natural fractions, each rounded to 4 decimals. A
                // difference over 0.01 on either axis turns stretching off: a natural 0.5 against
                // a final 0.52 differs by 0.02, so allowStretching becomes false.
                if ((Math.Abs(Math.Round(originalWidth / formWidth, 4) - Math.Round(width, 4)) > 0.01) || (Math.Abs(Math.Round(originalHeight / formHeight, 4) - Math.Round(height, 4)) > 0.01)) //keepaspectratio = false
                {
                    allowStretching = false;
                }

                // The stretch factor is the anchored gap divided by the bounding fraction. Because
                // boundingWidth was itself set from the same gap, this comes out at 1 apart from
                // floating-point rounding.
                if (leftAnchor.isUsed && rightAnchor.isUsed)
                {
                    if (allowStretching == true)
                    {
                        xStretching = (1 - GetAnchorValue(leftAnchor.usedPercentage, leftAnchor.offset, formWidth, selectedUnit) - GetAnchorValue(rightAnchor.usedPercentage, rightAnchor.offset, formWidth, selectedUnit)) / (boundingWidth / pageWidth);
                    }
                }

                if (topAnchor.isUsed && bottomAnchor.isUsed)
                {
                    if (allowStretching == true)
                    {
                        yStretching = (1 - GetAnchorValue(topAnchor.usedPercentage, topAnchor.offset, formHeight, selectedUnit) - GetAnchorValue(bottomAnchor.usedPercentage, bottomAnchor.offset, formHeight, selectedUnit)) / (boundingHeight / pageHeight);
                    }
                }


                // Bounding sizes are stored as fractions of the form by converting pixels back
                // through millimetres. For example, 635 pixels is about 168 mm, that is 168000
                // form units, which over 210000 gives 0.8.
                presetNode.SelectSingleNode("BoundingWidth").InnerText = (1000 * (25.4 * boundingWidth / 96) / formWidth).ToString();
                presetNode.SelectSingleNode("BoundingHeight").InnerText = (1000 * (25.4 * boundingHeight / 96) / formHeight).ToString();

                // compute the initial bounding rect (without rotation)
                double r = 0;
                // r is fixed at 0, so the sine terms vanish and these are simply the natural width
                // and height in pixels, e.g. 105000/210000 * 793.7, about 396.9.
                double initialBoundingWidth = Math.Abs(Math.Cos(r) * (originalWidth / formWidth) * pageWidth + Math.Abs(Math.Sin(r)) * (originalHeight / formHeight) * pageHeight);
                double initialBoundingHeight = Math.Abs(Math.Sin(r) * (originalWidth / formWidth) * pageWidth + Math.Abs(Math.Cos(r)) * (originalHeight / formHeight) * pageHeight);
                // The four Initial and Temp bounding elements are created on first use, so later
                // runs overwrite them instead of failing. The Temp values repeat the same formulas
                // as the Initial ones.
                if (presetNode.SelectSingleNode("InitialBoundingWidth") == null)
                {
                    XmlElement newNode = xd.CreateElement("InitialBoundingWidth");
                    presetNode.AppendChild(newNode);
                }
                presetNode.SelectSingleNode("InitialBoundingWidth").InnerText = initialBoundingWidth.ToString();

                if (presetNode.SelectSingleNode("InitialBoundingHeight") == null)
                {
                    XmlElement newNode = xd.CreateElement("InitialBoundingHeight");
                    presetNode.AppendChild(newNode);
                }
                presetNode.SelectSingleNode("InitialBoundingHeight").InnerText = initialBoundingHeight.ToString();

                if (presetNode.SelectSingleNode("TempInitialBoundingWidth") == null)
                {
                    XmlElement newNode = xd.CreateElement("TempInitialBoundingWidth");
                    presetNode.AppendChild(newNode);
                }
                presetNode.SelectSingleNode("TempInitialBoundingWidth").InnerText = (Math.Abs(Math.Cos(r) * (originalWidth / formWidth) * pageWidth + Math.Abs(Math.Sin(r)) * (originalHeight / formHeight) * pageHeight)).ToString();

                if (presetNode.SelectSingleNode("TempInitialBoundingHeight") == null)
                {
                    XmlElement newNode = xd.CreateElement("TempInitialBoundingHeight");
                    presetNode.AppendChild(newNode);
                }
                presetNode.SelectSingleNode("TempInitialBoundingHeight").InnerText = (Math.Abs(Math.Sin(r) * (originalWidth / formWidth) * pageWidth + Math.Abs(Math.Cos(r)) * (originalHeight / formHeight) * pageHeight)).ToString();

                // Unlike the elements above, InitialFormWidth and InitialFormHeight must already
                // exist in the layout.
                presetNode.SelectSingleNode("InitialFormWidth").InnerText = formWidth.ToString();
                presetNode.SelectSingleNode("InitialFormHeight").InnerText = formHeight.ToString();


                // Stretch factors are written only when stretching stays on; otherwise the
                // existing stretching values in the XML are left as they were. AllowStretching
                // itself is always saved.
                if (allowStretching == true)
                {
                    presetNode.SelectSingleNode("XStretching").InnerText = xStretching.ToString();
                    presetNode.SelectSingleNode("YStretching").InnerText = yStretching.ToString();

                    // This is the ratio of the unrotated natural box to the current bounding box;
                    // for example, 396.9 over 635 is about 0.625.
                    rotationXStretching = initialBoundingWidth / boundingWidth;
                    rotationYStretching = initialBoundingHeight / boundingHeight;
                    presetNode.SelectSingleNode("RotationXStretching").InnerText = rotationXStretching.ToString();
                    presetNode.SelectSingleNode("RotationYStretching").InnerText = rotationYStretching.ToString();
                }
                presetNode.SelectSingleNode("AllowStretching").InnerText = allowStretching.ToString().ToLower();

                // When stretching is on, GenerateNewValues leaves every child of the group at its
                // default, so the matrix is the identity and ScaleValues become 1, 0, 0, 1, 0, 0.
                TransformGroup g = GenerateNewValues(rotation, selectedUnit, width, height, originalWidth, originalHeight, pageWidth, pageHeight, formWidth, formHeight, anchorsList, keepAspectRatio, boundingWidth, boundingHeight, allowStretching, xStretching, yStretching, rotationXStretching, rotationYStretching);

                // ScaleValues is emptied and refilled with six double elements in matrix order:
                // M11, M12, M21, M22, OffsetX, OffsetY. Each is rounded to 4 decimals, and M12
                // alone is stored as its absolute value.
                presetNode.SelectSingleNode("ScaleValues").RemoveAll();
                XmlElement ch = xd.CreateElement("double");
                ch.InnerText = Math.Round(g.Value.M11, 4).ToString();
                presetNode.SelectSingleNode("ScaleValues").AppendChild(ch);
                ch = xd.CreateElement("double");
                ch.InnerText = Math.Abs(Math.Round(g.Value.M12, 4)).ToString();
                presetNode.SelectSingleNode("ScaleValues").AppendChild(ch);
                ch = xd.CreateElement("double");
                ch.InnerText = Math.Round(g.Value.M21, 4).ToString();
                presetNode.SelectSingleNode("ScaleValues").AppendChild(ch);
                ch = xd.CreateElement("double");
                ch.InnerText = Math.Round(g.Value.M22, 4).ToString();
                presetNode.SelectSingleNode("ScaleValues").AppendChild(ch);
                ch = xd.CreateElement("double");
                ch.InnerText = Math.Round(g.Value.OffsetX, 4).ToString();
                presetNode.SelectSingleNode("ScaleValues").AppendChild(ch);
                ch = xd.CreateElement("double");
                ch.InnerText = Math.Round(g.Value.OffsetY, 4).ToString();
                presetNode.SelectSingleNode("ScaleValues").AppendChild(ch);

                // Serialising through a temporary file produces the text that replaces Data. This
                // assignment is the only change made to the returned preset, so an earlier failure
                // leaves Data untouched.
                string dataFile = Path.GetTempFileName();
                xd.Save(dataFile);
                layoutPreset.Data = File.ReadAllText(dataFile);
                File.Delete(dataFile);
            }
            catch (Exception) { }

            return layoutPreset;
        }

        /// <summary>
        /// Builds the transform that maps the object's natural content onto its place on a page of
        /// pageWidth by pageHeight pixels. It scales to the displayed size, centres on the origin,
        /// rotates, stretches, then moves to the anchored position. The angle is the radian
        /// rotation turned into degrees with its sign inverted, so 0.5236 gives -30. When
        /// allowStretching is true nothing is set and the group is the identity.
        /// </summary>
        private TransformGroup GenerateNewValues(double rotation, MeasurementUnit unit, double width, double height, double originalWidth, double originalHeight, double pageWidth, double pageHeight, double formWidth, double formHeight, List<Anchor> anchors, bool keepAspectRatio, double boundingWidth, double boundingHeight, bool allowStretching, double xStretching, double yStretching, double rotationXStretching, double rotationYStretching)
        {

            // The same flip instance is added twice around xy. Flipping y, translating, then
            // flipping back moves a point by (xy.X, -xy.Y). Combined with the +pageHeight of
            // rotationCenterinverse, the net vertical move is pageHeight - yNew * pageHeight.
            ScaleTransform flipScaleTransform = new ScaleTransform(1, -1);
            TransformGroup g = new TransformGroup();
            RotateTransform r = new RotateTransform();
            ScaleTransform st = new ScaleTransform();
            TranslateTransform rotationCenter = new TranslateTransform();
            TranslateTransform rotationCenterinverse = new TranslateTransform();
            TranslateTransform xy = new TranslateTransform();
            ScaleTransform stRotation = new ScaleTransform();

            if (allowStretching == false)
            {
                // SCALE W AND H
                st.ScaleX = width * formWidth / originalWidth;
                // Scales from the natural size to the displayed size. For example, width 0.5 with
                // FormWidth 210000 and originalWidth 84000 gives 1.25.
                st.ScaleY = height * formHeight / originalHeight;

                // ROTATE
                r.Angle = -rotation * 180 / Math.PI;

                // ROTATION CENTER
                rotationCenter.X = -width / 2 * pageWidth;
                // Half the displayed size in pixels, negated, moves the object's centre to the
                // origin, so the rotation turns the object about its middle.
                rotationCenter.Y = -height / 2 * pageHeight;

                // Adds pageHeight vertically; together with the flips, this makes yNew count from
                // the bottom of the page.
                rotationCenterinverse.X = 0;
                rotationCenterinverse.Y = pageHeight;

                // SCALE ROTATION
                stRotation.ScaleX = rotationXStretching * xStretching;
                // In this branch the caller always passes 1 for all four stretching factors,
                // because ComputeLayoutValues changes them only when stretching is allowed. So
                // this scale and the factors in boundWidth and boundHeight are 1.
                stRotation.ScaleY = rotationYStretching * yStretching;

                // MOVING X,Y AXISES TO CORRECT POSITIONS
                double xNew = 0;
                double yNew = 0;
                double boundWidth = 0;
                double boundHeight = 0;
                // These are the bounding sizes as page fractions, used to place the centre half a
                // box away from an anchored edge.
                boundWidth = (boundingWidth / pageWidth) * xStretching * rotationXStretching;
                boundHeight = (boundingHeight / pageHeight) * yStretching * rotationYStretching;

                Anchor leftAnchor = GetAnchor(anchors, AnchorType.Left);
                Anchor rightAnchor = GetAnchor(anchors, AnchorType.Right);
                Anchor topAnchor = GetAnchor(anchors, AnchorType.Top);
                Anchor bottomAnchor = GetAnchor(anchors, AnchorType.Bottom);
                Anchor hAnchor = GetAnchor(anchors, AnchorType.Horizontal);
                Anchor vAnchor = GetAnchor(anchors, AnchorType.Vertical);

                // The horizontal centre is measured from the left edge. With both side anchors the
                // left one decides: left 0.1 with a 0.8 box gives 0.5. With only a right anchor,
                // the centre is measured back from 1. With no side anchor, xNew stays 0.
                if (leftAnchor.isUsed == true && rightAnchor.isUsed == true)
                    xNew = boundWidth / 2 + GetAnchorValue(leftAnchor.usedPercentage, leftAnchor.offset, formWidth, unit);
                else if (leftAnchor.isUsed == true)
                    xNew = boundWidth / 2 + GetAnchorValue(leftAnchor.usedPercentage, leftAnchor.offset, formWidth, unit);
                else if (rightAnchor.isUsed == true)
                    xNew = 1 - (boundWidth / 2) - GetAnchorValue(rightAnchor.usedPercentage, rightAnchor.offset, formWidth, unit);


                // The vertical centre is measured from the bottom. A top anchor gives 1 - half the
                // box - the offset, so top 0.1 with a 0.2 box puts the centre at 0.8; the flips
                // turn that into 0.2 of the page down from the top. With only a bottom anchor, it
                // is half the box plus the offset.
                if (topAnchor.isUsed == true && bottomAnchor.isUsed == true)
                    yNew = (1 - (boundHeight / 2) - GetAnchorValue(topAnchor.usedPercentage, topAnchor.offset, formHeight, unit));
                else if (topAnchor.isUsed == true)
                    yNew = (1 - (boundHeight / 2) - GetAnchorValue(topAnchor.usedPercentage, topAnchor.offset, formHeight, unit));
                else if (bottomAnchor.isUsed == true)
                    yNew = (boundHeight / 2) + GetAnchorValue(bottomAnchor.usedPercentage, bottomAnchor.offset, formHeight, unit);

                // Centre anchors override the side anchors: the position is 0.5 plus the offset
                // fraction, so 10 percent gives 0.6.
                if (vAnchor.isUsed)
                    yNew = (0.5 + GetAnchorValue(vAnchor.usedPercentage, vAnchor.offset, formHeight, unit));

                if (hAnchor.isUsed)
                    xNew = (0.5 + GetAnchorValue(hAnchor.usedPercentage, hAnchor.offset, formWidth, unit));


                // Page fractions become pixel offsets for the final translation.
                xy.X = xNew * pageWidth;
                xy.Y = yNew * pageHeight;
            }

            // Order matters because a TransformGroup applies its children first to last. The
            // object is scaled, centred, rotated, stretched, lifted by pageHeight, and finally
            // positioned through the flips.
            g.Children.Add(st);
            g.Children.Add(rotationCenter);
            g.Children.Add(r);
            g.Children.Add(stRotation);
            g.Children.Add(rotationCenterinverse);
            g.Children.Add(flipScaleTransform);
            g.Children.Add(xy);
            g.Children.Add(flipScaleTransform);


            return g;
        }

        /// <summary>
        /// Returns the first anchor of the requested type. If there is none, it returns a new
        /// anchor with only its type set, so callers always get an object.
        /// </summary>
        private Anchor GetAnchor(List<Anchor> anchorsList, AnchorType type)
        {
            foreach (Anchor anchor in anchorsList)
                if (anchor.type == type)
                    return anchor;
            return new Anchor { type = type };
        }

        /// <summary>
        /// Turns an offset into a page fraction. A percentage is divided by 100, so 10 gives 0.1;
        /// an absolute offset is divided by the form dimension, so 21000 over 210000 gives 0.1.
        /// Because this is double division, a zero dimension yields infinity or NaN instead of
        /// throwing.
        /// </summary>
        private double GetAnchorValue(bool percentageCheck, double offset, double dimension, MeasurementUnit selectedUnit)
        {

            if (percentageCheck)
                return offset / 100;
            else
                return offset / dimension;


        }

        /// <summary>
        /// Lays out the macro-expanded text with the watermark's font, size, bold, italic and
        /// underline settings. It returns the width and height in 96-per-inch pixels, the font's
        /// descent scaled to the font size, and the typeface's underline position and thickness.
        /// Nothing is caught here, so any missing element or unparsable value throws to the caller.
        /// </summary>
        public double[] GetPreview(Preset objectPreset, double width = -1, double height = -1)
        {
            XmlDocument dxmlObject = new XmlDocument();
            dxmlObject.LoadXml(objectPreset.Data);

            XmlNode watermarkNode = dxmlObject.SelectSingleNode("TextWatermarksPreset");
            List<Anchor> anchors = new List<Anchor>();

            // The colour text must convert to a solid colour brush, or the cast throws.
            SolidColorBrush brush = (SolidColorBrush)new BrushConverter().ConvertFromString(watermarkNode["Color"].InnerText);
            // A GDI font is built from the same name and size. Its family supplies the descent
            // metrics below, and its Name selects the WPF font family.
            System.Drawing.Font watermarkFont = new System.Drawing.Font(watermarkNode["FontName"].InnerText, Convert.ToSingle(watermarkNode["FontSize"].InnerText));
            string watermarkText = ConvertMacro(watermarkNode["WatermarkText"].InnerText);
            double emSize = Convert.ToSingle(watermarkNode["FontSize"].InnerText);
            FontFamily fontFamily = new FontFamily(watermarkFont.Name);
            bool bold = Convert.ToBoolean(watermarkNode["Bold"].InnerText);
            bool italic = Convert.ToBoolean(watermarkNode["Italic"].InnerText);
            bool hasOutline = Convert.ToBoolean(watermarkNode["Outline"].InnerText);
            bool underline = Convert.ToBoolean(watermarkNode["Underline"].InnerText);
            double opacity = Convert.ToDouble(watermarkNode["Opacity"].InnerText) / 100;
            FontStyle fontStyle = (italic) ? FontStyles.Italic : FontStyles.Normal;
            // Text that is not bold is measured at Medium weight, not Normal.
            FontWeight fontWeight = (bold) ? FontWeights.Bold : FontWeights.Medium;
            Typeface typeface = new Typeface(fontFamily, fontStyle, fontWeight, FontStretches.Normal);
            // The text is measured left to right in the current UI culture, at emSize in
            // device-independent units.
            FormattedText text = new FormattedText(watermarkText, System.Globalization.CultureInfo.CurrentUICulture, System.Windows.FlowDirection.LeftToRight, typeface, emSize, System.Windows.Media.Brushes.Black);
            // Underlining is attached before the text is measured, so the decoration is part of
            // the laid-out text.
            if (underline)
            {
                TextDecoration myDecoration = new TextDecoration();
                myDecoration.Pen = new System.Windows.Media.Pen { Brush = brush, Thickness = 1 };
                myDecoration.PenThicknessUnit = TextDecorationUnit.FontRecommended;
                TextDecorationCollection myCollection = new TextDecorationCollection();
                myCollection.Add(myDecoration);
                text.SetTextDecorations(myCollection);
            }
            text.BuildGeometry(new System.Windows.Point(0, 0));

            System.Drawing.FontFamily family = watermarkFont.FontFamily;
            // Descent is taken as a share of the em height, scaled to emSize, always with Regular
            // style metrics. For example, a descent of 434 on an em of 2048 at size 20 gives about
            // 4.24.
            double txtCorrection = emSize * family.GetCellDescent(System.Drawing.FontStyle.Regular) / family.GetEmHeight(System.Drawing.FontStyle.Regular);
            // The underline position is stored as a magnitude, dropping any sign the typeface
            // reports.
            double underlinePosition = Math.Abs(typeface.UnderlinePosition);
            double underlineThickness = typeface.UnderlineThickness;
            // ComputeLayoutValues reads this array by index 0 to 4, so the order is fixed.
            return new double[] { text.Width, text.Height, txtCorrection, underlinePosition, underlineThickness };
        }

        /// <summary>
        /// Replaces each placeholder token with fixed sample text, or with the current local date,
        /// time, machine name or user name, so the measured text has a realistic length. Null or
        /// empty text is returned as is.
        /// </summary>
        private string ConvertMacro(string text)
        {
            if ((text != null) && (text.Length > 0))
            {
                text = text.Replace(MacroTemplates.DocumentName, "Document Name");
                text = text.Replace(MacroTemplates.DocumentTitle, "Title");
                text = text.Replace(MacroTemplates.DocumentSubject, "Subject");
                text = text.Replace(MacroTemplates.DocumentAuthor, "Author");

                DateTime now = DateTime.Now;
                // Numeric parts are zero-padded. The date is year, month and day run together with
                // no separators, and an hour of 9 becomes 09.
                text = text.Replace(MacroTemplates.Date, now.Date.ToString("yyyyMMdd"));
                text = text.Replace(MacroTemplates.Year, now.Year.ToString("d4"));
                text = text.Replace(MacroTemplates.Month, now.Month.ToString("d2"));
                text = text.Replace(MacroTemplates.Day, now.Day.ToString("d2"));
                // TimeOfDay is a TimeSpan, so hhmmss gives hours, minutes and seconds with no
                // separators; for example, 14:05:09 becomes 140509.
                text = text.Replace(MacroTemplates.Time, now.TimeOfDay.ToString("hhmmss"));
                text = text.Replace(MacroTemplates.Hour, now.Hour.ToString("d2"));
                text = text.Replace(MacroTemplates.Minute, now.Minute.ToString("d2"));
                text = text.Replace(MacroTemplates.Second, now.Second.ToString("d2"));

                text = text.Replace(MacroTemplates.Workstation, Environment.MachineName);
                text = text.Replace(MacroTemplates.UserName, Environment.UserName);

                // Page values are fixed: the index and count become 1, and the counter becomes 01.
                text = text.Replace(MacroTemplates.PageIndex, "1");
                text = text.Replace(MacroTemplates.PageCount, "1");
                text = text.Replace(MacroTemplates.Counter, "01");

                // A trailing .pdf is dropped regardless of letter case, so [N].PDF becomes
                // Document Name.
                if (text.EndsWith(".pdf", StringComparison.InvariantCultureIgnoreCase))
                    text = text.Substring(0, text.Length - ".pdf".Length);
            }
            return text;
        }
    }

    /// <summary>
    /// Holds the bracketed placeholder tokens that ConvertMacro replaces. They are static fields,
    /// so one set is shared across the whole process.
    /// </summary>
    class MacroTemplates
    {
        public MacroTemplates()
        {
        }

        public static string DocumentName = "[N]";
        public static string DocumentTitle = "[T]";
        public static string DocumentSubject = "[B]";
        public static string DocumentAuthor = "[A]";
        /// <summary>
        /// A composite token such as [YMD] or [HIS] cannot be matched by [Y] or [H], because the
        /// character after the letter differs. So the replacement order between them does not
        /// matter.
        /// </summary>
        public static string Date = "[YMD]";
        public static string Year = "[Y]";
        public static string Month = "[M]";
        public static string Day = "[D]";
        public static string Time = "[HIS]";
        public static string Hour = "[H]";
        public static string Minute = "[I]";
        public static string Second = "[S]";
        public static string Workstation = "[W]";
        public static string UserName = "[U]";
        public static string Counter = "[C]";
        public static string PageIndex = "[X]";
        public static string PageCount = "[Z]";
    }
}
