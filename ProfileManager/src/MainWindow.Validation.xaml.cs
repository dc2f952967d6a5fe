/*
 * Checks a component's current preset before it is stored and tells the user about problems
 * through modal message boxes owned by the main window. ValidateSavePreset first tests the
 * component's runtime type and then reads fields of its CurrentPreset. A standalone component is
 * checked against its own preset. A profile component is checked through the presets it links in
 * its References dictionary, under string keys such as "save option", "ftp" or "email smtp". A
 * missing required value shows an error and returns false at once, so the user sees at most one
 * blocking message per call; differing account credentials only show a notice, and the remaining
 * checks still run.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Drawing;
using Microsoft.Win32;
using WAFramework;
using NovaPDFComponent;
using NovaPDFComponent.ActionComponentNamespace;
using NovaPDFComponent.AfterSaveActionComponentNamespace;
using NovaPDFComponent.AfterSaveCopyComponentNamespace;
using NovaPDFComponent.AfterSaveDeleteComponentNamespace;
using NovaPDFComponent.EmailMapiComponentNamespace;
using NovaPDFComponent.EmailSmtpComponentNamespace;
using NovaPDFComponent.FTPComponentNamespace;
using NovaPDFComponent.ImageWatermarksComponentNamespace;
using NovaPDFComponent.MergeComponentNamespace;
using NovaPDFComponent.MetadataComponentNamespace;
using NovaPDFComponent.NovaProfileComponentNamespace;
using NovaPDFComponent.OpenViewerComponentNamespace;
using NovaPDFComponent.OverlaysComponentNamespace;
using NovaPDFComponent.SaveOptionsComponentNamespace;
using NovaPDFComponent.SecurityComponentNamespace;
using NovaPDFComponent.SFTPComponentNamespace;
using NovaPDFComponent.SignaturesComponentNamespace;
using NovaPDFComponent.TextWatermarksComponentNamespace;
using NovaPDFUtils;
using NovaPDFUtils.NovaCustomControls;
using CTLUtil;
using System.Reflection.Emit;
using LayoutEditor;
using System.ServiceModel;
using ServiceClient;
using Telemetry;
using System.IO.Pipes;
using CryptUtil;
using Ops;
using ActivationClientLibrary;

namespace ProfileManager
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, IAppData
    {

        #region Validations

        /// <summary>
        /// Returns false as soon as one required value is empty, after the user has dismissed the
        /// error box; otherwise it returns true. Each check begins with an is test on the
        /// component, so only the checks for that component's type can fire. The exception is the
        /// final else-if, which covers every linked preset of a profile. Boxes typed as warnings
        /// are not all harmless: the security and merge warnings still return false, while the
        /// account-mismatch boxes and the run-from-shell box do not block.
        /// </summary>
        private bool ValidateSavePreset(WAFramework.Component component)
        {
            // The is test comes before the cast and && short-circuits, so the cast to
            // TextWatermarksPreset only runs for text watermark components. A null or empty
            // WatermarkText is rejected.
            if ((component is TextWatermarksComponent) && string.IsNullOrEmpty((component.CurrentPreset as
                TextWatermarksPreset).WatermarkText))
            {
                // Every message box in this method is built the same way: the caption comes from
                // the MainWindowTitle resource and the text from a resource key named for the
                // failed check.
                MessageBoxWindow msg = new MessageBoxWindow(MessageBoxWindow.MessageType.Error, MessageBoxWindow.BoxType.Ok)
                {
                    MessageCaption = App._resources["MainWindowTitle"].ToString(),
                    MessageText = App._resources["EmptyTextWatermarkError"].ToString()
                };
                // Owning the box and centring it on the owner keeps it over this window.
                // ShowDialog then blocks until the user closes it, so the return below runs only
                // after the message has been read.
                msg.Owner = this;
                msg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                msg.Icon = this.Icon;
                msg.ShowDialog();
                return false;
            }

            // The same pattern applies to image watermarks: a preset with no ImageFile path cannot
            // be kept.
            if ((component is ImageWatermarksComponent) && string.IsNullOrEmpty((component.CurrentPreset as
                ImageWatermarksPreset).ImageFile))
            {
                MessageBoxWindow msg = new MessageBoxWindow(MessageBoxWindow.MessageType.Error, MessageBoxWindow.BoxType.Ok)
                {
                    MessageCaption = App._resources["MainWindowTitle"].ToString(),
                    MessageText = App._resources["EmptyImageWatermarkError"].ToString()
                };
                msg.Owner = this;
                msg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                msg.Icon = this.Icon;
                msg.ShowDialog();
                return false;
            }

            // An overlay preset needs an OverlayFile. An empty path blocks with the
            // overlay-specific message.
            if ((component is OverlaysComponent) && string.IsNullOrEmpty((component.CurrentPreset as
                OverlaysPreset).OverlayFile))
            {
                MessageBoxWindow msg = new MessageBoxWindow(MessageBoxWindow.MessageType.Error, MessageBoxWindow.BoxType.Ok)
                {
                    MessageCaption = App._resources["MainWindowTitle"].ToString(),
                    MessageText = App._resources["EmptyOverlayError"].ToString()
                };
                msg.Owner = this;
                msg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                msg.Icon = this.Icon;
                msg.ShowDialog();
                return false;
            }

            // Signature presets fail for any one of three reasons, and all three share one error
            // message. The reasons are a file certificate with no CertificateFile, a visible
            // graphical image with no ImageFileName, or a system certificate for which none of the
            // five identifying fields is filled.
            if (component is SignaturesComponent)
            {
                // For example, CertificateType.System with Subject, SubjectName, IssuedTo,
                // IssuedBy and FriendlyName all empty fails. If even FriendlyName alone is set,
                // the system-certificate clause is false and only the image clause can still fail.
                if (((component.CurrentPreset as SignaturesPreset).CertificateType == CertificateType.File &&
                    string.IsNullOrEmpty((component.CurrentPreset as SignaturesPreset).FileCertificateData.CertificateFile)) ||
                    (((component.CurrentPreset as SignaturesPreset).ShowGraphicalImage && string.IsNullOrEmpty((component.CurrentPreset as
                    SignaturesPreset).ImageFileName)) ||
                    ((component.CurrentPreset as SignaturesPreset).CertificateType == CertificateType.System &&
                    string.IsNullOrEmpty((component.CurrentPreset as SignaturesPreset).SystemCertificateData.Subject) &&
                    string.IsNullOrEmpty((component.CurrentPreset as SignaturesPreset).SystemCertificateData.SubjectName) &&
                    string.IsNullOrEmpty((component.CurrentPreset as SignaturesPreset).SystemCertificateData.IssuedTo) &&
                    string.IsNullOrEmpty((component.CurrentPreset as SignaturesPreset).SystemCertificateData.IssuedBy) &&
                    string.IsNullOrEmpty((component.CurrentPreset as SignaturesPreset).SystemCertificateData.FriendlyName)))
                )
                {
                    MessageBoxWindow msg = new MessageBoxWindow(MessageBoxWindow.MessageType.Error, MessageBoxWindow.BoxType.Ok)
                    {
                        MessageCaption = App._resources["MainWindowTitle"].ToString(),
                        MessageText = App._resources["EmptySignatureError"].ToString()
                    };
                    msg.Owner = this;
                    msg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    msg.Icon = this.Icon;
                    msg.ShowDialog();
                    return false;
                }
            }

            // This check applies only when RunFromShell is set on a standalone after-save action
            // preset.
            if ((component is AfterSaveActionComponent) && (component.CurrentPreset as AfterSaveActionPreset).RunFromShell)
            {
                // If either a user name or a password is stored together with RunFromShell, the
                // user is warned. The method then returns true at once, so the preset is still
                // accepted.
                if (!string.IsNullOrEmpty((component.CurrentPreset as AfterSaveActionPreset).UserName) ||
                    !string.IsNullOrEmpty((component.CurrentPreset as AfterSaveActionPreset).Password))
                {
                    MessageBoxWindow msg = new MessageBoxWindow(MessageBoxWindow.MessageType.Warning, MessageBoxWindow.BoxType.Ok)
                    {
                        MessageCaption = App._resources["MainWindowTitle"].ToString(),
                        MessageText = App._resources["RunFromShellWarning"].ToString()
                    };
                    msg.Owner = this;
                    msg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    msg.Icon = this.Icon;
                    msg.ShowDialog();
                    return true;
                }
            }

            // The account comparison is only made when both the source and the destination are
            // custom paths. If either end uses the original file, this block is skipped entirely.
            if (component is AfterSaveCopyComponent &&
                !(component.CurrentPreset as AfterSaveCopyPreset).UseOriginalSourceFile &&
                !(component.CurrentPreset as AfterSaveCopyPreset).UseOriginalDestinationFile)
            {
                // Passwords are compared after both are decrypted with the same key. Differing
                // user names or differing decrypted passwords trigger the message.
                if ((component.CurrentPreset as AfterSaveCopyPreset).SourceUsername !=
                    (component.CurrentPreset as AfterSaveCopyPreset).DestinationUsername ||
                    NovaCryptUtil.DecryptString((component.CurrentPreset as AfterSaveCopyPreset).SourcePassword, "ENCRYPTION_KEY_PLACEHOLDER") !=
                    NovaCryptUtil.DecryptString((component.CurrentPreset as AfterSaveCopyPreset).DestinationPassword, "ENCRYPTION_KEY_PLACEHOLDER"))
                {
                    // The box is error-typed but nothing returns after it. Validation continues
                    // and, for this component type, ends in the final return true.
                    MessageBoxWindow msg = new MessageBoxWindow(MessageBoxWindow.MessageType.Error, MessageBoxWindow.BoxType.Ok)
                    {
                        MessageCaption = App._resources["MainWindowTitle"].ToString(),
                        MessageText = App._resources["DifferentAccountsCopyWarning"].ToString()
                    };
                    msg.Owner = this;
                    msg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    msg.Icon = this.Icon;
                    msg.ShowDialog();
                }
            }

            // This if and the profile branch below form an if/else-if pair. A metadata component
            // whose ItemsData is null or empty has nothing to check, and it then falls through to
            // the else-if test, which fails for a non-profile component.
            if (component is MetadataComponent &&
               (component.CurrentPreset as MetadataPreset).ItemsData != null &&
               (component.CurrentPreset as MetadataPreset).ItemsData.Count > 0)
            {
                // Each custom property must have a non-empty Key. The first empty key shows the
                // error and stops the loop and the method, so later items are not examined.
                foreach (ItemsData elem in (component.CurrentPreset as MetadataPreset).ItemsData)
                {
                    if (string.IsNullOrEmpty(elem.Key))
                    {
                        MessageBoxWindow msg = new MessageBoxWindow(MessageBoxWindow.MessageType.Error, MessageBoxWindow.BoxType.Ok)
                        {
                            MessageCaption = App._resources["MainWindowTitle"].ToString(),
                            MessageText = App._resources["EmptyCustomPropertyNameError"].ToString()
                        };
                        msg.Owner = this;
                        msg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        msg.Icon = this.Icon;
                        msg.ShowDialog();
                        return false;
                    }
                }
            }
            else if (component is NovaProfileComponent)
            {
                // Only the first preset under "save option" is used. The Count test keeps the [0]
                // index from running on an empty list.
                if (component.CurrentPreset.References.ContainsKey("save option") &&
                    component.CurrentPreset.References["save option"].Count > 0)
                {
                    SaveOptionsPreset saveOptions = component.CurrentPreset.References["save option"][0] as SaveOptionsPreset;
                    // Outside the OEM build, when the prompt type is DisableShowPrompt, both
                    // SelectedFolder and FileName must be set. Under any other prompt type, or in
                    // the OEM build, an empty folder or name is allowed here.
                    if (!App.IsOEMVersion && saveOptions.PromptSaveType == PromptSaveDialogTypes.DisableShowPrompt)
                    {
                        if (string.IsNullOrEmpty(saveOptions.SelectedFolder) ||
                            string.IsNullOrEmpty(saveOptions.FileName))
                        {
                            MessageBoxWindow msg = new MessageBoxWindow(MessageBoxWindow.MessageType.Error, MessageBoxWindow.BoxType.Ok)
                            {
                                MessageCaption = App._resources["MainWindowTitle"].ToString(),
                                MessageText = App._resources["EmptySaveOptionsError"].ToString()
                            };
                            msg.Owner = this;
                            msg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                            msg.Icon = this.Icon;
                            msg.ShowDialog();
                            return false;
                        }
                    }
                }

                // The owner password is only required when the security view is enabled and the
                // security dialog view is off. With ShowSecurityDlgView true, or
                // EnableSecurityView false, this check is skipped.
                if (component.CurrentPreset.References.ContainsKey("security") &&
                    (component as NovaProfileComponent).EnableSecurityView &&
                    !(component as NovaProfileComponent).ShowSecurityDlgView &&
                    component.CurrentPreset.References["security"].Count() > 0)
                {
                    // The direct cast throws if the first "security" entry is not a
                    // SecurityPreset, whereas the as casts elsewhere yield null instead.
                    SecurityPreset securityPreset = (SecurityPreset)component.CurrentPreset.References["security"][0];
                    if (string.IsNullOrEmpty(securityPreset.OwnerPassword))
                    {
                        // The box is shown as a warning, yet the return false below still blocks
                        // the save like an error.
                        MessageBoxWindow msg = new MessageBoxWindow(MessageBoxWindow.MessageType.Warning, MessageBoxWindow.BoxType.Ok)
                        {
                            MessageCaption = App._resources["MainWindowTitle"].ToString(),
                            MessageText = App._resources["EmptySecurityPasswordError"].ToString()
                        };
                        msg.Owner = this;
                        msg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        msg.Icon = this.Icon;
                        msg.ShowDialog();
                        return false;
                    }
                }

                // When custom properties are switched on in the profile, the first linked metadata
                // preset gets the same empty-key rule as the standalone metadata check above.
                if (component.CurrentPreset.References.ContainsKey("metadata") &&
                    (component as NovaProfileComponent).AddCustomPropertiesView &&
                    component.CurrentPreset.References["metadata"].Count() > 0)
                {
                    MetadataPreset metadataPreset = (MetadataPreset)component.CurrentPreset.References["metadata"][0];
                    foreach (ItemsData elem in metadataPreset.ItemsData)
                    {
                        if (string.IsNullOrEmpty(elem.Key))
                        {
                            MessageBoxWindow msg = new MessageBoxWindow(MessageBoxWindow.MessageType.Error, MessageBoxWindow.BoxType.Ok)
                            {
                                MessageCaption = App._resources["MainWindowTitle"].ToString(),
                                MessageText = App._resources["EmptyCustomPropertyNameError"].ToString()
                            };
                            msg.Owner = this;
                            msg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                            msg.Icon = this.Icon;
                            msg.ShowDialog();
                            return false;
                        }
                    }
                }

                // A merge needs a file to merge with unless MergeWithExistingFile is set. The
                // check runs only when the merge view is enabled and the merge dialog view is off,
                // which mirrors the security gating above.
                if (component.CurrentPreset.References.ContainsKey("merge") &&
                    (component as NovaProfileComponent).EnableMergeView &&
                    !(component as NovaProfileComponent).ShowMergeDlgView &&
                    component.CurrentPreset.References["merge"].Count() > 0)
                {
                    MergePreset mergePreset = (MergePreset)component.CurrentPreset.References["merge"][0];
                    // For example, MergeWithExistingFile false with an empty MergeFile fails.
                    // MergeWithExistingFile true passes whatever MergeFile holds.
                    if (!mergePreset.MergeWithExistingFile &&
                        string.IsNullOrEmpty(mergePreset.MergeFile))
                    {
                        MessageBoxWindow msg = new MessageBoxWindow(MessageBoxWindow.MessageType.Warning, MessageBoxWindow.BoxType.Ok)
                        {
                            MessageCaption = App._resources["MainWindowTitle"].ToString(),
                            MessageText = App._resources["MergeEmptyFileError"].ToString()
                        };
                        msg.Owner = this;
                        msg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        msg.Icon = this.Icon;
                        msg.ShowDialog();
                        return false;
                    }
                }



                // Unlike the single-preset checks above, every preset under "open viewer" is
                // checked. The first one that neither opens the original file nor names a
                // CustomSourceFile stops validation.
                if (component.CurrentPreset.References.ContainsKey("open viewer"))
                {
                    foreach (Preset preset in component.CurrentPreset.References["open viewer"])
                    {
                        if (!(preset as OpenViewerPreset).OpenOriginalFile &&
                            string.IsNullOrEmpty((preset as OpenViewerPreset).CustomSourceFile))
                        {
                            MessageBoxWindow msg = new MessageBoxWindow(MessageBoxWindow.MessageType.Error, MessageBoxWindow.BoxType.Ok)
                            {
                                MessageCaption = App._resources["MainWindowTitle"].ToString(),
                                MessageText = App._resources["EmptyOpenViewerError"].ToString()
                            };
                            msg.Owner = this;
                            msg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                            msg.Icon = this.Icon;
                            msg.ShowDialog();
                            return false;
                        }
                    }
                }

                // This block has two jobs. It blocks on the first action with no ApplicationFile,
                // and it records in addToWarningList whether any action's credentials differ from
                // the save options' credentials.
                if (component.CurrentPreset.References.ContainsKey("after save action"))
                {
                    // The flag collects at most one mismatch across all actions, so a single
                    // notice is shown after the loop instead of one per action.
                    bool addToWarningList = false;
                    foreach (Preset preset in component.CurrentPreset.References["after save action"])
                    {
                        // In the OEM build an empty ApplicationFile is accepted. Otherwise it
                        // blocks, even if an earlier action already set the warning flag.
                        if (!App.IsOEMVersion && string.IsNullOrEmpty((preset as AfterSaveActionPreset).ApplicationFile))
                        {
                            MessageBoxWindow msg = new MessageBoxWindow(MessageBoxWindow.MessageType.Error, MessageBoxWindow.BoxType.Ok)
                            {
                                MessageCaption = App._resources["MainWindowTitle"].ToString(),
                                MessageText = App._resources["EmptyRunApplicationError"].ToString()
                            };
                            msg.Owner = this;
                            msg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                            msg.Icon = this.Icon;
                            msg.ShowDialog();
                            return false;
                        }

                        // Once a mismatch has been found, later actions skip the comparison and
                        // only get the ApplicationFile check. The comparison is skipped entirely
                        // in the OEM build.
                        if (!addToWarningList && !App.IsOEMVersion)
                        {
                            if (!string.IsNullOrEmpty((preset as AfterSaveActionPreset).UserName) ||
                                !string.IsNullOrEmpty((preset as AfterSaveActionPreset).Password))
                            {
                                // Credentials are compared only when both sides hold some: this
                                // action has a user name or password, and the first save option
                                // preset has a user name or password. If either side is empty on
                                // both fields, no mismatch is recorded.
                                if (component.CurrentPreset.References.ContainsKey("save option"))
                                {
                                    SaveOptionsPreset saveOptions = component.CurrentPreset.References["save option"][0] as SaveOptionsPreset;
                                    if (!string.IsNullOrEmpty(saveOptions.UserName) ||
                                        !string.IsNullOrEmpty(saveOptions.Password))
                                    {
                                        // Passwords are decrypted before comparison. For example,
                                        // equal user names with different decrypted passwords set
                                        // the flag.
                                        if (saveOptions.UserName != (preset as AfterSaveActionPreset).UserName ||
                                            NovaCryptUtil.DecryptString(saveOptions.Password, "ENCRYPTION_KEY_PLACEHOLDER") !=
                                            NovaCryptUtil.DecryptString((preset as AfterSaveActionPreset).Password, "ENCRYPTION_KEY_PLACEHOLDER"))
                                        {
                                            addToWarningList = true;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // The mismatch notice does not return, so the checks for the remaining linked
                    // preset kinds still run.
                    if (addToWarningList)
                    {
                        MessageBoxWindow msg = new MessageBoxWindow(MessageBoxWindow.MessageType.Error, MessageBoxWindow.BoxType.Ok)
                        {
                            MessageCaption = App._resources["MainWindowTitle"].ToString(),
                            MessageText = App._resources["DifferentAccountsSaveRunWarning"].ToString()
                        };
                        msg.Owner = this;
                        msg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        msg.Icon = this.Icon;
                        msg.ShowDialog();
                    }
                }

                // Like the after-save action block, this block blocks on incomplete copy presets
                // and collects a single, non-blocking account-mismatch notice. Here the comparison
                // is not limited to non-OEM builds.
                if (component.CurrentPreset.References.ContainsKey("after save copy"))
                {
                    bool addToWarningList = false;
                    foreach (Preset preset in component.CurrentPreset.References["after save copy"])
                    {
                        // A copy preset fails if a custom source has no CustomSourceFile, or a
                        // custom destination has no CustomDestinationFolder, or a custom
                        // destination that does not keep the original name has no
                        // CustomDestinationFile.
                        if ((!(preset as AfterSaveCopyPreset).UseOriginalSourceFile &&
                            string.IsNullOrEmpty((preset as AfterSaveCopyPreset).CustomSourceFile)) ||
                            (!(preset as AfterSaveCopyPreset).UseOriginalDestinationFile &&
                            (string.IsNullOrEmpty((preset as AfterSaveCopyPreset).CustomDestinationFolder) ||
                            (!(preset as AfterSaveCopyPreset).KeepOriginalFileName &&
                            string.IsNullOrEmpty((preset as AfterSaveCopyPreset).CustomDestinationFile)))))
                        {
                            // For example, a preset with UseOriginalSourceFile true, a custom
                            // destination folder set, KeepOriginalFileName false and an empty
                            // CustomDestinationFile reaches this error through the last clause.
                            MessageBoxWindow msg = new MessageBoxWindow(MessageBoxWindow.MessageType.Error, MessageBoxWindow.BoxType.Ok)
                            {
                                MessageCaption = App._resources["MainWindowTitle"].ToString(),
                                MessageText = App._resources["EmptyAfterSaveCopyError"].ToString()
                            };
                            msg.Owner = this;
                            msg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                            msg.Icon = this.Icon;
                            msg.ShowDialog();
                            return false;
                        }

                        // The comparison only runs while no mismatch has been recorded and a "save
                        // option" entry exists. Its first preset must also carry a user name or
                        // password.
                        if (!addToWarningList && component.CurrentPreset.References.ContainsKey("save option"))
                        {
                            SaveOptionsPreset saveOptions = component.CurrentPreset.References["save option"][0] as SaveOptionsPreset;
                            if (!string.IsNullOrEmpty(saveOptions.UserName) ||
                                !string.IsNullOrEmpty(saveOptions.Password))
                            {
                                // Only the one custom end of the copy is compared. With the
                                // original source and a custom destination, the destination
                                // credentials are compared; with a custom source and the original
                                // destination, the source credentials are compared. When both ends
                                // are original, or both are custom, nothing is compared here. The
                                // custom end must also have a user name or password, and a
                                // mismatch means differing user names or differing decrypted
                                // passwords.
                                if (((preset as AfterSaveCopyPreset).UseOriginalSourceFile &&
                                    !(preset as AfterSaveCopyPreset).UseOriginalDestinationFile &&
                                    ((!string.IsNullOrEmpty((preset as AfterSaveCopyPreset).DestinationUsername) ||
                                    !string.IsNullOrEmpty((preset as AfterSaveCopyPreset).DestinationPassword)) &&
                                    (saveOptions.UserName != (preset as AfterSaveCopyPreset).DestinationUsername ||
                                    NovaCryptUtil.DecryptString(saveOptions.Password, "ENCRYPTION_KEY_PLACEHOLDER") !=
                                    NovaCryptUtil.DecryptString((preset as AfterSaveCopyPreset).DestinationPassword, "ENCRYPTION_KEY_PLACEHOLDER")))) ||
                                    (!(preset as AfterSaveCopyPreset).UseOriginalSourceFile &&
                                    (preset as AfterSaveCopyPreset).UseOriginalDestinationFile &&
                                    (!string.IsNullOrEmpty((preset as AfterSaveCopyPreset).SourceUsername) ||
                                    !string.IsNullOrEmpty((preset as AfterSaveCopyPreset).SourcePassword)) &&
                                    (saveOptions.UserName != (preset as AfterSaveCopyPreset).SourceUsername ||
                                    NovaCryptUtil.DecryptString(saveOptions.Password, "ENCRYPTION_KEY_PLACEHOLDER") !=
                                    NovaCryptUtil.DecryptString((preset as AfterSaveCopyPreset).SourcePassword, "ENCRYPTION_KEY_PLACEHOLDER"))))
                                {
                                    addToWarningList = true;
                                }
                            }
                        }
                    }

                    // This notice does not block either, so validation continues with the delete,
                    // email and transfer checks.
                    if (addToWarningList)
                    {
                        MessageBoxWindow msg = new MessageBoxWindow(MessageBoxWindow.MessageType.Error, MessageBoxWindow.BoxType.Ok)
                        {
                            MessageCaption = App._resources["MainWindowTitle"].ToString(),
                            MessageText = App._resources["DifferentAccountsSaveCopyWarning"].ToString()
                        };
                        msg.Owner = this;
                        msg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        msg.Icon = this.Icon;
                        msg.ShowDialog();
                    }
                }

                // Each delete preset must either delete the original source file or name a
                // CustomSourceFile. The first preset that does neither stops validation.
                if (component.CurrentPreset.References.ContainsKey("after save delete"))
                {
                    foreach (Preset preset in component.CurrentPreset.References["after save delete"])
                    {
                        if (!(preset as AfterSaveDeletePreset).DeleteOriginalSourceFile &&
                            string.IsNullOrEmpty((preset as AfterSaveDeletePreset).CustomSourceFile))
                        {
                            MessageBoxWindow msg = new MessageBoxWindow(MessageBoxWindow.MessageType.Error, MessageBoxWindow.BoxType.Ok)
                            {
                                MessageCaption = App._resources["MainWindowTitle"].ToString(),
                                MessageText = App._resources["EmptyAfterSaveDeleteError"].ToString()
                            };
                            msg.Owner = this;
                            msg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                            msg.Icon = this.Icon;
                            msg.ShowDialog();
                            return false;
                        }
                    }
                }

                if (component.CurrentPreset.References.ContainsKey("email smtp"))
                {
                    // Each SMTP preset is checked together with the action presets it links under
                    // its own "action" key.
                    foreach (Preset preset in component.CurrentPreset.References["email smtp"])
                    {
                        // The flag starts true and turns false as soon as any linked action has
                        // ShowSettingsDlg off. It therefore stays true only if every action shows
                        // its settings dialog, or if the list is empty.
                        bool actionSettingsDlgOff = true;
                        foreach (Preset elem in (preset as EmailSmtpPreset).References["action"])
                        {
                            if (!(elem as ActionPreset).ShowSettingsDlg)
                            {
                                actionSettingsDlgOff = false;
                                break;
                            }
                        }

                        // Server is always required. From and To addresses are required only when
                        // some action hides its settings dialog. For example, with two actions
                        // where one shows the dialog and one does not, the flag is false, so an
                        // empty ToAddress fails.
                        if (string.IsNullOrEmpty((preset as EmailSmtpPreset).Server) ||
                            (!actionSettingsDlgOff && (string.IsNullOrEmpty((preset as EmailSmtpPreset).FromAddress) ||
                            string.IsNullOrEmpty((preset as EmailSmtpPreset).ToAddress))))
                        {
                            MessageBoxWindow msg = new MessageBoxWindow(MessageBoxWindow.MessageType.Error, MessageBoxWindow.BoxType.Ok)
                            {
                                MessageCaption = App._resources["MainWindowTitle"].ToString(),
                                MessageText = App._resources["EmptyEmailSmtpError"].ToString()
                            };
                            msg.Owner = this;
                            msg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                            msg.Icon = this.Icon;
                            msg.ShowDialog();
                            return false;
                        }
                    }
                }

                if (component.CurrentPreset.References.ContainsKey("email mapi"))
                {
                    // MAPI presets use the same all-actions-show-the-dialog flag as SMTP, computed
                    // per preset from its own "action" list.
                    foreach (Preset elem in component.CurrentPreset.References["email mapi"])
                    {
                        bool actionSettingsDlgOff = true;
                        foreach (Preset p in (elem as EmailMapiPreset).References["action"])
                        {
                            if (!(p as ActionPreset).ShowSettingsDlg)
                            {
                                actionSettingsDlgOff = false;
                                break;
                            }
                        }

                        // The error needs all three conditions at once: the send action is
                        // Recipient, ToAddress is empty, and at least one action hides its
                        // settings dialog. Any other send action passes with no address.
                        if ((elem as EmailMapiPreset).SendAction == SendEmailAction.Recipient &&
                            string.IsNullOrEmpty((elem as EmailMapiPreset).ToAddress) &&
                            !actionSettingsDlgOff)
                        {
                            MessageBoxWindow msg = new MessageBoxWindow(MessageBoxWindow.MessageType.Error, MessageBoxWindow.BoxType.Ok)
                            {
                                MessageCaption = App._resources["MainWindowTitle"].ToString(),
                                MessageText = App._resources["EmptyEmailMapiError"].ToString()
                            };
                            msg.Owner = this;
                            msg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                            msg.Icon = this.Icon;
                            msg.ShowDialog();
                            return false;
                        }
                    }
                }

                if (component.CurrentPreset.References.ContainsKey("ftp"))
                {
                    // Each FTP preset is checked in a fixed order. The source file comes first and
                    // the server second, so a preset missing both reports only the file error.
                    foreach (Preset preset in component.CurrentPreset.References["ftp"])
                    {
                        // The source file is only required when the original file is not used.
                        if (!(preset as FTPPreset).UseOriginalSourceFile &&
                            string.IsNullOrEmpty((preset as FTPPreset).SourceFile))
                        {
                            MessageBoxWindow msg = new MessageBoxWindow(MessageBoxWindow.MessageType.Error, MessageBoxWindow.BoxType.Ok)
                            {
                                MessageCaption = App._resources["MainWindowTitle"].ToString(),
                                MessageText = App._resources["EmptyFTPFileError"].ToString()
                            };
                            msg.Owner = this;
                            msg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                            msg.Icon = this.Icon;
                            msg.ShowDialog();
                            return false;
                        }

                        // Every FTP preset needs a Server, whatever its source setting.
                        if (string.IsNullOrEmpty((preset as FTPPreset).Server))
                        {
                            MessageBoxWindow msg = new MessageBoxWindow(MessageBoxWindow.MessageType.Error, MessageBoxWindow.BoxType.Ok)
                            {
                                MessageCaption = App._resources["MainWindowTitle"].ToString(),
                                MessageText = App._resources["EmptyFTPServerError"].ToString()
                            };
                            msg.Owner = this;
                            msg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                            msg.Icon = this.Icon;
                            msg.ShowDialog();
                            return false;
                        }
                    }
                }

                if (component.CurrentPreset.References.ContainsKey("sftp"))
                {
                    // SFTP presets get the same two checks in the same order as FTP, with their
                    // own message keys.
                    foreach (Preset preset in component.CurrentPreset.References["sftp"])
                    {
                        if (!(preset as SFTPPreset).UseOriginalSourceFile &&
                            string.IsNullOrEmpty((preset as SFTPPreset).SourceFile))
                        {
                            MessageBoxWindow msg = new MessageBoxWindow(MessageBoxWindow.MessageType.Error, MessageBoxWindow.BoxType.Ok)
                            {
                                MessageCaption = App._resources["MainWindowTitle"].ToString(),
                                MessageText = App._resources["EmptySFTPFileError"].ToString()
                            };
                            msg.Owner = this;
                            msg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                            msg.Icon = this.Icon;
                            msg.ShowDialog();
                            return false;
                        }

                        // Every SFTP preset needs a Server, even when it uses the original source
                        // file.
                        if (string.IsNullOrEmpty((preset as SFTPPreset).Server))
                        {
                            MessageBoxWindow msg = new MessageBoxWindow(MessageBoxWindow.MessageType.Error, MessageBoxWindow.BoxType.Ok)
                            {
                                MessageCaption = App._resources["MainWindowTitle"].ToString(),
                                MessageText = App._resources["EmptySFTPServerError"].ToString()
                            };
                            msg.Owner = this;
                            msg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                            msg.Icon = this.Icon;
                            msg.ShowDialog();
                            return false;
                        }
                    }
                }

            }

            // This line is reached when no blocking check fired. It covers components with no
            // matching checks, and profiles whose problems produced only the account-mismatch
            // notices.
            return true;
        }

        #endregion
    }
}
