using System;
using System.IO;
using System.Net;
using Aldavo.Common;
using Aldavo.Common.DataTypes;
using Aldavo.Common.DataTypes.Configuration10;
using Aldavo.Common.DataTypes.Preminet20;
using Aldavo.Common.Queueing;
using Common;

namespace Engine
{
    /// <summary>
    /// The content server: the phone model's configuration (NetServerConnect) and catalogue browsing
    /// (CMD_CATALOG_BROWSE). Requests are plain GETs at settings.ServerAddress, through settings.ProxyAddress,
    /// answered with the XML that WireFormat reads.
    /// </summary>
    public class ServerService
    {
        #region Members
        private readonly MainEngine m_engine;
        #endregion

        /// <summary>
        /// Registers the server's commands.
        /// </summary>
        public ServerService(MainEngine engine)
        {
            m_engine = engine;
            engine.Handle(ECommandNumber.NetServerConnect, OnNetServerConnect);
            engine.Handle(ECommandNumber.CMD_CATALOG_BROWSE, OnCatalogBrowse);
        }

        /// <summary>
        /// A request through the proxy of the settings (none when empty), timing out after ServerTimeOut ms
        /// without an answer or without data.
        /// </summary>
        internal static HttpWebRequest CreateRequest(string uri, ISettings settings)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
            request.Proxy = settings.ProxyAddress.Length == 0 ? null : new WebProxy(settings.ProxyAddress);
            request.Timeout = settings.ServerTimeOut;
            request.ReadWriteTimeout = settings.ServerTimeOut;
            return request;
        }

        private T Fetch<T>(string uri)
        {
            devtools.TRACE.LINE("GET " + uri);
            using (WebResponse response = CreateRequest(uri, m_engine.Settings).GetResponse())
            using (Stream stream = response.GetResponseStream())
            {
                return WireFormat.Read<T>(stream);
            }
        }

        #region Commands
        /// <summary>
        /// NetServerConnect(IDevice; anything echoed) → ConfigurationResponse of the phone's model, or null with
        /// GENERAL_ERROR when the server cannot give it.
        /// </summary>
        private void OnNetServerConnect(CommandItem item)
        {
            IDevice device = item.Object as IDevice ?? m_engine.ActiveDevice;
            try
            {
                item.Object = Fetch<ConfigurationResponse>(m_engine.Settings.ServerAddress + "/configuration?model="
                    + System.Uri.EscapeDataString(device.DeviceModel));
            }
            catch (Exception ex)
            {
                devtools.TRACE.LINE("No configuration: " + ex.Message);
                item.Object = null;
                item.ErrorCode = AldavoError.GENERAL_ERROR;
                item.ErrorMsg = ex.Message;
            }
        }

        /// <summary>
        /// CMD_CATALOG_BROWSE(Catalog10) fetches the catalogue's root; CMD_CATALOG_BROWSE(Catalog20; CatalogNode)
        /// fetches that node. The reply is a new Catalog20 holding the node, its children and their children
        /// (the UI merges it into its tree). The server's errors, or the failure to reach it, are in its Error
        /// table, with GENERAL_ERROR.
        /// </summary>
        private void OnCatalogBrowse(CommandItem item)
        {
            Catalog20 catalog = item.Object as Catalog20;
            string uri;
            if (catalog == null)
            {
                uri = ((Catalog10)item.Object).UriAddress;
            }
            else
            {
                uri = catalog.UriAddress + "?node=" + System.Uri.EscapeDataString(((CatalogNode)item.Object2).Key);
                if (!catalog.IgnoreSession)
                {
                    uri += "&session=" + System.Uri.EscapeDataString(catalog.Session);
                }
            }
            Catalog20 reply;
            try
            {
                reply = Fetch<Catalog20>(uri);
                if (reply.GetRootNode() != null)
                {
                    reply.Bind(reply.GetRootNode());
                }
            }
            catch (Exception ex)
            {
                devtools.TRACE.LINE("Browse failed: " + ex.Message);
                reply = new Catalog20();
                reply.Error.Add("0", new Error { Message = new MessageText { BodyText = new BodyText { Value = ex.Message } } });
            }
            item.Object = reply;
            item.ErrorCode = reply.Error.Count == 0 ? AldavoError.OK : AldavoError.GENERAL_ERROR;
        }
        #endregion
    }
}
