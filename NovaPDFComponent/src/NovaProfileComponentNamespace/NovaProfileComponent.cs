/*
 * Binds the profile's PDF version and its Enable* and Show*Dlg switches to the editor. Each bool
 * view property passes straight through GetView and SetView to the preset property of the same
 * name without "View". The version is offered as a list of ViewItems that is built once and
 * indexed by the stored PDFVersionListIndex. Each atom binds one control to one view property by
 * its name.
 */
using System;
using System.Collections.Generic;
using WAFramework;

namespace NovaPDFComponent.NovaProfileComponentNamespace
{
    public class NovaProfileComponent : Component
    {
        public NovaProfileComponent()
        {
            // The component's identity is a fixed GUID.
            GUID = new Guid("24A7772A-B55E-4FAC-8DE2-9811DA6D927C");
        }

        /// <summary>
        /// The version list is filled on first read and then reused, so the same ViewItem objects
        /// are returned each time.
        /// </summary>
        private List<ViewItem> _versions;

        /// <summary>The PDF versions, in PDFVersionListIndex order (Index 1 is PDF 1.4, the one PDF/A-1b needs).</summary>
        public List<ViewItem> PDFVersionListView
        {
            get
            {
                if (_versions == null)
                {
                    _versions = new List<ViewItem>();
                    // The loop runs from 0 to (int)Pdf17, which is 4, giving five items. Each
                    // item's Index and list position equal its enum value.
                    for (int i = 0; i <= (int)PDFVersionListIndex.Pdf17; i++)
                    {
                        // The label is "PDF 1." plus the index plus 3. For example, index 0 gives
                        // "PDF 1.3" and index 4 gives "PDF 1.7".
                        _versions.Add(new ViewItem { Index = i, Value = (PDFVersionListIndex)i, Text = "PDF 1." + (i + 3) });
                    }
                }
                return _versions;
            }
        }

        public ViewItem PDFVersionView
        {
            // The stored enum value is used directly as a list position, which works only because
            // the loop builds the list in enum order. With no preset, the result is null.
            get { return CurrentPreset == null ? null : PDFVersionListView[(int)GetView<PDFVersionListIndex>("PDFVersion")]; }
            // Only the item's enum Value is stored, not the ViewItem itself.
            set { SetView("PDFVersion", value == null ? null : value.Value); }
        }

        /// <summary>
        /// PDFARGBView and the switches below each read and write the preset property with the same
        /// name minus "View".
        /// </summary>
        public bool PDFARGBView { get { return GetView<bool>("PDFARGB"); } set { SetView("PDFARGB", value); } }
        public bool EnableMergeView { get { return GetView<bool>("EnableMerge"); } set { SetView("EnableMerge", value); } }
        public bool ShowMergeDlgView { get { return GetView<bool>("ShowMergeDlg"); } set { SetView("ShowMergeDlg", value); } }
        public bool EnableSecurityView { get { return GetView<bool>("EnableSecurity"); } set { SetView("EnableSecurity", value); } }
        public bool ShowSecurityDlgView { get { return GetView<bool>("ShowSecurityDlg"); } set { SetView("ShowSecurityDlg", value); } }
        public bool EnableDocumentInfoView { get { return GetView<bool>("EnableDocumentInfo"); } set { SetView("EnableDocumentInfo", value); } }
        public bool ShowDocumentInfoDlgView { get { return GetView<bool>("ShowDocumentInfoDlg"); } set { SetView("ShowDocumentInfoDlg", value); } }
        public bool AddCustomPropertiesView { get { return GetView<bool>("AddCustomProperties"); } set { SetView("AddCustomProperties", value); } }
        public bool AddXMPMetadataView { get { return GetView<bool>("AddXMPMetadata"); } set { SetView("AddXMPMetadata", value); } }
        public bool EnableViewerOptionsView { get { return GetView<bool>("EnableViewerOptions"); } set { SetView("EnableViewerOptions", value); } }
        public bool EnableBookmarksView { get { return GetView<bool>("EnableBookmarks"); } set { SetView("EnableBookmarks", value); } }
        public bool EnableContentCompressionView { get { return GetView<bool>("EnableContentCompression"); } set { SetView("EnableContentCompression", value); } }
        public bool EnableImageConversionView { get { return GetView<bool>("EnableImageConversion"); } set { SetView("EnableImageConversion", value); } }
        public bool EnableImageDownsamplingView { get { return GetView<bool>("EnableImageDownsampling"); } set { SetView("EnableImageDownsampling", value); } }
        public bool EnableLinksDetectionView { get { return GetView<bool>("EnableLinksDetection"); } set { SetView("EnableLinksDetection", value); } }
        public bool EnableSendEmailsView { get { return GetView<bool>("EnableSendEmails"); } set { SetView("EnableSendEmails", value); } }
    }

