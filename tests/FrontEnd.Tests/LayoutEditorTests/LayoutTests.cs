/*
 * Tests LayoutValues arithmetic and LayoutModel editing. The Image template has slots for
 * rotation, left-anchor use and right-anchor offset. Computed reads the XML, computes for an image
 * watermark, writes the result back and reads it again, so assertions see the written form. Model
 * places one layout under an image preset in a TestEditorData profile and loads it. The tests then
 * add objects, update placement, watch Modifying and undo.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using LayoutEditor;
using NovaPDFComponent.LayoutComponentNamespace;
using WAFramework;
using Xunit;

namespace FrontEnd.Tests.LayoutEditorTests
{
    /// <summary>
    /// Serves presets from memory: Profile and Stored are returned as they are, and
    /// SendObjectRequest does nothing. LoadPresetById makes a system preset named "stored" with the
    /// Id it is given. SetPredefinedSelectedValue records its argument in Predefined.
    /// </summary>
    public class TestEditorData : ILayoutEditorData
    {
        public Preset Profile = new Preset();
        public Collection<Preset> Stored = new Collection<Preset>();
        public string Predefined;

        public Preset GetCurrentProfile() { return Profile; }
        public Collection<Preset> GetPresetsForComponent(Guid guid) { return Stored; }
        public void SendObjectRequest(Guid component, Preset preset, bool createNew, string semanticPath) { }
        /// <summary>
        /// Paths ending in "/layout" get a fresh default layout; any other path gets an empty
        /// preset.
        /// </summary>
        public Preset RequestNewContextualPreset(string semanticPath) { return semanticPath.EndsWith("/layout") ? LayoutTests.Layout() : new Preset(); }
        public Preset LoadPresetById(Guid id) { return new Preset { Id = id, Creator = PresetCreator.System, VendorName = "stored" }; }
        public void SetPredefinedSelectedValue(string value) { Predefined = value; }
    }

    public class LayoutTests
    {
        /// <summary>
        /// {0} is the rotation, {1} the left anchor's IsUsed and {2} the right anchor's offset. The
        /// bottom anchor uses a percentage, and the form and original sizes are fixed.
        /// </summary>
        private const string Image = "<LayoutsPreset><Rotation>{0}</Rotation><LeftAnchor><IsUsed>{1}</IsUsed><Offset>10000</Offset><UsedPercentage>false</UsedPercentage></LeftAnchor>"
            + "<RightAnchor><IsUsed>true</IsUsed><Offset>{2}</Offset><UsedPercentage>false</UsedPercentage></RightAnchor>"
            + "<BottomAnchor><IsUsed>true</IsUsed><Offset>10</Offset><UsedPercentage>true</UsedPercentage></BottomAnchor>"
            + "<UseAspectRatio>true</UseAspectRatio><FormWidth>210000</FormWidth><FormHeight>297000</FormHeight><OriginalWidth>50000</OriginalWidth><OriginalHeight>30000</OriginalHeight></LayoutsPreset>";

        private static LayoutValues Computed(string xml)
        {
            LayoutValues values = LayoutValues.Read(xml);
            values.Compute(LayoutObjectKind.ImageWatermark);
            // Reads back what Write put into the XML.
            return LayoutValues.Read(values.Write(xml));
        }

        [Fact]
        public void LeftAndRightAnchorsStretchTheWidthAndKeepTheAspectRatio()
        {
            // Anchors at 10000 and 21000 on a 210000 form leave 179000, and 179000 / 210000 =
            // 0.8524 of the width. Against the original 50000 that is a scale of 179000 / 50000 =
            // 3.58.
            LayoutValues v = Computed(string.Format(Image, 0, "true", 21000));

            Assert.Equal(0.8524, v.Width, 4);
            Assert.Equal(3.58, v.ScaleValues[0], 2);
            // Keeping the aspect ratio makes the vertical scale equal the horizontal one.
            Assert.Equal(v.ScaleValues[0], v.ScaleValues[3], 4);
            // The x translation is the left offset of 10 mm at 96 / 25.4 pixels per mm, which is
            // 37.7953.
            Assert.Equal(37.7953, v.ScaleValues[4], 4);
        }

        [Fact]
        public void RotatedObjectFillsTheBoxItsAnchorsGive()
        {
            // turned by 90 degrees, the 50 x 30 mm image stands 30 mm wide and 50 mm high, its right
            // side 10 mm and its bottom 10 % of the page height from the page's edges
            double[] m = Computed(string.Format(Image, Math.PI / 2, "false", 10000)).ScaleValues;
            // w and h are the image's 50 and 30 mm in 96-per-inch pixels.
            double w = 50 * 96 / 25.4, h = 30 * 96 / 25.4, mm = 96 / 25.4, m12 = -m[1]; // stored as |M12|; a turn by +90 degrees makes it -1
            // Maps the four corners through the matrix. m[0] and m[2] give x, and m12 and m[3]
            // give y.
            double[] xs = new[] { 0, w }.SelectMany(x => new[] { 0, h }.Select(y => x * m[0] + y * m[2] + m[4])).ToArray();
            double[] ys = new[] { 0, w }.SelectMany(x => new[] { 0, h }.Select(y => x * m12 + y * m[3] + m[5])).ToArray();

            // On the 210 mm page the right edge sits at 200 mm and, 30 mm wide, the left edge at
            // 170 mm. Ten percent of 297 is 29.7, which puts the bottom at 267.3 mm and the top 50
            // mm higher at 217.3 mm.
            Assert.Equal(170 * mm, xs.Min(), 2);
            Assert.Equal(200 * mm, xs.Max(), 2);
            Assert.Equal(217.3 * mm, ys.Min(), 2);
            Assert.Equal(267.3 * mm, ys.Max(), 2);
        }

        /// <summary>A new layout preset as the profile manager makes one: created, then its defaults set.</summary>
        internal static LayoutsPreset Layout(int zIndex = 0)
        {
            LayoutsPreset layout = new LayoutsPreset();
            layout.Default();
            layout.ZIndex = zIndex;
            return layout;
        }

        /// <summary>
        /// The layout sits under an image preset that is referenced in the profile as "image
        /// watermark". Load then builds one object from it.
        /// </summary>
        private static LayoutModel Model(TestEditorData data, LayoutsPreset layout)
        {
            Preset image = new Preset();
            image.AddReference("layout", layout);
            data.Profile.AddReference("image watermark", image);
            LayoutModel model = new LayoutModel { Data = data };
            model.Load();
            return model;
        }

        [Fact]
        public void AddedObjectGetsItsOwnLayoutOnTopAndUndoTakesItBack()
        {
            TestEditorData data = new TestEditorData();
            LayoutModel model = Model(data, Layout(5));
            data.Stored.Add(new Preset { Creator = PresetCreator.System, VendorName = "stored" });
            string modified = null;
            // Records the semantic name and the reference count at the moment Modifying fires, so
            // a count of 1 shows it fires before the add.
            model.Modifying += semantic => modified = semantic + ":" + data.Profile.References["image watermark"].Count;

            LayoutObject added = model.Add("image watermark", data.Stored[0]);

            Assert.Equal("image watermark:1", modified);
            Assert.Equal(2, data.Profile.References["image watermark"].Count);
            Assert.Equal(data.Stored[0].Id, added.ObjectPreset.Id);
            // The added object's layout is placed above the existing object's ZIndex of 5.
            Assert.Equal(10, ((LayoutsPreset)added.Layout).ZIndex);
            // The stored preset's VendorName is passed on as the predefined selection.
            Assert.Equal("stored", data.Predefined);

            // Undo removes both the profile reference and the object.
            model.Undo();

            Assert.Single(data.Profile.References["image watermark"]);
            Assert.Single(model.Objects);
        }

        [Fact]
        public void PlacingAnObjectRaisesPreModifyAndUndoRestoresTheOldPlace()
        {
            LayoutsPreset layout = Layout();
            LayoutModel model = Model(new TestEditorData(), layout);
            int modified = 0;
            model.Modifying += semantic => modified++;

            // Setting the offset the default already has changes nothing: Update returns false and
            // raises no Modifying.
            Assert.False(model.Update(model.Objects[0], v => v.Left.Offset = 0));
            Assert.True(model.Update(model.Objects[0], v => v.Left.Offset = 10000));

            Assert.Equal(1, modified);
            Assert.Equal(10000, layout.LeftAnchor.Offset);
            // The layout's matrix is recomputed with the update: 10 mm becomes 37.7953 pixels.
            Assert.Equal(37.7953, layout.ScaleValues[4]);

            model.Undo();

            Assert.Equal(0, layout.LeftAnchor.Offset);
            // Undo restores both the preset's anchor and the object's own Values.
            Assert.Equal(0, model.Objects[0].Values.Left.Offset);
        }
    }
}
