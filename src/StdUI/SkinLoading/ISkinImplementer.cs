namespace Aldavo.StdUI.SkinLoading
{
    public interface ISkinImplementer
    {
        #region Public Method

        /// <summary>
        /// Applies the currently loaded skin's resources to this control.
        /// </summary>
        void SkinnifyMe();

        /// <summary>
        /// Makes this af listener for the skin events
        /// </summary>
        void AddMeToSkinningListener();
        #endregion
    }
}
