using System;
using System.IO;
using System.IO.Compression;
using System.Runtime.InteropServices;
using Aldavo.Common;

namespace Aldavo.Ui.SkinLoading.ZipLib
{
    /// <summary>
    /// Zip archives behind handles: an opened archive is held by the handle until CloseArchive.
    /// </summary>
    public static class ZipLib
    {
        /// <summary>
        /// Opens the zip file for reading and sets the handle to it; throws when the file cannot be read.
        /// </summary>
        public static uint OpenArchive(ref IntPtr handle, string zipFile)
        {
            handle = GCHandle.ToIntPtr(GCHandle.Alloc(ZipFile.OpenRead(zipFile)));
            return (uint)AldavoError.OK;
        }

        /// <summary>
        /// Writes every entry of the archive under destDir, replacing files that are there.
        /// </summary>
        public static uint ExtractAll(IntPtr handle, string destDir)
        {
            string root = Path.GetFullPath(destDir) + Path.DirectorySeparatorChar;
            foreach (ZipArchiveEntry entry in ((ZipArchive)GCHandle.FromIntPtr(handle).Target).Entries)
            {
                string path = Path.GetFullPath(Path.Combine(root, entry.FullName));
                if (!path.StartsWith(root))
                {
                    throw new InvalidDataException("Zip entry outside the folder: " + entry.FullName);
                }
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                if (entry.Name.Length > 0)
                {
                    entry.ExtractToFile(path, true);
                }
            }
            return (uint)AldavoError.OK;
        }

        /// <summary>
        /// Closes the archive and clears the handle.
        /// </summary>
        public static uint CloseArchive(ref IntPtr handle)
        {
            GCHandle archive = GCHandle.FromIntPtr(handle);
            ((ZipArchive)archive.Target).Dispose();
            archive.Free();
            handle = IntPtr.Zero;
            return (uint)AldavoError.OK;
        }
    }
}
