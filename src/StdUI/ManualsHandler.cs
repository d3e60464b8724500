using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using Aldavo.Common;
using Aldavo.Common.Queueing;
using Aldavo.Common.DataTypes.Configuration10;
using Common;

namespace Aldavo.StdUI
{
    /// <summary>
    /// Fills the guides and manuals page with a ManualItem row per guide of the active phone. The phone's
    /// manuals history (encrypted "manuals" in the phone's folder) is read when the server's configuration for
    /// the phone arrives; the guides list the configuration names under "manuals" (a file in the history's own
    /// format, document addresses relative to it) is then downloaded and merged into the history. Update
    /// downloads a guide's latest version into the phone's Manuals folder; View opens the downloaded version with
    /// the system's program, downloading the latest first when none is downloaded yet.
    /// </summary>
    public class ManualsHandler : IControllerHandler
    {
        #region Members
        private readonly SubWindow m_window;
        private ManualHistory m_history;
        private string m_historyFile;
        private string m_documentsFolder;
        #endregion

        /// <summary>
        /// Creates the handler for the main window's guides page and listens to the Controller.
        /// </summary>
        public ManualsHandler()
        {
            m_window = Singletons.MainFormObj.guideWindow;
            AddMeToControllerListener();
        }

        #region IControllerHandler
        /// <summary>
        /// Listens on the UI thread only.
        /// </summary>
        public void AddMeToControllerListener()
        {
            Singletons.ControllerObj.AddListenerUIThread(this);
        }

        /// <summary>
        /// The server's configuration for the active phone: shows the phone's manuals history and fetches the
        /// guides list the configuration names.
        /// </summary>
        public void HandleControllerEventUIThread(CommandItem item, IEngine engine, ISettings settings)
        {
            if (item.CommandNumber != ECommandNumber.NetServerConnect || item.ErrorCode != AldavoError.Success)
            {
                return;
            }
            string folder = Folders.GetDeviceFolder(Singletons.ControllerObj.ActiveDevice);
            m_historyFile = Path.Combine(folder, "manuals.xml");
            m_documentsFolder = Path.Combine(folder, "Manuals");
            m_history = new ManualHistory();
            m_history.LoadFromFile(m_historyFile);
            ShowManuals();

            PCClientConfiguration pcConfiguration = ((ConfigurationResponse)item.Object).ClientConfiguration.PCClientConfiguration;
            string listUri;
            if (pcConfiguration != null && pcConfiguration.PCClientConfigurations.TryGetValue("manuals", out listUri))
            {
                ManualHistory history = m_history;
                FileDownload download = new FileDownload(listUri, "", engine, settings, Folders.GetTempFolder(settings));
                download.Silent = true;
                download.AddProgressCompletedListener(delegate(object sender, uint status, string fileName)
                {
                    Singletons.MainFormObj.BeginInvoke(new MethodInvoker(delegate { OnListDownloaded(history, listUri, status, fileName); }));
                });
                Download(download);
            }
        }

        /// <summary>
        /// Nothing is handled on the engine thread.
        /// </summary>
        public void HandleControllerEventEngineThread(CommandItem item, IEngine engine, ISettings settings)
        {
        }
        #endregion

        #region Rows and buttons
        private void ShowManuals()
        {
            m_window.removeAll();
            foreach (ManualEntry entry in m_history.Manuals.Values)
            {
                ManualItem row = new ManualItem(entry, VersionText(entry));
                row.updateButton.Enabled = entry.LatestVersion > entry.CurrentVersion;
                row.EventClickUpdateManual = OnClickUpdate;
                row.EventClickViewManual = OnClickView;
                // The row scales itself to the font (wider under Mono than the 6x13 it is drawn for) while the
                // pane keeps its designed width: narrow the row so the buttons stay inside the pane.
                int width = m_window.ClientSize.Width - SystemInformation.VerticalScrollBarWidth;
                if (row.Width > width)
                {
                    row.Scale(new SizeF((float)width / row.Width, 1f));
                }
                m_window.addControl(row);
            }
        }

