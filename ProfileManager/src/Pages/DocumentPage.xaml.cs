/*
 * Hide collapses a fixed group header and calls ApplyRestrictions(null) on NovaWork elements found
 * two levels inside a named StackPanel.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace ProfileManager.Pages
{
    /// <summary>
    /// Interaction logic for DocumentPage.xaml
    /// </summary>
    public partial class DocumentPage : NovaWork
    {
        public DocumentPage()
        {
            this.InitializeComponent();
        }

        public void Hide( string groupName )
        {
            // A null groupName falls back to _localPanelName; if no StackPanel matches, Hide
            // changes nothing, not even the header.
            StackPanel  panel = FindName(( null == groupName ) ? _localPanelName : groupName ) as StackPanel;
            if( null != panel )
            {
                // This header name is fixed, whatever panel was chosen.
                GroupHeader header = FindName( "SecondGroupHeader" ) as GroupHeader ;

                if( null != header )
                   header.Visibility = Visibility.Collapsed ;

                
                // Only StackPanels directly in the panel are opened, so NovaWork elements nested
                // deeper are skipped.
                foreach( UIElement element in panel.Children )
                {
                    if( element is StackPanel )
                    {
                        StackPanel childPanel = element as StackPanel;
                        foreach( UIElement child in childPanel.Children )
                        {
                            if( child is NovaWork )
                                ( child as NovaWork ).ApplyRestrictions( null ); 
                        }
                    }
                }
            }
        }
    }
}
