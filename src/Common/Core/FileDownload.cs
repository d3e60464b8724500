using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Threading;
using Svg;

namespace Common
{
    /// <summary>
    /// One file fetched over HTTP into a folder, started by CMD_DOWNLOAD (and its aliases). It runs on its own
    /// thread and tells its listeners the progress (0..100) and the end: status 0 with the file's path,
    /// EDownloadStatus.Cancelled, DLSTATUS_ERROR_NOHOST when the host cannot be reached, DLSTATUS_ERROR_SOCKET
    /// for any other failure (an HTTP error, a time-out, an idle stop). A second download of the same URI into
    /// the same folder and name while the first runs is its slave: it fetches nothing and ends with its master.
    /// </summary>
    public class FileDownload : IProgressMonitor, ICancel
    {
        /// <summary>
        /// Lets the owner change the full path the file is saved to; returns true when it did.
        /// </summary>
        public delegate bool UserRenameFileCallback(FileDownload download, ref string fileName);

        /// <summary>Extensions added for ExtensionRequired, by MIME type.</summary>
        private static readonly Dictionary<string, string> s_extensions = new Dictionary<string, string>
        {
            { "image/png", ".png" }, { "image/jpeg", ".jpg" }, { "image/gif", ".gif" },
            { "audio/midi", ".mid" }, { "video/3gpp", ".3gp" }, { "text/html", ".html" }
        };

        #region Members
        private readonly object m_lock = new object();
        private readonly string m_uri;
        private readonly string m_fileName;
        private readonly ISettings m_settings;
        private readonly string m_targetDir;
        private readonly List<ProgressChangedHandler> m_progressListeners = new List<ProgressChangedHandler>();
        private readonly List<ProgressCompletedHandler> m_completedListeners = new List<ProgressCompletedHandler>();
        private readonly List<FileDownload> m_slaves = new List<FileDownload>();
        private string m_name;
        private string m_contentType = "";
        private EDownloadStatus m_status = EDownloadStatus.Downloading;
        private string m_file;
        private bool m_completed;
        private volatile uint m_stopStatus;
        private int m_percent;
        private HttpWebRequest m_request;
        private Action<FileDownload> m_onEnd;
        #endregion

        /// <summary>
        /// A download of the URI into targetDir. fileName is the name to save under with DontResolveFileName
        /// (the URI's extension is added when it lacks it), otherwise the name comes from the URI the server
        /// answered from; "" leaves it to that. The engine is not used: the download is started by CMD_DOWNLOAD.
        /// </summary>
        public FileDownload(string uri, string fileName, IEngine engine, ISettings settings, string targetDir)
        {
            m_uri = uri;
            m_fileName = fileName;
            m_settings = settings;
            m_targetDir = targetDir.Replace('\\', Path.DirectorySeparatorChar);
            m_name = Path.GetFileName(uri);
        }

        #region Properties
        /// <summary>Save under the given file name (plus the URI's extension) instead of the server's.</summary>
        public bool DontResolveFileName { get; set; }
        /// <summary>An SVG file is saved as a PNG bitmap.</summary>
        public bool AllowConversion { get; set; }
        /// <summary>No progress row is shown.</summary>
        public bool Silent { get; set; }
        /// <summary>The file gets the extension of its MIME type when its name lacks it.</summary>
        public bool ExtensionRequired { get; set; }
        /// <summary>Called with the full path before the file is saved.</summary>
        public UserRenameFileCallback OnUserRenameFile { get; set; }
        /// <summary>The owner's data, kept for its completion handler.</summary>
        public object UserData { get; set; }
        public object UserData2 { get; set; }
        public object UserData3 { get; set; }

        /// <summary>True when another download of the same file does the work.</summary>
        public bool IsSlave { get; private set; }

        /// <summary>What the progress row shows; the URI's file name unless set.</summary>
        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        /// <summary>The file name given to the constructor.</summary>
        public string Identifier
        {
            get { return m_fileName; }
        }

        /// <summary>The MIME type the server answered with ("image/png" after an SVG conversion).</summary>
        public string ContentType
        {
            get { return m_contentType; }
        }

