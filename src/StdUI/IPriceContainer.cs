namespace Aldavo.StdUI
{
    /// <summary>
    /// Entity that can handle price (for my downloads view to get detailed information
    /// about selected price
    /// </summary>
    public interface IPriceContainer
    {
        /// <summary>
        /// The returned object is the handle previously given to AddPrice.
        /// </summary>
        object GetSelectedPrice();
        /// <summary>
        /// Name is the display text; handle is opaque and is handed back unchanged by
        /// GetSelectedPrice.
        /// </summary>
        void AddPrice(string name, object handle);
    }
}
