using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Controls;

namespace WAFramework
{
    /// <summary>
    /// The model behind a group of atoms: the preset being edited (CurrentPreset), the presets its
    /// selection atom offers (Presets, SelectedPreset) and one "view" property per edited value.
    ///
    /// A view property mirrors one property of the current preset and is what an atom binds to
    /// (the atoms' DataContext is the component):
    /// <code>public bool EmbedAllUsedFontsView
    /// {
    ///     get { return GetView&lt;bool&gt;("EmbedAllUsedFonts"); }
    ///     set { SetView("EmbedAllUsedFonts", value); }
    /// }</code>
    /// A change made through a view property (SetView, or OnViewChanged after a hand-written
    /// change) raises, in order: PreModifyEvent(this, viewName) before the value is stored, then
    /// PropertyChanged, Refresh(this, viewName), PostModifyEvent() and PostModifyCustomEvent(this).
    /// Loading a preset (CurrentPreset = p) only refreshes the bindings and raises nothing else.
    /// A list for a combo atom is a second property named XListView (items: ViewItem).
    /// </summary>
    public class Component : INotifyPropertyChanged
    {
        #region delegates and events

        public delegate void PreModifyEventHandler(object sender, string info);
        public delegate void PostModifyEventHandler();
        public delegate void PostModifyCustomEventHandler(object sender);
        public delegate void ChangedValueEventHandler(object sender, ContextMenu contextMenu);
        public delegate void RefreshHandler(object sender, string info);

        public event PreModifyEventHandler PreModifyEvent;
        public event PostModifyEventHandler PostModifyEvent;
        public event PostModifyCustomEventHandler PostModifyCustomEvent;
        public event ChangedValueEventHandler ChangedValueEvent;
        public event RefreshHandler Refresh;
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        private Preset _currentPreset;
        private Preset _selectedPreset;
        private bool _loading;

        public Component()
        {
            Presets = new ObservableCollection<Preset>();
            StoreEnabled = true;
            PredefinedSelectedValue = string.Empty;
            GlobalValues = WafGlobalInformation.Instance.Values;
            GUID = TypeGuid(GetType());
        }

