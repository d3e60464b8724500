namespace Aldavo.Ui.SkinLoading
{
    using System.Resources;
    using System.Drawing;

    /// <summary>
    /// Read access to one opened skin archive; OpenArchive must succeed before any Get method is
    /// used.
    /// </summary>
    public interface ISkinReader
    {
        #region Public Methods
        
        /// <summary>
        /// Open Archive for reading
        /// </summary>
        /// <param name="archivePath">Location of the dll</param>
        /// <param name="themeName">Theme used in the archive in dll resource storage</param>
        /// <returns>0 if success, -1 if fails</returns>
        uint OpenArchive(string archivePath, string themeName);

        /// <summary>
        /// To close the file
        /// </summary>
        /// <returns>0 if success, -1 if fails</returns>
        uint CloseArchive();

        /// <summary>
        /// To extract any object resource from the file.
        /// </summary>
        /// <param name="resourceID">idof the image</param>
        /// <returns></returns>
        object GetObject(string resourceID);

        /// <summary>
        /// To extract any color resource from the file.
        /// </summary>
        /// <param name="resourceID">id of the color</param>
        /// <returns></returns>
        Color GetColor(string resourceID);

        /// <summary>
        /// To extract any bitmap resource from the skin file.
        /// </summary>
        /// <param name="resourceID">id of the bitmap</param>
        /// <returns></returns>
        Bitmap GetBitmap(string resourceID);
        #endregion
    }
}
