// Client of the suite's local profile service, in the style of generated WCF proxy code.
// The contract's default name and namespace give the service's actions,
// http://tempuri.org/WAFServiceContract/<Operation> (replies <Operation>Response).
// Write operations answer "" on success and an error text otherwise; a null collection is an error.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ServiceModel;

namespace ServiceClient.WAFService
{
    /// <summary>
    /// The client's endpoint configuration must name this contract by the ConfigurationName string.
    /// The constructors that take no address look up their binding and address through it. Renaming
    /// it, or the interface or an operation, still compiles. Renaming the interface or an operation
    /// changes the action sent, so calls to the running service fail at run time.
    /// </summary>
    [ServiceContract(ConfigurationName = "WAFService.WAFServiceContract")]
    public interface WAFServiceContract
    {
        #region Licensing

        /// <summary>
        /// startDate travels as text rather than a DateTime, so no format is checked on this side;
        /// the service alone decides whether it parses.
        /// </summary>
        [OperationContract]
        string AddStartDate(string oemID, string startDate, StartDateType type);

        /// <summary>
        /// AboutWindow.LoadData asks this first and fetches GetManualActivationStartDate only when
        /// it returns true. LoadLicenseData then counts the manual activation as expired once seven
        /// days have passed since that date, unless the sticker code in the activation file matches
        /// the key.
        /// </summary>
        [OperationContract]
        bool IsManualActivationStarted(string oemID);

        [OperationContract]
        DateTime GetManualActivationStartDate(string oemID);

        /// <summary>
        /// AboutWindow.LoadData reads DateTime.MinValue as no reactivation under way. In that case,
        /// with an activation file present and an overdue RecurrentCheck, it marks reactivation
        /// Needed; any other value marks it Started.
        /// </summary>
        [OperationContract]
        DateTime GetReactivationStartDate(string oemID);

        /// <summary>
        /// DeactivateButton_Click calls this after copying the Pro licence file over the deleted
        /// one and ignores the returned text.
        /// </summary>
        [OperationContract]
        string AddTrialData(string oemID);

        /// <summary>
        /// LoadLicenseData calls this only for trials. It treats DateTime.MinValue as no known
        /// expiry and hides the day count. Otherwise it subtracts the local current time, so an
        /// expiry 3 days and 2 hours ahead shows "03", and a date already past marks the trial
        /// expired.
        /// </summary>
        [OperationContract]
        DateTime GetExpirationDate(string oemID);

        [OperationContract]
        bool IsUnlicensingAllowed(string oemID, OwnerType ownerType, int maxPositions);

        /// <summary>
        /// This write answers with a bool instead of error text, so a false result carries no
        /// message to show.
        /// </summary>
        [OperationContract]
        bool SetUnblockingEndDate(string oemID, string unblockingEndDate);

        [OperationContract]
        string ResetLicenceChange(string oemID);

        /// <summary>
        /// DeactivateButton_Click tolerates a null reply and applies the proxy only when UseProxy
        /// is set. A Port of 0 is replaced by 443 before the WebProxy is built.
        /// </summary>
        [OperationContract]
        ProxyData GetProxySettings(string oemID);

        #endregion

        #region Settings and telemetry

        [OperationContract]
        string GetClientPath(string oemID);

        [OperationContract]
        string SetClientPath(string oemID, string clientPath);

        /// <summary>
        /// The password comes first and oemID second, the reverse of the operations above. Since
        /// both are strings, swapped arguments compile and only fail at run time.
        /// </summary>
        [OperationContract]
        bool CheckAdminPassword(string password, string oemID);

        [OperationContract]
        string SetAdminPassword(PasswordPair passwords, string oemID);

        [OperationContract]
        string AddTelemetryData(string oemID, Collection<KeyValuePair<string, DateTime>> data);

        /// <summary>
        /// All four parameters are strings, so the compiler does not catch arguments passed in the
        /// wrong order. The result is a KeyValuePair struct, so it is never null itself, though
        /// either string inside may be.
        /// </summary>
        [OperationContract]
        KeyValuePair<string, string> GetLocalMachineTelemetrySettings(string oemID, string flagName, string dateName, string productName);

        #endregion

        #region Presets and users

        [OperationContract]
        Preset GetPreset(Guid id, string oemID);

        [OperationContract]
        string UpdatePreset(Preset preset, string oemID);

