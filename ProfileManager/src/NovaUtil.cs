using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using Microsoft.Win32;
using Ops;
using ServiceClient;
using ServiceClient.WAFService;
using WAFramework;
using ContentType = CTLUtil.ContentType;
using Preset = WAFramework.Preset;
using StoredPreset = ServiceClient.WAFService.Preset;

namespace ProfileManager
{
    /// <summary>
    /// The profile manager's side of the profile service: which components there are (their semantic names
    /// in a profile's tree, GUIDs, typed presets and tabs), loading and saving typed presets as the service's
    /// preset trees, defaults, removal, the printers' active profiles, resets, the admin password and the
    /// broadcasts that tell the other programs about a change. Nothing here uses WPF; the views of the
    /// components are built in NovaUtil.Views.cs.
    /// At start: set Client, OemID, PrinterName, PrinterGuid, AdminMode, VendorMode, call RegisterComponents
    /// with the components' assembly and LoadLicenseFeatures.
    /// </summary>
    public partial class NovaUtil : NovaPDFUtils.NovaUtil
    {
        /// <summary>The profile component, where the manager starts.</summary>
        public static readonly Guid ProfileComponent = new Guid("24A7772A-B55E-4FAC-8DE2-9811DA6D927C");

        /// <summary>A component of a profile's tree.</summary>
        internal class Entry
        {
            public string Semantic;
            public Guid Guid;
            public Type PresetType;
            public Type ComponentType;
            public int TabIndex;
        }

        /// <summary>
        /// The semantic names a profile's tree uses, the class names (X in XPreset and XComponent), the tab of
        /// each in the main window (-1: part of another preset, no list of its own) and the child semantics a
        /// default preset of it holds (after '|', those a profile may hold besides).
        /// </summary>
        private static readonly string[][] SemanticTable =
        {
            new[] { "profile", "NovaProfile", "0", "save option,merge,security,font,bookmark,link,content,generate PDF,open viewer,metadata,copyright,document info,viewer option,advanced option,content compression,image conversion,image downsampling|overlay,signature,text watermark,image watermark,after save action,after save copy,after save delete,email mapi,email smtp,ftp,sftp" },
            new[] { "border", "Borders", "1", "" },
            new[] { "link", "Links", "2", "border" },
            new[] { "advanced option", "AdvancedOptions", "3", "" },
            new[] { "after save action", "AfterSaveAction", "4", "action" },
            new[] { "bookmark", "Bookmarks", "5", "" },
            new[] { "content compression", "ContentCompression", "6", "" },
            new[] { "document info", "DocumentInfo", "7", "" },
            new[] { "font", "Fonts", "8", "" },
            new[] { "image conversion", "ImageConversion", "9", "" },
            new[] { "image downsampling", "ImageDownsampling", "10", "" },
            new[] { "image watermark", "ImageWatermarks", "11", "layout" },
            new[] { "overlay", "Overlays", "12", "layout" },
            new[] { "save option", "SaveOptions", "13", "" },
            new[] { "security", "Security", "14", "" },
            new[] { "signature", "Signatures", "15", "layout" },
            new[] { "text watermark", "TextWatermarks", "16", "layout" },
            new[] { "viewer option", "ViewerOptions", "17", "" },
            new[] { "after save copy", "AfterSaveCopy", "18", "action" },
            new[] { "after save delete", "AfterSaveDelete", "19", "action" },
            new[] { "email mapi", "EmailMapi", "20", "action" },
            new[] { "email smtp", "EmailSmtp", "21", "action" },
            new[] { "open viewer", "OpenViewer", "22", "action" },
            new[] { "ftp", "FTP", "23", "action" },
            new[] { "sftp", "SFTP", "24", "action" },
            new[] { "copyright", "DocumentRights", "25", "" },
            new[] { "merge", "Merge", "26", "" },
            new[] { "metadata", "Metadata", "27", "" },
            new[] { "action", "Action", "-1", "" },
            new[] { "generate PDF", "GeneratePDF", "-1", "action" },
            new[] { "content", "Content", "-1", "layout" },
            new[] { "layout", "Layouts", "-1", "border" },
        };

