using System.Windows.Controls;

namespace ProfileManager
{
    /// <summary>
    /// The warning line a group shows above its settings.
    /// </summary>
    public partial class WarningControl : UserControl
    {
        public WarningControl()
        {
            InitializeComponent();
        }
    }
}
