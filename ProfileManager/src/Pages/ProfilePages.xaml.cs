/*
 * Code-behind for the tabbed profile editor. It creates one root profile component, binds the
 * settings panels of the General, Document, Fonts, Graphics, Bookmarks, Security and Other
 * sub-pages to it, and acts as the data source that the layout editor and actions page call back
 * into for presets, restrictions, printer, OEMID, path and edition details. The constructor picks
 * edition-specific tab headers and hands this page to the layout editor and actions page.
 * InitComponents records the section-to-group map and wires the root component's events,
 * DelayedLink adds the save-options and fonts child components to the same refresh handler, and
 * ApplyComponent sets the data contexts. RootComponent_Refresh keeps PDFARGBView consistent with
 * PDF version, security and font embedding by asking the user, and it uses the IsAppChanging flag
 * to ignore the refreshes its own corrections raise.
 */
using ProfileManager.Groups;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using WAFramework;
using LayoutEditor;
using NovaPDFUtils;
using NovaPDFUtils.NovaCustomControls;
using Path = System.IO.Path;
using NovaPDFComponent.NovaProfileComponentNamespace;
using Encoding = System.Text.Encoding;
using NovaPDFComponent.SaveOptionsComponentNamespace;
using NovaPDFComponent.FontsComponentNamespace;
using CTLUtil;
using System.Configuration;
using System.IO;


namespace ProfileManager.Pages
{
    public partial class ProfilePages : NovaWork, ILayoutEditorData, ProfileManager.IAfterSaveActionsData
    {
        #region Variables

        /// <summary>
        /// Written by SetHeaders from the license key and read by GetEdition. It is static, so the
        /// license check of the most recently constructed page applies to every instance.
        /// </summary>
        public static NovaUtil.EditionType edition;

        #endregion

        #region Constructor

        public ProfilePages()
        {
            // Must run first, because it creates the named elements (Layout, Actions,
            // LayoutEditor, ActionsPage) that SetHeaders and the wiring below dereference.
            InitializeComponent();
            SetHeaders();
            // Each log call builds a StackFrame with file information to record the source file
            // name and line. These resolve only when debug symbols are present; otherwise the file
            // name passed on is null.
            ServiceClient.Utils.WriteLog(ServiceClient.Utils.LogClient, Path.GetFileName(new System.Diagnostics.StackFrame(true).GetFileName()), new System.Diagnostics.StackFrame(true).GetFileLineNumber(), "TRACE", "ProfilePages: setting layout editor data");
            // This check only logs. The assignment below runs either way, and a null editor then
            // fails inside the try block and is logged there.
            if (LayoutEditor == null)
            {
                ServiceClient.Utils.WriteLog(ServiceClient.Utils.LogClient, Path.GetFileName(new System.Diagnostics.StackFrame(true).GetFileName()), new System.Diagnostics.StackFrame(true).GetFileLineNumber(), "TRACE", "ProfilePages: layout editor is null");
            }
            else
            {
                ServiceClient.Utils.WriteLog(ServiceClient.Utils.LogClient, Path.GetFileName(new System.Diagnostics.StackFrame(true).GetFileName()), new System.Diagnostics.StackFrame(true).GetFileLineNumber(), "TRACE", "ProfilePages: layout editor is NOT null");
            }
            try
            { 
                LayoutEditor.LayoutEditorData = this;
                // Convert.ToInt32 on a missing setting (null) yields 0. Non-numeric text throws
                // FormatException, which is caught below after LayoutEditorData has already been
                // assigned.
                LayoutEditor.MaxActionCount = Convert.ToInt32(System.Configuration.ConfigurationManager.AppSettings["MaxActionsCount"]);
                ServiceClient.Utils.WriteLog(ServiceClient.Utils.LogClient, Path.GetFileName(new System.Diagnostics.StackFrame(true).GetFileName()), new System.Diagnostics.StackFrame(true).GetFileLineNumber(), "TRACE", "ProfilePages: after setting layout editor data");
            }
            catch (Exception exc)
            {
                ServiceClient.Utils.WriteLog(ServiceClient.Utils.LogClient, Path.GetFileName(new System.Diagnostics.StackFrame(true).GetFileName()), new System.Diagnostics.StackFrame(true).GetFileLineNumber(), "TRACE", "RegisterComponentToGlobal: error - " + exc.Message); 
            }

            // A separate try block means a failure while wiring the layout editor does not stop
            // the actions page from getting its data source.
            try
            {
                ActionsPage.ActionsData = this;
                ServiceClient.Utils.WriteLog(ServiceClient.Utils.LogClient, Path.GetFileName(new System.Diagnostics.StackFrame(true).GetFileName()), new System.Diagnostics.StackFrame(true).GetFileLineNumber(), "TRACE", "ProfilePages: after setting actions data");
            }
            catch (Exception exc)
            {
                ServiceClient.Utils.WriteLog(ServiceClient.Utils.LogClient, Path.GetFileName(new System.Diagnostics.StackFrame(true).GetFileName()), new System.Diagnostics.StackFrame(true).GetFileLineNumber(), "TRACE", "ProfilePages: error setting action data - " + exc.Message);
            }
        }

