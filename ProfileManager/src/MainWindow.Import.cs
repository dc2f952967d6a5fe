/*
 * Builds stored PDF profiles from imported profile settings. For each profile in the parser it
 * creates a root profile preset and a set of component presets, resets each with Default(), and
 * fills them from values looked up by profile and key name through GetSetting. It then links them
 * into the profile under named references and saves them through NovaUtil.Instance. Overlay,
 * signature and watermark presets are saved and linked only when their enable keys read "1", and
 * their layouts take stacking positions from a counter that keeps running across profiles. After
 * the profile is saved, it is loaded back, reference kinds it lacks are copied from a template
 * preset, and its post-save actions get ExecutionIndex values in a fixed order before a final
 * save. Any exception ends the whole import and is only logged, so profiles finished before it
 * stay stored.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Drawing;

using Telemetry;

namespace ProfileManager
{
    public partial class MainWindow : Window, IAppData
    {
        /// <summary>
        /// The parser's profiles map supplies the profile names to import, and the import window's
        /// ProfilesList supplies each profile's public flag. Nothing is returned; the results are
        /// the presets written through NovaUtil.Instance. All work for one profile happens in one
        /// pass of the loop below, and the only catch sits outside that loop. A failure in one
        /// profile therefore also skips every profile after it.
        /// </summary>
        public void ReadProfiles(IniParser parser, ImportProfilesWindow import)
        {
            // A single try wraps the whole loop, so the first failure ends the import and jumps to
            // the catch at the end. That can be a FormatException from Convert on a non-numeric
            // value, a null dereference or a failed cast. Presets already saved for earlier
            // profiles, and any presets of the current profile saved before the failure, remain in
            // the store.
            try
            {
                // Every log call in this method builds two StackFrame objects with file
                // information, one for the source file name (reduced by Path.GetFileName) and one
                // for the line number. The level string is the fourth argument and the message the
                // fifth.
                ServiceClient.Utils.WriteLog(ServiceClient.Utils.LogClient, Path.GetFileName(new System.Diagnostics.StackFrame(true).GetFileName()), new System.Diagnostics.StackFrame(true).GetFileLineNumber(), "INFO",
                    "ReadProfiles: Start reading each profile");

                // The preset variables live outside the loop, but each profile either recreates
                // them with new objects or resets the optional ones to null before its section
                // runs. This keeps settings and references from one profile from leaking into the
                // next.
                NovaPDFComponent.NovaProfileComponentNamespace.NovaProfilePreset defaultProfile = null;
                NovaPDFComponent.BordersComponentNamespace.BordersPreset borderPreset = null;
                NovaPDFComponent.LinksComponentNamespace.LinksPreset linkPreset = null;
                NovaPDFComponent.AdvancedOptionsComponentNamespace.AdvancedOptionsPreset advancedPreset = null;
                NovaPDFComponent.BookmarksComponentNamespace.BookmarksPreset bookmarkPreset = null;
                NovaPDFComponent.ContentCompressionComponentNamespace.ContentCompressionPreset contentCompressionPreset = null;
                NovaPDFComponent.DocumentInfoComponentNamespace.DocumentInfoPreset documentInfoPreset = null;
                NovaPDFComponent.FontsComponentNamespace.FontsPreset fontsPreset = null;
                NovaPDFComponent.ImageConversionComponentNamespace.ImageConversionPreset imageConversionPreset = null;
                NovaPDFComponent.ImageDownsamplingComponentNamespace.ImageDownsamplingPreset imageDownsamplingPreset = null;
                NovaPDFComponent.ImageWatermarksComponentNamespace.ImageWatermarksPreset imageWatermarkPreset = null;
                NovaPDFComponent.OverlaysComponentNamespace.OverlaysPreset overlayPreset = null;
                NovaPDFComponent.SaveOptionsComponentNamespace.SaveOptionsPreset saveOptionsPreset = null;
                NovaPDFComponent.SecurityComponentNamespace.SecurityPreset securityPreset = null;
                NovaPDFComponent.SignaturesComponentNamespace.SignaturesPreset signaturePreset = null;
                NovaPDFComponent.TextWatermarksComponentNamespace.TextWatermarksPreset textWatermarkPreset = null;
                NovaPDFComponent.ViewerOptionsComponentNamespace.ViewerOptionsPreset viewerOptionsPreset = null;
                NovaPDFComponent.ContentComponentNamespace.ContentPreset contentPreset = null;

                // These presets form the content branch and the optional post-save chain. The
                // content preset links to a full-page layout, which links to its own border
                // preset. The after-save, email, merge and delete presets exist only when the
                // matching settings ask for them, and they are linked and saved only when
                // non-null.
                NovaPDFComponent.LayoutComponentNamespace.LayoutsPreset generalLayoutPreset = null;
                NovaPDFComponent.BordersComponentNamespace.BordersPreset generalBordersPreset = null;
                NovaPDFComponent.AfterSaveActionComponentNamespace.AfterSaveActionPreset afterSaveActionPreset = null;
                NovaPDFComponent.ActionComponentNamespace.ActionPreset openViewerActionPreset = null;
                NovaPDFComponent.EmailMapiComponentNamespace.EmailMapiPreset mapiPreset = null;
                NovaPDFComponent.EmailSmtpComponentNamespace.EmailSmtpPreset smtpPreset = null;
                NovaPDFComponent.ActionComponentNamespace.ActionPreset mapiActionPreset = null;
                NovaPDFComponent.MergeComponentNamespace.MergePreset mergePreset = null;
                NovaPDFComponent.AfterSaveDeleteComponentNamespace.AfterSaveDeletePreset deleteActionPreset = null;
                NovaPDFComponent.ActionComponentNamespace.ActionPreset deleteActionSubAction = null;

                // Stacking order for the overlay, text watermark and image watermark layouts. It
                // starts at 5 and grows by 5 after each use. Because it is declared outside the
                // profile loop, numbering continues across profiles: a first profile with an
                // overlay and two visible text watermarks uses 5, 10 and 15, and the next
                // profile's first layer gets 20.
                int zOrder = 5;

                // Loaded once before the loop from the component identified by this fixed Guid.
                // Its References are the template: every reloaded profile near the end of the loop
                // is completed from the same set of reference kinds.
                WAFramework.Preset defaultPreset = NovaUtil.GetDefaultPresetByComponent(new Guid("{24A7772A-B55E-4FAC-8DE2-9811DA6D927C}"));

                // The key of each pair is the profile's name and section. The whole pair is passed
                // to GetSetting together with a key string; the bool value is not read in this
                // method.
                foreach (KeyValuePair<string, bool> profile in parser.profiles)
                {
                    ServiceClient.Utils.WriteLog(ServiceClient.Utils.LogClient, Path.GetFileName(new System.Diagnostics.StackFrame(true).GetFileName()), new System.Diagnostics.StackFrame(true).GetFileLineNumber(), "INFO",
                        "ReadProfiles: Reading profile " + profile.Key);

                    // Root profile preset with IsRoot true, IsDefault false and a fresh Guid, so
                    // importing the same name twice yields two distinct ids. The name is set after
                    // Default(), so whatever Default() resets cannot replace it.
                    defaultProfile = new NovaPDFComponent.NovaProfileComponentNamespace.NovaProfilePreset() { IsDefault = false, IsRoot = true, Id = Guid.NewGuid() };
                    defaultProfile.Default();
                    defaultProfile.Metadata.Name = profile.Key;

                    // The section of this pair is the profile name, and getProfile uses it to find
                    // the matching entry in the import window's ProfilesList.
                    IniParser.SectionPair key = new IniParser.SectionPair();

                    key.Key = "PublicProfile";
                    key.Section = profile.Key;

                    // Privacy is the inverse of the IsPublic choice made in the import window.
                    // Every component preset created below copies this IsPrivate value, so the
                    // whole set of presets for a profile shares one visibility.
                    defaultProfile.IsPrivate = !import.ProfilesList[import.getProfile(key.Section)].IsPublic;
                    // Creator depends on whether NovaUtil.Instance is in admin mode; the enum
                    // member names are used as they stand. Component presets copy this value from
                    // the profile.
                    defaultProfile.Creator = NovaUtil.Instance.AdminMode ? WAFramework.PresetCreator.System : WAFramework.PresetCreator.Applicaiton;

                    // Border preset for link annotations. It is attached to linkPreset under
                    // "border" near the end of the loop, not to the profile itself. Like its
                    // siblings it gets a new Guid, copies IsPrivate and Creator from the profile,
                    // and is reset with Default() before any setting is applied.
                    borderPreset = new NovaPDFComponent.BordersComponentNamespace.BordersPreset() { IsDefault = false, IsTemporary = true, IsPrivate = defaultProfile.IsPrivate, Creator = defaultProfile.Creator, Id = Guid.NewGuid() };
                    borderPreset.Default();

                    // The link preset's detection flags and colour are filled later from
                    // AnalyzeUrl, DetectFiles, CheckFileExists, BorderType and UseLinkColor.
                    linkPreset = new NovaPDFComponent.LinksComponentNamespace.LinksPreset() { IsDefault = false, IsTemporary = true, IsPrivate = defaultProfile.IsPrivate, Creator = defaultProfile.Creator, Id = Guid.NewGuid() };
                    linkPreset.Default();

                    advancedPreset = new NovaPDFComponent.AdvancedOptionsComponentNamespace.AdvancedOptionsPreset() { IsDefault = false, IsTemporary = true, IsPrivate = defaultProfile.IsPrivate, Creator = defaultProfile.Creator, Id = Guid.NewGuid() };
                    advancedPreset.Default();

                    bookmarkPreset = new NovaPDFComponent.BookmarksComponentNamespace.BookmarksPreset() { IsDefault = false, IsTemporary = true, IsPrivate = defaultProfile.IsPrivate, Creator = defaultProfile.Creator, Id = Guid.NewGuid() };
                    bookmarkPreset.Default();

                    // Created with IsDefault true, unlike the other component presets; it is
                    // filled and saved the same way as they are.
                    contentCompressionPreset = new NovaPDFComponent.ContentCompressionComponentNamespace.ContentCompressionPreset() { IsDefault = true, IsTemporary = true, IsPrivate = defaultProfile.IsPrivate, Creator = defaultProfile.Creator, Id = Guid.NewGuid() };
                    contentCompressionPreset.Default();

                    // Document author, creator, keywords, subject and title are copied into this
                    // preset further down.
                    documentInfoPreset = new NovaPDFComponent.DocumentInfoComponentNamespace.DocumentInfoPreset() { IsDefault = false, IsTemporary = true, IsPrivate = defaultProfile.IsPrivate, Creator = defaultProfile.Creator, Id = Guid.NewGuid() };
                    documentInfoPreset.Default();

                    fontsPreset = new NovaPDFComponent.FontsComponentNamespace.FontsPreset() { IsDefault = false, IsTemporary = true, IsPrivate = defaultProfile.IsPrivate, Creator = defaultProfile.Creator, Id = Guid.NewGuid() };
                    fontsPreset.Default();

                    imageConversionPreset = new NovaPDFComponent.ImageConversionComponentNamespace.ImageConversionPreset() { IsDefault = false, IsTemporary = true, IsPrivate = defaultProfile.IsPrivate, Creator = defaultProfile.Creator, Id = Guid.NewGuid() };
                    imageConversionPreset.Default();

                    // The downsampling and conversion presets are always created and saved.
                    // Whether they are switched on is decided by the profile's
                    // EnableImageDownsampling and EnableImageConversion flags, which the Graphics
                    // Configuration value sets.
                    imageDownsamplingPreset = new NovaPDFComponent.ImageDownsamplingComponentNamespace.ImageDownsamplingPreset() { IsDefault = false, IsTemporary = true, IsPrivate = defaultProfile.IsPrivate, Creator = defaultProfile.Creator, Id = Guid.NewGuid() };
                    imageDownsamplingPreset.Default();

                    // The overlay, signature and text watermark presets here are created without
                    // IsTemporary. The overlay and signature presets are always filled from
                    // settings, but they are saved and linked only when Enable Overlay or Enable
                    // Signatures reads "1".
                    overlayPreset = new NovaPDFComponent.OverlaysComponentNamespace.OverlaysPreset() { IsDefault = false, IsPrivate = defaultProfile.IsPrivate, Creator = defaultProfile.Creator, Id = Guid.NewGuid() };
                    overlayPreset.Default();

                    saveOptionsPreset = new NovaPDFComponent.SaveOptionsComponentNamespace.SaveOptionsPreset() { IsDefault = false, IsTemporary = true, IsPrivate = defaultProfile.IsPrivate, Creator = defaultProfile.Creator, Id = Guid.NewGuid() };
                    saveOptionsPreset.Default();

                    securityPreset = new NovaPDFComponent.SecurityComponentNamespace.SecurityPreset() { IsDefault = false, IsTemporary = true, IsPrivate = defaultProfile.IsPrivate, Creator = defaultProfile.Creator, Id = Guid.NewGuid() };
                    securityPreset.Default();

                    signaturePreset = new NovaPDFComponent.SignaturesComponentNamespace.SignaturesPreset() { IsDefault = false, IsPrivate = defaultProfile.IsPrivate, Creator = defaultProfile.Creator, Id = Guid.NewGuid() };
                    signaturePreset.Default();

                    // Only a placeholder for this profile. Each text watermark read later replaces
                    // it with its own new preset, so this instance is never linked or saved by the
                    // code below.
                    textWatermarkPreset = new NovaPDFComponent.TextWatermarksComponentNamespace.TextWatermarksPreset() { IsDefault = false, IsPrivate = defaultProfile.IsPrivate, Creator = defaultProfile.Creator, Id = Guid.NewGuid() };
                    textWatermarkPreset.Default();

                    viewerOptionsPreset = new NovaPDFComponent.ViewerOptionsComponentNamespace.ViewerOptionsPreset() { IsDefault = false, IsTemporary = true, IsPrivate = defaultProfile.IsPrivate, Creator = defaultProfile.Creator, Id = Guid.NewGuid() };
                    viewerOptionsPreset.Default();

                    contentPreset = new NovaPDFComponent.ContentComponentNamespace.ContentPreset() { IsDefault = false, IsPrivate = defaultProfile.IsPrivate, Creator = defaultProfile.Creator, Id = Guid.NewGuid(), IsTemporary = true };
                    contentPreset.Default();

                    // Full-page layout for the content preset. Its display name comes from the app
                    // resources under ContentVersion7Name.
                    generalLayoutPreset = new NovaPDFComponent.LayoutComponentNamespace.LayoutsPreset() { IsDefault = false, IsPrivate = defaultProfile.IsPrivate, Creator = defaultProfile.Creator, Id = Guid.NewGuid(), IsTemporary = true };
                    generalLayoutPreset.Default();
                    generalLayoutPreset.Metadata.Name = App._resources["ContentVersion7Name"].ToString();

                    generalLayoutPreset.FormWidth = Convert.ToDouble(parser.GetSetting(profile, "Page Width"));
                    generalLayoutPreset.FormHeight = Convert.ToDouble(parser.GetSetting(profile, "Page Height"));
                    // A width and height of 1 with zero left and top offsets make this layout
                    // cover the whole page. Layout sizes in this method are fractions of FormWidth
                    // and FormHeight, as the signature and image watermark layouts show by
                    // dividing by them.
                    generalLayoutPreset.Width = generalLayoutPreset.OriginalWidth = generalLayoutPreset.BoundingWidth = 1;
                    generalLayoutPreset.Height = generalLayoutPreset.OriginalHeight = generalLayoutPreset.BoundingHeight = 1;
                    generalLayoutPreset.LeftAnchor.Offset = (double)0;
                    generalLayoutPreset.TopAnchor.Offset = (double)0;

                    // Stretch factors of 1 with stretching disabled keep a layout at its set size.
                    // The same block is repeated for each layout created in this method.
                    generalLayoutPreset.XStretching = 1;
                    generalLayoutPreset.YStretching = 1;
                    generalLayoutPreset.AllowStretching = false;

                    generalLayoutPreset.RotationXStretching = 1;
                    generalLayoutPreset.RotationYStretching = 1;

                    // Border for the content layout, separate from the link border; it is linked
                    // to generalLayoutPreset under "border" near the end of the loop.
                    generalBordersPreset = new NovaPDFComponent.BordersComponentNamespace.BordersPreset() { IsDefault = false, IsTemporary = true, IsPrivate = defaultProfile.IsPrivate, Creator = defaultProfile.Creator, Id = Guid.NewGuid() };
                    generalBordersPreset.Default();

                    // npos and tmpFdef are scratch integers reused by many unrelated sections, and
                    // each section reassigns them before reading. The one exception is the
                    // Graphics Configuration value: it stays in npos across four consecutive
                    // blocks, so nothing may overwrite npos between those blocks.
                    int npos;
                    int tmpFdef, subLevelCount;
                    bool openViewerCheck;
                    // Storage location shared by the save options, overlay, signature, signature
                    // image and image watermark presets. It stays Local unless Save Local is 0.
                    NovaPDFUtils.NovaUtil.LocationType location = NovaPDFUtils.NovaUtil.LocationType.Local;

                    // If GetSetting yields null, Convert.ToInt32 returns 0, which here selects
                    // Network. Any non-numeric text throws and ends the import.
                    npos = Convert.ToInt32(parser.GetSetting(profile, "Save Local"));
                    if (npos == 0)
                        location = NovaPDFUtils.NovaUtil.LocationType.Network;

                    // The literal "<Default>" in author, creator or title is replaced by a macro:
                    // App.MacroStart, the DocumentName template and App.MacroStop joined together.
                    // The comparison uses Equals on the value, so a null value here would throw.
                    // Keywords and Subject are copied without this substitution.
                    documentInfoPreset.DocumentAuthor = parser.GetSetting(profile, "Document Author");
                    if (documentInfoPreset.DocumentAuthor.Equals("<Default>"))
                        documentInfoPreset.DocumentAuthor = App.MacroStart + NovaPDFUtils.NovaUtil.MacroTemplates.DocumentName + App.MacroStop;

                    documentInfoPreset.DocumentCreator = parser.GetSetting(profile, "Document Creator");
                    if (documentInfoPreset.DocumentCreator.Equals("<Default>"))
                        documentInfoPreset.DocumentCreator = App.MacroStart + NovaPDFUtils.NovaUtil.MacroTemplates.DocumentName + App.MacroStop;

                    documentInfoPreset.DocumentKeywords = parser.GetSetting(profile, "Document Keywords");

                    documentInfoPreset.DocumentSubject = parser.GetSetting(profile, "Document Subject");

                    documentInfoPreset.DocumentTitle = parser.GetSetting(profile, "Document Title");
                    if (documentInfoPreset.DocumentTitle.Equals("<Default>"))
                        documentInfoPreset.DocumentTitle = App.MacroStart + NovaPDFUtils.NovaUtil.MacroTemplates.DocumentName + App.MacroStop;

                    // Page layout codes 0 to 3 map to one column, continuous, two-page left and
                    // two-page right. Any other code leaves the value Default() set. The scaling,
                    // mode and magnification switches below follow the same rule.
                    tmpFdef = Convert.ToInt32(parser.GetSetting(profile, "Document Page Layout"));
                    switch (tmpFdef)
                    {
                        case 0:
                            viewerOptionsPreset.PageLayout = NovaPDFComponent.ViewerOptionsComponentNamespace.PageLayoutType.OneColumn;
                            break;
                        case 1:
                            viewerOptionsPreset.PageLayout = NovaPDFComponent.ViewerOptionsComponentNamespace.PageLayoutType.Continuous;
                            break;
                        case 2:
                            viewerOptionsPreset.PageLayout = NovaPDFComponent.ViewerOptionsComponentNamespace.PageLayoutType.TwoPageLeft;
                            break;
                        case 3:
                            viewerOptionsPreset.PageLayout = NovaPDFComponent.ViewerOptionsComponentNamespace.PageLayoutType.TwoPageRight;
                            break;
                    }

                    // Only 0 (None) and 1 (AppDefault) are mapped.
                    tmpFdef = Convert.ToInt32(parser.GetSetting(profile, "Document Page Scaling"));
                    switch (tmpFdef)
                    {
                        case 0:
                            viewerOptionsPreset.PageScaling = NovaPDFComponent.ViewerOptionsComponentNamespace.PageScalingType.None;
                            break;
                        case 1:
                            viewerOptionsPreset.PageScaling = NovaPDFComponent.ViewerOptionsComponentNamespace.PageScalingType.AppDefault;
                            break;
                    }

                    // Codes 0, 1, 2 and 5 are mapped. Codes 3, 4 and any other value keep the
                    // default page mode.
                    tmpFdef = Convert.ToInt32(parser.GetSetting(profile, "Document Page Mode"));
                    switch (tmpFdef)
                    {
                        case 0:
                            viewerOptionsPreset.PageMode = NovaPDFComponent.ViewerOptionsComponentNamespace.PageModeType.UseNone;
                            break;
                        case 1:
                            viewerOptionsPreset.PageMode = NovaPDFComponent.ViewerOptionsComponentNamespace.PageModeType.UseOutlines;
                            break;
                        case 2:
                            viewerOptionsPreset.PageMode = NovaPDFComponent.ViewerOptionsComponentNamespace.PageModeType.UseThumbs;
                            break;
                        case 5:
                            viewerOptionsPreset.PageMode = NovaPDFComponent.ViewerOptionsComponentNamespace.PageModeType.FullScreen;
                            break;
                    }

                    // Any non-zero value counts as true, both here and in every "== 0 ? false :
                    // true" conversion below, so 1, 2 and -1 all read as enabled.
                    viewerOptionsPreset.StartPage = Convert.ToInt32(parser.GetSetting(profile, "Document Use Page Number")) == 0 ? false : true;

                    // The page number is stored even when StartPage is off.
                    viewerOptionsPreset.PageNumber = Convert.ToInt32(parser.GetSetting(profile, "Document Page Number"));

                    // Codes 0 to 3 select fit, width, height or application default. Code 4 means
                    // a fixed percentage, which is read from a second key.
                    tmpFdef = Convert.ToInt32(parser.GetSetting(profile, "Document Page Magnification"));
                    switch (tmpFdef)
                    {
                        case 0:
                            viewerOptionsPreset.Zoom = NovaPDFComponent.ViewerOptionsComponentNamespace.ZoomType.Fit;
                            break;
                        case 1:
                            viewerOptionsPreset.Zoom = NovaPDFComponent.ViewerOptionsComponentNamespace.ZoomType.Width;
                            break;
                        case 2:
                            viewerOptionsPreset.Zoom = NovaPDFComponent.ViewerOptionsComponentNamespace.ZoomType.Height;
                            break;
                        case 3:
                            viewerOptionsPreset.Zoom = NovaPDFComponent.ViewerOptionsComponentNamespace.ZoomType.AppDefault;
                            break;
                        case 4:
                            // Only 25, 50, 75, 100, 150, 200, 300 and 400 are recognised. For
                            // example, 125 leaves Zoom at its default even though the
                            // magnification code asked for a percentage.
                            tmpFdef = Convert.ToInt32(parser.GetSetting(profile, "Document Magnification Percent"));
                            switch (tmpFdef)
                            {
                                case 25:
                                    viewerOptionsPreset.Zoom = NovaPDFComponent.ViewerOptionsComponentNamespace.ZoomType.Zoom25;
                                    break;
                                case 50:
                                    viewerOptionsPreset.Zoom = NovaPDFComponent.ViewerOptionsComponentNamespace.ZoomType.Zoom50;
                                    break;
                                case 75:
                                    viewerOptionsPreset.Zoom = NovaPDFComponent.ViewerOptionsComponentNamespace.ZoomType.Zoom75;
                                    break;
                                case 100:
                                    viewerOptionsPreset.Zoom = NovaPDFComponent.ViewerOptionsComponentNamespace.ZoomType.Zoom100;
                                    break;
                                case 150:
                                    viewerOptionsPreset.Zoom = NovaPDFComponent.ViewerOptionsComponentNamespace.ZoomType.Zoom150;
                                    break;
                                case 200:
                                    viewerOptionsPreset.Zoom = NovaPDFComponent.ViewerOptionsComponentNamespace.ZoomType.Zoom200;
                                    break;
                                case 300:
                                    viewerOptionsPreset.Zoom = NovaPDFComponent.ViewerOptionsComponentNamespace.ZoomType.Zoom300;
                                    break;
                                case 400:
                                    viewerOptionsPreset.Zoom = NovaPDFComponent.ViewerOptionsComponentNamespace.ZoomType.Zoom400;
                                    break;
                            }
                            break;
                    }

                    // Prompt Save Dialog and Save Use Advanced Dialog together choose the save
                    // dialog type. That type then decides which set of file keys is read.
                    npos = Convert.ToInt32(parser.GetSetting(profile, "Prompt Save Dialog"));

                    // Prompt 1 with advanced 1 gives Basic, prompt 1 with advanced 0 gives Normal,
                    // and prompt 0 gives NoDialog. Any other combination, such as prompt 1 with
                    // advanced 2, keeps the default from Default(), and that default then decides
                    // the branch taken below.
                    if (npos == 1 && Convert.ToInt32(parser.GetSetting(profile, "Save Use Advanced Dialog")) == 1)
                        saveOptionsPreset.PromptSaveType = NovaPDFComponent.SaveOptionsComponentNamespace.PromptSaveDialogTypes.Basic;
                    else
                        if (npos == 1 && Convert.ToInt32(parser.GetSetting(profile, "Save Use Advanced Dialog")) == 0)
                        saveOptionsPreset.PromptSaveType = NovaPDFComponent.SaveOptionsComponentNamespace.PromptSaveDialogTypes.Normal;
                    else
                            if (npos == 0)
                        saveOptionsPreset.PromptSaveType = NovaPDFComponent.SaveOptionsComponentNamespace.PromptSaveDialogTypes.NoDialog;

                    ServiceClient.Utils.WriteLog(ServiceClient.Utils.LogClient, Path.GetFileName(new System.Diagnostics.StackFrame(true).GetFileName()), new System.Diagnostics.StackFrame(true).GetFileLineNumber(), "INFO",
                        "ReadProfiles: Save type for profile " + profile.Key + " is " + saveOptionsPreset.PromptSaveType);
                    // Reset so a merge preset created for the previous profile is not linked to
                    // this one. Only conflict strategies 5 and 6 set it again.
                    mergePreset = null;

                    // NoDialog and Normal read the fixed file name, folder and conflict strategy.
                    // Every other dialog type, including a kept default, reads the "Ask" keys
                    // instead.
                    if ((saveOptionsPreset.PromptSaveType == NovaPDFComponent.SaveOptionsComponentNamespace.PromptSaveDialogTypes.NoDialog) || (saveOptionsPreset.PromptSaveType == NovaPDFComponent.SaveOptionsComponentNamespace.PromptSaveDialogTypes.Normal))
                    {
                        // Codes 0 to 4 and 7 set FileExistsAction directly. Codes 5 and 6 leave
                        // FileExistsAction at its default and create a merge preset instead. Any
                        // other code changes nothing.
                        npos = Convert.ToInt32(parser.GetSetting(profile, "File Conflict Strategy"));

                        switch (npos)
                        {
                            case 0:
                                saveOptionsPreset.FileExistsAction = NovaPDFComponent.SaveOptionsComponentNamespace.FileExistsActionTypes.Overwrite;
                                break;
                            case 1:
                                saveOptionsPreset.FileExistsAction = NovaPDFComponent.SaveOptionsComponentNamespace.FileExistsActionTypes.AutoRename;
                                break;
                            case 2:
                                saveOptionsPreset.FileExistsAction = NovaPDFComponent.SaveOptionsComponentNamespace.FileExistsActionTypes.Cancel;
                                break;
                            case 3:
                                saveOptionsPreset.FileExistsAction = NovaPDFComponent.SaveOptionsComponentNamespace.FileExistsActionTypes.Prompt;
                                break;
                            case 4:
                                saveOptionsPreset.FileExistsAction = NovaPDFComponent.SaveOptionsComponentNamespace.FileExistsActionTypes.Merge;
                                break;
                            case 5:
                            case 6:
                                // The merge preset merges with the existing file: code 5 puts the
                                // new content after it and code 6 before it. The preset is linked
                                // under "merge", EnableMerge is set and the preset is saved near
                                // the end of the loop.
                                mergePreset = new NovaPDFComponent.MergeComponentNamespace.MergePreset() { IsDefault = false, IsTemporary = true, IsPrivate = defaultProfile.IsPrivate, Creator = defaultProfile.Creator, Id = Guid.NewGuid() };
                                mergePreset.Default();

                                mergePreset.MergeWithExistingFile = true;

                                if (npos == 5)
                                    mergePreset.MergeType = NovaPDFComponent.MergeComponentNamespace.MergeType.After;
                                else
                                    mergePreset.MergeType = NovaPDFComponent.MergeComponentNamespace.MergeType.Before;

                                mergePreset.PDFPassword = CryptUtil.NovaCryptUtil.EncryptString(string.Empty, "ENCRYPTION_KEY_PLACEHOLDER");
                                break;
                            case 7:
                                saveOptionsPreset.FileExistsAction = NovaPDFComponent.SaveOptionsComponentNamespace.FileExistsActionTypes.CancelIfOpen;
                                break;
                        }

                        // Fixed file name and folder from the non-prompting keys;
                        // SelectedFolderType is set to 3 for these dialog types whatever the
                        // settings hold.
                        saveOptionsPreset.FileName = parser.GetSetting(profile, "Save File");
                        saveOptionsPreset.SelectedFolder = parser.GetSetting(profile, "Save Folder");
                        saveOptionsPreset.SelectedFolderType = 3;
                    }
                    else
                    {
                        // With a prompting dialog, the "Ask" variants of the file name and folder
                        // are used.
                        saveOptionsPreset.FileName = parser.GetSetting(profile, "Save File Ask");
                        saveOptionsPreset.SelectedFolder = parser.GetSetting(profile, "Save Folder Ask");

                        try
                        {
                            // Folder type 4 is stored as 0, and other numbers pass through
                            // unchanged. The empty catch means a non-numeric or out-of-range value
                            // keeps the default folder type instead of ending the import.
                            npos = Convert.ToInt32(parser.GetSetting(profile, "Save Use Folder Ask"));
                            if (npos == 4)
                                npos = 0;
                            saveOptionsPreset.SelectedFolderType = npos;
                        }
                        catch { }

                        ServiceClient.Utils.WriteLog(ServiceClient.Utils.LogClient, Path.GetFileName(new System.Diagnostics.StackFrame(true).GetFileName()), new System.Diagnostics.StackFrame(true).GetFileLineNumber(), "INFO",
                        "ReadProfiles: before reading string Save File Password");
                        ServiceClient.Utils.WriteLog(ServiceClient.Utils.LogClient, Path.GetFileName(new System.Diagnostics.StackFrame(true).GetFileName()), new System.Diagnostics.StackFrame(true).GetFileLineNumber(), "INFO",
                        "ReadProfiles: after reading and encrypting Save File Password");

                        // The network user name for the save location is copied as text.
                        saveOptionsPreset.UserName = parser.GetSetting(profile, "Save Net User Name");
                        ServiceClient.Utils.WriteLog(ServiceClient.Utils.LogClient, Path.GetFileName(new System.Diagnostics.StackFrame(true).GetFileName()), new System.Diagnostics.StackFrame(true).GetFileLineNumber(), "INFO",
                        "ReadProfiles: before reading string Save Net Password");
                        saveOptionsPreset.Password = CryptUtil.NovaCryptUtil.EncryptString(string.Empty, "ENCRYPTION_KEY_PLACEHOLDER");
                        ServiceClient.Utils.WriteLog(ServiceClient.Utils.LogClient, Path.GetFileName(new System.Diagnostics.StackFrame(true).GetFileName()), new System.Diagnostics.StackFrame(true).GetFileLineNumber(), "INFO",
                        "ReadProfiles: after reading and encrypting Save Net Password");
                    }

                    ServiceClient.Utils.WriteLog(ServiceClient.Utils.LogClient, Path.GetFileName(new System.Diagnostics.StackFrame(true).GetFileName()), new System.Diagnostics.StackFrame(true).GetFileLineNumber(), "INFO",
                    "ReadProfiles: Location for profile " + profile.Key + " is " + location);
                    // Assigned after both branches, so the location applies whichever dialog type
                    // was chosen.
                    saveOptionsPreset.Location = location;

                    // Post Save Open 1 with Use Default Viewer 0 means a custom program runs after
                    // saving. Post Save Open 1 with a non-zero viewer flag keeps the default
                    // viewer.
                    npos = Convert.ToInt32(parser.GetSetting(profile, "Post Save Open"));

                    // openViewerCheck is read again after the profile is reloaded: when false, the
                    // reloaded profile's open viewer action is set not to execute. It stays false
                    // both when Post Save Open is not 1 and when a custom program is chosen, so
                    // only the default-viewer case keeps that action running.
                    openViewerCheck = false;
                    afterSaveActionPreset = null;
                    openViewerActionPreset = null;

                    if (npos == 1)
                    {
                        openViewerCheck = Convert.ToInt32(parser.GetSetting(profile, "Use Default Viewer")) == 0 ? false : true;

                        if (!openViewerCheck)
                        {
                            // The custom program becomes a non-temporary after-save action preset.
                            // Its name is the profile name, a space and the ImportFrom7RunName
                            // resource. Application path, arguments and network user come from the
                            // settings, and RunAs is the current user.
                            afterSaveActionPreset = new NovaPDFComponent.AfterSaveActionComponentNamespace.AfterSaveActionPreset() { IsDefault = false, IsTemporary = false, IsPrivate = defaultProfile.IsPrivate, Creator = defaultProfile.Creator, Id = Guid.NewGuid() };
                            afterSaveActionPreset.Default();
                            afterSaveActionPreset.Metadata.Name = defaultProfile.Metadata.Name + " " + App._resources["ImportFrom7RunName"].ToString();

                            afterSaveActionPreset.ApplicationFile = parser.GetSetting(profile, "Action Application");
                            afterSaveActionPreset.CommandLineParameters = parser.GetSetting(profile, "Action Arguments");
                            afterSaveActionPreset.UserName = parser.GetSetting(profile, "Action Net User Name");
                            ServiceClient.Utils.WriteLog(ServiceClient.Utils.LogClient, Path.GetFileName(new System.Diagnostics.StackFrame(true).GetFileName()), new System.Diagnostics.StackFrame(true).GetFileLineNumber(), "INFO",
                                "ReadProfiles: before reading string Action Net Password");
                            afterSaveActionPreset.Password = CryptUtil.NovaCryptUtil.EncryptString(string.Empty, "ENCRYPTION_KEY_PLACEHOLDER");
                            afterSaveActionPreset.RunAs = NovaPDFComponent.AfterSaveActionComponentNamespace.RunType.CurrentUser;
                            ServiceClient.Utils.WriteLog(ServiceClient.Utils.LogClient, Path.GetFileName(new System.Diagnostics.StackFrame(true).GetFileName()), new System.Diagnostics.StackFrame(true).GetFileLineNumber(), "INFO",
                                "ReadProfiles: after reading and encrypting string Action Net Password");

                            // Child action preset marked Execute. It takes the parent's name and
                            // Metadata and is attached under "action", where the ordering code
                            // after the reload finds it as References["action"][0] to assign its
                            // ExecutionIndex.
                            openViewerActionPreset = new NovaPDFComponent.ActionComponentNamespace.ActionPreset() { IsDefault = false, IsTemporary = true, IsPrivate = defaultProfile.IsPrivate, Creator = defaultProfile.Creator, Id = Guid.NewGuid(), Execute = true };
                            openViewerActionPreset.Default();

                            openViewerActionPreset.ActionName = afterSaveActionPreset.Metadata.Name;
                            openViewerActionPreset.Metadata = afterSaveActionPreset.Metadata;

                            afterSaveActionPreset.AddReference("action", openViewerActionPreset);
                        }
                    }

                    // The advanced and font options below are plain flag copies that follow the
                    // non-zero rule.
                    advancedPreset.OptimizeImageSequences = Convert.ToInt32(parser.GetSetting(profile, "Image Optimization")) == 0 ? false : true;

                    advancedPreset.CorrectLineWidth = Convert.ToInt32(parser.GetSetting(profile, "Correct Line Widths")) == 0 ? false : true;
                    advancedPreset.CorrectFillColors = Convert.ToInt32(parser.GetSetting(profile, "Correct Fill Colors")) == 0 ? false : true;

                    advancedPreset.IgnoreEmptyPages = Convert.ToInt32(parser.GetSetting(profile, "Ignore Empty Pages")) == 0 ? false : true;

                    advancedPreset.OptimizeText = Convert.ToInt32(parser.GetSetting(profile, "Optimize Text")) == 0 ? false : true;

                    fontsPreset.EmbedAllUsedFonts = Convert.ToInt32(parser.GetSetting(profile, "Embed All Fonts")) == 0 ? false : true;

                    fontsPreset.EmbedFontSubsets = Convert.ToInt32(parser.GetSetting(profile, "Embed Font Subset")) == 0 ? false : true;

                    fontsPreset.ForceEmbeddingOfProtectedFonts = Convert.ToInt32(parser.GetSetting(profile, "Force Embed Protected")) == 0 ? false : true;

                    // Each font list is used only when its Use flag is exactly 1, and the names
                    // are separated by semicolons: "Arial;Tahoma" adds two FontInfo entries.
                    // Always-embed entries are added to FontInfoList before never-embed entries,
                    // and the list is not cleared first, so entries from Default() stay.
                    if (Convert.ToInt32(parser.GetSetting(profile, "Use Embed Fonts List")) == 1)
                    {
                        string embedtext = parser.GetSetting(profile, "Always Embed Fonts List");
                        // A null or empty list adds nothing; only a non-empty string is split.
                        if ((embedtext != null) && (embedtext != string.Empty))
                        {
                            foreach (string s in embedtext.Split(';'))
                                fontsPreset.FontInfoList.Add(new NovaPDFComponent.FontsComponentNamespace.FontInfo() { FontName = s, AlwaysEmbedFont = true, NeverEmbedFont = false });
                        }
                    }

                    if (Convert.ToInt32(parser.GetSetting(profile, "Use Never Embed Fonts List")) == 1)
                    {
                        string neverembedtext = parser.GetSetting(profile, "Never Embed Fonts List");
                        if ((neverembedtext != null) && (neverembedtext != string.Empty))
                        {
                            foreach (string s in neverembedtext.Split(';'))
                                fontsPreset.FontInfoList.Add(new NovaPDFComponent.FontsComponentNamespace.FontInfo() { FontName = s, AlwaysEmbedFont = false, NeverEmbedFont = true });
                        }
                    }

                    // Graphics Configuration picks a group of settings. Values 0 to 3 switch on
                    // all four compression kinds, 1 also switches on downsampling, and 2 and 3
                    // also switch on conversion. Value 5 reads every kind separately, and any
                    // other value, such as 4, leaves all three features off. For example, 2 gives
                    // compression and conversion on with downsampling off.
                    npos = Convert.ToInt32(parser.GetSetting(profile, "Graphics Configuration"));
                    if (npos >= 0 && npos <= 3) //Comprimata
                    {
                        defaultProfile.EnableContentCompression = true;

                        contentCompressionPreset.CompressTG = true;
                        // Method 0 is Flate and 1 is LZW. Any other method keeps the default type
                        // and level, although CompressTG stays on.
                        tmpFdef = Convert.ToInt32(parser.GetSetting(profile, "Text Compression Method"));
                        if (tmpFdef == 0)
                        {
                            contentCompressionPreset.CompressTypeTG = NovaPDFComponent.ContentCompressionComponentNamespace.CompressType.Flate;
                            tmpFdef = Convert.ToInt32(parser.GetSetting(profile, "Text Compression Level"));
                            // Flate levels are compared with 5: 5 gives Medium, lower gives
                            // Minimum and higher gives High. So level 9 becomes High and level 1
                            // becomes Minimum.
                            if (tmpFdef == 5)
                                contentCompressionPreset.CompressLevelTG = NovaPDFComponent.ContentCompressionComponentNamespace.CompressLevel.Medium;
                            else
                                contentCompressionPreset.CompressLevelTG = tmpFdef < 5 ? NovaPDFComponent.ContentCompressionComponentNamespace.CompressLevel.Minimum : NovaPDFComponent.ContentCompressionComponentNamespace.CompressLevel.High;
                        }
                        else if (tmpFdef == 1)
                        {
                            contentCompressionPreset.CompressTypeTG = NovaPDFComponent.ContentCompressionComponentNamespace.CompressType.Lzw;
                            tmpFdef = Convert.ToInt32(parser.GetSetting(profile, "Text Compression Level"));
                            // LZW levels use 77 as the midpoint instead of 5: 77 gives Medium, 40
                            // gives Minimum and 100 gives High.
                            if (tmpFdef == 77)
                                contentCompressionPreset.CompressLevelTG = NovaPDFComponent.ContentCompressionComponentNamespace.CompressLevel.Medium;
                            else
                                contentCompressionPreset.CompressLevelTG = tmpFdef < 77 ? NovaPDFComponent.ContentCompressionComponentNamespace.CompressLevel.Minimum : NovaPDFComponent.ContentCompressionComponentNamespace.CompressLevel.High;
                        }

                        contentCompressionPreset.CompressHC = true;
                        tmpFdef = Convert.ToInt32(parser.GetSetting(profile, "Image Compression Method"));
                        if (tmpFdef == 0)
                        {
                            contentCompressionPreset.CompressTypeHC = NovaPDFComponent.ContentCompressionComponentNamespace.CompressType.Flate;
                            tmpFdef = Convert.ToInt32(parser.GetSetting(profile, "Image Compression Level"));
                            if (tmpFdef == 5)
                                contentCompressionPreset.CompressLevelHC = NovaPDFComponent.ContentCompressionComponentNamespace.CompressLevel.Medium;
                            else
                                contentCompressionPreset.CompressLevelHC = tmpFdef < 5 ? NovaPDFComponent.ContentCompressionComponentNamespace.CompressLevel.Minimum : NovaPDFComponent.ContentCompressionComponentNamespace.CompressLevel.High;
                        }
                        else if (tmpFdef == 1)
                        {
                            contentCompressionPreset.CompressTypeHC = NovaPDFComponent.ContentCompressionComponentNamespace.CompressType.Lzw;
                            tmpFdef = Convert.ToInt32(parser.GetSetting(profile, "Image Compression Level"));
                            if (tmpFdef == 77)
                                contentCompressionPreset.CompressLevelHC = NovaPDFComponent.ContentCompressionComponentNamespace.CompressLevel.Medium;
                            else
                                contentCompressionPreset.CompressLevelHC = tmpFdef < 77 ? NovaPDFComponent.ContentCompressionComponentNamespace.CompressLevel.Minimum : NovaPDFComponent.ContentCompressionComponentNamespace.CompressLevel.High;
                        }

                        // Indexed kind, mapped by the same two thresholds (5 for Flate, 77 for
                        // LZW).
                        contentCompressionPreset.CompressI = true;
                        tmpFdef = Convert.ToInt32(parser.GetSetting(profile, "Indexed Compression Method"));
                        if (tmpFdef == 0)
                        {
                            contentCompressionPreset.CompressTypeI = NovaPDFComponent.ContentCompressionComponentNamespace.CompressType.Flate;
                            tmpFdef = Convert.ToInt32(parser.GetSetting(profile, "Indexed Compression Level"));
                            if (tmpFdef == 5)
                                contentCompressionPreset.CompressLevelI = NovaPDFComponent.ContentCompressionComponentNamespace.CompressLevel.Medium;
                            else
                                contentCompressionPreset.CompressLevelI = tmpFdef < 5 ? NovaPDFComponent.ContentCompressionComponentNamespace.CompressLevel.Minimum : NovaPDFComponent.ContentCompressionComponentNamespace.CompressLevel.High;
                        }
                        else if (tmpFdef == 1)
                        {
                            contentCompressionPreset.CompressTypeI = NovaPDFComponent.ContentCompressionComponentNamespace.CompressType.Lzw;
                            tmpFdef = Convert.ToInt32(parser.GetSetting(profile, "Indexed Compression Level"));
                            if (tmpFdef == 77)
                                contentCompressionPreset.CompressLevelI = NovaPDFComponent.ContentCompressionComponentNamespace.CompressLevel.Medium;
                            else
                                contentCompressionPreset.CompressLevelI = tmpFdef < 77 ? NovaPDFComponent.ContentCompressionComponentNamespace.CompressLevel.Minimum : NovaPDFComponent.ContentCompressionComponentNamespace.CompressLevel.High;
                        }

                        // Monochrome kind, last of the four.
                        contentCompressionPreset.CompressM = true;
                        tmpFdef = Convert.ToInt32(parser.GetSetting(profile, "Monochrome Compression Method"));
                        if (tmpFdef == 0)
                        {
                            contentCompressionPreset.CompressTypeM = NovaPDFComponent.ContentCompressionComponentNamespace.CompressType.Flate;
                            tmpFdef = Convert.ToInt32(parser.GetSetting(profile, "Monochrome Compression Level"));
                            if (tmpFdef == 5)
                                contentCompressionPreset.CompressLevelM = NovaPDFComponent.ContentCompressionComponentNamespace.CompressLevel.Medium;
                            else
                                contentCompressionPreset.CompressLevelM = tmpFdef < 5 ? NovaPDFComponent.ContentCompressionComponentNamespace.CompressLevel.Minimum : NovaPDFComponent.ContentCompressionComponentNamespace.CompressLevel.High;
                        }
                        else if (tmpFdef == 1)
                        {
                            contentCompressionPreset.CompressTypeM = NovaPDFComponent.ContentCompressionComponentNamespace.CompressType.Lzw;
                            tmpFdef = Convert.ToInt32(parser.GetSetting(profile, "Monochrome Compression Level"));
                            if (tmpFdef == 77)
                                contentCompressionPreset.CompressLevelM = NovaPDFComponent.ContentCompressionComponentNamespace.CompressLevel.Medium;
                            else
                                contentCompressionPreset.CompressLevelM = tmpFdef < 77 ? NovaPDFComponent.ContentCompressionComponentNamespace.CompressLevel.Minimum : NovaPDFComponent.ContentCompressionComponentNamespace.CompressLevel.High;
                        }
                    }
                    else
                    {
                        // This off branch clears every compression flag and the profile switch.
                        // For value 5 it is only the starting state, which the custom block
                        // further down overrides kind by kind.
                        contentCompressionPreset.CompressTG = false;
                        contentCompressionPreset.CompressHC = false;
                        contentCompressionPreset.CompressI = false;
                        contentCompressionPreset.CompressM = false;
                        defaultProfile.EnableContentCompression = false;
                    }

                    // Within the groups, only value 1 enables downsampling. DPI and type are read
                    // for all three kinds, and the type number is cast straight to the enum, so an
                    // unlisted number becomes an unnamed enum value rather than an error.
                    if (npos == 1) //Downsampling
                    {
                        defaultProfile.EnableImageDownsampling = true;

                        imageDownsamplingPreset.DownsampleHC = true;
                        imageDownsamplingPreset.ResolutionHC = Convert.ToInt32(parser.GetSetting(profile, "Downsample High Color Img DPI"));
                        imageDownsamplingPreset.DownsampleTypeHC = (NovaPDFComponent.ImageDownsamplingComponentNamespace.DownsampleType)Convert.ToInt64(parser.GetSetting(profile, "Downsample High Color Img Type"));

                        imageDownsamplingPreset.DownsampleI = true;
                        imageDownsamplingPreset.ResolutionI = Convert.ToInt32(parser.GetSetting(profile, "Downsample Indexed Img DPI"));
                        imageDownsamplingPreset.DownsampleTypeI = (NovaPDFComponent.ImageDownsamplingComponentNamespace.DownsampleType)Convert.ToInt64(parser.GetSetting(profile, "Downsample Indexed Img Type"));

                        imageDownsamplingPreset.DownsampleM = true;
                        imageDownsamplingPreset.ResolutionM = Convert.ToInt32(parser.GetSetting(profile, "Downsample Monochrome Img DPI"));
                        // The monochrome type is parsed with ToInt32 while the other two use
                        // ToInt64; all three end up as the same enum type.
                        imageDownsamplingPreset.DownsampleTypeM = (NovaPDFComponent.ImageDownsamplingComponentNamespace.DownsampleType)Convert.ToInt32(parser.GetSetting(profile, "Downsample Monochrome Img Type"));
                    }
                    else
                    {
                        defaultProfile.EnableImageDownsampling = false;

                        imageDownsamplingPreset.DownsampleHC = false;
                        imageDownsamplingPreset.DownsampleI = false;
                        imageDownsamplingPreset.DownsampleM = false;
                    }

                    // Values 2 and 3 enable conversion. Convert types are stored as plain
                    // integers, dither methods are cast to the enum, and thresholds come from the
                    // keys spelled "Trashold".
                    if (npos == 2 || npos == 3) //Conversie
                    {
                        defaultProfile.EnableImageConversion = true;

                        imageConversionPreset.ConvertHC = true;
                        imageConversionPreset.ConvertTypeHC = Convert.ToInt32(parser.GetSetting(profile, "Convert High Color Img Type"));
                        imageConversionPreset.DitherHC = Convert.ToInt32(parser.GetSetting(profile, "Dither High Color Img")) == 0 ? false : true;
                        imageConversionPreset.DitherTypeHC = (NovaPDFComponent.ImageConversionComponentNamespace.DitherType)Convert.ToInt32(parser.GetSetting(profile, "Dither High Color Img Method"));
                        imageConversionPreset.TresholdHC = Convert.ToInt32(parser.GetSetting(profile, "Convert High Color Img Trashold"));

                        imageConversionPreset.ConvertI = true;
                        imageConversionPreset.ConvertTypeI = Convert.ToInt32(parser.GetSetting(profile, "Convert Indexed Img Type"));
                        imageConversionPreset.DitherI = Convert.ToInt32(parser.GetSetting(profile, "Dither Indexed Img")) == 0 ? false : true;
                        imageConversionPreset.DitherTypeI = (NovaPDFComponent.ImageConversionComponentNamespace.DitherType)Convert.ToInt32(parser.GetSetting(profile, "Dither Indexed Img Method"));
                        imageConversionPreset.TresholdI = Convert.ToInt32(parser.GetSetting(profile, "Convert Indexed Img Trashold"));

                        // Text and graphics conversion reads only a type and a threshold; it has
                        // no dither setting.
                        imageConversionPreset.ConvertTG = true;
                        imageConversionPreset.ConvertTypeTG = Convert.ToInt32(parser.GetSetting(profile, "Convert Text and Graphics Type"));
                        imageConversionPreset.TresholdTG = Convert.ToInt32(parser.GetSetting(profile, "Convert Monochrome Text Trashold"));
                    }
                    else
                    {
                        // Every value other than 2 and 3 clears all conversion flags, including
                        // value 5 before its own block runs.
                        defaultProfile.EnableImageConversion = false;

                        imageConversionPreset.ConvertHC = false;
                        imageConversionPreset.ConvertI = false;
                        imageConversionPreset.ConvertTG = false;
                    }

                    // Value 5 rebuilds compression, downsampling and conversion kind by kind. Each
                    // Use flag decides whether its method, level, resolution or threshold is read.
                    // Afterwards each profile switch is turned on when at least one of its kinds
                    // is on.
                    if (npos == 5)//Personalizat
                    {
                        // The same Flate and LZW mapping as in the group branch applies, but only
                        // when Use Text Compression is non-zero.
                        contentCompressionPreset.CompressTG = Convert.ToInt32(parser.GetSetting(profile, "Use Text Compression")) == 0 ? false : true;
                        if (contentCompressionPreset.CompressTG)
                        {
                            tmpFdef = Convert.ToInt32(parser.GetSetting(profile, "Text Compression Method"));
                            if (tmpFdef == 0)
                            {
                                contentCompressionPreset.CompressTypeTG = NovaPDFComponent.ContentCompressionComponentNamespace.CompressType.Flate;
                                tmpFdef = Convert.ToInt32(parser.GetSetting(profile, "Text Compression Level"));
                                if (tmpFdef == 5)
                                    contentCompressionPreset.CompressLevelTG = NovaPDFComponent.ContentCompressionComponentNamespace.CompressLevel.Medium;
                                else
                                    contentCompressionPreset.CompressLevelTG = tmpFdef < 5 ? NovaPDFComponent.ContentCompressionComponentNamespace.CompressLevel.Minimum : NovaPDFComponent.ContentCompressionComponentNamespace.CompressLevel.High;
                            }
                            else if (tmpFdef == 1)
                            {
                                contentCompressionPreset.CompressTypeTG = NovaPDFComponent.ContentCompressionComponentNamespace.CompressType.Lzw;
                                tmpFdef = Convert.ToInt32(parser.GetSetting(profile, "Text Compression Level"));
                                if (tmpFdef == 77)
                                    contentCompressionPreset.CompressLevelTG = NovaPDFComponent.ContentCompressionComponentNamespace.CompressLevel.Medium;
                                else
                                    contentCompressionPreset.CompressLevelTG = tmpFdef < 77 ? NovaPDFComponent.ContentCompressionComponentNamespace.CompressLevel.Minimum : NovaPDFComponent.ContentCompressionComponentNamespace.CompressLevel.High;
                            }
                        }

                        // With CompressHC off, the image method and level keys are not read, and
                        // the type and level keep their defaults.
                        contentCompressionPreset.CompressHC = Convert.ToInt32(parser.GetSetting(profile, "Use Image Compression")) == 0 ? false : true;
                        if (contentCompressionPreset.CompressHC)
                        {
                            tmpFdef = Convert.ToInt32(parser.GetSetting(profile, "Image Compression Method"));
                            if (tmpFdef == 0)
                            {
                                contentCompressionPreset.CompressTypeHC = NovaPDFComponent.ContentCompressionComponentNamespace.CompressType.Flate;
                                tmpFdef = Convert.ToInt32(parser.GetSetting(profile, "Image Compression Level"));
                                if (tmpFdef == 5)
                                    contentCompressionPreset.CompressLevelHC = NovaPDFComponent.ContentCompressionComponentNamespace.CompressLevel.Medium;
                                else
                                    contentCompressionPreset.CompressLevelHC = tmpFdef < 5 ? NovaPDFComponent.ContentCompressionComponentNamespace.CompressLevel.Minimum : NovaPDFComponent.ContentCompressionComponentNamespace.CompressLevel.High;
                            }
                            else if (tmpFdef == 1)
                            {
                                contentCompressionPreset.CompressTypeHC = NovaPDFComponent.ContentCompressionComponentNamespace.CompressType.Lzw;
                                tmpFdef = Convert.ToInt32(parser.GetSetting(profile, "Image Compression Level"));
                                if (tmpFdef == 77)
                                    contentCompressionPreset.CompressLevelHC = NovaPDFComponent.ContentCompressionComponentNamespace.CompressLevel.Medium;
                                else
                                    contentCompressionPreset.CompressLevelHC = tmpFdef < 77 ? NovaPDFComponent.ContentCompressionComponentNamespace.CompressLevel.Minimum : NovaPDFComponent.ContentCompressionComponentNamespace.CompressLevel.High;
                            }
                        }

                        contentCompressionPreset.CompressI = Convert.ToInt32(parser.GetSetting(profile, "Use Indexed Image Compression")) == 0 ? false : true;
                        if (contentCompressionPreset.CompressI)
                        {
                            tmpFdef = Convert.ToInt32(parser.GetSetting(profile, "Indexed Compression Method"));
                            if (tmpFdef == 0)
                            {
                                contentCompressionPreset.CompressTypeI = NovaPDFComponent.ContentCompressionComponentNamespace.CompressType.Flate;
                                tmpFdef = Convert.ToInt32(parser.GetSetting(profile, "Indexed Compression Level"));
                                if (tmpFdef == 5)
                                    contentCompressionPreset.CompressLevelI = NovaPDFComponent.ContentCompressionComponentNamespace.CompressLevel.Medium;
                                else
                                    contentCompressionPreset.CompressLevelI = tmpFdef < 5 ? NovaPDFComponent.ContentCompressionComponentNamespace.CompressLevel.Minimum : NovaPDFComponent.ContentCompressionComponentNamespace.CompressLevel.High;
                            }
                            else if (tmpFdef == 1)
                            {
                                contentCompressionPreset.CompressTypeI = NovaPDFComponent.ContentCompressionComponentNamespace.CompressType.Lzw;
                                tmpFdef = Convert.ToInt32(parser.GetSetting(profile, "Indexed Compression Level"));
                                if (tmpFdef == 77)
                                    contentCompressionPreset.CompressLevelI = NovaPDFComponent.ContentCompressionComponentNamespace.CompressLevel.Medium;
                                else
                                    contentCompressionPreset.CompressLevelI = tmpFdef < 77 ? NovaPDFComponent.ContentCompressionComponentNamespace.CompressLevel.Minimum : NovaPDFComponent.ContentCompressionComponentNamespace.CompressLevel.High;
                            }
                        }

                        contentCompressionPreset.CompressM = Convert.ToInt32(parser.GetSetting(profile, "Use Monochrome Image Compression")) == 0 ? false : true;
                        if (contentCompressionPreset.CompressM)
                        {
                            tmpFdef = Convert.ToInt32(parser.GetSetting(profile, "Monochrome Compression Method"));
                            if (tmpFdef == 0)
                            {
                                contentCompressionPreset.CompressTypeM = NovaPDFComponent.ContentCompressionComponentNamespace.CompressType.Flate;
                                tmpFdef = Convert.ToInt32(parser.GetSetting(profile, "Monochrome Compression Level"));
                                if (tmpFdef == 5)
                                    contentCompressionPreset.CompressLevelM = NovaPDFComponent.ContentCompressionComponentNamespace.CompressLevel.Medium;
                                else
                                    contentCompressionPreset.CompressLevelM = tmpFdef < 5 ? NovaPDFComponent.ContentCompressionComponentNamespace.CompressLevel.Minimum : NovaPDFComponent.ContentCompressionComponentNamespace.CompressLevel.High;
                            }
                            else if (tmpFdef == 1)
                            {
                                contentCompressionPreset.CompressTypeM = NovaPDFComponent.ContentCompressionComponentNamespace.CompressType.Lzw;
                                tmpFdef = Convert.ToInt32(parser.GetSetting(profile, "Monochrome Compression Level"));
                                if (tmpFdef == 77)
                                    contentCompressionPreset.CompressLevelM = NovaPDFComponent.ContentCompressionComponentNamespace.CompressLevel.Medium;
                                else
                                    contentCompressionPreset.CompressLevelM = tmpFdef < 77 ? NovaPDFComponent.ContentCompressionComponentNamespace.CompressLevel.Minimum : NovaPDFComponent.ContentCompressionComponentNamespace.CompressLevel.High;
                            }
                        }

                        // For example, only Use Image Compression set to 1 still makes
                        // EnableContentCompression true.
                        if (contentCompressionPreset.CompressTG || contentCompressionPreset.CompressI || contentCompressionPreset.CompressM || contentCompressionPreset.CompressHC)
                            defaultProfile.EnableContentCompression = true;
                        else
                            defaultProfile.EnableContentCompression = false;

                        // Downsampling resolution and type are read only for kinds whose flag is
                        // on.
                        imageDownsamplingPreset.DownsampleHC = Convert.ToInt32(parser.GetSetting(profile, "Downsample High Color Img")) == 0 ? false : true;
                        if (imageDownsamplingPreset.DownsampleHC)
                        {
                            imageDownsamplingPreset.ResolutionHC = Convert.ToInt32(parser.GetSetting(profile, "Downsample High Color Img DPI"));
                            imageDownsamplingPreset.DownsampleTypeHC = (NovaPDFComponent.ImageDownsamplingComponentNamespace.DownsampleType)Convert.ToInt64(parser.GetSetting(profile, "Downsample High Color Img Type"));
                        }

                        imageDownsamplingPreset.DownsampleI = Convert.ToInt32(parser.GetSetting(profile, "Downsample Indexed Img")) == 0 ? false : true;
                        if (imageDownsamplingPreset.DownsampleI)
                        {
                            imageDownsamplingPreset.ResolutionI = Convert.ToInt32(parser.GetSetting(profile, "Downsample Indexed Img DPI"));
                            imageDownsamplingPreset.DownsampleTypeI = (NovaPDFComponent.ImageDownsamplingComponentNamespace.DownsampleType)Convert.ToInt64(parser.GetSetting(profile, "Downsample Indexed Img Type"));
                        }

                        imageDownsamplingPreset.DownsampleM = Convert.ToInt32(parser.GetSetting(profile, "Downsample Monochrome Img")) == 0 ? false : true;
                        if (imageDownsamplingPreset.DownsampleM)
                        {
                            imageDownsamplingPreset.ResolutionM = Convert.ToInt32(parser.GetSetting(profile, "Downsample Monochrome Img DPI"));
                            imageDownsamplingPreset.DownsampleTypeM = (NovaPDFComponent.ImageDownsamplingComponentNamespace.DownsampleType)Convert.ToInt32(parser.GetSetting(profile, "Downsample Monochrome Img Type"));
                        }

                        // The profile switch follows the three downsampling kinds: any one on
                        // turns it on.
                        if (imageDownsamplingPreset.DownsampleHC || imageDownsamplingPreset.DownsampleI || imageDownsamplingPreset.DownsampleM)
                            defaultProfile.EnableImageDownsampling = true;
                        else
                            defaultProfile.EnableImageDownsampling = false;

                        // Conversion kinds follow the same pattern; the threshold and dither keys
                        // are read only when their kind is on.
                        imageConversionPreset.ConvertHC = Convert.ToInt32(parser.GetSetting(profile, "Convert High Color Img")) == 0 ? false : true;
                        if (imageConversionPreset.ConvertHC)
                        {
                            imageConversionPreset.ConvertTypeHC = Convert.ToInt32(parser.GetSetting(profile, "Convert High Color Img Type"));
                            imageConversionPreset.DitherHC = Convert.ToInt32(parser.GetSetting(profile, "Dither High Color Img")) == 0 ? false : true;
                            imageConversionPreset.DitherTypeHC = (NovaPDFComponent.ImageConversionComponentNamespace.DitherType)Convert.ToInt32(parser.GetSetting(profile, "Dither High Color Img Method"));
                            imageConversionPreset.TresholdHC = Convert.ToInt32(parser.GetSetting(profile, "Convert High Color Img Trashold"));
                        }

                        imageConversionPreset.ConvertI = Convert.ToInt32(parser.GetSetting(profile, "Convert Indexed Img")) == 0 ? false : true;
                        if (imageConversionPreset.ConvertI)
                        {
                            imageConversionPreset.ConvertTypeI = Convert.ToInt32(parser.GetSetting(profile, "Convert Indexed Img Type"));
                            imageConversionPreset.DitherI = Convert.ToInt32(parser.GetSetting(profile, "Dither Indexed Img")) == 0 ? false : true;
                            imageConversionPreset.DitherTypeI = (NovaPDFComponent.ImageConversionComponentNamespace.DitherType)Convert.ToInt32(parser.GetSetting(profile, "Dither Indexed Img Method"));
                            imageConversionPreset.TresholdI = Convert.ToInt32(parser.GetSetting(profile, "Convert Indexed Img Trashold"));
                        }

                        imageConversionPreset.ConvertTG = Convert.ToInt32(parser.GetSetting(profile, "Convert Text and Graphics")) == 0 ? false : true;
                        if (imageConversionPreset.ConvertTG)
                        {
                            imageConversionPreset.ConvertTypeTG = Convert.ToInt32(parser.GetSetting(profile, "Convert Text and Graphics Type"));
                            imageConversionPreset.TresholdTG = Convert.ToInt32(parser.GetSetting(profile, "Convert Monochrome Text Trashold"));
                        }

                        // The profile switch follows the three conversion kinds: any one on turns
                        // it on.
                        if (imageConversionPreset.ConvertHC || imageConversionPreset.ConvertI || imageConversionPreset.ConvertTG)
                            defaultProfile.EnableImageConversion = true;
                        else
                            defaultProfile.EnableImageConversion = false;
                    }

                    // DetectFiles, CheckFileExists and the underline choice are read only when
                    // link detection is on. BorderType 1 or 2 underlines links; 0 or any other
                    // value does not.
                    defaultProfile.EnableLinksDetection = Convert.ToInt32(parser.GetSetting(profile, "AnalyzeUrl")) == 0 ? false : true;
                    if (defaultProfile.EnableLinksDetection)
                    {
                        linkPreset.DetectFileNames = Convert.ToInt32(parser.GetSetting(profile, "DetectFiles")) == 0 ? false : true;
                        linkPreset.CheckFileExists = Convert.ToInt32(parser.GetSetting(profile, "CheckFileExists")) == 0 ? false : true;

                        tmpFdef = Convert.ToInt32(parser.GetSetting(profile, "BorderType"));
                        if (tmpFdef == 1 || tmpFdef == 2)
                            linkPreset.Underline = true;
                        else
                            linkPreset.Underline = false;
                    }

                    // UseLinkColor is read whether or not detection is on.
                    linkPreset.OverwriteColor = Convert.ToInt32(parser.GetSetting(profile, "UseLinkColor")) == 0 ? false : true;

                    // The border style number is cast straight to the enum, and the width is
                    // parsed as a double with the current culture.
                    generalBordersPreset.BorderStyle = (NovaPDFComponent.BordersComponentNamespace.BorderStyle)Convert.ToInt32(parser.GetSetting(profile, "BorderStyle"));
                    generalBordersPreset.BorderWidth = Convert.ToDouble(parser.GetSetting(profile, "BorderWidth"));

                    // FromWin32 reads the integer as a Windows COLORREF with red in the low byte,
                    // so 255 gives pure red and 16711680 (0xFF0000) gives pure blue.
                    Color borderColor = ColorTranslator.FromWin32(Convert.ToInt32(parser.GetSetting(profile, "BorderColor")));

                    // Stored as "#FF" followed by two hex digits each for red, green and blue, an
                    // opaque ARGB string: 255 becomes "#FFFF0000". The bookmark, signature,
                    // watermark and transparent colours below use the same conversion.
                    generalBordersPreset.BorderColor = "#FF" + borderColor.R.ToString("X2") + borderColor.G.ToString("X2") + borderColor.B.ToString("X2");

                    // With UseLinkColor on, link borders take the general border colour string
                    // just built.
                    if (linkPreset.OverwriteColor)
                    {
                        linkPreset.LinkBorderColor = generalBordersPreset.BorderColor;
                    }

                    // Multiline, level-matching, level count and open level are read only when
                    // bookmark detection is on. The root bookmark and heading definitions below
                    // are read regardless.
                    defaultProfile.EnableBookmarks = Convert.ToInt32(parser.GetSetting(profile, "Bookmarks Detection Enabled")) == 0 ? false : true;
                    if (defaultProfile.EnableBookmarks)
                    {
                        bookmarkPreset.AllowMultilineBookmarks = Convert.ToInt32(parser.GetSetting(profile, "Bookmarks Allow Multi-Line")) == 0 ? false : true;
                        bookmarkPreset.MatchBookmarksRegardlessOfLevel = Convert.ToInt32(parser.GetSetting(profile, "Bookmarks Match Nodes Regardless of Level")) == 0 ? false : true;
                        bookmarkPreset.UseLevels = Convert.ToInt32(parser.GetSetting(profile, "Bookmarks Number of Levels to Consider"));
                        bookmarkPreset.OpenToLevel = Convert.ToInt32(parser.GetSetting(profile, "Bookmarks Open up to Level"));
                    }

                    // Root bookmark settings apply when Bookmarks Add Root is exactly 1,
                    // independent of the detection flag.
                    if (Convert.ToInt32(parser.GetSetting(profile, "Bookmarks Add Root")) == 1)
                    {
                        bookmarkPreset.RootBookmark.Enabled = true;
                        bookmarkPreset.RootBookmark.Name = parser.GetSetting(profile, "Bookmarks Root Name");
                        bookmarkPreset.RootBookmark.Italic = Convert.ToInt32(parser.GetSetting(profile, "Bookmarks Display Root Italic")) == 0 ? false : true;
                        bookmarkPreset.RootBookmark.Bold = Convert.ToInt32(parser.GetSetting(profile, "Bookmarks Display Root Bold")) == 0 ? false : true;

                        Color fillColor = ColorTranslator.FromWin32(Convert.ToInt32(parser.GetSetting(profile, "Bookmarks Display Root Color")));

                        bookmarkPreset.RootBookmark.Color = "#FF" + fillColor.R.ToString("X2") + fillColor.G.ToString("X2") + fillColor.B.ToString("X2");
                    }

                    // Number of heading levels. Each level has its own count of definitions, and
                    // the keys are numbered from 1, for example "Heading1_Definition2_Bookmarks
                    // Display Bold".
                    tmpFdef = Convert.ToInt32(parser.GetSetting(profile, "Bookmark Items Number"));

                    // Cleared so definitions from Default() are replaced, not mixed with the
                    // imported ones.
                    bookmarkPreset.HeadingDefinitionList.Clear();
                    // A running number across all levels gives each definition a unique name,
                    // zero-padded below 10. Levels with 3 and 2 definitions produce Definition01
                    // to Definition03 at HeadingLevel 0, then Definition04 and Definition05 at
                    // HeadingLevel 1.
                    int defcounter = 1;
                    for (int headingcounter = 0; headingcounter < tmpFdef; headingcounter++)
                    {
                        //C: Numar nivele
                        subLevelCount = Convert.ToInt32(parser.GetSetting(profile, "Heading" + (headingcounter + 1) + "_Bookmarks Number of Sub-Levels"));
                        // A sub-level count of 0, or a null value that converts to 0, adds no
                        // definitions for that level.
                        for (int counter = 1; counter <= subLevelCount; counter++)
                        {
                            NovaPDFComponent.BookmarksComponentNamespace.HeadingDefinitionData newDefinition = new NovaPDFComponent.BookmarksComponentNamespace.HeadingDefinitionData();

                            //Name Definition
                            newDefinition.Name = defcounter < 10 ? "Definition0" + defcounter : "Definition" + defcounter;
                            defcounter++;

                            //Enabled
                            newDefinition.Enabled = Convert.ToInt32(parser.GetSetting(profile, "Heading" + (headingcounter + 1) + "_Definition" + counter + "_Bookmarks Definition Enabled")) == 0 ? false : true;

                            //HeadingLevel
                            newDefinition.HeadingLevel = headingcounter;

                            //DetectionOptions
                            NovaPDFComponent.BookmarksComponentNamespace.HeadingDefinitionDetectionOptionsData detection = new NovaPDFComponent.BookmarksComponentNamespace.HeadingDefinitionDetectionOptionsData();

                            // The font name is read only when DetectFont is on; style, size and
                            // colour below follow the same flag-then-value pattern.
                            detection.DetectFont = Convert.ToInt32(parser.GetSetting(profile, "Heading" + (headingcounter + 1) + "_Definition" + counter + "_Bookmarks Use Detection Font")) == 0 ? false : true;
                            if (detection.DetectFont)
                                detection.FontName = parser.GetSetting(profile, "Heading" + (headingcounter + 1) + "_Definition" + counter + "_Bookmarks Detection Font");

                            detection.DetectStyle = Convert.ToInt32(parser.GetSetting(profile, "Heading" + (headingcounter + 1) + "_Definition" + counter + "_Bookmarks Use Detection Style")) == 0 ? false : true;
                            if (detection.DetectStyle)
                            {
                                detection.DetectBold = Convert.ToInt32(parser.GetSetting(profile, "Heading" + (headingcounter + 1) + "_Definition" + counter + "_Bookmarks Detection Style Bold")) == 0 ? false : true;
                                detection.DetectItalic = Convert.ToInt32(parser.GetSetting(profile, "Heading" + (headingcounter + 1) + "_Definition" + counter + "_Bookmarks Detection Style Italic")) == 0 ? false : true;
                            }

                            detection.DetectSize = Convert.ToInt32(parser.GetSetting(profile, "Heading" + (headingcounter + 1) + "_Definition" + counter + "_Bookmarks Use Detection Size")) == 0 ? false : true;
                            if (detection.DetectSize)
                            {
                                // Size and margin are stored in thousandths in the settings: 12000
                                // becomes 12 and 500 becomes 0.5.
                                detection.DetectionSize = (Convert.ToDouble(parser.GetSetting(profile, "Heading" + (headingcounter + 1) + "_Definition" + counter + "_Bookmarks Detection Size Value"))) / 1000;
                                detection.DetectionSizeMargin = (Convert.ToDouble(parser.GetSetting(profile, "Heading" + (headingcounter + 1) + "_Definition" + counter + "_Bookmarks Detection Size Pt"))) / 1000;
                            }

                            detection.DetectColor = Convert.ToInt32(parser.GetSetting(profile, "Heading" + (headingcounter + 1) + "_Definition" + counter + "_Bookmarks Use Detection Color")) == 0 ? false : true;
                            if (detection.DetectColor)
                            {
                                Color fontColor = ColorTranslator.FromWin32(Convert.ToInt32(parser.GetSetting(profile, "Heading" + (headingcounter + 1) + "_Definition" + counter + "_Bookmarks Detection Color")));

                                detection.DetectionColor = "#FF" + fontColor.R.ToString("X2") + fontColor.G.ToString("X2") + fontColor.B.ToString("X2");
                            }

                            newDefinition.DetectionOptions = detection;

                            //DisplayOptions
                            NovaPDFComponent.BookmarksComponentNamespace.HeadingDefinitionDisplayOptionsData display = new NovaPDFComponent.BookmarksComponentNamespace.HeadingDefinitionDisplayOptionsData();

                            // Display bold, italic and colour are read for every definition,
                            // whatever its detection flags say.
                            display.Bold = Convert.ToInt32(parser.GetSetting(profile, "Heading" + (headingcounter + 1) + "_Definition" + counter + "_Bookmarks Display Bold")) == 0 ? false : true;
                            display.Italic = Convert.ToInt32(parser.GetSetting(profile, "Heading" + (headingcounter + 1) + "_Definition" + counter + "_Bookmarks Display Italic")) == 0 ? false : true;
                            Color fontColor2 = ColorTranslator.FromWin32(Convert.ToInt32(parser.GetSetting(profile, "Heading" + (headingcounter + 1) + "_Definition" + counter + "_Bookmarks Display Color")));

                            display.Color = "#FF" + fontColor2.R.ToString("X2") + fontColor2.G.ToString("X2") + fontColor2.B.ToString("X2");

                            newDefinition.DisplayOptions = display;

                            // Definitions are appended in reading order, grouped by level and then
                            // by definition number.
                            bookmarkPreset.HeadingDefinitionList.Add(newDefinition);
                        }
                    }

                    ServiceClient.Utils.WriteLog(ServiceClient.Utils.LogClient, Path.GetFileName(new System.Diagnostics.StackFrame(true).GetFileName()), new System.Diagnostics.StackFrame(true).GetFileLineNumber(), "INFO",
                        "ReadProfiles: before reading string User Password");

                    securityPreset.UserPassword = CryptUtil.NovaCryptUtil.EncryptString(string.Empty, "ENCRYPTION_KEY_PLACEHOLDER");
                    ServiceClient.Utils.WriteLog(ServiceClient.Utils.LogClient, Path.GetFileName(new System.Diagnostics.StackFrame(true).GetFileName()), new System.Diagnostics.StackFrame(true).GetFileLineNumber(), "INFO",
                        "ReadProfiles: after reading and encrypting string User Password");

                    ServiceClient.Utils.WriteLog(ServiceClient.Utils.LogClient, Path.GetFileName(new System.Diagnostics.StackFrame(true).GetFileName()), new System.Diagnostics.StackFrame(true).GetFileLineNumber(), "INFO",
                        "ReadProfiles: before reading string Owner Password");

                    securityPreset.OwnerPassword = CryptUtil.NovaCryptUtil.EncryptString(string.Empty, "ENCRYPTION_KEY_PLACEHOLDER");
                    ServiceClient.Utils.WriteLog(ServiceClient.Utils.LogClient, Path.GetFileName(new System.Diagnostics.StackFrame(true).GetFileName()), new System.Diagnostics.StackFrame(true).GetFileLineNumber(), "INFO",
                        "ReadProfiles: after reading and encrypting string Owner Password");

                    // The permission flags are copied one for one from their keys and stored even
                    // when encryption is off.
                    securityPreset.ModifyAnnotations = Convert.ToInt32(parser.GetSetting(profile, "AllowAnnotForms")) == 0 ? false : true;

                    securityPreset.ExtractText = Convert.ToInt32(parser.GetSetting(profile, "AllowCopyExtract")) == 0 ? false : true;

                    securityPreset.AdvancedExtract = Convert.ToInt32(parser.GetSetting(profile, "AllowExtractRev3")) == 0 ? false : true;

                    securityPreset.AdvancedFill = Convert.ToInt32(parser.GetSetting(profile, "AllowFillFormsRev3")) == 0 ? false : true;

                    securityPreset.ModifyDocument = Convert.ToInt32(parser.GetSetting(profile, "AllowModify")) == 0 ? false : true;

                    securityPreset.AssembleDocument = Convert.ToInt32(parser.GetSetting(profile, "AllowModPagesRev3")) == 0 ? false : true;

                    securityPreset.PrintDocument = Convert.ToInt32(parser.GetSetting(profile, "AllowPrint")) == 0 ? false : true;

                    securityPreset.PrintHighResolution = Convert.ToInt32(parser.GetSetting(profile, "AllowPrintRev3")) == 0 ? false : true;

                    // Level 1 chooses 40-bit and level 2 chooses 128-bit encryption; both enable
                    // security. Any other value, 0 included, turns security off but keeps the
                    // permission flags stored above.
                    npos = Convert.ToInt32(parser.GetSetting(profile, "Level"));
                    if (npos == 1)
                    {
                        securityPreset.SelectedEncryptionLevel = NovaPDFComponent.SecurityComponentNamespace.EncryptionLevel.ApsBit40;
                        defaultProfile.EnableSecurity = true;
                    }
                    else
                        if (npos == 2)
                    {
                        securityPreset.SelectedEncryptionLevel = NovaPDFComponent.SecurityComponentNamespace.EncryptionLevel.ApsBit128;
                        defaultProfile.EnableSecurity = true;
                    }
                    else
                        defaultProfile.EnableSecurity = false;

                    // Reset so email and delete presets from the previous profile are not linked
                    // to this one.
                    mapiPreset = null;
                    smtpPreset = null;
                    mapiActionPreset = null;
                    deleteActionPreset = null;
                    deleteActionSubAction = null;

                    // This is a string comparison with "1", so "01" or " 1" does not enable email.
                    // Email Delete PDF, Enable Overlay, Enable Signatures and the watermark
                    // visibility keys are tested the same way.
                    if (parser.GetSetting(profile, "Send Email") == "1")
                    {
                        // The action preset is created before the email type is known. For an
                        // Email Type other than 0 to 2, no email preset references it and nothing
                        // saves it.
                        mapiActionPreset = new NovaPDFComponent.ActionComponentNamespace.ActionPreset() { IsDefault = false, IsTemporary = true, IsPrivate = defaultProfile.IsPrivate, Creator = defaultProfile.Creator, Id = Guid.NewGuid() };
                        mapiActionPreset.Default();

                        // 0 is MAPI sending with options, 1 is MAPI saved to drafts and 2 is SMTP.
                        // Each MAPI or SMTP preset is non-temporary and named from the profile
                        // name and a resource string.
                        switch (Convert.ToInt32(parser.GetSetting(profile, "Email Type")))
                        {
                            case 0:
                                mapiPreset = new NovaPDFComponent.EmailMapiComponentNamespace.EmailMapiPreset() { IsDefault = false, IsTemporary = false, IsPrivate = defaultProfile.IsPrivate, Creator = defaultProfile.Creator, Id = Guid.NewGuid() };
                                mapiPreset.Default();
                                mapiPreset.SendAction = NovaPDFComponent.EmailMapiComponentNamespace.SendEmailAction.WithSendingOptions;
                                mapiPreset.Metadata.Name = defaultProfile.Metadata.Name + " " + App._resources["ImportFrom7MapiName"].ToString();
                                break;
                            case 1:
                                mapiPreset = new NovaPDFComponent.EmailMapiComponentNamespace.EmailMapiPreset() { IsDefault = false, IsTemporary = false, IsPrivate = defaultProfile.IsPrivate, Creator = defaultProfile.Creator, Id = Guid.NewGuid() };
                                mapiPreset.Default();
                                mapiPreset.SendAction = NovaPDFComponent.EmailMapiComponentNamespace.SendEmailAction.SaveToDraft;
                                mapiPreset.Metadata.Name = defaultProfile.Metadata.Name + " " + App._resources["ImportFrom7MapiName"].ToString();
                                break;
                            case 2:
                                smtpPreset = new NovaPDFComponent.EmailSmtpComponentNamespace.EmailSmtpPreset() { IsDefault = false, IsTemporary = false, IsPrivate = defaultProfile.IsPrivate, Creator = defaultProfile.Creator, Id = Guid.NewGuid() };
                                smtpPreset.Default();
                                smtpPreset.Metadata.Name = defaultProfile.Metadata.Name + " " + App._resources["ImportFrom7SmtpName"].ToString();
                                break;
                            default:
                                break;
                        }

                        // The switch creates at most one email preset, so either the MAPI block or
                        // the SMTP block fills the shared settings.
                        if (mapiPreset != null)
                        {
                            mapiPreset.Compress = Convert.ToInt32(parser.GetSetting(profile, "Email Compress PDF")) == 0 ? false : true;
                            mapiPreset.ToAddress = parser.GetSetting(profile, "Email To Address");
                            mapiPreset.FromAddress = parser.GetSetting(profile, "Email From Address");
                            mapiPreset.CCAddress = parser.GetSetting(profile, "Email CC Address");
                            mapiPreset.BCCAddress = parser.GetSetting(profile, "Email BCC Address");
                            mapiPreset.Subject = parser.GetSetting(profile, "Email Subject");
                            mapiPreset.Body = parser.GetSetting(profile, "Email Body");

                            mapiPreset.LookupAddress = Convert.ToInt32(parser.GetSetting(profile, "Email Lookup Address")) == 0 ? false : true;

                            mapiPreset.AttachPDF = Convert.ToInt32(parser.GetSetting(profile, "Email Attach PDF")) == 0 ? false : true;
                            mapiPreset.AttachOtherFiles = Convert.ToInt32(parser.GetSetting(profile, "Email Attach Other")) == 0 ? false : true;

                            // Only this key is tested for null. Null turns ChangeExtension off
                            // with an empty extension; otherwise its number decides and the target
                            // extension is read.
                            string changezipext = parser.GetSetting(profile, "Email Change Zip Extension");
                            if (changezipext == null)
                            {
                                mapiPreset.ChangeExtension = false;
                                mapiPreset.ExtensionText = string.Empty;
                            }
                            else
                            {
                                mapiPreset.ChangeExtension = Convert.ToInt32(changezipext) == 0 ? false : true;
                                mapiPreset.ExtensionText = parser.GetSetting(profile, "Email Change To Extension");
                            }

                            mapiPreset.OtherFiles = parser.GetSetting(profile, "Email Other Attachment");

                            // The action takes the email preset's Metadata and name and is
                            // attached under "action", where the ordering step after the reload
                            // assigns its ExecutionIndex.
                            mapiActionPreset.Metadata = mapiPreset.Metadata;
                            mapiActionPreset.ActionName = mapiPreset.Metadata.Name;

                            mapiPreset.AddReference("action", mapiActionPreset);
                        }
                        else
                            if (smtpPreset != null)
                            {
                                smtpPreset.Compress = Convert.ToInt32(parser.GetSetting(profile, "Email Compress PDF")) == 0 ? false : true;
                                smtpPreset.ToAddress = parser.GetSetting(profile, "Email To Address");
                                smtpPreset.FromAddress = parser.GetSetting(profile, "Email From Address");
                                smtpPreset.CCAddress = parser.GetSetting(profile, "Email CC Address");
                                smtpPreset.BCCAddress = parser.GetSetting(profile, "Email BCC Address");
                                smtpPreset.Subject = parser.GetSetting(profile, "Email Subject");
                                smtpPreset.Body = parser.GetSetting(profile, "Email Body");

                                // The port goes through Convert.ToInt32, so null gives 0 and
                                // non-numeric text ends the import.
                                smtpPreset.Server = parser.GetSetting(profile, "Email SMTP Server");
                                smtpPreset.Port = Convert.ToInt32(parser.GetSetting(profile, "Email SMTP Port"));
                                smtpPreset.Account = parser.GetSetting(profile, "Email SMTP User");
                                // Authentication and SSL flags follow the non-zero rule; the
                                // account name is copied as text.
                                smtpPreset.AuthenticationRequired = (Convert.ToInt32(parser.GetSetting(profile, "Email SMTP Authentification")) == 0) ? false : true;

                                smtpPreset.RequiresSSL = (Convert.ToInt32(parser.GetSetting(profile, "Email SMTP SSL")) == 0) ? false : true;

                                ServiceClient.Utils.WriteLog(ServiceClient.Utils.LogClient, Path.GetFileName(new System.Diagnostics.StackFrame(true).GetFileName()), new System.Diagnostics.StackFrame(true).GetFileLineNumber(), "INFO",
                                    "ReadProfiles: before reading string Email SMTP Password");
                                smtpPreset.Password = CryptUtil.NovaCryptUtil.EncryptString(string.Empty, "ENCRYPTION_KEY_PLACEHOLDER");
                                ServiceClient.Utils.WriteLog(ServiceClient.Utils.LogClient, Path.GetFileName(new System.Diagnostics.StackFrame(true).GetFileName()), new System.Diagnostics.StackFrame(true).GetFileLineNumber(), "INFO",
                                    "ReadProfiles: after reading and encrypting string Email SMTP Password");

                                smtpPreset.LookupAddress = Convert.ToInt32(parser.GetSetting(profile, "Email Lookup Address")) == 0 ? false : true;

                                smtpPreset.AttachPDF = Convert.ToInt32(parser.GetSetting(profile, "Email Attach PDF")) == 0 ? false : true;
                                smtpPreset.AttachOtherFiles = Convert.ToInt32(parser.GetSetting(profile, "Email Attach Other")) == 0 ? false : true;

                                string changezipext = parser.GetSetting(profile, "Email Change Zip Extension");
                                if (changezipext == null)
                                {
                                    smtpPreset.ChangeExtension = false;
                                    smtpPreset.ExtensionText = string.Empty;
                                }
                                else
                                {
                                    smtpPreset.ChangeExtension = Convert.ToInt32(changezipext) == 0 ? false : true;
                                    smtpPreset.ExtensionText = parser.GetSetting(profile, "Email Change To Extension");
                                }

                                smtpPreset.OtherFiles = parser.GetSetting(profile, "Email Other Attachment");

                                // The same action preset is used by whichever email type was
                                // created, linked in the same way.
                                mapiActionPreset.Metadata = smtpPreset.Metadata;
                                mapiActionPreset.ActionName = smtpPreset.Metadata.Name;

                                smtpPreset.AddReference("action", mapiActionPreset);
                            }

                        // The delete step is considered only inside the email section, so Email
                        // Delete PDF has no effect unless Send Email is "1".
                        if (parser.GetSetting(profile, "Email Delete PDF") == "1")
                        {
                            // This preset deletes the original source file. It is named from the
                            // profile name and the ImportFrom7DeleteName resource, and like the
                            // other post-save presets it gets a child action under "action".
                            deleteActionPreset = new NovaPDFComponent.AfterSaveDeleteComponentNamespace.AfterSaveDeletePreset() { IsDefault = false, IsTemporary = false, IsPrivate = defaultProfile.IsPrivate, Creator = defaultProfile.Creator, Id = Guid.NewGuid() };
                            deleteActionPreset.Default();

                            deleteActionPreset.DeleteOriginalSourceFile = true;
                            deleteActionPreset.Metadata.Name = defaultProfile.Metadata.Name + " " + App._resources["ImportFrom7DeleteName"].ToString();

                            deleteActionSubAction = new NovaPDFComponent.ActionComponentNamespace.ActionPreset() { IsDefault = false, IsTemporary = true, IsPrivate = defaultProfile.IsPrivate, Creator = defaultProfile.Creator, Id = Guid.NewGuid() };
                            deleteActionSubAction.Default();

                            deleteActionSubAction.Metadata = deleteActionPreset.Metadata;
                            deleteActionSubAction.ActionName = deleteActionPreset.Metadata.Name;

                            deleteActionPreset.AddReference("action", deleteActionSubAction);
                        }
                    }

                    // Overlay fields are always filled, but the overlay is saved and linked only
                    // when Enable Overlay is "1".
                    overlayPreset.OverlayFile = parser.GetSetting(profile, "Overlay File Name");
                    overlayPreset.Location = location;

                    ServiceClient.Utils.WriteLog(ServiceClient.Utils.LogClient, Path.GetFileName(new System.Diagnostics.StackFrame(true).GetFileName()), new System.Diagnostics.StackFrame(true).GetFileLineNumber(), "INFO",
                        "ReadProfiles: before reading string Overlay Password");
                    overlayPreset.OverlayPassword = CryptUtil.NovaCryptUtil.EncryptString(string.Empty, "ENCRYPTION_KEY_PLACEHOLDER");
                    ServiceClient.Utils.WriteLog(ServiceClient.Utils.LogClient, Path.GetFileName(new System.Diagnostics.StackFrame(true).GetFileName()), new System.Diagnostics.StackFrame(true).GetFileLineNumber(), "INFO",
                        "ReadProfiles: after reading and encrypting string Overlay Password");

                    overlayPreset.UserName = parser.GetSetting(profile, "Overlay Net User Name");
                    ServiceClient.Utils.WriteLog(ServiceClient.Utils.LogClient, Path.GetFileName(new System.Diagnostics.StackFrame(true).GetFileName()), new System.Diagnostics.StackFrame(true).GetFileLineNumber(), "INFO",
                        "ReadProfiles: before reading string Overlay Net Password");
                    overlayPreset.Password = CryptUtil.NovaCryptUtil.EncryptString(string.Empty, "ENCRYPTION_KEY_PLACEHOLDER");
                    ServiceClient.Utils.WriteLog(ServiceClient.Utils.LogClient, Path.GetFileName(new System.Diagnostics.StackFrame(true).GetFileName()), new System.Diagnostics.StackFrame(true).GetFileLineNumber(), "INFO",
                        "ReadProfiles: after reading and encrypting string Overlay Net Password");

                    // The repeat type is stored as a plain integer.
                    overlayPreset.OverlayRepeat = Convert.ToInt32(parser.GetSetting(profile, "Overlay Repeat Type"));

                    if (parser.GetSetting(profile, "Enable Overlay") == "1")
                    {
                        ServiceClient.Utils.WriteLog(ServiceClient.Utils.LogClient, Path.GetFileName(new System.Diagnostics.StackFrame(true).GetFileName()), new System.Diagnostics.StackFrame(true).GetFileLineNumber(), "INFO",
                            "ReadProfiles: before saving Overlay layout defaultProfile");

                        // The overlay is saved here, before its layout reference is added and
                        // before the profile links it.
                        NovaUtil.Instance.SavePreset(overlayPreset, false);

                        // Overlay layout anchored left, right and top at zero offset, with the
                        // bottom and centre anchors off. Unlike the content layout, it keeps the
                        // width and height that Default() set.
                        NovaPDFComponent.LayoutComponentNamespace.LayoutsPreset generalLayoutPreset2 = new NovaPDFComponent.LayoutComponentNamespace.LayoutsPreset() { IsDefault = false, IsPrivate = defaultProfile.IsPrivate, Creator = defaultProfile.Creator, Id = Guid.NewGuid(), IsTemporary = true };
                        generalLayoutPreset2.Default();
                        generalLayoutPreset2.Metadata.Name = App._resources["OverlayVersion7Name"].ToString();

                        generalLayoutPreset2.FormWidth = Convert.ToDouble(parser.GetSetting(profile, "Page Width"));
                        generalLayoutPreset2.FormHeight = Convert.ToDouble(parser.GetSetting(profile, "Page Height"));

                        generalLayoutPreset2.LeftAnchor.IsUsed = true;
                        generalLayoutPreset2.RightAnchor.IsUsed = true;
                        generalLayoutPreset2.TopAnchor.IsUsed = true;
                        generalLayoutPreset2.BottomAnchor.IsUsed = false;
                        generalLayoutPreset2.HorizontalAnchor.IsUsed = false;
                        generalLayoutPreset2.VerticalAnchor.IsUsed = false;
                        generalLayoutPreset2.LeftAnchor.Offset = (double)0;
                        generalLayoutPreset2.RightAnchor.Offset = (double)0;
                        generalLayoutPreset2.TopAnchor.Offset = (double)0;

                        generalLayoutPreset2.XStretching = 1;
                        generalLayoutPreset2.YStretching = 1;
                        generalLayoutPreset2.AllowStretching = false;

                        generalLayoutPreset2.RotationXStretching = 1;
                        generalLayoutPreset2.RotationYStretching = 1;

                        // Takes the next stacking position and advances the shared counter by 5.
                        generalLayoutPreset2.ZIndex = zOrder;
                        zOrder += 5;

                        // The first overlay creates the "overlay" reference; a later one is
                        // appended to the existing list.
                        if (defaultProfile.References.ContainsKey("overlay") == false)
                            defaultProfile.AddReference("overlay", overlayPreset);
                        else
                            defaultProfile.References["overlay"].Add(overlayPreset);

                        // The layout hangs under the overlay preset, not under the profile.
                        overlayPreset.AddReference("layout", generalLayoutPreset2);

                        ServiceClient.Utils.WriteLog(ServiceClient.Utils.LogClient, Path.GetFileName(new System.Diagnostics.StackFrame(true).GetFileName()), new System.Diagnostics.StackFrame(true).GetFileLineNumber(), "INFO",
                            "ReadProfiles: after saving Overlay layout preset");
                    }

                    // Certificate Type 1 selects the system store; any other value selects a
                    // certificate file.
                    if (Convert.ToInt32(parser.GetSetting(profile, "Signature Certificate Type")) == 1)
                        signaturePreset.CertificateType = NovaPDFComponent.SignaturesComponentNamespace.CertificateType.FromSystem;
                    else
                        signaturePreset.CertificateType = NovaPDFComponent.SignaturesComponentNamespace.CertificateType.FromFile;

                    signaturePreset.SystemCertificateData.IssuedBy = parser.GetSetting(profile, "Signature Cert IssuedBy");
                    signaturePreset.SystemCertificateData.IssuedTo = parser.GetSetting(profile, "Signature Cert IssuedTo");
                    signaturePreset.SystemCertificateData.Subject = parser.GetSetting(profile, "Signature Cert Subject");

                    try
                    {
                        // The expiry is built from year, month, day, hour and minute with seconds
                        // at 0. Values such as month 13, or year 0 from a null setting, make
                        // DateTime throw. The empty catch swallows this and leaves the default
                        // expiry.
                        signaturePreset.SystemCertificateData.ExpirationDate = new DateTime(Convert.ToInt32(parser.GetSetting(profile, "Signature Cert Expire Year")),
                            Convert.ToInt32(parser.GetSetting(profile, "Signature Cert Expire Month")),
                            Convert.ToInt32(parser.GetSetting(profile, "Signature Cert Expire Day")),
                            Convert.ToInt32(parser.GetSetting(profile, "Signature Cert Expire Hour")),
                            Convert.ToInt32(parser.GetSetting(profile, "Signature Cert Expire Minute")), 0);
                    }
                    catch
                    {
                    }
                    ServiceClient.Utils.WriteLog(ServiceClient.Utils.LogClient, Path.GetFileName(new System.Diagnostics.StackFrame(true).GetFileName()), new System.Diagnostics.StackFrame(true).GetFileLineNumber(), "INFO",
                        "ReadProfiles: before reading string Signature Cert Password");
                    signaturePreset.FileCertificateData.CertificatePassword = CryptUtil.NovaCryptUtil.EncryptString(string.Empty, "ENCRYPTION_KEY_PLACEHOLDER");
                    ServiceClient.Utils.WriteLog(ServiceClient.Utils.LogClient, Path.GetFileName(new System.Diagnostics.StackFrame(true).GetFileName()), new System.Diagnostics.StackFrame(true).GetFileLineNumber(), "INFO",
                        "ReadProfiles: after reading and encrypting Signature Cert Password");

                    signaturePreset.FileCertificateData.FolderUserName = parser.GetSetting(profile, "Signature Cert Net User");
                    ServiceClient.Utils.WriteLog(ServiceClient.Utils.LogClient, Path.GetFileName(new System.Diagnostics.StackFrame(true).GetFileName()), new System.Diagnostics.StackFrame(true).GetFileLineNumber(), "INFO",
                        "ReadProfiles: before reading string Signature Cert Net Password");
                    signaturePreset.FileCertificateData.FolderPassword = CryptUtil.NovaCryptUtil.EncryptString(string.Empty, "ENCRYPTION_KEY_PLACEHOLDER");
                    ServiceClient.Utils.WriteLog(ServiceClient.Utils.LogClient, Path.GetFileName(new System.Diagnostics.StackFrame(true).GetFileName()), new System.Diagnostics.StackFrame(true).GetFileLineNumber(), "INFO",
                        "ReadProfiles: after reading and encrypting string Signature Cert Net Password");

                    // Certificate file and network user are always copied, whichever certificate
                    // type was chosen.
                    signaturePreset.FileCertificateData.CertificateFile = parser.GetSetting(profile, "Signature File Name");
                    // Location first receives the storage location's enum name, "Local" or
                    // "Network". It is replaced by the Signature Location text when Show Location
                    // is on.
                    signaturePreset.Location = location.ToString();

                    signaturePreset.ShowGraphicalName = (Convert.ToInt32(parser.GetSetting(profile, "Signature Show Graphic Name")) == 0) ? false : true;
                    signaturePreset.ShowGraphicalImage = (Convert.ToInt32(parser.GetSetting(profile, "Signature Show Graphic Image")) == 0) ? false : true;

                    if (signaturePreset.ShowGraphicalName)
                    {
                        try
                        {
                            // The friendly name is the text between the first '=' and the next
                            // ',': "CN=Signer, O=Unit" gives "Signer". A subject without '='
                            // throws IndexOutOfRangeException and a null subject throws, and the
                            // empty catch keeps the default in both cases.
                            signaturePreset.SystemCertificateData.FriendlyName = signaturePreset.SystemCertificateData.Subject.Split('=')[1].Split(',')[0];
                        }
                        catch { }
                    }

                    // The signature image uses the same shared storage location as the other
                    // file-based presets.
                    signaturePreset.ImageFileName = parser.GetSetting(profile, "Signature Image File Name");
                    signaturePreset.ImageLocation = location;
                    signaturePreset.ImageUserName = parser.GetSetting(profile, "Signature Image Net User");
                    ServiceClient.Utils.WriteLog(ServiceClient.Utils.LogClient, Path.GetFileName(new System.Diagnostics.StackFrame(true).GetFileName()), new System.Diagnostics.StackFrame(true).GetFileLineNumber(), "INFO",
                        "ReadProfiles: before reading string Signature Image Net Password");
                    signaturePreset.ImagePassword = CryptUtil.NovaCryptUtil.EncryptString(string.Empty, "ENCRYPTION_KEY_PLACEHOLDER");
                    ServiceClient.Utils.WriteLog(ServiceClient.Utils.LogClient, Path.GetFileName(new System.Diagnostics.StackFrame(true).GetFileName()), new System.Diagnostics.StackFrame(true).GetFileLineNumber(), "INFO",
                        "ReadProfiles: after reading and encrypting string Signature Image Net Password");

                    signaturePreset.KeepAspectRatio = (Convert.ToInt32(parser.GetSetting(profile, "Signature Image Keep Ratio")) == 0) ? false : true;

                    // Opacities are stored as integers without range checks.
                    signaturePreset.ImageOpacity = Convert.ToInt32(parser.GetSetting(profile, "Signature Image Opacity"));
                    signaturePreset.NameOpacity = Convert.ToInt32(parser.GetSetting(profile, "Signature Name Opacity"));

                    Color namecolor = ColorTranslator.FromWin32(Convert.ToInt32(parser.GetSetting(profile, "Signature Font Color")));
                    signaturePreset.NameColor = "#FF" + namecolor.R.ToString("X2") + namecolor.G.ToString("X2") + namecolor.B.ToString("X2");

                    signaturePreset.ShowCertificateName = (Convert.ToInt32(parser.GetSetting(profile, "Signature Show Name")) == 0) ? false : true;

                    signaturePreset.ShowSigningDate = (Convert.ToInt32(parser.GetSetting(profile, "Signature Show Date")) == 0) ? false : true;

                    signaturePreset.ShowSigningLocation = (Convert.ToInt32(parser.GetSetting(profile, "Signature Show Location")) == 0) ? false : true;
                    // Reason and contact info follow the same pattern: the text is read only when
                    // its Show flag is on.
                    if (signaturePreset.ShowSigningLocation)
                        signaturePreset.Location = parser.GetSetting(profile, "Signature Location");

                    signaturePreset.ShowSigningReason = (Convert.ToInt32(parser.GetSetting(profile, "Signature Show Reason")) == 0) ? false : true;
                    if (signaturePreset.ShowSigningReason)
                        signaturePreset.Reason = parser.GetSetting(profile, "Signature Reason");

                    signaturePreset.ShowCertificateLabels = (Convert.ToInt32(parser.GetSetting(profile, "Signature Show Label")) == 0) ? false : true;

                    signaturePreset.ShowCertificateDetails = (Convert.ToInt32(parser.GetSetting(profile, "Signature Show Dist Name")) == 0) ? false : true;

                    signaturePreset.ShowContactInfo = (Convert.ToInt32(parser.GetSetting(profile, "Signature Show Contact Info")) == 0) ? false : true;
                    if (signaturePreset.ShowContactInfo)
                        signaturePreset.ContactInfo = parser.GetSetting(profile, "Signature Contact Info");

                    // The custom font size is parsed as a double only when Signature Use Font Size
                    // is non-zero.
                    signaturePreset.UseCustomFontSize = (Convert.ToInt32(parser.GetSetting(profile, "Signature Use Font Size")) == 0) ? false : true;
                    if (signaturePreset.UseCustomFontSize)
                        signaturePreset.CustomFontSize = Convert.ToDouble(parser.GetSetting(profile, "Signature Font Size"));

                    // The View, Print and Export visibility flags are stored as read.
                    signaturePreset.View = (Convert.ToInt32(parser.GetSetting(profile, "Signature Visible View")) == 0) ? false : true;
                    signaturePreset.Print = (Convert.ToInt32(parser.GetSetting(profile, "Signature Visible Print")) == 0) ? false : true;
                    signaturePreset.Export = (Convert.ToInt32(parser.GetSetting(profile, "Signature Visible Export")) == 0) ? false : true;

                    // Only "1" saves and links the signature; otherwise the filled preset is
                    // discarded with the loop pass.
                    if (parser.GetSetting(profile, "Enable Signatures") == "1")
                    {
                        ServiceClient.Utils.WriteLog(ServiceClient.Utils.LogClient, Path.GetFileName(new System.Diagnostics.StackFrame(true).GetFileName()), new System.Diagnostics.StackFrame(true).GetFileLineNumber(), "INFO",
                            "ReadProfiles: before saving Signature layout preset");

                        // The signature is saved before its layout is attached and before the
                        // profile links it, the same order used for the overlay.
                        NovaUtil.Instance.SavePreset(signaturePreset, false);

                        NovaPDFComponent.LayoutComponentNamespace.LayoutsPreset generalLayoutPreset2 = new NovaPDFComponent.LayoutComponentNamespace.LayoutsPreset() { IsDefault = false, IsPrivate = defaultProfile.IsPrivate, Creator = defaultProfile.Creator, Id = Guid.NewGuid(), IsTemporary = true };
                        generalLayoutPreset2.Default();
                        generalLayoutPreset2.Metadata.Name = App._resources["SignatureVersion7Name"].ToString();

                        generalLayoutPreset2.FormWidth = Convert.ToDouble(parser.GetSetting(profile, "Page Width"));
                        generalLayoutPreset2.FormHeight = Convert.ToDouble(parser.GetSetting(profile, "Page Height"));

                        // The size is stored as a fraction of the page: a Signature Width of 50000
                        // on a FormWidth of 210000 gives about 0.238. The same value goes to
                        // Original and Bounding width because the signature is not rotated. This
                        // layout gets no ZIndex.
                        generalLayoutPreset2.Width = generalLayoutPreset2.OriginalWidth = generalLayoutPreset2.BoundingWidth = Convert.ToInt32(parser.GetSetting(profile, "Signature Width")) / generalLayoutPreset2.FormWidth;
                        generalLayoutPreset2.Height = generalLayoutPreset2.OriginalHeight = generalLayoutPreset2.BoundingHeight = Convert.ToInt32(parser.GetSetting(profile, "Signature Height")) / generalLayoutPreset2.FormHeight;

                        // Anchored left and top at zero offset, so the signature sits at the
                        // top-left corner of the page.
                        generalLayoutPreset2.LeftAnchor.IsUsed = true;
                        generalLayoutPreset2.RightAnchor.IsUsed = false;
                        generalLayoutPreset2.TopAnchor.IsUsed = true;
                        generalLayoutPreset2.BottomAnchor.IsUsed = false;
                        generalLayoutPreset2.HorizontalAnchor.IsUsed = false;
                        generalLayoutPreset2.VerticalAnchor.IsUsed = false;

                        generalLayoutPreset2.LeftAnchor.Offset = (double)0;
                        generalLayoutPreset2.RightAnchor.Offset = (double)0;
                        generalLayoutPreset2.TopAnchor.Offset = (double)0;

                        generalLayoutPreset2.XStretching = 1;
                        generalLayoutPreset2.YStretching = 1;
                        generalLayoutPreset2.AllowStretching = false;

                        generalLayoutPreset2.RotationXStretching = 1;
                        generalLayoutPreset2.RotationYStretching = 1;

                        // Sign On 1 signs the last page and 2 signs the page range from Signature
                        // Sign Page; any other value signs the first page. AllPages is cleared
                        // first so only the chosen option is set.
                        int signon = Convert.ToInt32(parser.GetSetting(profile, "Signature Sign On"));
                        generalLayoutPreset2.AllPages = false;
                        if (signon == 1)
                            generalLayoutPreset2.LastPage = true;
                        else if (signon == 2)
                        {
                            generalLayoutPreset2.Pages = true;
                            generalLayoutPreset2.RangePages = parser.GetSetting(profile, "Signature Sign Page");
                        }
                        else
                            generalLayoutPreset2.FirstPage = true;

                        // The first signature creates the "signature" reference; a later one is
                        // appended to the list.
                        if (defaultProfile.References.ContainsKey("signature") == false)
                            defaultProfile.AddReference("signature", signaturePreset);
                        else
                            defaultProfile.References["signature"].Add(signaturePreset);

                        signaturePreset.AddReference("layout", generalLayoutPreset2);

                        ServiceClient.Utils.WriteLog(ServiceClient.Utils.LogClient, Path.GetFileName(new System.Diagnostics.StackFrame(true).GetFileName()), new System.Diagnostics.StackFrame(true).GetFileLineNumber(), "INFO",
                            "ReadProfiles: after saving Signature layout preset");
                    }

                    // The stored version number minus 3 becomes the enum index, so 3 maps to index
                    // 0 and 4 to index 1.
                    defaultProfile.PDFVersion = (NovaPDFComponent.NovaProfileComponentNamespace.PDFVersionListIndex)(Convert.ToInt32(parser.GetSetting(profile, "PDFVersion")) - 3);
                    defaultProfile.PDFARGB = Convert.ToInt32(parser.GetSetting(profile, "PDFA1BCompliant")) == 0 ? false : true;

                    // PDF/A-1b is set only when the compliance flag is on; otherwise PDFAVersion
                    // keeps its default.
                    if (defaultProfile.PDFARGB)
                        defaultProfile.PDFAVersion = NovaPDFComponent.NovaProfileComponentNamespace.PDFAVersion.PDFA1B;

                    advancedPreset.SilentPrint = Convert.ToInt32(parser.GetSetting(profile, "SilentPrint")) == 0 ? false : true;

                    // Text watermark keys are numbered from 0, as in "TextWM0_Name", unlike
                    // heading keys, which start at 1.
                    npos = Convert.ToInt32(parser.GetSetting(profile, "Number of Text Watermarks"));
                    for (int counterTW = 0; counterTW < npos; counterTW++)
                    {
                        // Each watermark gets a fresh preset and is always fully read, but it is
                        // saved and linked only when its own Visible key and Enable Watermarks
                        // both equal "1".
                        textWatermarkPreset = new NovaPDFComponent.TextWatermarksComponentNamespace.TextWatermarksPreset() { IsDefault = false, IsPrivate = defaultProfile.IsPrivate, Creator = defaultProfile.Creator, Id = Guid.NewGuid() };
                        textWatermarkPreset.Default();

                        textWatermarkPreset.Metadata.Name = parser.GetSetting(profile, "TextWM" + counterTW + "_Name");
                        ServiceClient.Utils.WriteLog(ServiceClient.Utils.LogClient, Path.GetFileName(new System.Diagnostics.StackFrame(true).GetFileName()), new System.Diagnostics.StackFrame(true).GetFileLineNumber(), "INFO",
                            "ReadProfiles: Reading text watermark defaultProfile with name " + textWatermarkPreset.Metadata.Name);

                        textWatermarkPreset.WatermarkText = parser.GetSetting(profile, "TextWM" + counterTW + "_Text");
                        textWatermarkPreset.FontName = parser.GetSetting(profile, "TextWM" + counterTW + "_Font");
                        // Font size is stored in thousandths: 36000 becomes 36.
                        textWatermarkPreset.FontSize = (Convert.ToDouble(parser.GetSetting(profile, "TextWM" + counterTW + "_Size"))) / 1000;
                        // The font type number is cast straight to the enum.
                        textWatermarkPreset.FontType = (NovaPDFUtils.NovaUtil.FontType)Convert.ToInt32(parser.GetSetting(profile, "TextWM" + counterTW + "_FontType"));
                        textWatermarkPreset.Bold = Convert.ToInt32(parser.GetSetting(profile, "TextWM" + counterTW + "_Bold")) == 0 ? false : true;
                        textWatermarkPreset.Italic = Convert.ToInt32(parser.GetSetting(profile, "TextWM" + counterTW + "_Italic")) == 0 ? false : true;
                        textWatermarkPreset.Outline = Convert.ToInt32(parser.GetSetting(profile, "TextWM" + counterTW + "_Outline")) == 0 ? false : true;
                        textWatermarkPreset.Opacity = Convert.ToInt32(parser.GetSetting(profile, "TextWM" + counterTW + "_Opacity"));

                        // Colour conversion as for the border: a COLORREF integer becomes an
                        // opaque "#FFRRGGBB" string.
                        Color drawColor = ColorTranslator.FromWin32(Convert.ToInt32(parser.GetSetting(profile, "TextWM" + counterTW + "_Color")));
                        textWatermarkPreset.Color = "#FF" + drawColor.R.ToString("X2") + drawColor.G.ToString("X2") + drawColor.B.ToString("X2");

                        textWatermarkPreset.View = (Convert.ToInt32(parser.GetSetting(profile, "TextWM" + counterTW + "_Watermark Visible View")) == 0) ? false : true;
                        textWatermarkPreset.Print = (Convert.ToInt32(parser.GetSetting(profile, "TextWM" + counterTW + "_Watermark Visible Print")) == 0) ? false : true;
                        textWatermarkPreset.Export = (Convert.ToInt32(parser.GetSetting(profile, "TextWM" + counterTW + "_Watermark Visible Export")) == 0) ? false : true;

                        // Both flags must be the string "1"; Enable Watermarks is read again for
                        // each watermark.
                        if (parser.GetSetting(profile, "TextWM" + counterTW + "_Visible") == "1" && parser.GetSetting(profile, "Enable Watermarks") == "1")
                        {
                            ServiceClient.Utils.WriteLog(ServiceClient.Utils.LogClient, Path.GetFileName(new System.Diagnostics.StackFrame(true).GetFileName()), new System.Diagnostics.StackFrame(true).GetFileLineNumber(), "INFO",
                                "ReadProfiles: before saving text watermark preset with name " + textWatermarkPreset.Metadata.Name);

                            NovaUtil.Instance.SavePreset(textWatermarkPreset, false);

                            NovaPDFComponent.LayoutComponentNamespace.LayoutsPreset generalLayoutPreset3 = new NovaPDFComponent.LayoutComponentNamespace.LayoutsPreset() { IsDefault = false, IsPrivate = defaultProfile.IsPrivate, Creator = defaultProfile.Creator, Id = Guid.NewGuid(), IsTemporary = true };
                            generalLayoutPreset3.Default();
                            generalLayoutPreset3.Metadata.Name = textWatermarkPreset.Metadata.Name;

                            generalLayoutPreset3.FormWidth = Convert.ToDouble(parser.GetSetting(profile, "Page Width"));
                            generalLayoutPreset3.FormHeight = Convert.ToDouble(parser.GetSetting(profile, "Page Height"));
                            // Degrees become radians: 45 gives about 0.785 and 90 gives about
                            // 1.571.
                            generalLayoutPreset3.Rotation = Convert.ToDouble(parser.GetSetting(profile, "TextWM" + counterTW + "_Rotation")) * Math.PI / 180;

                            generalLayoutPreset3.LeftAnchor.IsUsed = true;
                            generalLayoutPreset3.RightAnchor.IsUsed = false;
                            generalLayoutPreset3.TopAnchor.IsUsed = true;
                            generalLayoutPreset3.BottomAnchor.IsUsed = false;
                            generalLayoutPreset3.HorizontalAnchor.IsUsed = false;
                            generalLayoutPreset3.VerticalAnchor.IsUsed = false;
                            generalLayoutPreset3.LeftAnchor.Offset = (double)0;
                            generalLayoutPreset3.RightAnchor.Offset = (double)0;
                            generalLayoutPreset3.TopAnchor.Offset = (double)0;

                            generalLayoutPreset3.XStretching = 1;
                            generalLayoutPreset3.YStretching = 1;
                            generalLayoutPreset3.AllowStretching = false;

                            generalLayoutPreset3.RotationXStretching = 1;
                            generalLayoutPreset3.RotationYStretching = 1;

                            // Each visible text watermark takes the next stacking position, after
                            // the overlay if one was added.
                            generalLayoutPreset3.ZIndex = zOrder;
                            zOrder += 5;

                            // The first visible text watermark creates the reference; later ones
                            // are appended in reading order.
                            if (defaultProfile.References.ContainsKey("text watermark") == false)
                                defaultProfile.AddReference("text watermark", textWatermarkPreset);
                            else
                                defaultProfile.References["text watermark"].Add(textWatermarkPreset);

                            textWatermarkPreset.AddReference("layout", generalLayoutPreset3);

                            ServiceClient.Utils.WriteLog(ServiceClient.Utils.LogClient, Path.GetFileName(new System.Diagnostics.StackFrame(true).GetFileName()), new System.Diagnostics.StackFrame(true).GetFileLineNumber(), "INFO",
                                "ReadProfiles: after saving text watermark preset with name " + textWatermarkPreset.Metadata.Name);
                        }
                    }

                    // Image watermark keys are also numbered from 0, as in "ImageWM0_File".
                    npos = Convert.ToInt32(parser.GetSetting(profile, "Number of Image Watermarks"));
                    for (int counterIW = 0; counterIW < npos; counterIW++)
                    {
                        imageWatermarkPreset = new NovaPDFComponent.ImageWatermarksComponentNamespace.ImageWatermarksPreset() { IsDefault = false, IsPrivate = defaultProfile.IsPrivate, Creator = defaultProfile.Creator, Id = Guid.NewGuid() };
                        imageWatermarkPreset.Default();

                        imageWatermarkPreset.Metadata.Name = parser.GetSetting(profile, "ImageWM" + counterIW + "_Name");
                        ServiceClient.Utils.WriteLog(ServiceClient.Utils.LogClient, Path.GetFileName(new System.Diagnostics.StackFrame(true).GetFileName()), new System.Diagnostics.StackFrame(true).GetFileLineNumber(), "INFO",
                            "ReadProfiles: Reading image watermark preset with name " + imageWatermarkPreset.Metadata.Name);

                        // The file, storage location and network user are set before
                        // GetImageWatermark runs below, which receives this preset.
                        imageWatermarkPreset.ImageFile = parser.GetSetting(profile, "ImageWM" + counterIW + "_File");
                        imageWatermarkPreset.Location = location;
                        imageWatermarkPreset.UserName = parser.GetSetting(profile, "ImageWM" + counterIW + "_Net User Name");
                        ServiceClient.Utils.WriteLog(ServiceClient.Utils.LogClient, Path.GetFileName(new System.Diagnostics.StackFrame(true).GetFileName()), new System.Diagnostics.StackFrame(true).GetFileLineNumber(), "INFO",
                            "ReadProfiles: before reading string ImageWM" + counterIW + "_Password");
                        imageWatermarkPreset.Password = CryptUtil.NovaCryptUtil.EncryptString(string.Empty, "ENCRYPTION_KEY_PLACEHOLDER");
                        ServiceClient.Utils.WriteLog(ServiceClient.Utils.LogClient, Path.GetFileName(new System.Diagnostics.StackFrame(true).GetFileName()), new System.Diagnostics.StackFrame(true).GetFileLineNumber(), "INFO",
                            "ReadProfiles: after reading and encrypting string ImageWM" + counterIW + "_Password");

                        // The transparent colour is read only when transparency is enabled;
                        // ColorVariation and Opacity are stored as integers.
                        imageWatermarkPreset.Transparency = Convert.ToInt32(parser.GetSetting(profile, "ImageWM" + counterIW + "_Enable Transparent Color")) == 0 ? false : true;
                        if (imageWatermarkPreset.Transparency)
                        {
                            Color transparentColor = ColorTranslator.FromWin32(Convert.ToInt32(parser.GetSetting(profile, "ImageWM" + counterIW + "_Color")));

                            imageWatermarkPreset.TransparentColor = "#FF" + transparentColor.R.ToString("X2") + transparentColor.G.ToString("X2") + transparentColor.B.ToString("X2");
                        }

                        imageWatermarkPreset.ColorVariation = Convert.ToInt32(parser.GetSetting(profile, "ImageWM" + counterIW + "_Color variation"));
                        imageWatermarkPreset.Opacity = Convert.ToInt32(parser.GetSetting(profile, "ImageWM" + counterIW + "_Opacity"));

                        imageWatermarkPreset.View = (Convert.ToInt32(parser.GetSetting(profile, "ImageWM" + counterIW + "_Watermark Visible View")) == 0) ? false : true;
                        imageWatermarkPreset.Print = (Convert.ToInt32(parser.GetSetting(profile, "ImageWM" + counterIW + "_Watermark Visible Print")) == 0) ? false : true;
                        imageWatermarkPreset.Export = (Convert.ToInt32(parser.GetSetting(profile, "ImageWM" + counterIW + "_Watermark Visible Export")) == 0) ? false : true;

                        // The same double "1" test as for text watermarks decides saving and
                        // linking.
                        if (parser.GetSetting(profile, "ImageWM" + counterIW + "_Visible") == "1" && parser.GetSetting(profile, "Enable Watermarks") == "1")
                        {
                            ServiceClient.Utils.WriteLog(ServiceClient.Utils.LogClient, Path.GetFileName(new System.Diagnostics.StackFrame(true).GetFileName()), new System.Diagnostics.StackFrame(true).GetFileLineNumber(), "INFO",
                                "ReadProfiles: before saving image watermark preset with name " + imageWatermarkPreset.Metadata.Name);

                            NovaUtil.Instance.SavePreset(imageWatermarkPreset, false);

                            NovaPDFComponent.LayoutComponentNamespace.LayoutsPreset generalLayoutPreset4 = new NovaPDFComponent.LayoutComponentNamespace.LayoutsPreset() { IsDefault = false, IsPrivate = defaultProfile.IsPrivate, Creator = defaultProfile.Creator, Id = Guid.NewGuid(), IsTemporary = true };
                            generalLayoutPreset4.Default();
                            generalLayoutPreset4.Metadata.Name = imageWatermarkPreset.Metadata.Name;

                            // Initial form size is set equal to the page size read from the
                            // settings.
                            generalLayoutPreset4.InitialFormWidth = generalLayoutPreset4.FormWidth = Convert.ToDouble(parser.GetSetting(profile, "Page Width"));
                            generalLayoutPreset4.InitialFormHeight = generalLayoutPreset4.FormHeight = Convert.ToDouble(parser.GetSetting(profile, "Page Height"));
                            // Width and height become fractions of the form size, for example
                            // 50000 / 200000 = 0.25.
                            generalLayoutPreset4.Width = Convert.ToInt32(parser.GetSetting(profile, "ImageWM" + counterIW + "_Width")) / generalLayoutPreset4.FormWidth;
                            generalLayoutPreset4.Height = Convert.ToInt32(parser.GetSetting(profile, "ImageWM" + counterIW + "_Height")) / generalLayoutPreset4.FormHeight;
                            // Rotation is set here because the bounding box below depends on it.
                            generalLayoutPreset4.Rotation = (Convert.ToDouble(parser.GetSetting(profile, "ImageWM" + counterIW + "_Rotation")) * Math.PI) / 180;

                            ServiceClient.Utils.WriteLog(ServiceClient.Utils.LogClient, Path.GetFileName(new System.Diagnostics.StackFrame(true).GetFileName()), new System.Diagnostics.StackFrame(true).GetFileLineNumber(), "INFO",
                                "ReadProfiles: before getting image watermark size");
                            // The image's Width and Height supply the original size, so the file
                            // fields above must be filled before this call.
                            System.Windows.Controls.Image image = GetImageWatermark(imageWatermarkPreset);

                            // The original size is converted from device-independent pixels with
                            // DIPToMillimeters and multiplied by 1000.
                            generalLayoutPreset4.OriginalHeight = 1000 * NovaPDFComponent.LayoutComponentNamespace.Convertors.DIPToMillimeters(image.Height);
                            generalLayoutPreset4.OriginalWidth = 1000 * NovaPDFComponent.LayoutComponentNamespace.Convertors.DIPToMillimeters(image.Width);

                            // The scale is the placed absolute size over the original size. A
                            // Width of 0.25 on a FormWidth of 200000 is 50000; with an
                            // OriginalWidth of 25000 the scale is 2. Index 0 holds the horizontal
                            // scale and index 3 the vertical.
                            generalLayoutPreset4.ScaleValues[0] = (generalLayoutPreset4.Width * generalLayoutPreset4.FormWidth) / generalLayoutPreset4.OriginalWidth;
                            generalLayoutPreset4.ScaleValues[3] = (generalLayoutPreset4.Height * generalLayoutPreset4.FormHeight) / generalLayoutPreset4.OriginalHeight;

                            generalLayoutPreset4.LeftAnchor.IsUsed = true;
                            generalLayoutPreset4.RightAnchor.IsUsed = false;
                            generalLayoutPreset4.TopAnchor.IsUsed = true;
                            generalLayoutPreset4.BottomAnchor.IsUsed = false;
                            generalLayoutPreset4.HorizontalAnchor.IsUsed = false;
                            generalLayoutPreset4.VerticalAnchor.IsUsed = false;
                            generalLayoutPreset4.LeftAnchor.Offset = (double)0;
                            generalLayoutPreset4.RightAnchor.Offset = (double)0;
                            generalLayoutPreset4.TopAnchor.Offset = (double)0;

                            // The bounding box of the rotated watermark, computed in editor page
                            // units and then divided back into page fractions: |cos r|·w + |sin
                            // r|·h for the width and the mirrored form for the height. At rotation
                            // 0 it equals Width; at 90 degrees it becomes Height × PageHeight /
                            // PageWidth.
                            generalLayoutPreset4.BoundingWidth = ((Math.Abs(Math.Cos(generalLayoutPreset4.Rotation)) * generalLayoutPreset4.Width * LayoutEditor.LayoutEditorControl.PageWidth) + (Math.Abs(Math.Sin(generalLayoutPreset4.Rotation)) * generalLayoutPreset4.Height * LayoutEditor.LayoutEditorControl.PageHeight)) / LayoutEditor.LayoutEditorControl.PageWidth;
                            generalLayoutPreset4.BoundingHeight = ((Math.Abs(Math.Sin(generalLayoutPreset4.Rotation)) * generalLayoutPreset4.Width * LayoutEditor.LayoutEditorControl.PageWidth) + (Math.Abs(Math.Cos(generalLayoutPreset4.Rotation)) * generalLayoutPreset4.Height * LayoutEditor.LayoutEditorControl.PageHeight)) / LayoutEditor.LayoutEditorControl.PageHeight;

                            // The initial bounding size is the original size rescaled from form
                            // units to editor page units; the Temp fields start with the same
                            // values.
                            generalLayoutPreset4.TempInitialBoundingHeight = generalLayoutPreset4.InitialBoundingHeight = (generalLayoutPreset4.OriginalHeight * LayoutEditor.LayoutEditorControl.PageHeight) / generalLayoutPreset4.FormHeight;
                            generalLayoutPreset4.TempInitialBoundingWidth = generalLayoutPreset4.InitialBoundingWidth = (generalLayoutPreset4.OriginalWidth * LayoutEditor.LayoutEditorControl.PageWidth) / generalLayoutPreset4.FormWidth;

                            generalLayoutPreset4.XStretching = 1;
                            generalLayoutPreset4.YStretching = 1;
                            generalLayoutPreset4.AllowStretching = false;

                            generalLayoutPreset4.RotationXStretching = 1;
                            generalLayoutPreset4.RotationYStretching = 1;

                            // Image watermarks take stacking positions after any text watermarks
                            // of the same profile.
                            generalLayoutPreset4.ZIndex = zOrder;
                            zOrder += 5;

                            // The first visible image watermark creates the reference; later ones
                            // are appended.
                            if (defaultProfile.References.ContainsKey("image watermark") == false)
                                defaultProfile.AddReference("image watermark", imageWatermarkPreset);
                            else
                                defaultProfile.References["image watermark"].Add(imageWatermarkPreset);

                            imageWatermarkPreset.AddReference("layout", generalLayoutPreset4);

                            ServiceClient.Utils.WriteLog(ServiceClient.Utils.LogClient, Path.GetFileName(new System.Diagnostics.StackFrame(true).GetFileName()), new System.Diagnostics.StackFrame(true).GetFileLineNumber(), "INFO",
                                "ReadProfiles: after saving image watermark preset with name " + imageWatermarkPreset.Metadata.Name);
                        }
                    }

                    // The link border is attached to the link, and the link to the profile. The
                    // key strings used here are the ones the template merge after the reload
                    // compares against.
                    linkPreset.AddReference("border", borderPreset);
                    defaultProfile.AddReference("link", linkPreset);

                    // Each always-present component preset is linked under a fixed key.
                    defaultProfile.AddReference("viewer option", viewerOptionsPreset);
                    defaultProfile.AddReference("advanced option", advancedPreset);
                    defaultProfile.AddReference("content compression", contentCompressionPreset);
                    defaultProfile.AddReference("document info", documentInfoPreset);
                    defaultProfile.AddReference("image conversion", imageConversionPreset);
                    defaultProfile.AddReference("image downsampling", imageDownsamplingPreset);
                    defaultProfile.AddReference("save option", saveOptionsPreset);
                    defaultProfile.AddReference("security", securityPreset);
                    defaultProfile.AddReference("font", fontsPreset);
                    defaultProfile.AddReference("bookmark", bookmarkPreset);
                    defaultProfile.AddReference("content", contentPreset);

                    // Content, layout and border form a chain: the profile reaches the full-page
                    // layout only through the content preset.
                    contentPreset.AddReference("layout", generalLayoutPreset);
                    generalLayoutPreset.AddReference("border", generalBordersPreset);

                    // Optional post-save presets are linked and saved only when they were created.
                    // MAPI and SMTP exclude each other.
                    if (mapiPreset != null)
                    {
                        defaultProfile.AddReference("email mapi", mapiPreset);
                        NovaUtil.Instance.SavePreset(mapiPreset, true);
                    }

                    else
                        if (smtpPreset != null)
                    {
                        defaultProfile.AddReference("email smtp", smtpPreset);
                        NovaUtil.Instance.SavePreset(smtpPreset, true);
                    }

                    if (deleteActionPreset != null)
                    {
                        defaultProfile.AddReference("after save delete", deleteActionPreset);
                        NovaUtil.Instance.SavePreset(deleteActionPreset, true);
                    }

                    if (afterSaveActionPreset != null)
                    {
                        defaultProfile.AddReference("after save action", afterSaveActionPreset);
                        NovaUtil.Instance.SavePreset(afterSaveActionPreset, true);
                    }

                    // A merge preset also turns on EnableMerge in the profile.
                    if (mergePreset != null)
                    {
                        defaultProfile.AddReference("merge", mergePreset);
                        defaultProfile.EnableMerge = true;
                        NovaUtil.Instance.SavePreset(mergePreset, true);
                    }

                    ServiceClient.Utils.WriteLog(ServiceClient.Utils.LogClient, Path.GetFileName(new System.Diagnostics.StackFrame(true).GetFileName()), new System.Diagnostics.StackFrame(true).GetFileLineNumber(), "INFO",
                            "ReadProfiles: before saving all presets for profile " + profile.Key);

                    // The remaining component presets are saved here, each with false as the
                    // second argument; the profile itself is saved right after them.
                    NovaUtil.Instance.SavePreset(borderPreset, false);
                    NovaUtil.Instance.SavePreset(linkPreset, true);
                    NovaUtil.Instance.SavePreset(viewerOptionsPreset, false);
                    NovaUtil.Instance.SavePreset(advancedPreset, false);
                    NovaUtil.Instance.SavePreset(contentCompressionPreset, false);
                    NovaUtil.Instance.SavePreset(documentInfoPreset, false);
                    NovaUtil.Instance.SavePreset(imageConversionPreset, false);
                    NovaUtil.Instance.SavePreset(imageDownsamplingPreset, false);
                    NovaUtil.Instance.SavePreset(saveOptionsPreset, false);
                    NovaUtil.Instance.SavePreset(securityPreset, false);
                    NovaUtil.Instance.SavePreset(fontsPreset, false);
                    NovaUtil.Instance.SavePreset(bookmarkPreset, false);
                    NovaUtil.Instance.SavePreset(generalBordersPreset, false);

                    // The profile is saved with true as the second argument, after the component
                    // presets above.
                    NovaUtil.Instance.SavePreset(defaultProfile, true);

                    ServiceClient.Utils.WriteLog(ServiceClient.Utils.LogClient, Path.GetFileName(new System.Diagnostics.StackFrame(true).GetFileName()), new System.Diagnostics.StackFrame(true).GetFileLineNumber(), "INFO",
                            "ReadProfiles: before saving all presets and profile " + profile.Key);

                    // ExecutionIndex counter, restarted at 0 for each profile and advanced in a
                    // fixed order below.
                    int actionIndex = 0;

                    // The profile is reloaded by its Id, and the template references are added to
                    // this stored copy rather than to the in-memory object.
                    NovaPDFComponent.NovaProfileComponentNamespace.NovaProfilePreset defaultProfile2 = (NovaPDFComponent.NovaProfileComponentNamespace.NovaProfilePreset)NovaUtil.Instance.LoadPreset(defaultProfile.Id, false);

                    // For each reference kind in the template that the reloaded profile lacks,
                    // every preset listed under it is loaded with LoadPresetForImport and added.
                    // Kinds already present are kept as imported, with one exception for the OEM
                    // version.
                    foreach (var p in defaultPreset.References)
                    {
                        if ((defaultProfile2.References.ContainsKey(p.Key) == false) || ((p.Key == "after save action") && defaultProfile2.References.ContainsKey(p.Key) && App.IsOEMVersion == true))
                        {
                            // In the OEM version, an imported after-save action is removed first,
                            // so the template's after-save actions take its place.
                            if ((p.Key == "after save action") && defaultProfile2.References.ContainsKey(p.Key) && App.IsOEMVersion == true)
                                defaultProfile2.References.Remove("after save action");

                            foreach (var r in p.Value)
                            {
                                var preset2 = NovaUtil.Instance.LoadPresetForImport(r.Id, null, true);
                                defaultProfile2.AddReference(p.Key, preset2);
                            }
                        }
                    }

                    // Execution order: generate PDF first, then open viewer and the after-save
                    // action, then every MAPI, SMTP and delete preset. A profile with generate
                    // PDF, open viewer, one SMTP email and a delete gets indexes 0, 1, 2 and 3.
                    // Only the first preset of each of the first three kinds is numbered.
                    if (defaultProfile2.References.ContainsKey("generate PDF"))
                    {
                        ((defaultProfile2.References["generate PDF"][0].References["action"][0] as NovaPDFComponent.ActionComponentNamespace.ActionPreset)).ExecutionIndex = actionIndex++;
                    }

                    if (defaultProfile2.References.ContainsKey("open viewer"))
                    {
                        // The open viewer action stays on only when the default viewer was chosen
                        // on import.
                        if (openViewerCheck == false)
                            ((defaultProfile2.References["open viewer"][0].References["action"][0] as NovaPDFComponent.ActionComponentNamespace.ActionPreset)).Execute = false;

                        ((defaultProfile2.References["open viewer"][0].References["action"][0] as NovaPDFComponent.ActionComponentNamespace.ActionPreset)).ExecutionIndex = actionIndex++;
                    }

                    if (defaultProfile2.References.ContainsKey("after save action"))
                    {
                        // An after-save action with no references at all gets a new action preset
                        // from CreateNewContextualPreset. It takes the parent's name, Metadata,
                        // privacy and creator and cancels on failure, so the index line below can
                        // find References["action"][0].
                        if (defaultProfile2.References["after save action"][0].References.Count == 0)
                        {
                            NovaPDFComponent.ActionComponentNamespace.ActionPreset actionPreset = (NovaPDFComponent.ActionComponentNamespace.ActionPreset)NovaUtil.CreateNewContextualPreset("profile/generate PDF/action");
                            actionPreset.ActionName = defaultProfile2.References["after save action"][0].Metadata.Name;
                            actionPreset.Metadata = defaultProfile2.References["after save action"][0].Metadata;
                            actionPreset.FailAction = NovaPDFComponent.ActionComponentNamespace.FailActionType.Cancel;
                            actionPreset.IsDefault = false;
                            actionPreset.IsTemporary = true;
                            actionPreset.IsPrivate = defaultProfile2.References["after save action"][0].IsPrivate;
                            actionPreset.Creator = defaultProfile2.References["after save action"][0].Creator;
                            actionPreset.Id = Guid.NewGuid();

                            defaultProfile2.References["after save action"][0].AddReference("action", actionPreset);
                        }

                        ((defaultProfile2.References["after save action"][0].References["action"][0] as NovaPDFComponent.ActionComponentNamespace.ActionPreset)).ExecutionIndex = actionIndex++;
                    }

                    // Every MAPI, SMTP and delete preset in the reloaded lists is numbered,
                    // including ones copied from the template.
                    if (defaultProfile2.References.ContainsKey("email mapi"))
                    {
                        foreach (NovaPDFComponent.EmailMapiComponentNamespace.EmailMapiPreset preset in defaultProfile2.References["email mapi"])
                        {
                            ((preset.References["action"][0] as NovaPDFComponent.ActionComponentNamespace.ActionPreset)).ExecutionIndex = actionIndex++;
                        }
                    }

                    if (defaultProfile2.References.ContainsKey("email smtp"))
                    {
                        foreach (NovaPDFComponent.EmailSmtpComponentNamespace.EmailSmtpPreset preset in defaultProfile2.References["email smtp"])
                        {
                            ((preset.References["action"][0] as NovaPDFComponent.ActionComponentNamespace.ActionPreset)).ExecutionIndex = actionIndex++;
                        }
                    }

                    if (defaultProfile2.References.ContainsKey("after save delete"))
                    {
                        foreach (NovaPDFComponent.AfterSaveDeleteComponentNamespace.AfterSaveDeletePreset preset in defaultProfile2.References["after save delete"])
                        {
                            ((preset.References["action"][0] as NovaPDFComponent.ActionComponentNamespace.ActionPreset)).ExecutionIndex = actionIndex++;
                        }
                    }

                    // The completed profile is stored through SavePresetOldDateTime with
                    // DateTime.MinValue and two null arguments; this is the last write for the
                    // profile.
                    NovaUtil.Instance.SavePresetOldDateTime(defaultProfile2, null, null, true, DateTime.MinValue);
                }
            }
            catch (System.Exception exc)
            {
                // Only the exception message is logged and nothing is rethrown, so the caller gets
                // no sign that later profiles were skipped.
                ServiceClient.Utils.WriteLog(ServiceClient.Utils.LogClient, Path.GetFileName(new System.Diagnostics.StackFrame(true).GetFileName()), new System.Diagnostics.StackFrame(true).GetFileLineNumber(), "ERROR",
                    "ReadProfiles: Error - " + exc.Message);
            }
        }
    }
}
