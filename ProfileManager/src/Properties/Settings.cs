/*
 * User-scoped settings kept through ApplicationSettingsBase, each property reading and writing the
 * base indexer under its own name as a string key and casting the stored object to double or bool.
 * The attribute defaults are text parsed into the property type, so a first run starts at 100, 100
 * with a 1100 by 720 window.
 */
using System.Configuration;

namespace ProfileManager.Properties
{
    /// <summary>
    /// The user's window placement (read and written by UserPreferences). UpgradeRequired starts
    /// true so that a new version takes over the previous version's values once.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the one shared instance so that reads and writes from different
        /// threads are serialized.
        /// </summary>
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [UserScopedSetting, DefaultSettingValue("100")]
        public double WindowTop
        {
            // The key must match a declared setting name exactly; the indexer throws for an
            // unknown name, and the cast fails if the stored value is of another type.
            get { return (double)this["WindowTop"]; }
            set { this["WindowTop"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("100")]
        public double WindowLeft
        {
            get { return (double)this["WindowLeft"]; }
            set { this["WindowLeft"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("720")]
        public double WindowHeight
        {
            get { return (double)this["WindowHeight"]; }
            set { this["WindowHeight"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("1100")]
        public double WindowWidth
        {
            get { return (double)this["WindowWidth"]; }
            set { this["WindowWidth"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool Maximized
        {
            get { return (bool)this["Maximized"]; }
            set { this["Maximized"] = value; }
        }

        /// <summary>
        /// Because it defaults to True, any user who has no stored value yet reads True.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool UpgradeRequired
        {
            get { return (bool)this["UpgradeRequired"]; }
            set { this["UpgradeRequired"] = value; }
        }
    }
}
