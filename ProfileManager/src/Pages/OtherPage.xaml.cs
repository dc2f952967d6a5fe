/*
 * A NovaWork page that only loads its XAML; it adds no code of its own and overrides no base
 * members.
 */
using System.Windows;
using System.Windows.Controls;
using NovaPDFUtils;
using NovaPDFComponent.NovaProfileComponentNamespace;

namespace ProfileManager.Pages
{
    /// <summary>
    /// Interaction logic for OtherPage.xaml
    /// </summary>

    public partial class OtherPage : NovaWork
    {
        public OtherPage()
        {
            InitializeComponent();
        }
    }
}
