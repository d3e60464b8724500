namespace Aldavo.StdUI
{
    /// <summary>
    /// Entity that can handle download functionality
    /// </summary>
    public interface IMyDownloadsHandler
    {
        #region Public Methods

        /// <summary>
        /// To know what is the type of content. Used in the icon handling.
        /// </summary>
        /// <returns></returns>
        string GetSelectedType();

        /// <summary>
        /// From where are the files for given list item to be copy
        /// </summary>
        /// <param name="tag">List Item</param>
        /// <returns>Folder where the files are</returns>
        string GetListControlItemsPath(object tag);
        #endregion

    }
}
