/*
 * Gathers shared constants for the Ops code: registry key and value names, names of companion
 * applications, message names, default captions and links, a date format and a few numeric limits.
 * Because they are const, C# copies their values into every calling assembly at compile time, so
 * changing one needs every project that references it rebuilt.
 */
namespace Ops
{
    public class Constants
    {
        /// <summary>
        /// Company folder segment for registry and data paths; the paths in CheckUpdatesWindow
        /// spell this segment out literally, so renaming it here does not move those keys.
        /// </summary>
        public const string COMPANY = "Prilaria";

        /// <summary>
        /// Root hive names held as text, not as RegistryKey objects.
        /// </summary>
        public const string CURRENT_USER = @"HKEY_CURRENT_USER";
        public const string LOCAL_MACHINE = @"HKEY_LOCAL_MACHINE";

        public const string INSTALL_KEY = "Install";

        public const string HIDE_NEWS = "HideNews";

        public const string SOFTWARE_KEY = "SOFTWARE";
        public const string NEWS_KEY = "News";
        public const string ANNOUNCEMENTS_KEY = "ShownAnnouncements";
        public const string HIDE_UPGRADE = "HideUpgradeInfo";

        /// <summary>
        /// Per-user value holding "1" or "0" stored as a string; CheckUpdatesWindow writes it on OK
        /// and, when reading, treats anything but "1" as off.
        /// </summary>
        public const string AUTOMATIC_UPDATE_KEY = "AutomaticUpdate";

        /// <summary>
        /// Holds "D", "W" or "M"; when CheckUpdatesWindow reads it, a missing or other value
        /// selects weekly.
        /// </summary>
        public const string UPDATE_INTERVAL_KEY = "UpdateInterval";

        public const string UPDATE_DATE_KEY = "UpdatedDate";

        public const string REGIONAL_SETTINGS_KEY = "RegionalSettingLanguage";
        public const string LANGUAGE_KEY = "Language";

        public const string STARTUP_CHANGE_TAB = "StartupChangeTab";
        public const string PRINTERSMANAGER_CHANGE_TAB = "PrintersManagerChangeTab";
        public const string MONITOR_CHANGE_TAB = "MonitorChangeTab";

        /// <summary>
        /// Holds the same text as SEND_TELEMETRY_KEY below, but the two are separate constants, so
        /// editing one leaves the other unchanged.
        /// </summary>
        public const string SEND_TELEMETRY_MSG = "SendTelemetry";
        public const string ACTIVATE_OAUTH = "ActivateOAuth";

        public const string SEND_TELEMETRY_KEY = "SendTelemetry";
        public const string LAST_INSTALL_SEND_TELEMETRY = "LastInstallSendTelemetry";

        /// <summary>
        /// Names of companion applications, in the form passed to UtilOps.StartApplication.
        /// </summary>
        public const string STARTUP_APP = "Startup";
        public const string STARTUPDO_APP = "StartupDo";
        public const string PRINTERMANAGER_APP = "PrinterManager";
        public const string MONITOR_APP = "Monitor";
        public const string ACTIVATIONCLIENT_APP = "ActivationClient";
        public const string DEACTIVATIONCLIENT_APP = "DeactivationClient";
        public const string GOOGLEANALYTICS_APP = "GoogleAnalytics";
        /// <summary>
        /// Passed to UtilOps.StartApplication together with "/force" by the Check Now button in
        /// CheckUpdatesWindow.
        /// </summary>
        public const string UPDATEAPPLICATION_APP = "UpdateApplication";

        public const string SERVER_RESTART_EXE = "ServerRestart.exe";

        public const string DEFAULT_PRIVACY_POLICY = "http://www.vendor.example/privacy-policy.html";
        public const string DEFAULT_MAGAZINE_DESC = "Get a Free Key and Activate the program to use it";
        public const string DEFAULT_BUY_CAPTION = "Get free key";
        public const string DEFAULT_UPGRADE_CAPTION = "Upgrade to pro";
        public const string DEFAULT_ANN_LINK = "http://secure.vendor.example/frontend_dev.php/announcements/";

        public const string SERVICE_PORT = "ServicePort";

        public const string MANUAL_KEY = "Manual";
        public const string ADDITIONAL_INFO_KEY = "AdditionalInfo";

        public const string MSG_LICENSE_CHANGED = "LicenseChanged";
        public const string MSG_LICENSE_DEACTIVATED = "LicenseDeactivated";
        public const string MSG_LICENSE_REFRESH = "RefreshLicense";
        public const string MSG_ACTIVATE_WINDOW = "ActivateWindow";
        public const string MSG_LICENSES_UPDATED = "LicensesDataUpdated";
        public const string MSG_PRESET_SAVED = "WAFPresetSaved";
        public const string MSG_LANGUAGE_CHANGED = "LanguageChanged";
        public const string MSG_ACTIVE_PRESET_CHANGED = "WAFPresetActiveChanged";
        public const string MSG_ADD_PRINTER = "novaPDFAddPrinter";
        public const string MSG_DELETE_PRINTER = "novaPDFDeletePrinter";

        /// <summary>
        /// A .NET custom date format: four-digit year, full month name and two-digit day, separated
        /// by spaces; the month name follows the formatting culture.
        /// </summary>
        public const string DATE_FORMAT_YMD = "yyyy MMMM dd";

        public const string DRIVER_PATH = "DriverPath";
        
        public const string GUI_PATH = "GUIPath";
        public const string Client_PATH = "ClientPath";

        public const string ACTIVATION_KEY = "Activation";

        public const string LAST_ANNOUNCEMENTS_CHECK_KEY = "LastAnnouncementsCheck";

        public const string ACTIVE_PROFILE_KEY = "ActiveProfileGUID";
        public const string SHOW_SELECT_PROFILE = "ShowSelectProfileDialog";

        public const string DO_NOT_SHOW_ACTIVE_PROFILE = "ActiveProfileDoNotShowWarning";

        public const string SET_ACTIVE_PROFILE = "SetActiveProfile";

        public const int MONITOR_MAX_NEW_RECORDS = 1000;

        public const int DEACTIVATION_MAX_REQUEST_LENGTH = 2048;

        public const string LAST_MUST_SHOW = "LastMustShowDate";

        public const string LANGUAGE_INFO = "LanguageInfo";
        public const string LANGUAGE_ID = "LanguageId";

        public const int INSTALLER_FILES_COUNT = 50;

        /// <summary>
        /// Help topic id kept as text; CheckUpdatesWindow.OpenHelp likewise hands its topic id to
        /// ShowHelp as a string.
        /// </summary>
        public const string BACKUP4ALL_MONITOR_HELP = "1078";

        public const string CRYPT_PASSWORD = "CRYPT_PASSWORD_PLACEHOLDER";

    }
}
