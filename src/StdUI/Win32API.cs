using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace Common
{
    /// <summary>
    /// The Windows calls the main window makes, and the count of the program's running instances.
    /// </summary>
    public static class Win32API
    {
        #region Data Members
        private static int m_instanceCount = 1;
        #endregion

        /// <summary>
        /// Counts one running instance less (the program is closing).
        /// </summary>
        public static void DecInstanceCount()
        {
            devtools.TRACE.LINE("Win32API: instances running " + Interlocked.Decrement(ref m_instanceCount));
        }

        /// <summary>
        /// The device context of the whole window, title bar and borders included; IntPtr.Zero where there is no
        /// user32 (Mono off Windows), which the caller takes as "nothing to draw on".
        /// </summary>
        public static IntPtr GetWindowDC(IntPtr hWnd)
        {
            return IsWindows ? NativeGetWindowDC(hWnd) : IntPtr.Zero;
        }

        /// <summary>
        /// Releases a device context GetWindowDC gave; 1 when released.
        /// </summary>
        public static int ReleaseDC(IntPtr hWnd, IntPtr hDC)
        {
            return IsWindows ? NativeReleaseDC(hWnd, hDC) : 0;
        }

        #region Native
        private static bool IsWindows
        {
            get { return Environment.OSVersion.Platform == PlatformID.Win32NT; }
        }

        [DllImport("user32.dll", EntryPoint = "GetWindowDC")]
        private static extern IntPtr NativeGetWindowDC(IntPtr hWnd);

        [DllImport("user32.dll", EntryPoint = "ReleaseDC")]
        private static extern int NativeReleaseDC(IntPtr hWnd, IntPtr hDC);
        #endregion
    }
}
