/*
 * Defines the settings for opening a file after the save, either the saved PDF or the file named
 * in CustomSourceFile. A component exposes them through GetView and SetView, and two atoms bind a
 * check box and a text box to them.
 */
using System;
using WAFramework;

namespace NovaPDFComponent.OpenViewerComponentNamespace
{
    /// <summary>Opens the saved PDF (OpenOriginalFile) or another file in the default viewer after the save.</summary>
    public class OpenViewerPreset : Preset
    {
        public OpenViewerPreset()
        {
        }

        public OpenViewerPreset(OpenViewerPreset other)
            : base(other)
        {
        }

        public bool OpenOriginalFile { get; set; }
        public string CustomSourceFile { get; set; }

        public override void Default()
        {
            base.Default();
            // By default the saved PDF is opened, and no other file is named.
            OpenOriginalFile = true;
            CustomSourceFile = string.Empty;
        }
    }

    public class OpenViewerComponent : Component
    {
        public OpenViewerComponent()
        {
            // The fixed GUID is written without hyphens, and the Guid constructor accepts that
            // form.
            GUID = new Guid("5891437e57c04065bd4d6e86b034df23");
        }

        public bool OpenOriginalFileView { get { return GetView<bool>("OpenOriginalFile"); } set { SetView("OpenOriginalFile", value); } }
        /// <summary>
        /// The view is named CustomFileView, but the preset property it reads and writes is
        /// CustomSourceFile.
        /// </summary>
        public string CustomFileView { get { return GetView<string>("CustomSourceFile"); } set { SetView("CustomSourceFile", value); } }
    }

    public class OpenOriginalFileAtom : PropertyAtom { public OpenOriginalFileAtom() : base("OpenOriginalFileView", AtomControlKind.CheckBox) { } }
    public class OpenCustomFileAtom : PropertyAtom { public OpenCustomFileAtom() : base("CustomFileView", AtomControlKind.TextBox) { } }
}
