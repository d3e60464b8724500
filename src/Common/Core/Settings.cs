using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Xml;

namespace Common
{
    /// <summary>
    /// Told when the settings have been written.
    /// </summary>
    public delegate void SettingsChanged();

    /// <summary>
    /// The program's settings.
    /// </summary>
    public interface ISettings
    {
        void AddListener(SettingsChanged listener);
        string DefaultTheme { get; }
        string Language { get; }
        bool FirstTimeDisclaimer { get; set; }
        string MyNokia { get; }
        string MyNokiaMiniview { get; }
        bool DirectCopy { get; set; }
        string ProxyAddress { get; set; }
        bool AllowUpdate { get; }
        Version RunningVersion { get; }
        string ApplicationFolder { get; }
        Process GCWProcess { get; set; }
        int ServerTimeOut { get; }
        /// <summary>Address of the content server, without a trailing slash.</summary>
        string ServerAddress { get; }
        /// <summary>Writes the user's copy of the settings and tells the listeners.</summary>
        void Save();
    }

    /// <summary>
    /// Settings read from the file that ships beside the program (Settings.xml), overridden by the
    /// user's copy under the application data folder, which Save writes.
    /// </summary>
    public class Settings : ISettings
    {
        public const string FileName = "Settings.xml";

        #region Members
        private readonly Dictionary<string, string> m_values = new Dictionary<string, string>();
        private readonly List<SettingsChanged> m_listeners = new List<SettingsChanged>();
        private readonly string m_applicationFolder;
        private Process m_gcwProcess;
        #endregion

        /// <summary>
        /// Reads the shipped settings of the folder, then the user's copy.
        /// </summary>
        public Settings(string applicationFolder)
        {
            // Trailing separators are stripped so that ApplicationFolder has none and Path.Combine
            // puts in exactly one. A null folder throws here.
            m_applicationFolder = applicationFolder.TrimEnd('\\', '/');
            Read(Path.Combine(m_applicationFolder, FileName));
            // The user's copy is read second so its values override the shipped ones; swapping the
            // two calls reverses that.
            Read(UserFile);
        }

        private static string UserFile
        {
            get { return Path.Combine(Folders.GetApplicationDataFolder(), FileName); }
        }

        private void Read(string file)
        {
            // A missing file is not an error: its keys keep the fallbacks of the properties.
            if (!File.Exists(file))
            {
                return;
            }
            XmlDocument doc = new XmlDocument();
            // A malformed file throws XmlException out of the constructor.
            doc.Load(file);
            foreach (XmlNode node in doc.DocumentElement.ChildNodes)
            {
                // Only top-level elements count. Comments and text are skipped, nested markup
                // collapses to its text, and a repeated name keeps its last value.
                if (node is XmlElement)
                {
                    m_values[node.Name] = node.InnerText;
                }
            }
        }

        /// <summary>
        /// Every key, shipped ones included, goes into the user's copy. After a save, later edits
        /// of the shipped file no longer reach those keys.
        /// </summary>
        public void Save()
        {
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("Settings");
            doc.AppendChild(root);
            lock (m_values)
            {
                foreach (KeyValuePair<string, string> pair in m_values)
                {
                    root.AppendChild(doc.CreateElement(pair.Key)).InnerText = pair.Value;
                }
            }
            // The file is written after the lock is released. The listeners then run on the
            // caller's thread, once the file is on disk.
            doc.Save(UserFile);
            // The loop runs over a copy, so a listener may call AddListener without breaking it.
            foreach (SettingsChanged listener in m_listeners.ToArray())
            {
                listener();
            }
        }

        public void AddListener(SettingsChanged listener)
        {
            // Adding the same listener twice makes Save call it twice.
            m_listeners.Add(listener);
        }

        #region Values
        private string Get(string name, string fallback)
        {
            string value;
            lock (m_values)
            {
                return m_values.TryGetValue(name, out value) ? value : fallback;
            }
        }

        private void Set(string name, string value)
        {
            lock (m_values)
            {
                m_values[name] = value;
            }
        }

        private bool GetBool(string name, bool fallback)
        {
            // The setters store "True" or "False", which bool.Parse reads back; any other stored
            // text throws FormatException.
            return bool.Parse(Get(name, fallback.ToString()));
        }
        #endregion

        #region Properties
        public string DefaultTheme
        {
            get { return Get("DefaultTheme", "Classic"); }
        }

        public string Language
        {
            get { return Get("Language", "en-UK"); }
        }

        public bool FirstTimeDisclaimer
        {
            get { return GetBool("FirstTimeDisclaimer", true); }
            set { Set("FirstTimeDisclaimer", value.ToString()); }
        }

        /// <summary>
        /// The portal page; "{server}" in it stands for ServerAddress.
        /// </summary>
        public string MyNokia
        {
            // Without a stored value this is an empty string.
            get { return Get("MyNokia", "").Replace("{server}", ServerAddress); }
        }

        /// <summary>
        /// The portal's mini view; "{server}" in it stands for ServerAddress.
        /// </summary>
        public string MyNokiaMiniview
        {
            get { return Get("MyNokiaMiniview", "").Replace("{server}", ServerAddress); }
        }

        public bool DirectCopy
        {
            get { return GetBool("DirectCopy", false); }
            set { Set("DirectCopy", value.ToString()); }
        }

        public string ProxyAddress
        {
            get { return Get("ProxyAddress", ""); }
            set { Set("ProxyAddress", value); }
        }

        public bool AllowUpdate
        {
            get { return GetBool("AllowUpdate", true); }
        }

        public Version RunningVersion
        {
            // This is the version of the assembly that holds Settings, which need not be the
            // executable's.
            get { return typeof(Settings).Assembly.GetName().Version; }
        }

        public string ApplicationFolder
        {
            get { return m_applicationFolder; }
        }

        public Process GCWProcess
        {
            get { return m_gcwProcess; }
            set { m_gcwProcess = value; }
        }

        public int ServerTimeOut
        {
            // A stored value that is not an integer throws FormatException on every read.
            get { return int.Parse(Get("ServerTimeOut", "30000")); }
        }

        public string ServerAddress
        {
            get { return Get("ServerAddress", "http://127.0.0.1:8642").TrimEnd('/'); }
        }
        #endregion
    }
}
