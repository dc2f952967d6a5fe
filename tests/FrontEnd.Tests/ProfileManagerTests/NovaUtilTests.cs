using System;
using System.Collections.ObjectModel;
using System.Linq;
using CTLUtil;
using Microsoft.Win32;
using ProfileManager;
using ServiceClient.WAFService;
using Stubs.ProfileService;
using WAFramework;
using Xunit;
using Preset = WAFramework.Preset;

namespace FrontEnd.Tests.ProfileManagerTests
{
    public class NovaProfilePreset : Preset
    {
        public NovaProfilePreset() { }
        public NovaProfilePreset(NovaProfilePreset other) : base(other) { }
        public bool EnableMerge { get; set; }
    }

    public class SaveOptionsPreset : Preset
    {
        public SaveOptionsPreset() { }
        public SaveOptionsPreset(SaveOptionsPreset other) : base(other) { }
        public string Folder { get; set; }
        public override void Default() { base.Default(); Folder = "Documents"; }
    }

    public class LinksPreset : Preset
    {
        public LinksPreset() { }
        public LinksPreset(LinksPreset other) : base(other) { }
    }

    public class BordersPreset : Preset
    {
        public BordersPreset() { }
        public BordersPreset(BordersPreset other) : base(other) { }
        public double BorderWidth { get; set; }
        public override void Default() { base.Default(); BorderWidth = 1; }
    }

    public class GeneratePDFPreset : Preset
    {
        public GeneratePDFPreset() { }
        public GeneratePDFPreset(GeneratePDFPreset other) : base(other) { }
    }

    public class ActionPreset : Preset
    {
        public ActionPreset() { }
        public ActionPreset(ActionPreset other) : base(other) { }
        public int ExecutionIndex { get; set; }
    }

    public class TextWatermarksPreset : Preset
    {
        public TextWatermarksPreset() { }
        public TextWatermarksPreset(TextWatermarksPreset other) : base(other) { }
        public string WatermarkText { get; set; }
    }

    public class LayoutsPreset : Preset
    {
        public LayoutsPreset() { }
        public LayoutsPreset(LayoutsPreset other) : base(other) { }
        public double Rotation { get; set; }
    }

    /// <summary>The profile service stand-in, and NovaUtil set up on it as the profile manager's start does.</summary>
    public sealed class ProfileServiceFixture : IDisposable
    {
        public readonly ProfileServiceStandIn Service = new ProfileServiceStandIn();

        public ProfileServiceFixture()
        {
            int port = TestEnvironment.FreePort();
            Service.Start(port);
            NovaUtil.Instance.Client = new WAFServiceContractClient("BasicHttpBinding_WAFServiceContract", "http://localhost:" + port + "/novaPDF8Service/Soap");
            NovaUtil.Instance.Register("profile", typeof(NovaProfilePreset), null);
            NovaUtil.Instance.Register("save option", typeof(SaveOptionsPreset), null);
            NovaUtil.Instance.Register("link", typeof(LinksPreset), null);
            NovaUtil.Instance.Register("border", typeof(BordersPreset), null);
            NovaUtil.Instance.Register("generate PDF", typeof(GeneratePDFPreset), null);
            NovaUtil.Instance.Register("action", typeof(ActionPreset), null);
            NovaUtil.Instance.Register("text watermark", typeof(TextWatermarksPreset), null);
            NovaUtil.Instance.Register("layout", typeof(LayoutsPreset), null);
        }

        public void Dispose()
        {
            Service.Dispose();
        }
    }

    public class NovaUtilTests : IClassFixture<ProfileServiceFixture>
    {
        private static Guid Component(Type presetType)
        {
            return NovaUtil.Instance.Entries.Single(e => e.PresetType == presetType).Guid;
        }

        private static NovaProfilePreset NewProfile(string oem, string name)
        {
            NovaUtil.Instance.OemID = oem;
            NovaProfilePreset profile = (NovaProfilePreset)NovaUtil.CreateNewDefaultBasedPreset(NovaUtil.ProfileComponent);
            profile.Metadata.Name = name;
            return profile;
        }