        /// <summary>
        /// The downloaded version, or the one on offer while none is downloaded.
        /// </summary>
        private static string VersionText(ManualEntry entry)
        {
            return string.Format(Singletons.LangObj.GetString("GuidesAndManualsPanel.Version"),
                entry.CurrentVersion >= 0 ? entry.CurrentVersion : entry.LatestVersion);
        }

        private AldavoError OnClickUpdate(object target, object sender)
        {
            DownloadLatest((ManualEntry)target, (ManualItem)sender, false);
            return AldavoError.Success;
        }

        private AldavoError OnClickView(object target, object sender)
        {
            ManualEntry entry = (ManualEntry)target;
            if (entry.CurrentVersion < 0)
            {
                DownloadLatest(entry, (ManualItem)sender, true);
            }
            else
            {
                Open(entry.Versions[entry.CurrentVersion]);
            }
            return AldavoError.Success;
        }

        private void Open(VersionData version)
        {
            CommandItem launch = new CommandItem(ECommandNumber.LaunchPCFile);
            launch.Object = new ProcessStartInfo(Path.Combine(m_documentsFolder, version.DocumentName));
            Singletons.EngineObj.EnqueueCommand(launch);
        }
        #endregion

        #region Downloads
        private static void Download(FileDownload download)
        {
            CommandItem item = new CommandItem(ECommandNumber.CMD_DOWNLOAD);
            item.Object = download;
            Singletons.EngineObj.EnqueueCommand(item);
        }

        /// <summary>
        /// Merges the phone's guides list into its history: new guides are added, known ones get the versions
        /// they lack. A list arriving after the phone changed is dropped.
        /// </summary>
        private void OnListDownloaded(ManualHistory history, string listUri, uint status, string fileName)
        {
            if (status != (uint)EDownloadStatus.Downloaded || history != m_history)
            {
                return;
            }
            ManualHistory offered = new ManualHistory();
            offered.LoadFromFile(fileName);
            foreach (ManualEntry entry in offered.Manuals.Values)
            {
                foreach (VersionData version in entry.Versions.Values)
                {
                    version.DocumentUri = new Uri(new Uri(listUri), version.DocumentUri).ToString();
                }
                ManualEntry known;
                if (!m_history.Manuals.TryGetValue(entry.Id, out known))
                {
                    m_history.AddDocument(entry);
                    continue;
                }
                foreach (VersionData version in entry.Versions.Values)
                {
                    known.AddVersion(version);
                }
            }
            m_history.SaveToFile(m_historyFile);
            ShowManuals();
        }

        /// <summary>
        /// Downloads the guide's latest version into the phone's Manuals folder, with a progress row.
        /// </summary>
        private void DownloadLatest(ManualEntry entry, ManualItem row, bool view)
        {
            VersionData latest = entry.Versions[entry.LatestVersion];
            FileDownload download = new FileDownload(latest.DocumentUri, "", Singletons.EngineObj, Singletons.SettingsObj, m_documentsFolder);
            download.Name = entry.Name;
            download.AddProgressCompletedListener(delegate(object sender, uint status, string fileName)
            {
                Singletons.MainFormObj.BeginInvoke(new MethodInvoker(delegate { OnDocumentDownloaded(latest, row, view, status, fileName); }));
            });
            Download(download);
        }

        /// <summary>
        /// Marks the version downloaded, saves the history and updates the row; opens the document when asked.
        /// A failure shows in the progress row only.
        /// </summary>
        private void OnDocumentDownloaded(VersionData version, ManualItem row, bool view, uint status, string fileName)
        {
            if (status != (uint)EDownloadStatus.Downloaded || version.Document.History != m_history)
            {
                return;
            }
            version.Downloaded = true;
            version.DocumentName = Path.GetFileName(fileName);
            m_history.SaveToFile(m_historyFile);
            row.versionLabel.Text = VersionText(version.Document);
            row.updateButton.Enabled = version.Document.LatestVersion > version.Document.CurrentVersion;
            if (view)
            {
                Open(version);
            }
        }
        #endregion
    }
}
