namespace Aldavo.Common.DataTypes
{
    /// <summary>
    /// A file on the phone.
    /// </summary>
    public interface IDeviceFileInfo
    {
        /// <summary>The file name.</summary>
        string Name { get; }
        /// <summary>The folder: a leading "\\", the drive, the folders, a trailing "\", e.g. "\\C:\Images\".</summary>
        string Location { get; }
        string MIMEType { get; }
    }

    /// <summary>
    /// An application installed on the phone.
    /// </summary>
    public class ApplicationInfo
    {
        public string Name { get; set; }
        /// <summary>The application's id as a hexadecimal string.</summary>
        public string Uid { get; set; }
    }

    /// <summary>
    /// A file to delete from the phone, and whether it was deleted.
    /// </summary>
    public class DeleteFileInfo
    {
        /// <summary>The drive, the folders and the name, e.g. "C:\Images\beach.png".</summary>
        public string FileName { get; set; }
        public bool Deleted { get; set; }
    }
}
