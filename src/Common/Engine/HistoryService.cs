using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Aldavo.Common;
using Aldavo.Common.DataTypes;
using Aldavo.Common.DataTypes.Preminet20;
using Aldavo.Common.DataTypes.PurchaseSync;
using Aldavo.Common.Queueing;
using Common;

namespace Engine
{
    /// <summary>
    /// Downloads of content and the purchase and download history of each phone (HistoryStore, saved after
    /// each change). A free item's download is asked for with SCDownloadItem, reported as SCStartDownload and
    /// started on SCCommitDownload; a purchase is recorded by EngineThread_AddToDownloadHistory. Each download
    /// is a CMD_DOWNLOAD FileDownload into the phone's downloads folder and ends with CMD_GENERIC_OS_DOWNLOAD;
    /// a finished one becomes a new history entry. The history goes to the UI as HandlePurchaseHistory when a
    /// phone is activated and as HandlePruchaseHistoryUpdate on each change. Also starts processes on the PC.
    /// </summary>
    public class HistoryService
    {
        #region Members
        /// <summary>History content type key by the catalogue's content purpose.</summary>
        private static readonly Dictionary<string, string> s_contentTypes = new Dictionary<string, string>
        {
            { "Wallpaper", "ContentType.Image" }, { "Ringtone", "ContentType.Music" }, { "Video", "ContentType.Video" },
            { "Game", "ContentType.Game" }, { "Application", "ContentType.Application" }, { "PC software", "ContentType.Application" }
        };

        private readonly MainEngine m_engine;
        /// <summary>Items reported with SCStartDownload, waiting for their SCCommitDownload.</summary>
        private readonly Queue<CatalogNode> m_toCommit = new Queue<CatalogNode>();
        /// <summary>The entry each download started this run would make, by its URI (for DownloadAgain of a failed one).</summary>
        private readonly Dictionary<string, HistoryData> m_started = new Dictionary<string, HistoryData>();
        /// <summary>Guards the history files, written by the engine thread and the downloads' threads.</summary>
        private readonly object m_lock = new object();
        #endregion

        /// <summary>
        /// Registers the download, history and process commands and listens for the phone's activation.
        /// </summary>
        public HistoryService(MainEngine engine)
        {
            m_engine = engine;
            engine.Handle(ECommandNumber.SCDownloadItem, OnDownloadItem);
            engine.Handle(ECommandNumber.SCCommitDownload, OnCommitDownload);
            engine.Handle(ECommandNumber.EngineThread_AddToDownloadHistory, OnAddToDownloadHistory);
            engine.Handle(ECommandNumber.DownloadAgain, OnDownloadAgain);
            engine.Handle(ECommandNumber.ResetSinglePurchaseNotification, OnResetNotification);
            engine.Handle(ECommandNumber.SinglePurchaseWasNotDownloaded, OnNotDownloaded);
            engine.Handle(ECommandNumber.SCStartProcess, OnStartProcess);
            engine.EngineDispatcher.EngineEvent.AddListener(OnEngineEvent);
        }

        #region Commands
        /// <summary>
        /// SCDownloadItem(CatalogNode): an item with a free purchase option is reported as SCStartDownload
        /// (Object the node) and downloaded on the SCCommitDownload that answers it; any other item is refused
        /// with BadParameter.
        /// </summary>
        private void OnDownloadItem(CommandItem item)
        {
            CatalogNode node = (CatalogNode)item.Object;
            if (FreeOption(node.GetEntity()) == null)
            {
                item.ErrorCode = AldavoError.BadParameter;
                return;
            }
            m_toCommit.Enqueue(node);
            CommandItem start = new CommandItem(ECommandNumber.SCStartDownload);
            start.Object = node;
            m_engine.Report(start);
        }

        /// <summary>
        /// SCCommitDownload: starts the download of the oldest item waiting for it.
        /// </summary>
        private void OnCommitDownload(CommandItem item)
        {
            if (m_toCommit.Count == 0)
            {
                return;
            }
            DataEntity entity = m_toCommit.Dequeue().GetEntity();
            PurchaseOption option = FreeOption(entity);
            Download(NewEntry(entity, option), option.DownloadDetails.UriAddress, m_engine.ActiveDevice);
        }