        private static readonly NovaUtil _instance = new NovaUtil();
        private static int _wmProfileActiveChanged;
        private readonly List<Entry> _entries = new List<Entry>();
        private WAFServiceContract _client;

        private NovaUtil()
        {
            ComponentGuids = new Dictionary<Type, Guid>();
            LicenseFeatures = new Dictionary<int, bool>();
            Codes = new FeaturesCodes();
            Restrictions = new ContentType();
            CurrentUser = new User { Id = Guid.NewGuid(), Name = Environment.UserName, Domain = Environment.UserDomainName };
        }

        #region Properties

        public static NovaUtil Instance
        {
            get { return _instance; }
        }

        /// <summary>The profile service (by default the configured endpoint BasicHttpBinding_WAFServiceContract).</summary>
        public WAFServiceContract Client
        {
            get { return _client ?? (_client = new WAFServiceContractClient("BasicHttpBinding_WAFServiceContract")); }
            set { _client = value; }
        }

        public string OemID { get; set; }

        /// <summary>The printer whose per-user settings (HKCU) the manager edits.</summary>
        public string PrinterName { get; set; }

        /// <summary>The printer's id in the spooler (its nvUID), which the service keys printers by.</summary>
        public string PrinterGuid { get; set; }

        public bool AdminMode { get; set; }

        public bool VendorMode { get; set; }

        /// <summary>The user the service stores this user's presets under (matched by name and domain).</summary>
        public User CurrentUser { get; private set; }

        public Dictionary<Type, Guid> ComponentGuids { get; private set; }

        /// <summary>Licensed features by FeaturesCodes code (LoadLicenseFeatures).</summary>
        public Dictionary<int, bool> LicenseFeatures { get; private set; }

        internal FeaturesCodes Codes { get; set; }

        /// <summary>The restriction tree: what the user may see and change, by semantic name (empty: no restriction).</summary>
        public ContentType Restrictions { get; set; }

        public static int WM_PROFILE_ACTIVE_CHANGED
        {
            get
            {
                if (_wmProfileActiveChanged == 0)
                {
                    _wmProfileActiveChanged = (int)MessageHelper.RegisterWindowMessage(Instance.OemID + Constants.MSG_ACTIVE_PRESET_CHANGED);
                }
                return _wmProfileActiveChanged;
            }
        }

        #endregion

        #region Components

        /// <summary>Finds the typed preset (XPreset) and component (XComponent) of every semantic name in the assemblies.</summary>
        public void RegisterComponents(params Assembly[] assemblies)
        {
            List<Type> types = new List<Type>();
            foreach (Assembly assembly in assemblies)
            {
                try
                {
                    types.AddRange(assembly.GetTypes());
                }
                catch (ReflectionTypeLoadException ex)
                {
                    types.AddRange(ex.Types.Where(t => t != null));
                }
            }
            foreach (string[] row in SemanticTable)
            {
                Type presetType = types.FirstOrDefault(t => t.Name == row[1] + "Preset" && typeof(Preset).IsAssignableFrom(t));
                if (presetType == null)
                {
                    continue;
                }
                Type componentType = types.Where(t => t.Namespace == presetType.Namespace && !t.IsAbstract && typeof(Component).IsAssignableFrom(t))
                    .OrderBy(t => t.Name == row[1] + "Component" ? 0 : 1).FirstOrDefault();
                Register(row[0], presetType, componentType);
            }
        }

        /// <summary>
        /// Adds (or replaces) a component: its GUID is the one its class gives its instances (the profile's is
        /// fixed), or the preset class's TypeGuid when it has no component.
        /// </summary>
        public void Register(string semantic, Type presetType, Type componentType)
        {
            Guid guid = Component.TypeGuid(componentType ?? presetType);
            if (semantic == "profile")
            {
                guid = ProfileComponent;
            }
            else if (componentType != null)
            {
                try
                {
                    guid = ((Component)Activator.CreateInstance(componentType)).GUID;
                }
                catch (Exception ex)
                {
                    Log("ERROR", "Register: " + componentType.Name + " - " + ex.Message);
                }
            }
            _entries.RemoveAll(e => e.Semantic == semantic);
            _entries.Add(new Entry { Semantic = semantic, Guid = guid, PresetType = presetType, ComponentType = componentType, TabIndex = int.Parse(Row(semantic)[2]) });
            if (componentType != null)
            {
                ComponentGuids[componentType] = guid;
            }
        }

