using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Aldavo.Common;
using Aldavo.Common.DataTypes;
using Aldavo.Common.DataTypes.Preminet20;
using Aldavo.Common.DataTypes.PurchaseSync;
using Aldavo.Common.Queueing;
using Aldavo.StdUI;
using Aldavo.StdUI.UI.GenericControls;
using Common;
using Engine;
using Xunit;
using ListControl = Aldavo.StdUI.ListControl;
using ListControlItem = Aldavo.StdUI.MyDownloadsHandler.ListControlItem;

namespace Tests
{
    /// <summary>
    /// Downloads from the catalogue, the purchase and download history and the My Downloads lists, in the
    /// running program on the stand-ins.
    /// </summary>
    [Collection("Program")]
    public class DownloadTests
    {
        private readonly ProgramFixture m_program;
        private readonly List<CommandItem> m_seen = new List<CommandItem>();

        public DownloadTests(ProgramFixture program)
        {
            // Each test gets a new instance, so this list holds only commands dispatched after the
            // test started, and counts taken from it start at zero.
            m_program = program;
            // Other tests move the application data folder; the program's own is the fixture's.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", program.Home);
            program.Engine.EngineDispatcher.EngineEvent.AddListener(delegate(CommandItem item, IEngine e, ISettings s)
            {
                // The engine raises this event on its own thread while the test reads the list, so
                // every access goes through the lock.
                lock (m_seen) { m_seen.Add(item); }
            });
        }

        #region Helpers
        private MyDownloadsTabs Tabs
        {
            get { return m_program.MainForm.myDownloadsWindow.DownloadTabs; }
        }

        private MyDownloadsHandler Handler
        {
            get { return m_program.Controller.DownloadsHandler; }
        }

        private string Downloads
        {
            get { return Folders.GetDownloadsFolder(null, m_program.Controller.ActiveDevice); }
        }

        private BrowseItem BrowseLine(string key)
        {
            // Returns null until the line shows, which the WaitFor in Open relies on.
            return ProgramFixture.FindAll<BrowseItem>(m_program.MainForm.BrowseWindow).FirstOrDefault(b => ((CatalogNode)b.Tag).Key == key);
        }

        /// <summary>
        /// Opens the folder's catalogue line and returns the item's line of the browse pane.
        /// </summary>
        private BrowseItem Open(string folder, string item)
        {
            // The catalogue fills asynchronously; without this wait the First below could find no
            // line and throw.
            m_program.WaitFor(() => ProgramFixture.FindAll<CatalogItem>(m_program.MainForm.CatalogWindow).Any(c => c.Tag is CatalogNode && ((CatalogNode)c.Tag).Key == folder));
            m_program.OnUI(() =>
            {
                CatalogItem line = ProgramFixture.FindAll<CatalogItem>(m_program.MainForm.CatalogWindow).First(c => c.Tag is CatalogNode && ((CatalogNode)c.Tag).Key == folder);
                // Calls the click handler directly with the line's tag, as a click on the line
                // would.
                line.EventClickCatalogItem(line.Tag, null);
                return true;
            });
            // The browse pane fills only after the folder click is handled, so the item's line has
            // to be awaited before it is read on the UI thread.
            m_program.WaitFor(() => BrowseLine(item) != null);
            return m_program.OnUI(() => BrowseLine(item));
        }

        /// <summary>
        /// The item's Download button.
        /// </summary>
        private void Download(string folder, string item)
        {
            BrowseItem line = Open(folder, item);
            m_program.OnUI(() => { line.EventClickDownload(line.Tag, line); return true; });
        }

        private static BaseDialog OpenDialog()
        {
            // Hidden dialogs can stay in OpenForms, so only a visible one counts as open.
            return Application.OpenForms.OfType<BaseDialog>().FirstOrDefault(d => d.Visible);
        }

