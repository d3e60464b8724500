// Stand-in for the content server the client browses and downloads from. It answers from its data folder
// (data/ beside the exe unless given), on http://127.0.0.1:<port>:
//
//   ContentServer.exe <port> [dataFolder]
//
// Requests (GET; the answers are XML in the wire format of Common.WireFormat, or files):
//   /configuration?model=<DeviceModel>
//       data/configuration/<model>.xml (a ConfigurationResponse); 404 for a model it has none for.
//   /catalog/<catalogue id>[?node=<node key>[&session=<session>]]
//       from data/catalogs/<id>.xml (the catalogue's whole tree): a Catalog20 with this run's Session whose
//       Root (with the catalogue's entity) holds the node asked for (the root when none) with its entity, its
//       children with theirs and their children bare (Key and Value only), plus the DataBlocks their icons use.
//       A session other than this run's gives the error "416", an unknown node "404": a Catalog20 with an Error
//       table (<Error><Error key="416"><Message><BodyText Value="..."/></Message></Error></Error>).
//   /compatibility
//       a page naming the phone models that data/configuration has a configuration for.
//   /files/<path>
//       data/files/<path>, typed by its extension; 403 for the file of any purchase option that is not free:
//       a paid item's file is never served.
//   /payment?item=<entity id>&option=<purchase option id>
//       a PaymentMethodsResponse: the PaymentMethods of data/payment/methods.xml offered for that option (those
//       whose Options list it, or all when a method has no Options) in Methods, by method key; the error "404"
//       for an item or option that is not a paid option of the catalogues.
//   /purchase?item=<entity id>&option=<purchase option id>&method=<method key>   (POST, the answers as a form)
//       the billing stand-in: a PaymentMethods whose Error table says "402", not paid, for every purchase; "404"
//       as above or for a method not offered. Only a test's own call of PayNext on this object makes the next
//       purchase answer paid (an empty PaymentMethods); the item's file is still never served.
// "{server}" in the data stands for http://127.0.0.1:<port>.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;
using System.Xml.Linq;

namespace ContentServer
{
    /// <summary>
    /// The content server stand-in: an HttpListener on 127.0.0.1 answering from the data folder.
    /// </summary>
    public class Server
    {
        private const string RootKey = "_#r00t#_";

        #region Members
        private readonly HttpListener m_listener = new HttpListener();
        private readonly string m_data;
        private readonly string m_address;
        private readonly string m_session = DateTime.UtcNow.Ticks.ToString("x");
        private readonly HashSet<string> m_paidFiles;
        private readonly HashSet<string> m_paidOptions;
        private int m_paid;
        #endregion

        public static void Main(string[] args)
        {
            string data = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
            Server server = new Server(int.Parse(args[0]), data);
            server.Start();
            Console.WriteLine("Content server stand-in on " + server.Address + ", data in " + data);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// A server on the port, answering from the data folder.
        /// </summary>
        public Server(int port, string dataFolder)
        {
            m_address = "http://127.0.0.1:" + port;
            m_data = dataFolder;
            m_listener.Prefixes.Add(m_address + "/");
            m_paidFiles = new HashSet<string>(Directory.GetFiles(Path.Combine(m_data, "catalogs"), "*.xml")
                .SelectMany(file => XElement.Load(file).Descendants("PurchaseOption"))
                .Where(option => (string)option.Attribute("Free") != "true")
                .Select(option => (string)option.Element("DownloadDetails").Attribute("UriAddress"))
                .Select(uri => uri.Replace("{server}/files/", "")));
            m_paidOptions = new HashSet<string>(Directory.GetFiles(Path.Combine(m_data, "catalogs"), "*.xml")
                .SelectMany(file => XElement.Load(file).Descendants("PurchaseOption"))
                .Where(option => (string)option.Attribute("Free") != "true")
                .Select(option => (string)option.Parent.Parent.Attribute("Id") + "/" + (string)option.Attribute("Id")));
        }

        /// <summary>The server's address, http://127.0.0.1:port.</summary>
        public string Address
        {
            get { return m_address; }
        }

        /// <summary>
        /// Starts answering, on a background thread.
        /// </summary>
        public void Start()
        {
            m_listener.Start();
            Thread thread = new Thread(Serve);
            thread.IsBackground = true;
            thread.Start();
        }

        public void Stop()
        {
            m_listener.Close();
        }

        /// <summary>
        /// Makes the next purchase answer paid. For tests only: the program can reach nothing that calls it.
        /// </summary>
        public void PayNext()
        {
            lock (m_paidOptions)
            {
                m_paid++;
            }
        }

        private void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = m_listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(delegate { Answer(context); });
            }
        }

