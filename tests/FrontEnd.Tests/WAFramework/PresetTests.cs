using System;
using System.Xml.Linq;
using NovaPDFUtils;
using WAFramework;
using Xunit;

namespace FrontEnd.Tests.WAFrameworkTests
{
    public class SamplePreset : Preset
    {
        public SamplePreset()
        {
        }

        public SamplePreset(SamplePreset other)
            : base(other)
        {
        }

        public string Folder { get; set; }
        public int Level { get; set; }
        public NovaUtil.LocationType Location { get; set; }
    }

    public class PresetTests
    {
        private static SamplePreset Sample()
        {
            SamplePreset preset = new SamplePreset { Folder = @"C:\Out", Level = 7, Location = NovaUtil.LocationType.IsServer, Creator = PresetCreator.VENDOR, IsPrivate = true };
            preset.Metadata.Name = "Sample";
            preset.AddReference("action", new SamplePreset { Level = 1 });
            return preset;
        }

        [Fact]
        public void TypedPresetSerializesToServiceXmlAndBack()
        {
            SamplePreset preset = Sample();

            string xml = preset.Serialize();
            XElement root = XElement.Parse(xml);
            Assert.Equal("SamplePreset", root.Name.LocalName);
            Assert.Equal(@"C:\Out", (string)root.Element("Folder"));
            Assert.Equal("Vendor", (string)root.Element("Creator"));
            Assert.Equal("Server", (string)root.Element("Location"));
            Assert.Equal(preset.Id.ToString("D"), (string)root.Element("Id"));
            Assert.Equal("Sample", (string)root.Element("Metadata").Element("Name"));
            Assert.Null(root.Element("References"));

            SamplePreset back = (SamplePreset)Preset.Deserialize(xml, typeof(SamplePreset));
            Assert.Equal(preset.Id, back.Id);
            Assert.Equal(7, back.Level);
            Assert.Equal(NovaUtil.LocationType.Server, back.Location);
            Assert.Equal(PresetCreator.Vendor, back.Creator);
            Assert.True(back.IsPrivate);
            Assert.Equal("Sample", back.Metadata.Name);
            Assert.Empty(back.References);
        }
    }
}
