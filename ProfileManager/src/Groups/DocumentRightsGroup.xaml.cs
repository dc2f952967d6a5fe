/*
 * Sets up a document-rights settings group. InitComponents creates and initializes the rights
 * component, routes its pre- and post-modify events to inherited handlers, and shows or hides the
 * manage button. SetEventHandlers attaches caller-supplied handlers for preset selection and for
 * the header's add and remove buttons. Both act on controls created by InitializeComponent in the
 * constructor.
 */
using NovaPDFComponent.DocumentRightsComponentNamespace;
using System.Windows;

namespace ProfileManager.Groups
{
  /// <summary>
  /// Interaction logic for DocumentRightsGroup.xaml
  /// </summary>
  public partial class DocumentRightsGroup : NovaWork
  {
    public DocumentRightsGroup()
    {
      InitializeComponent();
    }

    public override void InitComponents(bool enableManagement)
    {
      IsAppChanging = true;
      RootComponent = new DocumentRightsComponent();
      RootComponent.InitView();
      RootComponent.PreModifyEvent += new WAFramework.Component.PreModifyEventHandler(PreModifyHandler);
      RootComponent.PostModifyEvent += new WAFramework.Component.PostModifyEventHandler(PostModifyValue);

      // Collapsed rather than Hidden, so the button takes no layout space when management is off.
      if (enableManagement)
      { DocumentRightsSelectionAtom.ManageButtonVisibility = Visibility.Visible; }
      else
      { DocumentRightsSelectionAtom.ManageButtonVisibility = Visibility.Collapsed; }
      IsAppChanging = false;
    }

    /// <summary>
    /// Handlers are added with +=, so calling this twice attaches each handler twice.
    /// </summary>
    public override void SetEventHandlers(RoutedEventHandler select, RoutedEventHandler add, RoutedEventHandler remove)
    {
      DocumentRightsSelectionAtom.PresetSelectionChanged += select;
      this.GroupHeader.AddButtonClick += add;
      this.GroupHeader.RemoveButtonClick += remove;
    }
  }
}
