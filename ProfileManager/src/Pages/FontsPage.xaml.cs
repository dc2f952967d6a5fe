/*
 * A NovaWork page whose constructor only loads its XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;


namespace ProfileManager.Pages
{
    public partial class FontsPage : NovaWork
    {
        public FontsPage()
        {
            InitializeComponent();
        }
    }
}
