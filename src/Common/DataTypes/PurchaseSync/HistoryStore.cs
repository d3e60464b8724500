using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Common;

namespace Aldavo.Common.DataTypes.PurchaseSync
{
    /// <summary>
    /// The purchase and download history of one phone, kept in History.xml in the phone's folder.
    /// </summary>
    public class HistoryStore
    {
        /// <summary>
        /// One purchase as stored: its history entry and the files it needs on the phone.
        /// </summary>
        public class Entry
        {
            public HistoryData Data { get; set; }
            public List<string> Dependencies { get; set; }
            /// <summary>Where the content's file is downloaded from, or null.</summary>
            public string Uri { get; set; }
        }

        #region Members
        private static readonly XmlSerializer s_serializer = new XmlSerializer(typeof(List<Entry>), new XmlRootAttribute("History"));
        private readonly string m_file;
        private List<Entry> m_entries = new List<Entry>();
        #endregion

        /// <summary>
        /// The store of the phone; empty until Load.
        /// </summary>
        public HistoryStore(IDevice device)
        {
            m_file = Path.Combine(Folders.GetDeviceFolder(device), "History.xml");
        }

        #region Persistence
        /// <summary>
        /// Reads the phone's history; a phone with no history file has none yet.
        /// </summary>
        public void Load()
        {
            if (!File.Exists(m_file))
            {
                m_entries = new List<Entry>();
                return;
            }
            using (FileStream stream = File.OpenRead(m_file))
            {
                m_entries = (List<Entry>)s_serializer.Deserialize(stream);
            }
        }

        public void Save()
        {
            using (FileStream stream = File.Create(m_file))
            {
                s_serializer.Serialize(stream, m_entries);
            }
        }
        #endregion

        #region Entries
        /// <summary>
        /// Adds the entry, or replaces the one with the same key.
        /// </summary>
        /// <param name="dependencies">Files the purchase needs on the phone besides its own, or null.</param>
        /// <param name="uri">Where the content's file is downloaded from, or null.</param>
        public void Put(HistoryData data, List<string> dependencies, string uri = null)
        {
            m_entries.RemoveAll(e => e.Data.Key == data.Key);
            m_entries.Add(new Entry { Data = data, Dependencies = dependencies, Uri = uri });
        }

        /// <summary>
        /// Removes the entry with the key; false when there is none.
        /// </summary>
        public bool Remove(string key)
        {
            return m_entries.RemoveAll(e => e.Data.Key == key) > 0;
        }

        /// <summary>
        /// The entry with the key, or null.
        /// </summary>
        public HistoryData Find(string key)
        {
            Entry entry = m_entries.Find(e => e.Data.Key == key);
            return entry == null ? null : entry.Data;
        }

        /// <summary>
        /// Where the content of the entry with the key is downloaded from, or null.
        /// </summary>
        public string GetUri(string key)
        {
            Entry entry = m_entries.Find(e => e.Data.Key == key);
            return entry == null ? null : entry.Uri;
        }

        /// <summary>
        /// The purchase with the key as the transfer of its files needs it, or null.
        /// </summary>
        public PurchaseHistory GetPurchase(string key)
        {
            Entry entry = m_entries.Find(e => e.Data.Key == key);
            if (entry == null)
            {
                return null;
            }
            PurchaseHistory purchase = new PurchaseHistory
            {
                Key = key,
                DownloadedPCFiles = entry.Data.AbsolutePCPaths,
                DownloadedDependencies = entry.Dependencies,
                MimeType = entry.Data.Mime,
                LockMime = entry.Data.DeliveryMime,
                SpecialContent = entry.Data.SpecialContent,
                ContentType = entry.Data.ContentType
            };
            purchase.SetRightsObjects(entry.Data.RightsObjects);
            return purchase;
        }

        /// <summary>
        /// The lists the My Downloads window shows: None holds the whole history, Mobile, PC and
        /// Service the entries of that filter.
        /// </summary>
        public Dictionary<EContentFilter, List<HistoryData>> GetEntries()
        {
            Dictionary<EContentFilter, List<HistoryData>> lists = new Dictionary<EContentFilter, List<HistoryData>>();
            foreach (EContentFilter filter in new EContentFilter[] { EContentFilter.None, EContentFilter.Mobile, EContentFilter.PC, EContentFilter.Service })
            {
                lists[filter] = new List<HistoryData>();
            }
            foreach (Entry entry in m_entries)
            {
                lists[EContentFilter.None].Add(entry.Data);
                if (entry.Data.ContentFilter != EContentFilter.None)
                {
                    lists[entry.Data.ContentFilter].Add(entry.Data);
                }
            }
            return lists;
        }
        #endregion
    }
}