        [Fact]
        public void SavedProfileTreeLoadsBackAndCopiesGetOwnCustomParts()
        {
            NovaProfilePreset profile = NewProfile("oemTree", "Mine");
            Preset vendorSaveOptions = profile.References["save option"][0];
            profile.EnableMerge = true;
            profile.References["save option"][0] = new SaveOptionsPreset { Folder = @"C:\Out", IsTemporary = true };
            NovaUtil.Instance.SavePreset(profile, true);

            NovaProfilePreset loaded = (NovaProfilePreset)NovaUtil.Instance.LoadPreset(profile.Id, false);
            Assert.True(loaded.EnableMerge);
            Assert.True(loaded.IsPrivate);
            Assert.Equal(PresetCreator.User, loaded.Creator);
            Assert.Equal(@"C:\Out", ((SaveOptionsPreset)loaded.References["save option"][0]).Folder);
            Assert.Equal(1, ((BordersPreset)loaded.References["link"][0].References["border"][0]).BorderWidth);
            Assert.IsType<ActionPreset>(loaded.References["generate PDF"][0].References["action"][0]);

            Collection<Preset> saveOptions = new Collection<Preset>();
            NovaUtil.RefreshPresetCollection(saveOptions, Component(typeof(SaveOptionsPreset)), false);
            Assert.Equal(new[] { vendorSaveOptions.Id }, saveOptions.Select(p => p.Id));
            Collection<Preset> profiles = new Collection<Preset>();
            NovaUtil.RefreshPresetCollection(profiles, NovaUtil.ProfileComponent, false);
            Assert.Equal(2, profiles.Count);

            Preset copy = NovaUtil.Instance.LoadPreset(profile.Id, true);
            Assert.NotEqual(profile.Id, copy.Id);
            Assert.NotEqual(loaded.References["save option"][0].Id, copy.References["save option"][0].Id);
            Assert.Equal(loaded.References["link"][0].Id, copy.References["link"][0].Id);
        }

        // The layout editor adds an object as a new preset of "profile/<kind>" placed by a new "profile/<kind>/layout".
        [Fact]
        public void ContextualPresetsAreNewOnesOfThisUserAndOnlyTheLayoutIsTemporary()
        {
            NovaUtil.Instance.OemID = "oemContext";
            Preset watermark = NovaUtil.CreateNewContextualPreset("profile/text watermark");
            Preset layout = NovaUtil.CreateNewContextualPreset("profile/text watermark/layout");
            Preset again = NovaUtil.CreateNewContextualPreset("profile/text watermark/layout");

            Assert.IsType<TextWatermarksPreset>(watermark);
            Assert.False(watermark.IsTemporary || watermark.IsDefault);
            Assert.IsType<LayoutsPreset>(watermark.References["layout"][0]);
            Assert.IsType<LayoutsPreset>(layout);
            Assert.True(layout.IsTemporary);
            Assert.Equal(PresetCreator.User, layout.Creator);
            Assert.NotEqual(layout.Id, again.Id);
            Preset vendorDefault = NovaUtil.GetDefaultPresetByComponent(watermark.Component);
            Assert.NotEqual(vendorDefault.Id, watermark.Id);
            Assert.Equal("TextWatermarks", vendorDefault.Metadata.Name);
        }

        [Fact]
        public void RemovedPresetIsReplacedWhereItWasUsed()
        {
            NovaProfilePreset profile = NewProfile("oemRemove", "Profile");
            SaveOptionsPreset first = new SaveOptionsPreset { Folder = "A", IsPrivate = true };
            SaveOptionsPreset second = new SaveOptionsPreset { Folder = "B", IsPrivate = true };
            NovaUtil.Instance.SavePreset(first, false);
            NovaUtil.Instance.SavePreset(second, false);
            profile.References["save option"][0] = first;
            NovaUtil.Instance.SavePreset(profile, true);
            Assert.True(NovaUtil.IsPresetUsed(first.Id));
            Assert.False(NovaUtil.IsPresetUsed(second.Id));
            Assert.False(NovaUtil.IsPresetUsedByPublicProfile(first.Id));

            NovaUtil.RemoveAndReplacePreset(first.Id, second.Id);

            Assert.Null(NovaUtil.Instance.GetPreset(first.Id));
            Preset replaced = NovaUtil.Instance.GetPreset(profile.Id);
            Assert.Equal("B", ((SaveOptionsPreset)replaced.References["save option"][0]).Folder);
            replaced.IsPrivate = false;
            NovaUtil.Instance.SavePreset(replaced, false);
            Assert.True(NovaUtil.IsPresetUsedByPublicProfile(second.Id));

            NovaUtil.RemovePreset(second.Id);
            Preset reloaded = NovaUtil.Instance.GetPreset(profile.Id);
            Assert.False(reloaded.References.ContainsKey("save option"));
            Assert.True(reloaded.References.ContainsKey("link"));
        }