        /// <summary>
        /// EngineThread_AddToDownloadHistory(CatalogNode; Dictionary&lt;string, PurchaseEntity&gt;): records the
        /// item bought with the entity's purchase option in the history at once, then downloads its file.
        /// </summary>
        private void OnAddToDownloadHistory(CommandItem item)
        {
            DataEntity entity = ((CatalogNode)item.Object).GetEntity();
            PurchaseEntity bought = ((Dictionary<string, PurchaseEntity>)item.Object2)[entity.Id];
            PurchaseOption option = null;
            foreach (PurchaseOption candidate in entity.PurchaseOptions.Values)
            {
                if (candidate.Id == bought.PurchaseOptionId)
                {
                    option = candidate;
                }
            }
            HistoryData entry = NewEntry(entity, option);
            entry.PurchaseTime = DateTime.Now.ToString("g");
            entry.DownloadAgainButton = true;
            // In the history only: the PC and phone-content lists show it once its file is on the PC.
            entry.UpdateType = EUpdateType.Remove;
            string uri = option.DownloadDetails == null ? null : option.DownloadDetails.UriAddress;
            Record(m_engine.ActiveDevice, entry, uri);
            if (!string.IsNullOrEmpty(uri))
            {
                Download(entry, uri, m_engine.ActiveDevice);
            }
        }

        /// <summary>
        /// DownloadAgain(string name; string key or URI): downloads the file of the history entry with the key
        /// again, or the file of a download started this run from the URI.
        /// </summary>
        private void OnDownloadAgain(CommandItem item)
        {
            string keyOrUri = (string)item.Object2;
            IDevice device = m_engine.ActiveDevice;
            HistoryData entry;
            string uri;
            lock (m_lock)
            {
                HistoryStore store = Load(device);
                entry = store.Find(keyOrUri);
                uri = store.GetUri(keyOrUri);
            }
            if (entry == null && m_started.TryGetValue(keyOrUri, out entry))
            {
                uri = keyOrUri;
            }
            if (uri == null)
            {
                item.ErrorCode = AldavoError.BadParameter;
                return;
            }
            Download(entry, uri, device);
        }

        /// <summary>
        /// ResetSinglePurchaseNotification(–; key): the entry is no longer new; the reply keeps the key.
        /// </summary>
        private void OnResetNotification(CommandItem item)
        {
            Change(m_engine.ActiveDevice, (string)item.Object2, delegate(HistoryData entry) { entry.NotificationFlag = false; });
        }

        /// <summary>
        /// SinglePurchaseWasNotDownloaded(name or –; key): the entry's files are gone from the PC; it leaves
        /// the PC and phone-content lists (an update of type Remove) and offers Download again.
        /// </summary>
        private void OnNotDownloaded(CommandItem item)
        {
            HistoryData changed = Change(m_engine.ActiveDevice, (string)item.Object2, delegate(HistoryData entry)
            {
                entry.AbsolutePCPaths = null;
                entry.ContentInPC = false;
                entry.DownloadAgainButton = true;
                entry.NotificationFlag = false;
                entry.UpdateType = EUpdateType.Remove;
            });
            if (changed != null)
            {
                ReportUpdate(changed);
            }
        }

        /// <summary>
        /// SCStartProcess (CMD_EXEC_CUSTOM_ACTION, LaunchPCFile, StartMsiSyncProcess)(ProcessStartInfo; key or
        /// –): starts the process on the PC, or opens the file with the program the system has for it.
        /// </summary>
        private void OnStartProcess(CommandItem item)
        {
            ProcessStartInfo info = (ProcessStartInfo)item.Object;
            devtools.TRACE.LINE("Starting " + info.FileName);
            Shell.Open(info);
        }

        /// <summary>
        /// After a phone's activation its whole history goes to the UI: HandlePurchaseHistory with one list
        /// per EContentFilter, None the whole history; the Mobile and PC lists hold the entries whose files
        /// are on the PC.
        /// </summary>
        private void OnEngineEvent(CommandItem item, IEngine engine, ISettings settings)
        {
            if (item.CommandNumber == ECommandNumber.SetActiveDevice && item.ErrorCode == AldavoError.OK && m_engine.ActiveDevice != null)
            {
                Dictionary<EContentFilter, List<HistoryData>> lists;
                lock (m_lock)
                {
                    lists = Load(m_engine.ActiveDevice).GetEntries();
                }
                lists[EContentFilter.Mobile].RemoveAll(entry => !entry.ContentInPC);
                lists[EContentFilter.PC].RemoveAll(entry => !entry.ContentInPC);
                CommandItem history = new CommandItem(ECommandNumber.HandlePurchaseHistory);
                history.Object = lists;
                m_engine.Report(history);
            }
        }
        #endregion

        #region Downloads
        private static PurchaseOption FreeOption(DataEntity entity)
        {
            foreach (PurchaseOption option in entity.PurchaseOptions.Values)
            {
                if (option.Free)
                {
                    return option;
                }
            }
            return null;
        }

