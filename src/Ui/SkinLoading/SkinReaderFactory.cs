namespace Aldavo.Ui.SkinLoading
{
    using global::Common;
    using Aldavo.Common;
    using System;
    using System.IO;

    /// <summary>
    /// Computes SkinReader locations
    /// </summary>
    public class SkinReaderFactory
    {
        /// <summary>
        /// Uses the Settings to configure and obtain right SkinReader object
        /// </summary>
        /// <param name="settings"></param>
        public static ISkinReader GetReader(ISettings settings, string fileName, string themeName)
        {
            // Skin files live in a "skins" folder under the application folder, so
            // ApplicationFolder is expected to lack a trailing separator.
            string theSkinsFolder = settings.ApplicationFolder + "\\skins\\";

            string fnameToOpen = theSkinsFolder + fileName;

            ISkinReader reader = null;

            // Check for N-series
            bool isNSeries = fileName.StartsWith("NokiaN");

            // Lookup order is model dll, then model zip theme, then NSeries fallback, then the
            // default theme dll; the first archive found wins.
            if (File.Exists(fnameToOpen + ".dll"))
            {
                reader = new DllReader();


                string theme = themeName;
                // An empty or null theme falls back to the default theme for the dll case only;
                // the zip branch passes themeName unchanged.
                if (theme == null || theme.Equals(string.Empty))
                {
                    theme = settings.DefaultTheme;
                }
                if (reader.OpenArchive(fnameToOpen + ".dll", theme) != (uint)AldavoError.OK)
                {
                    throw new Exception("Unable to open dll resource archive.");
                }
            }
            else if (File.Exists(fnameToOpen + "_theme.zip"))
            {
                reader = new ZipSkinReader();
                if (reader.OpenArchive(fnameToOpen + "_theme.zip", themeName) != (uint)AldavoError.OK)
                {
                    throw new Exception("Unable to open zip resource archive.");
                }
            }
            else if (isNSeries)
            {
                reader = new DllReader();
                // The default theme is tried only when NSeries.dll is missing or fails to open,
                // because && short-circuits on the first successful open.
                if ((!File.Exists(theSkinsFolder + "NSeries.dll") || reader.OpenArchive(theSkinsFolder + "NSeries.dll", "NSeries") != (uint)AldavoError.OK) &&
                    reader.OpenArchive(theSkinsFolder + settings.DefaultTheme + ".dll", settings.DefaultTheme) != (uint)AldavoError.OK)
                {
                    throw new Exception("Unable to open dll resource archive.");
                }
            }
            else
            {
                reader = new DllReader();
                // If even the default theme cannot be opened the caller gets an exception, never a
                // null reader.
                if (reader.OpenArchive(theSkinsFolder + settings.DefaultTheme + ".dll", settings.DefaultTheme) != (uint)AldavoError.OK)
                {
                    throw new Exception("Unable to open dll resource archive.");
                }
            }

            return reader;
        }
    }
}