        public EDownloadStatus DownloadStatus
        {
            get { return m_status; }
        }

        /// <summary>The language key of the progress row's text.</summary>
        public string ActionDescription
        {
            get { return "DownloadsPanel.Downloading"; }
        }

        /// <summary>A download always reports its progress.</summary>
        public bool Monitorable
        {
            get { return true; }
        }

        /// <summary>Same URI, folder and name: the same file.</summary>
        internal string Key
        {
            get { return m_uri + "|" + m_targetDir + "|" + m_fileName; }
        }
        #endregion

        #region Listeners
        /// <summary>Told the progress, on the download's thread.</summary>
        public void AddProgressChangedListener(ProgressChangedHandler handler)
        {
            lock (m_lock)
            {
                m_progressListeners.Add(handler);
            }
        }

        public void RemoveProgressChangedListener(ProgressChangedHandler handler)
        {
            lock (m_lock)
            {
                m_progressListeners.Remove(handler);
            }
        }

        /// <summary>
        /// A listener added after the end is told at once.
        /// </summary>
        public void AddProgressCompletedListener(ProgressCompletedHandler handler)
        {
            lock (m_lock)
            {
                if (!m_completed)
                {
                    m_completedListeners.Add(handler);
                    return;
                }
            }
            handler(this, (uint)m_status, m_file);
        }

        public void RemoveProgressCompletedListener(ProgressCompletedHandler handler)
        {
            lock (m_lock)
            {
                m_completedListeners.Remove(handler);
            }
        }
        #endregion

        #region ICancel
        /// <summary>Stops the download; it ends with EDownloadStatus.Cancelled.</summary>
        public void CancelOperation()
        {
            Stop((uint)EDownloadStatus.Cancelled);
        }

        /// <summary>Stops a stalled download; it ends with DLSTATUS_ERROR_SOCKET.</summary>
        public void CancelOperationInterrupted()
        {
            Stop((uint)DLSTATUS.DLSTATUS_ERROR_SOCKET);
        }

        private void Stop(uint status)
        {
            lock (m_lock)
            {
                if (m_stopStatus == 0)
                {
                    m_stopStatus = status;
                }
                if (m_request != null)
                {
                    m_request.Abort();
                }
            }
        }
        #endregion

        #region Running
        /// <summary>
        /// Starts the download on its own thread; onEnd is called when it ends, before the listeners.
        /// </summary>
        internal void Start(Action<FileDownload> onEnd)
        {
            m_onEnd = onEnd;
            Thread thread = new Thread(Run);
            thread.IsBackground = true;
            thread.Name = "Download " + m_name;
            thread.Start();
        }

        /// <summary>
        /// Makes the other download of the same file a slave of this one.
        /// </summary>
        internal void AddSlave(FileDownload slave)
        {
            slave.IsSlave = true;
            lock (m_lock)
            {
                m_slaves.Add(slave);
            }
        }

        private void Run()
        {
            uint status = (uint)EDownloadStatus.Downloaded;
            string path = null;
            try
            {
                HttpWebRequest request = Engine.ServerService.CreateRequest(m_uri, m_settings);
                lock (m_lock)
                {
                    if (m_stopStatus != 0)
                    {
                        throw new OperationCanceledException();
                    }
                    m_request = request;
                }
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    m_contentType = response.ContentType;
                    path = ResolvePath(response.ResponseUri);
                    Receive(response, path + ".part");
                }
                File.Delete(path);
                File.Move(path + ".part", path);
                if (AllowConversion && m_contentType.StartsWith("image/svg"))
                {
                    ConvertSvg(path);
                }
            }
            catch (Exception ex)
            {
                devtools.TRACE.LINE("Download of " + m_uri + " failed: " + ex.Message);
                WebException webError = ex as WebException;
                if (m_stopStatus != 0)
                {
                    status = m_stopStatus;
                }
                else if (webError != null && (webError.Status == WebExceptionStatus.NameResolutionFailure
                    || webError.Status == WebExceptionStatus.ConnectFailure || webError.Status == WebExceptionStatus.ProxyNameResolutionFailure))
                {
                    status = (uint)DLSTATUS.DLSTATUS_ERROR_NOHOST;
                }
                else
                {
                    status = (uint)DLSTATUS.DLSTATUS_ERROR_SOCKET;
                }
                if (path != null && File.Exists(path + ".part"))
                {
                    File.Delete(path + ".part");
                }
            }
            m_onEnd(this);
            if (status == 0 && m_percent < 100)
            {
                ReportProgress(100);
            }
            FileDownload[] slaves;
            lock (m_lock)
            {
                slaves = m_slaves.ToArray();
            }
            string file = path ?? m_fileName;
            End(m_contentType, status, file);
            foreach (FileDownload slave in slaves)
            {
                slave.End(m_contentType, status, file);
            }
        }

