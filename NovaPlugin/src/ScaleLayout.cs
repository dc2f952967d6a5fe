/*
 * Rescales the stored layouts of a watermark preset after its content has changed. Run takes a
 * preset id and an OEM id, fetches the preset from the WAF service and measures the watermark's
 * new size: text is laid out with WPF FormattedText, and images are loaded as BitmapImage, either
 * directly or inside an impersonation scope. The size is converted to thousandths of a millimetre.
 * Every child preset returned by GetAllChildren then gets its OriginalWidth and OriginalHeight
 * replaced and its scale values adjusted so that scale times size is unchanged, and is saved back
 * with UpdatePreset.
 */
using System;
using System.Linq;
using System.IO;
using System.Collections.ObjectModel;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Resources;
using System.Xml;
using NovaPlugin.ServiceReference;


namespace NovaPlugin
{
    enum AnchorType
    {
        Left,
        Right,
        Top,
        Bottom,
        Horizontal,
        Vertical
    }

    enum MeasurementUnit
    {
        Millimeter,
        Centimeter,
        Inch
    }

    public enum LayoutObjectType
    {
        ImageWatermark,
        TextWatermark,
        Overlay,
        Signature,
        Content
    }

    public class ScaleLayout : WAFServicePlugin.IPlugin
    {
        #region IPlugin Members

