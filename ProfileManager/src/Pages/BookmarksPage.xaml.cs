using CTLUtil;

namespace ProfileManager.Pages
{
    /// <summary>
    /// Interaction logic for BookmarksPage.xaml
    /// </summary>
    public partial class BookmarksPage : NovaWork
    {
        public BookmarksPage()
        {
            // BookmarksPanel starts empty, and this constructor adds nothing to it.
            InitializeComponent();
        }
    }
}