    /// <summary>
    /// The version is chosen in a combo box bound to PDFVersionView.
    /// </summary>
    public class PDFVersionAtom : ValueAtom
    {
        public PDFVersionAtom() : base("PDFVersionView", AtomControlKind.ComboBox) { }
    }

    /// <summary>
    /// This and the atoms below are each a check box bound to one bool view property of
    /// NovaProfileComponent.
    /// </summary>
    public class PDFARGBAtom : ValueAtom
    {
        public PDFARGBAtom() : base("PDFARGBView", AtomControlKind.CheckBox) { }
    }

    /// <summary>
    /// EnableMergeAtom and ShowMergeDlgAtom are separate check boxes, one for EnableMerge and one
    /// for ShowMergeDlg.
    /// </summary>
    public class EnableMergeAtom : ValueAtom
    {
        public EnableMergeAtom() : base("EnableMergeView", AtomControlKind.CheckBox) { }
    }

    public class ShowMergeDlgAtom : ValueAtom
    {
        public ShowMergeDlgAtom() : base("ShowMergeDlgView", AtomControlKind.CheckBox) { }
    }

    /// <summary>
    /// The security pair binds EnableSecurity and ShowSecurityDlg.
    /// </summary>
    public class EnableSecurityAtom : ValueAtom
    {
        public EnableSecurityAtom() : base("EnableSecurityView", AtomControlKind.CheckBox) { }
    }

    public class ShowSecurityDlgAtom : ValueAtom
    {
        public ShowSecurityDlgAtom() : base("ShowSecurityDlgView", AtomControlKind.CheckBox) { }
    }

    /// <summary>
    /// The document information pair binds EnableDocumentInfo and ShowDocumentInfoDlg.
    /// </summary>
    public class EnableDocumentInfoAtom : ValueAtom
    {
        public EnableDocumentInfoAtom() : base("EnableDocumentInfoView", AtomControlKind.CheckBox) { }
    }

    public class ShowDocumentInfoDlgAtom : ValueAtom
    {
        public ShowDocumentInfoDlgAtom() : base("ShowDocumentInfoDlgView", AtomControlKind.CheckBox) { }
    }

    /// <summary>
    /// Custom properties and XMP metadata have one check box each.
    /// </summary>
    public class AddCustomPropertiesAtom : ValueAtom
    {
        public AddCustomPropertiesAtom() : base("AddCustomPropertiesView", AtomControlKind.CheckBox) { }
    }

    public class AddXMPMetadataAtom : ValueAtom
    {
        public AddXMPMetadataAtom() : base("AddXMPMetadataView", AtomControlKind.CheckBox) { }
    }

    public class EnableViewerOptionsAtom : ValueAtom
    {
        public EnableViewerOptionsAtom() : base("EnableViewerOptionsView", AtomControlKind.CheckBox) { }
    }

    public class EnableBookmarksAtom : ValueAtom
    {
        public EnableBookmarksAtom() : base("EnableBookmarksView", AtomControlKind.CheckBox) { }
    }

    /// <summary>
    /// Each atom in the remaining list binds to the Enable* view of the same name.
    /// </summary>
    public class EnableContentCompressionAtom : ValueAtom
    {
        public EnableContentCompressionAtom() : base("EnableContentCompressionView", AtomControlKind.CheckBox) { }
    }

    public class EnableImageConversionAtom : ValueAtom
    {
        public EnableImageConversionAtom() : base("EnableImageConversionView", AtomControlKind.CheckBox) { }
    }

    public class EnableImageDownsamplingAtom : ValueAtom
    {
        public EnableImageDownsamplingAtom() : base("EnableImageDownsamplingView", AtomControlKind.CheckBox) { }
    }

    public class EnableLinksDetectionAtom : ValueAtom
    {
        public EnableLinksDetectionAtom() : base("EnableLinksDetectionView", AtomControlKind.CheckBox) { }
    }

    /// <summary>
    /// The last switch binds EnableSendEmailsView.
    /// </summary>
    public class EnableSendEmailsAtom : ValueAtom
    {
        public EnableSendEmailsAtom() : base("EnableSendEmailsView", AtomControlKind.CheckBox) { }
    }
}
