using System.ComponentModel;

namespace SVGRasterizer
{
    /// <summary>
    /// A background worker that carries the object it works for, so a completion handler can tell whose result it got.
    /// </summary>
    public class ExtendedBackgroundWorker : BackgroundWorker
    {
        #region Data Members
        private readonly object m_userData;
        #endregion

        /// <summary>
        /// A worker for userData.
        /// </summary>
        public ExtendedBackgroundWorker(object userData)
        {
            m_userData = userData;
        }

        /// <summary>
        /// The object the worker works for.
        /// </summary>
        public object UserData
        {
            get { return m_userData; }
        }
    }
}
