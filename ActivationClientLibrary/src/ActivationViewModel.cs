/*
 * Holds the activation window's bound values and raises PropertyChanged whenever a string property
 * or Quantity is assigned, even to the same value. The auto-properties HasActivation,
 * ManualActivationStarted, FirstActivation and LicenseType raise nothing, so bindings to them do
 * not refresh on their own; CheckStatus assigns them. LoadCTMData overwrites three of the strings
 * from the OEM's customisation dictionary.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Ops;

namespace ActivationClientLibrary
{
    /// <summary>
    /// What the activation window shows and sends: the key, the registration details, the manual
    /// activation's licence file and the OEM's customisation links. Strings are never null.
    /// </summary>
    public class ActivationViewModel : INotifyPropertyChanged
    {
        private string oem = string.Empty;
        private string productKey = string.Empty;
        private string firstName = string.Empty;
        private string lastName = string.Empty;
        private string email = string.Empty;
        private string company = string.Empty;
        private string comments = string.Empty;
        private string licenseFilePath = string.Empty;
        private string manualActivationEmail = string.Empty;
        private string webServiceURL = string.Empty;
        /// <summary>
        /// Keeps the default address until a customisation file supplies CPP.
        /// </summary>
        private string privacyPolicyURL = Constants.DEFAULT_PRIVACY_POLICY;
        private string stateMessage = string.Empty;
        /// <summary>
        /// Sent as the licence count with each activation call; starts at 1.
        /// </summary>
        private int quantity = 1;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Oem { get { return oem; } set { Set(ref oem, value, "Oem"); } }
        public string ProductKey { get { return productKey; } set { Set(ref productKey, value, "ProductKey"); } }
        public string FirstName { get { return firstName; } set { Set(ref firstName, value, "FirstName"); } }
        public string LastName { get { return lastName; } set { Set(ref lastName, value, "LastName"); } }
        public string Email { get { return email; } set { Set(ref email, value, "Email"); } }
        public string Company { get { return company; } set { Set(ref company, value, "Company"); } }
        public string Comments { get { return comments; } set { Set(ref comments, value, "Comments"); } }
        public string LicenseFilePath { get { return licenseFilePath; } set { Set(ref licenseFilePath, value, "LicenseFilePath"); } }
        public string ManualActivationEmail { get { return manualActivationEmail; } set { Set(ref manualActivationEmail, value, "ManualActivationEmail"); } }
        public string WebServiceURL { get { return webServiceURL; } set { Set(ref webServiceURL, value, "WebServiceURL"); } }
        public string PrivacyPolicyURL { get { return privacyPolicyURL; } set { Set(ref privacyPolicyURL, value, "PrivacyPolicyURL"); } }

        /// <summary>The licence state CheckStatus found, as the window shows it.</summary>
        public string StateMessage { get { return stateMessage; } set { Set(ref stateMessage, value, "StateMessage"); } }

        /// <summary>
        /// Takes any value, including zero or a negative one, with no check.
        /// </summary>
        public int Quantity
        {
            get { return quantity; }
            set { quantity = value; OnPropertyChanged("Quantity"); }
        }

        public bool HasActivation { get; set; }
        public bool ManualActivationStarted { get; set; }
        public bool FirstActivation { get; set; }
        public LicenseType LicenseType { get; set; }

        /// <summary>
        /// Takes the activation e-mail (CAE), the web service's folder (CWL without its file name)
        /// and the privacy policy (CPP) from the OEM's customisation file.
        /// </summary>
        public bool LoadCTMData(string oem)
        {
            // A null result leaves every property unchanged and returns false; keys absent from
            // the dictionary likewise leave their earlier values.
            Dictionary<string, string> ctm = UtilOps.ReadCustomization(oem);
            if (ctm == null)
            {
                return false;
            }
            string value;
            if (ctm.TryGetValue("CAE", out value)) ManualActivationEmail = value;
            // Keeps everything before the last '/', so "a/b/Api.asmx" becomes "a/b". A value with
            // no '/', or with only a leading one, leaves WebServiceURL as it was.
            // ActivateButton_Click appends the service's own file name back.
            if (ctm.TryGetValue("CWL", out value) && value.LastIndexOf('/') > 0) WebServiceURL = value.Substring(0, value.LastIndexOf('/'));
            if (ctm.TryGetValue("CPP", out value)) PrivacyPolicyURL = value;
            return true;
        }

        /// <summary>
        /// Null becomes an empty string, so code such as ProductKey.Trim() can call members without
        /// a null check.
        /// </summary>
        private void Set(ref string field, string value, string name)
        {
            field = value ?? string.Empty;
            OnPropertyChanged(name);
        }

        private void OnPropertyChanged(string name)
        {
            // The handler is copied first so that a subscriber removed between the check and the
            // call cannot leave a null delegate to invoke.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