        [Fact]
        public void ActiveProfilesOfThePrinter()
        {
            NovaProfilePreset profile = NewProfile("oemActive", "Active");
            NovaUtil.Instance.SavePreset(profile, true);
            NovaUtil.Instance.PrinterName = @"\\server\Nova PDF";
            NovaUtil.ReplaceLocalActiveProfile("{" + profile.Id + "}");
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Prilaria\novaPDF 8\oemActive\,,server,Nova PDF"))
            {
                Assert.Equal("{" + profile.Id + "}", key.GetValue("ActiveProfileGUID"));
            }

            Assert.Null(NovaUtil.GetPrintersWhereActiveProfile(profile.Id.ToString()));
            NovaUtil.UpdatePrintersPublicActiveProfile(new Collection<string> { "P1", "P2" }, profile.Id.ToString());
            Assert.Equal(new[] { "P1", "P2" }, NovaUtil.GetPrintersWhereActiveProfile(profile.Id.ToString()));
            Assert.Equal(profile.Id.ToString(), NovaUtil.GetPrinterActiveProfileData("P1").ActiveProfile);
            Assert.Null(NovaUtil.GetPrinterActiveProfileData("P3"));

            NovaUtil.RemoveAndReplacePreset(profile.Id, profile.Id);
            Assert.Null(NovaUtil.GetPrintersWhereActiveProfile(profile.Id.ToString()));
            Assert.Null(NovaUtil.GetPrinterActiveProfileData("P1").ActiveProfile);
        }

        [Fact]
        public void ResetsRemoveTheUsersPresetsAndThenAllButTheVendors()
        {
            NovaProfilePreset mine = NewProfile("oemReset", "Mine");
            SaveOptionsPreset shared = new SaveOptionsPreset { Folder = "Shared" };
            mine.References["save option"][0] = shared;
            NovaUtil.Instance.SavePreset(mine, true);
            Assert.Equal(string.Empty, NovaUtil.GetPresetsUsedByOtherUsers());

            NovaProfilePreset theirs = NewProfile("oemReset", "Theirs");
            theirs.References["save option"][0] = shared;
            NovaUtil.Instance.SavePresetOldDateTime(theirs, null, new User { Id = Guid.NewGuid(), Name = "other", Domain = "D" }, true, DateTime.Now);
            Assert.Equal("other", NovaUtil.GetPresetsUsedByOtherUsers());

            NovaUtil.ResetDefaults("other");

            Assert.Null(NovaUtil.Instance.GetPreset(mine.Id));
            Assert.Null(NovaUtil.Instance.GetPreset(shared.Id));
            Preset defaultSaveOptions = NovaUtil.GetDefaultPresetByComponent(Component(typeof(SaveOptionsPreset)));
            Assert.Equal(defaultSaveOptions.Id, NovaUtil.Instance.GetPreset(theirs.Id).References["save option"][0].Id);
            Assert.Null(NovaUtil.GetPresetsUsedByOtherUsers());

            NovaUtil.ResetFactory();
            Collection<Preset> profiles = new Collection<Preset>();
            NovaUtil.RefreshPresetCollection(profiles, NovaUtil.ProfileComponent, false);
            Assert.Equal(PresetCreator.Vendor, profiles.Single().Creator);
        }

        [Fact]
        public void AdminPasswordChangesOnlyWithTheOldOne()
        {
            NovaUtil.Instance.OemID = "oemPassword";
            Assert.True(NovaUtil.SetAdminPassword(string.Empty, "secret"));
            Assert.True(NovaUtil.CheckPassword("secret"));
            Assert.False(NovaUtil.CheckPassword("Secret"));
            Assert.False(NovaUtil.SetAdminPassword("wrong", "other"));
            Assert.True(NovaUtil.SetAdminPassword("secret", "other"));
        }

        [Fact]
        public void RestrictionsHideComponentsByPathOrName()
        {
            NovaUtil.Instance.OemID = "oemRestrict";
            ContentType actions = new ContentType { Name = "management actions" };
            actions.ContentNode.Add(new ContentType { Name = "delete", Hidden = true });
            ContentType profile = new ContentType { Name = "profile" };
            profile.ContentNode.Add(new ContentType { Name = "save option", Disabled = true });
            profile.ContentNode.Add(new ContentType { Name = "link", Hidden = true });
            NovaUtil.Instance.Restrictions = new ContentType();
            NovaUtil.Instance.Restrictions.ContentNode.Add(actions);
            NovaUtil.Instance.Restrictions.ContentNode.Add(profile);
            try
            {
                Assert.True(NovaUtil.Instance.GetSemanticNode("management actions/delete").Hidden);
                Assert.False(NovaUtil.Instance.GetSemanticNode("management actions/new").Hidden);
                Assert.True(NovaUtil.Instance.GetSemanticNode("profile/save option").Disabled);
                Assert.True(NovaUtil.Instance.GetSemanticNode("save option").Disabled);

                Assert.Equal(CheckStateResult.None, NovaUtil.CheckState(Component(typeof(LinksPreset))));
                Assert.Equal(CheckStateResult.New, NovaUtil.CheckState(Component(typeof(SaveOptionsPreset))));
                NovaUtil.GetDefaultPresetByComponent(Component(typeof(SaveOptionsPreset)));
                Assert.Equal(CheckStateResult.Existing, NovaUtil.CheckState(Component(typeof(SaveOptionsPreset))));
            }
            finally
            {
                NovaUtil.Instance.Restrictions = new ContentType();
            }
        }
    }
}
