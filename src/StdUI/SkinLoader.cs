using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Common;
using Aldavo.Ui.SkinLoading;

namespace Aldavo.StdUI
{
    /// <summary>
    /// The skin the windows draw with. The first skin loaded is the default theme; a skin loaded later (a phone
    /// model's) overrides only the ids it holds, the default theme answers for the rest.
    /// </summary>
    public static class SkinLoader
    {
        #region Data Members
        private static ISettings m_settings;
        private static ISkinReader m_default;
        private static ISkinReader m_current;
        #endregion

        #region Public Methods

        /// <summary>
        /// Keeps the settings that tell where the skins are and which theme is the default.
        /// </summary>
        public static void Initialize(IEngine engine, ISettings settings)
        {
            m_settings = settings;
        }

        /// <summary>
        /// Loads the skin named fileName (a dll or a theme zip in the skins folder, else the default theme), as
        /// SkinReaderFactory finds it; throws when not even the default theme can be opened.
        /// </summary>
        public static void LoadSkin(string fileName, string themeName)
        {
            ISkinReader reader = SkinReaderFactory.GetReader(m_settings, fileName, themeName);
            devtools.TRACE.LINE("SkinLoader: loaded " + fileName + " (" + reader.GetType().Name + ")");
            if (m_default == null)
            {
                m_default = reader;
            }
            else if (m_current != m_default)
            {
                m_current.CloseArchive();
            }
            m_current = reader;
        }

        /// <summary>
        /// The bitmap of the id; null when no skin has it.
        /// </summary>
        public static Bitmap GetBitmap(string id)
        {
            Bitmap bitmap = null;
            if (m_current != m_default)
            {
                try
                {
                    bitmap = m_current.GetBitmap(id);
                }
                catch (Exception)
                {
                    // Not in the model skin: the default theme's is used.
                }
            }
            return bitmap ?? m_default.GetBitmap(id);
        }

        /// <summary>
        /// The colour of the id; throws when the default theme does not have it either.
        /// </summary>
        public static Color GetColor(string id)
        {
            if (m_current != m_default)
            {
                try
                {
                    return m_current.GetColor(id);
                }
                catch (Exception)
                {
                    // Not in the model skin: the default theme's is used.
                }
            }
            return m_default.GetColor(id);
        }

        /// <summary>
        /// A strip as wide as the screen: the begin bitmap at the left, the end bitmap at the right and the
        /// middle bitmap stretched between them.
        /// </summary>
        public static Bitmap GetCombinedBitmap(string begin, string middle, string end)
        {
            Bitmap first = GetBitmap(begin);
            Bitmap centre = GetBitmap(middle);
            Bitmap last = GetBitmap(end);
            int width = Math.Max(SystemInformation.VirtualScreen.Width, first.Width + last.Width + 1);
            Bitmap result = new Bitmap(width, Math.Max(first.Height, Math.Max(centre.Height, last.Height)));
            using (Graphics graphics = Graphics.FromImage(result))
            {
                graphics.InterpolationMode = InterpolationMode.NearestNeighbor;
                graphics.PixelOffsetMode = PixelOffsetMode.Half;
                graphics.DrawImage(first, 0, 0, first.Width, first.Height);
                graphics.DrawImage(centre, first.Width, 0, width - first.Width - last.Width, centre.Height);
                graphics.DrawImage(last, width - last.Width, 0, last.Width, last.Height);
            }
            return result;
        }
        #endregion
    }
}