        /// <summary>
        /// Closes the next dialog with the result; returns its texts.
        /// </summary>
        private string Answer(DialogResult result)
        {
            // The dialog opens asynchronously, so it has to be awaited before it can be read and
            // closed.
            m_program.WaitFor(() => OpenDialog() != null);
            return m_program.OnUI(() =>
            {
                BaseDialog dialog = OpenDialog();
                // The texts are joined with "|" so callers can check one label's text with
                // Contains.
                string texts = string.Join("|", ProgramFixture.FindAll<Label>(dialog).Select(l => l.Text));
                // Setting DialogResult on a modal form closes it and makes ShowDialog return this
                // result to the code that opened it.
                dialog.DialogResult = result;
                return texts;
            });
        }

        /// <summary>
        /// The rows of the list whose entry or file has the key (or the name).
        /// </summary>
        private List<ListControlItem> Rows(ListControl list, string key)
        {
            // Rows are panels whose Tag is the row item; history rows match on the entry's key,
            // other rows on their own string tag, and one key can have several rows.
            return m_program.OnUI(() => ProgramFixture.FindAll<Panel>(list).Select(p => p.Tag).OfType<ListControlItem>()
                .Where(row => row.DataTag is HistoryData ? ((HistoryData)row.DataTag).Key == key : (string)row.Tag == key).ToList());
        }

        private List<CommandItem> Seen(ECommandNumber number)
        {
            // The list is copied under the lock because the listener may add to it at the same
            // time.
            lock (m_seen)
            {
                return m_seen.Where(item => item.CommandNumber == number).ToList();
            }
        }

        /// <summary>
        /// The offers to open PC content seen: SHOW_NOTIFICATION_MSG whose command starts a process.
        /// </summary>
        private List<NotificationMessage> LaunchOffers()
        {
            return Seen(ECommandNumber.SHOW_NOTIFICATION_MSG).Select(item => item.Object as NotificationMessage)
                .Where(message => message != null && message.CommandItem != null && message.CommandItem.Object is ProcessStartInfo).ToList();
        }

        /// <summary>
        /// The next offer to open PC content; closes the message box the notifications panel may show it in.
        /// </summary>
        private NotificationMessage NextLaunchOffer(int offersBefore)
        {
            // An offer arrives either as a notification at once or behind a message box, so the
            // wait stops on whichever comes first.
            m_program.WaitFor(() => LaunchOffers().Count > offersBefore || OpenDialog() != null);
            // No new offer yet means a message box is in the way; closing it with OK lets the
            // offer through.
            if (LaunchOffers().Count == offersBefore)
            {
                Answer(DialogResult.OK);
                m_program.WaitFor(() => LaunchOffers().Count > offersBefore);
            }
            // The list keeps arrival order, so Last is the offer just awaited.
            return LaunchOffers().Last();
        }

        private CommandItem Send(ECommandNumber number, object object1, object object2)
        {
            CommandItem item = new CommandItem(number);
            item.Object = object1;
            item.Object2 = object2;
            ManualResetEvent done = new ManualResetEvent(false);
            // The handler is attached before the item is queued, so an execution that finishes at
            // once is not missed.
            item.CommandExecutedEvent += delegate { done.Set(); };
            m_program.Engine.EnqueueCommand(item);
            // The command must finish within 10 seconds; the item is returned so the caller can
            // read its ErrorCode.
            Assert.True(done.WaitOne(10000));
            return item;
        }
        #endregion