        /// <summary>
        /// The history entry of the item got with the purchase option, before its file is on the PC.
        /// </summary>
        private static HistoryData NewEntry(DataEntity entity, PurchaseOption option)
        {
            Detail purpose;
            Detail where;
            string contentType;
            entity.DownloadableContent.ContentPurposes.TryGetValue("0", out purpose);
            if (purpose == null || !s_contentTypes.TryGetValue(purpose.Value, out contentType))
            {
                contentType = "ContentType.Others";
            }
            entity.Details.TryGetValue("0", out where);
            return new HistoryData
            {
                Key = entity.Id,
                Name = entity.Name,
                ContentFilter = where != null && where.Value == "PC" ? EContentFilter.PC : EContentFilter.Mobile,
                ContentType = contentType,
                Mime = entity.DownloadableContent.Mime,
                DeliveryMime = option.DownloadDetails == null ? "" : option.DownloadDetails.Mime,
                IsProtected = entity.DownloadableContent.Mime.Contains("application/vnd.oma.drm"),
                Price = option.PriceText,
                DownloadedWith = "MyDownloadsPanel.DownloadedWith.PC",
                Version = entity.SubscribableContent.Version
            };
        }

        /// <summary>
        /// Downloads the entry's file into the phone's downloads folder as a CMD_DOWNLOAD, so that a progress
        /// row shows it; the end is reported as CMD_GENERIC_OS_DOWNLOAD.
        /// </summary>
        private void Download(HistoryData entry, string uri, IDevice device)
        {
            m_started[uri] = entry;
            FileDownload download = new FileDownload(uri, "", m_engine, m_engine.Settings, Folders.GetDownloadsFolder(m_engine.Settings, device));
            download.Name = entry.Name;
            download.UserData3 = uri;
            download.AddProgressCompletedListener(delegate(object sender, uint status, string file) { Downloaded(download, entry, device, status, file); });
            CommandItem start = new CommandItem(ECommandNumber.CMD_DOWNLOAD);
            start.Object = download;
            m_engine.EnqueueCommand(start);
        }

        /// <summary>
        /// On the download's thread: a file that arrived makes the entry new in the history; then
        /// CMD_GENERIC_OS_DOWNLOAD(FileDownload with UserData the PurchaseHistory; DownloadedContentFile).
        /// </summary>
        private void Downloaded(FileDownload download, HistoryData started, IDevice device, uint status, string file)
        {
            if (status == (uint)EDownloadStatus.Downloaded)
            {
                HistoryData entry = started.Copy();
                entry.AbsolutePCPaths = new List<string> { file };
                entry.ContentInPC = true;
                entry.DownloadAgainButton = false;
                entry.NotificationFlag = true;
                entry.UpdateType = EUpdateType.NewHistoryItem;
                entry.DownloadDay = DateTime.Now.ToShortDateString();
                entry.Location = Path.GetDirectoryName(file);
                download.UserData = Record(device, entry, (string)download.UserData3);
            }
            CommandItem done = new CommandItem(ECommandNumber.CMD_GENERIC_OS_DOWNLOAD);
            done.Object = download;
            done.Object2 = new DownloadedContentFile { ContentType = started.ContentFilter, Filename = file };
            m_engine.Report(done);
        }
        #endregion

        #region History
        private static HistoryStore Load(IDevice device)
        {
            HistoryStore store = new HistoryStore(device);
            store.Load();
            return store;
        }

        /// <summary>
        /// Puts the entry into the phone's history and tells the UI.
        /// </summary>
        /// <returns>The purchase as the transfer of its files needs it.</returns>
        private PurchaseHistory Record(IDevice device, HistoryData entry, string uri)
        {
            PurchaseHistory purchase;
            lock (m_lock)
            {
                HistoryStore store = Load(device);
                store.Put(entry, null, uri);
                store.Save();
                purchase = store.GetPurchase(entry.Key);
            }
            ReportUpdate(entry);
            return purchase;
        }

        /// <summary>
        /// Replaces the phone's entry with the key by a changed copy.
        /// </summary>
        /// <returns>The copy, or null when there is no such entry.</returns>
        private HistoryData Change(IDevice device, string key, Action<HistoryData> change)
        {
            lock (m_lock)
            {
                HistoryStore store = Load(device);
                HistoryData entry = store.Find(key);
                if (entry == null)
                {
                    return null;
                }
                entry = entry.Copy();
                change(entry);
                store.Put(entry, store.GetPurchase(key).DownloadedDependencies, store.GetUri(key));
                store.Save();
                return entry;
            }
        }

        private void ReportUpdate(HistoryData entry)
        {
            CommandItem update = new CommandItem(ECommandNumber.HandlePruchaseHistoryUpdate);
            update.Object = entry;
            m_engine.Report(update);
        }
        #endregion
    }
}
