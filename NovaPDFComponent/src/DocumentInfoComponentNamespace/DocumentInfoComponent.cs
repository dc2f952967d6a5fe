// The document information the PDF carries (title, subject, author, keywords, creator).
using WAFramework;

namespace NovaPDFComponent.DocumentInfoComponentNamespace
{
    /// <summary>
    /// Five plain strings that are copied into the PDF's document information.
    /// </summary>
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

        /// <summary>
        /// Sets every field to an empty string rather than null, so the bound text boxes start
        /// empty.
        /// </summary>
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
        /// <summary>
        /// Each view forwards to the preset property named in its literal. The atoms below refer to
        /// these views by string, so the view names and the atom constructors must be changed
        /// together.
        /// </summary>
        public string DocumentTitleView { get { return GetView<string>("DocumentTitle"); } set { SetView("DocumentTitle", value); } }
        public string DocumentSubjectView { get { return GetView<string>("DocumentSubject"); } set { SetView("DocumentSubject", value); } }
        public string DocumentAuthorView { get { return GetView<string>("DocumentAuthor"); } set { SetView("DocumentAuthor", value); } }
        public string DocumentKeywordsView { get { return GetView<string>("DocumentKeywords"); } set { SetView("DocumentKeywords", value); } }
        public string DocumentCreatorView { get { return GetView<string>("DocumentCreator"); } set { SetView("DocumentCreator", value); } }
    }

    /// <summary>
    /// Each atom binds a TextBox to the view named in its constructor. These atoms use PropertyAtom
    /// directly and not this assembly's ValueAtom, because they need no choices or range.
    /// </summary>
    public class DocumentTitleAtom : PropertyAtom { public DocumentTitleAtom() : base("DocumentTitleView", AtomControlKind.TextBox) { } }
    public class DocumentSubjectAtom : PropertyAtom { public DocumentSubjectAtom() : base("DocumentSubjectView", AtomControlKind.TextBox) { } }
    public class DocumentAuthorAtom : PropertyAtom { public DocumentAuthorAtom() : base("DocumentAuthorView", AtomControlKind.TextBox) { } }
    public class DocumentKeywordsAtom : PropertyAtom { public DocumentKeywordsAtom() : base("DocumentKeywordsView", AtomControlKind.TextBox) { } }
    public class DocumentCreatorAtom : PropertyAtom { public DocumentCreatorAtom() : base("DocumentCreatorView", AtomControlKind.TextBox) { } }
}