        /// <summary>
        /// The full path to save to: the given or the server's name, the extensions asked for, the owner's rename.
        /// </summary>
        private string ResolvePath(System.Uri responseUri)
        {
            string name;
            if (DontResolveFileName)
            {
                string extension = Path.GetExtension(new System.Uri(m_uri).AbsolutePath);
                name = m_fileName.EndsWith(extension, StringComparison.OrdinalIgnoreCase) ? m_fileName : m_fileName + extension;
            }
            else
            {
                name = Path.GetFileName(System.Uri.UnescapeDataString(responseUri.AbsolutePath));
                if (name.Length == 0)
                {
                    name = m_fileName;
                }
            }
            string mimeExtension;
            if (ExtensionRequired && s_extensions.TryGetValue(m_contentType, out mimeExtension)
                && !name.EndsWith(mimeExtension, StringComparison.OrdinalIgnoreCase))
            {
                name += mimeExtension;
            }
            string path = Path.Combine(m_targetDir, name);
            if (OnUserRenameFile != null)
            {
                OnUserRenameFile(this, ref path);
            }
            return path.Replace('\\', Path.DirectorySeparatorChar);
        }

        private void Receive(HttpWebResponse response, string partFile)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(partFile));
            long length = response.ContentLength;
            long received = 0;
            using (Stream input = response.GetResponseStream())
            using (FileStream output = File.Create(partFile))
            {
                byte[] buffer = new byte[8192];
                int read;
                while (m_stopStatus == 0 && (read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    output.Write(buffer, 0, read);
                    received += read;
                    if (length > 0 && received * 100 / length > m_percent)
                    {
                        ReportProgress((int)(received * 100 / length));
                    }
                }
            }
            if (m_stopStatus != 0)
            {
                throw new OperationCanceledException();
            }
        }

        private void ConvertSvg(string path)
        {
            using (Bitmap bitmap = SvgDocument.Open<SvgDocument>(path).Draw())
            {
                bitmap.Save(path + ".png", ImageFormat.Png);
            }
            File.Delete(path);
            File.Move(path + ".png", path);
            m_contentType = "image/png";
        }

        private void ReportProgress(int percent)
        {
            m_percent = percent;
            Tell(m_progressListeners, delegate(ProgressChangedHandler listener) { listener(this, percent, null); });
        }

        /// <summary>
        /// Records the end and tells the listeners.
        /// </summary>
        private void End(string contentType, uint status, string file)
        {
            lock (m_lock)
            {
                m_contentType = contentType;
                m_status = (EDownloadStatus)status;
                m_file = file;
                m_completed = true;
            }
            Tell(m_completedListeners, delegate(ProgressCompletedHandler listener) { listener(this, status, file); });
        }

        /// <summary>
        /// Calls each listener of the list; one that throws is traced and the others still run.
        /// </summary>
        private void Tell<T>(List<T> listeners, Action<T> call)
        {
            T[] copy;
            lock (m_lock)
            {
                copy = listeners.ToArray();
            }
            foreach (T listener in copy)
            {
                try
                {
                    call(listener);
                }
                catch (Exception ex)
                {
                    devtools.TRACE.LINE("Download listener failed: " + ex);
                }
            }
        }
        #endregion
    }
}
