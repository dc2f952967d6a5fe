using System;

namespace ProfileManager.Pages
{
    /// <summary>
    /// This object defines the way the child pages can refresh the profile list and provides a delegate and an event
    /// </summary>
    public class RefreshListsEventDef
    {
        /// <summary>
        /// Delegate definition for RefreshListsDelegate
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public delegate void RefreshListsDelegate(object sender, EventArgs e);

        /// <summary>
        /// Event that refreshes the profile list
        /// </summary>
        public event RefreshListsDelegate RefreshListEvent;

        /// <summary>
        /// Event handler for RefreshListEvent
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnRefreshListEvent(object sender, EventArgs e)
        {
            if(RefreshListEvent!=null)
            {
                RefreshListEvent(sender, e);
            }
        }

        /// <summary>
        /// Public method exposed by the event definition to be used in child pages for refreshing the profiles list
        /// </summary>
        public void Refresh()
        {
            OnRefreshListEvent(this, null);
        }
    }
}
