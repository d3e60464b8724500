namespace Aldavo.StdUI
{
    /// <summary>
    /// Fills the guides and manuals page (ManualHistory, ManualItem rows). The Controller creates
    /// one at start; for now it does nothing.
    /// </summary>
    public class ManualsHandler
    {
        /// <summary>
        /// Creates the handler.
        /// </summary>
        public ManualsHandler()
        {
        }
    }
}
