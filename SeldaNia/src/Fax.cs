using System.IO;
using System.Net.Http;
using PlanetFaxAPI.Models;

namespace SeldaNia
{
    public static class Fax
    {
        /// <summary>
        /// Sends the PDF at <see cref="App.PdfPath"/> to one contact and returns when the upload is done,
        /// because the caller may shut the program down right after.
        /// </summary>
        /// <returns>Whether the server took the fax.</returns>
        public static bool SendFax(string contactType, int contactId, int userId, string authKey, bool coverSheet, string comment, string subject, string coverTemplate)
        {
            return Send(App.PdfPath, new SendFaxRequest
            {
                ContactType = contactType,
                ContactID = contactId,
                UserID = userId,
                AuthKey = authKey,
                CoverSheet = coverSheet,
                Comment = comment,
                Subject = subject,
                CoverTemplate = coverTemplate
            });
        }

        internal static bool Send(string pdfPath, SendFaxRequest r)
        {
            if (File.Exists(pdfPath))
            {
                r.FileName = Path.GetFileName(pdfPath);
                r.Document = File.ReadAllBytes(pdfPath);
            }
            var client = Lib.SharedClient;
            var request = client.PostAsync(Session.BASEAPIADDR + "Fax/SendFax", Lib.ObjToHttp(r));
            return request.Result.IsSuccessStatusCode;
        }
    }
}
