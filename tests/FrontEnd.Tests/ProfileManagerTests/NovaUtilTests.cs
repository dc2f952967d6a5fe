/*
 * Runs NovaUtil against a profile service hosted on a free local port. The class fixture sets
 * NovaUtil's client and registers each component with its preset type, and every test then shares
 * the NovaUtil.Instance singleton. Each test sets OemID before anything else, giving it its own
 * OEM and database. The tests cover saving and loading profile trees, copies, contextual presets,
 * the active-profile registry value, and an export and import round trip driven through raw client
 * calls.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using Ops;
using NovaPDFComponent.ActionComponentNamespace;
using NovaPDFComponent.BordersComponentNamespace;
using NovaPDFComponent.GeneratePDFComponent;
using NovaPDFComponent.LayoutComponentNamespace;
using NovaPDFComponent.LinksComponentNamespace;
using NovaPDFComponent.NovaProfileComponentNamespace;
using NovaPDFComponent.SaveOptionsComponentNamespace;
using NovaPDFComponent.TextWatermarksComponentNamespace;
using ProfileManager;
using ServiceClient.WAFService;
using Stubs.ProfileService;
using WAFramework;
using Xunit;
using Preset = WAFramework.Preset;
using StoredPreset = ServiceClient.WAFService.Preset;

namespace FrontEnd.Tests.ProfileManagerTests
{
    /// <summary>The profile service stand-in, and NovaUtil set up on it as the profile manager's start does.</summary>
    public sealed class ProfileServiceFixture : IDisposable
    {
        public readonly ProfileServiceStandIn Service = new ProfileServiceStandIn();

        public ProfileServiceFixture()
        {
            // FreePort returns a loopback port that was free a moment before; the client endpoint
            // is built from the service address once the service has started.
            int port = TestEnvironment.FreePort();
            Service.Start(port);
            NovaUtil.Instance.Client = new WAFServiceContractClient("BasicHttpBinding_WAFServiceContract", Service.Address);
            // The names given here are the keys later used in References, such as "save option",
            // "link" and "border". "layout" is registered with no component type.
            NovaUtil.Instance.Register("profile", typeof(NovaProfilePreset), typeof(NovaProfileComponent));
            NovaUtil.Instance.Register("save option", typeof(SaveOptionsPreset), typeof(SaveOptionsComponent));
            NovaUtil.Instance.Register("link", typeof(LinksPreset), typeof(LinksComponent));
            NovaUtil.Instance.Register("border", typeof(BordersPreset), typeof(BordersComponent));
            NovaUtil.Instance.Register("layout", typeof(LayoutsPreset), null);
            // The class is fully qualified because it shares its name with its namespace.
            NovaUtil.Instance.Register("generate PDF", typeof(GeneratePDFPreset), typeof(NovaPDFComponent.GeneratePDFComponent.GeneratePDFComponent));
            NovaUtil.Instance.Register("action", typeof(ActionPreset), typeof(ActionComponent));
            NovaUtil.Instance.Register("text watermark", typeof(TextWatermarksPreset), typeof(TextWatermarksComponent));
        }

        public void Dispose()
        {
            Service.Dispose();
        }
    }

    public class NovaUtilTests : IClassFixture<ProfileServiceFixture>
    {
        /// <summary>
        /// Export and Import below make their raw service calls through this client.
        /// </summary>
        private static WAFServiceContract Client => NovaUtil.Instance.Client;

        private static Guid Component(Type presetType)
        {
            // Single throws unless exactly one registered entry has this preset type, so each type
            // may be registered only once in the fixture.
            return NovaUtil.Instance.Entries.Single(e => e.PresetType == presetType).Guid;
        }

        private static NovaProfilePreset NewProfile(string oem, string name)
        {
            // OemID is set before creating the profile, so the default the new profile is based on
            // is taken from this OEM.
            NovaUtil.Instance.OemID = oem;
            NovaProfilePreset profile = (NovaProfilePreset)NovaUtil.CreateNewDefaultBasedPreset(NovaUtil.ProfileComponent);
            profile.Metadata.Name = name;
            return profile;
        }

        [Fact]
        public void SavedProfileTreeLoadsBackAndCopiesGetOwnCustomParts()
        {
            NovaProfilePreset profile = NewProfile("oemTree", "Mine");
            // The vendor's save option is kept so the test can check later that it is still the
            // only listed save option.
            Preset vendorSaveOptions = profile.References["save option"][0];
            profile.EnableMerge = true;
            // A new temporary save option replaces the profile's reference. It is expected to be
            // stored as a part of this profile only, not as a listed save option.
            profile.References["save option"][0] = new SaveOptionsPreset { SelectedFolder = @"C:\Out", IsTemporary = true };
            // After saving with true, the profile is expected to load back private and with User
            // as its creator.
            NovaUtil.Instance.SavePreset(profile, true);

            NovaProfilePreset loaded = (NovaProfilePreset)NovaUtil.Instance.LoadPreset(profile.Id, false);
            Assert.True(loaded.EnableMerge);
            Assert.True(loaded.IsPrivate);
            Assert.Equal(PresetCreator.User, loaded.Creator);
            Assert.Equal(@"C:\Out", ((SaveOptionsPreset)loaded.References["save option"][0]).SelectedFolder);
            // Nested references load as well: the link's border, two levels down, has width 1, and
            // "generate PDF" holds an action.
            Assert.Equal(1, ((BordersPreset)loaded.References["link"][0].References["border"][0]).BorderWidth);
            Assert.IsType<ActionPreset>(loaded.References["generate PDF"][0].References["action"][0]);

            Collection<Preset> saveOptions = new Collection<Preset>();
            NovaUtil.RefreshPresetCollection(saveOptions, Component(typeof(SaveOptionsPreset)), false);
            // The temporary save option saved with the profile is not listed; only the vendor save
            // option's id comes back.
            Assert.Equal(new[] { vendorSaveOptions.Id }, saveOptions.Select(p => p.Id));
            Collection<Preset> profiles = new Collection<Preset>();
            NovaUtil.RefreshPresetCollection(profiles, NovaUtil.ProfileComponent, false);
            // Only this OEM's profiles are collected, so profiles saved by other tests under other
            // OEMs do not change the count.
            Assert.Equal(2, profiles.Count);

            // Loading with true gives a copy. The profile and its own save option get new ids,
            // while the shared link keeps its id.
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
            // "profile/text watermark" yields a new watermark preset whose layout reference is
            // already filled.
            Preset watermark = NovaUtil.CreateNewContextualPreset("profile/text watermark");
            Preset layout = NovaUtil.CreateNewContextualPreset("profile/text watermark/layout");
            // Asking twice for the same layout path gives two separate presets with different ids.
            Preset again = NovaUtil.CreateNewContextualPreset("profile/text watermark/layout");

            Assert.IsType<TextWatermarksPreset>(watermark);
            Assert.False(watermark.IsTemporary || watermark.IsDefault);
            Assert.IsType<LayoutsPreset>(watermark.References["layout"][0]);
            Assert.IsType<LayoutsPreset>(layout);
            Assert.True(layout.IsTemporary);
            Assert.Equal(PresetCreator.User, layout.Creator);
            Assert.NotEqual(layout.Id, again.Id);
            // The vendor default of the same component stays a separate preset, named
            // "TextWatermarks".
            Preset vendorDefault = NovaUtil.GetDefaultPresetByComponent(watermark.Component);
            Assert.NotEqual(vendorDefault.Id, watermark.Id);
            Assert.Equal("TextWatermarks", vendorDefault.Metadata.Name);
        }

        [Fact]
        public void ActiveProfileOfThePrinterIsKeptForTheUser()
        {
            NovaUtil.Instance.OemID = "oemActive";
            NovaUtil.Instance.PrinterName = @"\\server\Office printer";
            NovaUtil.ReplaceLocalActiveProfile("{42}");
            // The printer name's backslashes become commas in the key name: @"\\server\Office
            // printer" gives ",,server,Office printer" under the OEM key.
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\" + Constants.COMPANY + @"\" + UtilOps.PRODUCT + @" 8\oemActive\,,server,Office printer"))
            {
                Assert.Equal("{42}", key.GetValue("ActiveProfileGUID"));
            }
        }

        // Export and import as ExportProfilesWindow and ImportProfilesWindow call the service (every box
        // checked, every row imported, a file of version 8, Yes to overwriting).
        [Fact]
        public void ExportedProfilesImportBackAfterAFactoryResetAndIntoAnotherOem()
        {
            NovaProfilePreset first = NewProfile("oemExport", "First");
            first.EnableMerge = true;
            NovaUtil.Instance.SavePreset(first, true);
            // The folder preset is saved separately with false, so the second profile refers to an
            // existing preset rather than a part of its own.
            SaveOptionsPreset folder = (SaveOptionsPreset)NovaUtil.CreateNewDefaultBasedPreset(Component(typeof(SaveOptionsPreset)));
            folder.SelectedFolder = @"C:\Out";
            NovaUtil.Instance.SavePreset(folder, false);
            NovaProfilePreset second = NewProfile("oemExport", "Second");
            second.References["save option"][0] = folder;
            NovaUtil.Instance.SavePreset(second, true);

            // The OEM database lives under common application data, in the company and product "
            // 8" folders: for this test, ...\oemExport\oemExport.db.
            string database = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\" + Constants.COMPANY + @"\" + UtilOps.PRODUCT + @" 8\oemExport\oemExport.db";
            // The window copies the database file; the stand-in's copy holds none of its data.
            string file = Path.Combine(TestEnvironment.Root, "profiles.nvd");
            // The export file starts empty. The two calls below then reset it to a factory
            // database and remove its licensing data before anything is written into it.
            File.WriteAllText(file, "");
            Client.ResetFactoryCustomPath(file);
            Client.RemoveLicensingDataCustomPath(file);
            // Public profiles and public presets are exported first, each as a whole tree together
            // with its owner.
            foreach (StoredPreset preset in Client.GetAllPublicProfilesCustomPath(database).Concat(Client.GetAllPublicPresetsCustomPath(database)))
                Export(preset, database, file);
            // Then, for each user, private presets are exported. Any non-private preset found
            // inside a private tree is exported as a tree of its own as well.
            foreach (User user in Client.GetAllUsers(database))
                foreach (StoredPreset preset in Client.GetAllPrivatePresetsCustomPath(database, user.Id))
                    foreach (StoredPreset shared in Export(preset, database, file).Presets.Where(p => !p.IsPrivate))
                        Export(shared, database, file);
            // The factory reset empties oemExport, so the loads that follow can only succeed
            // through the import.
            NovaUtil.ResetFactory();
            Import(file);

            NovaProfilePreset loaded = (NovaProfilePreset)NovaUtil.Instance.LoadPreset(first.Id, false);
            Assert.Equal("First", loaded.Metadata.Name);
            // The profile's "generate PDF" part is expected to come back private, together with
            // the merge flag.
            Assert.True(loaded.EnableMerge && loaded.References["generate PDF"][0].IsPrivate);
            Preset loadedSecond = NovaUtil.Instance.LoadPreset(second.Id, false);
            Assert.Equal("Second", loadedSecond.Metadata.Name);
            Assert.Equal(@"C:\Out", ((SaveOptionsPreset)loadedSecond.References["save option"][0]).SelectedFolder);

            NovaUtil.Instance.OemID = "oemImport";
            // The returned default is discarded. Import starts by loading this OEM's default
            // profile by type, so oemImport needs one to be obtainable.
            NovaUtil.GetDefaultPresetByComponent(NovaUtil.ProfileComponent);
            Import(file);
            Collection<Preset> profiles = new Collection<Preset>();
            NovaUtil.RefreshPresetCollection(profiles, NovaUtil.ProfileComponent, false);
            // The count is expected to be First and Second plus one more profile for oemImport.
            Assert.Equal(3, profiles.Count);
            Assert.Contains(profiles, p => p.Id == second.Id && ((SaveOptionsPreset)p.References["save option"][0]).SelectedFolder == @"C:\Out");
        }

        /// <summary>
        /// Loads one tree from the database and sets its user from the owner lookup. When there is
        /// no owner, a vendor preset gets a fixed vendor user and any other preset keeps the tree's
        /// user. The tree is then written into the file and returned, so the caller can follow its
        /// presets.
        /// </summary>
        private static PresetTreeData Export(StoredPreset preset, string database, string file)
        {
            PresetTreeData tree = Client.LoadPresetTreeCustomPath(preset.Id, database);
            tree.User = Client.GetUserCustomPath(preset.Owner, database) ?? (preset.IsVendor ? new User { Domain = Constants.COMPANY, Name = "Vendor", Id = Guid.Parse("E631AA7DD6BB489C8F25CFDB1B4FD367") } : tree.User);
            Client.SavePresetTreeCustomPath(tree, file);
            return tree;
        }

        /// <summary>
        /// Follows the import window's steps. The mapping "modified" lives across all rows, so a
        /// vendor preset met in several trees gets a single new id, and the links are updated once
        /// after the last row.
        /// </summary>
        private static void Import(string file)
        {
            string oem = NovaUtil.Instance.OemID;
            Preset defaultProfile = NovaUtil.Instance.LoadPreset(Client.GetDefaultPresetByTypeGuid(NovaUtil.ProfileComponent, oem).Id, false);
            Dictionary<Guid, Guid> modified = new Dictionary<Guid, Guid>();
            // Rows come in this order: public profiles, public presets, then private presets
            // queried with an empty user id.
            foreach (StoredPreset row in Client.GetAllPublicProfilesCustomPath(file).Concat(Client.GetAllPublicPresetsCustomPath(file)).Concat(Client.GetAllPrivatePresetsCustomPath(file, Guid.Empty)))
            {
                User owner = Client.GetUserCustomPath(row.Owner, file);
                User user = new User { Domain = owner.Domain, Name = owner.Name, Id = owner.Id };
                // A vendor row is skipped if it is not a profile, or if this OEM already has the
                // preset with the same last save date as in the file.
                if (row.IsVendor && (!row.IsProfile || (Client.GetPreset(row.Id, oem) != null && Client.GetLastSaveDate(row.Id, oem) == Client.GetLastSaveDateCustomPath(row.Id, file))))
                    continue;
                PresetTreeData tree = Client.LoadPresetTreeCustomPath(row.Id, file);
                tree.User = user;
                // Only for a vendor row is each vendor preset in its tree turned into a user
                // preset. It gets a new id, its id text in Data is replaced (in "D" form, with
                // hyphens), and every link to it is pointed at the new id.
                foreach (StoredPreset vendor in tree.Presets.Where(p => row.IsVendor && p.IsVendor))
                {
                    Guid old = vendor.Id;
                    vendor.IsVendor = false;
                    vendor.Id = modified.ContainsKey(old) ? modified[old] : (modified[old] = Guid.NewGuid());
                    vendor.Data = vendor.Data.Replace(old.ToString("D"), vendor.Id.ToString("D"));
                    foreach (Link link in tree.Links)
                    {
                        link.ParentId = link.ParentId == old ? vendor.Id : link.ParentId;
                        link.ChildId = link.ChildId == old ? vendor.Id : link.ChildId;
                    }
                }
                // Any vendor preset still left is dropped unless its data holds a ContentPreset or
                // a LayoutsPreset, so the target OEM keeps its own vendor presets.
                tree.Presets = new Collection<StoredPreset>(tree.Presets.Where(p => !p.IsVendor || p.Data.Contains("<ContentPreset") || p.Data.Contains("<LayoutsPreset")).ToList());
                Client.SaveCompletePresetTree(tree, oem);
                if (row.IsProfile)
                {
                    Preset saved = NovaUtil.Instance.LoadPreset(row.Id, false);
                    // In an imported profile, each reference whose first preset was made by the
                    // vendor, and whose key the default profile also has, is replaced by the
                    // default's preset. ToList lets the loop assign into References.
                    foreach (string key in saved.References.Keys.Where(k => defaultProfile.References.ContainsKey(k) && saved.References[k][0].Creator == PresetCreator.Vendor).ToList())
                        saved.References[key][0] = defaultProfile.References[key][0];
                    // The profile is saved with the file's last save date rather than the time of
                    // import, which is the date the skip test above compares.
                    NovaUtil.Instance.SavePresetOldDateTime(saved, Client, tree.User, false, row.LastSave);
                }
            }
            // Applies the old-to-new id mapping to the links after all rows have been imported.
            Client.UpdateLinksModifiedPresets(modified, oem);
        }
    }
}
