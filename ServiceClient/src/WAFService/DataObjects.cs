// Data contracts of the profile service (WAFServiceContract), in the style of generated WCF proxy
// code: the members the parts use, plus IExtensibleDataObject so that members this copy does not
// know travel back to the service unchanged.
using System;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;

namespace ServiceClient.WAFService
{
    /// <summary>
    /// The one namespace that every contract and enum here uses, so that the serializer's XML names
    /// match the service's.
    /// </summary>
    internal static class WAFDataObjects
    {
        public const string Namespace = "http://schemas.datacontract.org/2004/07/WAFDataObjects";
    }

    [DataContract(Namespace = WAFDataObjects.Namespace)]
    [Serializable]
    public partial class Preset : IExtensibleDataObject
    {
        /// <summary>
        /// Kept out of [Serializable] runtime serialization. The data contract serializer reaches
        /// it through ExtensionData instead.
        /// </summary>
        [NonSerialized]
        private ExtensionDataObject extensionData;

        /// <summary>
        /// Holds the elements the service sent that this class does not declare, so they are
        /// written back on the next send.
        /// </summary>
        public ExtensionDataObject ExtensionData
        {
            get { return extensionData; }
            set { extensionData = value; }
        }

        /// <summary>
        /// With EmitDefaultValue false, a default value is left out of the XML: Guid.Empty, null,
        /// false, 0 and DateTime.MinValue are never sent, and on reading an absent member keeps its
        /// default.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public Guid Id { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string Name { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string Data { get; set; }

        /// <summary>Id of the User who owns the preset.</summary>
        [DataMember(EmitDefaultValue = false)]
        public Guid Owner { get; set; }

        /// <summary>Type (component) of the preset, as GetDefaultPresetByTypeGuid looks it up.</summary>
        [DataMember(EmitDefaultValue = false)]
        public Guid Component { get; set; }

        /// <summary>
        /// A false flag is omitted, not sent as false.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public bool IsDefault { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public bool IsPrivate { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public bool IsProfile { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public bool IsTemporary { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public bool IsVendor { get; set; }

        /// <summary>
        /// DateTime.MinValue, the default here, is omitted.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public DateTime LastSave { get; set; }
    }

    [DataContract(Namespace = WAFDataObjects.Namespace)]
    [Serializable]
    public partial class User : IExtensibleDataObject
    {
        [NonSerialized]
        private ExtensionDataObject extensionData;

        public ExtensionDataObject ExtensionData
        {
            get { return extensionData; }
            set { extensionData = value; }
        }

        /// <summary>
        /// The id that Preset.Owner refers to.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public Guid Id { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string Name { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string Domain { get; set; }
    }

    /// <summary>A parent-child link between two presets; Semantic names the child's role.</summary>
    [DataContract(Namespace = WAFDataObjects.Namespace)]
    [Serializable]
    public partial class Link : IExtensibleDataObject
    {
        [NonSerialized]
        private ExtensionDataObject extensionData;

        public ExtensionDataObject ExtensionData
        {
            get { return extensionData; }
            set { extensionData = value; }
        }

        /// <summary>
        /// ParentId and ChildId are Preset ids.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public Guid LinkId { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public Guid ParentId { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public Guid ParentLinkId { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public Guid ChildId { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public Guid Context { get; set; }

        /// <summary>
        /// Omitted when null.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public string Semantic { get; set; }
    }

    /// <summary>A preset with all presets below it, their links and the owner.</summary>
    [DataContract(Namespace = WAFDataObjects.Namespace)]
    [Serializable]
    public partial class PresetTreeData : IExtensibleDataObject
    {
        [NonSerialized]
        private ExtensionDataObject extensionData;

        public ExtensionDataObject ExtensionData
        {
            get { return extensionData; }
            set { extensionData = value; }
        }

        /// <summary>
        /// A collection the service leaves out deserializes as null rather than empty, so callers
        /// must check it before enumerating.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public User User { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public Collection<Preset> Presets { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public Collection<Link> Links { get; set; }
    }

