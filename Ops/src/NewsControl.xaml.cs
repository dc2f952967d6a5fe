/*
 * User control that shows announcements. The full constructor builds a news-type Announcements
 * object from the product and licence details and adds the element it returns to the grid.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using novaPDF.Customization;

namespace Ops
{
    /// <summary>
    /// Interaction logic for NewsControl.xaml
    /// </summary>
    public partial class NewsControl : UserControl
    {
        public Announcements announcements;
        string oemID;

        /// <summary>
        /// This constructor does not call InitializeComponent, so its XAML content is never loaded.
        /// </summary>
        public NewsControl()
        {
            
        }

        public NewsControl(string productKey, string oemID, string context, string ctmAnnLink, int trialDay, bool isUserContext, string productName,
            int major, int minor, int build, ImageSource icon, UIElement parent, bool checkAnn = true)
        {
            InitializeComponent();
            this.oemID = oemID;
            announcements = new Announcements(productKey, oemID, context, ctmAnnLink, trialDay, isUserContext, 
                productName, major, minor, build, icon, parent, AddType.News, checkAnn);            
            // ReadAnnouncements may return null, and the grid then stays empty.
            var host = announcements.ReadAnnouncements();
            if (host != null)
                webBrowserGrid.Children.Add(host);
            
        }
    }
}
