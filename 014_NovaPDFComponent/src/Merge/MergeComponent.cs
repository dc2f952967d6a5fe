using NovaPDFUtils;
using System.Runtime.CompilerServices;
using WAFramework;

namespace NovaPDFComponent.MergeComponentNamespace
{
    public class MergeComponent : Component
    {
        public bool MergeWithExistingFileView { get { return GetView<bool>("MergeWithExistingFile"); } set { SetView("MergeWithExistingFile", value); OnPropertyChanged("MergeWithAnotherFileView"); } }
        public bool MergeWithAnotherFileView { get { return CurrentPreset != null && !MergeWithExistingFileView; } set { MergeWithExistingFileView = !value; } }
        public string MergeFileView { get { return GetView<string>("MergeFile"); } set { SetView("MergeFile", value); } }
        public NovaUtil.LocationType LocationView { get { return GetView<NovaUtil.LocationType>("Location"); } set { SetView("Location", value); } }
        public string UserNameView { get { return GetView<string>("UserName"); } set { SetView("UserName", value); } }
        public string PasswordView { get { return StoredPassword.Read(GetView<string>("Password")); } set { SetView("Password", StoredPassword.Write(value)); } }
        public string PDFPasswordView { get { return StoredPassword.Read(GetView<string>("PDFPassword")); } set { SetView("PDFPassword", StoredPassword.Write(value)); } }
        public bool AppendAtTheEndView { get { return IsMergeType(MergeType.Append); } set { SetMergeType(value, MergeType.Append); } }
        public bool InsertAtTheBeginningView { get { return IsMergeType(MergeType.InsertBefore); } set { SetMergeType(value, MergeType.InsertBefore); } }
        public bool InsertAtPageView { get { return IsMergeType(MergeType.InsertAtPage); } set { SetMergeType(value, MergeType.InsertAtPage); } }
        public int InsertPageView { get { return GetView<int>("InsertPage"); } set { SetView("InsertPage", value); } }

        private bool IsMergeType(MergeType type)
        {
            return CurrentPreset != null && GetView<MergeType>("MergeType") == type;
        }

        /// <summary>A choice of the merge type was checked: it becomes the type and the other choices are read again.</summary>
        private void SetMergeType(bool chosen, MergeType type, [CallerMemberName] string view = null)
        {
            if (chosen)
            {
                SetView("MergeType", type, view);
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

    public class DestinationAtom : ValuesAtom
    {
        public DestinationAtom()
        {
            Add("MergeFileView", AtomControlKind.TextBox);
            Add(ValueAtom.Location("LocationView"));
        }
    }

    public class AccountAtom : ValuesAtom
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

    public class InsertAtPageAtom : ValuesAtom
    {
        public InsertAtPageAtom()
        {
            Add(new OptionAtom("InsertAtPageView"));
            Add("InsertPageView", AtomControlKind.Numeric).Range(1, 99999);
        }
    }

    public class PDFPasswordAtom : ValueAtom
    {
        public PDFPasswordAtom() : base("PDFPasswordView", AtomControlKind.Password) { }
    }
}