        /// <summary>
        /// The GUID of a component (or preset) class that names none of its own: the same for every instance
        /// and every run, made from the class's full name. A component with a fixed GUID sets it in its constructor.
        /// </summary>
        public static Guid TypeGuid(Type type)
        {
            using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create())
            {
                return new Guid(md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(type.FullName)));
            }
        }

        #region properties

        /// <summary>The component's GUID (key of the profile manager's views; Preset.Component of its presets); TypeGuid unless set.</summary>
        public Guid GUID { get; set; }

        public ObservableCollection<Preset> Presets { get; private set; }

        /// <summary>The preset whose values the view shows and edits.</summary>
        public Preset CurrentPreset
        {
            get { return _currentPreset; }
            set
            {
                _currentPreset = value;
                _loading = true;
                try
                {
                    OnPropertyChanged(string.Empty);
                }
                finally
                {
                    _loading = false;
                }
            }
        }

        /// <summary>
        /// The preset chosen in the selection atom. While StoreEnabled is true a new choice also
        /// becomes the current preset and the selection atom reports it (PresetSelectionChanged);
        /// code that only moves the selection sets StoreEnabled to false around it.
        /// </summary>
        public Preset SelectedPreset
        {
            get { return _selectedPreset; }
            set
            {
                _selectedPreset = value;
                if (StoreEnabled && value != null && value != _currentPreset)
                {
                    CurrentPreset = value;
                }
                OnPropertyChanged("SelectedPreset");
            }
        }

        public bool StoreEnabled { get; set; }

        /// <summary>The vendor name of a predefined preset picked in the view (telemetry), else "".</summary>
        public string PredefinedSelectedValue { get; set; }

        /// <summary>The selection atom of this component (set by the atom when it is bound, or by InitView).</summary>
        public object Selection { get; set; }

        /// <summary>Values shared by all components (WafGlobalInformation), e.g. "MainWindow".</summary>
        public Dictionary<string, object> GlobalValues { get; protected set; }

        public string PresetNameView
        {
            get { return _currentPreset == null ? string.Empty : _currentPreset.Metadata.Name; }
            set { SetView(_currentPreset == null ? null : _currentPreset.Metadata, "Name", value); }
        }

        public string PresetDescriptionView
        {
            get { return _currentPreset == null ? string.Empty : _currentPreset.Metadata.Description; }
            set { SetView(_currentPreset == null ? null : _currentPreset.Metadata, "Description", value); }
        }

        public bool PresetPrivateView
        {
            get { return GetView<bool>("IsPrivate"); }
            set { SetView("IsPrivate", value); }
        }

        public bool PresetDefaultView
        {
            get { return GetView<bool>("IsDefault"); }
            set { SetView("IsDefault", value); }
        }

        #endregion

        #region methods

        /// <summary>Prepares the view's lists and state; the base refreshes the bindings.</summary>
        public virtual void InitView()
        {
            OnPropertyChanged(string.Empty);
        }

        /// <summary>Reloads what the view derives from the current preset; the base refreshes the bindings.</summary>
        public virtual void LoadData()
        {
            CurrentPreset = _currentPreset;
        }

        /// <summary>Target of WafGlobalInformation.ValuesUpdated.</summary>
        public virtual void GlobalInformationUpdated(object sender, EventArgs e)
        {
            WafGlobalInformation global = sender as WafGlobalInformation;
            GlobalValues = (global ?? WafGlobalInformation.Instance).Values;
            CurrentPreset = _currentPreset;
        }

        /// <summary>Tells the listeners that the preset was changed by other means than a view property.</summary>
        public void OnPreModify()
        {
            OnPreModify(string.Empty);
        }

        public void OnPreModify(string info)
        {
            PreModifyEvent?.Invoke(this, info);
        }

        public T GetView<T>(string presetProperty)
        {
            object value = ReadValue(_currentPreset, presetProperty);
            return value is T ? (T)value : default(T);
        }

        /// <summary>Stores a value edited in the view into the current preset (see the class comment).</summary>
        public void SetView(string presetProperty, object value, [CallerMemberName] string viewName = null)
        {
            SetView(_currentPreset, presetProperty, value, viewName);
        }

        /// <summary>The same for a property of an object inside the preset (e.g. its Metadata).</summary>
        public void SetView(object target, string property, object value, [CallerMemberName] string viewName = null)
        {
            if (_loading || target == null)
            {
                return;
            }
            PropertyInfo info = target.GetType().GetProperty(property);
            if (value == null && info.PropertyType.IsValueType)
            {
                return;
            }
            if (Equals(info.GetValue(target, null), value))
            {
                return;
            }
            OnPreModify(viewName);
            info.SetValue(target, value, null);
            OnViewChanged(viewName);
        }

        /// <summary>Raises the events that follow a change made through a view property.</summary>
        protected void OnViewChanged(string viewName)
        {
            OnPropertyChanged(viewName);
            Refresh?.Invoke(this, viewName);
            PostModifyEvent?.Invoke();
            PostModifyCustomEvent?.Invoke(this);
        }

        /// <summary>Raises PropertyChanged; "" refreshes every binding.</summary>
        public void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>True while a preset is being loaded into the view (changes then come from the load, not the user).</summary>
        protected bool IsLoading
        {
            get { return _loading; }
        }

        private static object ReadValue(object target, string property)
        {
            if (target == null)
            {
                return null;
            }
            PropertyInfo info = target.GetType().GetProperty(property);
            return info == null ? null : info.GetValue(target, null);
        }

        #endregion
    }

    /// <summary>A component whose view edits several values of one kind (a list in the preset); it behaves as Component.</summary>
    public class MultiValueComponent : Component
    {
    }

    /// <summary>An entry of a view list (XListView): what a combo atom shows and what its XView holds.</summary>
    public class ViewItem
    {
        public int Index { get; set; }
        public string Text { get; set; }
        public object Value { get; set; }

        public override string ToString()
        {
            return Text;
        }
    }
}