        [Fact]
        public void FreeItemsDownloadIntoTheHistoryAndTheirTabWithARowInTheDownloadPanelAndWebItemsOpenInTheBrowser()
        {
            Download("media.images", "media.images.sunset");
            // Cancel declines the copy to the phone, so the file stays only in the downloads
            // folder on the PC.
            Assert.Contains("Copy sunset.png to the phone?", Answer(DialogResult.Cancel));

            Assert.True(File.Exists(Path.Combine(Downloads, "sunset.png")));
            m_program.WaitFor(() => Rows(Tabs.PCFileList, "sunset").Count == 2 && Rows(Tabs.HistoryTabFileList, "sunset").Count == 2);
            HistoryData entry = (HistoryData)Rows(Tabs.HistoryTabFileList, "sunset")[0].DataTag;
            Assert.Equal(new[] { "Sunset", "ContentType.Image", "MyDownloadsPanel.DownloadedWith.PC" }, new[] { entry.Name, entry.ContentType, entry.DownloadedWith });
            Assert.Equal(EContentFilter.Mobile, entry.ContentFilter);
            Assert.True(entry.NotificationFlag && entry.ContentInPC);
            // The entry's filter is Mobile, so it is listed with the phone files and not in the PC
            // tab list.
            Assert.Empty(Rows(Tabs.PCTabFileList, "sunset"));

            // The row of the download panel, closed once complete.
            DownloadsItem row = m_program.OnUI(() => ProgramFixture.FindAll<DownloadsItem>(m_program.MainForm.myDownloadsPanel)
                .First(d => ProgramFixture.FindAll<Label>(d).Any(l => l.Text == "Sunset")));
            // The row's action button closes it only once the download is complete; a removed row
            // has no parent.
            m_program.WaitFor(() => ProgramFixture.FindAll<Label>(row).Any(l => l.Text == "Download complete"));
            m_program.OnUI(() => { row.myDownloadActionButton.PerformClick(); return true; });
            m_program.WaitFor(() => row.Parent == null);

            // Removing the notification takes away only one of the item's two rows.
            m_program.OnUI(() => Handler.ClickEventRemoveNotification(Rows(Tabs.PCFileList, "sunset")[0], null));
            m_program.WaitFor(() => Rows(Tabs.PCFileList, "sunset").Count == 1);

            // A web item's address is opened in the browser; nothing is downloaded and no history
            // row is added.
            Assert.Equal(m_program.Server.Address + "/files/web/news.html", m_program.Opened(() => Download("extras.web", "extras.web.news")));
            Assert.Empty(Rows(Tabs.HistoryTabFileList, "news"));
        }

        [Fact]
        public void APcItemIsOfferedForOpeningDeletedDownloadedAgainInstalledInItsFolderAndDismissed()
        {
            // Offers counted before the download, so NextLaunchOffer waits for a new one and does
            // not return an older offer.
            int offers = LaunchOffers().Count;
            Download("extras.pc", "extras.pc.backup");
            string installer = Path.Combine(Downloads, "backup.msi");
            CommandItem open = NextLaunchOffer(offers).CommandItem;
            Assert.Equal(ECommandNumber.CMD_EXEC_CUSTOM_ACTION, open.CommandNumber);
            Assert.Equal(installer, ((ProcessStartInfo)open.Object).FileName);
            // Object2 carries the item's key, which identifies the content the action belongs to.
            Assert.Equal("backup", open.Object2);
            m_program.WaitFor(() => Rows(Tabs.PCTabFileList, "backup").Count == 2);

            // The delete handler shows a modal confirmation and blocks the UI call until it
            // closes, so it runs on another thread while this one answers the dialog; Join waits
            // for the handler to return.
            Thread thread = new Thread(() => m_program.OnUI(() => Handler.ClickEventDeletePC(Rows(Tabs.PCTabFileList, "backup")[0], null)));
            thread.Start();
            Assert.Contains("Delete Phone Backup from the PC?", Answer(DialogResult.OK));
            thread.Join();
            m_program.WaitFor(() => Rows(Tabs.PCTabFileList, "backup").Count == 0);
            Assert.False(File.Exists(installer));
            // Once its files are gone the history entry offers Download again and is no longer
            // marked as on the PC.
            m_program.WaitFor(() => Rows(Tabs.HistoryTabFileList, "backup").Any(row => ((HistoryData)row.DataTag).DownloadAgainButton));
            Assert.False(((HistoryData)Rows(Tabs.HistoryTabFileList, "backup")[0].DataTag).ContentInPC);

            // Counted again so the wait below needs the offer made by the new download.
            offers = LaunchOffers().Count;
            m_program.OnUI(() => Handler.ClickEventDownloadAgain(Rows(Tabs.HistoryTabFileList, "backup")[0], null));
            NextLaunchOffer(offers);
            m_program.WaitFor(() => Rows(Tabs.PCTabFileList, "backup").Count == 2);

            // The installer runs in its own folder.
            File.WriteAllText(installer, "#!/bin/sh\npwd > installed.txt\n");
            // The downloaded installer is replaced with a script that writes its working folder,
            // and is made executable so the install action can start it.
            Process.Start("chmod", "+x " + installer).WaitForExit();
            m_program.OnUI(() => Handler.ClickEventInstallPC(Rows(Tabs.PCTabFileList, "backup")[0], null));
            string installed = Path.Combine(Downloads, "installed.txt");
            // The file can exist before pwd has written to it, so the wait also needs text in it.
            m_program.WaitFor(() => File.Exists(installed) && File.ReadAllText(installed).Length > 0);
            // Trim drops the newline pwd writes.
            Assert.Equal(Downloads, File.ReadAllText(installed).Trim());
            File.Delete(installed);

            m_program.OnUI(() => Handler.ClickEventRemoveNotification(Rows(Tabs.PCTabFileList, "backup")[0], null));
            m_program.WaitFor(() => Rows(Tabs.PCTabFileList, "backup").Count == 1);
        }