        [OperationContract]
        Collection<Preset> GetAllChildren(Guid parentId, string oemID);

        [OperationContract]
        Preset GetDefaultPresetByTypeGuid(Guid typeGuid, string oemID);

        [OperationContract]
        Preset GetContextualPreset(GuidPath path, string oemID);

        [OperationContract]
        long GetLastSaveDate(Guid id, string oemID);

        [OperationContract]
        User GetUser(Guid id, string oemID);

        [OperationContract]
        string SaveCompletePresetTree(PresetTreeData presetTree, string oemID);

        /// <summary>
        /// A dictionary holds each key once, so a preset id can appear only once per call as a key.
        /// The dictionary goes over the wire as a list of key and value entries.
        /// </summary>
        [OperationContract]
        string UpdateLinksModifiedPresets(Dictionary<Guid, Guid> modifiedPresets, string oemID);

        [OperationContract]
        Collection<Preset> GetPresetsByComponent(PresetsByUserRequest request, string oemID, bool considerVendorDefinedPresets, string printer);

        [OperationContract]
        string SavePresetTree(PresetTreeData presetTree, string oemID);

        [OperationContract]
        PresetTreeData LoadPresetTree(Guid rootId, string oemID);

        /// <summary>Removes pair.ChildId; links to it are pointed at pair.ParentId when that names another preset.</summary>
        [OperationContract]
        string RemovePreset(Link pair, string oemID);

        [OperationContract]
        Collection<Link> GetPresetLinksByChild(Guid childId, string oemID);

        [OperationContract]
        Collection<Preset> GetAllPublicProfiles(string oemID);

        /// <summary>null when the user owns no preset, else the names of the other users whose presets use them ("" for none).</summary>
        [OperationContract]
        string GetPresetsUsedByOtherUsers(User user, string oemID);

        [OperationContract]
        string ResetDefaults(User user, string oemID);

        [OperationContract]
        string ResetFactory(string oemID);

        #endregion

        #region Printers' profiles

        /// <summary>
        /// printer and oemID are both strings; swapping them compiles, and so does swapping
        /// activeProfile with oemID in the two calls below.
        /// </summary>
        [OperationContract]
        PrinterProfilesData GetPrinterActiveProfileData(string printer, string oemID);

        [OperationContract]
        Collection<string> GetPrintersForActiveProfile(string activeProfile, string oemID);

        [OperationContract]
        string UpdatePrintersActiveProfile(Collection<string> printers, string activeProfile, string oemID);

        [OperationContract]
        Collection<PrinterInfo> GetPrinterPublicProfilesInfo(string printer, string oemID);

        #endregion

        #region Preset databases at a file path (export and import)

        /// <summary>
        /// Operations in this region take a file path in place of oemID. The path is sent unchanged
        /// and unchecked, so whether it exists is found out only by the service.
        /// </summary>
        [OperationContract]
        string GetDBVersionCustomPath(string path);

        [OperationContract]
        Collection<User> GetAllUsers(string path);

        [OperationContract]
        User GetUserCustomPath(Guid id, string path);

        [OperationContract]
        Collection<Preset> GetAllPublicProfilesCustomPath(string path);

        [OperationContract]
        Collection<Preset> GetAllPublicPresetsCustomPath(string path);

        /// <summary>
        /// Here the path comes before the user id, while GetUserCustomPath and
        /// GetLastSaveDateCustomPath put the id first. The differing types keep a swap from
        /// compiling.
        /// </summary>
        [OperationContract]
        Collection<Preset> GetAllPrivatePresetsCustomPath(string path, Guid userId);

        [OperationContract]
        long GetLastSaveDateCustomPath(Guid id, string path);

        [OperationContract]
        PresetTreeData LoadPresetTreeCustomPath(Guid rootId, string path);

        [OperationContract]
        string SavePresetTreeCustomPath(PresetTreeData presetTree, string path);

        [OperationContract]
        string ResetFactoryCustomPath(string path);

        [OperationContract]
        string RemoveLicensingDataCustomPath(string path);

        #endregion
    }

    /// <summary>
    /// This interface joins the contract with IClientChannel. A channel typed as it can call
    /// operations and also be opened, closed or aborted through the same reference.
    /// </summary>
    public interface WAFServiceContractChannel : WAFServiceContract, IClientChannel
    {
    }

