// Stand-in for the suite's local profile service (WCF WAFServiceContract over basicHttpBinding).
// It keeps one in-memory store per preset database: the OEM's own database (the calls that take an
// oemID) and any database file path (the *CustomPath calls, used by export and import). It stores
// and returns what it is given; it starts no trial and sets no licence date of its own.
// Run it as a console program or host it in a test.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.ServiceModel;
using Microsoft.Win32;
using ServiceClient.WAFService;

namespace Stubs.ProfileService
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class ProfileServiceStandIn : WAFServiceContract, IDisposable
    {
        private class Store
        {
            public readonly Dictionary<Guid, Preset> Presets = new Dictionary<Guid, Preset>();
            public readonly List<Link> Links = new List<Link>();
            public readonly Dictionary<Guid, User> Users = new Dictionary<Guid, User>();
            public readonly Dictionary<string, PrinterProfilesData> Printers = new Dictionary<string, PrinterProfilesData>(StringComparer.OrdinalIgnoreCase);
            public readonly List<KeyValuePair<string, DateTime>> Telemetry = new List<KeyValuePair<string, DateTime>>();
            public string AdminPassword, ClientPath, UnblockingEndDate;
            public DateTime ManualActivationStart = DateTime.MinValue, ReactivationStart = DateTime.MinValue;
        }

        private static readonly int Major = typeof(ProfileServiceStandIn).Assembly.GetName().Version.Major;
        private readonly Dictionary<string, Store> stores = new Dictionary<string, Store>(StringComparer.OrdinalIgnoreCase);
        private ServiceHost host;

        public string Address { get; private set; }

        #region Hosting

        public void Start(int port)
        {
            Address = "http://127.0.0.1:" + port + "/novaPDF" + Major + "Service/Soap";
            BasicHttpBinding binding = new BasicHttpBinding { MaxReceivedMessageSize = int.MaxValue, MaxBufferSize = int.MaxValue };
            binding.ReaderQuotas.MaxStringContentLength = int.MaxValue;
            binding.ReaderQuotas.MaxArrayLength = int.MaxValue;
            host = new ServiceHost(this);
            host.AddServiceEndpoint(typeof(WAFServiceContract), binding, Address);
            host.Open();
        }

        public void Dispose()
        {
            if (host != null)
                host.Close();
        }

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
            using (ProfileServiceStandIn service = new ProfileServiceStandIn())
            {
                service.Start(port);
                Console.WriteLine("Profile service stand-in listening on " + service.Address + " (Enter stops it)");
                Console.ReadLine();
            }
        }

        #endregion

        #region Stores

        /// <summary>
        /// The OEM's own database, at the path the suite gives it; its file is made (empty) when missing, as 008's
        /// export checks it (where the folder cannot be written, as for a user under Mono, the store serves without it).
        /// </summary>
        private Store Oem(string oemID)
        {
            string path = OemPath(oemID);
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                if (!File.Exists(path))
                    File.Create(path).Close();
            }
            catch (UnauthorizedAccessException)
            {
            }
            return AtPath(path, true);
        }

        private static string OemPath(string oemID)
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Prilaria\novaPDF " + Major + @"\" + oemID + @"\" + oemID + ".db";
        }

        /// <summary>The database at a path; null when none is kept there and create is false.</summary>
        private Store AtPath(string path, bool create)
        {
            Store store = null;
            if (path != null && !stores.TryGetValue(path, out store) && create)
                stores[path] = store = new Store();
            return store;
        }

        private static Collection<Preset> Select(Store store, Func<Preset, bool> filter)
        {
            return store == null ? null : new Collection<Preset>(store.Presets.Values.Where(filter).ToList());
        }

        /// <summary>
        /// A preset (first) with the presets below it. Links belong to the tree (Context) they were saved in,
        /// so a preset shared by several trees has its own sub-presets in each (a profile's action order).
        /// </summary>
        private static PresetTreeData LoadTree(Store store, Guid rootId)
        {
            Preset root;
            if (store == null || !store.Presets.TryGetValue(rootId, out root))
                return null;
            PresetTreeData tree = new PresetTreeData { Presets = new Collection<Preset> { root }, Links = new Collection<Link>() };
            foreach (Link link in store.Links.Where(l => l.Context == rootId))
            {
                Preset child;
                if (!store.Presets.TryGetValue(link.ChildId, out child))
                    continue;
                tree.Links.Add(link);
                if (!tree.Presets.Contains(child))
                    tree.Presets.Add(child);
            }
            User owner;
            store.Users.TryGetValue(root.Owner, out owner);
            tree.User = owner;
            return tree;
        }

        /// <summary>
        /// Stores a tree: its user (matched by name and domain), its presets owned by that user, and its links,
        /// which replace the links saved before in the tree of its first preset. With keepOwners a preset
        /// already stored keeps its owner (a profile that uses another user's public preset); the vendor's
        /// presets get the user only with ownVendors (a database at a path keeps whom each was saved with).
        /// </summary>
        private static string SaveTree(Store store, PresetTreeData tree, bool keepOwners = false, bool ownVendors = false)
        {
            if (tree == null || tree.Presets == null || tree.Presets.Count == 0)
                return "No preset tree given";
            User user = FindUser(store, tree.User);
            if (user == null && tree.User != null)
                store.Users[tree.User.Id] = user = tree.User;
            foreach (Preset preset in tree.Presets)
            {
                Preset stored;
                if (keepOwners && store.Presets.TryGetValue(preset.Id, out stored) && stored.Owner != Guid.Empty)
                    preset.Owner = stored.Owner;
                else if (user != null && (ownVendors || !preset.IsVendor))
                    preset.Owner = user.Id;
                store.Presets[preset.Id] = preset;
            }
            store.Links.RemoveAll(l => l.Context == tree.Presets[0].Id);
            if (tree.Links != null)
                store.Links.AddRange(tree.Links);
            return string.Empty;
        }

        /// <summary>The stored user with the same name and domain.</summary>
        private static User FindUser(Store store, User user)
        {
            return user == null ? null : store.Users.Values.FirstOrDefault(u => u.Name == user.Name && u.Domain == user.Domain);
        }

        /// <summary>
        /// Removes a preset with the links of its own tree. The links to it (and the sub-preset links below
        /// them) move to the replacement, or are removed when there is none; so do printers' active profiles.
        /// </summary>
        private static void Remove(Store store, Guid id, Guid replacement)
        {
            if (replacement == id || !store.Presets.ContainsKey(replacement))
                replacement = Guid.Empty;
            store.Presets.Remove(id);
            List<Guid> dropped = new List<Guid>();
            for (int i = 0; i < store.Links.Count; i++)
            {
                Link l = store.Links[i];
                bool under = dropped.Contains(l.ParentLinkId);
                bool touches = l.ChildId == id || l.ParentId == id;
                if (l.Context == id || under || (touches && replacement == Guid.Empty))
                {
                    dropped.Add(l.LinkId);
                    store.Links.RemoveAt(i--);
                }
                else if (touches)
                {
                    store.Links[i] = new Link { LinkId = l.LinkId, ParentId = l.ParentId == id ? replacement : l.ParentId, ParentLinkId = l.ParentLinkId, ChildId = l.ChildId == id ? replacement : l.ChildId, Context = l.Context, Semantic = l.Semantic };
                }
            }
            foreach (PrinterProfilesData printer in store.Printers.Values.Where(p => SameId(p.ActiveProfile, id)))
                printer.ActiveProfile = replacement == Guid.Empty ? null : replacement.ToString();
        }

        private static bool SameId(string text, Guid id)
        {
            Guid parsed;
            return Guid.TryParse(text, out parsed) && parsed == id;
        }

        private static long LastSave(Store store, Guid id)
        {
            Preset preset;
            return store != null && store.Presets.TryGetValue(id, out preset) ? preset.LastSave.Ticks : 0;
        }

        private static User FindUserById(Store store, Guid id)
        {
            User user;
            return store != null && store.Users.TryGetValue(id, out user) ? user : null;
        }

        #endregion

        #region Licensing

        public string AddStartDate(string oemID, string startDate, StartDateType type)
        {
            DateTime date;
            if (!DateTime.TryParse(startDate, out date))
                return "Invalid start date: " + startDate;
            lock (stores)
            {
                if (type == StartDateType.ManualActivation)
                    Oem(oemID).ManualActivationStart = date;
                else
                    Oem(oemID).ReactivationStart = date;
            }
            return string.Empty;
        }

        public bool IsManualActivationStarted(string oemID)
        {
            lock (stores)
                return Oem(oemID).ManualActivationStart != DateTime.MinValue;
        }

        public DateTime GetManualActivationStartDate(string oemID)
        {
            lock (stores)
                return Oem(oemID).ManualActivationStart;
        }

        public DateTime GetReactivationStartDate(string oemID)
        {
            lock (stores)
                return Oem(oemID).ReactivationStart;
        }

        /// <summary>The stand-in is given no trial period, so it records none.</summary>
        public string AddTrialData(string oemID)
        {
            return string.Empty;
        }

        /// <summary>No trial period is known to the stand-in: there is no expiry date.</summary>
        public DateTime GetExpirationDate(string oemID)
        {
            return DateTime.MinValue;
        }

        /// <summary>No driver reports licence changes to the stand-in, so none are counted.</summary>
        public bool IsUnlicensingAllowed(string oemID, OwnerType ownerType, int maxPositions)
        {
            return maxPositions > 0;
        }

        public bool SetUnblockingEndDate(string oemID, string unblockingEndDate)
        {
            lock (stores)
                Oem(oemID).UnblockingEndDate = unblockingEndDate;
            return true;
        }

        public string ResetLicenceChange(string oemID)
        {
            return string.Empty;
        }

        /// <summary>No proxy is set: the programs reach the activation service directly.</summary>
        public ProxyData GetProxySettings(string oemID)
        {
            return null;
        }

        #endregion

        #region Settings and telemetry

        public string GetClientPath(string oemID)
        {
            lock (stores)
                return Oem(oemID).ClientPath;
        }

        public string SetClientPath(string oemID, string clientPath)
        {
            lock (stores)
                Oem(oemID).ClientPath = clientPath;
            return string.Empty;
        }

        /// <summary>An unset admin password is the empty one, as the programs send every password: its SHA-1 hash.</summary>
        private static readonly string EmptyPassword = string.Concat(System.Security.Cryptography.SHA1.Create().ComputeHash(new byte[0]).Select(b => b.ToString("x2")));

        public bool CheckAdminPassword(string password, string oemID)
        {
            lock (stores)
                return (Oem(oemID).AdminPassword ?? EmptyPassword) == password;
        }

        public string SetAdminPassword(PasswordPair passwords, string oemID)
        {
            lock (stores)
            {
                Store store = Oem(oemID);
                if (passwords == null || (store.AdminPassword ?? EmptyPassword) != passwords.OldPassword)
                    return "The old password does not match";
                store.AdminPassword = passwords.NewPassword;
                return string.Empty;
            }
        }

        public string AddTelemetryData(string oemID, Collection<KeyValuePair<string, DateTime>> data)
        {
            if (data == null)
                return "No telemetry data given";
            lock (stores)
                Oem(oemID).Telemetry.AddRange(data);
            return string.Empty;
        }

        /// <summary>The machine-wide flag and date, read from HKLM under the product's OEM key (null when absent).</summary>
        public KeyValuePair<string, string> GetLocalMachineTelemetrySettings(string oemID, string flagName, string dateName, string productName)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Prilaria\" + productName + " " + Major + @"\" + oemID))
            {
                if (key == null)
                    return new KeyValuePair<string, string>(null, null);
                return new KeyValuePair<string, string>(key.GetValue(flagName) as string, key.GetValue(dateName) as string);
            }
        }

        #endregion

        #region Presets and users

        public Preset GetPreset(Guid id, string oemID)
        {
            lock (stores)
            {
                Preset preset;
                return Oem(oemID).Presets.TryGetValue(id, out preset) ? preset : null;
            }
        }

        /// <summary>Replaces the stored preset that has the same id.</summary>
        public string UpdatePreset(Preset preset, string oemID)
        {
            lock (stores)
            {
                Store store = Oem(oemID);
                if (preset == null || !store.Presets.ContainsKey(preset.Id))
                    return "Preset not found";
                store.Presets[preset.Id] = preset;
                return string.Empty;
            }
        }

        /// <summary>The presets linked under the given one.</summary>
        public Collection<Preset> GetAllChildren(Guid parentId, string oemID)
        {
            lock (stores)
            {
                Store store = Oem(oemID);
                return Select(store, p => store.Links.Any(l => l.ParentId == parentId && l.ChildId == p.Id));
            }
        }

        public Preset GetDefaultPresetByTypeGuid(Guid typeGuid, string oemID)
        {
            lock (stores)
                return Oem(oemID).Presets.Values.FirstOrDefault(p => p.Component == typeGuid && p.IsDefault);
        }

        /// <summary>The default preset of the last component on the path.</summary>
        public Preset GetContextualPreset(GuidPath path, string oemID)
        {
            if (path == null || path.Guids == null || path.Guids.Count == 0)
                return null;
            return GetDefaultPresetByTypeGuid(path.Guids[path.Guids.Count - 1], oemID);
        }

        public long GetLastSaveDate(Guid id, string oemID)
        {
            lock (stores)
                return LastSave(Oem(oemID), id);
        }

        public User GetUser(Guid id, string oemID)
        {
            lock (stores)
                return FindUserById(Oem(oemID), id);
        }

        public string SaveCompletePresetTree(PresetTreeData presetTree, string oemID)
        {
            lock (stores)
                return SaveTree(Oem(oemID), presetTree);
        }

        /// <summary>Points every link at the new ids of presets that were given new ids.</summary>
        public string UpdateLinksModifiedPresets(Dictionary<Guid, Guid> modifiedPresets, string oemID)
        {
            if (modifiedPresets == null)
                return string.Empty;
            Func<Guid, Guid> map = g => modifiedPresets.ContainsKey(g) ? modifiedPresets[g] : g;
            lock (stores)
            {
                List<Link> links = Oem(oemID).Links;
                for (int i = 0; i < links.Count; i++)
                {
                    Link l = links[i];
                    links[i] = new Link { LinkId = l.LinkId, ParentId = map(l.ParentId), ParentLinkId = l.ParentLinkId, ChildId = map(l.ChildId), Context = map(l.Context), Semantic = l.Semantic };
                }
            }
            return string.Empty;
        }

        /// <summary>The public presets of the component and the user's own; vendor presets unless excluded.</summary>
        public Collection<Preset> GetPresetsByComponent(PresetsByUserRequest request, string oemID, bool considerVendorDefinedPresets, string printer)
        {
            if (request == null)
                return null;
            lock (stores)
            {
                User user = FindUser(Oem(oemID), request.User);
                return Select(Oem(oemID), p => p.Component == request.ComponentId && (considerVendorDefinedPresets || !p.IsVendor) && (!p.IsPrivate || (user != null && p.Owner == user.Id)));
            }
        }

        public string SavePresetTree(PresetTreeData presetTree, string oemID)
        {
            lock (stores)
                return SaveTree(Oem(oemID), presetTree, true);
        }

        public PresetTreeData LoadPresetTree(Guid rootId, string oemID)
        {
            lock (stores)
                return LoadTree(Oem(oemID), rootId);
        }

        public string RemovePreset(Link pair, string oemID)
        {
            lock (stores)
            {
                Store store = Oem(oemID);
                if (pair == null || !store.Presets.ContainsKey(pair.ChildId))
                    return "Preset not found";
                Remove(store, pair.ChildId, pair.ParentId);
                return string.Empty;
            }
        }

        public Collection<Link> GetPresetLinksByChild(Guid childId, string oemID)
        {
            lock (stores)
                return new Collection<Link>(Oem(oemID).Links.Where(l => l.ChildId == childId).ToList());
        }

        public Collection<Preset> GetAllPublicProfiles(string oemID)
        {
            lock (stores)
                return Select(Oem(oemID), p => p.IsProfile && !p.IsPrivate);
        }

        public string GetPresetsUsedByOtherUsers(User user, string oemID)
        {
            lock (stores)
            {
                Store store = Oem(oemID);
                User owner = FindUser(store, user);
                HashSet<Guid> own = new HashSet<Guid>(store.Presets.Values.Where(p => owner != null && p.Owner == owner.Id && !p.IsVendor).Select(p => p.Id));
                if (own.Count == 0)
                    return null;
                IEnumerable<string> others = store.Links.Where(l => own.Contains(l.ChildId) && store.Presets.ContainsKey(l.Context))
                    .Select(l => FindUserById(store, store.Presets[l.Context].Owner)).Where(u => u != null && u.Id != owner.Id).Select(u => u.Name).Distinct();
                return string.Join(", ", others);
            }
        }

        /// <summary>Removes the user's own presets; the trees that used them get the component's default instead.</summary>
        public string ResetDefaults(User user, string oemID)
        {
            lock (stores)
            {
                Store store = Oem(oemID);
                User owner = FindUser(store, user);
                if (owner == null)
                    return string.Empty;
                foreach (Preset preset in store.Presets.Values.Where(p => p.Owner == owner.Id && !p.IsVendor).ToList())
                {
                    Preset standard = store.Presets.Values.FirstOrDefault(p => p.Component == preset.Component && p.IsDefault && p.Owner != owner.Id);
                    Remove(store, preset.Id, standard == null ? Guid.Empty : standard.Id);
                }
                return string.Empty;
            }
        }

        public string ResetFactory(string oemID)
        {
            return ResetFactoryCustomPath(OemPath(oemID));
        }

        #endregion

        #region Printers' profiles

        /// <summary>What the administrator set for a printer; null when nothing was set.</summary>
        public PrinterProfilesData GetPrinterActiveProfileData(string printer, string oemID)
        {
            lock (stores)
            {
                PrinterProfilesData data;
                return printer != null && Oem(oemID).Printers.TryGetValue(printer, out data) ? data : null;
            }
        }

        public Collection<string> GetPrintersForActiveProfile(string activeProfile, string oemID)
        {
            Guid id;
            if (!Guid.TryParse(activeProfile, out id))
                return null;
            lock (stores)
                return new Collection<string>(Oem(oemID).Printers.Where(p => SameId(p.Value.ActiveProfile, id)).Select(p => p.Key).ToList());
        }

        /// <summary>Sets (or with null clears) the public active profile of the printers.</summary>
        public string UpdatePrintersActiveProfile(Collection<string> printers, string activeProfile, string oemID)
        {
            if (printers == null)
                return "No printers given";
            lock (stores)
            {
                foreach (string printer in printers)
                {
                    PrinterProfilesData data;
                    if (!Oem(oemID).Printers.TryGetValue(printer, out data))
                        Oem(oemID).Printers[printer] = data = new PrinterProfilesData { AllowPrivateProfiles = true, AllowHideDialog = true };
                    data.ActiveProfile = activeProfile;
                }
            }
            return string.Empty;
        }

        /// <summary>The public profiles a printer offers; the stand-in hides none of them.</summary>
        public Collection<PrinterInfo> GetPrinterPublicProfilesInfo(string printer, string oemID)
        {
            Collection<Preset> profiles = GetAllPublicProfiles(oemID);
            return new Collection<PrinterInfo>(profiles.Select(p => new PrinterInfo { ProfileGuid = p.Id.ToString(), IsVisible = true }).ToList());
        }

        #endregion

        #region Preset databases at a file path

        /// <summary>The stand-in's databases carry no version.</summary>
        public string GetDBVersionCustomPath(string path)
        {
            return string.Empty;
        }

        public Collection<User> GetAllUsers(string path)
        {
            lock (stores)
            {
                Store store = AtPath(path, false);
                return store == null ? null : new Collection<User>(store.Users.Values.ToList());
            }
        }

        public User GetUserCustomPath(Guid id, string path)
        {
            lock (stores)
                return FindUserById(AtPath(path, false), id);
        }

        public Collection<Preset> GetAllPublicProfilesCustomPath(string path)
        {
            lock (stores)
                return Select(AtPath(path, false), p => p.IsProfile && !p.IsPrivate);
        }

        public Collection<Preset> GetAllPublicPresetsCustomPath(string path)
        {
            lock (stores)
                return Select(AtPath(path, false), p => !p.IsProfile && !p.IsPrivate);
        }

        /// <summary>The private presets and profiles of one user, or of all users for Guid.Empty.</summary>
        public Collection<Preset> GetAllPrivatePresetsCustomPath(string path, Guid userId)
        {
            lock (stores)
                return Select(AtPath(path, false), p => p.IsPrivate && (userId == Guid.Empty || p.Owner == userId));
        }

        public long GetLastSaveDateCustomPath(Guid id, string path)
        {
            lock (stores)
                return LastSave(AtPath(path, false), id);
        }

        public PresetTreeData LoadPresetTreeCustomPath(Guid rootId, string path)
        {
            lock (stores)
                return LoadTree(AtPath(path, false), rootId);
        }

        public string SavePresetTreeCustomPath(PresetTreeData presetTree, string path)
        {
            lock (stores)
                return path == null ? "No path given" : SaveTree(AtPath(path, true), presetTree, false, true);
        }

        /// <summary>Back to the factory state: only the vendor's presets, the links between them and the admin password stay.</summary>
        public string ResetFactoryCustomPath(string path)
        {
            if (path == null)
                return "No path given";
            lock (stores)
            {
                Store store = AtPath(path, true);
                foreach (Guid id in store.Presets.Values.Where(p => !p.IsVendor).Select(p => p.Id).ToList())
                    store.Presets.Remove(id);
                store.Links.RemoveAll(l => !store.Presets.ContainsKey(l.ParentId) || !store.Presets.ContainsKey(l.ChildId));
                store.Users.Clear();
                store.Printers.Clear();
            }
            return string.Empty;
        }

        public string RemoveLicensingDataCustomPath(string path)
        {
            lock (stores)
            {
                Store store = AtPath(path, false);
                if (store == null)
                    return "No database at " + path;
                store.ManualActivationStart = store.ReactivationStart = DateTime.MinValue;
                store.UnblockingEndDate = null;
            }
            return string.Empty;
        }

        #endregion
    }
}
