/*
 * Serves skin resources from a folder that is already extracted. OpenArchive only records the
 * folder path and CloseArchive does nothing, so OpenArchive must come first. Bitmaps are loaded
 * from "<folder>\<id>.png". Colors are parsed from "<folder>\colors.xml" on the first GetColor
 * call and cached for the life of the reader.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using Aldavo.Common;

namespace Aldavo.Ui.SkinLoading
{
    /// <summary>
    /// Implementation of ISkinReader for reading extracted archives.
    /// </summary>
    public class FileReader : ISkinReader
    {
        private string m_archivePath;
        /// <summary>
        /// Stays null until the first GetColor call, then maps color names to parsed colors.
        /// </summary>
        private Dictionary<string, Color> m_colorDefinitions;

        /// <summary>
        /// <see cref="ISkinReader"/>
        /// </summary>
        public uint OpenArchive(string archivePath, string themeName)
        {
            m_archivePath = archivePath;
            return (uint)AldavoError.OK;
        }

        /// <summary>
        /// <see cref="ISkinReader"/>
        /// </summary>
        public uint CloseArchive()
        {
            return (uint)AldavoError.OK;
        }

        /// <summary>
        /// Always throws.
        /// </summary>
        public object GetObject(string resourceID)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Consumes one color element and returns true, or returns false when the current node is
        /// not a color element, such as the closing colors tag, which ends the caller's loop.
        /// Missing channels default to 255, so &lt;color name="bg" red="0"/&gt; gives ARGB(255, 0,
        /// 255, 255). Unnamed colors are consumed but not stored.
        /// </summary>
        private bool ReadColorDefinition(System.Xml.XmlReader reader)
        {
            bool returnValue = false;

            if (!reader.Name.Equals("color")) return false;

            try
            {
                if (reader.HasAttributes)
                {
                    string name = string.Empty;
                    int alpha = 255;
                    int red = 255;
                    int green = 255;
                    int blue = 255;

                    if (reader.MoveToAttribute("name"))
                        name = reader.Value;
                    if (reader.MoveToAttribute("red"))
                        red = int.Parse(reader.Value);
                    if (reader.MoveToAttribute("green"))
                        green = int.Parse(reader.Value);
                    if (reader.MoveToAttribute("blue"))
                        blue = int.Parse(reader.Value);
                    if (reader.MoveToAttribute("alpha"))
                        alpha = int.Parse(reader.Value);

                    // A repeated name makes Add throw ArgumentException, and a channel outside
                    // 0–255 makes FromArgb throw. Neither is caught here, because only
                    // XmlException is handled.
                    if (!name.Equals(string.Empty))
                        m_colorDefinitions.Add(name, Color.FromArgb(alpha, red, green, blue));

                    // Go back to the element.
                    reader.MoveToElement();
                }

                if (reader.IsEmptyElement)
                    reader.Read(); // Empty element doesn't have any child nodes.
                else
                    reader.Skip(); // Past the end tag, to the next node.

                returnValue = true;
            }
            catch (System.Xml.XmlException)
            {
            }

            return returnValue;
        }

        /// <summary>
        /// <see cref="ISkinReader"/>
        /// </summary>
        public Color GetColor(string resourceId)
        {
            if (m_colorDefinitions == null)
            {
                System.Xml.XmlReaderSettings settings = new System.Xml.XmlReaderSettings();
                settings.CloseInput = true;
                settings.ConformanceLevel = System.Xml.ConformanceLevel.Document;
                settings.IgnoreProcessingInstructions = true;
                settings.IgnoreWhitespace = true;

                // CloseInput makes disposing the reader close this stream as well.
                FileStream stream = new FileStream(m_archivePath + "\\colors.xml", FileMode.Open);

                using (System.Xml.XmlReader reader = System.Xml.XmlReader.Create(stream, settings))
                {
                    m_colorDefinitions = new Dictionary<string, Color>();

                    // The root must be a colors element; otherwise ReadStartElement throws
                    // XmlException.
                    reader.MoveToContent();
                    // open colors.
                    reader.ReadStartElement("colors");

                    // Parse single color definitions.
                    while (ReadColorDefinition(reader))
                    {
                        // Nothing goes here.
                    }

                    // close colors.
                    reader.ReadEndElement();

                    reader.Close();
                }
            }

            // An unknown id throws KeyNotFoundException.
            return m_colorDefinitions[resourceId];
        }

        /// <summary>
        /// <see cref="ISkinReader"/>
        /// </summary>
        public Bitmap GetBitmap(string resourceID)
        {
            // For example, "default_preview" loads "<folder>\default_preview.png". The file stays
            // open until the bitmap is disposed.
            return (Bitmap)Bitmap.FromFile(m_archivePath + "\\" + resourceID + ".png");
        }
    }
}
