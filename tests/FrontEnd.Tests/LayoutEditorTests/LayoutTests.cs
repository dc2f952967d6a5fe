using System;
using System.Collections.ObjectModel;
using System.Linq;
using LayoutEditor;
using WAFramework;
using Xunit;

namespace FrontEnd.Tests.LayoutEditorTests
{
    public class TestAnchor
    {
        public bool IsUsed { get; set; }
        public double Offset { get; set; }
        public bool UsedPercentage { get; set; }
    }

    /// <summary>A layout preset with the fields the tests look at, serialized as the typed one is.</summary>
    public class LayoutsPreset : Preset
    {
        public LayoutsPreset()
        {
            LeftAnchor = new TestAnchor { IsUsed = true };
            TopAnchor = new TestAnchor { IsUsed = true };
            FormWidth = 210000;
            FormHeight = 297000;
            OriginalWidth = 50000;
            OriginalHeight = 30000;
            ScaleValues = new double[6];
        }

        public TestAnchor LeftAnchor { get; set; }
        public TestAnchor TopAnchor { get; set; }
        public double Width { get; set; }
        public double FormWidth { get; set; }
        public double FormHeight { get; set; }
        public double OriginalWidth { get; set; }
        public double OriginalHeight { get; set; }
        public int ZIndex { get; set; }
        public double[] ScaleValues { get; set; }
    }

    public class TestEditorData : ILayoutEditorData
    {
        public Preset Profile = new Preset();
        public Collection<Preset> Stored = new Collection<Preset>();
        public string Predefined;

        public Preset GetCurrentProfile() { return Profile; }
        public Collection<Preset> GetPresetsForComponent(Guid guid) { return Stored; }
        public void SendObjectRequest(Guid component, Preset preset, bool createNew, string semanticPath) { }
        public Preset RequestNewContextualPreset(string semanticPath) { return semanticPath.EndsWith("/layout") ? new LayoutsPreset() : new Preset(); }
        public Preset LoadPresetById(Guid id) { return new Preset { Id = id, Creator = PresetCreator.System, VendorName = "stored" }; }
        public void SetPredefinedSelectedValue(string value) { Predefined = value; }
    }

    public class LayoutTests
    {
        private const string Image = "<LayoutsPreset><Rotation>{0}</Rotation><LeftAnchor><IsUsed>{1}</IsUsed><Offset>10000</Offset><UsedPercentage>false</UsedPercentage></LeftAnchor>"
            + "<RightAnchor><IsUsed>true</IsUsed><Offset>{2}</Offset><UsedPercentage>false</UsedPercentage></RightAnchor>"
            + "<BottomAnchor><IsUsed>true</IsUsed><Offset>10</Offset><UsedPercentage>true</UsedPercentage></BottomAnchor>"
            + "<UseAspectRatio>true</UseAspectRatio><FormWidth>210000</FormWidth><FormHeight>297000</FormHeight><OriginalWidth>50000</OriginalWidth><OriginalHeight>30000</OriginalHeight></LayoutsPreset>";

        private static LayoutValues Computed(string xml)
        {
            LayoutValues values = LayoutValues.Read(xml);
            values.Compute(LayoutObjectKind.ImageWatermark);
            return LayoutValues.Read(values.Write(xml));
        }

        [Fact]
        public void LeftAndRightAnchorsStretchTheWidthAndKeepTheAspectRatio()
        {
            LayoutValues v = Computed(string.Format(Image, 0, "true", 21000));

            Assert.Equal(0.8524, v.Width, 4);
            Assert.Equal(3.58, v.ScaleValues[0], 2);
            Assert.Equal(v.ScaleValues[0], v.ScaleValues[3], 4);
            Assert.Equal(37.7953, v.ScaleValues[4], 4);
        }

        [Fact]
        public void RotatedObjectFillsTheBoxItsAnchorsGive()
        {
            // turned by 90 degrees, the 50 x 30 mm image stands 30 mm wide and 50 mm high, its right
            // side 10 mm and its bottom 10 % of the page height from the page's edges
            double[] m = Computed(string.Format(Image, Math.PI / 2, "false", 10000)).ScaleValues;
            double w = 50 * 96 / 25.4, h = 30 * 96 / 25.4, mm = 96 / 25.4, m12 = -m[1]; // stored as |M12|; a turn by +90 degrees makes it -1
            double[] xs = new[] { 0, w }.SelectMany(x => new[] { 0, h }.Select(y => x * m[0] + y * m[2] + m[4])).ToArray();
            double[] ys = new[] { 0, w }.SelectMany(x => new[] { 0, h }.Select(y => x * m12 + y * m[3] + m[5])).ToArray();

            Assert.Equal(170 * mm, xs.Min(), 2);
            Assert.Equal(200 * mm, xs.Max(), 2);
            Assert.Equal(217.3 * mm, ys.Min(), 2);
            Assert.Equal(267.3 * mm, ys.Max(), 2);
        }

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
        public void SaveTransformsWritesThePositionIntoTheLayoutPreset()
        {
            LayoutsPreset layout = new LayoutsPreset();
            layout.LeftAnchor.Offset = 10000;
            layout.TopAnchor.Offset = 20000;
            LayoutModel model = Model(new TestEditorData(), layout);

            model.SaveTransforms();

            Assert.Equal(0.2381, layout.Width, 4);
            Assert.Equal(new[] { 1, 0, 0, 1, 37.7953, 75.5906 }, layout.ScaleValues);
        }

        [Fact]
        public void AddedObjectGetsItsOwnLayoutOnTopAndUndoTakesItBack()
        {
            TestEditorData data = new TestEditorData();
            LayoutModel model = Model(data, new LayoutsPreset { ZIndex = 5 });
            data.Stored.Add(new Preset { Creator = PresetCreator.System, VendorName = "stored" });
            string modified = null;
            model.Modifying += semantic => modified = semantic + ":" + data.Profile.References["image watermark"].Count;

            LayoutObject added = model.Add("image watermark", data.Stored[0]);

            Assert.Equal("image watermark:1", modified);
            Assert.Equal(2, data.Profile.References["image watermark"].Count);
            Assert.Equal(data.Stored[0].Id, added.ObjectPreset.Id);
            Assert.Equal(10, ((LayoutsPreset)added.Layout).ZIndex);
            Assert.Equal("stored", data.Predefined);

            model.Undo();

            Assert.Single(data.Profile.References["image watermark"]);
            Assert.Single(model.Objects);
        }

        [Fact]
        public void PlacingAnObjectRaisesPreModifyAndUndoRestoresTheOldPlace()
        {
            LayoutsPreset layout = new LayoutsPreset();
            LayoutModel model = Model(new TestEditorData(), layout);
            int modified = 0;
            model.Modifying += semantic => modified++;

            Assert.False(model.Update(model.Objects[0], v => v.Left.Offset = 0));
            Assert.True(model.Update(model.Objects[0], v => v.Left.Offset = 10000));

            Assert.Equal(1, modified);
            Assert.Equal(10000, layout.LeftAnchor.Offset);
            Assert.Equal(37.7953, layout.ScaleValues[4]);

            model.Undo();

            Assert.Equal(0, layout.LeftAnchor.Offset);
            Assert.Equal(0, model.Objects[0].Values.Left.Offset);
        }
    }
}
