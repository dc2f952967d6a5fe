// What the layout editor edits, without WPF types: the current profile's layout objects (the
// presets under the profile's "content", "overlay", "text watermark", "image watermark" and
// "signature" references, each placed by the layout preset under its own "layout" reference),
// adding and removing them, their position, stacking order and the undo history.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using WAFramework;

namespace LayoutEditor
{
    /// <summary>What the layout editor asks of the page it sits on (ProfileManager's ProfilePages).</summary>
    public interface ILayoutEditorData
    {
        /// <summary>The profile being edited (null before one is loaded).</summary>
        Preset GetCurrentProfile();

        /// <summary>The stored presets of a component (for the lists to add from).</summary>
        Collection<Preset> GetPresetsForComponent(Guid guid);

        /// <summary>Opens the management of a component: a new preset (createNew) or the existing ones.</summary>
        void SendObjectRequest(Guid component, Preset preset, bool createNew, string semanticPath);

        /// <summary>A new preset for a semantic path such as "profile/text watermark/layout".</summary>
        Preset RequestNewContextualPreset(string semanticPath);

        /// <summary>A stored preset, loaded with its references.</summary>
        Preset LoadPresetById(Guid id);

        /// <summary>The value the telemetry records for the next choice (a system preset's vendor name, else empty).</summary>
        void SetPredefinedSelectedValue(string value);
    }

    public enum OperationType
    {
        Modify,
        View
    }

    /// <summary>One layout object of the profile.</summary>
    public class LayoutObject
    {
        public LayoutObject(string semantic, Preset objectPreset, Preset layout)
        {
            Semantic = semantic;
            ObjectPreset = objectPreset;
            Layout = layout;
            Values = LayoutValues.Read(layout.Serialize());
        }

        public string Semantic { get; private set; }
        public Preset ObjectPreset { get; private set; }
        public Preset Layout { get; private set; }
        public LayoutValues Values { get; internal set; }

        public LayoutObjectKind Kind
        {
            get { return LayoutModel.KindOf(Semantic); }
        }

        public string Name
        {
            get { return ObjectPreset.Metadata == null ? string.Empty : ObjectPreset.Metadata.Name; }
        }

        /// <summary>The kind as shown to the user (set by the editor).</summary>
        public string KindText { get; set; }
    }

    public class LayoutModel
    {
        /// <summary>The profile references that hold layout objects.</summary>
        public static readonly string[] Semantics = { "content", "overlay", "text watermark", "image watermark", "signature" };

        /// <summary>A4, the page until the profile's content gives its own (micrometres).</summary>
        public const double A4Width = 210000, A4Height = 297000;

        private readonly List<Snapshot> _undo = new List<Snapshot>();
        private readonly Dictionary<string, Guid> _components = new Dictionary<string, Guid>();

        public LayoutModel()
        {
            Objects = new ObservableCollection<LayoutObject>();
            FormWidth = A4Width;
            FormHeight = A4Height;
        }

        public ILayoutEditorData Data { get; set; }
        public Preset Profile { get; private set; }
        public ObservableCollection<LayoutObject> Objects { get; private set; }

        /// <summary>The page size (micrometres): the form size of the profile's content layout.</summary>
        public double FormWidth { get; private set; }
        public double FormHeight { get; private set; }

        /// <summary>How many edits Undo keeps (0: no limit).</summary>
        public int MaxActionCount { get; set; }

        public bool CanUndo
        {
            get { return _undo.Count > 0; }
        }

        /// <summary>Raised before the profile changes, with the semantic of the object.</summary>
        public event Action<string> Modifying;

        /// <summary>The original size of a text or image object in micrometres (null: keep the stored one).</summary>
        public Func<LayoutObject, double[]> Measure { get; set; }

        public static LayoutObjectKind KindOf(string semantic)
        {
            switch (semantic)
            {
                case "overlay":
                    return LayoutObjectKind.Overlay;
                case "text watermark":
                    return LayoutObjectKind.TextWatermark;
                case "image watermark":
                    return LayoutObjectKind.ImageWatermark;
                case "signature":
                    return LayoutObjectKind.Signature;
                default:
                    return LayoutObjectKind.Content;
            }
        }

