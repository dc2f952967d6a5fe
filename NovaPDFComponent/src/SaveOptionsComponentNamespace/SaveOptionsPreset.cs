using NovaPDFUtils;
using WAFramework;

namespace NovaPDFComponent.SaveOptionsComponentNamespace
{
    /// <summary>
    /// The save dialog shown when printing: Normal (the extended one), Basic, Os (the system's), or none
    /// (NoDialog, or DisableShowPrompt which saves to SelectedFolder/FileName). None is the older profiles' name of NoDialog.
    /// </summary>
    public enum PromptSaveDialogTypes
    {
        Normal,
        Basic,
        Os,
        NoDialog,
        DisableShowPrompt,
        None = NoDialog
    }

    /// <summary>What happens when the file to save exists.</summary>
    public enum FileExistsActionTypes
    {
        Overwrite,
        AutoRename,
        Cancel,
        Prompt,
        Merge,
        CancelIfOpen
    }

    /// <summary>Where and how the PDF is saved; UserName and Password (the base's, encrypted) open a network folder.</summary>
    public class SaveOptionsPreset : Preset
    {
        public SaveOptionsPreset()
        {
        }

        public SaveOptionsPreset(SaveOptionsPreset other)
            : base(other)
        {
        }

        public PromptSaveDialogTypes PromptSaveType { get; set; }
        public NovaUtil.LocationType Location { get; set; }
        public int SelectedFolderType { get; set; }
        public string SelectedFolder { get; set; }
        public string FileName { get; set; }
        public FileExistsActionTypes FileExistsAction { get; set; }
        public string UserName { get; set; }

        public override void Default()
        {
            base.Default();
            PromptSaveType = PromptSaveDialogTypes.Normal;
            Location = NovaUtil.LocationType.Local;
            SelectedFolderType = 0;
            SelectedFolder = FileName = UserName = string.Empty;
            Password = StoredPassword.Write(string.Empty);
            FileExistsAction = FileExistsActionTypes.Prompt;
        }
    }
}
