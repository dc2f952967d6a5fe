/*
 * Builds the action settings group: InitComponents creates an ActionComponent as the root,
 * initializes its view, and routes its pre- and post-modify events to inherited NovaWork handlers.
 */
using CTLUtil;
using NovaPDFComponent.ActionComponentNamespace;

namespace ProfileManager.Groups
{
    // Interaction logic for ActionGroup.xaml
    public partial class ActionGroup : NovaWork
    {
        public ActionGroup()
        {
            InitializeComponent();
        }

        public override void InitComponents(bool enableManagement)
        {
            // IsAppChanging is true only while the root component is created and wired, and is
            // cleared afterwards.
            IsAppChanging = true;
            RootComponent = new ActionComponent();
            RootComponent.InitView();
            RootComponent.PreModifyEvent += PreModifyHandler;
            RootComponent.PostModifyEvent += PostModifyValue;
            IsAppChanging = false;
        }
    }
}
