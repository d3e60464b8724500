using System;

namespace devtools
{
    /// <summary>
    /// Trace output of the program.
    /// </summary>
    public static class TRACE
    {
        /// <summary>
        /// Writes one line with the time to the trace listeners.
        /// </summary>
        public static void LINE(string text)
        {
            System.Diagnostics.Trace.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff") + " " + text);
        }
    }
}