        [Fact]
        public void APaidItemIsNotDownloadedFreeButItsPurchaseIsRecordedThoughItsFileIsNeverServed()
        {
            CatalogNode forest = (CatalogNode)Open("media.images", "media.images.forest").Tag;
            // A direct download request for a paid item fails with BadParameter and nothing is
            // fetched.
            Assert.Equal(AldavoError.BadParameter, Send(ECommandNumber.SCDownloadItem, forest, null).ErrorCode);

            // The purchases are keyed by item id; this records the purchase in the history as a
            // completed purchase would.
            Send(ECommandNumber.EngineThread_AddToDownloadHistory, forest, new Dictionary<string, PurchaseEntity>
            {
                { "forest", new PurchaseEntity { Id = "forest", PurchaseOptionId = "forest-buy" } }
            });
            // Cancel declines the download, so the purchased file is never fetched.
            Assert.Contains("Download Forest again?", Answer(DialogResult.Cancel));

            m_program.WaitFor(() => Rows(Tabs.HistoryTabFileList, "forest").Count == 1);
            HistoryData bought = (HistoryData)Rows(Tabs.HistoryTabFileList, "forest")[0].DataTag;
            Assert.Equal("EUR 0.50", bought.Price);
            // A recorded purchase has a purchase time, unlike a free download.
            Assert.NotEqual("", bought.PurchaseTime);
            Assert.True(bought.DownloadAgainButton);
            Assert.False(bought.ContentInPC);
            Assert.Empty(Rows(Tabs.PCFileList, "forest"));
            Assert.False(File.Exists(Path.Combine(Downloads, "forest.png")));
        }

