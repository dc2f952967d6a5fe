namespace ProfileManager.Pages
{
    /// <summary>
    /// Interaction logic for GeneralPage.xaml: the profile's name, description and admin tools,
    /// its PDF version and PDF/A, its save options and its merge settings. ProfilePages fills and binds the panels.
    /// </summary>
    public partial class GeneralPage : NovaWork
    {
        public GeneralPage()
        {
            InitializeComponent();
        }
    }
}
