namespace Aldavo.Common
{
    /// <summary>
    /// What kind of content a file holds, as FileContentHandler classifies it.
    /// </summary>
    public enum EContentType
    {
        Unknown = 0,
        Image,
        /// <summary>A picture the phone can show but that is not a plain raster image (SVG, WBMP...).</summary>
        Other,
        Sound,
        /// <summary>A simple ring tone (MIDI and the like).</summary>
        Ringingtone,
        Video,
        Application,
        Game,
        Theme,
        /// <summary>An image coming to the PC that fits a small phone screen.</summary>
        WALLPAPER_SMALL,
        /// <summary>An image coming to the PC larger than a small phone screen.</summary>
        WALLPAPER_BIG
    }

    /// <summary>
    /// Keys of the phone's path map for the optional drives.
    /// </summary>
    public static class LocContentStr
    {
        public const string MemoryCardRoot = "MemoryCardRoot";
        public const string HardDriveRoot = "HardDriveRoot";
    }
}
