/*
 * Holds the OEM, the deactivation page link, the activation e-mail and the user's comments for
 * binding, and raises PropertyChanged on every assignment. LoadCTMData fills the two links from
 * the OEM's customisation entries.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Ops;

namespace DeactivationClientLibrary
{
    /// <summary>
    /// What the manual deactivation window shows and sends. Strings are never null.
    /// </summary>
    public class DeactivationViewModel : INotifyPropertyChanged
    {
        private string oem = string.Empty;
        private string manualDeactivationURL = string.Empty;
        private string manualActivationEmail = string.Empty;
        private string comments = string.Empty;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Oem { get { return oem; } set { Set(ref oem, value, "Oem"); } }
        public string ManualDeactivationURL { get { return manualDeactivationURL; } set { Set(ref manualDeactivationURL, value, "ManualDeactivationURL"); } }
        public string ManualActivationEmail { get { return manualActivationEmail; } set { Set(ref manualActivationEmail, value, "ManualActivationEmail"); } }
        public string Comments { get { return comments; } set { Set(ref comments, value, "Comments"); } }

        /// <summary>
        /// Takes the deactivation page (CDL) and the activation e-mail (CAE) from the OEM's
        /// customisation file.
        /// </summary>
        public bool LoadCTMData(string oem)
        {
            Dictionary<string, string> ctm = UtilOps.ReadCustomization(oem);
            // Null means no customisation data could be read, so the caller gets false and every
            // property keeps its previous value.
            if (ctm == null)
            {
                return false;
            }
            string value;
            // A missing key leaves that property unchanged rather than clearing it.
            if (ctm.TryGetValue("CDL", out value)) ManualDeactivationURL = value;
            if (ctm.TryGetValue("CAE", out value)) ManualActivationEmail = value;
            return true;
        }

        private void Set(ref string field, string value, string name)
        {
            // Null is stored as empty so bindings never see null. The event fires even when the
            // value is unchanged.
            field = value ?? string.Empty;
            // The handler is copied first, so one removed on another thread cannot become null
            // between the check and the call.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