        internal IEnumerable<Entry> Entries
        {
            get { return _entries; }
        }

        private static string[] Row(string semantic)
        {
            return SemanticTable.First(r => r[0] == semantic);
        }

        /// <summary>The semantic names below a semantic name: those a default holds, or all.</summary>
        internal static IEnumerable<string> ChildSemantics(string semantic, bool all)
        {
            string[] lists = Row(semantic)[3].Split('|');
            return (all ? string.Join(",", lists) : lists[0]).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
        }

        internal static string ClassName(string semantic)
        {
            return Row(semantic)[1];
        }

        private Entry EntryOf(Guid component)
        {
            return _entries.FirstOrDefault(e => e.Guid == component);
        }

        private Entry EntryOf(string semantic)
        {
            return _entries.FirstOrDefault(e => e.Semantic.Equals(semantic, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>Available (CheckStateResult.New when it has no preset yet), or None when unknown or hidden.</summary>
        public static CheckStateResult CheckState(Guid component)
        {
            Entry entry = Instance.EntryOf(component);
            if (entry == null || Instance.GetSemanticNode(entry.Semantic).Hidden)
            {
                return CheckStateResult.None;
            }
            Collection<StoredPreset> presets = Instance.PresetsOf(component);
            return presets != null && presets.Any(p => !p.IsTemporary) ? CheckStateResult.Existing : CheckStateResult.New;
        }

        /// <summary>The component GUIDs along a semantic path such as "profile/metadata" (a Collection&lt;Guid&gt;).</summary>
        public object GetCurrentStatePath(string semanticPath)
        {
            return new Collection<Guid>(semanticPath.Split('/').Select(s => EntryOf(s)).Where(e => e != null).Select(e => e.Guid).ToList());
        }

        /// <summary>
        /// The restriction node of a semantic path ("management actions/new", "profile/save option") or name
        /// ("bookmark"), searched anywhere in the tree; an unrestricted node when there is none.
        /// </summary>
        public ContentType GetSemanticNode(string semanticPath)
        {
            string[] names = semanticPath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            return FindNode(Restrictions, names) ?? new ContentType { Name = names.Length > 0 ? names[names.Length - 1] : string.Empty };
        }

        private static ContentType FindNode(ContentType node, string[] names)
        {
            if (node == null || node.ContentNode == null || names.Length == 0)
            {
                return null;
            }
            foreach (ContentType child in node.ContentNode)
            {
                ContentType found = child;
                for (int i = 0; found != null && i < names.Length; i++)
                {
                    found = i == 0 ? (child.Name == names[0] ? child : null) : found.ContentNode.FirstOrDefault(c => c.Name == names[i]);
                }
                found = found ?? FindNode(child, names);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        #endregion

        #region Loading presets

        /// <summary>A preset with its sub-presets; asCopy gives it (and the sub-presets only it holds) new ids, for a new preset of this user.</summary>
        public Preset LoadPreset(Guid id, bool asCopy)
        {
            Preset preset = LoadTree(Client, id);
            return asCopy && preset != null ? MakeNew(preset) : preset;
        }

        /// <summary>The stored preset (with its sub-presets).</summary>
        public Preset GetPreset(Guid id)
        {
            return LoadPreset(id, false);
        }

        /// <summary>A preset as another database's client (null: this one) holds it, with or without its sub-presets.</summary>
        public Preset LoadPresetForImport(Guid id, WAFServiceContract client, bool recursive)
        {
            Preset preset = LoadTree(client ?? Client, id);
            if (preset != null && !recursive)
            {
                preset.References.Clear();
            }
            return preset;
        }

        /// <summary>Fills the list with the component's presets this user may see (the temporary "custom" ones only on request).</summary>
        public static void RefreshPresetCollection(Collection<Preset> list, Guid component, bool includeTemporary)
        {
            list.Clear();
            Collection<StoredPreset> presets = Instance.PresetsOf(component);
            if (presets == null)
            {
                Log("ERROR", "RefreshPresetCollection: no presets of " + component);
                return;
            }
            foreach (StoredPreset stored in presets.Where(p => includeTemporary || !p.IsTemporary))
            {
                Preset preset = Instance.LoadTree(Instance.Client, stored.Id);
                if (preset != null)
                {
                    list.Add(preset);
                }
            }
        }

        /// <summary>Refills the component's preset combo; the preset being edited stays in it.</summary>
        public static void RefreshComboBoxContent(Component component)
        {
            bool storeEnabled = component.StoreEnabled;
            component.StoreEnabled = false;
            Collection<Preset> presets = new Collection<Preset>();
            RefreshPresetCollection(presets, component.GUID, false);
            Preset current = component.CurrentPreset;
            component.Presets.Clear();
            foreach (Preset preset in presets)
            {
                component.Presets.Add(current != null && preset.Id == current.Id ? current : preset);
            }
            if (current != null && !presets.Any(p => p.Id == current.Id))
            {
                component.Presets.Add(current);
            }
            component.StoreEnabled = storeEnabled;
        }

        private Collection<StoredPreset> PresetsOf(Guid component)
        {
            return Client.GetPresetsByComponent(new PresetsByUserRequest { User = CurrentUser, ComponentId = component }, OemID, true, null);
        }

        private Preset LoadTree(WAFServiceContract client, Guid id)
        {
            PresetTreeData tree = client.LoadPresetTree(id, OemID);
            if (tree == null || tree.Presets == null)
            {
                Log("ERROR", "LoadPreset: no preset " + id);
                return null;
            }
            Dictionary<Guid, StoredPreset> stored = new Dictionary<Guid, StoredPreset>();
            foreach (StoredPreset preset in tree.Presets)
            {
                stored[preset.Id] = preset;
            }
            Preset root = ToTyped(stored[id]);
            if (root != null)
            {
                AddReferences(root, Guid.Empty, tree.Links ?? new Collection<Link>(), stored);
            }
            return root;
        }

        /// <summary>Each link gives the parent its own object of the sub-preset, in the stored order.</summary>
        private void AddReferences(Preset parent, Guid parentLink, Collection<Link> links, Dictionary<Guid, StoredPreset> stored)
        {
            foreach (Link link in links.Where(l => l.ParentId == parent.Id && l.ParentLinkId == parentLink))
            {
                Preset child = stored.ContainsKey(link.ChildId) ? ToTyped(stored[link.ChildId]) : null;
                if (child != null)
                {
                    parent.AddReference(link.Semantic, child);
                    AddReferences(child, link.LinkId, links, stored);
                }
            }
        }

        /// <summary>The typed preset of the stored XML: its component's preset class, or the class the XML's root element names.</summary>
        private Preset ToTyped(StoredPreset stored)
        {
            try
            {
                Entry entry = EntryOf(stored.Component);
                if (entry == null)
                {
                    string root;
                    using (XmlReader reader = XmlReader.Create(new StringReader(stored.Data)))
                    {
                        reader.MoveToContent();
                        root = reader.LocalName;
                    }
                    entry = _entries.FirstOrDefault(e => e.PresetType.Name == root);
                }
                Preset preset = Preset.Deserialize(stored.Data, entry.PresetType);
                preset.Component = entry.Guid;
                return preset;
            }
            catch (Exception ex)
            {
                Log("ERROR", "LoadPreset: cannot read preset " + stored.Id + " - " + ex.Message);
                return null;
            }
        }

        #endregion

        #region Saving presets

        /// <summary>Stores the preset and the links of its tree; recursive also stores every sub-preset.</summary>
        public void SavePreset(Preset preset, bool recursive)
        {
            Save(preset, Client, null, recursive, DateTime.Now);
        }

        /// <summary>The same, through the given client (null: this one), for the given user (null: this one) and save date.</summary>
        public void SavePresetOldDateTime(Preset preset, WAFServiceContract client, User user, bool recursive, object lastSave)
        {
            Save(preset, client ?? Client, user, recursive, lastSave is DateTime ? (DateTime)lastSave : DateTime.Now);
        }

        /// <summary>The service's form of a preset: its flags, and Data the preset's XML.</summary>
        public StoredPreset SerializePreset(Preset preset, bool updateDate)
        {
            if (preset.Component == Guid.Empty)
            {
                Entry entry = _entries.FirstOrDefault(e => e.PresetType == preset.GetType());
                preset.Component = entry == null ? Guid.Empty : entry.Guid;
            }
            if (updateDate)
            {
                preset.LastSaved = DateTime.Now;
            }
            return new StoredPreset
            {
                Id = preset.Id,
                Name = preset.Metadata == null ? string.Empty : preset.Metadata.Name,
                Data = preset.Serialize(),
                Component = preset.Component,
                IsDefault = preset.IsDefault,
                IsPrivate = preset.IsPrivate,
                IsProfile = preset.IsRoot,
                IsTemporary = preset.IsTemporary,
                IsVendor = preset.Creator == PresetCreator.Vendor,
                LastSave = preset.LastSaved
            };
        }

        private void Save(Preset root, WAFServiceContract client, User user, bool recursive, DateTime date)
        {
            root.LastSaved = date;
            PresetTreeData tree = new PresetTreeData { User = user ?? CurrentUser, Presets = new Collection<StoredPreset> { SerializePreset(root, false) }, Links = new Collection<Link>() };
            AddLinks(root, root.Id, Guid.Empty, tree, recursive, date);
            string result = client.SavePresetTree(tree, OemID);
            if (result != string.Empty)
            {
                Log("ERROR", "SavePreset: " + root.Id + " not saved - " + result);
            }
        }

        private void AddLinks(Preset parent, Guid context, Guid parentLink, PresetTreeData tree, bool recursive, DateTime date)
        {
            foreach (KeyValuePair<string, Collection<Preset>> reference in parent.References)
            {
                foreach (Preset child in reference.Value)
                {
                    Link link = new Link { LinkId = Guid.NewGuid(), ParentId = parent.Id, ParentLinkId = parentLink, ChildId = child.Id, Context = context, Semantic = reference.Key };
                    tree.Links.Add(link);
                    if (recursive && !tree.Presets.Any(p => p.Id == child.Id))
                    {
                        child.LastSaved = date;
                        tree.Presets.Add(SerializePreset(child, false));
                    }
                    AddLinks(child, context, link.LinkId, tree, recursive, date);
                }
            }
        }

        /// <summary>The sub-presets of a preset that are private, with their paths (root\semantic: name).</summary>
        public void GetSemanticPaths(Preset preset, ObservableCollection<string> paths, ObservableCollection<Preset> presets, object rootPath)
        {
            foreach (KeyValuePair<string, Collection<Preset>> reference in preset.References)
            {
                foreach (Preset child in reference.Value)
                {
                    string path = rootPath + "\\" + reference.Key;
                    if (child.IsPrivate && !presets.Contains(child))
                    {
                        paths.Add(path + ": " + child.Metadata.Name);
                        presets.Add(child);
                    }
                    GetSemanticPaths(child, paths, presets, path);
                }
            }
        }

        #endregion

        #region Defaults and new presets

        /// <summary>The component's default preset with its sub-presets; made (and stored as the vendor's) when the service has none.</summary>
        public static Preset GetDefaultPresetByComponent(Guid component)
        {
            StoredPreset stored = Instance.Client.GetDefaultPresetByTypeGuid(component, Instance.OemID);
            if (stored != null)
            {
                return Instance.LoadPreset(stored.Id, false);
            }
            Entry entry = Instance.EntryOf(component);
            if (entry == null)
            {
                return null;
            }
            Preset preset = Instance.NewDefault(entry, entry.Semantic);
            // a fixed save date too, so an import finds it unchanged in every OEM's database
            Instance.SavePresetOldDateTime(preset, null, null, true, new DateTime(2000, 1, 1));
            return preset;
        }

        /// <summary>The default preset the service gives for a semantic path (e.g. "profile/save option").</summary>
        public static Preset GetDefaultContextualPreset(string semanticPath)
        {
            Collection<Guid> path = (Collection<Guid>)Instance.GetCurrentStatePath(semanticPath);
            if (path.Count == 0)
            {
                return null;
            }
            StoredPreset stored = Instance.Client.GetContextualPreset(new GuidPath { Guids = path }, Instance.OemID);
            return stored != null ? Instance.LoadPreset(stored.Id, false) : GetDefaultPresetByComponent(path[path.Count - 1]);
        }

        /// <summary>A new preset of this user, based on the component's default.</summary>
        public static Preset CreateNewDefaultBasedPreset(Guid component)
        {
            Preset preset = GetDefaultPresetByComponent(component);
            return preset == null ? null : Instance.MakeNew(preset);
        }

        /// <summary>A new preset of this user, based on the default for the semantic path; temporary when no list shows its kind.</summary>
        public static Preset CreateNewContextualPreset(string semanticPath)
        {
            Preset preset = GetDefaultContextualPreset(semanticPath);
            if (preset != null)
            {
                Instance.MakeNew(preset);
                Entry entry = Instance.EntryOf(preset.Component);
                preset.IsTemporary = entry != null && entry.TabIndex < 0;
            }
            return preset;
        }

        /// <summary>
        /// The vendor's default of a component, with a default below it for each child semantic; named by the
        /// string key of its kind (NovaProfile, SaveOptions...), which the screens translate as for every vendor preset.
        /// </summary>
        private Preset NewDefault(Entry entry, string semanticPath)
        {
            Preset preset = (Preset)Activator.CreateInstance(entry.PresetType);
            preset.Default();
            preset.Metadata.Name = ClassName(entry.Semantic);
            preset.Component = entry.Guid;
            preset.Creator = PresetCreator.Vendor;
            preset.IsDefault = true;
            preset.IsRoot = entry.Guid == ProfileComponent;
            // the same id in every OEM's database, as the installed vendor presets have
            preset.Id = new Guid(MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(semanticPath)));
            foreach (string semantic in ChildSemantics(entry.Semantic, false))
            {
                Entry child = EntryOf(semantic);
                if (child == null)
                {
                    continue;
                }
                Preset childPreset = child.TabIndex < 0 ? NewDefault(child, semanticPath + "/" + semantic) : GetDefaultPresetByComponent(child.Guid);
                if (child.TabIndex < 0)
                {
                    childPreset.IsDefault = false;
                    childPreset.IsTemporary = true;
                }
                preset.AddReference(semantic, childPreset);
            }
            return preset;
        }

        /// <summary>Makes a loaded preset a new one of this user: new ids for it and for the temporary sub-presets only it holds, which take its privacy.</summary>
        private Preset MakeNew(Preset preset)
        {
            PresetCreator creator = VendorMode ? PresetCreator.Vendor : AdminMode ? PresetCreator.Administrator : PresetCreator.User;
            preset.Id = Guid.NewGuid();
            preset.Creator = creator;
            preset.IsDefault = false;
            preset.IsTemporary = false;
            preset.IsPrivate = true;
            RenewTemporary(preset, creator);
            return preset;
        }

        private static void RenewTemporary(Preset preset, PresetCreator creator)
        {
            foreach (Preset child in preset.References.Values.SelectMany(c => c))
            {
                if (child.IsTemporary)
                {
                    child.Id = Guid.NewGuid();
                    child.Creator = creator;
                    child.IsPrivate = preset.IsPrivate;
                    RenewTemporary(child, creator);
                }
            }
        }

        #endregion

        #region Removing presets and their use

        public static void RemovePreset(Guid id)
        {
            RemoveAndReplacePreset(id, id);
        }

        /// <summary>Removes a preset; the presets that used it use the replacement instead (none when it is the same preset).</summary>
        public static void RemoveAndReplacePreset(Guid id, Guid replacement)
        {
            string result = Instance.Client.RemovePreset(new Link { ChildId = id, ParentId = replacement }, Instance.OemID);
            if (result != string.Empty)
            {
                Log("ERROR", "RemoveAndReplacePreset: " + id + " - " + result);
            }
        }

        public static bool IsPresetUsed(Guid id)
        {
            Collection<Link> links = Instance.Client.GetPresetLinksByChild(id, Instance.OemID);
            return links != null && links.Count > 0;
        }

        /// <summary>Whether a public profile's tree holds the preset.</summary>
        public static bool IsPresetUsedByPublicProfile(Guid id)
        {
            Collection<Link> links = Instance.Client.GetPresetLinksByChild(id, Instance.OemID) ?? new Collection<Link>();
            foreach (Guid context in links.Select(l => l.Context).Distinct())
            {
                StoredPreset tree = Instance.Client.GetPreset(context, Instance.OemID);
                if (tree != null && tree.IsProfile && !tree.IsPrivate)
                {
                    return true;
                }
            }
            return false;
        }

        public static Collection<StoredPreset> GetAllChildren(Guid id)
        {
            return Instance.Client.GetAllChildren(id, Instance.OemID) ?? new Collection<StoredPreset>();
        }

        /// <summary>The public profiles, or (false) all the profiles this user may use.</summary>
        public static Collection<StoredPreset> GetProfiles(bool publicOnly)
        {
            Collection<StoredPreset> profiles = publicOnly ? Instance.Client.GetAllPublicProfiles(Instance.OemID) : Instance.PresetsOf(ProfileComponent);
            return new Collection<StoredPreset>((profiles ?? new Collection<StoredPreset>()).Where(p => !p.IsTemporary).ToList());
        }

        /// <summary>How many other profiles could replace the given one.</summary>
        public static int GetProfilesCount(Guid except, bool publicOnly)
        {
            return GetProfiles(publicOnly).Count(p => p.Id != except);
        }

        #endregion

        #region Printers' active profiles

        /// <summary>The printers whose public active profile this is; null when none.</summary>
        public static Collection<string> GetPrintersWhereActiveProfile(string profileId)
        {
            Collection<string> printers = Instance.Client.GetPrintersForActiveProfile(profileId, Instance.OemID);
            return printers == null || printers.Count == 0 ? null : printers;
        }

        /// <summary>Sets (null: clears) the public active profile of the printers.</summary>
        public static void UpdatePrintersPublicActiveProfile(Collection<string> printers, string profileId)
        {
            string result = Instance.Client.UpdatePrintersActiveProfile(printers, profileId, Instance.OemID);
            if (result != string.Empty)
            {
                Log("ERROR", "UpdatePrintersPublicActiveProfile: " + result);
            }
        }

        /// <summary>What the administrator set for the printer (null: nothing, so the user chooses).</summary>
        public static PrinterProfilesData GetPrinterActiveProfileData(string printerGuid)
        {
            try
            {
                return Instance.Client.GetPrinterActiveProfileData(printerGuid, Instance.OemID);
            }
            catch (Exception ex)
            {
                Log("ERROR", "GetPrinterActiveProfileData: " + ex.Message);
                return null;
            }
        }

        /// <summary>The printer's public profiles with whether each is offered to the user.</summary>
        public static Collection<PrinterInfo> GetInvisibleProfiles()
        {
            return Instance.Client.GetPrinterPublicProfilesInfo(Instance.PrinterGuid, Instance.OemID) ?? new Collection<PrinterInfo>();
        }

        /// <summary>The user's active profile of the printer ("{id}", "" for none), in HKCU where the driver reads it.</summary>
        public static void ReplaceLocalActiveProfile(string profileId)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(LocalPrinterKey()))
            {
                key.SetValue(Constants.ACTIVE_PROFILE_KEY, profileId ?? string.Empty);
            }
        }

        /// <summary>HKCU\SOFTWARE\Company\Product Major\OEM\printer (its '\' as ','), as MainWindow reads it.</summary>
        internal static string LocalPrinterKey()
        {
            return Constants.SOFTWARE_KEY + "\\" + Constants.COMPANY + "\\" + UtilOps.PRODUCT + " " + typeof(NovaUtil).Assembly.GetName().Version.Major
                + "\\" + Instance.OemID + "\\" + (Instance.PrinterName ?? string.Empty).Replace('\\', ',');
        }

        /// <summary>The spooler's calls for reading a printer's data (its nvUID).</summary>
        public static class PrinterUtils
        {
            [DllImport("winspool.drv", EntryPoint = "OpenPrinterW", CharSet = CharSet.Unicode, SetLastError = true)]
            public static extern bool OpenPrinter(string printerName, out IntPtr printer, IntPtr defaults);

            [DllImport("winspool.drv", EntryPoint = "GetPrinterDataW", CharSet = CharSet.Unicode, SetLastError = true)]
            public static extern uint GetPrinterData(IntPtr printer, string valueName, out uint type, byte[] data, int size, out uint needed);

            [DllImport("winspool.drv", SetLastError = true)]
            public static extern bool ClosePrinter(IntPtr printer);
        }

        #endregion

        #region Resets

        /// <summary>null when this user has no preset of their own, else the other users whose presets use them ("" for none).</summary>
        public static string GetPresetsUsedByOtherUsers()
        {
            return Instance.Client.GetPresetsUsedByOtherUsers(Instance.CurrentUser, Instance.OemID);
        }

        /// <summary>Removes this user's own presets; what used them gets the defaults.</summary>
        public static void ResetDefaults(string usersUsingDefaults)
        {
            Log("INFO", "ResetDefaults: presets also used by: " + usersUsingDefaults);
            string result = Instance.Client.ResetDefaults(Instance.CurrentUser, Instance.OemID);
            if (result != string.Empty)
            {
                Log("ERROR", "ResetDefaults: " + result);
            }
        }

        /// <summary>Back to the vendor's presets only.</summary>
        public static void ResetFactory()
        {
            string result = Instance.Client.ResetFactory(Instance.OemID);
            if (result != string.Empty)
            {
                Log("ERROR", "ResetFactory: " + result);
            }
        }

        #endregion

        #region Admin password, licence and broadcasts

        /// <summary>The password's hash the service keeps (as Ops' ChangePasswordWindow sends it).</summary>
        public static string GetHash(string password)
        {
            return Cryptography.SHA1Hash(password);
        }

        public static bool CheckPassword(string password)
        {
            return Instance.Client.CheckAdminPassword(GetHash(password), Instance.OemID);
        }

        public static bool SetAdminPassword(string oldPassword, string newPassword)
        {
            return Instance.Client.SetAdminPassword(new PasswordPair { OldPassword = GetHash(oldPassword), NewPassword = GetHash(newPassword) }, Instance.OemID) == string.Empty;
        }

        /// <summary>Each feature is licensed when the OEM's licence (at path for a remote service) has it as "1".</summary>
        public void LoadLicenseFeatures(string path)
        {
            foreach (KeyValuePair<string, int> feature in Codes.featuresCodes)
            {
                LicenseFeatures[feature.Value] = UtilOps.GetKey(OemID, feature.Key, FileType.License, path, false) == "1";
            }
        }

        /// <summary>Tells the other programs that presets were saved.</summary>
        public void BroadcastSaveMessage()
        {
            MessageHelper.SendNotifyMessage(MessageHelper.HWND_BROADCAST, MessageHelper.RegisterWindowMessage(OemID + Constants.MSG_PRESET_SAVED), 0, 0);
        }

        /// <summary>Tells the other programs (and this window) that an active profile changed.</summary>
        public void BroadcastChangedActiveMessage()
        {
            MessageHelper.SendNotifyMessage(MessageHelper.HWND_BROADCAST, (uint)WM_PROFILE_ACTIVE_CHANGED, 0, 0);
        }

        #endregion

        private static void Log(string level, string message)
        {
            StackFrame frame = new StackFrame(1, true);
            Utils.WriteLog(Utils.LogClient, Path.GetFileName(frame.GetFileName()), frame.GetFileLineNumber(), level, message);
        }
    }
}
