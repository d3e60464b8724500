using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using Aldavo.Common;
using Aldavo.Common.DataTypes;

namespace Common
{
    /// <summary>
    /// Tells what kind of content a file holds, from its name, its MIME type and the phone folder
    /// it lies in. Set what is known, call ParseContent, then read ContentType.
    /// </summary>
    public class FileContentHandler
    {
        #region Members
        /// <summary>Largest picture, in pixels each way, that counts as a small wallpaper.</summary>
        private const int SmallWallpaperWidth = 176;
        private const int SmallWallpaperHeight = 220;

        private static readonly Dictionary<string, EContentType> s_extensions = new Dictionary<string, EContentType>(StringComparer.OrdinalIgnoreCase)
        {
            { ".jpg", EContentType.Image }, { ".jpeg", EContentType.Image }, { ".png", EContentType.Image },
            { ".gif", EContentType.Image }, { ".bmp", EContentType.Image },
            { ".svg", EContentType.Other }, { ".svgz", EContentType.Other }, { ".wbmp", EContentType.Other },
            { ".mp3", EContentType.Sound }, { ".aac", EContentType.Sound }, { ".wav", EContentType.Sound },
            { ".amr", EContentType.Sound }, { ".m4a", EContentType.Sound }, { ".wma", EContentType.Sound },
            { ".mid", EContentType.Ringingtone }, { ".midi", EContentType.Ringingtone }, { ".rng", EContentType.Ringingtone },
            { ".ott", EContentType.Ringingtone },
            { ".3gp", EContentType.Video }, { ".mp4", EContentType.Video }, { ".avi", EContentType.Video },
            { ".jar", EContentType.Application }, { ".jad", EContentType.Application },
            { ".sis", EContentType.Application }, { ".sisx", EContentType.Application },
            { ".nth", EContentType.Theme }
        };

        private string m_fileName = "";
        private string m_mimeType = "";
        private string m_location = "";
        private EFileTransferDirection m_direction = EFileTransferDirection.FromPC;
        private EContentType m_contentType = EContentType.Unknown;
        #endregion

        #region Input
        /// <summary>
        /// The file's name or path; for an incoming image the path is read for its size.
        /// </summary>
        public void SetFilename(string fileName)
        {
            m_fileName = fileName ?? "";
        }

        public void SetMimeType(string mimeType)
        {
            m_mimeType = mimeType ?? "";
        }

        /// <summary>
        /// The key of the phone folder the file lies in ("Images", "Videos", "DigitalSounds",
        /// "SimpleSounds", "Games", "Others" or a drive root key), or "".
        /// </summary>
        public void SetLocation(string logicalFolderKey)
        {
            m_location = (logicalFolderKey ?? "").TrimEnd('\\');
        }

        /// <summary>
        /// The way the file goes; an image coming to the PC is classed as a wallpaper.
        /// </summary>
        public void SetDirection(EFileTransferDirection direction)
        {
            m_direction = direction;
        }
        #endregion

        #region Classification
        /// <summary>
        /// Works out the content type from what was set: the MIME type first, then the name's
        /// extension, then the folder.
        /// </summary>
        public void ParseContent()
        {
            EContentType type = FromMime(m_mimeType.ToLowerInvariant());
            if (type == EContentType.Unknown)
            {
                s_extensions.TryGetValue(Path.GetExtension(m_fileName.Replace('\\', '/')), out type);
            }

            switch (m_location)
            {
                case "Images":
                    type = type == EContentType.Unknown ? EContentType.Image : type;
                    break;
                case "Videos":
                    type = type == EContentType.Unknown ? EContentType.Video : type;
                    break;
                case "DigitalSounds":
                    type = type == EContentType.Unknown ? EContentType.Sound : type;
                    break;
                case "SimpleSounds":
                    type = type == EContentType.Unknown || type == EContentType.Sound ? EContentType.Ringingtone : type;
                    break;
                case "Games":
                    type = type == EContentType.Unknown || type == EContentType.Application ? EContentType.Game : type;
                    break;
            }

            if (type == EContentType.Image && m_direction == EFileTransferDirection.FTRANSFER_INCOMING)
            {
                type = WallpaperSize();
            }
            m_contentType = type;
        }

        /// <summary>
        /// The content type ParseContent found.
        /// </summary>
        public EContentType ContentType()
        {
            return m_contentType;
        }

        private static EContentType FromMime(string mime)
        {
            if (mime.Length == 0)
            {
                return EContentType.Unknown;
            }
            if (mime.Contains("theme"))
            {
                return EContentType.Theme;
            }
            if (mime.StartsWith("image/"))
            {
                return mime == "image/jpeg" || mime == "image/png" || mime == "image/gif" || mime == "image/bmp" ? EContentType.Image : EContentType.Other;
            }
            if (mime.StartsWith("audio/"))
            {
                return mime.Contains("midi") || mime.Contains("rng") ? EContentType.Ringingtone : EContentType.Sound;
            }
            if (mime.StartsWith("video/"))
            {
                return EContentType.Video;
            }
            if (mime == "application/java-archive" || mime == "text/vnd.sun.j2me.app-descriptor" || mime.Contains("symbian") || mime.Contains("sis"))
            {
                return EContentType.Application;
            }
            return EContentType.Unknown;
        }

        /// <summary>
        /// An incoming picture is a small or a big wallpaper by its size; a file that cannot be read
        /// as a picture stays an image.
        /// </summary>
        private EContentType WallpaperSize()
        {
            try
            {
                using (FileStream stream = File.OpenRead(m_fileName))
                using (Image image = Image.FromStream(stream, false, false))
                {
                    return image.Width <= SmallWallpaperWidth && image.Height <= SmallWallpaperHeight ? EContentType.WALLPAPER_SMALL : EContentType.WALLPAPER_BIG;
                }
            }
            catch (Exception e)
            {
                devtools.TRACE.LINE("FileContentHandler: " + m_fileName + " is no picture: " + e.Message);
                return EContentType.Image;
            }
        }
        #endregion
    }
}
