// Stand-in for the vendor's activation web service (SOAP: Activate, ChangeActivation, DeactivateEx).
// It stands for a licence server and knows no product key, so it refuses every call: the answer's
// <ResponseCode> is never 0 (success). Run it as a console program or host it in a test.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace Stubs.ActivationService
{
    public class ActivationServiceStandIn : IDisposable
    {
        private static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly XNamespace Service = "http://tempuri.org/";
        private HttpListener listener;

        public string Url { get; private set; }

        /// <summary>The refusal for each operation (codes of ActivationClientLibrary.ActivationResponses).</summary>
        public static int ResponseCode(string operation)
        {
            switch (operation)
            {
                case "Activate": return 1;          // INVALID_STICKER: the key is unknown
                case "ChangeActivation": return 31; // STICKER_NOT_FOUND_ACT: the old key is unknown
                case "DeactivateEx": return 13;     // NO_ACTIV_FOUND: no activation is recorded
                default: return -1;
            }
        }

        public void Start(int port)
        {
            Url = "http://127.0.0.1:" + port + "/ActivationAPIService.asmx";
            listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    Answer(context);
                }
                catch (Exception e)
                {
                    Console.WriteLine("Bad request: " + e.Message);
                    context.Response.StatusCode = 400;
                    context.Response.Close();
                }
            }
        }

        private static void Answer(HttpListenerContext context)
        {
            XElement call;
            using (StreamReader reader = new StreamReader(context.Request.InputStream))
                call = (XElement)XDocument.Parse(reader.ReadToEnd()).Root.Element(Soap + "Body").FirstNode;
            string operation = call.Name.LocalName;
            int code = ResponseCode(operation);
            if (call.Name.Namespace != Service || code < 0)
                throw new InvalidOperationException("unknown operation " + call.Name);
            string result = new XElement("Response", new XElement("ResponseCode", code)).ToString(SaveOptions.DisableFormatting);
            XDocument envelope = new XDocument(new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", Soap),
                new XElement(Soap + "Body", new XElement(Service + (operation + "Response"), new XElement(Service + (operation + "Result"), result)))));
            byte[] body = Encoding.UTF8.GetBytes(envelope.Declaration + envelope.ToString(SaveOptions.DisableFormatting));
            Console.WriteLine(operation + " refused with ResponseCode " + code);
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        public void Dispose()
        {
            if (listener != null)
                listener.Close();
        }

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8082;
            using (ActivationServiceStandIn service = new ActivationServiceStandIn())
            {
                service.Start(port);
                Console.WriteLine("Activation service stand-in listening on " + service.Url + " (Enter stops it)");
                Console.ReadLine();
            }
        }
    }
}
