/*
 * Checks that the profile presets survive their XML form and that the form carries the elements
 * other code reads and writes. New<T> creates a preset, runs Default, and then applies the test's
 * values; Profile builds eight presets this way. The tests serialize each preset, compare the root
 * name with the type name, and deserialize and reserialize to the same text. They also read single
 * element texts, edit layout and watermark XML nodes the way a plug-in would and read them back,
 * and drive SecurityComponent to see which encryption levels its licence flags allow.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using NovaPDFComponent.ImageWatermarksComponentNamespace;
using NovaPDFComponent.LayoutComponentNamespace;
using NovaPDFComponent.MergeComponentNamespace;
using NovaPDFComponent.MetadataComponentNamespace;
using NovaPDFComponent.NovaProfileComponentNamespace;
using NovaPDFComponent.SaveOptionsComponentNamespace;
using NovaPDFComponent.SecurityComponentNamespace;
using NovaPDFComponent.SignaturesComponentNamespace;
using NovaPDFComponent.TextWatermarksComponentNamespace;
using NovaPDFComponent.ViewerOptionsComponentNamespace;
using NovaPDFUtils;
using WAFramework;
using Xunit;

namespace FrontEnd.Tests.ComponentTests
{
    public class PresetXmlTests
    {
        /// <summary>A preset as the profile manager makes one: created, then its defaults set.</summary>
        private static T New<T>(Action<T> values) where T : Preset, new()
        {
            T preset = new T();
            // Default runs before the test's values so that it cannot overwrite them.
            preset.Default();
            values(preset);
            return preset;
        }

        /// <summary>The sub-presets of a profile as the import fills them (MainWindow.Import.cs).</summary>
        private static List<Preset> Profile()
        {
            // Enum, network path, date, list and floating-point values are all set, so the round
            // trip covers several kinds of element.
            return new List<Preset>
            {
                New<NovaProfilePreset>(p => { p.PDFVersion = PDFVersionListIndex.Pdf17; p.PDFARGB = true; p.EnableMerge = true; }),
                New<SaveOptionsPreset>(p => { p.PromptSaveType = PromptSaveDialogTypes.DisableShowPrompt; p.FileExistsAction = FileExistsActionTypes.CancelIfOpen; p.Location = NovaUtil.LocationType.Network; p.SelectedFolder = @"\\srv\out"; }),
                New<MergePreset>(p => { p.MergeType = MergeType.Before; p.MergeWithExistingFile = false; p.MergeFile = "a.pdf"; }),
                New<SignaturesPreset>(p => { p.CertificateType = CertificateType.FromSystem; p.SystemCertificateData.ExpirationDate = new DateTime(2030, 1, 2, 3, 4, 0); p.FileCertificateData.CertificateFile = "c.pfx"; }),
                New<MetadataPreset>(p => p.ItemsData.Add(new ItemsData { Key = "Project", Value = "X" })),
                New<SecurityPreset>(p => { p.SelectedEncryptionLevel = EncryptionLevel.AesBit256; p.PrintDocument = false; }),
                New<ViewerOptionsPreset>(p => { p.Zoom = ZoomType.Zoom150; p.PageMode = PageModeType.UseThumbs; p.PageNumber = 4; }),
                New<TextWatermarksPreset>(p => { p.WatermarkText = "Draft"; p.FontType = NovaUtil.FontType.BoldItalic; p.FontSize = 12.5; })
            };
        }

        [Fact]
        public void ProfilePresetsRoundTripThroughTheServiceXml()
        {
            foreach (Preset preset in Profile())
            {
                string xml = preset.Serialize();
                // The root element is named after the preset's class, for example MergePreset.
                Assert.Equal(preset.GetType().Name, XmlRoot(xml).Name);
                // The comparison is on text: deserializing by the runtime type and serializing
                // again must give the identical string, so any element dropped, renamed or
                // reformatted fails here.
                Assert.Equal(xml, Preset.Deserialize(xml, preset.GetType()).Serialize());
            }

            List<Preset> presets = Profile();
            // Some enum members are written under other names: MergeType.Before becomes
            // InsertBefore and CertificateType.FromSystem becomes System.
            Assert.Equal("InsertBefore", Text(presets[2], "MergeType"));
            Assert.Equal("System", Text(presets[3], "CertificateType"));
            // The metadata list comes back with its single key/value item.
            MetadataPreset metadata = (MetadataPreset)Preset.Deserialize(presets[4].Serialize(), typeof(MetadataPreset));
            Assert.Equal("X", Assert.Single(metadata.ItemsData).Value);
            SignaturesPreset signature = (SignaturesPreset)Preset.Deserialize(presets[3].Serialize(), typeof(SignaturesPreset));
            // A DateTime with hours and minutes comes back unchanged from the XML.
            Assert.Equal(new DateTime(2030, 1, 2, 3, 4, 0), signature.SystemCertificateData.ExpirationDate);
        }

        [Fact]
        public void OlderProfilesSpellingsAreRead()
        {
            // The default's PromptSaveType text Normal is replaced with None, and reading that XML
            // must give NoDialog.
            string xml = New<SaveOptionsPreset>(p => { }).Serialize().Replace("<PromptSaveType>Normal</PromptSaveType>", "<PromptSaveType>None</PromptSaveType>");
            Assert.Equal(PromptSaveDialogTypes.NoDialog, ((SaveOptionsPreset)Preset.Deserialize(xml, typeof(SaveOptionsPreset))).PromptSaveType);
        }

        /// <summary>
        /// The reads and writes of NovaPlugin/src/NovaPlugin.cs on presets the profile manager made:
        /// ComputeLayoutValues on a layout, GetPreview and ScaleLayout on the object presets.
        /// </summary>
        [Fact]
        public void PresetXmlHasWhatThePluginsReadAndTakesWhatTheyWrite()
        {
            // Rotation is a quarter turn in radians. The right anchor offset of 5000 is set on the
            // anchor object after New returns.
            LayoutsPreset layout = New<LayoutsPreset>(p => { p.Rotation = Math.PI / 2; p.ZIndex = 10; });
            layout.RightAnchor.Offset = 5000;
            XmlElement presetNode = XmlRoot(layout.Serialize());

            // Rotation is parsed with the invariant culture, so the XML must use a dot as decimal
            // separator.
            Assert.Equal(Math.PI / 2, Convert.ToDouble(presetNode["Rotation"].InnerText, System.Globalization.CultureInfo.InvariantCulture));
            // Every anchor must have IsUsed, Offset and UsedPercentage that parse. A missing
            // element throws NullReferenceException and bad text throws FormatException, and
            // either fails the test.
            foreach (string anchor in new[] { "LeftAnchor", "RightAnchor", "TopAnchor", "BottomAnchor", "HorizontalAnchor", "VerticalAnchor" })
            {
                XmlNode anchorNode = presetNode.SelectSingleNode(anchor);
                Convert.ToBoolean(anchorNode.SelectSingleNode("IsUsed").InnerText);
                Convert.ToDouble(anchorNode.SelectSingleNode("Offset").InnerText);
                Convert.ToBoolean(anchorNode.SelectSingleNode("UsedPercentage").InnerText);
            }
            // A default layout uses its left anchor.
            Assert.True(Convert.ToBoolean(presetNode.SelectSingleNode("LeftAnchor/IsUsed").InnerText));
            Assert.Equal("5000", presetNode.SelectSingleNode("RightAnchor/Offset").InnerText);
            Convert.ToBoolean(presetNode["WidthHeightSet"].InnerText);
            Assert.True(Convert.ToBoolean(presetNode["UseAspectRatio"].InnerText));
            Assert.False(Convert.ToBoolean(presetNode["AllowStretching"].InnerText));
            // The default form is 210000 by 297000, the size Pages in OpsTests gives A4.
            Assert.Equal("210000", presetNode["FormWidth"].InnerText);
            Assert.Equal("297000", presetNode["FormHeight"].InnerText);
            // Unit is compared trimmed and lowercased, so only the word matters.
            Assert.Equal("millimeter", presetNode["Unit"].InnerText.Trim().ToLower());
            foreach (string name in new[] { "Width", "Height", "OriginalWidth", "OriginalHeight", "BoundingWidth", "BoundingHeight", "InitialFormWidth", "InitialFormHeight", "XStretching", "YStretching", "RotationXStretching", "RotationYStretching", "InitialBoundingWidth", "InitialBoundingHeight", "TempInitialBoundingWidth", "TempInitialBoundingHeight" })
            {
                Assert.NotNull(presetNode[name]);
            }
            // ScaleValues is written as six double child elements.
            Assert.Equal(6, presetNode["ScaleValues"].SelectNodes("double").Count);

            // the plug-in's writes: stretching as fractions, the matrix emptied and refilled
            presetNode["XStretching"].InnerText = "0.8524";
            presetNode["AllowStretching"].InnerText = "true";
            // RemoveAll empties ScaleValues. The loop then appends six new double elements in
            // matrix order.
            presetNode["ScaleValues"].RemoveAll();
            foreach (string value in new[] { "0", "1", "-1", "0", "37.7953", "75.5906" })
            {
                presetNode["ScaleValues"].AppendChild(presetNode.OwnerDocument.CreateElement("double")).InnerText = value;
            }
            // The edited root's OuterXml is read back as a whole preset.
            LayoutsPreset back = (LayoutsPreset)Preset.Deserialize(presetNode.OuterXml, typeof(LayoutsPreset));
            Assert.Equal(0.8524, back.XStretching);
            Assert.True(back.AllowStretching);
            Assert.Equal(new[] { 0, 1, -1, 0, 37.7953, 75.5906 }, back.ScaleValues);
            // ZIndex, which the edits did not touch, survives the read.
            Assert.Equal(10, back.ZIndex);

            // the object presets: what the preview reads, and the text measures written into a text watermark
            XmlElement watermarkNode = XmlRoot(New<TextWatermarksPreset>(p => p.WatermarkText = "Draft").Serialize());
            foreach (string name in new[] { "Color", "FontName", "FontSize", "WatermarkText", "Bold", "Italic", "Outline", "Underline", "Opacity" })
            {
                Assert.NotNull(watermarkNode[name]);
            }
            // These three measures exist in the XML and take written values; the plug-in writes
            // them into a text watermark.
            watermarkNode["TextCorrection"].InnerText = "1.5";
            watermarkNode["UnderlinePosition"].InnerText = "-2";
            watermarkNode["UnderlineThickness"].InnerText = "0.75";
            TextWatermarksPreset text = (TextWatermarksPreset)Preset.Deserialize(watermarkNode.OuterXml, typeof(TextWatermarksPreset));
            Assert.Equal(new[] { 1.5, -2, 0.75 }, new[] { text.TextCorrection, text.UnderlinePosition, text.UnderlineThickness });

            // Only ImageFile is set. Location shows the default Local, and GetElementsByTagName
            // finds elements at any depth below the root.
            XmlElement image = XmlRoot(New<ImageWatermarksPreset>(p => p.ImageFile = @"C:\logo.png").Serialize());
            Assert.Equal("Local", image.GetElementsByTagName("Location")[0].InnerText);
            Assert.Equal(@"C:\logo.png", image.GetElementsByTagName("ImageFile")[0].InnerText);
            Assert.NotNull(image.GetElementsByTagName("UserName")[0]);
            Assert.NotNull(image.GetElementsByTagName("Password")[0]);
        }

        /// <summary>The licence flags SecurityGroup sets decide which encryption levels can be chosen.</summary>
        [Fact]
        public void EncryptionLevelsFollowTheLicenceFlags()
        {
            // Only the 40/128-bit flag is set before InitView.
            SecurityComponent security = new SecurityComponent { Has40And128BitFeature = true };
            security.InitView();
            security.CurrentPreset = New<SecurityPreset>(p => { });
            // Only the two Aps levels are offered.
            Assert.Equal(new[] { EncryptionLevel.ApsBit40, EncryptionLevel.ApsBit128 }, security.EncryptionLevels);

            // Choosing AES 256 without the AES feature stores ApsBit128 in the preset instead.
            security.SelectedEncryptionLevelView = EncryptionLevel.AesBit256;
            Assert.Equal(EncryptionLevel.ApsBit128, ((SecurityPreset)security.CurrentPreset).SelectedEncryptionLevel);

            // Once HasAESFeature is true, the same choice is kept as AesBit256.
            security.HasAESFeature = true;
            security.SelectedEncryptionLevelView = EncryptionLevel.AesBit256;
            Assert.Equal(EncryptionLevel.AesBit256, ((SecurityPreset)security.CurrentPreset).SelectedEncryptionLevel);
        }

        /// <summary>
        /// LoadXml throws on malformed text, which fails the calling test.
        /// </summary>
        private static XmlElement XmlRoot(string xml)
        {
            XmlDocument document = new XmlDocument();
            document.LoadXml(xml);
            return document.DocumentElement;
        }

        /// <summary>
        /// Throws NullReferenceException if the serialized preset has no such child element.
        /// </summary>
        private static string Text(Preset preset, string element)
        {
            return XmlRoot(preset.Serialize())[element].InnerText;
        }
    }
}