        [Fact]
        public void HistoryUpdatesAddToAndRemoveFromTheListOfTheirFilterAndAlwaysKeepTheHistoryRow()
        {
            HistoryData pc = new HistoryData { Key = "rule-pc", Name = "Rule PC", ContentFilter = EContentFilter.PC };
            HistoryData mobile = new HistoryData { Key = "rule-mobile", Name = "Rule mobile", ContentFilter = EContentFilter.Mobile };
            // Each entry goes to the list of its own filter: PC to the PC tab list and Mobile to
            // the phone file list.
            foreach (HistoryData entry in new[] { pc, mobile })
            {
                CommandItem update = new CommandItem(ECommandNumber.HandlePruchaseHistoryUpdate);
                update.Object = entry;
                m_program.Engine.Report(update);
            }
            m_program.WaitFor(() => Rows(Tabs.PCTabFileList, "rule-pc").Count == 1 && Rows(Tabs.PCFileList, "rule-mobile").Count == 1);
            // Neither entry is also listed under the other filter.
            Assert.Empty(Rows(Tabs.PCFileList, "rule-pc"));
            Assert.Empty(Rows(Tabs.PCTabFileList, "rule-mobile"));

            CommandItem remove = new CommandItem(ECommandNumber.HandlePruchaseHistoryUpdate);
            // A Remove update takes the entry from its filter's list only; the history row stays.
            remove.Object = new HistoryData { Key = "rule-pc", Name = "Rule PC", ContentFilter = EContentFilter.PC, UpdateType = EUpdateType.Remove };
            m_program.Engine.Report(remove);
            m_program.WaitFor(() => Rows(Tabs.PCTabFileList, "rule-pc").Count == 0);
            Assert.Single(Rows(Tabs.HistoryTabFileList, "rule-pc"));
            Assert.Single(Rows(Tabs.PCFileList, "rule-mobile"));

            // Back to the phone's own history.
            HistoryStore store = new HistoryStore(m_program.Controller.ActiveDevice);
            // These entries were only reported, never put in the phone's stored history, so
            // sending that history again removes their rows.
            store.Load();
            CommandItem history = new CommandItem(ECommandNumber.HandlePurchaseHistory);
            history.Object = store.GetEntries();
            m_program.Engine.Report(history);
            m_program.WaitFor(() => Rows(Tabs.HistoryTabFileList, "rule-pc").Count == 0 && Rows(Tabs.PCFileList, "rule-mobile").Count == 0);
        }
    }

    /// <summary>
    /// The history commands through the engine on the phone stand-in's sample phones.
    /// </summary>
    public class HistoryServiceTests : IDisposable
    {
        /// <summary>
        /// The serial number of the phone Phone() picks among the sample phones.
        /// </summary>
        private const string AX = "356000000000501";
        /// <summary>
        /// Dispose puts both variables back, so a change made while the test runs does not reach
        /// other tests.
        /// </summary>
        private readonly string m_oldHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
        private readonly string m_oldPhones = Environment.GetEnvironmentVariable(PhoneConnectivity.Connectivity.FolderVariable);
        /// <summary>
        /// A fresh folder for each test, deleted in Dispose.
        /// </summary>
        private readonly string m_home = TestFolders.NewHome();
        private readonly List<CommandItem> m_items = new List<CommandItem>();
        private readonly MainEngine m_engine;

        public HistoryServiceTests()
        {
            // The phones are copied before the engine is built, so it finds them.
            TestFolders.CopyPhones(m_home);
            m_engine = new MainEngine(new Settings(m_home));
            m_engine.EngineDispatcher.UIEvent.AddListener(delegate(CommandItem item, IEngine e, ISettings s)
            {
                // PulseAll wakes a WaitFor blocked on the list, so it checks the new item at once.
                lock (m_items) { m_items.Add(item); Monitor.PulseAll(m_items); }
            });
            // Started after the listener is attached, so no dispatched item is missed.
            m_engine.Start();
        }

        public void Dispose()
        {
            // The engine is stopped before its folder is deleted, so it writes nothing there
            // afterwards.
            m_engine.Stop();
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", m_oldHome);
            Environment.SetEnvironmentVariable(PhoneConnectivity.Connectivity.FolderVariable, m_oldPhones);
            Directory.Delete(m_home, true);
        }

        private CommandItem WaitFor(Func<CommandItem, bool> match)
        {
            lock (m_items)
            {
                DateTime end = DateTime.Now.AddSeconds(10);
                // Monitor.Wait gives up the lock while waiting, so the listener can add items;
                // each wait lasts at most 200 ms so the 10-second limit is checked.
                while (!m_items.Any(match))
                {
                    Assert.True(DateTime.Now < end, "no such item dispatched");
                    Monitor.Wait(m_items, 200);
                }
                // The earliest matching item is returned, not the latest.
                return m_items.First(match);
            }
        }

