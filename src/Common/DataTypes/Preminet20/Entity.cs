using System.Collections.Generic;

namespace Aldavo.Common.DataTypes.Preminet20
{
    /// <summary>
    /// What every catalogue entry shows: its name, description and icon.
    /// </summary>
    public class LocalEntity
    {
        public string Name { get; set; } = "";
        public string Description { get; set; } = "";
        /// <summary>Null when the entry has none.</summary>
        public Icon Icon { get; set; }
    }

    /// <summary>
    /// A folder or item of a catalogue with its content, prices, previews and screenshots.
    /// </summary>
    public class DataEntity : LocalEntity
    {
        #region Members
        private DownloadableContent m_subscribableContent;
        #endregion

        public string Id { get; set; } = "";
        /// <summary>The content type shown; "" means the first content purpose.</summary>
        public string Type { get; set; } = "";
        public string Timestamp { get; set; } = "";
        public DownloadableContent DownloadableContent { get; set; }

        /// <summary>The content a subscription renews; the downloadable content when there is no separate one.</summary>
        public DownloadableContent SubscribableContent
        {
            get { return m_subscribableContent ?? DownloadableContent; }
            set { m_subscribableContent = value; }
        }

        /// <summary>Keyed "0", "1"...; "0" is the default option.</summary>
        public Dictionary<string, PurchaseOption> PurchaseOptions { get; set; } = new Dictionary<string, PurchaseOption>();
        public Dictionary<string, Uri> Preview { get; set; } = new Dictionary<string, Uri>();
        public Dictionary<string, Uri> ScreenShot { get; set; } = new Dictionary<string, Uri>();
        /// <summary>"0": where the content goes, "PC" or "terminal".</summary>
        public Dictionary<string, Detail> Details { get; set; } = new Dictionary<string, Detail>();
        /// <summary>Null when the entry has none.</summary>
        public MessageText Disclaimer { get; set; }
    }

    /// <summary>
    /// A text value of an entity.
    /// </summary>
    public class Detail
    {
        public string Value { get; set; } = "";
    }

    /// <summary>
    /// The file an item delivers.
    /// </summary>
    public class DownloadableContent
    {
        public string Mime { get; set; } = "";
        public string Version { get; set; } = "";
        /// <summary>What the content is for, e.g. "Game", "Wallpaper".</summary>
        public Dictionary<string, Detail> ContentPurposes { get; set; } = new Dictionary<string, Detail>();
    }

    /// <summary>
    /// An icon: inline (base64), in a data block of the response, or at a URI.
    /// </summary>
    public class Icon
    {
        public string Id { get; set; } = "";
        public string InlineIcon { get; set; } = "";
        public string DataBlock { get; set; } = "";
        public string Uri { get; set; } = "";

        public bool IsInline
        {
            get { return !string.IsNullOrEmpty(InlineIcon); }
        }
    }

    /// <summary>
    /// A file on the server.
    /// </summary>
    public class Uri
    {
        public string UriAddress { get; set; } = "";
        public string Mime { get; set; } = "";
        public string Type { get; set; } = "";
    }

    /// <summary>
    /// How an item can be bought (or taken for free) and where its file is then fetched.
    /// </summary>
    public class PurchaseOption
    {
        public string Id { get; set; } = "";
        public bool Free { get; set; }
        public string PriceText { get; set; } = "";
        public EPurchase Purchase { get; set; }
        public Uri DownloadDetails { get; set; }
    }

    /// <summary>
    /// What a purchase option does.
    /// </summary>
    public enum EPurchase
    {
        Buy,
        Manage,
        View
    }

    /// <summary>
    /// Node types of a catalogue.
    /// </summary>
    public static class EntityTypes
    {
        public const string ItemRef = "ItemRef";
        public const string FolderRef = "FolderRef";
    }
}
