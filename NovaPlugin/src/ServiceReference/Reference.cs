namespace NovaPlugin.ServiceReference {
    using System.Runtime.Serialization;
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="Link", Namespace="http://schemas.datacontract.org/2004/07/WAFDataObjects")]
    [System.SerializableAttribute()]
    public partial class Link : IExtensibleDataObject {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<System.Guid> ChildIdField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<System.Guid> ContextIdField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public System.Nullable<System.Guid> ChildId {
            get {
                return this.ChildIdField;
            }
            set {
                this.ChildIdField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public System.Nullable<System.Guid> ContextId {
            get {
                return this.ContextIdField;
            }
            set {
                this.ContextIdField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="UserData", Namespace="http://schemas.datacontract.org/2004/07/WAFDataObjects")]
    [System.SerializableAttribute()]
    public partial class UserData : IExtensibleDataObject {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private byte[] PanelContentField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Guid UserIdField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string WafVersionField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public byte[] PanelContent {
            get {
                return this.PanelContentField;
            }
            set {
                this.PanelContentField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public System.Guid UserId {
            get {
                return this.UserIdField;
            }
            set {
                this.UserIdField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string WafVersion {
            get {
                return this.WafVersionField;
            }
            set {
                this.WafVersionField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="User", Namespace="http://schemas.datacontract.org/2004/07/WAFDataObjects")]
    [System.SerializableAttribute()]
    public partial class User : IExtensibleDataObject {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Guid IdField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string NameField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public System.Guid Id {
            get {
                return this.IdField;
            }
            set {
                this.IdField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string Name {
            get {
                return this.NameField;
            }
            set {
                this.NameField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="Licences", Namespace="http://schemas.datacontract.org/2004/07/WAFDataObjects")]
    [System.SerializableAttribute()]
    public partial class Licences : IExtensibleDataObject {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private uint defaultLicencedMachinesField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private uint usedMachinesField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public uint DefaultLicencedMachines {
            get {
                return this.defaultLicencedMachinesField;
            }
            set {
                this.defaultLicencedMachinesField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public uint UsedMachines {
            get {
                return this.usedMachinesField;
            }
            set {
                this.usedMachinesField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="Blob", Namespace="http://schemas.datacontract.org/2004/07/WAFDataObjects")]
    [System.SerializableAttribute()]
    public partial class Blob : IExtensibleDataObject {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private byte[] DataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private uint UncompressedSizeField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public byte[] Data {
            get {
                return this.DataField;
            }
            set {
                this.DataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public uint UncompressedSize {
            get {
                return this.UncompressedSizeField;
            }
            set {
                this.UncompressedSizeField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="ServiceReference.WAFServiceContract")]
    public interface WAFServiceContract {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/WAFServiceContract/AddPrinterActiveProfileData", ReplyAction="http://tempuri.org/WAFServiceContract/AddPrinterActiveProfileDataResponse")]
        string AddPrinterActiveProfileData(string printer, string activeProfile, string oemID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/WAFServiceContract/DeletePrinterActiveProfileData", ReplyAction="http://tempuri.org/WAFServiceContract/DeletePrinterActiveProfileDataResponse")]
        string DeletePrinterActiveProfileData(string printer, string oemID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/WAFServiceContract/GetPrintersForActiveProfile", ReplyAction="http://tempuri.org/WAFServiceContract/GetPrintersForActiveProfileResponse")]
        System.Collections.ObjectModel.Collection<string> GetPrintersForActiveProfile(string activeProfile, string oemID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/WAFServiceContract/UpdatePrintersActiveProfile", ReplyAction="http://tempuri.org/WAFServiceContract/UpdatePrintersActiveProfileResponse")]
        string UpdatePrintersActiveProfile(System.Collections.ObjectModel.Collection<string> printers, string activeProfile, string oemID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/WAFServiceContract/GetPrinterPublicProfilesInfo", ReplyAction="http://tempuri.org/WAFServiceContract/GetPrinterPublicProfilesInfoResponse")]
        System.Collections.ObjectModel.Collection<PrinterInfo> GetPrinterPublicProfilesInfo(string printer, string oemID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/WAFServiceContract/SavePrinterPublicProfilesInfo", ReplyAction="http://tempuri.org/WAFServiceContract/SavePrinterPublicProfilesInfoResponse")]
        string SavePrinterPublicProfilesInfo(string printer, System.Collections.ObjectModel.Collection<PrinterInfo> profiles, string oemID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/WAFServiceContract/SetPrinterPublicProfileVisibility", ReplyAction="http://tempuri.org/WAFServiceContract/SetPrinterPublicProfileVisibilityResponse")]
        string SetPrinterPublicProfileVisibility(string printer, string publicProfile, bool visible, string oemID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/WAFServiceContract/GetDefaultPresetByTypeGuid", ReplyAction="http://tempuri.org/WAFServiceContract/GetDefaultPresetByTypeGuidResponse")]
        Preset GetDefaultPresetByTypeGuid(System.Guid typeGuid, string oemID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/WAFServiceContract/CheckAdminPassword", ReplyAction="http://tempuri.org/WAFServiceContract/CheckAdminPasswordResponse")]
        bool CheckAdminPassword(string password, string oemID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/WAFServiceContract/SetAdminPassword", ReplyAction="http://tempuri.org/WAFServiceContract/SetAdminPasswordResponse")]
        string SetAdminPassword(PasswordPair passwords, string oemID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/WAFServiceContract/ResetFactory", ReplyAction="http://tempuri.org/WAFServiceContract/ResetFactoryResponse")]
        string ResetFactory(string oemID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/WAFServiceContract/ExecuteSpecialOp", ReplyAction="http://tempuri.org/WAFServiceContract/ExecuteSpecialOpResponse")]
        void ExecuteSpecialOp(SpecialOpInput input);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/WAFServiceContract/ResetDefaults", ReplyAction="http://tempuri.org/WAFServiceContract/ResetDefaultsResponse")]
        string ResetDefaults(User user, string oemID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/WAFServiceContract/AddUser", ReplyAction="http://tempuri.org/WAFServiceContract/AddUserResponse")]
        string AddUser(User user, string oemID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/WAFServiceContract/GetUser", ReplyAction="http://tempuri.org/WAFServiceContract/GetUserResponse")]
        User GetUser(System.Guid id, string oemID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/WAFServiceContract/RemoveUser", ReplyAction="http://tempuri.org/WAFServiceContract/RemoveUserResponse")]
        string RemoveUser(System.Guid id, string oemID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/WAFServiceContract/AddPreset", ReplyAction="http://tempuri.org/WAFServiceContract/AddPresetResponse")]
        string AddPreset(Preset preset, string oemID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/WAFServiceContract/UpdatePreset", ReplyAction="http://tempuri.org/WAFServiceContract/UpdatePresetResponse")]
        string UpdatePreset(Preset preset, string oemID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/WAFServiceContract/GetPreset", ReplyAction="http://tempuri.org/WAFServiceContract/GetPresetResponse")]
        Preset GetPreset(System.Guid id, string oemID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/WAFServiceContract/RemovePreset", ReplyAction="http://tempuri.org/WAFServiceContract/RemovePresetResponse")]
        string RemovePreset(Link pair, string oemID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/WAFServiceContract/CheckDefaultPreset", ReplyAction="http://tempuri.org/WAFServiceContract/CheckDefaultPresetResponse")]
        bool CheckDefaultPreset(System.Guid componentId, string oemID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/WAFServiceContract/GetContextualPreset", ReplyAction="http://tempuri.org/WAFServiceContract/GetContextualPresetResponse")]
        Preset GetContextualPreset(GuidPath path, string oemID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/WAFServiceContract/GetPresetsByComponent", ReplyAction="http://tempuri.org/WAFServiceContract/GetPresetsByComponentResponse")]
        System.Collections.ObjectModel.Collection<Preset> GetPresetsByComponent(PresetsByUserRequest request, string oemID, bool considerVendorDefinedPresets, string printer);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/WAFServiceContract/SavePresetTree", ReplyAction="http://tempuri.org/WAFServiceContract/SavePresetTreeResponse")]
        string SavePresetTree(PresetTreeData presetTree, string oemID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/WAFServiceContract/LoadPresetTree", ReplyAction="http://tempuri.org/WAFServiceContract/LoadPresetTreeResponse")]
        PresetTreeData LoadPresetTree(System.Guid rootId, string oemID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/WAFServiceContract/CompilePreset", ReplyAction="http://tempuri.org/WAFServiceContract/CompilePresetResponse")]
        string CompilePreset(System.Guid id, string oemID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/WAFServiceContract/GetAllChildren", ReplyAction="http://tempuri.org/WAFServiceContract/GetAllChildrenResponse")]
        System.Collections.ObjectModel.Collection<Preset> GetAllChildren(System.Guid parentId, string oemID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/WAFServiceContract/GetAllPublicProfiles", ReplyAction="http://tempuri.org/WAFServiceContract/GetAllPublicProfilesResponse")]
        System.Collections.ObjectModel.Collection<Preset> GetAllPublicProfiles(string oemID);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/WAFServiceContract/GetActiveProfile", ReplyAction="http://tempuri.org/WAFServiceContract/GetActiveProfileResponse")]
        string GetActiveProfile(string printer, string oemID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/WAFServiceContract/AddUserData", ReplyAction="http://tempuri.org/WAFServiceContract/AddUserDataResponse")]
        string AddUserData(UserData userData, string oemID);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/WAFServiceContract/GetUserData", ReplyAction="http://tempuri.org/WAFServiceContract/GetUserDataResponse")]
        System.Collections.ObjectModel.Collection<UserData> GetUserData(System.Guid userId, string oemID);    
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/WAFServiceContract/AddPresetLink", ReplyAction="http://tempuri.org/WAFServiceContract/AddPresetLinkResponse")]
        string AddPresetLink(Link link, string oemID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/WAFServiceContract/RemovePresetLinksByContext", ReplyAction="http://tempuri.org/WAFServiceContract/RemovePresetLinksByContextResponse")]
        string RemovePresetLinksByContext(System.Guid contextId, string oemID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/WAFServiceContract/GetPresetLinksByChild", ReplyAction="http://tempuri.org/WAFServiceContract/GetPresetLinksByChildResponse")]
        System.Collections.ObjectModel.Collection<Link> GetPresetLinksByChild(System.Guid childId, string oemID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/WAFServiceContract/GetGuiArchive", ReplyAction="http://tempuri.org/WAFServiceContract/GetGuiArchiveResponse")]
        Blob GetGuiArchive();

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/WAFServiceContract/GetOEMArchive", ReplyAction="http://tempuri.org/WAFServiceContract/GetOEMArchiveResponse")]
        Blob GetOEMArchive(string oemID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/WAFServiceContract/GetPrinterForms", ReplyAction="http://tempuri.org/WAFServiceContract/GetPrinterFormsResponse")]
        Blob GetPrinterForms(string oemID, string printerGUID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/WAFServiceContract/ComputeCRC32", ReplyAction="http://tempuri.org/WAFServiceContract/ComputeCRC32Response")]
        uint ComputeCRC32(byte[] array);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/WAFServiceContract/GetOEMArchiveCRC32", ReplyAction="http://tempuri.org/WAFServiceContract/GetOEMArchiveCRC32Response")]
        uint GetOEMArchiveCRC32(string oemID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/WAFServiceContract/GetPrinterFormsCRC32", ReplyAction="http://tempuri.org/WAFServiceContract/GetPrinterFormsCRC32Response")]
        uint GetPrinterFormsCRC32(string oemID, string printerGUID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/WAFServiceContract/GetGUIArchiveCRC32", ReplyAction="http://tempuri.org/WAFServiceContract/GetGUIArchiveCRC32Response")]
        uint GetGUIArchiveCRC32();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/WAFServiceContract/AddDefaultLicenseData", ReplyAction="http://tempuri.org/WAFServiceContract/AddDefaultLicenseDataResponse")]
        string AddDefaultLicenseData(string oemID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/WAFServiceContract/AddTrialData", ReplyAction="http://tempuri.org/WAFServiceContract/AddTrialDataResponse")]
        string AddTrialData(string oemID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/WAFServiceContract/IsTrialExpired", ReplyAction="http://tempuri.org/WAFServiceContract/IsTrialExpiredResponse")]
        System.Nullable<bool> IsTrialExpired(string oemID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/WAFServiceContract/GetLicensedMachines", ReplyAction="http://tempuri.org/WAFServiceContract/GetLicensedMachinesResponse")]
        Licences GetLicensedMachines(string oemID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/WAFServiceContract/SaveLicencesMachines", ReplyAction="http://tempuri.org/WAFServiceContract/SaveLicencesMachinesResponse")]
        string SaveLicencesMachines(string oemID, Licences licences);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/WAFServiceContract/GetExpirationDate", ReplyAction="http://tempuri.org/WAFServiceContract/GetExpirationDateResponse")]
        System.DateTime GetExpirationDate(string oemID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/WAFServiceContract/AddManualActivationStartDate", ReplyAction="http://tempuri.org/WAFServiceContract/AddManualActivationStartDateResponse")]
        string AddManualActivationStartDate(string oemID, string manualActivationStartDate);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/WAFServiceContract/IsManualActivationStarted", ReplyAction="http://tempuri.org/WAFServiceContract/IsManualActivationStartedResponse")]
        bool IsManualActivationStarted(string oemID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/WAFServiceContract/GetManualActivationStartDate", ReplyAction="http://tempuri.org/WAFServiceContract/GetManualActivationStartDateResponse")]
        System.DateTime GetManualActivationStartDate(string oemID);
    }
}