        /// <summary>
        /// Returns true only when every child preset was updated, and false when the measured size
        /// is zero or any step throws. Updates are sent one child at a time, so a failure partway
        /// through leaves the earlier children already saved.
        /// </summary>
        public bool Run(params object[] list)
        {
            try
            {
                string input = list[0] as string;
                // list[0] must be a string such as "<guid>;<oemId>". Empty segments are dropped,
                // so "id;;oem" still yields two parts. A missing part throws, and the catch below
                // turns that into false.
                string[] param = input.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                Guid watermarkId;
                watermarkId = Guid.Parse(param[0]);
                string oemId = param[1];
                WAFServiceContractClient client = new WAFServiceContractClient("BasicHttpBinding_WAFServiceContract");
                Preset newWatermark = client.GetPreset(watermarkId, oemId);

                double width = 0;
                double height = 0;

                using (StringReader stringReader = new StringReader(newWatermark.Data))
                {
                    var xdoc = new XmlDocument();
                    xdoc.Load(stringReader);

                    // Only the first matching element of each tag is read. If the preset is
                    // neither a text nor an image watermark, width and height stay 0 and Run
                    // returns false below.
                    if (xdoc.GetElementsByTagName("TextWatermarksPreset").Count > 0)//TextWatermark indicator
                    {
                        // Local Variables
                        string text = xdoc.GetElementsByTagName("WatermarkText")[0].InnerText;
                        int fontSize = Convert.ToInt32(xdoc.GetElementsByTagName("FontSize")[0].InnerText);  								

                        // Create WPF Text Watermark object
                        System.Drawing.Font tempFont = new System.Drawing.Font(xdoc.GetElementsByTagName("FontName")[0].InnerText, fontSize);
                        FontFamily _fontFamily = new FontFamily(tempFont.Name);
                        FontStyle _fontStyle = Convert.ToBoolean(xdoc.GetElementsByTagName("Italic")[0].InnerText) == true ? FontStyles.Italic : FontStyles.Normal;
                        // A false Bold flag maps to Medium weight, not Normal, and the weight
                        // affects the measured width.
                        FontWeight _fontWeight = Convert.ToBoolean(xdoc.GetElementsByTagName("Bold")[0].InnerText) == true ? FontWeights.Bold : FontWeights.Medium;
                        Typeface _typeFace = new Typeface(_fontFamily, _fontStyle, _fontWeight, FontStretches.Normal);
                        // FormattedText reports its size in device-independent units of 1/96 inch,
                        // which is the unit the conversion below expects.
                        FormattedText fText = new FormattedText(text, System.Globalization.CultureInfo.CurrentUICulture, FlowDirection.LeftToRight, _typeFace, fontSize, System.Windows.Media.Brushes.Black);

                        width = fText.Width;
                        height = fText.Height;
                    }
                    else if (xdoc.GetElementsByTagName("ImageWatermarksPreset").Count > 0)//ImageWatermark indicator
                    {
                        // Check to see if the image is local, or from a share
                        if (xdoc.GetElementsByTagName("Location")[0].InnerText == "Local")
                        {
                            BitmapImage image = new BitmapImage(new Uri(xdoc.GetElementsByTagName("ImageFile")[0].InnerText, UriKind.RelativeOrAbsolute));
                            width = image.Width;
                            height = image.Height;
                        }
                        else
                        {
                            // Images that are not local are loaded while impersonating the user
                            // named in the preset, with an empty domain argument.
                            using (Tools.Impersonator imp = new Tools.Impersonator(xdoc.GetElementsByTagName("UserName")[0].InnerText, "", xdoc.GetElementsByTagName("Password")[0].InnerText))
                            {
                                BitmapImage image = new BitmapImage(new Uri(xdoc.GetElementsByTagName("ImageFile")[0].InnerText, UriKind.RelativeOrAbsolute));
                                width = image.Width;
                                height = image.Height;
                            }
                        }
                    }
                }

                // Converts 1/96-inch units to thousandths of a millimetre: 96 units become 1 inch,
                // then 25.4 mm, then 25400.
                width /= 96;
                width *= 25.4;
                width *= 1000;

                height /= 96;
                height *= 25.4;
                height *= 1000;

                // This check runs after the conversion. A zero dimension would make the scale
                // division below produce infinity.
                if (width == 0 || height == 0)
                    return false;

                Collection<Preset> presets  = client.GetAllChildren(watermarkId, oemId);

                foreach (Preset p in presets)
                {
                    using (StringReader stringReader = new StringReader(p.Data))
                    {
                        var xdoc = new XmlDocument();
                        xdoc.Load(stringReader);
                        double oriWidth = Convert.ToDouble(xdoc.GetElementsByTagName("OriginalWidth")[0].InnerText);
                        double oriHeight = Convert.ToDouble(xdoc.GetElementsByTagName("OriginalHeight")[0].InnerText);
                        double scaleValuesX = Convert.ToDouble(xdoc.GetElementsByTagName("ScaleValues")[0].ChildNodes[0].InnerText);
                        double scaleValuesY = Convert.ToDouble(xdoc.GetElementsByTagName("ScaleValues")[0].ChildNodes[3].InnerText);
                        
                        xdoc.GetElementsByTagName("OriginalWidth")[0].InnerText = width.ToString();
                        xdoc.GetElementsByTagName("OriginalHeight")[0].InnerText = height.ToString();
                        // New scale = old scale × old size ÷ new size, which keeps scale × size
                        // constant. With scale 2, OriginalWidth 10000 and a new width of 20000,
                        // the scale becomes 1. Only the first and fourth child nodes of
                        // ScaleValues are changed.
                        xdoc.GetElementsByTagName("ScaleValues")[0].ChildNodes[0].InnerText = (scaleValuesX * oriWidth / width).ToString();
                        xdoc.GetElementsByTagName("ScaleValues")[0].ChildNodes[3].InnerText = (scaleValuesY * oriHeight / height).ToString();
                        var stw = new System.IO.StringWriter();
                        xdoc.Save(stw);

                        // The whole edited document is reserialized into Data before this child's
                        // UpdatePreset call.
                        p.Data = stw.ToString();

                        client.UpdatePreset(p, oemId);
                    }
                }
            }
            catch (Exception ex)
            {
                string falsa = ex.Message;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the plugin's fixed name; Run does not depend on it.
        /// </summary>
        public string GetName()
        {
            return "ScaleLayout";
        }

        #endregion
    }
}