    public partial class WAFServiceContractClient : ClientBase<WAFServiceContract>, WAFServiceContract
    {
        /// <summary>
        /// This constructor takes the endpoint from the application configuration by the contract's
        /// ConfigurationName. No connection is made until the first call goes through Channel.
        /// </summary>
        public WAFServiceContractClient()
        {
        }

        public WAFServiceContractClient(string endpointConfigurationName)
            : base(endpointConfigurationName)
        {
        }

        /// <summary>
        /// remoteAddress replaces the address of the named endpoint, while the binding and
        /// behaviours still come from that configuration entry.
        /// </summary>
        public WAFServiceContractClient(string endpointConfigurationName, string remoteAddress)
            : base(endpointConfigurationName, remoteAddress)
        {
        }

        /// <summary>
        /// Each member forwards to Channel synchronously and blocks until the reply arrives or the
        /// binding's timeout passes. A service fault or transport error reaches the caller as an
        /// exception, not as the error text. After a communication failure the channel is faulted,
        /// so later calls on the same client fail until a new client is made. AboutWindow reaches
        /// these operations through MainWindow.Client.
        /// </summary>
        public string AddStartDate(string oemID, string startDate, StartDateType type) { return Channel.AddStartDate(oemID, startDate, type); }

        public bool IsManualActivationStarted(string oemID) { return Channel.IsManualActivationStarted(oemID); }

        public DateTime GetManualActivationStartDate(string oemID) { return Channel.GetManualActivationStartDate(oemID); }

        public DateTime GetReactivationStartDate(string oemID) { return Channel.GetReactivationStartDate(oemID); }

        public string AddTrialData(string oemID) { return Channel.AddTrialData(oemID); }

        public DateTime GetExpirationDate(string oemID) { return Channel.GetExpirationDate(oemID); }

        public bool IsUnlicensingAllowed(string oemID, OwnerType ownerType, int maxPositions) { return Channel.IsUnlicensingAllowed(oemID, ownerType, maxPositions); }

        public bool SetUnblockingEndDate(string oemID, string unblockingEndDate) { return Channel.SetUnblockingEndDate(oemID, unblockingEndDate); }

        public string ResetLicenceChange(string oemID) { return Channel.ResetLicenceChange(oemID); }

        public ProxyData GetProxySettings(string oemID) { return Channel.GetProxySettings(oemID); }

        /// <summary>
        /// GetClientPath and SetClientPath pass oemID first, matching the licensing calls rather
        /// than the preset calls further down.
        /// </summary>
        public string GetClientPath(string oemID) { return Channel.GetClientPath(oemID); }

        public string SetClientPath(string oemID, string clientPath) { return Channel.SetClientPath(oemID, clientPath); }

        public bool CheckAdminPassword(string password, string oemID) { return Channel.CheckAdminPassword(password, oemID); }

        public string SetAdminPassword(PasswordPair passwords, string oemID) { return Channel.SetAdminPassword(passwords, oemID); }

        public string AddTelemetryData(string oemID, Collection<KeyValuePair<string, DateTime>> data) { return Channel.AddTelemetryData(oemID, data); }

        public KeyValuePair<string, string> GetLocalMachineTelemetrySettings(string oemID, string flagName, string dateName, string productName) { return Channel.GetLocalMachineTelemetrySettings(oemID, flagName, dateName, productName); }

        /// <summary>
        /// The preset members pass the Guid or request object first and oemID last, so new preset
        /// operations written in the same order keep the two argument styles apart.
        /// </summary>
        public Preset GetPreset(Guid id, string oemID) { return Channel.GetPreset(id, oemID); }

        public string UpdatePreset(Preset preset, string oemID) { return Channel.UpdatePreset(preset, oemID); }

        public Collection<Preset> GetAllChildren(Guid parentId, string oemID) { return Channel.GetAllChildren(parentId, oemID); }

        public Preset GetDefaultPresetByTypeGuid(Guid typeGuid, string oemID) { return Channel.GetDefaultPresetByTypeGuid(typeGuid, oemID); }

        public Preset GetContextualPreset(GuidPath path, string oemID) { return Channel.GetContextualPreset(path, oemID); }

        public long GetLastSaveDate(Guid id, string oemID) { return Channel.GetLastSaveDate(id, oemID); }

        public User GetUser(Guid id, string oemID) { return Channel.GetUser(id, oemID); }

