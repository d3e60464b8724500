using System;
using System.Drawing;
using System.IO;

namespace Aldavo.Ui.SkinLoading
{
    /// <summary>
    /// A skin in a theme zip (colors.xml and one &lt;ID&gt;.png per bitmap, as FileReader reads them): the zip is
    /// extracted into a folder beside it, named like it without the extension, and read from there.
    /// </summary>
    public class ZipSkinReader : ISkinReader
    {
        #region Data Members
        private readonly FileReader m_files = new FileReader();
        private string m_folder;
        #endregion

        /// <summary>
        /// <see cref="ISkinReader"/>; a theme zip holds one theme, so themeName is not used.
        /// </summary>
        public uint OpenArchive(string archivePath, string themeName)
        {
            m_folder = Path.Combine(Path.GetDirectoryName(archivePath), Path.GetFileNameWithoutExtension(archivePath));
            IntPtr handle = IntPtr.Zero;
            ZipLib.ZipLib.OpenArchive(ref handle, archivePath);
            try
            {
                ZipLib.ZipLib.ExtractAll(handle, m_folder);
            }
            finally
            {
                ZipLib.ZipLib.CloseArchive(ref handle);
            }
            return m_files.OpenArchive(m_folder, themeName);
        }

        /// <summary>
        /// <see cref="ISkinReader"/>
        /// </summary>
        public uint CloseArchive()
        {
            return m_files.CloseArchive();
        }

        /// <summary>
        /// The bitmap of the id (the only objects a theme zip holds).
        /// </summary>
        public object GetObject(string resourceID)
        {
            return GetBitmap(resourceID);
        }

        /// <summary>
        /// <see cref="ISkinReader"/>; throws KeyNotFoundException for an id colors.xml does not have.
        /// </summary>
        public Color GetColor(string resourceID)
        {
            return m_files.GetColor(resourceID);
        }

        /// <summary>
        /// The bitmap &lt;ID&gt;.png, read into memory so the file stays free; null when the theme does not have it.
        /// </summary>
        public Bitmap GetBitmap(string resourceID)
        {
            string file = Path.Combine(m_folder, resourceID + ".png");
            return File.Exists(file) ? new Bitmap(new MemoryStream(File.ReadAllBytes(file))) : null;
        }
    }
}
