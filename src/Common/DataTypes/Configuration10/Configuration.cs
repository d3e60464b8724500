using System.Collections.Generic;
using Aldavo.Common.DataTypes.Preminet20;

namespace Aldavo.Common.DataTypes.Configuration10
{
    /// <summary>
    /// The server's configuration for one phone model.
    /// </summary>
    public class ConfigurationResponse
    {
        public ClientConfiguration ClientConfiguration { get; set; } = new ClientConfiguration();
        /// <summary>What the server asks the client to do, e.g. update itself.</summary>
        public Dictionary<string, Action> ActionRequest { get; set; } = new Dictionary<string, Action>();
    }

    /// <summary>
    /// The catalogues, bundles and PC settings of a configuration.
    /// </summary>
    public class ClientConfiguration
    {
        public Dictionary<string, ICatalogBrowse> Catalogs { get; set; } = new Dictionary<string, ICatalogBrowse>();
        public PCClientConfiguration PCClientConfiguration { get; set; }
        /// <summary>Bundles: groups of catalogues shown as one line.</summary>
        public Dictionary<string, Custom10> Groups { get; set; } = new Dictionary<string, Custom10>();
    }

    /// <summary>
    /// What the configuration gives the PC client only.
    /// </summary>
    public class PCClientConfiguration
    {
        /// <summary>Catalogues for the PC, e.g. "extrasUri".</summary>
        public Dictionary<string, ICatalogBrowse> PCConfigurationCatalogs { get; set; } = new Dictionary<string, ICatalogBrowse>();
        /// <summary>Addresses by name, e.g. "deviceTheme", "deviceImage".</summary>
        public Dictionary<string, string> PCClientConfigurations { get; set; } = new Dictionary<string, string>();
    }

    /// <summary>
    /// A catalogue named by the configuration; browsing it fetches its root.
    /// </summary>
    public class Catalog10 : ICatalogBrowse
    {
        public string Id { get; set; } = "";
        public string UriAddress { get; set; } = "";
        /// <summary>The catalogue's own line is hidden; its top folders are lines of their own.</summary>
        public bool Transparent { get; set; }
    }

    /// <summary>
    /// An action the server asks of the PC client ("pcclient") or the phone client ("client").
    /// </summary>
    public class Action
    {
        public string Target { get; set; } = "";
        /// <summary>E.g. "update".</summary>
        public string Type { get; set; } = "";
        public bool Force { get; set; }
        public UpdateDetails UpdateDetails { get; set; }
    }

    /// <summary>
    /// The software an update action offers.
    /// </summary>
    public class UpdateDetails
    {
        public string Version { get; set; } = "";
        public string Uri { get; set; } = "";
        public string Id { get; set; } = "";
    }

    /// <summary>
    /// A generic record: a bundle and its details.
    /// </summary>
    public class Custom10
    {
        public Dictionary<string, Custom10> Detail { get; set; } = new Dictionary<string, Custom10>();
        public Dictionary<string, Content> ContentDict { get; set; } = new Dictionary<string, Content>();
    }

    /// <summary>
    /// A value of a Custom10: text in Value, base64 in Data.
    /// </summary>
    public class Content
    {
        public string Key { get; set; } = "";
        public string Value { get; set; } = "";
        public string Data { get; set; } = "";
    }
}