        /// <summary>Reads the current profile's layout objects again, lowest ZIndex first.</summary>
        public void Load()
        {
            Profile = Data == null ? null : Data.GetCurrentProfile();
            _components.Clear();
            Rebuild();
        }

        private void Rebuild()
        {
            Objects.Clear();
            FormWidth = A4Width;
            FormHeight = A4Height;
            if (Profile == null)
            {
                return;
            }
            List<LayoutObject> found = new List<LayoutObject>();
            foreach (string semantic in Semantics)
            {
                Collection<Preset> presets;
                if (!Profile.References.TryGetValue(semantic, out presets))
                {
                    continue;
                }
                foreach (Preset preset in presets)
                {
                    Collection<Preset> layouts;
                    if (preset != null && preset.References.TryGetValue("layout", out layouts) && layouts.Count > 0)
                    {
                        found.Add(new LayoutObject(semantic, preset, layouts[0]));
                        _components[semantic] = preset.Component;
                    }
                }
            }
            LayoutObject content = found.FirstOrDefault(o => o.Kind == LayoutObjectKind.Content && o.Values.FormWidth > 0 && o.Values.FormHeight > 0);
            if (content != null)
            {
                FormWidth = content.Values.FormWidth;
                FormHeight = content.Values.FormHeight;
            }
            foreach (LayoutObject item in found.OrderBy(o => o.Values.ZIndex))
            {
                Objects.Add(item);
            }
        }

        /// <summary>The component of a kind of object (known from the profile, else from a new contextual preset).</summary>
        public Guid ComponentOf(string semantic)
        {
            Guid guid;
            if (!_components.TryGetValue(semantic, out guid) && Data != null)
            {
                Preset preset = Data.RequestNewContextualPreset("profile/" + semantic);
                guid = preset == null ? Guid.Empty : preset.Component;
                _components[semantic] = guid;
            }
            return guid;
        }

        /// <summary>The stored presets the user may add for a kind of object.</summary>
        public Collection<Preset> PresetsFor(string semantic)
        {
            return Data == null ? new Collection<Preset>() : Data.GetPresetsForComponent(ComponentOf(semantic));
        }

        /// <summary>Asks the page to show the management of a kind of object: a new preset, or the presets there are.</summary>
        public void RequestManagement(string semantic, bool createNew)
        {
            Data.SendObjectRequest(ComponentOf(semantic), null, createNew, semantic);
        }

        /// <summary>
        /// Adds a stored preset to the profile with a new layout of its own, anchored at the top left
        /// of the page in its original size, above the other objects. Null when no layout can be had.
        /// </summary>
        public LayoutObject Add(string semantic, Preset chosen)
        {
            if (Profile == null || chosen == null)
            {
                return null;
            }
            Preset layout = Data.RequestNewContextualPreset("profile/" + semantic + "/layout");
            if (layout == null)
            {
                return null;
            }
            Preset preset = Data.LoadPresetById(chosen.Id) ?? chosen;
            Data.SetPredefinedSelectedValue(chosen.Creator == PresetCreator.System ? chosen.VendorName : string.Empty);

            Changing(semantic);
            preset.References["layout"] = new Collection<Preset> { layout };
            Profile.AddReference(semantic, preset);
            LayoutObject item = new LayoutObject(semantic, preset, layout);
            LayoutValues v = item.Values;
            v.FormWidth = FormWidth;
            v.FormHeight = FormHeight;
            foreach (Anchor anchor in v.Anchors)
            {
                anchor.IsUsed = false;
                anchor.Offset = 0;
            }
            v.Left.IsUsed = v.Top.IsUsed = true;
            v.Rotation = 0;
            v.WidthHeightSet = false;
            v.ZIndex = Objects.Count == 0 ? 5 : Objects.Max(o => o.Values.ZIndex) + 5;
            Objects.Add(item);
            Store(item);
            return item;
        }

        public void Remove(LayoutObject item)
        {
            Changing(item.Semantic);
            Profile.RemoveReference(item.Semantic, item.ObjectPreset);
            Objects.Remove(item);
        }

        /// <summary>Applies an edit of the position; false (and nothing raised) when it changes nothing.</summary>
        public bool Update(LayoutObject item, Action<LayoutValues> edit)
        {
            LayoutValues v = LayoutValues.Read(item.Layout.Serialize());
            string before = v.InputKey;
            edit(v);
            if (v.InputKey == before)
            {
                return false;
            }
            Changing(item.Semantic);
            item.Values = v;
            Store(item);
            return true;
        }

