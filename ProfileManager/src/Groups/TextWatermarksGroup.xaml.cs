/*
 * Hosts the text watermarks component in a NovaWork group. InitComponents creates the component
 * and builds its view. It attaches only the pre-modify and post-modify handlers, with no
 * changed-value subscription. It then subscribes the component to global value updates and sets
 * the manage button's visibility. SetEventHandlers connects preset selection and the header's add
 * and remove clicks to the caller's handlers.
 */
using System.Windows;
using WAFramework;

namespace ProfileManager.Groups
{
    /// <summary>
    /// Interaction logic for TextWatermarksGroup.xaml
    /// </summary>
    public partial class TextWatermarksGroup : NovaWork
    {
        public TextWatermarksGroup()
            : base()
        {
            InitializeComponent();
        }
        
        public override void InitComponents(bool enableManagement)
        {
            IsAppChanging = true;
            RootComponent = new NovaPDFComponent.TextWatermarksComponentNamespace.TextWatermarksComponent();
            RootComponent.InitView();
            RootComponent.PreModifyEvent += PreModifyHandler;
            RootComponent.PostModifyEvent += PostModifyValue;
            WafGlobalInformation.Instance.ValuesUpdated += RootComponent.GlobalInformationUpdated;
            ((NovaPDFComponent.TextWatermarksComponentNamespace.TextWatermarksSelectionAtom)RootComponent.Selection).ManageButtonVisibility = enableManagement ? Visibility.Visible : Visibility.Collapsed;
            IsAppChanging = false;

        }

        public override void SetEventHandlers(RoutedEventHandler select, RoutedEventHandler add, RoutedEventHandler remove)
        {
            // The handlers are added with +=, so a second call attaches each of them a second
            // time.
            TextWatermarksSelectionAtom.PresetSelectionChanged += select;
            GroupHeader.AddButtonClick += add;
            GroupHeader.RemoveButtonClick += remove;

        }
        
    }
}
