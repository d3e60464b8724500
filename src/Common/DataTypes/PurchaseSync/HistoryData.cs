using System.Collections.Generic;

namespace Aldavo.Common.DataTypes.PurchaseSync
{
    /// <summary>
    /// Where a purchase's content goes: the phone, the PC or a service.
    /// </summary>
    public enum EContentFilter
    {
        /// <summary>Not sorted; as a list key, the whole history.</summary>
        None = 0,
        /// <summary>Content for the phone, moved there from the PC.</summary>
        Mobile = 1,
        MOBILE = Mobile,
        CONTENT_TYPE_PHONE_FLASH = Mobile,
        /// <summary>Content used on the PC.</summary>
        PC = 2,
        Service = 3
    }

    /// <summary>
    /// Marks a purchase that needs special handling.
    /// </summary>
    public enum ESpecialContent
    {
        None = 0,
        /// <summary>The phone client itself, valid for this phone: installed on the phone at once.</summary>
        MobileClient = 1,
        Valid = MobileClient
    }

    /// <summary>
    /// What changed about a history entry the engine reports.
    /// </summary>
    public enum EUpdateType
    {
        NewHistoryItem = 0,
        Remove,
        Service,
        /// <summary>The entry's content has been moved to the phone.</summary>
        DEVICE_TRANSFER
    }

    /// <summary>
    /// One entry of the purchase and download history as the My Downloads window shows it. Two
    /// entries are equal when their keys are.
    /// </summary>
    public class HistoryData
    {
        /// <summary>The purchase's key; null in an empty entry.</summary>
        public string Key { get; set; }
        public string Name { get; set; } = "";
        public EContentFilter ContentFilter { get; set; }
        /// <summary>True while the entry is new to the user.</summary>
        public bool NotificationFlag { get; set; }
        public EUpdateType UpdateType { get; set; }
        /// <summary>The downloaded files on the PC, or null.</summary>
        public List<string> AbsolutePCPaths { get; set; }
        /// <summary>The content type's language key ("ContentType.Application"...) or "".</summary>
        public string ContentType { get; set; } = "";
        public string Mime { get; set; } = "";
        public string DeliveryMime { get; set; } = "";
        public List<string> RightsObjects { get; set; }
        public ESpecialContent SpecialContent { get; set; }
        /// <summary>True when other files must go to the phone with this one.</summary>
        public bool IsDependencyItem { get; set; }
        public bool IsMultipleFilesItem { get; set; }
        public bool IsProtected { get; set; }
        public bool ContentInPC { get; set; }
        public bool DownloadAgainButton { get; set; }
        public string Price { get; set; } = "";
        /// <summary>Language key of what the content was downloaded with.</summary>
        public string DownloadedWith { get; set; } = "";
        public string PurchaseTime { get; set; } = "";
        public string DownloadDay { get; set; } = "";
        public string Version { get; set; } = "";
        public string PaymentMethod { get; set; } = "";
        public string Location { get; set; } = "";

        /// <summary>
        /// A copy to change: an entry, once reported to the UI, is not changed again.
        /// </summary>
        public HistoryData Copy()
        {
            return (HistoryData)MemberwiseClone();
        }

        public override bool Equals(object obj)
        {
            HistoryData other = obj as HistoryData;
            return other != null && other.Key == Key;
        }

        public override int GetHashCode()
        {
            return Key == null ? 0 : Key.GetHashCode();
        }
    }

    /// <summary>
    /// A purchase as the transfer of its files needs it.
    /// </summary>
    public class PurchaseHistory
    {
        private List<string> m_rightsObjects;

        public string Key { get; set; }
        /// <summary>The purchase's downloaded files on the PC, or null.</summary>
        public List<string> DownloadedPCFiles { get; set; }
        /// <summary>Files the purchase needs on the phone besides its own, or null.</summary>
        public List<string> DownloadedDependencies { get; set; }
        public string MimeType { get; set; }
        /// <summary>The MIME type the content is delivered (locked) in.</summary>
        public string LockMime { get; set; }
        public ESpecialContent SpecialContent { get; set; }
        /// <summary>The content type's language key, or "".</summary>
        public string ContentType { get; set; }

        /// <summary>
        /// The rights objects that unlock the content on the phone.
        /// </summary>
        public List<string> GetRightsObjects()
        {
            return m_rightsObjects;
        }

        public void SetRightsObjects(List<string> rightsObjects)
        {
            m_rightsObjects = rightsObjects;
        }
    }

    /// <summary>
    /// A purchased file just downloaded, and where its content goes.
    /// </summary>
    public class DownloadedContentFile
    {
        public EContentFilter ContentType { get; set; }
        public string Filename { get; set; }
    }
}
