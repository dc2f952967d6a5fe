/*
 * Two multi-value converters turn an action's component into display text for its source ("from")
 * and its destination ("to"). Both read values[0] as the component and require values[1] to be
 * set, and ToConverter may also read values[2] as a Preset. Each one tests the component's type in
 * a fixed chain and returns on the first match. An unknown type, an unset input or a null array
 * gives an empty string. Many branches show the "OriginalPDF" resource text when the component
 * uses the original file instead of a custom path.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using WAFramework;
using NovaPDFComponent;
using NovaPDFComponent.EmailSmtpComponentNamespace;
using NovaPDFComponent.FTPComponentNamespace;
using NovaPDFComponent.AfterSaveCopyComponentNamespace;
using NovaPDFComponent.GeneratePDFComponent;
using NovaPDFComponent.OpenViewerComponentNamespace;
using NovaPDFComponent.AfterSaveActionComponentNamespace;
using NovaPDFComponent.AfterSaveDeleteComponentNamespace;
using NovaPDFComponent.EmailMapiComponentNamespace;
using NovaPDFComponent.SFTPComponentNamespace;
using System.Globalization;
using NovaPDFComponent.SaveOptionsComponentNamespace;

namespace ProfileManager.Pages
{
    /// <summary>
    /// From Converter
    /// </summary>
    public class FromConverter : IMultiValueConverter
    {
        /// <summary>
        /// values[1] is only checked for being set and is never read further. The array needs at
        /// least two entries, or the indexing here throws.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values != null)
            {
                if (values[0] != DependencyProperty.UnsetValue && values[1] != DependencyProperty.UnsetValue)
                {
                    // If values[0] is not a Component, c becomes null, fails every type test and
                    // ends at the empty string.
                    Component c = values[0] as Component;
                    if (c is GeneratePDFComponent)
                    {
                        // A generate-PDF step always shows the literal "N/A" as its source.
                        return "N/A";
                    }
                    else if (c is OpenViewerComponent)
                    {
                        // Comparing with true also covers a nullable bool, where null takes the
                        // custom-path branch.
                        if ((c as OpenViewerComponent).OpenOriginalFileView == true)
                        {
                            return App._resources["OriginalPDF"].ToString();
                        }
                        else
                        {
                            return (c as OpenViewerComponent).CustomFileView;
                        }
                    }
                    else if (c is AfterSaveActionComponent)
                    {
                        // After-save actions always report the original PDF as their source and
                        // have no custom-path branch.
                        return App._resources["OriginalPDF"].ToString();
                    }
                    else if (c is AfterSaveCopyComponent)
                    {
                        if ((c as AfterSaveCopyComponent).UseOriginalSourceFileView == true)
                        {
                            return App._resources["OriginalPDF"].ToString();
                        }
                        else
                        {
                            return (c as AfterSaveCopyComponent).CustomSourceFileView;
                        }
                    }
                    else if (c is AfterSaveDeleteComponent)
                    {
                        if ((c as AfterSaveDeleteComponent).DeleteOriginalFileView == true)
                        {
                            return App._resources["OriginalPDF"].ToString();
                        }
                        else
                        {
                            return (c as AfterSaveDeleteComponent).CustomFileView;
                        }
                    }
                    else if (c is EmailMapiComponent)
                    {
                        // MAPI mail always shows the default-email resource text as its sender.
                        return App._resources["DefaultEmail"].ToString();
                    }
                    else if (c is EmailSmtpComponent)
                    {
                        if ((c as EmailSmtpComponent).AuthenticationRequiredView == true)
                        {
                            return (c as EmailSmtpComponent).AccountView + "@" + (c as EmailSmtpComponent).ServerView;
                        }
                        else
                        {
                            return (c as EmailSmtpComponent).FromAddressView;
                        }
                    }
                    else if (c is FTPComponent)
                    {
                        if ((c as FTPComponent).UseOriginalSourceFileView == true)
                        {
                            return App._resources["OriginalPDF"].ToString();
                        }
                        else
                        {
                            return (c as FTPComponent).SourceFileView;
                        }
                    }
                    else if (c is SFTPComponent)
                    {
                        if ((c as SFTPComponent).UseOriginalSourceFileView == true)
                        {
                            return App._resources["OriginalPDF"].ToString();
                        }
                        else
                        {
                            return (c as SFTPComponent).SourceFileView;
                        }
                    }
                    else
                    {
                        // Any component type not tested above has no source text.
                        return string.Empty;
                    }
                }
                else
                {
                    // If values[0] or values[1] is unset, the result is empty text.
                    return string.Empty;
                }
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// No real reverse conversion is done: the result always holds two null entries, whatever
        /// value is passed in.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            return new object[2];
        }
    }

    /// <summary>
    /// To Convertor
    /// </summary>
    public class ToConverter : IMultiValueConverter
    {
        /// <summary>
        /// Follows the same checks as FromConverter but builds destination text. values[2] is read
        /// only for a generate-PDF component, so the array needs a third entry in that case.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values != null)
            {
                if (values[0] != DependencyProperty.UnsetValue && values[1] != DependencyProperty.UnsetValue)
                {
                    Component c = values[0] as Component;
                    if (c is GeneratePDFComponent)
                    {
                        Preset p = values[2] as Preset;
                        // The save-options text is used only when the preset exists, has
                        // References, and holds a "save option" key. Otherwise the component's
                        // PresetNameView is shown.
                        if (p != null && p.References != null && p.References.ContainsKey("save option"))
                        {
                            // Only the first entry in the referenced list is used.
                            SaveOptionsPreset sop = p.References["save option"][0] as SaveOptionsPreset;
                            // A temporary save-options preset shows its selected folder instead of
                            // a name.
                            if (!sop.IsTemporary)
                            {
                                // Outside vendor mode the preset name is first tried as a resource
                                // key, and its resource text is shown if the key exists. A name
                                // with no entry, or any name in vendor mode, is shown as it is.
                                if (!App.VendorMode)
                                {
                                    if (App._resources.Contains(sop.Metadata.Name))
                                    {
                                        return App._resources[sop.Metadata.Name].ToString();
                                    }
                                    else
                                    {
                                        return sop.Metadata.Name;
                                    }
                                }
                                else
                                {
                                    return sop.Metadata.Name;
                                }
                            }
                            else
                            {
                                return sop.SelectedFolder;
                            }
                        }
                        else
                        {
                            return (c as GeneratePDFComponent).PresetNameView;
                        }
                    }
                    else if (c is OpenViewerComponent)
                    {
                        // Opening a viewer always shows the default-viewer resource text as the
                        // destination.
                        return App._resources["DefaultViewer"].ToString();
                    }
                    else if (c is AfterSaveActionComponent)
                    {
                        return (c as AfterSaveActionComponent).ApplicationFileView;
                    }
                    else if (c is AfterSaveCopyComponent)
                    {
                        // When the original destination is used, the resource text is shown
                        // instead of the custom folder.
                        if ((c as AfterSaveCopyComponent).UseOriginalDestinationFileView == true)
                        {
                            return App._resources["OriginalPDF"].ToString();
                        }
                        else
                        {
                            return (c as AfterSaveCopyComponent).CustomDestinationFolderView;
                        }
                    }
                    else if (c is AfterSaveDeleteComponent)
                    {
                        // A delete step shows "-" as its destination.
                        return "-";
                    }
                    else if (c is EmailMapiComponent)
                    {
                        return (c as EmailMapiComponent).ToAddressView;
                    }
                    else if (c is EmailSmtpComponent)
                    {
                        // Both mail kinds show the recipient address as the destination, whatever
                        // the authentication setting.
                        return (c as EmailSmtpComponent).ToAddressView;
                    }
                    else if (c is FTPComponent)
                    {
                        return (c as FTPComponent).UsernameView + "@ftp." + (c as FTPComponent).ServerView + ":" + (c as FTPComponent).PortView + @"\" + (c as FTPComponent).DestinationFolderView;
                    }
                    else if (c is SFTPComponent)
                    {
                        return (c as SFTPComponent).UsernameView + "@sftp." + (c as SFTPComponent).ServerView + ":" + (c as SFTPComponent).PortView + @"\" + (c as SFTPComponent).DestinationFolderView;
                    }

                    else
                    {
                        // Component types not matched above have no destination text.
                        return string.Empty;
                    }
                }
                else
                {
                    return string.Empty;
                }
            }
            else
            {
                return string.Empty;
            }

        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            // Like FromConverter, no reverse value is produced: the result is two null entries.
            return new object[2];
        }
    }
}
