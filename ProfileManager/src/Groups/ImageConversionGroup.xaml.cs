/*
 * Sets up the image conversion settings group. InitComponents creates the root component,
 * initializes its view, hooks its pre- and post-modify events to the group's handlers and sets the
 * manage button's visibility. SetEventHandlers attaches handlers supplied by the caller for preset
 * selection, add and remove.
 */
using System.Windows;
using System.Windows.Controls;
using NovaPDFComponent.ImageConversionComponentNamespace;
using WAFramework;
using NovaPDFUtils;

namespace ProfileManager.Groups
{
    /// <summary>
    /// Interaction logic for ImageConversionGroup.xaml
    /// </summary>
    public partial class ImageConversionGroup
    {
        /// <summary>
        /// Default Constructor
        /// </summary>
        public ImageConversionGroup()
            : base()
        {
            InitializeComponent();
        }

        /// <summary>
        /// InitComponent Method
        /// </summary>
        public override void InitComponents(bool enableManagement)
        {
            // IsAppChanging stays true for all of the setup below and is reset only at the end.
            this.IsAppChanging = true;
            this.RootComponent = new ImageConversionComponent();
            this.RootComponent.InitView();
            this.RootComponent.PreModifyEvent += this.PreModifyHandler;
            this.RootComponent.PostModifyEvent += this.PostModifyValue;
            // With enableManagement false, the button is Collapsed, so it takes no layout space.
            this.ImageConversionSelectionAtom.ManageButtonVisibility = enableManagement
                                                                           ? Visibility.Visible
                                                                           : Visibility.Collapsed;
            this.IsAppChanging = false;
        }

        /// <summary>
        /// Set up event handlers to the work class delegate method
        /// </summary>
        public override void SetEventHandlers(RoutedEventHandler select, RoutedEventHandler add, RoutedEventHandler remove)
        {
            // Handlers are added with +=, so calling this twice runs each of them twice.
            this.ImageConversionSelectionAtom.PresetSelectionChanged += select;
            this.GroupHeader.AddButtonClick += add;
            this.GroupHeader.RemoveButtonClick += remove;
        }
    }
}
