using System;
using System.Linq;
using WAFramework;
namespace ProfileManager.Pages
{
    /// <summary>
    /// Defines the structure of the event that is generated when a new layout is added in a 
    /// management page
    /// </summary>
    public class AddLayoutEventDef
    {
        /// <summary>
        /// Delegate for the AddLayoutDelegate
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="objPreset"></param>
        public delegate void AddLayoutDelegate(object sender, Preset objPreset);
        /// <summary>
        /// Event defintion for the AddLayoutEvent
        /// </summary>
        public event AddLayoutDelegate AddLayoutEvent;

        /// <summary>
        /// Method that defines the behavior of the event when raised
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="objPreset"></param>
        private void OnAddLayoutEvent(object sender, Preset objPreset)
        {
            if (AddLayoutEvent != null)
            {
                AddLayoutEvent(sender, objPreset);
        }
        }

        /// <summary>
        /// Method that is called from child pages to raise the AddLayoutEvent;
        /// </summary>
        public void AddLayout(Preset objPreset)
        {
            OnAddLayoutEvent(this, objPreset);
        }
    }
}
