// The document information the PDF carries (title, subject, author, keywords, creator).
using WAFramework;

namespace NovaPDFComponent.DocumentInfoComponentNamespace
{
    public class DocumentInfoPreset : Preset
    {
        public DocumentInfoPreset()
        {
        }

        public DocumentInfoPreset(DocumentInfoPreset other)
            : base(other)
        {
        }

        public string DocumentTitle { get; set; }
        public string DocumentSubject { get; set; }
        public string DocumentAuthor { get; set; }
        public string DocumentKeywords { get; set; }
        public string DocumentCreator { get; set; }

        public override void Default()
        {
            base.Default();
            DocumentTitle = string.Empty;
            DocumentSubject = string.Empty;
            DocumentAuthor = string.Empty;
            DocumentKeywords = string.Empty;
            DocumentCreator = string.Empty;
        }
    }

    public class DocumentInfoComponent : Component
    {
    }
}
