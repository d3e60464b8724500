using System.Collections.Generic;
using System.IO;
using Common;

namespace Aldavo.Common.DataTypes.NewContent
{
    /// <summary>
    /// Remembers per phone which catalogue items the user has been shown, so that items appearing
    /// later are marked new. An item is new until a run has introduced it and saved the cache; the
    /// cache is kept in NewContent.txt in the phone's folder, one "parent TAB item" line each.
    /// </summary>
    public class NewContentCache
    {
        /// <summary>
        /// The items of one phone: those known from earlier runs and all to be saved.
        /// </summary>
        private class DeviceCache
        {
            public string FileName;
            public HashSet<string> Known = new HashSet<string>();
            public HashSet<string> Introduced = new HashSet<string>();
        }

        #region Members
        private readonly object m_lock = new object();
        private readonly Dictionary<string, DeviceCache> m_caches = new Dictionary<string, DeviceCache>();
        private DeviceCache m_current;
        #endregion

        #region Public methods
        /// <summary>
        /// Switches to the phone's cache, reading it the first time this run. Before any phone is
        /// set, the cache of "no phone" is used.
        /// </summary>
        public void SetDevice(IDevice device)
        {
            lock (m_lock)
            {
                string folder = Folders.GetDeviceFolder(device);
                if (!m_caches.TryGetValue(folder, out m_current))
                {
                    m_current = new DeviceCache { FileName = Path.Combine(folder, "NewContent.txt") };
                    if (File.Exists(m_current.FileName))
                    {
                        m_current.Known.UnionWith(File.ReadAllLines(m_current.FileName));
                        m_current.Introduced.UnionWith(m_current.Known);
                    }
                    m_caches[folder] = m_current;
                }
            }
        }

        /// <summary>
        /// True when the item under the parent was not introduced in an earlier run.
        /// </summary>
        public bool IsNew(string parentKey, string itemKey)
        {
            lock (m_lock)
            {
                return !Current().Known.Contains(parentKey + "\t" + itemKey);
            }
        }

        /// <summary>
        /// Records that the item under the parent has been shown; it stays new for this run.
        /// </summary>
        public void Introduce(string parentKey, string itemKey)
        {
            lock (m_lock)
            {
                Current().Introduced.Add(parentKey + "\t" + itemKey);
            }
        }

        /// <summary>
        /// Writes the cache of every phone used this run.
        /// </summary>
        public void Save()
        {
            lock (m_lock)
            {
                foreach (DeviceCache cache in m_caches.Values)
                {
                    File.WriteAllLines(cache.FileName, cache.Introduced);
                }
            }
        }
        #endregion

        private DeviceCache Current()
        {
            if (m_current == null)
            {
                SetDevice(null);
            }
            return m_current;
        }
    }
}
