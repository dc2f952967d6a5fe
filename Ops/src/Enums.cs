namespace Ops
{
    /// <summary>
    /// Which file UtilOps.GetKey reads. The parts spell the signed licence file and the activation
    /// file in several ways; the spellings are aliases of the same two values.
    /// </summary>
    public enum FileType
    {
        License = 0,
        LICENSE = License,
        LicenseFile = License,
        KeyFile = License,
        XML = License,
        XML_FILE = License,
        Binary = License,
        ActivationFile = 1,
        Obfuscated = ActivationFile
    }

    /// <summary>
    /// The licence's KLT value: 1-3 are the area licences, 7 is freeware.
    /// </summary>
    public enum LicenseType
    {
        None = 0,
        Site = 1,
        Country = 2,
        Worldwide = 3,
        Freeware = 7
    }

    public enum ProductEdition
    {
        novaPDF,
        doPDF,
        special
    }

    public enum Unit
    {
        Milimeters,
        Centimeters,
        Inches
    }

    public enum PaperOrientation
    {
        Portrait,
        Landscape
    }

    /// <summary>
    /// The dialog the Tools panel has open, by the help topic id of that dialog.
    /// </summary>
    public enum HelpConstants
    {
        NoOpenWindow = 0,
        Language = 25,
        CheckUpdates = 1527,
        Password = 1610
    }

    /// <summary>
    /// What an upgrade feature button does: Link (a feature with no type) opens its own link.
    /// </summary>
    public enum InstallType
    {
        Link = 0,
        Upgrade,
        UpgradeKey
    }

    /// <summary>
    /// The error codes the print service hands to ErrorMessageWindow.
    /// </summary>
    public enum ErrorType
    {
        CouldNotAuthenticate = 1,
        CouldNotConectToSourceFile,
        CouldNotConnectToWafService,
        CouldNotImpersonate,
        CouldNotReadSourceFile,
        DifferentPresetType,
        EmptyFileName,
        FTPGetStream,
        FTPInvalidPath,
        NullInteractivePassword,
        PresetNotFound,
        InvalidRecepients,
        InexistentFiles,
        CouldNotSendEmail,
        InvalidLicenseFile,
        InexistentPDFFile,
        InvalidCredentials,
        TokenResponse,
        Unauthorized,
        Cancel,
        GenerateEmail
    }

    public enum ReactivationStatusType
    {
        None,
        Needed,
        Started
    }
}
