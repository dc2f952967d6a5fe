/*
 * Defines the integer codes this library uses for activation replies, help topics, license and
 * product editions, operation kinds, license states and status kinds. Every member has an explicit
 * value, so converting to and from numbers relies on those values, not declaration order.
 */
namespace ActivationClientLibrary
{
    /// <summary>
    /// Values are neither contiguous nor ascending in declaration order; casting any other int
    /// still succeeds but names no member, and Enum.IsDefined tells whether a number matches.
    /// </summary>
    public enum ActivationResponses
    {
        SUCCESS = 0,
        INVALID_STICKER = 1,
        INVALID_HWID = 2,
        STICKER_NOT_FOUND_ACT = 31,
        STICKER_NOT_FOUND_DEACT = 32,
        INVALID_KEY_FOR_OEM = 33,
        BLACKLIST = 4,
        ALREADY_ACTIVATED = 5,
        ALREADY_ACTIVATED_CAMPAIGN = 51,
        INV_REQUEST = 6,
        REACTIV_MORE = 7,
        EXPIRED_KEY = 8,
        OLD_KEY = 9,
        NO_ACTIV_FOUND = 13,
        UPGRADED = 34,
        DOWNGRADED = 35,
        BLOCK_HWID_KEY = 36,
        BLOCK_ROTATION = 37,
        BLOCK_HWID = 40,
        HAS_SECRET_KEY = 41,
    }

    public enum HelpConstants
    {
        activate = 52,
        trial = 1472,
        online_activation = 1473,
        manual_activation = 1474,
        features_matrix = 31,
        license_types = 1809,
    }

    public enum LicenseEdition
    {
        ComputerFixed = 0,
        ComputerFloating = 1,
        UserFixed = 2,
        UserFloating = 3,
    }

    /// <summary>
    /// Internal, so only code in this assembly can use it, unlike the public enums here.
    /// </summary>
    internal enum OperationType
    {
        Activation = 0,
        Deactivation = 1,
        Trial = 2,
    }

    public enum ProductEdition
    {
        Professional = 0,
        Standard = 1,
        Lite = 2,
    }

    /// <summary>
    /// Numbered 0 through 18 without gaps; None is the default of an unset field.
    /// </summary>
    public enum States
    {
        None = 0,
        Unknown = 1,
        ExpiredOldTrial = 2,
        BlockedHDWID = 3,
        BlockedKey = 4,
        ActiveTrial = 5,
        ExpiredCurrentTrial = 6,
        ExpiredLicense = 7,
        BlacklistedLicense = 8,
        ActiveLicense = 9,
        LicenseIncomplete = 10,
        GraceExpiredLicenseIncomplete = 11,
        GracePeriodLicense = 12,
        MustReactivateLicense = 13,
        ErrorLicense = 14,
        ValidLicense = 15,
        UnlicensedMagazine = 16,
        MagazineWithOtherActiveTrial = 17,
        ActiveLicenseMagazine = 18,
    }

    public enum StatusType
    {
        Limited = 0,
        Unlimited = 1,
        Error = 2,
    }
}