        private void Answer(HttpListenerContext context)
        {
            HttpListenerResponse response = context.Response;
            string path = HttpUtility.UrlDecode(context.Request.Url.AbsolutePath).TrimStart('/');
            string model = context.Request.QueryString["model"];
            try
            {
                if (path.Contains(".."))
                {
                    response.StatusCode = 403;
                }
                else if (path == "configuration" && model != null)
                {
                    Send(response, "text/xml; charset=utf-8", Encoding.UTF8.GetBytes(Load(Path.Combine("configuration", Path.GetFileName(model) + ".xml")).ToString()));
                }
                else if (path.StartsWith("catalog/"))
                {
                    XElement reply = Browse(path.Substring(8), context.Request.QueryString["node"], context.Request.QueryString["session"]);
                    Send(response, "text/xml; charset=utf-8", Encoding.UTF8.GetBytes(reply.ToString()));
                }
                else if (path == "payment" || path == "purchase" && context.Request.HttpMethod == "POST")
                {
                    XElement reply = Pay(path, context.Request.QueryString["item"], context.Request.QueryString["option"], context.Request.QueryString["method"]);
                    Send(response, "text/xml; charset=utf-8", Encoding.UTF8.GetBytes(reply.ToString()));
                }
                else if (path == "compatibility")
                {
                    string models = string.Join(", ", Directory.GetFiles(Path.Combine(m_data, "configuration"), "*.xml").Select(Path.GetFileNameWithoutExtension).OrderBy(m => m));
                    Send(response, "text/html; charset=utf-8", Encoding.UTF8.GetBytes("<html><body><h1>Supported phones</h1><p>Catalogues are available for these phone models: "
                        + models + ".</p></body></html>"));
                }
                else if (path.StartsWith("files/") && m_paidFiles.Contains(path.Substring(6)))
                {
                    response.StatusCode = 403;
                }
                else if (path.StartsWith("files/"))
                {
                    Send(response, MimeMapping.GetMimeMapping(path), File.ReadAllBytes(Path.Combine(m_data, path)));
                }
                else
                {
                    response.StatusCode = 404;
                }
            }
            catch (IOException ex)
            {
                // A file that is not there; a transfer that the client dropped has sent its headers already.
                if (!(ex.InnerException is System.Net.Sockets.SocketException))
                {
                    response.StatusCode = 404;
                }
            }
            Console.WriteLine(response.StatusCode + " " + context.Request.Url.PathAndQuery);
            response.Close();
        }

        private static void Send(HttpListenerResponse response, string contentType, byte[] body)
        {
            response.ContentType = contentType;
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
        }

        /// <summary>
        /// A data file, with "{server}" replaced.
        /// </summary>
        private XElement Load(string file)
        {
            return XElement.Parse(File.ReadAllText(Path.Combine(m_data, file)).Replace("{server}", m_address));
        }

        /// <summary>
        /// The catalogue cut to the node asked for: see the top of this file.
        /// </summary>
        private XElement Browse(string catalogId, string nodeKey, string session)
        {
            XElement catalog = Load(Path.Combine("catalogs", Path.GetFileName(catalogId) + ".xml"));
            XElement reply = new XElement("Catalog20", catalog.Attributes(), new XAttribute("Session", m_session));
            XElement root = catalog.Element("Root");
            XElement node = nodeKey == null ? root : root.Descendants("Node").FirstOrDefault(n => (string)n.Attribute("Key") == nodeKey);
            if (session != null && session != m_session)
            {
                return Error(reply, "416", "The catalogue has changed since it was opened.");
            }
            if (node == null)
            {
                return Error(reply, "404", "There is no such folder in the catalogue.");
            }
            XElement tree = node == root ? Cut(root, 2) : new XElement("Root", new XAttribute("Key", RootKey), root.Element("Entity"), Cut(node, 2));
            HashSet<string> blocks = new HashSet<string>(tree.Descendants("Icon").Select(icon => (string)icon.Attribute("DataBlock")));
            reply.Add(new XElement("DataBlocks", catalog.Elements("DataBlocks").Elements().Where(block => blocks.Contains((string)block.Attribute("key")))));
            reply.Add(tree);
            return reply;
        }

        /// <summary>
        /// The node with its entity and depth levels of children; the deepest level bare.
        /// </summary>
        private static XElement Cut(XElement node, int depth)
        {
            return new XElement(node.Name, node.Attributes(), node.Element("Value"),
                depth == 0 ? null : node.Element("Entity"),
                depth == 0 ? null : node.Elements("Node").Select(child => Cut(child, depth - 1)));
        }

        /// <summary>
        /// The payment methods of a price option, or the billing's answer to its purchase: see the top of this file.
        /// </summary>
        private XElement Pay(string request, string item, string option, string method)
        {
            XElement reply = new XElement(request == "payment" ? "PaymentMethodsResponse" : "PaymentMethods");
            if (!m_paidOptions.Contains(item + "/" + option))
            {
                return Error(reply, "404", "The item has no such price.");
            }
            List<XElement> methods = Load(Path.Combine("payment", "methods.xml")).Elements("PaymentMethods")
                .Where(m => m.Attribute("Options") == null || ((string)m.Attribute("Options")).Split(' ').Contains(option)).ToList();
            if (request == "payment")
            {
                reply.Add(new XElement("Methods", methods));
                return reply;
            }
            if (!methods.Exists(m => (string)m.Attribute("key") == method))
            {
                return Error(reply, "404", "The item cannot be paid this way.");
            }
            lock (m_paidOptions)
            {
                if (m_paid > 0)
                {
                    m_paid--;
                    return reply;
                }
            }
            return Error(reply, "402", "The payment was declined; the item is not paid for.");
        }

        private static XElement Error(XElement reply, string code, string text)
        {
            reply.Add(new XElement("Error", new XElement("Error", new XAttribute("key", code),
                new XElement("Message", new XElement("BodyText", new XAttribute("Value", text))))));
            return reply;
        }
    }
}
