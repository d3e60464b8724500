using System.Collections.Generic;
using Aldavo.Common.Queueing;
using Common;

namespace Engine
{
    /// <summary>
    /// Starts the FileDownloads sent with CMD_DOWNLOAD (and its aliases); a batch of phone copies sent under
    /// the same number goes to the phone service. The reply goes out at once with
    /// Processed false and the FileDownload, whose listeners tell the rest; a download of a file already being
    /// fetched becomes that download's slave.
    /// </summary>
    public class DownloadService
    {
        #region Members
        private readonly MainEngine m_engine;
        private readonly Dictionary<string, FileDownload> m_running = new Dictionary<string, FileDownload>();
        #endregion

        /// <summary>
        /// Registers CMD_DOWNLOAD.
        /// </summary>
        public DownloadService(MainEngine engine)
        {
            m_engine = engine;
            engine.Handle(ECommandNumber.CMD_DOWNLOAD, OnDownload);
        }

        private void OnDownload(CommandItem item)
        {
            if (m_engine.Phones.Transfer(item))
            {
                return;
            }
            FileDownload download = (FileDownload)item.Object;
            FileDownload master;
            lock (m_running)
            {
                if (m_running.TryGetValue(download.Key, out master))
                {
                    master.AddSlave(download);
                }
                else
                {
                    m_running.Add(download.Key, download);
                }
            }
            if (master == null)
            {
                download.Start(OnEnd);
            }
            item.Processed = false;
        }

        private void OnEnd(FileDownload download)
        {
            lock (m_running)
            {
                m_running.Remove(download.Key);
            }
        }
    }
}
