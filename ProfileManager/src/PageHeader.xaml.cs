/*
 * WPF header control that exposes PageTitle and PageDescription as string dependency properties,
 * so XAML can bind or style them. The CLR properties only forward to SetValue and GetValue.
 */
using System.Windows;
using System.Windows.Controls;

namespace ProfileManager
{
    /// <summary>
    /// Interaction logic for PageHeader.xaml
    /// </summary>
    public partial class PageHeader
    {
        /// <summary>
        /// Registered without metadata, so its default value is null and no change callback runs.
        /// </summary>
        public static readonly DependencyProperty PageTitleProperty =
            DependencyProperty.Register("PageTitle", typeof (string), typeof (PageHeader));

        public static readonly DependencyProperty PageDescriptionProperty =
            DependencyProperty.Register("PageDescription", typeof (string), typeof (PageHeader));

        public PageHeader()
        {
            InitializeComponent();
        }

        public string PageTitle
        {
            set { SetValue(PageTitleProperty, value); }
            get { return (string) GetValue(PageTitleProperty); }
        }

        public string PageDescription
        {
            set { SetValue(PageDescriptionProperty, value); }
            get { return (string) GetValue(PageDescriptionProperty); }
        }
    }
}
