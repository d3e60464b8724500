using System;
using System.IO;
using Aldavo.Common.DataTypes;

namespace Common
{
    /// <summary>
    /// The program's folders. Each is made on demand and returned without a trailing separator.
    /// </summary>
    public static class Folders
    {
        /// <summary>
        /// Name of the program's folder under the user's application data folder.
        /// </summary>
        public const string ApplicationName = "ContentClient";

        private static string Make(string path)
        {
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// The program's own folder under the user's application data folder.
        /// </summary>
        public static string GetApplicationDataFolder()
        {
            return Make(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ApplicationName));
        }

        /// <summary>
        /// The folder of one phone's files.
        /// </summary>
        public static string GetDeviceFolder(IDevice device)
        {
            return Make(Path.Combine(GetApplicationDataFolder(), device == null ? "NoDevice" : device.SerialNumber));
        }

        public static string GetExecutingFolder()
        {
            return AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\', '/');
        }

        public static string GetDevicesFolder()
        {
            return Make(Path.Combine(GetApplicationDataFolder(), "Devices"));
        }

        public static string GetHelpFolder()
        {
            return Path.Combine(GetExecutingFolder(), "Help");
        }

        public static string GetIconDownloadsFolder(ISettings settings, IDevice device)
        {
            return Make(Path.Combine(GetApplicationDataFolder(), "Icons"));
        }

        public static string GetTempFolder(ISettings settings)
        {
            return Make(Path.Combine(GetApplicationDataFolder(), "Temp"));
        }

        /// <summary>
        /// The skins folder beside the program, where the skin loader looks for a model's theme zip.
        /// </summary>
        public static string GetThemesFolder(ISettings settings)
        {
            return Make(Path.Combine(settings.ApplicationFolder, "skins"));
        }

        public static string GetImportedFolder(ISettings settings, IDevice device)
        {
            return Make(Path.Combine(GetDeviceFolder(device), "Imported"));
        }

        public static string GetTransferredFolder(ISettings settings, IDevice device)
        {
            return Make(Path.Combine(GetDeviceFolder(device), "Transferred"));
        }

        public static string GetDownloadsFolder(ISettings settings, IDevice device)
        {
            return Make(Path.Combine(GetDeviceFolder(device), "Downloads"));
        }
    }
}
