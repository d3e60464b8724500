/*
 * Keeps a catalogue of manuals and their numbered versions, and stores it as XML that passes
 * through the inherited encryption service. ManualHistory owns ManualEntry objects keyed by Id,
 * and each entry owns VersionData objects keyed by version number. AddDocument and AddVersion set
 * each child's back-reference to its owner. LoadFromFile first calls the inherited Decrypt, then
 * clears and rebuilds the catalogue from the XML at the given name and deletes that file.
 * SaveToFile writes the same layout there, then calls Encrypt and deletes it. Both methods hold
 * one lock while they touch the catalogue and swallow any parse or write error.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using System.Drawing;
using System.Web;

using Common.Generic;
using System.Xml.Serialization;

namespace Aldavo.StdUI
{
    /// <summary>
    /// One version of a manual, as read from or written to a version element. Version doubles as
    /// the dictionary key it is stored under, and Document is filled in by ManualEntry.AddVersion.
    /// </summary>
    public class VersionData
    {
        private string m_timestamp = String.Empty;

        private string m_documentUri = String.Empty;
        private string m_documentName = String.Empty;
        private ManualEntry m_document;
        private int m_version;
        private bool m_downloaded;


        public string DocumentName
        {
            get { return m_documentName; }
            set { m_documentName = value; }
        }

        public ManualEntry Document
        {
            get { return m_document; }
            set { m_document = value; }
        }

        public string DocumentUri
        {
            get { return m_documentUri; }
            set { m_documentUri = value; }
        }

        public bool Downloaded
        {
            get { return m_downloaded; }
            set { m_downloaded = value; }
        }

        public string Timestamp
        {
            get { return m_timestamp; }
            set { m_timestamp = value; }
        }

        public int Version
        {
            get { return m_version; }
            set { m_version = value; }
        }

    }


    /// <summary>
    /// A manual with its icon and versions. Versions is keyed by version number, so at most one
    /// VersionData per number is kept.
    /// </summary>
    public class ManualEntry
    {
        private string m_id = string.Empty;
        private string m_name = string.Empty;
        private string m_description = string.Empty;
        /// <summary>
        /// Holds the Base64 text exactly as last passed to SetIconData, even when it fails to
        /// decode, so SaveToFile writes back what was read.
        /// </summary>
        private string m_iconData = string.Empty;

        private int m_currentVersion = -1;

        private ManualHistory m_history;
        /// <summary>
        /// Decoded from m_iconData and stays null until a decodable string has been set.
        /// </summary>
        private Bitmap m_icon;

        private Dictionary<int, VersionData> m_versions = new Dictionary<int, VersionData>();


        public ManualHistory History
        {
            get { return m_history; }
            set { m_history = value; }
        }

        public Dictionary<int, VersionData> Versions
        {
            get { return m_versions; }
        }

        public Bitmap Icon
        {
            get { return m_icon; }
        }

        public string Description
        {
            get { return m_description; }
            set { m_description = value; }
        }

        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        public string Id
        {
            get { return m_id; }
            set { m_id = value; }
        }


        /// <summary>
        /// A null argument leaves both the text and the icon unchanged, and an empty string clears
        /// the icon. Any other text is Base64-decoded into a Bitmap. If decoding or bitmap creation
        /// throws, the text is still stored but m_icon keeps its previous image.
        /// </summary>
        public void SetIconData(string iconData)
        {
            if (iconData == null)
            {
                return;
            }

            m_iconData = iconData;

            if (m_iconData.Equals(string.Empty))
            {
                m_icon = null;
                return;
            }

            MemoryStream stream = null;
            byte[] rawIconData = null;
            Bitmap newIcon = null;

            try
            {
                rawIconData = Convert.FromBase64String(iconData);
                stream = new MemoryStream(rawIconData);
                newIcon = new Bitmap(stream);
                m_icon = newIcon;
            }
            catch (Exception)
            {
            }
            finally
            {
                // the bitmap needs its stream to stay open
                if (stream != null && newIcon == null)
                {
                    stream.Close();
                }
            }
        }

        public string GetIconData()
        {
            return m_iconData;
        }

        /// <summary>
        /// Returns the highest key among versions marked Downloaded, or -1 when none is. For
        /// example, keys 1 and 2 downloaded and key 3 not gives 2.
        /// </summary>
        public int CurrentVersion
        {
            get
            {
                // recalculated on each read: a version may have been downloaded since
                m_currentVersion = -1;
                if (-1 == m_currentVersion)
                {

                    foreach (KeyValuePair<int, VersionData> cur_version in m_versions)
                    {
                        if (cur_version.Value.Downloaded)
                        {
                            if (cur_version.Key > m_currentVersion)
                            {
                                m_currentVersion = cur_version.Key;
                            }
                        }
                    }

                }

                return m_currentVersion;
            }
        }

        /// <summary>
        /// Returns the highest Version over all entries, downloaded or not, or -1 for an empty
        /// dictionary. With versions 1, 2 and 3 where only 1 and 2 are downloaded, this gives 3
        /// while CurrentVersion gives 2.
        /// </summary>
        public int LatestVersion
        {
            get
            {
                int latestVersion = -1;

                foreach (KeyValuePair<int, VersionData> cur_version in m_versions)
                {
                    if (cur_version.Value.Version > latestVersion)
                    {
                        latestVersion = cur_version.Value.Version;
                    }
                }

                return latestVersion;
            }
        }

        /// <summary>
        /// Returns false and keeps the existing entry when the number is already present. Otherwise
        /// it stores the version and points its Document back at this entry. Entries placed
        /// straight into Versions skip that back-reference.
        /// </summary>
        public bool AddVersion(VersionData version)
        {
            if (m_versions.ContainsKey(version.Version))
            {
                return false;
            }

            m_versions.Add(version.Version, version);

            version.Document = this;

            return true;
        }
    }


    /// <summary>
    /// Catalogue of manuals keyed by Id. Decrypt, Encrypt and RemoveFileExtension come from the
    /// FileCryptoService base class.
    /// </summary>
    public class ManualHistory : FileCryptoService
    {
        /// <summary>
        /// Held by LoadFromFile and SaveToFile around their work on m_manuals. AddDocument and the
        /// Manuals property do not take it.
        /// </summary>
        private object m_lock = new object();
        private Dictionary<string, ManualEntry> m_manuals = new Dictionary<string, ManualEntry>();


        public Dictionary<string, ManualEntry> Manuals
        {
            get { return m_manuals; }
        }


        /// <summary>
        /// Dictionary.Add throws ArgumentException when the Id is already present, which includes
        /// two entries that both kept the empty default Id. In that case History is not set.
        /// </summary>
        public void AddDocument(ManualEntry document)
        {
            m_manuals.Add(document.Id, document);

            document.History = this;
        }


        /// <summary>
        /// Decrypt receives the extensionless name first and fileName second, the reverse of the
        /// Encrypt call in SaveToFile. fileName is then the file parsed and deleted. The delete
        /// runs even when parsing fails, because the failure is caught inside the lock.
        /// </summary>
        public void LoadFromFile(string fileName)
        {
            Decrypt(RemoveFileExtension(fileName), fileName);

            XmlDocument doc = null;
            XPathNavigator nav = null;

            XPathNodeIterator itNodesDocument = null;
            XPathNodeIterator itNodesVersions = null;

            XPathNavigator node = null;
            XPathNavigator childNode = null;

            Dictionary<string, string> data = null;

            lock (m_lock)
            {
                try
                {
                    // The catalogue is cleared before parsing, so an error partway leaves only the
                    // documents added before it, and a load that fails at once leaves the
                    // catalogue empty.
                    m_manuals.Clear();

                    doc = new XmlDocument();
                    // With no resolver, external resources the file refers to, such as a DTD, are
                    // not fetched.
                    doc.XmlResolver = null;
                    doc.Load(fileName);

                    nav = doc.DocumentElement.CreateNavigator();

                    // Selects the document elements directly under the root element.
                    itNodesDocument = nav.Select(DocumentStrings.Document);

                    while (itNodesDocument.MoveNext())
                    {
                        node = itNodesDocument.Current;

                        ManualEntry newDocument = new ManualEntry();

                        // The name element carries the id attribute. Without that element the
                        // entry keeps an empty Id.
                        if ((childNode = node.SelectSingleNode(DocumentStrings.Name)) != null)
                        {
                            newDocument.Name = childNode.Value;

                            // Value is read before ReadAttributes because that call moves
                            // childNode onto the attributes. If name has no attributes,
                            // ReadAttributes returns null and ContainsKey throws, which ends the
                            // load through the outer catch.
                            data = ReadAttributes(childNode);

                            if (data.ContainsKey(DocumentStrings.Id))
                            {
                                newDocument.Id = data[DocumentStrings.Id];
                            }
                        }

                        if ((childNode = node.SelectSingleNode(DocumentStrings.Description)) != null)
                        {
                            newDocument.Description = childNode.Value;
                        }

                        if ((childNode = node.SelectSingleNode(DocumentStrings.Icon)) != null)
                        {
                            // An icon that fails to decode is kept as text only, as SetIconData
                            // describes.
                            newDocument.SetIconData(childNode.Value);
                        }

                        itNodesVersions = node.Select(DocumentStrings.Versions + "/" + DocumentStrings.Version);

                        XPathNavigator childNodeVersion = null;

                        while (itNodesVersions.MoveNext())
                        {
                            VersionData newVersion = new VersionData();

                            childNodeVersion = itNodesVersions.Current;

                            // The uri element holds the link text plus the issue, downloaded and
                            // timestamp attributes.
                            if ((childNode = childNodeVersion.SelectSingleNode(DocumentStrings.Uri)) != null)
                            {
                                if (!String.IsNullOrEmpty(childNode.Value))
                                {
                                    // Reverses the UrlEncode in SaveToFile. An empty value leaves
                                    // DocumentUri empty.
                                    newVersion.DocumentUri = HttpUtility.UrlDecode(childNode.Value);
                                }

                                data = ReadAttributes(childNode);

                                if (data.ContainsKey(DocumentStrings.Issue))
                                {
                                    // An issue that is not a valid integer is ignored and leaves
                                    // Version at 0, as does a missing issue attribute. Several
                                    // such versions then share key 0, and AddVersion keeps only
                                    // the first.
                                    try
                                    {
                                        newVersion.Version = Convert.ToInt32(data[DocumentStrings.Issue]);
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }

                                if (data.ContainsKey(DocumentStrings.Downloaded))
                                {
                                    // Unlike issue, this is not guarded. Text other than True or
                                    // False, in any case, throws FormatException and ends the
                                    // whole load.
                                    newVersion.Downloaded = Convert.ToBoolean(data[DocumentStrings.Downloaded]);
                                }

                                if (data.ContainsKey(DocumentStrings.TimeStamp))
                                {
                                    newVersion.Timestamp = data[DocumentStrings.TimeStamp];
                                }
                            }

                            if ((childNode = childNodeVersion.SelectSingleNode(DocumentStrings.FileName)) != null)
                            {
                                newVersion.DocumentName = childNode.Value;
                            }

                            // The return value is ignored, so a version whose number is already
                            // present is dropped silently.
                            newDocument.AddVersion(newVersion);
                        }

                        // Throws on a duplicate Id, and the outer catch turns that into the end of
                        // loading.
                        AddDocument(newDocument);
                    }
                }
                catch (Exception)
                {
                    // ignore actual error; just forget to load history
                }
            }

            File.Delete(fileName);
        }


        /// <summary>
        /// Writes the same element layout LoadFromFile reads, then passes the file to Encrypt and
        /// deletes the plain copy.
        /// </summary>
        public void SaveToFile(string fileName)
        {
            XmlWriterSettings settings = new XmlWriterSettings();

            settings.CloseOutput = true;
            settings.ConformanceLevel = ConformanceLevel.Document;
            settings.Encoding = Encoding.UTF8;
            settings.Indent = true;
            settings.IndentChars = "  ";

            lock (m_lock)
            {
                try
                {
                    using (XmlWriter writer = XmlWriter.Create(fileName, settings))
                    {
                        // start the document
                        writer.WriteStartDocument();

                        // start the docs
                        writer.WriteStartElement(DocumentStrings.Documents);
                        // The root's version attribute gets a fixed value that LoadFromFile does
                        // not read.
                        writer.WriteAttributeString(DocumentStrings.Version, "4");

                        foreach (KeyValuePair<string, ManualEntry> entry in m_manuals)
                        {
                            ManualEntry manual = entry.Value;

                            writer.WriteStartElement(DocumentStrings.Document);
                            writer.WriteStartElement(DocumentStrings.Name);
                            writer.WriteAttributeString(DocumentStrings.Id, manual.Id);
                            // Written for reference only. LoadFromFile ignores this attribute, and
                            // CurrentVersion is recomputed from the Downloaded flags.
                            writer.WriteAttributeString(DocumentStrings.Version, manual.CurrentVersion.ToString());
                            writer.WriteString(manual.Name);
                            writer.WriteEndElement();

                            writer.WriteElementString(DocumentStrings.Description, manual.Description);
                            // Writes the stored Base64 text, not a fresh encoding of the Bitmap.
                            writer.WriteElementString(DocumentStrings.Icon, manual.GetIconData());

                            writer.WriteStartElement(DocumentStrings.Versions);

                            foreach (KeyValuePair<int, VersionData> versionpair in manual.Versions)
                            {
                                writer.WriteStartElement(DocumentStrings.Version);

                                VersionData version = versionpair.Value;

                                writer.WriteStartElement(DocumentStrings.Uri);

                                writer.WriteAttributeString(DocumentStrings.Issue, version.Version.ToString());
                                // bool.ToString gives True or False, which Convert.ToBoolean reads
                                // back on load.
                                writer.WriteAttributeString(DocumentStrings.Downloaded, version.Downloaded.ToString());
                                writer.WriteAttributeString(DocumentStrings.TimeStamp, version.Timestamp);

                                // Encoded so that the link text round-trips through UrlDecode on
                                // load.
                                writer.WriteString(HttpUtility.UrlEncode(version.DocumentUri));

                                writer.WriteEndElement();

                                writer.WriteElementString(DocumentStrings.FileName, version.DocumentName);

                                writer.WriteEndElement();
                            }

                            writer.WriteEndElement();
                            writer.WriteEndElement();

                        }
                        // end the docs
                        writer.WriteEndDocument();
                        writer.Close();
                    }
                }
                catch (Exception)
                {
                    // ignore actual error; just forget to save history and keep the encrypted
                    // copy of the last one
                    return;
                }
            }

            // The plain XML is encrypted to the extensionless name and then removed, so only the
            // encrypted copy remains on disk.
            Encrypt(fileName, RemoveFileExtension(fileName));

            File.Delete(fileName);
        }

        /// <summary>
        /// Collects every attribute of the node into a name-to-value map and returns null rather
        /// than an empty map when there are none. It leaves the navigator on the last attribute, so
        /// callers must read the element's Value first. Attribute names cannot repeat in
        /// well-formed XML, so Add does not throw.
        /// </summary>
        private Dictionary<string, string> ReadAttributes(XPathNavigator node)
        {
            Dictionary<string, string> attributes = null;

            if (!node.HasAttributes)
            {
                return null;
            }

            attributes = new Dictionary<string, string>();

            if (node.HasAttributes)
            {
                if (node.MoveToFirstAttribute())
                {
                    attributes.Add(node.Name, node.Value);

                    while (node.MoveToNextAttribute())
                    {
                        attributes.Add(node.Name, node.Value);
                    }
                }
            }

            return attributes;
        }

        /// <summary>
        /// Element and attribute names shared by LoadFromFile and SaveToFile so both use one
        /// layout. "version" is used as an element name under versions and as an attribute name on
        /// the root and name elements.
        /// </summary>
        private class DocumentStrings
        {
            public static readonly string Documents = "documents";
            public static readonly string Document = "document";

            public static readonly string Versions = "versions";
            public static readonly string Version = "version";


            public static readonly string Id = "id";
            public static readonly string Name = "name";
            public static readonly string FileName = "filename";
            public static readonly string Description = "description";
            public static readonly string Icon = "icon";
            public static readonly string Uri = "uri";

            public static readonly string TimeStamp = "timestamp";
            public static readonly string Downloaded = "downloaded";
            public static readonly string Issue = "issue";
        }
    }
}
