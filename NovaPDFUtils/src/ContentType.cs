using System.Collections.ObjectModel;

namespace CTLUtil
{
    /// <summary>A node of the restriction tree: what a user may see and change of one semantic element.</summary>
    public class ContentType
    {
        public ContentType()
        {
            Name = string.Empty;
            ContentNode = new Collection<ContentType>();
        }

        public string Name { get; set; }
        public bool Hidden { get; set; }
        public bool Disabled { get; set; }
        public bool Collapsible { get; set; }

        /// <summary>The child nodes.</summary>
        public Collection<ContentType> ContentNode { get; set; }
    }
}