        public void SetHeaders()
        {
            // Reads the "KEN" value for App.OEMID from the license file. In remote mode it looks
            // under App.FilesPath; locally it passes null. The comparisons below are exact and
            // case-sensitive.
            string edLite = Ops.UtilOps.GetKey(App.OEMID, "KEN", Ops.FileType.LICENSE, App.Remote ? App.FilesPath : null, false);
            if(edLite == "Lite")
            {
               Layout.Header = App._resources["LayoutLite"].ToString();
               Actions.Header = App._resources["ActionsLiteHeader"].ToString();
               edition = NovaUtil.EditionType.LITE;
               return;
            }
            // Standard reuses the Lite actions header and differs from Lite only in the layout
            // header and the edition value.
            if(edLite == "Standard")
            {
                Layout.Header = App._resources["LayoutStandard"].ToString();
                Actions.Header = App._resources["ActionsLiteHeader"].ToString();
                edition = NovaUtil.EditionType.STANDARD;
                return;
            }

            // Any value other than "Lite" or "Standard", including null, falls through to the
            // professional headers and edition.
            Layout.Header = App._resources["LayoutProfessional"].ToString();
            Actions.Header = App._resources["ActionsProfessionalHeader"].ToString();
            edition = NovaUtil.EditionType.PROFESSIONAL;

        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Register a component on this page to the global information delegate
        /// </summary>
        /// <param name="component">the component</param>
        public void RegisterComponentToGlobal(Component component)
        {
            // A null component is only logged here. Creating the delegate from it below throws,
            // and that exception is caught and logged.
            if (component == null)
            {
                ServiceClient.Utils.WriteLog(ServiceClient.Utils.LogClient, Path.GetFileName(new System.Diagnostics.StackFrame(true).GetFileName()), new System.Diagnostics.StackFrame(true).GetFileLineNumber(), "TRACE", "RegisterComponentToGlobal: component to register is null - ");
            }
            else
            {
                ServiceClient.Utils.WriteLog(ServiceClient.Utils.LogClient, Path.GetFileName(new System.Diagnostics.StackFrame(true).GetFileName()), new System.Diagnostics.StackFrame(true).GetFileLineNumber(), "TRACE", "RegisterComponentToGlobal: component to register is NOT null - ");
            }
            try
            {
               // OnValuesUpdated is called right after subscribing so the update it signals also
               // reaches the new handler. Calling this method twice for the same component
               // subscribes it twice.
               WafGlobalInformation.Instance.ValuesUpdated += component.GlobalInformationUpdated;
               WafGlobalInformation.Instance.OnValuesUpdated();
            }
            catch (Exception exc)
            {
                ServiceClient.Utils.WriteLog(ServiceClient.Utils.LogClient, Path.GetFileName(new System.Diagnostics.StackFrame(true).GetFileName()), new System.Diagnostics.StackFrame(true).GetFileLineNumber(), "TRACE", "RegisterComponentToGlobal: error is - " + exc.Message);
            }
        }

        /// <summary>
        /// Gets the current profile from the current selected printer
        /// </summary>
        /// <returns>a preset with all available information</returns>
        public Preset GetCurrentProfile()
        {
            // RootComponent is created in InitComponents, so callers get null if that has not run.
            if (RootComponent == null)
            {
                ServiceClient.Utils.WriteLog(ServiceClient.Utils.LogClient, Path.GetFileName(new System.Diagnostics.StackFrame(true).GetFileName()), new System.Diagnostics.StackFrame(true).GetFileLineNumber(), "TRACE", "GetCurrentProfile: null root component");
                return null;
            }
            // A null preset is only logged and then returned as is, so callers must handle null
            // from both checks.
            if (RootComponent.CurrentPreset == null)
            {
                ServiceClient.Utils.WriteLog(ServiceClient.Utils.LogClient, Path.GetFileName(new System.Diagnostics.StackFrame(true).GetFileName()), new System.Diagnostics.StackFrame(true).GetFileLineNumber(), "TRACE", "GetCurrentProfile: null current preset of root component is null");
            }
            return RootComponent.CurrentPreset;
        }

        /// <summary>
        /// Get available profiles for a given component by its component GUID
        /// </summary>
        /// <param name="guid">the GUID of the component whose profiles we request</param>
        public Collection<Preset> GetPresetsForComponent(Guid guid)
        {
            // Each call returns a fresh collection, owned by the caller and filled in place by
            // RefreshPresetCollection.
            Collection<Preset> presetsCollection = new Collection<Preset>();
            NovaUtil.RefreshPresetCollection(presetsCollection, guid, false);
            return presetsCollection;
        }

        public void SendObjectRequest(Guid component, Preset preset, bool createNew, string semanticPath)
        {
            ServiceClient.Utils.WriteLog(ServiceClient.Utils.LogClient, Path.GetFileName(new System.Diagnostics.StackFrame(true).GetFileName()), new System.Diagnostics.StackFrame(true).GetFileLineNumber(), "TRACE", "SendObjectRequest: start");
            // Forwards the request to the shared state machine. There is no try block, so an
            // exception from Manage reaches the caller and the "end" entry is never logged.
            NovaStateMachine.Instance.Manage(component, preset, createNew, semanticPath);
            ServiceClient.Utils.WriteLog(ServiceClient.Utils.LogClient, Path.GetFileName(new System.Diagnostics.StackFrame(true).GetFileName()), new System.Diagnostics.StackFrame(true).GetFileLineNumber(), "TRACE", "SendObjectRequest: end");
        }

        public Preset RequestNewContextualPreset(string semanticPath)
        {
            // Delegates creation to NovaUtil; this page adds nothing to the returned preset.
            return NovaUtil.CreateNewContextualPreset(semanticPath);
        }

        public Preset LoadPresetById(Guid id)
        {
            return NovaUtil.Instance.LoadPreset(id, false);
        }

        public Dictionary<string, AtomBehavior> GetRestrictions(string semanticPath)
        {

            // Turns each content node of the semantic node into behavior flags keyed by node name.
            // For example, a node with Disabled true, Hidden false and Collapsible true becomes
            // IsAvailable false, IsVisible true, IsCollapsable true. Two nodes with the same Name
            // make Dictionary.Add throw ArgumentException.
            ContentType semanticNode = NovaUtil.Instance.GetSemanticNode(semanticPath);
            Dictionary<string, AtomBehavior> restrictionsForSemanticNode = new Dictionary<string, AtomBehavior>();
            foreach (var contentNode in semanticNode.ContentNode)
            {
                AtomBehavior atomRestrictios = new AtomBehavior();
                atomRestrictios.IsAvailable = !contentNode.Disabled;
                atomRestrictios.IsCollapsable = contentNode.Collapsible;
                atomRestrictios.IsVisible = !contentNode.Hidden;
                restrictionsForSemanticNode.Add(contentNode.Name, atomRestrictios);
            }
            return restrictionsForSemanticNode;
        }

        public string GetPrinterName()
        {
            return App.PrinterName;
        }

        public string GetOEMID()
        {
            return App.OEMID;
        }

        public string GetFilesPath()
        {
            return App.FilesPath;
        }

        public NovaUtil.EditionType GetEdition()
        {
            // Returns the static value that SetHeaders chose from the license key.
            return edition;
        }

        public NovaUtil.LocationType GetServiceLocation()
        {
            // App.Remote alone decides the location: true gives REMOTE, false gives LOCAL.
            return App.Remote ? NovaUtil.LocationType.REMOTE : NovaUtil.LocationType.LOCAL;
        }

        public Dictionary<string, SubGroupData> GetChildrenData()
        {
            // Returns the live dictionary rather than a copy, so a caller's changes affect this
            // page; its entries come from InitComponents.
            return _childrenData;
        }

        public void SetPredefinedSelectedValue(string value)
        {
            MainWindow.PredefinedSelectedValue = value;
        }

        public void SetUserInteractionValue(bool isUserInteraction)
        {
            // The flag is stored inverted: true (user interaction) sets IsAppLoading to false.
            MainWindow.IsAppLoading = !isUserInteraction;
        }

        #endregion

        #region NovaWork Overrides

        /// <summary>
        /// Set rules and values for every component in the page
        /// </summary>
        /// <param name="enableManagement">true if you want to manage predefined profiles</param>
        public override void InitComponents(bool enableManagement)
        {
            // While this is true, RootComponent_Refresh returns at once, so refresh events raised
            // while the components are built and wired trigger no prompts or corrections. It is
            // cleared at the end of the method.
            IsAppChanging = true;
            // Maps each section key to its group class, host panel name and localized title. Each
            // of the fourteen panel names is registered by name further down. Dictionary.Add
            // throws ArgumentException on an existing key, so this runs only once per instance.
            _childrenData.Add("link", new SubGroupData() { GroupType = typeof(LinksGroup), StackPanelName = "LinksPanel", GroupName = App._resources["LinkName"].ToString(), HideSecondGroupHeader = true });
            _childrenData.Add("viewer option", new SubGroupData() { GroupType = typeof(ViewerOptionsGroup), StackPanelName = "ViewerOptionsPanel", GroupName = App._resources["ViewerOptionName"].ToString(), HideSecondGroupHeader = true });
            _childrenData.Add("advanced option", new SubGroupData() { GroupType = typeof(AdvancedOptionsGroup), StackPanelName = "AdvancedOptionsPanel", GroupName = App._resources["AdvancedOptionName"].ToString(), HideSecondGroupHeader = true });
            _childrenData.Add("content compression", new SubGroupData() { GroupType = typeof(ContentCompressionGroup), StackPanelName = "ContentCompressionPanel", GroupName = App._resources["ContentCompressionName"].ToString(), HideSecondGroupHeader = true });
            _childrenData.Add("document info", new SubGroupData() { GroupType = typeof(DocumentInfoGroup), StackPanelName = "DocumentInfoPanel", GroupName = App._resources["DocumentInfoName"].ToString(), HideSecondGroupHeader = true });
            _childrenData.Add("metadata", new SubGroupData() { GroupType = typeof(MetadataGroup), StackPanelName = "MetadataPanel", GroupName = App._resources["MetadataName"].ToString(), HideSecondGroupHeader = true });
            _childrenData.Add("copyright", new SubGroupData() { GroupType = typeof(DocumentRightsGroup), StackPanelName = "DocumentRightsPanel", GroupName = App._resources["DocumentRightsName"].ToString(), HideSecondGroupHeader = true });
            _childrenData.Add("image conversion", new SubGroupData() { GroupType = typeof(ImageConversionGroup), StackPanelName = "ImageConversionPanel", GroupName = App._resources["ImageConversionName"].ToString(), HideSecondGroupHeader = true });
            _childrenData.Add("image downsampling", new SubGroupData() { GroupType = typeof(ImageDownsamplingGroup), StackPanelName = "ImageDownsamplingPanel", GroupName = App._resources["ImageDownsamplingName"].ToString(), HideSecondGroupHeader = true });
            _childrenData.Add("save option", new SubGroupData() { GroupType = typeof(SaveOptionsGroup), StackPanelName = "SaveOptionsPanel", GroupName = App._resources["SaveOptionsName"].ToString(), HideSecondGroupHeader = true });
            _childrenData.Add("merge", new SubGroupData() { GroupType = typeof(MergeGroup), StackPanelName = "MergePanel", GroupName = App._resources["MergeName"].ToString(), HideSecondGroupHeader = true });
            _childrenData.Add("security", new SubGroupData() { GroupType = typeof(SecurityGroup), StackPanelName = "SecurityPanel", GroupName = App._resources["SecurityName"].ToString(), HideSecondGroupHeader = true });
            _childrenData.Add("font", new SubGroupData() { GroupType = typeof(FontsGroup), StackPanelName = "FontsPanel", GroupName = App._resources["FontsName"].ToString(), HideSecondGroupHeader = true });
            _childrenData.Add("bookmark", new SubGroupData() { GroupType = typeof(BookmarksGroup), StackPanelName = "BookmarksPanel", GroupName = App._resources["BookmarksName"].ToString(), HideSecondGroupHeader = true });

            // one level of depth for predefined sections
            _localPanelName = "ProfileLocalPanel"; 
            // Create the component information. Create the component model
            RootComponent = new NovaProfileComponent();
            // Initialize child components
            RootComponent.InitView();

            // Register events to child components
            RootComponent.PreModifyEvent += PreModifyHandler;
            // PostModifyValue is attached only to the root component; the layout editor and
            // actions page share only the pre-modify handler.
            RootComponent.PostModifyEvent += PostModifyValue;
            // The layout editor and actions page use the same PreModifyHandler as the root
            // component, so edits from all three go through one pre-modify check.
            LayoutEditor.PreModifyHandler += PreModifyHandler;
            ActionsPage.PreModifyHandler += PreModifyHandler;
            // The root component's refresh events, and (after DelayedLink) those of the
            // save-options and fonts components, all go to RootComponent_Refresh.
            RootComponent.ChangedValueEvent += ChangedValueHandler;
            RootComponent.Refresh += RootComponent_Refresh;

            // Register the root components to WafGlobalInformation
            WafGlobalInformation.Instance.ValuesUpdated += RootComponent.GlobalInformationUpdated;

            // Register panels for later use

            // General
            RegisterName(GeneralPage.ProfileLocalPanel.Name, GeneralPage.ProfileLocalPanel);
            // RegisterName adds each panel to this page's WPF name scope under its own Name, so it
            // can be looked up by that string later. The list covers ProfileLocalPanel, every
            // panel named in _childrenData, and the actions panels.
            RegisterName(GeneralPage.SaveOptionsPanel.Name, GeneralPage.SaveOptionsPanel);
            RegisterName(GeneralPage.MergePanel.Name, GeneralPage.MergePanel);

            // Document
            RegisterName(DocumentPage.DocumentInfoPanel.Name, DocumentPage.DocumentInfoPanel);
            RegisterName(DocumentPage.MetadataPanel.Name, DocumentPage.MetadataPanel);
            RegisterName(DocumentPage.DocumentRightsPanel.Name, DocumentPage.DocumentRightsPanel);
            RegisterName(DocumentPage.ViewerOptionsPanel.Name, DocumentPage.ViewerOptionsPanel);

            // Fonts
            RegisterName(FontsPage.FontsPanel.Name, FontsPage.FontsPanel);

            // Graphics
            RegisterName(GraphicsPage.ContentCompressionPanel.Name, GraphicsPage.ContentCompressionPanel);
            RegisterName(GraphicsPage.ImageConversionPanel.Name, GraphicsPage.ImageConversionPanel);
            RegisterName(GraphicsPage.ImageDownsamplingPanel.Name, GraphicsPage.ImageDownsamplingPanel);

            // Bookmarks
            RegisterName(BookmarksPage.BookmarksPanel.Name, BookmarksPage.BookmarksPanel);

            // Security
            RegisterName(SecurityPage.SecurityPanel.Name, SecurityPage.SecurityPanel);

            // Other
            RegisterName(OtherPage.LinksPanel.Name, OtherPage.LinksPanel);
            RegisterName(OtherPage.AdvancedOptionsPanel.Name, OtherPage.AdvancedOptionsPanel);

            // Actions
            RegisterName(ActionsPage.OpenViewerPanel.Name, ActionsPage.OpenViewerPanel);
            // The actions panels are registered in pairs, a settings panel and an action panel for
            // each kind: viewer, run, copy, delete, MAPI, SMTP, FTP and SFTP.
            RegisterName(ActionsPage.AfterSaveRunPanel.Name, ActionsPage.AfterSaveRunPanel);
            RegisterName(ActionsPage.AfterSaveCopyPanel.Name, ActionsPage.AfterSaveCopyPanel);
            RegisterName(ActionsPage.AfterSaveDeletePanel.Name, ActionsPage.AfterSaveDeletePanel);
            RegisterName(ActionsPage.EmailMAPIPanel.Name, ActionsPage.EmailMAPIPanel);
            RegisterName(ActionsPage.EmailSMTPPanel.Name, ActionsPage.EmailSMTPPanel);
            RegisterName(ActionsPage.FTPPanel.Name, ActionsPage.FTPPanel);
            RegisterName(ActionsPage.SFTPPanel.Name, ActionsPage.SFTPPanel);
            RegisterName(ActionsPage.OpenViewerActionPanel.Name, ActionsPage.OpenViewerActionPanel);
            RegisterName(ActionsPage.AfterSaveRunActionPanel.Name, ActionsPage.AfterSaveRunActionPanel);
            RegisterName(ActionsPage.AfterSaveCopyActionPanel.Name, ActionsPage.AfterSaveCopyActionPanel);
            RegisterName(ActionsPage.AfterSaveDeleteActionPanel.Name, ActionsPage.AfterSaveDeleteActionPanel);
            RegisterName(ActionsPage.EmailMAPIActionPanel.Name, ActionsPage.EmailMAPIActionPanel);
            RegisterName(ActionsPage.EmailSMTPActionPanel.Name, ActionsPage.EmailSMTPActionPanel);
            RegisterName(ActionsPage.FTPActionPanel.Name, ActionsPage.FTPActionPanel);
            RegisterName(ActionsPage.SFTPActionPanel.Name, ActionsPage.SFTPActionPanel);

            // Cleared only after all wiring is done, so refreshes become active again from here
            // on.
            IsAppChanging = false;
        }

        private void RootComponent_Refresh(object sender, string info)
        {
            // Set around every programmatic change made below, so each correction does not reenter
            // this handler and prompt again.
            if (IsAppChanging == true)
            {
                return;
            }

            // The branches form one else-if chain, and only the first matching one runs. This
            // branch applies only outside the OEM version; for an OEM build the same event matches
            // none of the later branches and nothing happens.
            if (sender is NovaProfileComponent && info == "PresetPrivateView" && App.IsOEMVersion == false)
            {
                // Assumes the save options panel already holds a NovaWork whose RootComponent is a
                // SaveOptionsComponent.
                SaveOptionsComponent soc = ((GeneralPage.SaveOptionsPanel.Children[0] as NovaWork).RootComponent as SaveOptionsComponent);
                // Prompts only when the private view has just been switched off and the save
                // options component has PromptSaveBasicView set.
                if ((sender as NovaProfileComponent).PresetPrivateView == false && soc.PromptSaveBasicView == true)
                {
                    MessageBoxWindow msg = new MessageBoxWindow(MessageBoxWindow.MessageType.YesNoCancel, MessageBoxWindow.BoxType.WarningBox);
                    msg.MessageCaption = (string)App._resources["MainWindowTitle"];
                    msg.MessageText = (string)App._resources["AskSaveOptions"];

                    // The dialog is owned by and centered on the window stored under "MainWindow"
                    // in the component's global values, and it takes that window's icon.
                    msg.Owner = ((sender as NovaProfileComponent).GlobalValues["MainWindow"] as System.Windows.Window);
                    msg.Icon = ((sender as NovaProfileComponent).GlobalValues["MainWindow"] as System.Windows.Window).Icon;
                    msg.WindowStartupLocation = WindowStartupLocation.CenterOwner;

                    msg.ShowDialog();
                    // Only a NO answer acts, by setting PromptSaveOsView; YES and CANCEL leave
                    // both settings unchanged. This assignment is not wrapped in IsAppChanging.
                    if (msg.Result == MessageBoxWindow.ActualResult.NO)
                    {
                        soc.PromptSaveOsView = true;
                    }
                }
            }
            else
            if (sender is NovaProfileComponent && info == "PDFARGBView" && (sender as NovaProfileComponent).PDFARGBView == true)
            {
                // Reached when PDFARGBView has just been switched on. The fonts component is taken
                // from the fonts panel's first child, which must already be a NovaWork holding a
                // FontsComponent.
                FontsComponent fontsComponent = ((FontsPage.FontsPanel.Children[0] as NovaWork).RootComponent as FontsComponent);

                // Asks only if something conflicts: the version list index is not 1, security is
                // on, or embedding of all used fonts is off. For example, with index 0, security
                // on and embedding on, the question is shown; YES then turns security off and
                // selects entry 1, leaving fonts untouched.
                if ((sender as NovaProfileComponent).PDFVersionView.Index != 1 || (sender as NovaProfileComponent).EnableSecurityView || fontsComponent.EmbedAllUsedFontsView == false)
                {
                    MessageBoxWindow msg = new MessageBoxWindow(MessageBoxWindow.MessageType.YesNo, MessageBoxWindow.BoxType.WarningBox);
                    msg.MessageCaption = (string)App._resources["MainWindowTitle"];
                    msg.MessageText = ((string)App._resources["PDFVersionQuestion"]);

                    msg.Owner = ((sender as NovaProfileComponent).GlobalValues["MainWindow"] as System.Windows.Window);
                    msg.Icon = ((sender as NovaProfileComponent).GlobalValues["MainWindow"] as System.Windows.Window).Icon;
                    msg.WindowStartupLocation = WindowStartupLocation.CenterOwner;

                    msg.ShowDialog();
                    // YES keeps PDFARGBView and corrects only the conflicting settings, each
                    // inside IsAppChanging so the change raises no further prompt.
                    if (msg.Result == MessageBoxWindow.ActualResult.YES)
                    {
                        if ((sender as NovaProfileComponent).EnableSecurityView == true)
                        {
                            IsAppChanging = true;
                            (sender as NovaProfileComponent).EnableSecurityView = false;
                            IsAppChanging = false;
                        }

                        // Selecting entry 1 of the version list is what makes the Index test above
                        // pass on the next check.
                        if ((sender as NovaProfileComponent).PDFVersionView.Index != 1)
                        {
                            IsAppChanging = true;
                            (sender as NovaProfileComponent).PDFVersionView = (sender as NovaProfileComponent).PDFVersionListView[1];
                            IsAppChanging = false;
                        }

                        if (fontsComponent.EmbedAllUsedFontsView == false)
                        {
                            IsAppChanging = true;
                            fontsComponent.EmbedAllUsedFontsView = true;
                            IsAppChanging = false;
                        }
                    }
                    else
                    {
                        // Declining reverts PDFARGBView, leaving version, security and fonts as
                        // the user set them.
                        IsAppChanging = true;
                        (sender as NovaProfileComponent).PDFARGBView = false;
                        IsAppChanging = false;
                    }
                }
            }
            else
            if (sender is NovaProfileComponent && info == "EnableSecurityView" && (sender as NovaProfileComponent).EnableSecurityView == true && (sender as NovaProfileComponent).PDFARGBView == true)
            {
                // Reached when security has just been enabled while PDFARGBView is on; the two
                // cannot both stay on.
                if ((sender as NovaProfileComponent).PDFARGBView == true && (sender as NovaProfileComponent).EnableSecurityView == true)
                {
                    MessageBoxWindow msg = new MessageBoxWindow(MessageBoxWindow.MessageType.YesNo, MessageBoxWindow.BoxType.WarningBox);
                    msg.MessageCaption = (string)App._resources["MainWindowTitle"];
                    msg.MessageText = ((string)App._resources["SecurityEnableQuestion"]);

                    msg.Owner = ((sender as NovaProfileComponent).GlobalValues["MainWindow"] as System.Windows.Window);
                    msg.Icon = ((sender as NovaProfileComponent).GlobalValues["MainWindow"] as System.Windows.Window).Icon;
                    msg.WindowStartupLocation = WindowStartupLocation.CenterOwner;

                    msg.ShowDialog();
                    // YES keeps security and drops PDFARGBView; NO undoes the security change.
                    if (msg.Result == MessageBoxWindow.ActualResult.YES)
                    {
                        IsAppChanging = true;
                        (sender as NovaProfileComponent).PDFARGBView = false;
                        IsAppChanging = false;
                    }
                    else
                    {
                        IsAppChanging = true;
                        (sender as NovaProfileComponent).EnableSecurityView = false;
                        IsAppChanging = false;
                    }
                }
            }
            else
            if (sender is FontsComponent && info == "EmbedAllUsedFontsView" && (sender as FontsComponent).EmbedAllUsedFontsView == false)
            {
                // Here the sender is the fonts component, so the PDFARGBView state, owner window
                // and icon are read from RootComponent instead.
                if ((RootComponent as NovaProfileComponent).PDFARGBView == true)
                {
                    MessageBoxWindow msg = new MessageBoxWindow(MessageBoxWindow.MessageType.YesNo, MessageBoxWindow.BoxType.WarningBox);
                    msg.MessageCaption = (string)App._resources["MainWindowTitle"];
                    msg.MessageText = (string)App._resources["FontsDisableQuestion"];

                    msg.Owner = ((RootComponent as NovaProfileComponent).GlobalValues["MainWindow"] as System.Windows.Window);
                    msg.Icon = ((RootComponent as NovaProfileComponent).GlobalValues["MainWindow"] as System.Windows.Window).Icon;
                    msg.WindowStartupLocation = WindowStartupLocation.CenterOwner;

                    msg.ShowDialog();
                    // YES drops PDFARGBView to allow the font change; NO turns embedding of all
                    // used fonts back on.
                    if (msg.Result == MessageBoxWindow.ActualResult.YES)
                    {
                        IsAppChanging = true;
                        (RootComponent as NovaProfileComponent).PDFARGBView = false;
                        IsAppChanging = false;
                    }
                    else
                    {
                        IsAppChanging = true;
                        (sender as FontsComponent).EmbedAllUsedFontsView = true;
                        IsAppChanging = false;
                    }
                }
            }
            else
            if (sender is SaveOptionsComponent && info.StartsWith("LocationView") && (sender as SaveOptionsComponent).LocationView.Index == 1 && SaveOptionsComponent.changeBack == false)
            {
                // Runs when a save-options refresh whose info starts with "LocationView" leaves
                // the location list at index 1 while the static SaveOptionsComponent.changeBack
                // flag is false. Because of StartsWith, any info string with that prefix
                // qualifies.
                ProfileManager.Pages.ActionsPage.UpdateReferences.UpdateActionsReferences();
            }
        }


        public override void DelayedLink()
        {
            // The base linking runs first, then the two child components are hooked up. The first
            // child of each panel must by now be a NovaWork with its RootComponent set.
            base.DelayedLink();

            // Attach event from child components to root component
            NovaWork saveOptions = GeneralPage.SaveOptionsPanel.Children[0] as NovaWork;
            Component saveOptionsComponent = saveOptions.RootComponent;
            // Both child components feed the same handler, which tells them apart by sender type.
            // Without these subscriptions the fonts and save-options branches of
            // RootComponent_Refresh never run.
            saveOptionsComponent.Refresh += RootComponent_Refresh;

            NovaWork FontsPanel = FontsPage.FontsPanel.Children[0] as NovaWork;
            Component fontsComponent = FontsPanel.RootComponent;
            fontsComponent.Refresh += RootComponent_Refresh;
        }

        private void saveOptionsComponent_Refresh(object sender, string info)
        {
        }

        /// <summary>
        /// Attach every component on this page to the RootComponent
        /// </summary>
        public override void ApplyComponent()
        {
            base.ApplyComponent();

            // Each panel and its enable or show atom gets RootComponent as DataContext, so their
            // bindings all resolve against the one root component rather than separate objects.
            GeneralPage.SaveOptionsPanel.DataContext = RootComponent;
            GeneralPage.EnableMergeAtom.DataContext = RootComponent;
            GeneralPage.ShowMergeDlgAtom.DataContext = RootComponent;
            GeneralPage.MergePanel.DataContext = RootComponent;

            DocumentPage.EnableDocumentInfoAtom.DataContext = RootComponent;
            DocumentPage.DocumentInfoPanel.DataContext = RootComponent;
            DocumentPage.AddCustomPropertiesAtom.DataContext = RootComponent;
            DocumentPage.MetadataPanel.DataContext = RootComponent;
            DocumentPage.AddXMPMetadataAtom.DataContext = RootComponent;
            DocumentPage.DocumentRightsPanel.DataContext = RootComponent;
            DocumentPage.EnableViewerOptionsAtom.DataContext = RootComponent;
            DocumentPage.ViewerOptionsPanel.DataContext = RootComponent;
            DocumentPage.ShowDocumentInfoDlgAtom.DataContext = RootComponent;

            FontsPage.FontsPanel.DataContext = RootComponent;

            GraphicsPage.EnableContentCompressionAtom.DataContext = RootComponent;
            GraphicsPage.ContentCompressionPanel.DataContext = RootComponent;
            GraphicsPage.EnableImageConversionAtom.DataContext = RootComponent;
            GraphicsPage.ImageConversionPanel.DataContext = RootComponent;
            GraphicsPage.EnableImageDownsamplingAtom.DataContext = RootComponent;
            GraphicsPage.ImageDownsamplingPanel.DataContext = RootComponent;

            BookmarksPage.EnableBookmarksAtom.DataContext = RootComponent;
            BookmarksPage.BookmarksPanel.DataContext = RootComponent;

            SecurityPage.EnableSecurityAtom.DataContext = RootComponent;
            SecurityPage.SecurityPanel.DataContext = RootComponent;
            SecurityPage.ShowSecurityDlgAtom.DataContext = RootComponent;

            OtherPage.EnableLinksDetectionAtom.DataContext = RootComponent;
            OtherPage.LinksPanel.DataContext = RootComponent;
            OtherPage.AdvancedOptionsPanel.DataContext = RootComponent;

            ServiceClient.Utils.WriteLog(ServiceClient.Utils.LogClient, Path.GetFileName(new System.Diagnostics.StackFrame(true).GetFileName()), new System.Diagnostics.StackFrame(true).GetFileLineNumber(), "TRACE", "ApplyComponent: setting layout editor data");
            if (LayoutEditor == null)
            {
                ServiceClient.Utils.WriteLog(ServiceClient.Utils.LogClient, Path.GetFileName(new System.Diagnostics.StackFrame(true).GetFileName()), new System.Diagnostics.StackFrame(true).GetFileLineNumber(), "TRACE", "ApplyComponent: setting layout editor is null");
            }
            else
            {
                ServiceClient.Utils.WriteLog(ServiceClient.Utils.LogClient, Path.GetFileName(new System.Diagnostics.StackFrame(true).GetFileName()), new System.Diagnostics.StackFrame(true).GetFileLineNumber(), "TRACE", "ApplyComponent: setting layout editor is NOT null");
            }
            try
            {
                // Repeats the constructor's layout editor wiring, also binds its DataContext to
                // RootComponent, and rereads MaxActionsCount with the same conversion rules.
                LayoutEditor.LayoutEditorData = this;
                LayoutEditor.DataContext = RootComponent;
                LayoutEditor.MaxActionCount = Convert.ToInt32(System.Configuration.ConfigurationManager.AppSettings["MaxActionsCount"]);
                ServiceClient.Utils.WriteLog(ServiceClient.Utils.LogClient, Path.GetFileName(new System.Diagnostics.StackFrame(true).GetFileName()), new System.Diagnostics.StackFrame(true).GetFileLineNumber(), "TRACE", "ApplyComponent: after setting layout editor data");
            }
            catch (Exception exc)
            {
                ServiceClient.Utils.WriteLog(ServiceClient.Utils.LogClient, Path.GetFileName(new System.Diagnostics.StackFrame(true).GetFileName()), new System.Diagnostics.StackFrame(true).GetFileLineNumber(), "TRACE", "ApplyComponent: error - " + exc.Message);
            }
        }

        /// <summary>
        /// Set the visibility of admin tools to visible
        /// </summary>
        public override void ShowAdminTools()
        {
            // Reveals both the admin tools atom and the GUID section on the General page.
            GeneralPage.AdminToolsAtom.Visibility = Visibility.Visible;
            GeneralPage.GUIDSection.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Show admin default
        /// </summary>
        public override void ShowAdminDefault()
        {
            // Only toggles the visibility of the General page's admin default atom;
            // HideAdminDefault below reverses it.
            GeneralPage.AdminDefaultAtom.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Hide admin default
        /// </summary>
        public override void HideAdminDefault()
        {
            GeneralPage.AdminDefaultAtom.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Apply restrictions to every component in the page 
        /// </summary>
        /// <param name="groupName">if null apply restriction to the entire page else only to the state defined by groupName(update)</param>
        public override void ApplyRestrictions(string groupName)
        {
            // The groupName argument is not used: the base gets null and every sub-page is
            // refreshed on each call.
            base.ApplyRestrictions(null);

            // The General page is restricted through its ProfileLocalPanel only, while the other
            // pages get null.
            GeneralPage.ApplyRestrictions("ProfileLocalPanel");
            DocumentPage.ApplyRestrictions(null);
            FontsPage.ApplyRestrictions(null);
            GraphicsPage.ApplyRestrictions(null);
            BookmarksPage.ApplyRestrictions(null);
            SecurityPage.ApplyRestrictions(null);
            OtherPage.ApplyRestrictions(null);
            ActionsPage.ApplyRestrictions(null);
        }

        /// <summary>
        /// Enable or disable page panels
        /// </summary>
        /// <param name="enabled">true to enable false to disable</param>
        public override void Enable(bool enabled)
        {
            // Switches only each page's local panel, so controls outside those panels keep their
            // state.
            GeneralPage.ProfileLocalPanel.IsEnabled = enabled;
            DocumentPage.LocalPanel.IsEnabled = enabled;
            FontsPage.LocalPanel.IsEnabled = enabled;
            GraphicsPage.LocalPanel.IsEnabled = enabled;
            BookmarksPage.LocalPanel.IsEnabled = enabled;
            SecurityPage.LocalPanel.IsEnabled = enabled;
            OtherPage.LocalPanel.IsEnabled = enabled;
            // The layout editor and actions page are switched as whole controls.
            LayoutEditor.IsEnabled = enabled;
            ActionsPage.IsEnabled = enabled;
        }

        #endregion

        private float ConvertUnits(float value, GraphicsUnit from_unit, GraphicsUnit to_unit)
        {
            // Equal units return the input untouched, which avoids float rounding from the round
            // trip through pixels.
            if (from_unit == to_unit) return value;

            // First convert to pixels.
            switch (from_unit)
            {
                // Converts through pixels at 96 per inch: a millimeter is 96/25.4 ≈ 3.7795277
                // pixels, and a point is 96/72 pixels.
                case GraphicsUnit.Inch: value *= 96f; break;
                case GraphicsUnit.Millimeter: value *= 3.7795277f; break;
                case GraphicsUnit.Point: value *= 96f / 72f; break;
                case GraphicsUnit.Pixel: break;
                // Any other GraphicsUnit, such as Display, World or Document, throws instead of
                // guessing a scale.
                default: throw new Exception("Unknown input unit " + from_unit.ToString() + " in FontInfo.ConvertUnits");
            }

            // Now convert to the requested unit.
            switch (to_unit)
            {
                // Example: 72 points × 96/72 = 96 pixels, and 96 / 3.7795277 ≈ 25.4 millimeters.
                case GraphicsUnit.Inch: value /= 96f; break;
                case GraphicsUnit.Millimeter: value /= 3.7795277f; break;
                case GraphicsUnit.Point: value /= 96f / 72f; break;
                case GraphicsUnit.Pixel: break;
                default: throw new Exception("Unknown output unit " + to_unit.ToString() + " in FontInfo.ConvertUnits");
            }

            return value;
        }

        private void ProfileTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged is a routed event, so selections in nested selectors also reach
            // this handler; sender is still this TabControl. The MainWindow flags limit the work
            // to the first time each tab is shown.
            if ((((sender as TabControl).SelectedItem as TabItem).Name == "Layout") && !MainWindow.LayoutRefreshed)
            {
                MainWindow.LayoutRefreshed = true;
                ServiceClient.Utils.WriteLog(ServiceClient.Utils.LogClient, Path.GetFileName(new System.Diagnostics.StackFrame(true).GetFileName()), new System.Diagnostics.StackFrame(true).GetFileLineNumber(), "TRACE", "TabItem_Loaded: setting layout editor data");
                try
                {
                    // Normally already set by the constructor. It is filled here only if still
                    // null, with MaxActionsCount read as before.
                    if (LayoutEditor.LayoutEditorData == null)
                    {
                        LayoutEditor.LayoutEditorData = this;
                        LayoutEditor.MaxActionCount = Convert.ToInt32(System.Configuration.ConfigurationManager.AppSettings["MaxActionsCount"]);
                        ServiceClient.Utils.WriteLog(ServiceClient.Utils.LogClient, Path.GetFileName(new System.Diagnostics.StackFrame(true).GetFileName()), new System.Diagnostics.StackFrame(true).GetFileLineNumber(), "TRACE", "TabItem_Loaded: after setting layout editor data");
                    }
                    else
                    {
                        ServiceClient.Utils.WriteLog(ServiceClient.Utils.LogClient, Path.GetFileName(new System.Diagnostics.StackFrame(true).GetFileName()), new System.Diagnostics.StackFrame(true).GetFileLineNumber(), "TRACE", "TabItem_Loaded: layout editor data is already set");
                    }
                }
                catch (Exception exc)
                {
                    ServiceClient.Utils.WriteLog(ServiceClient.Utils.LogClient, Path.GetFileName(new System.Diagnostics.StackFrame(true).GetFileName()), new System.Diagnostics.StackFrame(true).GetFileLineNumber(), "TRACE", "TabItem_Loaded: error - " + exc.Message);
                }

                // Runs whether or not the assignment above failed, and only once, because
                // LayoutRefreshed is already true.
                global::LayoutEditor.LayoutEditorControl.ListsRefresher.Refresh();
            }
            else if ((((sender as TabControl).SelectedItem as TabItem).Name == "Actions") && !MainWindow.ActionsRefreshed)
            {
                MainWindow.ActionsRefreshed = true;
                try
                {
                    // Mirrors the layout case: the constructor usually sets ActionsData, so it is
                    // filled here only when still null.
                    if (ActionsPage.ActionsData == null)
                    {
                        ActionsPage.ActionsData = this;
                        ServiceClient.Utils.WriteLog(ServiceClient.Utils.LogClient, Path.GetFileName(new System.Diagnostics.StackFrame(true).GetFileName()), new System.Diagnostics.StackFrame(true).GetFileLineNumber(), "TRACE", "ActionsTabItem_Loaded: after setting actions data");
                    }
                    else
                    {
                        ServiceClient.Utils.WriteLog(ServiceClient.Utils.LogClient, Path.GetFileName(new System.Diagnostics.StackFrame(true).GetFileName()), new System.Diagnostics.StackFrame(true).GetFileLineNumber(), "TRACE", "ActionsTabItem_Loaded: actions data was already set");
                    }
                }
                catch (Exception exc)
                {
                    ServiceClient.Utils.WriteLog(ServiceClient.Utils.LogClient, Path.GetFileName(new System.Diagnostics.StackFrame(true).GetFileName()), new System.Diagnostics.StackFrame(true).GetFileLineNumber(), "TRACE", "ActionsTabItem_Loaded: error setting action data - " + exc.Message);
                }
                // Refreshes the actions lists once, guarded by ActionsRefreshed, even if the
                // assignment above failed.
                ProfileManager.Pages.ActionsPage.ListsRefresher.Refresh();
            }
        }
    }
}
