// Stand-in for the WCF host of IArmorBlitzServerServices: SOAP 1.1 over HTTP (what BasicHttpBinding sends),
// namespace http://tempuri.org/, on 127.0.0.1 only.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;

namespace ArmorBlitz.GameServer
{
    /// <summary>
    /// Serves the two game-server operations as SOAP 1.1 over an HttpListener on 127.0.0.1. Start
    /// opens the listener and runs a loop that hands each request to its own task. That task parses
    /// the envelope, passes the body's first element to ServerServices and writes the result back
    /// as OpResponse/OpResult. A malformed or unknown request gets an s:Client fault with status
    /// 500, and Stop closes the listener, which ends the loop.
    /// </summary>
    public class SoapServer
    {
        static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        static readonly XNamespace Tns = "http://tempuri.org/";

        readonly HttpListener listener = new HttpListener();
        readonly ServerServices services;

        public int Port { get; }
        public string Url => "http://127.0.0.1:" + Port + "/";

        public SoapServer(int port, ServerServices services)
        {
            Port = port;
            this.services = services;
            listener.Prefixes.Add(Url);
        }

        public void Start()
        {
            listener.Start();
            Task.Run(AcceptLoop);
        }

        public void Stop()
        {
            listener.Close();
        }

        async Task AcceptLoop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception) when (!listener.IsListening)
                {
                    return;
                }
                catch (HttpListenerException)
                {
                    continue;
                }
                _ = Task.Run(() => Answer(context));
            }
        }

        void Answer(HttpListenerContext context)
        {
            HttpListenerResponse response = context.Response;
            try
            {
                if (context.Request.HttpMethod != "POST")
                {
                    response.StatusCode = 405;
                    response.Close();
                    return;
                }

                XElement reply;
                try
                {
                    XDocument request = XDocument.Load(context.Request.InputStream);
                    reply = Call(request);
                }
                catch (Exception e) when (e is XmlException || e is FormatException || e is InvalidDataException)
                {
                    Console.WriteLine("bad request: " + e.Message);
                    response.StatusCode = 500;
                    reply = new XElement(Soap + "Fault",
                        new XElement("faultcode", "s:Client"),
                        new XElement("faultstring", e.Message));
                }

                XDocument envelope = new XDocument(
                    new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "s", Soap),
                        new XElement(Soap + "Body", reply)));
                response.ContentType = "text/xml; charset=utf-8";
                using (XmlWriter writer = XmlWriter.Create(response.OutputStream, new XmlWriterSettings { Encoding = new UTF8Encoding(false) }))
                {
                    envelope.Save(writer);
                }
                response.Close();
            }
            catch (Exception e)
            {
                Console.WriteLine("error answering a request: " + e);
                try { response.Abort(); } catch (Exception) { }
            }
        }

        // The operation is the body's first element: <Op xmlns="http://tempuri.org/"><param>...</param></Op>.
        XElement Call(XDocument request)
        {
            XElement operation = request.Root?.Element(Soap + "Body")?.Elements().FirstOrDefault();
            if (operation == null || operation.Name.Namespace != Tns)
                throw new InvalidDataException("no http://tempuri.org/ operation in the SOAP body");

            // The operation is chosen by the body element's name, and the SOAPAction header is
            // never read, whereas WCF chooses it by that header's action.
            string op = operation.Name.LocalName;
            string result;
            switch (op)
            {
                case "LogInUser":
                {
                    string userEmail = Param(operation, "userEmail");
                    DateTime loginTime = XmlConvert.ToDateTime(Param(operation, "loginTime"), XmlDateTimeSerializationMode.Utc);
                    result = services.LogInUser(userEmail, loginTime);
                    Console.WriteLine("LogInUser " + userEmail + " -> " + result);
                    break;
                }
                case "SendServerRequest":
                {
                    result = services.SendServerRequest(Param(operation, "request"));
                    Console.WriteLine("SendServerRequest -> " + (result.Length > 200 ? result.Substring(0, 200) + "..." : result));
                    break;
                }
                default:
                    throw new InvalidDataException("unknown operation " + op);
            }

            return new XElement(Tns + (op + "Response"), new XElement(Tns + (op + "Result"), result));
        }

        static string Param(XElement operation, string name)
        {
            XElement param = operation.Element(Tns + name);
            if (param == null)
                throw new InvalidDataException("missing parameter " + name);
            return param.Value;
        }
    }
}
