using System;

namespace ProfileManager.Pages
{
    /// <summary>
    /// This object defines the way the actions that reference a referenced object, that has been changed, can see that are are modified and do the appropriate changes
    /// </summary>
    public class UpdateActionsReferencesEventDef
    {
        /// <summary>
        /// Delegate definition for UpdateActionsReferencesDelegate
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public delegate void UpdateActionsReferencesDelegate(object sender, EventArgs e);

        /// <summary>
        /// Event that updates the actions
        /// </summary>
        public event UpdateActionsReferencesDelegate UpdateActionsReferencesEvent;

        /// <summary>
        /// Event handler for updating actions
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnUpdateActionsReferencesEvent(object sender, EventArgs e)
        {
            if (UpdateActionsReferencesEvent != null)
            {
                UpdateActionsReferencesEvent(sender, e);
            }
        }

        /// <summary>
        /// Public method exposed by the event definition to be used in the Actions that need to update the references
        /// </summary>
        public void UpdateActionsReferences()
        {
            OnUpdateActionsReferencesEvent(this, null);
        }
    }
}
