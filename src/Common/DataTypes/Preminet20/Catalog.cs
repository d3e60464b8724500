using System.Collections.Generic;

namespace Aldavo.Common.DataTypes.Preminet20
{
    /// <summary>
    /// A catalogue the engine can browse: a Catalog10 of the configuration or a Catalog20 the server sent.
    /// </summary>
    public interface ICatalogBrowse
    {
    }

    /// <summary>
    /// A server response with its error table and the data blocks its entities refer to.
    /// </summary>
    public class BasePreminetResponse20 : IBasePreminetResponse20
    {
        /// <summary>The server's errors, keyed by error code (e.g. "416"); empty on success.</summary>
        public Dictionary<string, Configuration10.Error> Error { get; set; } = new Dictionary<string, Configuration10.Error>();

        /// <summary>Binary data (icons) shared by the entities, keyed by block id.</summary>
        public Dictionary<string, DataBlock> DataBlocks { get; set; } = new Dictionary<string, DataBlock>();
    }

    /// <summary>
    /// A block of binary data in a response.
    /// </summary>
    public class DataBlock
    {
        /// <summary>The data, base64.</summary>
        public string Data { get; set; } = "";
    }

    /// <summary>
    /// A catalogue as the server describes it.
    /// </summary>
    public class BaseCatalog : BasePreminetResponse20
    {
        /// <summary>The catalogue's id; bundles of the configuration name their catalogues by it.</summary>
        public string Id { get; set; } = "";
        public string Namespace { get; set; } = "";
        /// <summary>Where the catalogue's nodes are fetched.</summary>
        public string UriAddress { get; set; } = "";
    }

    /// <summary>
    /// One browse response of a catalogue: a tree under the root node holding the node asked for, its children
    /// and their children. The nodes of the tree keep this response as their Catalog.
    /// </summary>
    public class Catalog20 : BaseCatalog, ICatalogBrowse
    {
        /// <summary>The server's session of the catalogue; sent with node requests unless IgnoreSession.</summary>
        public string Session { get; set; } = "";

        /// <summary>Makes node requests go without the session (after the server's "416").</summary>
        public bool IgnoreSession { get; set; }

        /// <summary>True once the user has accepted the catalogue's disclaimer.</summary>
        public bool DisclaimerShown { get; set; }

        internal CatalogNode Root { get; set; }

        /// <summary>The root node (key CatalogNode.RootKey, with the catalogue's entity); null in an error response.</summary>
        public CatalogNode GetRootNode()
        {
            return Root;
        }

        /// <summary>
        /// Makes this response the Catalog of every node read with it.
        /// </summary>
        internal void Bind(CatalogNode node)
        {
            node.Catalog = this;
            for (CatalogNode child = (CatalogNode)node.FirstChild; child != null; child = (CatalogNode)child.NextSibling)
            {
                Bind(child);
            }
        }
    }

    /// <summary>
    /// A node of a tree, linked to its parent, first child and next sibling.
    /// </summary>
    public abstract class BaseNode
    {
        #region Members
        private BaseNode m_parent;
        private BaseNode m_firstChild;
        private BaseNode m_lastChild;
        private BaseNode m_next;
        #endregion

        /// <summary>Null for a root.</summary>
        public BaseNode ParentNode
        {
            get { return m_parent; }
        }

        /// <summary>Null while the children are not known.</summary>
        public BaseNode FirstChild
        {
            get { return m_firstChild; }
        }

        public BaseNode NextSibling
        {
            get { return m_next; }
        }

        /// <summary>
        /// Makes the node the last child of this one.
        /// </summary>
        internal void AppendChild(BaseNode child)
        {
            child.m_parent = this;
            child.m_next = null;
            if (m_lastChild == null)
            {
                m_firstChild = child;
            }
            else
            {
                m_lastChild.m_next = child;
            }
            m_lastChild = child;
        }
    }

    /// <summary>
    /// What a catalogue node refers to.
    /// </summary>
    public class NodeValue
    {
        /// <summary>"FolderRef" or EntityTypes.ItemRef.</summary>
        public string Type { get; set; } = "";
    }

    /// <summary>
    /// A folder or item of a catalogue. A node of the deepest level of a response has no entity yet: browsing it
    /// fetches it with its children.
    /// </summary>
    public class CatalogNode : BaseNode
    {
        /// <summary>Key of a response's root node.</summary>
        public const string RootKey = "_#r00t#_";

        /// <summary>Unique over all catalogues.</summary>
        public string Key { get; set; } = "";

        public NodeValue Value { get; set; } = new NodeValue();

        /// <summary>The response that delivered the node's entity.</summary>
        public Catalog20 Catalog { get; internal set; }

        internal DataEntity Entity { get; set; }

        /// <summary>The node's folder or item; null until the node itself has been fetched.</summary>
        public DataEntity GetEntity()
        {
            return Entity;
        }

        /// <summary>True once the node's children are known.</summary>
        public bool HasChildren
        {
            get { return FirstChild != null; }
        }

        public bool IsRoot
        {
            get { return Key == RootKey; }
        }

        /// <summary>
        /// Takes over the other node's entity and children (the same node fetched again): a child whose key this
        /// node already has is merged into that child, the others are moved under this node.
        /// </summary>
        public void Merge(CatalogNode other)
        {
            if (other.Entity != null)
            {
                Entity = other.Entity;
                Value = other.Value;
                Catalog = other.Catalog;
            }
            CatalogNode child = (CatalogNode)other.FirstChild;
            while (child != null)
            {
                CatalogNode next = (CatalogNode)child.NextSibling;
                CatalogNode mine = (CatalogNode)FirstChild;
                while (mine != null && mine.Key != child.Key)
                {
                    mine = (CatalogNode)mine.NextSibling;
                }
                if (mine == null)
                {
                    AppendChild(child);
                }
                else
                {
                    mine.Merge(child);
                }
                child = next;
            }
        }
    }
}
