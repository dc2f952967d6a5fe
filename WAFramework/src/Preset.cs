using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;

namespace WAFramework
{
    /// <summary>
    /// Who made a preset. VENDOR is a second spelling of Vendor (the same value); the XML
    /// holds the first name of a value ("Vendor").
    /// </summary>
    public enum PresetCreator
    {
        User,
        Vendor,
        Administrator,
        System,
        Applicaiton,
        CUSTOM,
        VENDOR = Vendor
    }

    public class PresetMetadata
    {
        public PresetMetadata()
        {
            Name = string.Empty;
            Description = string.Empty;
            Author = string.Empty;
        }

        public string Name { get; set; }
        public string Description { get; set; }
        public string Author { get; set; }
    }

    /// <summary>
    /// A set of values of one component. A typed preset (a subclass with one public read/write
    /// property per value) is stored by the profile service as XmlSerializer XML: the root element
    /// is the class name, one child element per property (Serialize/Deserialize). The sub-presets
    /// it uses are kept apart, in References, keyed by their semantic name ("save option",
    /// "action", ...); the service stores them as links, so they are not part of the XML.
    /// A subclass needs a parameterless constructor and a copy constructor
    /// <c>public XPreset(XPreset other) : base(other) { }</c> (used through Activator.CreateInstance),
    /// and overrides Default() to set its default values.
    /// </summary>
    public class Preset
    {
        private static readonly Dictionary<Type, XmlSerializer> _serializers = new Dictionary<Type, XmlSerializer>();

        public Preset()
        {
            Id = Guid.NewGuid();
            Metadata = new PresetMetadata();
            Creator = PresetCreator.User;
            LastSaved = DateTime.Now;
            References = new Dictionary<string, Collection<Preset>>();
        }

        /// <summary>Deep copy of <paramref name="other"/>: values, metadata and references (new lists, same sub-presets).</summary>
        public Preset(Preset other)
            : this()
        {
            Preset clone = Deserialize(other.Serialize(), other.GetType());
            foreach (PropertyInfo property in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!property.CanRead || !property.CanWrite || property.GetIndexParameters().Length > 0 || !property.DeclaringType.IsInstanceOfType(other) || property.Name == "References")
                {
                    continue;
                }
                Preset source = property.IsDefined(typeof(XmlIgnoreAttribute), true) ? other : clone;
                property.SetValue(this, property.GetValue(source, null), null);
            }
            CopyReferences(other.References);
        }

        #region stored values

        public Guid Id { get; set; }

        /// <summary>The GUID of the component the preset belongs to.</summary>
        public Guid Component { get; set; }

        public PresetMetadata Metadata { get; set; }
        public PresetCreator Creator { get; set; }
        public bool IsDefault { get; set; }
        public bool IsPrivate { get; set; }
        public bool IsRoot { get; set; }
        public bool IsTemporary { get; set; }
        public DateTime LastSaved { get; set; }
        public string VendorName { get; set; }
        public string Password { get; set; }

        #endregion

        [XmlIgnore]
        public Dictionary<string, Collection<Preset>> References { get; set; }

        #region methods

        /// <summary>Sets the default values; identity and creator stay.</summary>
        public virtual void Default()
        {
            if (Metadata == null)
            {
                Metadata = new PresetMetadata();
            }
            if (References == null)
            {
                References = new Dictionary<string, Collection<Preset>>();
            }
        }

        public void AddReference(string semantic, Preset preset)
        {
            Collection<Preset> list;
            if (!References.TryGetValue(semantic, out list))
            {
                list = new Collection<Preset>();
                References[semantic] = list;
            }
            list.Add(preset);
        }

        /// <summary>Removes the first reference with the preset's Id; the (maybe empty) list stays.</summary>
        public void RemoveReference(string semantic, Preset preset)
        {
            Collection<Preset> list;
            if (preset == null || !References.TryGetValue(semantic, out list))
            {
                return;
            }
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i] == preset || list[i].Id == preset.Id)
                {
                    list.RemoveAt(i);
                    return;
                }
            }
        }

        /// <summary>Takes over the references of another preset, each list copied.</summary>
        public void CopyReferences(Dictionary<string, Collection<Preset>> references)
        {
            if (references == null || references == References)
            {
                return;
            }
            foreach (KeyValuePair<string, Collection<Preset>> pair in references)
            {
                References[pair.Key] = new Collection<Preset>(new List<Preset>(pair.Value));
            }
        }

        /// <summary>The XML the profile service stores for this preset.</summary>
        public string Serialize()
        {
            XmlSerializerNamespaces namespaces = new XmlSerializerNamespaces();
            namespaces.Add(string.Empty, string.Empty);
            using (StringWriter text = new StringWriter())
            {
                using (XmlWriter writer = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true, Indent = false }))
                {
                    GetSerializer(GetType()).Serialize(writer, this, namespaces);
                }
                return text.ToString();
            }
        }

        /// <summary>Reads the stored XML of a preset of the given type (references are not in it).</summary>
        public static Preset Deserialize(string data, Type presetType)
        {
            using (StringReader reader = new StringReader(data))
            {
                Preset preset = (Preset)GetSerializer(presetType).Deserialize(reader);
                preset.References = new Dictionary<string, Collection<Preset>>();
                return preset;
            }
        }

        public override string ToString()
        {
            return Metadata == null ? string.Empty : Metadata.Name;
        }

        private static XmlSerializer GetSerializer(Type type)
        {
            lock (_serializers)
            {
                XmlSerializer serializer;
                if (!_serializers.TryGetValue(type, out serializer))
                {
                    serializer = new XmlSerializer(type);
                    _serializers[type] = serializer;
                }
                return serializer;
            }
        }

        #endregion
    }
}
