/*
 * A WPF header control for a settings group that shows a title and a caption, and can show add and
 * remove buttons. The title can be set directly as GroupTitle, or as Header, whose change callback
 * copies each new value into GroupTitle. Clicks on the control's own buttons are passed on as its
 * bubbling AddButtonClick and RemoveButtonClick events, so a page subscribes to the header rather
 * than to the buttons inside it. Both buttons start collapsed until their visibility properties
 * are set.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace ProfileManager
{
    /// <summary>
    /// Interaction logic for GroupHeader.xaml
    /// </summary>
    public partial class GroupHeader : UserControl
    {
        #region Fields

        private bool _isExpanded;
        private Path _expandPath;
        private Path _collapsePath;

        #endregion

        #region Constructors

        public GroupHeader()
        {
            InitializeComponent();
            // GroupHeaderBorder only exists once InitializeComponent has loaded the XAML, so the
            // fixed RGB border brush has to be set after that call.
            this.GroupHeaderBorder.BorderBrush = new SolidColorBrush(Color.FromRgb(0xA2, 0x00, 0x25));
        }

        #endregion

        #region Properties

        /// <summary>
        /// Holds the displayed title; writing Header also overwrites it, but writing it does not
        /// change Header.
        /// </summary>
        public string GroupTitle
        {
            get { return (string)GetValue(GroupTitleProperty); }
            set { SetValue(GroupTitleProperty, value); }
        }

        /// <summary>
        /// The title as the groups' XAML names it; it is shown as GroupTitle.
        /// </summary>
        public string Header
        {
            get { return (string)GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        /// <summary>
        /// A line of explanation under the title.
        /// </summary>
        public string Caption
        {
            get { return (string)GetValue(CaptionProperty); }
            set { SetValue(CaptionProperty, value); }
        }

        /// <summary>
        /// Defaults to Collapsed, so the add button stays hidden unless a page sets this to
        /// Visible; RemoveButtonVisibility works the same way.
        /// </summary>
        public Visibility AddButtonVisibility
        {
            get { return (Visibility)GetValue(AddButtonVisibilityProperty); }
            set { SetValue(AddButtonVisibilityProperty, value); }
        }

        public Visibility RemoveButtonVisibility
        {
            get { return (Visibility)GetValue(RemoveButtonVisibilityProperty); }
            set { SetValue(RemoveButtonVisibilityProperty, value); }
        }

        #endregion

        #region Dependency Properties

        public static readonly DependencyProperty GroupTitleProperty =
            DependencyProperty.Register("GroupTitle", typeof(string), typeof(GroupHeader));

        /// <summary>
        /// The callback runs only when Header's value actually changes, and it pushes the new
        /// value, null included, into GroupTitle; the copy goes one way only.
        /// </summary>
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register("Header", typeof(string), typeof(GroupHeader),
            new PropertyMetadata(null, (d, e) => ((GroupHeader)d).GroupTitle = (string)e.NewValue));

        public static readonly DependencyProperty CaptionProperty =
            DependencyProperty.Register("Caption", typeof(string), typeof(GroupHeader));

        public static readonly DependencyProperty AddButtonVisibilityProperty =
            DependencyProperty.Register("AddButtonVisibility", typeof(Visibility), typeof(GroupHeader),
            new PropertyMetadata(Visibility.Collapsed));

        public static readonly DependencyProperty RemoveButtonVisibilityProperty =
            DependencyProperty.Register("RemoveButtonVisibility", typeof(Visibility), typeof(GroupHeader),
            new PropertyMetadata(Visibility.Collapsed));
        #endregion

        #region RoutedEvents

        /// <summary>
        /// Bubbling, so handlers attached to any ancestor of the header receive it, as well as
        /// those added through AddButtonClick.
        /// </summary>
        public static readonly RoutedEvent AddButtonClickEvent = EventManager.RegisterRoutedEvent("AddButtonClick", RoutingStrategy.Bubble,
            typeof(RoutedEventHandler), typeof(GroupHeader));

        public event RoutedEventHandler AddButtonClick
        {
            add { AddHandler(AddButtonClickEvent, value); }
            remove { RemoveHandler(AddButtonClickEvent, value); }
        }

        /// <summary>
        /// Reuses the button's click arguments, retags them as AddButtonClickEvent and raises them
        /// from this control, so subscribers see the header's event rather than the inner button's
        /// Click.
        /// </summary>
        private void AddButton_Click(object sender, RoutedEventArgs e)
        {
            e.RoutedEvent = AddButtonClickEvent;
            RaiseEvent(e);
        }

        public static readonly RoutedEvent RemoveButtonClickEvent = EventManager.RegisterRoutedEvent("RemoveButtonClick", RoutingStrategy.Bubble,
            typeof(RoutedEventHandler), typeof(GroupHeader));

        public event RoutedEventHandler RemoveButtonClick
        {
            add { AddHandler(RemoveButtonClickEvent, value); }
            remove { RemoveHandler(RemoveButtonClickEvent, value); }
        }

        /// <summary>
        /// Same retag-and-raise step as AddButton_Click, for the remove button.
        /// </summary>
        private void RemoveButton_Click(object sender, RoutedEventArgs e)
        {
            e.RoutedEvent = RemoveButtonClickEvent;
            RaiseEvent(e);
        }

        #endregion
    }
}
