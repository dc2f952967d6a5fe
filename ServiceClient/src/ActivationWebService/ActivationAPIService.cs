// SOAP 1.1 client of the vendor's activation web service, with the surface of a generated web
// reference (parameterless constructor, Url, Proxy). It is written over HttpWebRequest rather than
// SoapHttpClientProtocol: under Mono that class swaps the process's configuration system and the
// WCF clients then find no endpoint. Each call returns the service's XML answer as a string; its
// <ResponseCode> element holds one of ActivationClientLibrary.ActivationResponses (0 = success).
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace ServiceClient.ActivationWebService
{
    public partial class ActivationAPIService
    {
        public const string Namespace = "http://tempuri.org/";

        /// <summary>appSettings key of the service address; the default is this machine's stand-in.</summary>
        public const string UrlSetting = "ActivationAPIServiceUrl";

        private static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly XNamespace Service = Namespace;

        public ActivationAPIService()
        {
            Url = ConfigurationManager.AppSettings[UrlSetting] ?? "http://127.0.0.1:8082/ActivationAPIService.asmx";
        }

        public string Url { get; set; }

        public IWebProxy Proxy { get; set; }

        public string Activate(string key, string oem, string hwid, int quantity, string[] regInfo, bool reactivate)
        {
            return Invoke("Activate", Value("key", key), Value("oem", oem), Value("hwid", hwid), Value("quantity", quantity), Array("regInfo", regInfo), Value("reactivate", reactivate));
        }

        public string ChangeActivation(string oldKey, string key, string oem, string hwid, int quantity, string[] regInfo)
        {
            return Invoke("ChangeActivation", Value("oldKey", oldKey), Value("key", key), Value("oem", oem), Value("hwid", hwid), Value("quantity", quantity), Array("regInfo", regInfo));
        }

        public string DeactivateEx(string key, string oem, string hwid, string[] info)
        {
            return Invoke("DeactivateEx", Value("key", key), Value("oem", oem), Value("hwid", hwid), Array("info", info));
        }

        private static XElement Value(string name, object value)
        {
            return new XElement(Service + name, value);
        }

        private static XElement Array(string name, string[] values)
        {
            return new XElement(Service + name, values == null ? null : values.Select(v => new XElement(Service + "string", v)));
        }

        /// <summary>Posts the call (document/literal, wrapped) and returns the &lt;operation&gt;Result text.</summary>
        private string Invoke(string operation, params XElement[] parameters)
        {
            XElement envelope = new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", Soap),
                new XElement(Soap + "Body", new XElement(Service + operation, parameters)));
            byte[] body = Encoding.UTF8.GetBytes(envelope.ToString(SaveOptions.DisableFormatting));

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Url);
            request.Method = "POST";
            request.ContentType = "text/xml; charset=utf-8";
            request.Headers.Add("SOAPAction", "\"" + Namespace + operation + "\"");
            if (Proxy != null)
                request.Proxy = Proxy;
            using (Stream stream = request.GetRequestStream())
                stream.Write(body, 0, body.Length);

            using (WebResponse response = request.GetResponse())
            using (Stream stream = response.GetResponseStream())
                return (string)XDocument.Load(stream).Root.Element(Soap + "Body").Element(Service + (operation + "Response")).Element(Service + (operation + "Result"));
        }
    }
}
