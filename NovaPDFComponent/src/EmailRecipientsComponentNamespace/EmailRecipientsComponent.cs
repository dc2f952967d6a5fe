// The recipients of the earlier e-mail settings (EmailRecipientsPreset, kept by profiles of the
// previous version).
using WAFramework;

namespace NovaPDFComponent.EmailRecipientsComponentNamespace
{
    /// <summary>
    /// Keeps only the four addresses. This is the recipients part of the earlier e-mail settings.
    /// </summary>
    public class EmailRecipientsPreset : Preset
    {
        public EmailRecipientsPreset()
        {
        }

        public EmailRecipientsPreset(EmailRecipientsPreset other)
            : base(other)
        {
        }

        public string FromAddress { get; set; }
        public string ToAddress { get; set; }
        public string CCAddress { get; set; }
        public string BCCAddress { get; set; }

        public override void Default()
        {
            base.Default();
            FromAddress = ToAddress = CCAddress = BCCAddress = string.Empty;
        }
    }

    /// <summary>
    /// Inherits every EmailComponent view, but the atoms of this namespace bind only the four
    /// address views that this preset backs.
    /// </summary>
    public class EmailRecipientsComponent : EmailComponent
    {
    }

    /// <summary>
    /// Empty, so that its class name is its own label key.
    /// </summary>
    public class EmailRecipientsSelectionAtom : SelectionAtom { }

    /// <summary>
    /// Each subclass reuses the MAPI atom's binding. Its class name in this namespace gives it a
    /// separate type for this component.
    /// </summary>
    public class FromAddressAtom : EmailMapiComponentNamespace.FromAddressAtom { }
    public class ToAddressAtom : EmailMapiComponentNamespace.ToAddressAtom { }
    public class CCAddressAtom : EmailMapiComponentNamespace.CCAddressAtom { }
    public class BCCAddressAtom : EmailMapiComponentNamespace.BCCAddressAtom { }
}