        /// <summary>Moves an object up (+1) or down (-1) in the stacking order.</summary>
        public void Move(LayoutObject item, int step)
        {
            int index = Objects.IndexOf(item), target = index + step;
            if (index < 0 || target < 0 || target >= Objects.Count)
            {
                return;
            }
            Changing(item.Semantic);
            Objects.Move(index, target);
            CheckZIndexes();
        }

        /// <summary>Numbers the objects 5, 10, 15... in their stacking order.</summary>
        public void CheckZIndexes()
        {
            for (int i = 0; i < Objects.Count; i++)
            {
                if (Objects[i].Values.ZIndex != (i + 1) * 5)
                {
                    Objects[i].Values.ZIndex = (i + 1) * 5;
                    Store(Objects[i]);
                }
            }
        }

        /// <summary>Computes every object's transform and writes it into its layout preset.</summary>
        public void SaveTransforms()
        {
            foreach (LayoutObject item in Objects)
            {
                Store(item);
            }
        }

        private void Store(LayoutObject item)
        {
            LayoutValues v = item.Values;
            double[] size = Measure == null ? null : Measure(item);
            if (size != null)
            {
                v.OriginalWidth = size[0];
                v.OriginalHeight = size[1];
            }
            if (v.FormWidth <= 0 || v.FormHeight <= 0)
            {
                v.FormWidth = FormWidth;
                v.FormHeight = FormHeight;
            }
            v.Compute(item.Kind);
            LayoutValues.Apply(item.Layout, v.Write(item.Layout.Serialize()));
        }

        #region undo

        private class Snapshot
        {
            public Dictionary<string, List<Preset>> Lists;
            public List<KeyValuePair<Preset, string>> Layouts;
        }

        private void Changing(string semantic)
        {
            _undo.Add(new Snapshot
            {
                Lists = Semantics.Where(s => Profile.References.ContainsKey(s)).ToDictionary(s => s, s => Profile.References[s].ToList()),
                Layouts = Objects.Select(o => new KeyValuePair<Preset, string>(o.Layout, o.Layout.Serialize())).ToList()
            });
            if (MaxActionCount > 0 && _undo.Count > MaxActionCount)
            {
                _undo.RemoveAt(0);
            }
            Modifying?.Invoke(semantic);
        }

        /// <summary>Takes back the last edit (adding, removing, moving or placing an object).</summary>
        public void Undo()
        {
            if (_undo.Count == 0 || Profile == null)
            {
                return;
            }
            Snapshot last = _undo[_undo.Count - 1];
            _undo.RemoveAt(_undo.Count - 1);
            Modifying?.Invoke(string.Empty);
            foreach (string semantic in Semantics)
            {
                List<Preset> list;
                if (last.Lists.TryGetValue(semantic, out list))
                {
                    Profile.References[semantic] = new Collection<Preset>(list);
                }
                else
                {
                    Profile.References.Remove(semantic);
                }
            }
            foreach (KeyValuePair<Preset, string> layout in last.Layouts)
            {
                LayoutValues.Apply(layout.Key, layout.Value);
            }
            Rebuild();
        }

        public void ClearActions()
        {
            _undo.Clear();
        }

        #endregion
    }

    /// <summary>The static hooks ProfileManager calls on the layout editor (LayoutEditorControl.ActionsCleaner etc.).</summary>
    public class ActionsCleanerHook
    {
        internal Action Handler;

        public void ClearActions()
        {
            Handler?.Invoke();
        }
    }

    public class ListsRefresherHook
    {
        internal Action Handler;

        public void Refresh()
        {
            Handler?.Invoke();
        }
    }

    public class CheckZIndexesHook
    {
        internal Action Handler;

        public void CheckZIndexes()
        {
            Handler?.Invoke();
        }
    }

    public class SaveTransformsHook
    {
        internal Action Handler;

        public void SaveTransforms()
        {
            Handler?.Invoke();
        }
    }

    public class FinishedUpdateHook
    {
        internal Func<bool> Handler;

        /// <summary>False while the editor fills its own controls (no user interaction then).</summary>
        public bool FinishedUpdate()
        {
            return Handler == null || Handler();
        }
    }
}