        public string SaveCompletePresetTree(PresetTreeData presetTree, string oemID) { return Channel.SaveCompletePresetTree(presetTree, oemID); }

        public string UpdateLinksModifiedPresets(Dictionary<Guid, Guid> modifiedPresets, string oemID) { return Channel.UpdateLinksModifiedPresets(modifiedPresets, oemID); }

        public Collection<Preset> GetPresetsByComponent(PresetsByUserRequest request, string oemID, bool considerVendorDefinedPresets, string printer) { return Channel.GetPresetsByComponent(request, oemID, considerVendorDefinedPresets, printer); }

        public string SavePresetTree(PresetTreeData presetTree, string oemID) { return Channel.SavePresetTree(presetTree, oemID); }

        public PresetTreeData LoadPresetTree(Guid rootId, string oemID) { return Channel.LoadPresetTree(rootId, oemID); }

        public string RemovePreset(Link pair, string oemID) { return Channel.RemovePreset(pair, oemID); }

        public Collection<Link> GetPresetLinksByChild(Guid childId, string oemID) { return Channel.GetPresetLinksByChild(childId, oemID); }

        public Collection<Preset> GetAllPublicProfiles(string oemID) { return Channel.GetAllPublicProfiles(oemID); }

        public string GetPresetsUsedByOtherUsers(User user, string oemID) { return Channel.GetPresetsUsedByOtherUsers(user, oemID); }

        public string ResetDefaults(User user, string oemID) { return Channel.ResetDefaults(user, oemID); }

        public string ResetFactory(string oemID) { return Channel.ResetFactory(oemID); }

        public PrinterProfilesData GetPrinterActiveProfileData(string printer, string oemID) { return Channel.GetPrinterActiveProfileData(printer, oemID); }

        public Collection<string> GetPrintersForActiveProfile(string activeProfile, string oemID) { return Channel.GetPrintersForActiveProfile(activeProfile, oemID); }

        public string UpdatePrintersActiveProfile(Collection<string> printers, string activeProfile, string oemID) { return Channel.UpdatePrintersActiveProfile(printers, activeProfile, oemID); }

        public Collection<PrinterInfo> GetPrinterPublicProfilesInfo(string printer, string oemID) { return Channel.GetPrinterPublicProfilesInfo(printer, oemID); }

        /// <summary>
        /// These members send no oemID, so they work on whatever store the path names, independent
        /// of the current OEM.
        /// </summary>
        public string GetDBVersionCustomPath(string path) { return Channel.GetDBVersionCustomPath(path); }

        public Collection<User> GetAllUsers(string path) { return Channel.GetAllUsers(path); }

        public User GetUserCustomPath(Guid id, string path) { return Channel.GetUserCustomPath(id, path); }

        public Collection<Preset> GetAllPublicProfilesCustomPath(string path) { return Channel.GetAllPublicProfilesCustomPath(path); }

        public Collection<Preset> GetAllPublicPresetsCustomPath(string path) { return Channel.GetAllPublicPresetsCustomPath(path); }

        public Collection<Preset> GetAllPrivatePresetsCustomPath(string path, Guid userId) { return Channel.GetAllPrivatePresetsCustomPath(path, userId); }

        public long GetLastSaveDateCustomPath(Guid id, string path) { return Channel.GetLastSaveDateCustomPath(id, path); }

        /// <summary>
        /// LoadPresetTreeCustomPath and SavePresetTreeCustomPath use the same PresetTreeData type
        /// as LoadPresetTree and SavePresetTree. A tree read from one store can therefore be handed
        /// to the other store's save call without conversion.
        /// </summary>
        public PresetTreeData LoadPresetTreeCustomPath(Guid rootId, string path) { return Channel.LoadPresetTreeCustomPath(rootId, path); }

        public string SavePresetTreeCustomPath(PresetTreeData presetTree, string path) { return Channel.SavePresetTreeCustomPath(presetTree, path); }

        public string ResetFactoryCustomPath(string path) { return Channel.ResetFactoryCustomPath(path); }

        /// <summary>
        /// This forwards like the rest. Its reply text is the only sign of whether the licensing
        /// data at that path was removed.
        /// </summary>
        public string RemoveLicensingDataCustomPath(string path) { return Channel.RemoveLicensingDataCustomPath(path); }
    }
}
