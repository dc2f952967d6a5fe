// An action of a profile: one entry of the Actions page (an after-save action, e-mail, upload...),
// kept as an ActionPreset under the action's own preset ("... / action").
using WAFramework;

namespace NovaPDFComponent.ActionComponentNamespace
{
    /// <summary>
    /// Two outcomes for a failed action; ActionPreset.Default picks StopOperation.
    /// </summary>
    public enum FailActionType
    {
        StopOperation,
        Cancel
    }

    /// <summary>
    /// Stored settings of one action: whether it runs, its place in the run order, what a failure
    /// does and whether it may be removed.
    /// </summary>
    public class ActionPreset : Preset
    {
        public ActionPreset()
        {
        }

        /// <summary>
        /// The body is empty, so this does only what the base Preset copy constructor does.
        /// </summary>
        public ActionPreset(ActionPreset other)
            : base(other)
        {
        }

        public string ActionName { get; set; }
        public bool Execute { get; set; }
        public int ExecutionIndex { get; set; }
        public FailActionType FailAction { get; set; }
        public bool ShowSettingsDlg { get; set; }
        public bool AllowRemoval { get; set; }

        /// <summary>
        /// Calls base.Default first, then sets these properties. A defaulted action runs (Execute
        /// true), sits at index 0, stops the operation on failure, opens no settings dialog and may
        /// be removed.
        /// </summary>
        public override void Default()
        {
            base.Default();
            ActionName = string.Empty;
            Execute = true;
            ExecutionIndex = 0;
            FailAction = FailActionType.StopOperation;
            ShowSettingsDlg = false;
            AllowRemoval = true;
        }
    }

    /// <summary>
    /// Name is a plain auto-property and is not read or written through GetView or SetView, unlike
    /// the view properties that follow.
    /// </summary>
    public class ActionComponent : Component
    {
        /// <summary>The name the Actions page shows for the action.</summary>
        public string Name { get; set; }

        /// <summary>
        /// Each view property passes GetView and SetView the name of the matching ActionPreset
        /// property as a string, so a rename on either side must change this key as well.
        /// </summary>
        public string ActionNameView
        {
            get { return GetView<string>("ActionName"); }
            set { SetView("ActionName", value); }
        }

        public bool ExecuteView
        {
            get { return GetView<bool>("Execute"); }
            set { SetView("Execute", value); }
        }

        public int ExecutionIndexView
        {
            get { return GetView<int>("ExecutionIndex"); }
            set { SetView("ExecutionIndex", value); }
        }

        public FailActionType FailActionView
        {
            get { return GetView<FailActionType>("FailAction"); }
            set { SetView("FailAction", value); }
        }

        public bool ShowSettingsDlgView
        {
            get { return GetView<bool>("ShowSettingsDlg"); }
            set { SetView("ShowSettingsDlg", value); }
        }

        public bool AllowRemovalView
        {
            get { return GetView<bool>("AllowRemoval"); }
            set { SetView("AllowRemoval", value); }
        }
    }

    /// <summary>
    /// Binds a check box to the ShowSettingsDlgView property by its name string.
    /// </summary>
    public class ShowSettingsDlgAtom : PropertyAtom
    {
        public ShowSettingsDlgAtom() : base("ShowSettingsDlgView", AtomControlKind.CheckBox) { }
    }
}
