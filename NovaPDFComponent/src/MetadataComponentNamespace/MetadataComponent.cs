/*
 * Edits the list of custom properties of the current metadata preset. ItemsView exposes the
 * preset's collection and turns it into an observable one on first read. The component remembers
 * one selected item, and the name and value fields edit that item. AddItem and RemoveItem change
 * the list between OnPreModify and OnViewChanged, and then update the selection. The atoms bind
 * the list, its buttons and the two text boxes to these members.
 */
using System.Collections.ObjectModel;
using WAFramework;

namespace NovaPDFComponent.MetadataComponentNamespace
{
    public class MetadataComponent : Component
    {
        private ItemsData _selected;

        public override void InitView()
        {
            Selection = new MetadataSelectionAtom();
            base.InitView();
        }

        /// <summary>The custom properties of the current preset (made observable for the list).</summary>
        public Collection<ItemsData> ItemsView
        {
            get
            {
                MetadataPreset preset = CurrentPreset as MetadataPreset;
                // A collection that is not already observable is replaced by an observable copy,
                // and a null collection becomes an empty one. After that, items added or removed
                // show up in the bound list.
                if (preset != null && !(preset.ItemsData is ObservableCollection<ItemsData>))
                {
                    preset.ItemsData = new ObservableCollection<ItemsData>(preset.ItemsData ?? new Collection<ItemsData>());
                }
                return preset == null ? null : preset.ItemsData;
            }
        }

        /// <summary>The property chosen in the list (null when it is not one of the current preset's).</summary>
        public ItemsData SelectedItemView
        {
            // The remembered item is kept when the preset changes. It is reported only while it
            // belongs to the current preset's list, so a selection from another preset reads as
            // null.
            get { return ItemsView != null && ItemsView.Contains(_selected) ? _selected : null; }
            set
            {
                _selected = value;
                OnPropertyChanged("SelectedItemView");
                // ItemKeyView and ItemValueView are derived from the selection, so they are
                // announced with it.
                OnPropertyChanged("ItemKeyView");
                OnPropertyChanged("ItemValueView");
            }
        }

        /// <summary>
        /// With no selection, the key and value both read as empty strings.
        /// </summary>
        public string ItemKeyView { get { return SelectedItemView == null ? string.Empty : SelectedItemView.Key; } set { SetView(SelectedItemView, "Key", value); } }
        public string ItemValueView { get { return SelectedItemView == null ? string.Empty : SelectedItemView.Value; } set { SetView(SelectedItemView, "Value", value); } }

        /// <summary>Adds an empty property and chooses it.</summary>
        public void AddItem()
        {
            // There is nothing to add to when no metadata preset is current.
            if (ItemsView == null)
            {
                return;
            }
            OnPreModify("ItemsView");
            ItemsData item = new ItemsData();
            ItemsView.Add(item);
            OnViewChanged("ItemsView");
            // The new item, whose Key and Value are both empty, becomes the selection, so the name
            // and value fields edit it at once.
            SelectedItemView = item;
        }

        /// <summary>Removes the chosen property.</summary>
        public void RemoveItem()
        {
            if (SelectedItemView == null)
            {
                return;
            }
            OnPreModify("ItemsView");
            ItemsView.Remove(SelectedItemView);
            OnViewChanged("ItemsView");
            // The removed item can no longer be shown, so the selection is cleared and the fields
            // become empty.
            SelectedItemView = null;
        }
    }

    public class MetadataSelectionAtom : SelectionAtom
    {
    }

    /// <summary>The list of custom properties with Add and Remove.</summary>
    public class ItemsAtom : ListAtom
    {
        public ItemsAtom()
            : base("ItemsView", "SelectedItemView")
        {
            // Each list row shows the item's Key.
            List.DisplayMemberPath = "Key";
            // The buttons receive the component and cast it to MetadataComponent to reach AddItem
            // or RemoveItem.
            AddButton("ItemsAdd", c => ((MetadataComponent)c).AddItem());
            AddButton("ItemsRemove", c => ((MetadataComponent)c).RemoveItem());
        }
    }

    /// <summary>Name and value of the property chosen in the list.</summary>
    public class ItemDataAtom : FieldsAtom
    {
        public ItemDataAtom()
        {
            Add("ItemKeyView", AtomControlKind.TextBox);
            Add("ItemValueView", AtomControlKind.TextBox);
        }
    }
}
