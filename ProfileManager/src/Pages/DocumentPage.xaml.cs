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
            StackPanel  panel = FindName(( null == groupName ) ? _localPanelName : groupName ) as StackPanel;
            if( null != panel )
            {
                GroupHeader Hdr = FindName( "SecondGroupHeader" ) as GroupHeader ;

                if( null != Hdr )
                   Hdr.Visibility = Visibility.Collapsed ;

                
                foreach( UIElement ele in panel.Children )
                {
                    if( ele is StackPanel )
                    {
                        StackPanel MyPanel = ele as StackPanel;
                        foreach( UIElement ele2 in MyPanel.Children )
                        {
                            if( ele2 is NovaWork )
                                ( ele2 as NovaWork ).ApplyRestrictions( null ); 
                        }
                    }
                }
            }
        }
    }
}
