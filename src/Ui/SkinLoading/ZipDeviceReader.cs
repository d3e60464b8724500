using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Xml;
using Aldavo.Common;

namespace Aldavo.Ui.SkinLoading
{
    /// <summary>
    /// A phone model's device archive (&lt;Model&gt;_device.zip): the phone picture "device.png", the wallpaper
    /// preview frame "preview.png" and the place of the screen in that frame, "preview.xml" holding
    /// &lt;preview left="" top="" width="" height=""/&gt;.
    /// </summary>
    public class ZipDeviceReader
    {
        #region Data Members
        private ZipArchive m_archive;
        #endregion

        /// <summary>
        /// Opens the archive; RSC_SKIN_MISSING when there is no such file. The theme is not used.
        /// </summary>
        public uint OpenArchive(string path, string theme)
        {
            if (!File.Exists(path))
            {
                return (uint)AldavoError.RSC_SKIN_MISSING;
            }
            m_archive = ZipFile.OpenRead(path);
            return (uint)AldavoError.OK;
        }

        /// <summary>
        /// The picture of the phone.
        /// </summary>
        public Bitmap GetDeviceImage()
        {
            return ReadBitmap("device.png");
        }

        /// <summary>
        /// The frame a wallpaper preview is drawn into.
        /// </summary>
        public Bitmap GetPreviewImage()
        {
            return ReadBitmap("preview.png");
        }

        /// <summary>
        /// The screen's place in the preview frame: "left", "top", "width" and "height" in pixels.
        /// </summary>
        public Dictionary<string, int> PreviewCoordinates
        {
            get
            {
                XmlDocument document = new XmlDocument();
                using (Stream stream = m_archive.GetEntry("preview.xml").Open())
                {
                    document.Load(stream);
                }
                Dictionary<string, int> coordinates = new Dictionary<string, int>();
                foreach (XmlAttribute attribute in document.DocumentElement.Attributes)
                {
                    coordinates[attribute.Name] = int.Parse(attribute.Value);
                }
                return coordinates;
            }
        }

        /// <summary>
        /// Closes the archive, if one is open.
        /// </summary>
        public uint CloseArchive()
        {
            if (m_archive != null)
            {
                m_archive.Dispose();
                m_archive = null;
            }
            return (uint)AldavoError.OK;
        }

        private Bitmap ReadBitmap(string entryName)
        {
            MemoryStream memory = new MemoryStream();
            using (Stream stream = m_archive.GetEntry(entryName).Open())
            {
                stream.CopyTo(memory);
            }
            return new Bitmap(memory);
        }
    }
}
