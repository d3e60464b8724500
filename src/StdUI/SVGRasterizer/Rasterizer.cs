using System.ComponentModel;
using System.Drawing;
using System.IO;
using Svg;

namespace SVGRasterizer
{
    /// <summary>
    /// Converts one SVG image to a bitmap in the background.
    /// </summary>
    public class Rasterizer
    {
        #region Data Members
        private readonly ExtendedBackgroundWorker m_worker;
        private readonly object m_lock = new object();
        private RunWorkerCompletedEventHandler m_listeners;
        private RunWorkerCompletedEventArgs m_completion;
        private string m_identifier;
        #endregion

        /// <summary>
        /// A rasterizer with its worker, whose UserData is the rasterizer.
        /// </summary>
        public Rasterizer()
        {
            m_worker = new ExtendedBackgroundWorker(this);
            m_worker.DoWork += OnDoWork;
            m_worker.RunWorkerCompleted += OnCompleted;
        }

        /// <summary>
        /// What the caller knows the image by.
        /// </summary>
        public string Identifier
        {
            get { return m_identifier; }
            set { m_identifier = value; }
        }

        /// <summary>
        /// Starts converting the SVG image in the stream (read from its start) to a bitmap of the given size; the
        /// rasterizer closes the stream.
        /// </summary>
        public void ConvertSvgToBitmap(Stream stream, int width, int height)
        {
            m_worker.RunWorkerAsync(new object[] { stream, width, height });
        }

        /// <summary>
        /// Calls the handler when the conversion ends, with the worker (an ExtendedBackgroundWorker whose UserData is
        /// this rasterizer) as sender and the bitmap as the result, on the thread that started the conversion when
        /// that thread has a synchronization context. When the conversion has already ended the handler is not
        /// called: the bitmap is returned (null when the conversion failed).
        /// </summary>
        public Bitmap AddWorkerCompletedListener(RunWorkerCompletedEventHandler handler)
        {
            lock (m_lock)
            {
                if (m_completion == null)
                {
                    m_listeners += handler;
                    return null;
                }
            }
            return m_completion.Error == null ? (Bitmap)m_completion.Result : null;
        }

        #region Worker
        private void OnDoWork(object sender, DoWorkEventArgs e)
        {
            object[] arguments = (object[])e.Argument;
            using (Stream stream = (Stream)arguments[0])
            {
                stream.Position = 0;
                e.Result = SvgDocument.Open<SvgDocument>(stream).Draw((int)arguments[1], (int)arguments[2]);
            }
        }

        private void OnCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                devtools.TRACE.LINE("Rasterizer: " + m_identifier + " not converted: " + e.Error.Message);
            }
            RunWorkerCompletedEventHandler listeners;
            lock (m_lock)
            {
                m_completion = e;
                listeners = m_listeners;
            }
            if (listeners != null)
            {
                listeners(sender, e);
            }
        }
        #endregion
    }
}
