using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Aldavo.Common.DataTypes;
using Common;

namespace Engine.EngineServices.Favorites
{
    /// <summary>
    /// A catalogue folder the user keeps as a favourite.
    /// </summary>
    public interface IFavorite
    {
        /// <summary>The folder's catalogue node key.</summary>
        string FolderID { get; }
        /// <summary>The name the user gave; unique among a phone's favourites.</summary>
        string UserTitle { get; }
        /// <summary>The folder's icon, or null when there is none or it is no bitmap (SVG).</summary>
        Bitmap Icon { get; }
        /// <summary>Sets the icon from the image file's bytes in base64.</summary>
        void SetIconData(string base64);
    }

    /// <summary>
    /// A catalogue folder the user keeps as a favourite; its icon is kept as base64 image data.
    /// </summary>
    public class Favorite : IFavorite
    {
        #region Members
        private string m_iconData = "";
        private Bitmap m_icon;
        #endregion

        public string UserTitle { get; set; }
        public string FolderID { get; set; }
        public string CatalogName { get; set; }
        public string CatalogNamespace { get; set; }
        public string CatalogURI { get; set; }
        public string NameSpace { get; set; }
        /// <summary>The catalogue node, while this run has it; not stored.</summary>
        public object Tag { get; set; }

        public void SetIconData(string base64)
        {
            m_iconData = base64;
            m_icon = null;
        }

        /// <summary>
        /// The icon as base64 image data, "" when there is none.
        /// </summary>
        internal string IconData
        {
            get { return m_iconData; }
        }

        public Bitmap Icon
        {
            get
            {
                if (m_icon == null && m_iconData.Length > 0)
                {
                    try
                    {
                        using (MemoryStream stream = new MemoryStream(Convert.FromBase64String(m_iconData)))
                        using (Image image = Image.FromStream(stream))
                        {
                            m_icon = new Bitmap(image);
                        }
                    }
                    catch (ArgumentException)
                    {
                        // Not a bitmap format (an SVG icon): the caller shows its default icon.
                    }
                }
                return m_icon;
            }
        }
    }

    /// <summary>
    /// The favourites of one phone, kept in Favorites.xml in the phone's folder and keyed by
    /// their titles.
    /// </summary>
    public class Favorites
    {
        #region Members
        private readonly string m_file;
        private readonly Dictionary<string, IFavorite> m_favorites = new Dictionary<string, IFavorite>();
        #endregion

        /// <summary>
        /// Reads the phone's favourites; a phone with no file has none.
        /// </summary>
        public Favorites(IDevice device)
        {
            m_file = Path.Combine(Folders.GetDeviceFolder(device), "Favorites.xml");
            if (!File.Exists(m_file))
            {
                return;
            }
            foreach (XElement e in XDocument.Load(m_file).Root.Elements("Favorite"))
            {
                Favorite favorite = new Favorite
                {
                    UserTitle = (string)e.Attribute("UserTitle"),
                    FolderID = (string)e.Attribute("FolderID"),
                    CatalogName = (string)e.Attribute("CatalogName"),
                    CatalogNamespace = (string)e.Attribute("CatalogNamespace"),
                    CatalogURI = (string)e.Attribute("CatalogURI"),
                    NameSpace = (string)e.Attribute("NameSpace")
                };
                favorite.SetIconData(e.Value);
                m_favorites[favorite.UserTitle] = favorite;
            }
        }

        /// <summary>
        /// The favourites by title.
        /// </summary>
        public Dictionary<string, IFavorite> GetFavorites()
        {
            return m_favorites;
        }

        /// <summary>
        /// Adds the favourite, or replaces the one with the same title (a new icon).
        /// </summary>
        public void Add(Favorite favorite)
        {
            m_favorites[favorite.UserTitle] = favorite;
        }

        public void Remove(IFavorite favorite)
        {
            m_favorites.Remove(favorite.UserTitle);
        }

        public void Save()
        {
            new XElement("Favorites", m_favorites.Values.Cast<Favorite>().Select(f => new XElement("Favorite",
                new XAttribute("UserTitle", f.UserTitle ?? ""),
                new XAttribute("FolderID", f.FolderID ?? ""),
                new XAttribute("CatalogName", f.CatalogName ?? ""),
                new XAttribute("CatalogNamespace", f.CatalogNamespace ?? ""),
                new XAttribute("CatalogURI", f.CatalogURI ?? ""),
                new XAttribute("NameSpace", f.NameSpace ?? ""),
                f.IconData))).Save(m_file);
        }
    }
}
