using System;
using System.ComponentModel;
using System.Diagnostics;

namespace Common
{
    /// <summary>
    /// Opens a URL or a document with the program the system has for it.
    /// </summary>
    public static class Shell
    {
        /// <summary>
        /// Starts the process as Process.Start does; under Unix, where Mono's shell execute refuses a URL or a
        /// document that is not executable, the desktop's opener xdg-open opens it.
        /// </summary>
        public static void Open(ProcessStartInfo info)
        {
            try
            {
                Process.Start(info);
            }
            catch (Win32Exception) when (Environment.OSVersion.Platform == PlatformID.Unix)
            {
                Process.Start(new ProcessStartInfo("xdg-open", "\"" + info.FileName + "\""));
            }
        }

        /// <summary>
        /// Opens the URL or the document.
        /// </summary>
        public static void Open(string fileName)
        {
            Open(new ProcessStartInfo(fileName));
        }
    }
}
