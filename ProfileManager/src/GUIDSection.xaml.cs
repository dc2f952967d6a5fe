/*
 * A user control whose constructor only loads its XAML-defined content; it has no further logic.
 */
using System.Windows;
using System.Windows.Controls;
using NovaPDFComponent;
using NovaPDFComponent.SecurityComponentNamespace;
using WAFramework;


namespace ProfileManager
{
    public partial class GUIDSection : UserControl
    {
        public GUIDSection()
        {
            InitializeComponent();
        }
    }
}
