// Stand-in for the Security web service (Security.asmx) that 020 AuthenticatedUser asks through its
// SOAP client; the real sign-in service cannot be had here. A small HttpListener server answering the
// two SOAP 1.1 calls from a role map file (<Users><User name="..."><Role>...</Role></User></Users>),
// re-read on every request:
//   UserHasRole(roles, cred)      true when the user named by cred holds any of the roles
//   IsAdministrator(cred, group)  true when the user holds the group as a role
using System;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml;

namespace SecurityService
{
    public class SecurityServer : IDisposable
    {
        private const string Tns = "http://tempuri.org/";
        private readonly HttpListener listener = new HttpListener();
        private readonly string roleMap;

        public string BaseUrl { get; private set; }

        public SecurityServer(string roleMapFile, int port)
        {
            roleMap = roleMapFile;
            BaseUrl = string.Format("http://localhost:{0}/", port);
            listener.Prefixes.Add(BaseUrl);
            listener.Start();
            new Thread(Loop) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            listener.Close();
        }

        private void Loop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                try { Answer(context); }
                catch (Exception ex)
                {
                    context.Response.StatusCode = 500;
                    Write(context, Envelope(string.Format("<soap:Fault><faultcode>soap:Server</faultcode><faultstring>{0}</faultstring></soap:Fault>", System.Security.SecurityElement.Escape(ex.Message))));
                }
            }
        }

        private void Answer(HttpListenerContext context)
        {
            var request = new XmlDocument();
            request.Load(context.Request.InputStream);
            var ns = new XmlNamespaceManager(request.NameTable);
            ns.AddNamespace("soap", "http://schemas.xmlsoap.org/soap/envelope/");
            ns.AddNamespace("t", Tns);
            XmlNode call = request.SelectSingleNode("/soap:Envelope/soap:Body/*", ns);
            string cred = call.SelectSingleNode("t:cred", ns)?.InnerText ?? "";
            var users = new XmlDocument();
            users.Load(roleMap);
            var held = users.SelectNodes("/Users/User").Cast<XmlElement>()
                .Where(u => u.GetAttribute("name").Equals(cred, StringComparison.OrdinalIgnoreCase))
                .SelectMany(u => u.SelectNodes("Role").Cast<XmlNode>().Select(r => r.InnerText.Trim()))
                .ToList();
            bool result;
            switch (call.LocalName)
            {
                case "UserHasRole":
                    result = call.SelectNodes("t:roles/*", ns).Cast<XmlNode>().Any(r => held.Contains(r.InnerText.Trim()));
                    break;
                case "IsAdministrator":
                    result = held.Contains(call.SelectSingleNode("t:group", ns)?.InnerText ?? "");
                    break;
                default:
                    throw new InvalidOperationException("Unknown operation " + call.LocalName);
            }
            Write(context, Envelope(string.Format("<{0}Response xmlns=\"{1}\"><{0}Result>{2}</{0}Result></{0}Response>", call.LocalName, Tns, result ? "true" : "false")));
        }

        private static string Envelope(string body)
        {
            return "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>" + body + "</soap:Body></soap:Envelope>";
        }

        private static void Write(HttpListenerContext context, string xml)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(xml);
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }
}
