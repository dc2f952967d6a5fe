/*
 * Code-behind for the security page, whose constructor only loads the content defined in its XAML.
 */
using System.Windows;
using WAFramework;
using NovaPDFComponent.NovaProfileComponentNamespace;
using System.Windows.Controls;
using ServiceClient.WAFService;

namespace ProfileManager.Pages
{
    /// <summary>
    /// Interaction logic for SecurityPage.xaml
    /// </summary>
    public partial class SecurityPage
    {
        public SecurityPage()
        {
            InitializeComponent();
        }        
    }
}
