/*
 * Builds a lookup from feature key names to integer feature codes. All entries are added in the
 * constructor, so each new FeaturesCodes instance carries its own full copy of the table. Callers
 * read or change that table through the public featuresCodes field.
 */
using System.Collections.Generic;

namespace ProfileManager
{
    class FeaturesCodes
    {
        /// <summary>
        /// This field is public and writable, so any caller can add, remove or replace entries, or
        /// swap the whole dictionary.
        /// </summary>
        public Dictionary<string, int> featuresCodes;
        public FeaturesCodes()
        {
            // The default comparer makes the keys case-sensitive. Reading a name that is not
            // listed through the indexer throws KeyNotFoundException, while TryGetValue returns
            // false instead.
            featuresCodes = new Dictionary<string, int>();
            // Add throws ArgumentException on a repeated key, so listing a name twice here would
            // make the constructor fail. The codes rise with each entry but are not contiguous: 5,
            // 33 and 34 are absent. That leaves 68 entries whose highest code is 71, so the entry
            // count cannot stand in for the largest code.
            featuresCodes.Add("pdfManagePageSizes", 1);
            featuresCodes.Add("pdfManageProfiles", 2);
            featuresCodes.Add("pdfLanguageCodes", 3);
            featuresCodes.Add("pdfLanguages", 4);
            featuresCodes.Add("pdfSharePrinter", 6);
            featuresCodes.Add("pdfRemoteDesktop", 7);
            featuresCodes.Add("pdfOsSaveDialog", 8);
            featuresCodes.Add("pdfBasicSaveDialog", 9);
            featuresCodes.Add("pdfExtendedSaveDialog", 10);
            featuresCodes.Add("pdfDocumentInfo", 11);
            featuresCodes.Add("pdfDocumentInfoExtra", 12);
            featuresCodes.Add("pdfViewerOptions", 13);
            featuresCodes.Add("pdfSave", 14);
            featuresCodes.Add("pdfAfterSaveAction", 15);
            featuresCodes.Add("pdfAfterSaveActionExtra", 16);
            featuresCodes.Add("pdfFonts", 17);
            featuresCodes.Add("pdfBookmarks", 18);
            featuresCodes.Add("pdfLinks", 19);
            featuresCodes.Add("pdfImageWatermarks", 20);
            featuresCodes.Add("pdfImageWatermarksExtra", 21);
            featuresCodes.Add("pdfTextWatermarks", 22);
            featuresCodes.Add("pdfOverlay", 23);
            featuresCodes.Add("pdfCompressGraphics", 24);
            featuresCodes.Add("pdfDownsampleGraphics", 25);
            featuresCodes.Add("pdfConvertGraphics", 26);
            featuresCodes.Add("pdfFileCertificate", 27);
            featuresCodes.Add("pdfSystemCertificate", 28);
            featuresCodes.Add("pdfSignatures", 29);
            featuresCodes.Add("pdfSecurity", 30);
            featuresCodes.Add("pdfEmail", 31);
            featuresCodes.Add("pdfSmtp", 32);
            featuresCodes.Add("pdfAdvanced", 35);
            featuresCodes.Add("pdfAdvancedExtra", 36);
            featuresCodes.Add("pdfMacros", 37);
            featuresCodes.Add("pdfNAndUp", 38);
            featuresCodes.Add("pdfHeaderFooter", 39);
            featuresCodes.Add("pdfWord", 40);
            featuresCodes.Add("pdfExcel", 41);
            featuresCodes.Add("pdfPowerpoint", 42);
            featuresCodes.Add("pdfPublisher", 43);
            featuresCodes.Add("pdfVisio", 44);
            featuresCodes.Add("pdfInternetExplorer", 45);
            featuresCodes.Add("pdfFirefox", 46);
            featuresCodes.Add("pdfChrome", 47);
            featuresCodes.Add("pdfOpera", 48);
            featuresCodes.Add("pdfFontSubsetEmbedTreshold", 49);
            featuresCodes.Add("pdfPdfVersion", 50);
            featuresCodes.Add("pdfPdfA", 51);
            featuresCodes.Add("pdfLinearization", 52);
            featuresCodes.Add("pdfPdfX", 53);
            featuresCodes.Add("pdfBuyCertificate", 54);
            featuresCodes.Add("pdfLocalDestination", 55);
            featuresCodes.Add("pdfNetworkDestination", 56);
            featuresCodes.Add("pdfFtpDestination", 57);
            featuresCodes.Add("pdfS3Destination", 58);
            featuresCodes.Add("pdfSecurity40BitAnd128Bit", 59);
            featuresCodes.Add("pdfSecurity128Bit", 60);
            featuresCodes.Add("pdfSecurityAes", 61);
            featuresCodes.Add("pdfSendEmailMapi", 62);
            featuresCodes.Add("pdfAppendInsert", 63);
            featuresCodes.Add("pdfExtraViewerOptions", 64);
            featuresCodes.Add("pdfAllowCOM", 65);
            featuresCodes.Add("pdfStandardSaveDialog", 66);
            featuresCodes.Add("pdfSavePredefined", 67);
            featuresCodes.Add("pdfAfterSaveCommand", 68);
            featuresCodes.Add("pdfFTP", 69);
            featuresCodes.Add("pdfSFTP", 70);
            featuresCodes.Add("pdfXMPMetadata", 71);
        }
    }
}
