using System;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Win32;
using Ops;

namespace novaPDF.Customization
{
    /// <summary>
    /// Where the announcements are shown: News is the news panel.
    /// </summary>
    public enum AddType
    {
        News
    }

    /// <summary>
    /// The vendor's announcements page for this installation: the page at the customisation's
    /// announcements link (Constants.DEFAULT_ANN_LINK when it has none), asked with the OEM, key,
    /// context, trial day, product and version, shown in a browser.
    /// </summary>
    public class Announcements
    {
        public const string NOVAPDF_TRIAL_CONTEXT = "trial";

        private readonly string productKey;
        private readonly string oemID;
        private readonly string context;
        private readonly string link;
        private readonly int trialDay;
        private readonly bool isUserContext;
        private readonly string productName;
        private readonly string version;
        private readonly AddType type;
        private readonly bool checkAnn;

        public Announcements(string productKey, string oemID, string context, string ctmAnnLink, int trialDay, bool isUserContext, string productName,
            int major, int minor, int build, ImageSource icon, UIElement parent, AddType type, bool checkAnn = true)
        {
            this.productKey = productKey;
            this.oemID = oemID;
            this.context = context;
            this.link = string.IsNullOrEmpty(ctmAnnLink) ? Constants.DEFAULT_ANN_LINK : ctmAnnLink;
            this.trialDay = trialDay;
            this.isUserContext = isUserContext;
            this.productName = productName;
            this.version = major + "." + minor + "." + build;
            this.type = type;
            this.checkAnn = checkAnn;
        }

        /// <summary>
        /// The address asked for: the link with the installation's values as query arguments.
        /// </summary>
        private Uri GetAddress()
        {
            StringBuilder query = new StringBuilder(link);
            query.Append(link.Contains("?") ? "&" : "?");
            query.Append("oem=").Append(Uri.EscapeDataString(oemID ?? string.Empty));
            query.Append("&key=").Append(Uri.EscapeDataString(productKey ?? string.Empty));
            query.Append("&context=").Append(Uri.EscapeDataString(context ?? string.Empty));
            query.Append("&trialday=").Append(trialDay);
            query.Append("&user=").Append(isUserContext ? 1 : 0);
            query.Append("&product=").Append(Uri.EscapeDataString(productName ?? string.Empty));
            query.Append("&version=").Append(version);
            query.Append("&type=").Append(type.ToString().ToLower());
            Uri address;
            return Uri.TryCreate(query.ToString(), UriKind.Absolute, out address) &&
                (address.Scheme == Uri.UriSchemeHttp || address.Scheme == Uri.UriSchemeHttps) ? address : null;
        }

        /// <summary>
        /// The browser that shows the announcements, or null when the user hid the news (Settings,
        /// HideNews) or the link is not a web address. With checkAnn the time of the check is kept
        /// (News\LastAnnouncementsCheck).
        /// </summary>
        public UIElement ReadAnnouncements()
        {
            string oemKey = Constants.SOFTWARE_KEY + "\\" + Constants.COMPANY + "\\" + productName + " " +
                (Assembly.GetEntryAssembly() ?? typeof(Announcements).Assembly).GetName().Version.Major + "\\" + oemID;
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(oemKey))
            {
                if (key != null && string.Equals(key.GetValue(Constants.HIDE_NEWS) as string, "True", StringComparison.OrdinalIgnoreCase))
                {
                    return null;
                }
            }
            Uri address = GetAddress();
            if (address == null)
            {
                return null;
            }
            WebBrowser browser = new WebBrowser();
            browser.Navigate(address);
            if (checkAnn)
            {
                using (RegistryKey newsKey = Registry.CurrentUser.CreateSubKey(oemKey + "\\" + Constants.NEWS_KEY))
                {
                    newsKey.SetValue(Constants.LAST_ANNOUNCEMENTS_CHECK_KEY, DateTime.UtcNow.ToString("o"));
                }
            }
            return browser;
        }
    }
}
