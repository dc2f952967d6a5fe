using System.Windows.Controls;

namespace ProfileManager.Pages
{
    /// <summary>
    /// Interaction logic for GraphicsPage.xaml
    /// </summary>
    public partial class GraphicsPage : NovaWork
    {
        /// <summary>
        /// Class Constructor
        /// </summary>
        public GraphicsPage()
        {
            InitializeComponent();
        }
    }
}