    [DataContract(Namespace = WAFDataObjects.Namespace)]
    [Serializable]
    public partial class GuidPath : IExtensibleDataObject
    {
        [NonSerialized]
        private ExtensionDataObject extensionData;

        public ExtensionDataObject ExtensionData
        {
            get { return extensionData; }
            set { extensionData = value; }
        }

        /// <summary>
        /// Collection keeps the order of the elements as received.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public Collection<Guid> Guids { get; set; }
    }

    /// <summary>The presets of one component that a user may see: the public ones and the user's own.</summary>
    [DataContract(Namespace = WAFDataObjects.Namespace)]
    [Serializable]
    public partial class PresetsByUserRequest : IExtensibleDataObject
    {
        [NonSerialized]
        private ExtensionDataObject extensionData;

        public ExtensionDataObject ExtensionData
        {
            get { return extensionData; }
            set { extensionData = value; }
        }

        [DataMember(EmitDefaultValue = false)]
        public User User { get; set; }

        /// <summary>
        /// Compared with Preset.Component.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public Guid ComponentId { get; set; }
    }

    [DataContract(Namespace = WAFDataObjects.Namespace)]
    [Serializable]
    public partial class PasswordPair : IExtensibleDataObject
    {
        [NonSerialized]
        private ExtensionDataObject extensionData;

        public ExtensionDataObject ExtensionData
        {
            get { return extensionData; }
            set { extensionData = value; }
        }

        /// <summary>
        /// Both are plain strings in the contract and are omitted when null.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public string OldPassword { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string NewPassword { get; set; }
    }

    [DataContract(Namespace = WAFDataObjects.Namespace)]
    [Serializable]
    public partial class ProxyData : IExtensibleDataObject
    {
        [NonSerialized]
        private ExtensionDataObject extensionData;

        public ExtensionDataObject ExtensionData
        {
            get { return extensionData; }
            set { extensionData = value; }
        }

        [DataMember(EmitDefaultValue = false)]
        public bool UseProxy { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string Server { get; set; }

        /// <summary>
        /// Port 0 is omitted like every other default.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public int Port { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public bool RequireAuthentication { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string Username { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string Password { get; set; }
    }

    [DataContract(Namespace = WAFDataObjects.Namespace)]
    [Serializable]
    public partial class PrinterInfo : IExtensibleDataObject
    {
        [NonSerialized]
        private ExtensionDataObject extensionData;

        public ExtensionDataObject ExtensionData
        {
            get { return extensionData; }
            set { extensionData = value; }
        }

        /// <summary>
        /// Held as a string, unlike the Guid ids of Preset.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public string ProfileGuid { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public bool IsVisible { get; set; }
    }

    [DataContract(Namespace = WAFDataObjects.Namespace)]
    [Serializable]
    public partial class PrinterProfilesData : IExtensibleDataObject
    {
        [NonSerialized]
        private ExtensionDataObject extensionData;

        public ExtensionDataObject ExtensionData
        {
            get { return extensionData; }
            set { extensionData = value; }
        }

        /// <summary>
        /// Omitted when null.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public string ActiveProfile { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public bool AllowHideDialog { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public bool AllowPrivateProfiles { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public bool ShowSelectProfile { get; set; }
    }

    /// <summary>Who the licence was issued to, for IsUnlicensingAllowed.</summary>
    [DataContract(Namespace = WAFDataObjects.Namespace)]
    public enum OwnerType
    {
        /// <summary>
        /// Each value is written by its member name rather than its number, so renaming a member
        /// changes what is sent and what can be read.
        /// </summary>
        [EnumMember]
        Customer = 0,
        [EnumMember]
        Partner = 1,
    }

    /// <summary>Which start date AddStartDate records.</summary>
    [DataContract(Namespace = WAFDataObjects.Namespace)]
    public enum StartDateType
    {
        /// <summary>
        /// The member names here are the serialized values, exactly as spelled.
        /// </summary>
        [EnumMember]
        ManualActivation = 0,
        [EnumMember]
        ReccurentCheck = 1,
    }
}
