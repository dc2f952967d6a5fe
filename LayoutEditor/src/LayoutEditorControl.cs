/*
 * Builds the profile's Layout page in code around a LayoutModel, which holds the layout objects,
 * their undo history and the link to the editor data. Each constructed instance assigns the
 * handlers of the shared static hooks, so outside code can clear undo, refresh, check z-indexes or
 * save transforms without holding the control. The drop-down buttons fill preset lists from the
 * model, and choosing a preset adds an object. A list selection fills the position panel through
 * ShowSelected, and panel edits go back through Commit, _model.Update and AfterEdit. The _updating
 * flag keeps field writes made during a refresh from being committed. Measuring an image on a
 * share briefly connects to that share through the WNet functions.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml;
using System.Xml.Linq;
using WAFramework;

namespace LayoutEditor
{
    /// <summary>
    /// The profile's Layout page: the list of the profile's layout objects in stacking order (the
    /// first lies lowest), buttons that add a text or image watermark, an overlay or a signature
    /// from the stored presets (or open their management), and the position of the selected object
    /// (anchors, offsets, rotation, size) as its layout preset holds it. Every change raises
    /// PreModifyHandler first and is written into the layout preset; SaveTransformsForLayouts
    /// writes all transforms before the profile is saved. There is no drawing of the page.
    /// </summary>
    public class LayoutEditorControl : UserControl
    {
        /// <summary>
        /// Parallel to AddButtonNames by index: button i is named AddButtonNames[i], which
        /// DropDownButton uses as the resource key of its face, and it lists and adds presets of
        /// AddSemantics[i].
        /// </summary>
        private static readonly string[] AddSemantics = { "text watermark", "image watermark", "overlay", "signature" };
        private static readonly string[] AddButtonNames = { "TextWatermarkButton", "ImageWatermarkButton", "OverlayButton", "SignatureButton" };
        /// <summary>
        /// Key handed to CryptUtil.NovaCryptUtil.DecryptString when ConnectToServer reads the
        /// password stored with an image preset.
        /// </summary>
        private const string PasswordKey = "ENCRYPTION_KEY_PLACEHOLDER";

        /// <summary>
        /// Shared by all instances and loaded on the first call to Text.
        /// </summary>
        private static ResourceDictionary _resources;

        private readonly LayoutModel _model = new LayoutModel();
        private readonly ListView _list = new ListView { MinHeight = 120 };
        /// <summary>
        /// Indexed by anchor. BuildPositionPanel fills one slot per LayoutValues.AnchorNames entry,
        /// and ShowSelected and Commit index by position in v.Anchors. Both counts must stay within
        /// six, and v.Anchors must not be longer than AnchorNames, or a missing control is hit.
        /// </summary>
        private readonly CheckBox[] _used = new CheckBox[6];
        private readonly TextBox[] _offsets = new TextBox[6];
        private readonly CheckBox[] _percent = new CheckBox[6];
        private readonly TextBox _rotation = new TextBox { Width = 80 };
        private readonly TextBox _width = new TextBox { Width = 80 };
        private readonly TextBox _height = new TextBox { Width = 80 };
        private readonly CheckBox _aspect = new CheckBox();
        private readonly Label _unit = new Label();
        /// <summary>
        /// Disabled until ShowSelected finds a selected object.
        /// </summary>
        private readonly Grid _position = new Grid { Margin = new Thickness(4), IsEnabled = false };
        private readonly Button _undo = new Button();
        /// <summary>
        /// The presets last shown in a drop-down and their semantic. AddListed indexes this by the
        /// list's selected index, so the order must match the items built in FillPresetList.
        /// </summary>
        private Collection<Preset> _listed;
        private string _listedSemantic;
        /// <summary>
        /// Texts last written into the size fields. Commit takes a size only when its text differs,
        /// so the two-decimal rounding of Format does not rewrite the size on every commit.
        /// </summary>
        private string _shownWidth, _shownHeight;
        /// <summary>
        /// True while Refresh runs or ShowSelected writes the fields. Commit ignores field events
        /// while it is set, and FinishedUpdateEvent reports its inverse.
        /// </summary>
        private bool _updating;

        /// <summary>
        /// Page size in DIPs: A4 until the first Refresh, then the current profile's form size.
        /// </summary>
        public static double PageWidth { get; set; }
        public static double PageHeight { get; set; }

        /// <summary>Modify while a profile is being saved, View after its edits were cancelled (then nothing is written).</summary>
        public static OperationType Operation { get; set; }

        /// <summary>
        /// Static, so that other code can reach the page's handlers through these hooks.
        /// </summary>
        public static ActionsCleanerHook ActionsCleaner { get; private set; }
        public static ListsRefresherHook ListsRefresher { get; private set; }
        public static CheckZIndexesHook CheckZIndexesEvent { get; private set; }
        public static SaveTransformsHook SaveTransformsForLayouts { get; private set; }
        public static FinishedUpdateHook FinishedUpdateEvent { get; private set; }

        static LayoutEditorControl()
        {
            PageWidth = LayoutValues.ToDip(LayoutModel.A4Width);
            PageHeight = LayoutValues.ToDip(LayoutModel.A4Height);
            ActionsCleaner = new ActionsCleanerHook();
            ListsRefresher = new ListsRefresherHook();
            CheckZIndexesEvent = new CheckZIndexesHook();
            SaveTransformsForLayouts = new SaveTransformsHook();
            FinishedUpdateEvent = new FinishedUpdateHook();
        }

        public event Component.PreModifyEventHandler PreModifyHandler;

        public LayoutEditorControl()
        {
            // Forwards the model's notice, sent before a change, to PreModifyHandler with the
            // semantic of the change.
            _model.Modifying += semantic => PreModifyHandler?.Invoke(this, semantic);
            _model.Measure = MeasureObject;
            // Dropping the history also disables Undo, since there is nothing left to undo.
            ActionsCleaner.Handler = () => { _model.ClearActions(); _undo.IsEnabled = false; };
            ListsRefresher.Handler = Refresh;
            // Reads the current profile first when needed, so the z-indexes checked belong to the
            // profile now shown.
            CheckZIndexesEvent.Handler = () => { RefreshIfStale(); _model.CheckZIndexes(); };
            SaveTransformsForLayouts.Handler = () =>
            {
                // Under View the profile's edits were cancelled, so no transform is written.
                if (Operation == OperationType.Modify)
                {
                    RefreshIfStale();
                    _model.SaveTransforms();
                }
            };
            // Reports true only when no Refresh or ShowSelected is setting the fields.
            FinishedUpdateEvent.Handler = () => !_updating;
            Content = BuildView();
            IsVisibleChanged += (s, e) =>
            {
                if (IsVisible)
                {
                    // Becoming visible is when a profile change made while hidden gets read.
                    RefreshIfStale();
                }
            };
            // the page's profile component: each profile it loads (selection, Cancel, Save) is followed while the page shows
            DataContextChanged += (s, e) =>
            {
                // Only a Component data context is followed; other values add no handler.
                if (e.NewValue is Component)
                {
                    ((Component)e.NewValue).PropertyChanged += (o, a) =>
                    {
                        if (IsVisible)
                        {
                            RefreshIfStale();
                        }
                    };
                }
            };
        }

        /// <summary>Reads the objects again, and drops the undo history, when the page now shows another profile than the one read.</summary>
        private void RefreshIfStale()
        {
            // Does nothing without editor data, or when the model already holds the profile now
            // shown.
            if (LayoutEditorData != null && LayoutEditorData.GetCurrentProfile() != _model.Profile)
            {
                // The undo history belongs to the previous profile, so it is dropped before the
                // new one is read.
                ActionsCleaner.ClearActions();
                Refresh();
            }
        }

        /// <summary>
        /// Kept in the model. When it is null, RefreshIfStale does nothing and FillPresetList hides
        /// the New and Manage links.
        /// </summary>
        public ILayoutEditorData LayoutEditorData
        {
            get { return _model.Data; }
            set { _model.Data = value; }
        }

        /// <summary>How many edits Undo keeps (the MaxActionsCount setting).</summary>
        public int MaxActionCount
        {
            get { return _model.MaxActionCount; }
            set { _model.MaxActionCount = value; }
        }

        /// <summary>For the telemetry: the kind of the selected object; the removed one's after a removal.</summary>
        public string AdditionalInfo { get; set; }
        /// <summary>
        /// Set by RemoveSelected to the removed object's kind.
        /// </summary>
        public string SecondaryAdditionalInfo { get; set; }

        #region network shares

        /// <summary>
        /// Mirrors the Win32 NETRESOURCE structure. Sequential layout keeps the field order the
        /// native call reads. As a class, it is passed by reference, and its strings are marshalled
        /// as Unicode.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private class NetResource
        {
            public int Scope;
            public int Type = 1; // RESOURCETYPE_DISK
            public int DisplayType;
            public int Usage;
            public string LocalName;
            public string RemoteName;
            public string Comment;
            public string Provider;
        }

        /// <summary>
        /// Returns zero on success, otherwise a Win32 error code.
        /// </summary>
        [DllImport("mpr.dll", CharSet = CharSet.Unicode)]
        private static extern int WNetAddConnection2(NetResource netResource, string password, string userName, int flags);

        [DllImport("mpr.dll", CharSet = CharSet.Unicode)]
        private static extern int WNetCancelConnection2(string name, int flags, bool force);

        /// <summary>Connects to the share holding an object's image, with the user and the (stored, encrypted) password of the preset.</summary>
        public static void ConnectToServer(string share, string user, string password)
        {
            // Starts as the stored text, so when decryption throws, the password is used as
            // stored.
            string plain = password;
            try
            {
                // A null or empty password skips decryption and is passed on as it is.
                plain = string.IsNullOrEmpty(password) ? password : CryptUtil.NovaCryptUtil.DecryptString(password, PasswordKey);
            }
            catch (Exception)
            {
                // a password stored in plain text
            }
            try
            {
                // Without a LocalName, the share is connected without a drive letter. A null user
                // name makes Windows use the current user's credentials.
                int result = WNetAddConnection2(new NetResource { RemoteName = share }, plain, string.IsNullOrEmpty(user) ? null : user, 0);
                // A failure is only logged. MeasureObject goes on, and File.Exists then decides.
                if (result != 0)
                {
                    Log("ConnectToServer: " + share + " error " + result);
                }
            }
            catch (Exception e)
            {
                Log("ConnectToServer: " + e.Message);
            }
        }

        public static void DisconnectFromServer(string share)
        {
            try
            {
                // Force closes the connection even with open files. The returned code is not
                // checked.
                WNetCancelConnection2(share, 0, true);
            }
            catch (Exception e)
            {
                Log("DisconnectFromServer: " + e.Message);
            }
        }

        #endregion

        #region view

        private UIElement BuildView()
        {
            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal };
            for (int i = 0; i < AddSemantics.Length; i++)
            {
                // Copied into a local so that each button's handlers capture their own semantic
                // rather than the loop variable.
                string semantic = AddSemantics[i];
                DropDownButton button = new DropDownButton { Name = AddButtonNames[i] };
                button.SetCenterContainerStyle();
                // DropDownButton raises this before it opens the popup, so the list is filled
                // before it shows.
                button.DropDownButtonClick += (s, e) => FillPresetList(button, semantic);
                // OriginalSource is the button's inner ListBox, whose SelectedIndex indexes
                // _listed.
                button.DropDownListSelectionChanged += (s, e) => AddListed(((ListBox)e.OriginalSource).SelectedIndex);
                // The model's RequestManagement gets true from the New link and false from the
                // Manage link.
                button.NewButtonClick += (s, e) => _model.RequestManagement(semantic, true);
                button.ManageButtonClick += (s, e) => _model.RequestManagement(semantic, false);
                buttons.Children.Add(button);
            }

            GridView columns = new GridView();
            columns.Columns.Add(new GridViewColumn { Header = Text("LayoutNameColumn"), DisplayMemberBinding = new System.Windows.Data.Binding("Name"), Width = 220 });
            columns.Columns.Add(new GridViewColumn { Header = Text("LayoutKindColumn"), DisplayMemberBinding = new System.Windows.Data.Binding("KindText"), Width = 140 });
            _list.View = columns;
            _list.SelectionMode = SelectionMode.Single;
            // Bound to the model's collection. Changes to items' properties are shown by
            // Items.Refresh in Refresh and AfterEdit.
            _list.ItemsSource = _model.Objects;
            _list.SelectionChanged += (s, e) => ShowSelected();

            StackPanel side = new StackPanel { Margin = new Thickness(4, 0, 0, 0) };
            // Moves the selection one step up (+1) or down (−1) in stacking order. SideButton does
            // nothing when nothing is selected.
            side.Children.Add(SideButton("LayoutForward", () => _model.Move(Selected, 1)));
            side.Children.Add(SideButton("LayoutBackward", () => _model.Move(Selected, -1)));
            side.Children.Add(SideButton("LayoutRemove", RemoveSelected));
            _undo.Content = Text("LayoutUndo");
            // Passes null, so no object stays selected after an undo and the panel is disabled.
            _undo.Click += (s, e) => { _model.Undo(); AfterEdit(null); };
            side.Children.Add(_undo);

            DockPanel listPanel = new DockPanel { Margin = new Thickness(0, 4, 0, 4) };
            // Docked right before the list is added, so the list, as the last child, fills the
            // remaining width.
            DockPanel.SetDock(side, Dock.Right);
            listPanel.Children.Add(side);
            listPanel.Children.Add(_list);

            BuildPositionPanel();
            StackPanel root = new StackPanel();
            root.Children.Add(buttons);
            root.Children.Add(listPanel);
            root.Children.Add(_position);
            _undo.IsEnabled = false;
            return new ScrollViewer { Content = root, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
        }

        private Button SideButton(string key, Action action)
        {
            Button button = new Button { Content = Text(key), Margin = new Thickness(0, 0, 0, 4), MinWidth = 90 };
            button.Click += (s, e) =>
            {
                // Taken before the action because the action may remove it. Afterwards it is
                // selected again only if still listed, so after a removal nothing is selected.
                LayoutObject item = Selected;
                if (item != null)
                {
                    action();
                    AfterEdit(_model.Objects.Contains(item) ? item : null);
                }
            };
            return button;
        }

        private void BuildPositionPanel()
        {
            // Four columns: row label, used box, value field, and percent box or unit label.
            for (int c = 0; c < 4; c++)
            {
                _position.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            }
            AddRow(new Label(), new Label { Content = Text("LayoutAnchorUsed") }, new Label { Content = Text("LayoutAnchorOffset") }, new Label { Content = Text("LayoutAnchorPercent") });
            for (int i = 0; i < LayoutValues.AnchorNames.Length; i++)
            {
                _used[i] = new CheckBox { VerticalAlignment = VerticalAlignment.Center };
                _offsets[i] = new TextBox { Width = 80 };
                _percent[i] = new CheckBox { VerticalAlignment = VerticalAlignment.Center };
                AddRow(new Label { Content = Text(LayoutValues.AnchorNames[i]) }, _used[i], _offsets[i], _percent[i]);
            }
            // Null cells are skipped by AddRow and leave their grid cell empty.
            AddRow(new Label { Content = Text("LayoutRotation") }, null, _rotation, null);
            AddRow(new Label { Content = Text("LayoutWidth") }, null, _width, _unit);
            AddRow(new Label { Content = Text("LayoutHeight") }, null, _height, null);
            _aspect.Content = Text("LayoutAspectRatio");
            AddRow(null, null, _aspect, null);

            // Check boxes commit on Click, which a user's click raises and setting IsChecked in
            // code does not. Text fields commit on LostFocus or Enter.
            foreach (CheckBox box in _used.Concat(_percent).Concat(new[] { _aspect }))
            {
                box.Click += (s, e) => Commit();
            }
            foreach (TextBox box in _offsets.Concat(new[] { _rotation, _width, _height }))
            {
                box.LostFocus += (s, e) => Commit();
                box.KeyDown += (s, e) =>
                {
                    if (e.Key == System.Windows.Input.Key.Enter)
                    {
                        Commit();
                    }
                };
            }
        }

        private void AddRow(params UIElement[] cells)
        {
            // The row count before adding is the new row's index.
            int row = _position.RowDefinitions.Count;
            _position.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            for (int c = 0; c < cells.Length; c++)
            {
                if (cells[c] != null)
                {
                    Grid.SetRow(cells[c], row);
                    Grid.SetColumn(cells[c], c);
                    ((FrameworkElement)cells[c]).Margin = new Thickness(2);
                    _position.Children.Add(cells[c]);
                }
            }
        }

        #endregion

        #region editing

        private LayoutObject Selected
        {
            get { return _list.SelectedItem as LayoutObject; }
        }

        /// <summary>Reads the current profile's layout objects again.</summary>
        public void Refresh()
        {
            // While set, Commit ignores field events and FinishedUpdateEvent reports false, until
            // the finally block clears it even after an error.
            _updating = true;
            try
            {
                _model.Load();
                PageWidth = LayoutValues.ToDip(_model.FormWidth);
                PageHeight = LayoutValues.ToDip(_model.FormHeight);
                foreach (LayoutObject item in _model.Objects)
                {
                    // The key is "LayoutKind" plus the kind name. For example, kind TextWatermark
                    // looks up "LayoutKindTextWatermark", and a missing key shows the key itself.
                    item.KindText = Text("LayoutKind" + item.Kind);
                }
                _list.Items.Refresh();
                // Selects the first object, or none when the list is empty. ShowSelected is also
                // called directly, because an index that stays 0 raises no SelectionChanged.
                _list.SelectedIndex = _model.Objects.Count > 0 ? 0 : -1;
                ShowSelected();
            }
            catch (Exception e)
            {
                // Errors are only logged, so the list may show what was read before the failure.
                Log("Refresh: " + e.Message);
            }
            finally
            {
                _updating = false;
            }
        }

        private void FillPresetList(DropDownButton button, string semantic)
        {
            // The New and Manage links show only when editor data is set.
            button.SetLinkVsibility(LayoutEditorData != null);
            Collection<DropDownItemTemplate> items = new ObservableCollection<DropDownItemTemplate>();
            // Without a profile the list is empty. The semantic is stored as well, because the
            // selection event only yields an index.
            _listed = _model.Profile == null ? new Collection<Preset>() : _model.PresetsFor(semantic);
            _listedSemantic = semantic;
            foreach (Preset preset in _listed)
            {
                items.Add(new OverlayItemTemplate { Name = preset.Metadata.Name, Description = preset.Metadata.Description });
            }
            // Setting ItemsList resets the selection to −1, so choosing the same preset again
            // still raises a selection change.
            button.ItemsList = items;
        }

        private void AddListed(int index)
        {
            // Ignores a cleared selection (−1) and any index outside the presets last listed.
            if (_listed == null || index < 0 || index >= _listed.Count)
            {
                return;
            }
            // A null result means the model found no layout for this semantic, and nothing is
            // added.
            LayoutObject item = _model.Add(_listedSemantic, _listed[index]);
            if (item == null)
            {
                Log("AddListed: no layout for " + _listedSemantic);
                return;
            }
            item.KindText = Text("LayoutKind" + item.Kind);
            AfterEdit(item);
        }

        private void RemoveSelected()
        {
            // AdditionalInfo still holds the selected object's kind from ShowSelected, so it
            // records the kind of the object about to be removed.
            SecondaryAdditionalInfo = AdditionalInfo;
            _model.Remove(Selected);
        }

        private void AfterEdit(LayoutObject select)
        {
            foreach (LayoutObject item in _model.Objects)
            {
                item.KindText = Text("LayoutKind" + item.Kind);
            }
            _list.Items.Refresh();
            // A null selection leaves the list unselected, and ShowSelected then disables the
            // panel.
            _list.SelectedItem = select;
            _undo.IsEnabled = _model.CanUndo;
            ShowSelected();
        }

        private void ShowSelected()
        {
            LayoutObject item = Selected;
            _position.IsEnabled = item != null;
            if (item == null)
            {
                return;
            }
            AdditionalInfo = item.Kind.ToString();
            // Restores the earlier value rather than false, so a call made inside Refresh leaves
            // _updating set until Refresh ends.
            bool updating = _updating;
            _updating = true;
            LayoutValues v = item.Values;
            for (int i = 0; i < v.Anchors.Length; i++)
            {
                _used[i].IsChecked = v.Anchors[i].IsUsed;
                _percent[i].IsChecked = v.Anchors[i].UsedPercentage;
                // A percentage offset is shown as stored. Any other offset is converted into the
                // object's unit.
                _offsets[i].Text = Format(v.Anchors[i].UsedPercentage ? v.Anchors[i].Offset : LayoutValues.ToUnit(v.Anchors[i].Offset, v.Unit));
            }
            // Stored in radians and shown in degrees: π/2 shows as 90.
            _rotation.Text = Format(v.Rotation * 180 / Math.PI);
            // Width is stored as a fraction of the form width. For example, 0.25 shows as
            // ToUnit(0.25 × FormWidth) in the object's unit.
            _width.Text = _shownWidth = Format(LayoutValues.ToUnit(v.Width * v.FormWidth, v.Unit));
            _height.Text = _shownHeight = Format(LayoutValues.ToUnit(v.Height * v.FormHeight, v.Unit));
            _aspect.IsChecked = v.UseAspectRatio;
            // The unit is trimmed and lower-cased into the key: " MM" looks up "LayoutUnit_mm",
            // and a null unit looks up "LayoutUnit_".
            _unit.Content = Text("LayoutUnit_" + (v.Unit ?? string.Empty).Trim().ToLowerInvariant());
            _updating = updating;
        }

        /// <summary>Takes the fields of the position panel into the selected object's layout.</summary>
        private void Commit()
        {
            LayoutObject item = Selected;
            // Ignores events raised while fields are being filled, and any event when nothing is
            // selected.
            if (_updating || item == null)
            {
                return;
            }
            // The model applies this delegate to the object's layout values. The list and panel
            // are redrawn only when Update returns true.
            bool changed = _model.Update(item, v =>
            {
                for (int i = 0; i < v.Anchors.Length; i++)
                {
                    v.Anchors[i].IsUsed = _used[i].IsChecked == true;
                    v.Anchors[i].UsedPercentage = _percent[i].IsChecked == true;
                    double offset;
                    // Text that does not parse keeps the stored offset.
                    if (Parse(_offsets[i].Text, out offset))
                    {
                        v.Anchors[i].Offset = v.Anchors[i].UsedPercentage ? offset : LayoutValues.FromUnit(offset, v.Unit);
                    }
                }
                double value;
                if (Parse(_rotation.Text, out value))
                {
                    // Degrees back to radians: 45 becomes π/4.
                    v.Rotation = value * Math.PI / 180;
                }
                // Only a changed, parsable, positive width is taken. Zero or negative values are
                // ignored.
                if (_width.Text != _shownWidth && Parse(_width.Text, out value) && value > 0)
                {
                    // The inverse of ShowSelected: the unit length is converted back and divided
                    // by the form width to give a fraction.
                    v.Width = LayoutValues.FromUnit(value, v.Unit) / v.FormWidth;
                    v.WidthHeightSet = true;
                }
                if (_height.Text != _shownHeight && Parse(_height.Text, out value) && value > 0)
                {
                    v.Height = LayoutValues.FromUnit(value, v.Unit) / v.FormHeight;
                    v.WidthHeightSet = true;
                }
                v.UseAspectRatio = _aspect.IsChecked == true;
            });
            if (changed)
            {
                AfterEdit(item);
            }
        }

        /// <summary>The original size of a text (its text in its font) or image (its file) object, in micrometres.</summary>
        private double[] MeasureObject(LayoutObject item)
        {
            // Only text and image watermarks have an original size; other kinds give null.
            if (item.Kind != LayoutObjectKind.TextWatermark && item.Kind != LayoutObjectKind.ImageWatermark)
            {
                return null;
            }
            try
            {
                // Missing elements fall back to Arial, size 12 and empty text. An unparsable
                // FontSize throws and ends in the catch, which returns null.
                XElement x = XElement.Parse(item.ObjectPreset.Serialize());
                double width, height;
                if (item.Kind == LayoutObjectKind.TextWatermark)
                {
                    // Without Bold, the weight is Medium rather than Normal.
                    Typeface typeface = new Typeface(new FontFamily((string)x.Element("FontName") ?? "Arial"),
                        Flag(x, "Italic") ? FontStyles.Italic : FontStyles.Normal, Flag(x, "Bold") ? FontWeights.Bold : FontWeights.Medium, FontStretches.Normal);
                    FormattedText text = new FormattedText((string)x.Element("WatermarkText") ?? string.Empty, CultureInfo.CurrentUICulture, FlowDirection.LeftToRight,
                        typeface, XmlConvert.ToDouble((string)x.Element("FontSize") ?? "12"), Brushes.Black);
                    // FormattedText measures in DIPs.
                    width = text.Width;
                    height = text.Height;
                }
                else
                {
                    string file = (string)x.Element("ImageFile");
                    if (string.IsNullOrEmpty(file))
                    {
                        return null;
                    }
                    // The share is the path up to the last backslash: \\server\dir\a.png gives
                    // \\server\dir. slash > 0 excludes a path whose only backslash comes first.
                    int slash = file.LastIndexOf('\\');
                    // Location "Local", in any case, never connects.
                    bool share = slash > 0 && !string.Equals((string)x.Element("Location"), "Local", StringComparison.OrdinalIgnoreCase);
                    if (share)
                    {
                        ConnectToServer(file.Substring(0, slash), (string)x.Element("UserName"), (string)x.Element("Password"));
                    }
                    // The finally block disconnects even when the file is missing or decoding
                    // throws.
                    try
                    {
                        if (!File.Exists(file))
                        {
                            return null;
                        }
                        // Reads the frame's size without caching its pixels. Width and Height are
                        // in DIPs, taking the image's DPI into account.
                        BitmapFrame frame = BitmapFrame.Create(new Uri(file, UriKind.Absolute), BitmapCreateOptions.DelayCreation, BitmapCacheOption.None);
                        width = frame.Width;
                        height = frame.Height;
                    }
                    finally
                    {
                        if (share)
                        {
                            DisconnectFromServer(file.Substring(0, slash));
                        }
                    }
                }
                // DIPs are 1/96 inch and an inch is 25400 µm, so 96 DIPs give 25400 µm. Any
                // non-positive size gives null.
                return width > 0 && height > 0 ? new[] { width * 25400 / 96, height * 25400 / 96 } : null;
            }
            catch (Exception e)
            {
                Log("MeasureObject: " + e.Message);
                return null;
            }
        }

        #endregion

        #region helpers

        private static bool Flag(XElement x, string name)
        {
            // Only the text "true", in any case, counts. A missing element is false.
            return string.Equals((string)x.Element(name), "true", StringComparison.OrdinalIgnoreCase);
        }

        private static string Format(double value)
        {
            // Two decimals in the current culture: 1.23456 gives "1.23" in English and "1,23" in
            // German.
            return Math.Round(value, 2).ToString(CultureInfo.CurrentCulture);
        }

        private static bool Parse(string text, out double value)
        {
            // Uses the same culture as Format, so a shown value parses back.
            return double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out value);
        }

        /// <summary>A string of the editor's resources.xaml (the key when there is none).</summary>
        private static string Text(string key)
        {
            // A failed load leaves an empty dictionary, which is kept and not loaded again.
            if (_resources == null)
            {
                try
                {
                    _resources = new ResourceDictionary { Source = new Uri("pack://application:,,,/LayoutEditor;component/resources.xaml", UriKind.Absolute) };
                }
                catch (Exception)
                {
                    _resources = new ResourceDictionary();
                }
            }
            // A missing or non-string resource returns the key itself.
            return _resources[key] as string ?? key;
        }

        private static void Log(string text)
        {
            ServiceClient.Utils.WriteLog(ServiceClient.Utils.LogClient, "LayoutEditorControl.cs", 0, "ERROR", text);
        }

        #endregion
    }
}
