using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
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
            get { return ItemsView != null && ItemsView.Contains(_selected) ? _selected : null; }
            set
            {
                _selected = value;
                OnPropertyChanged("SelectedItemView");
                OnPropertyChanged("ItemKeyView");
                OnPropertyChanged("ItemValueView");
            }
        }

        public string ItemKeyView { get { return SelectedItemView == null ? string.Empty : SelectedItemView.Key; } set { SetView(SelectedItemView, "Key", value); } }
        public string ItemValueView { get { return SelectedItemView == null ? string.Empty : SelectedItemView.Value; } set { SetView(SelectedItemView, "Value", value); } }

        /// <summary>Adds an empty property and chooses it.</summary>
        public void AddItem()
        {
            if (ItemsView == null)
            {
                return;
            }
            OnPreModify("ItemsView");
            ItemsData item = new ItemsData();
            ItemsView.Add(item);
            OnViewChanged("ItemsView");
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
            SelectedItemView = null;
        }
    }

    public class MetadataSelectionAtom : SelectionAtom
    {
    }

    /// <summary>The list of custom properties with Add and Remove.</summary>
    public class ItemsAtom : Atom
    {
        public ItemsAtom()
        {
            Label label = new Label();
            ListBox list = new ListBox { MinHeight = 80, DisplayMemberPath = "Key" };
            list.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("ItemsView"));
            list.SetBinding(System.Windows.Controls.Primitives.Selector.SelectedItemProperty, new Binding("SelectedItemView") { Mode = BindingMode.TwoWay });
            Button add = new Button { Margin = new Thickness(0, 4, 4, 0), MinWidth = 70 };
            Button remove = new Button { Margin = new Thickness(0, 4, 0, 0), MinWidth = 70 };
            add.Click += (s, e) => ((MetadataComponent)DataContext).AddItem();
            remove.Click += (s, e) => ((MetadataComponent)DataContext).RemoveItem();
            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal };
            buttons.Children.Add(add);
            buttons.Children.Add(remove);
            StackPanel panel = new StackPanel { Margin = new Thickness(4, 2, 4, 2) };
            panel.Children.Add(label);
            panel.Children.Add(list);
            panel.Children.Add(buttons);
            Content = panel;
            Loaded += (s, e) =>
            {
                label.Content = FindString(LabelKey);
                add.Content = FindString("ItemsAddButton");
                remove.Content = FindString("ItemsRemoveButton");
            };
        }
    }

    /// <summary>Name and value of the property chosen in the list.</summary>
    public class ItemDataAtom : ValuesAtom
    {
        public ItemDataAtom()
        {
            Add("ItemKeyView", AtomControlKind.TextBox);
            Add("ItemValueView", AtomControlKind.TextBox);
        }
    }
}
