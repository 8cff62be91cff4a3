// Stand-in for the licence web service (SOAP 1.1, LicenseService.asmx, method AuthenticateLicense4) of the
// GM licence agent (043 EvmeVik.LicensingService). The real service can't be had; this one knows no key and
// answers every request with the refusal InvalidKey. It never authenticates and holds no keys.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml;

namespace LicenseService4StandIn
{
    public class RefusingLicenseService4 : IDisposable
    {
        private const string NAMESPACE = "http://tempuri.org/";

        private readonly HttpListener _listener = new HttpListener();

        /// <summary>Listens on http://127.0.0.1:port/ (any path).</summary>
        public RefusingLicenseService4(int port)
        {
            _listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        }

        /// <summary>Number of AuthenticateLicense4 requests answered.</summary>
        public int Requests { get; private set; }

        public void Start()
        {
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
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
            XmlElement call = request.GetElementsByTagName("AuthenticateLicense4", NAMESPACE)[0] as XmlElement;
            if (call == null)
            {
                Respond(ctx, 500, "<soap:Fault><faultcode>soap:Client</faultcode><faultstring>Unknown request.</faultstring></soap:Fault>");
                return;
            }
            XmlNode key = call["licenseKey", NAMESPACE];
            Console.WriteLine("AuthenticateLicense4 key=" + (key != null ? key.InnerText : "") + ": InvalidKey");
            Requests++;
            Respond(ctx, 200,
                "<AuthenticateLicense4Response xmlns=\"" + NAMESPACE + "\"><AuthenticateLicense4Result>" +
                "<Status>InvalidKey</Status><ErrorMessage>The license key is not known.</ErrorMessage>" +
                "</AuthenticateLicense4Result></AuthenticateLicense4Response>");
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
