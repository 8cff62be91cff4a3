// Stand-in for the licence web service (SOAP 1.1, LicenseService.asmx, methods AuthenticateLicense3 of the
// CapSure2 licence client (041 CyteBex.LicensingService) and AuthenticateLicense4 of the GM licence agent
// (043 EvmeVik.LicensingService)). The real service can't be had; this one refuses
// every request with the refusal it was started with, and never authenticates. It holds no keys.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml;

namespace LicenseServiceStandIn
{
    /// <summary>The refusals the licence client handles (LicenseServiceStatus).</summary>
    public enum Refusal
    {
        InvalidKey,
        ProductIdMismatch,
        MachineIdMismatch,
        LicenseExpired,
        LicenseNotActive,
        InvalidRequest
    }

    public class RefusingLicenseService : IDisposable
    {
        private const string NAMESPACE = "http://tempuri.org/";

        private readonly HttpListener _listener = new HttpListener();
        private readonly Refusal _refusal;
        private Thread _thread;

        /// <summary>Listens on http://127.0.0.1:port/ (any path).</summary>
        public RefusingLicenseService(int port, Refusal refusal)
        {
            _refusal = refusal;
            _listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        }

        /// <summary>Number of AuthenticateLicense3/4 requests answered.</summary>
        public int Requests { get; private set; }

        public void Start()
        {
            _listener.Start();
            _thread = new Thread(Serve) { IsBackground = true };
            _thread.Start();
        }

        public void Dispose()
        {
            _listener.Close();
        }

        private void Serve()
        {
            while (true)
            {
                HttpListenerContext ctx;
                try
                {
                    ctx = _listener.GetContext();
                }
                catch
                {
                    return;
                }
                try
                {
                    Answer(ctx);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Request failed: " + ex.Message);
                }
            }
        }

        private void Answer(HttpListenerContext ctx)
        {
            XmlDocument request = new XmlDocument();
            using (StreamReader reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
                request.LoadXml(reader.ReadToEnd());
            XmlElement call = (request.GetElementsByTagName("AuthenticateLicense3", NAMESPACE)[0] ?? request.GetElementsByTagName("AuthenticateLicense4", NAMESPACE)[0]) as XmlElement;
            if (call == null)
            {
                Respond(ctx, 500, "<soap:Fault><faultcode>soap:Client</faultcode><faultstring>Unknown request.</faultstring></soap:Fault>");
                return;
            }
            string key = Text(call, "licenseKey");
            string method = call.LocalName;
            Console.WriteLine(method + " key=" + key + " product=" + Text(call, "productId") + ": " + _refusal);
            Requests++;

            Respond(ctx, 200,
                "<" + method + "Response xmlns=\"" + NAMESPACE + "\"><" + method + "Result>" +
                "<Status>" + _refusal + "</Status><ErrorMessage>" + Escape(Messages[(int)_refusal]) + "</ErrorMessage>" +
                "<LicenseKey>" + Escape(key) + "</LicenseKey><MachineId>" + Escape(Text(call, "machineId")) + "</MachineId>" +
                "<IsActive>false</IsActive><PollServer>false</PollServer>" +
                "</" + method + "Result></" + method + "Response>");
        }

        private static readonly string[] Messages =
        {
            "The license key is not known.",
            "The license key is for another product.",
            "The license key is activated on another machine.",
            "The license has expired.",
            "The license is not active.",
            "The license request could not be verified."
        };

        private static string Text(XmlElement call, string name)
        {
            XmlNode node = call[name, NAMESPACE];
            return node == null ? "" : node.InnerText;
        }

        private static string Escape(string s)
        {
            return System.Security.SecurityElement.Escape(s ?? "");
        }

        private static void Respond(HttpListenerContext ctx, int status, string body)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(
                "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>" +
                body + "</soap:Body></soap:Envelope>");
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = "text/xml; charset=utf-8";
            ctx.Response.ContentLength64 = bytes.Length;
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.Close();
        }
    }
}
