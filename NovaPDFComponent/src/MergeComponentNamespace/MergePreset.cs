using NovaPDFUtils;
using WAFramework;

namespace NovaPDFComponent.MergeComponentNamespace
{
    /// <summary>Where the new PDF goes in the file it is merged with. After and Before are the older profiles' names.</summary>
    public enum MergeType
    {
        Append,
        InsertBefore,
        InsertAtPage,
        After = Append,
        Before = InsertBefore
    }

    /// <summary>Merges the new PDF with the file it is saved over (MergeWithExistingFile) or with MergeFile.</summary>
    public class MergePreset : Preset
    {
        public MergePreset()
        {
        }

        public MergePreset(MergePreset other)
            : base(other)
        {
        }

        public bool MergeWithExistingFile { get; set; }
        public string MergeFile { get; set; }
        public NovaUtil.LocationType Location { get; set; }
        public string UserName { get; set; }
        public MergeType MergeType { get; set; }
        public int InsertPage { get; set; }
        public string PDFPassword { get; set; }

        public override void Default()
        {
            base.Default();
            MergeWithExistingFile = true;
            MergeFile = UserName = string.Empty;
            Password = PDFPassword = StoredPassword.Write(string.Empty);
            Location = NovaUtil.LocationType.Local;
            MergeType = MergeType.Append;
            InsertPage = 1;
        }
    }
}