        private CommandItem Send(ECommandNumber number, object object1, object object2 = null)
        {
            CommandItem item = new CommandItem(number);
            item.Object = object1;
            item.Object2 = object2;
            m_engine.EnqueueCommand(item);
            // Matched by reference: the engine hands the same item on to the UI once it has run
            // it.
            return WaitFor(seen => seen == item);
        }

        private IDevice Phone()
        {
            // GetDevices answers with the list of known phones in Object.
            return ((List<IDevice>)Send(ECommandNumber.GetDevices, null).Object).First(d => d.SerialNumber == AX);
        }

        [Fact]
        public void ActivationSendsThePhonesHistoryWithOnlyTheEntriesOnThePcInTheListsOfTheirTab()
        {
            IDevice phone = Phone();
            HistoryStore store = new HistoryStore(phone);
            // Only "game" is marked as on the PC; "tool" is not, whatever its filter.
            store.Put(new HistoryData { Key = "game", ContentFilter = EContentFilter.Mobile, ContentInPC = true }, null);
            store.Put(new HistoryData { Key = "tool", ContentFilter = EContentFilter.PC }, null);
            store.Save();

            Send(ECommandNumber.SetActiveDevice, phone);
            Dictionary<EContentFilter, List<HistoryData>> lists = (Dictionary<EContentFilter, List<HistoryData>>)
                WaitFor(item => item.CommandNumber == ECommandNumber.HandlePurchaseHistory).Object;
            // The None list holds every entry in the order they were stored.
            Assert.Equal(new[] { "game", "tool" }, lists[EContentFilter.None].Select(h => h.Key));
            Assert.Equal("game", Assert.Single(lists[EContentFilter.Mobile]).Key);
            // "tool" has the PC filter but is not on the PC, so the PC list stays empty.
            Assert.Empty(lists[EContentFilter.PC]);
        }

        [Fact]
        public void AnEntryWhoseFilesAreGoneLeavesItsTabListAndKeepsItsSourceAndDependenciesForDownloadAgain()
        {
            IDevice phone = Phone();
            Send(ECommandNumber.SetActiveDevice, phone);
            HistoryStore store = new HistoryStore(phone);
            store.Put(new HistoryData { Key = "game", ContentFilter = EContentFilter.Mobile, ContentInPC = true, NotificationFlag = true,
                AbsolutePCPaths = new List<string> { "/pc/game.jar" } }, new List<string> { "/pc/lib.jar" }, "http://127.0.0.1:1/game.jar");
            store.Save();

            // The reset answers with the key in Object2.
            CommandItem reset = Send(ECommandNumber.ResetSinglePurchaseNotification, null, "game");
            Assert.Equal("game", reset.Object2);
            Send(ECommandNumber.SinglePurchaseWasNotDownloaded, null, "game");
            HistoryData update = (HistoryData)WaitFor(item => item.CommandNumber == ECommandNumber.HandlePruchaseHistoryUpdate).Object;
            Assert.Equal(EUpdateType.Remove, update.UpdateType);
            Assert.True(update.DownloadAgainButton);

            // Loaded again so the assertions check what the engine saved, not this store's earlier
            // copy.
            store.Load();
            HistoryData saved = store.Find("game");
            Assert.False(saved.NotificationFlag || saved.ContentInPC);
            // The paths may be null or empty once cleared; both count as no paths.
            Assert.Empty(saved.AbsolutePCPaths ?? new List<string>());
            Assert.Equal(new List<string> { "/pc/lib.jar" }, store.GetPurchase("game").DownloadedDependencies);
            Assert.Equal("http://127.0.0.1:1/game.jar", store.GetUri("game"));
            // An unknown key makes DownloadAgain fail with BadParameter.
            Assert.Equal(AldavoError.BadParameter, Send(ECommandNumber.DownloadAgain, "", "no-such-key").ErrorCode);
        }
    }
}
