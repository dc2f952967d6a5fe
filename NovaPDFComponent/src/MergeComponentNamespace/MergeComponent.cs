/*
 * Binds the merge settings of the current preset to the editor. Each *View property reads and
 * writes a preset property through GetView and SetView, and passwords go through StoredPassword.
 * The two file choices are both derived from the single MergeWithExistingFile flag. The three
 * position choices are all derived from the single MergeType value. The atoms build the editor
 * controls and bind each one to a view property by its name.
 */
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using NovaPDFUtils;
using WAFramework;

namespace NovaPDFComponent.MergeComponentNamespace
{
    public class MergeComponent : Component
    {
        /// <summary>
        /// MergeWithAnotherFileView is derived from the same flag, so a change to it is announced
        /// as well. This lets the other option re-read its state.
        /// </summary>
        public bool MergeWithExistingFileView { get { return GetView<bool>("MergeWithExistingFile"); } set { SetView("MergeWithExistingFile", value); OnPropertyChanged("MergeWithAnotherFileView"); } }
        /// <summary>
        /// This is false when there is no preset, so neither option looks checked. Setting it
        /// writes the inverse into the shared flag.
        /// </summary>
        public bool MergeWithAnotherFileView { get { return CurrentPreset != null && !MergeWithExistingFileView; } set { MergeWithExistingFileView = !value; } }
        public string MergeFileView { get { return GetView<string>("MergeFile"); } set { SetView("MergeFile", value); } }
        public NovaUtil.LocationType LocationView { get { return GetView<NovaUtil.LocationType>("Location"); } set { SetView("Location", value); } }
        public string UserNameView { get { return GetView<string>("UserName"); } set { SetView("UserName", value); } }
        public string PasswordView { get { return StoredPassword.Get(CurrentPreset, "Password"); } set { StoredPassword.Set(this, CurrentPreset, "Password", value, "PasswordView"); } }
        public string PDFPasswordView { get { return StoredPassword.Get(CurrentPreset, "PDFPassword"); } set { StoredPassword.Set(this, CurrentPreset, "PDFPassword", value, "PDFPasswordView"); } }
        /// <summary>
        /// The three position options share MergeType. Each getter is true only for the type that
        /// is stored, and each setter ignores false.
        /// </summary>
        public bool AppendAtTheEndView { get { return IsMergeType(MergeType.Append); } set { SetMergeType(value, MergeType.Append); } }
        public bool InsertAtTheBeginningView { get { return IsMergeType(MergeType.InsertBefore); } set { SetMergeType(value, MergeType.InsertBefore); } }
        public bool InsertAtPageView { get { return IsMergeType(MergeType.InsertAtPage); } set { SetMergeType(value, MergeType.InsertAtPage); } }
        public int InsertPageView { get { return GetView<int>("InsertPage"); } set { SetView("InsertPage", value); } }

        private bool IsMergeType(MergeType type)
        {
            // Without a preset no option is checked, and GetView is not called.
            return CurrentPreset != null && GetView<MergeType>("MergeType") == type;
        }

        /// <summary>A choice of the merge type was checked: it becomes the type and the other choices are read again.</summary>
        private void SetMergeType(bool chosen, MergeType type, [CallerMemberName] string view = null)
        {
            // Clearing an option never changes the stored type. Only the option that becomes
            // checked writes its type. For example, checking InsertAtPage stores
            // MergeType.InsertAtPage, and the old option being unchecked leaves it in place.
            if (chosen)
            {
                // The view parameter is filled by CallerMemberName with the calling property's
                // name (for example "InsertAtPageView"), and it is passed on to SetView.
                SetView("MergeType", type, view);
                // An empty property name announces a change to every property, so the other two
                // position options are read again and show as unchecked.
                OnPropertyChanged(string.Empty);
            }
        }
    }

    public class MergeSelectionAtom : SelectionAtom
    {
    }

    public class MergeWithExistingFileAtom : OptionAtom
    {
        public MergeWithExistingFileAtom() : base("MergeWithExistingFileView") { }
    }

    public class MergeWithAnotherFileAtom : OptionAtom
    {
        public MergeWithAnotherFileAtom() : base("MergeWithAnotherFileView") { }
    }

    public class DestinationAtom : FieldsAtom
    {
        public DestinationAtom()
        {
            Add("MergeFileView", AtomControlKind.TextBox);
            // The location combo box offers the Locations.Values entries, labelled through
            // Locations.LabelKey.
            Add("LocationView", AtomControlKind.ComboBox, "Location").ChooseFrom(Locations.Values, Locations.LabelKey);
        }
    }

    public class AccountAtom : FieldsAtom
    {
        public AccountAtom()
        {
            Add("UserNameView", AtomControlKind.TextBox);
            Add("PasswordView", AtomControlKind.Password);
        }
    }

    public class AppendAtTheEndAtom : OptionAtom
    {
        public AppendAtTheEndAtom() : base("AppendAtTheEndView") { }
    }

    public class InsertAtTheBeginningAtom : OptionAtom
    {
        public InsertAtTheBeginningAtom() : base("InsertAtTheBeginningView") { }
    }

    /// <summary>The choice of inserting at a page, with the page.</summary>
    public class InsertAtPageAtom : Atom
    {
        public InsertAtPageAtom()
        {
            StackPanel panel = new StackPanel { Orientation = Orientation.Horizontal };
            // The option takes the atom's own LabelKey, so the option and the atom share one
            // label.
            panel.Children.Add(new OptionAtom("InsertAtPageView") { LabelKey = LabelKey });
            // The page box accepts only whole numbers from 1 to 99999.
            panel.Children.Add(new ValueAtom("InsertPageView", AtomControlKind.Numeric) { LabelKey = "InsertPage" }.Range(1, 99999));
            Content = panel;
        }
    }

    public class PDFPasswordAtom : ValueAtom
    {
        public PDFPasswordAtom() : base("PDFPasswordView", AtomControlKind.Password) { }
    }
}
