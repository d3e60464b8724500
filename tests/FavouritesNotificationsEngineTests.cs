using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Aldavo.Common.DataTypes;
using Aldavo.Common.DataTypes.PurchaseSync;
using Aldavo.Common.Queueing;
using Common;
using Engine;
using Engine.EngineServices.Favorites;
using PhoneConnectivity;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The rules of the favourites and notification services, through an engine of their own on a copy of the
    /// sample phones (AX-500 and BX-200 plugged in).
    /// </summary>
    public class FavouritesNotificationsEngineTests : IDisposable
    {
        private readonly string m_home = TestFolders.NewHome();
        private readonly string m_phones;
        private readonly List<CommandItem> m_items = new List<CommandItem>();
        private MainEngine m_engine;

        public FavouritesNotificationsEngineTests()
        {
            m_phones = TestFolders.CopyPhones(m_home);
            StartEngine();
        }

        public void Dispose()
        {
            m_engine.Stop();
            Environment.SetEnvironmentVariable(Connectivity.FolderVariable, null);
            Directory.Delete(m_home, true);
        }

        /// <summary>
        /// Starts an engine; the items of an engine before it are forgotten (tickets start again).
        /// </summary>
        private void StartEngine()
        {
            m_items.Clear();
            m_engine = new MainEngine(new Settings(m_home));
            m_engine.EngineDispatcher.UIEvent.AddListener(delegate(CommandItem item, IEngine e, ISettings s)
            {
                lock (m_items) { m_items.Add(item); Monitor.PulseAll(m_items); }
            });
            m_engine.Start();
        }

        private CommandItem Send(ECommandNumber number, object argument = null, object argument2 = null)
        {
            CommandItem item = new CommandItem(number);
            item.Object = argument;
            item.Object2 = argument2;
            m_engine.EnqueueCommand(item);
            return WaitFor(seen => seen == item);
        }

        /// <summary>
        /// The items dispatched so far that match, once there is one.
        /// </summary>
        private List<CommandItem> Seen(Func<CommandItem, bool> match)
        {
            lock (m_items)
            {
                DateTime end = DateTime.Now.AddSeconds(10);
                while (!m_items.Any(match))
                {
                    Assert.True(DateTime.Now < end, "no such item dispatched");
                    Monitor.Wait(m_items, 200);
                }
                return m_items.Where(match).ToList();
            }
        }

        private CommandItem WaitFor(Func<CommandItem, bool> match)
        {
            return Seen(match).Single();
        }

        private IDevice Device(string model)
        {
            return ((List<IDevice>)Send(ECommandNumber.CMD_DETECT_DEVICES).Object).Single(d => d.DeviceModel == model);
        }

        private static string[] Titles(CommandItem favorites)
        {
            return ((Favorites)favorites.Object).GetFavorites().Keys.ToArray();
        }

        /// <summary>
        /// Activates the phone and returns the favourites the engine reports after it.
        /// </summary>
        private CommandItem Activate(IDevice device)
        {
            ulong ticket = Send(ECommandNumber.SetActiveDevice, device).TicketID;
            return WaitFor(item => item.CommandNumber == ECommandNumber.SCGetFavorites && item.TicketID > ticket);
        }

        [Fact]
        public void FavouritesAreKeptPerPhoneAcrossRunsAndSentForThePhoneActivated()
        {
            IDevice ax = Device("AX-500"), bx = Device("BX-200");
            Send(ECommandNumber.SCAddToFavorites, new Favorite { UserTitle = "Games", FolderID = "games" }, ax);
            Send(ECommandNumber.SCAddToFavorites, new Favorite { UserTitle = "Apps", FolderID = "apps" }, ax);
            IFavorite games = ((Favorites)Send(ECommandNumber.SCGetFavorites, ax).Object).GetFavorites()["Games"];
            games.SetIconData("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGP4z8AAAAMBAQDJ/pLvAAAAAElFTkSuQmCC");
            Send(ECommandNumber.SCSetFavoriteIcon, games, ax);
            Assert.Empty(Titles(Activate(bx)));

            m_engine.Stop();
            StartEngine();
            CommandItem listed = Activate(Device("AX-500"));
            Assert.Equal(new[] { "Games", "Apps" }, Titles(listed));
            Assert.Equal(1, ((Favorites)listed.Object).GetFavorites()["Games"].Icon.Width);

            Send(ECommandNumber.SCDeleteFromFavorites, new List<IFavorite> { ((Favorites)listed.Object).GetFavorites()["Games"] }, ax);
            Assert.Equal(new[] { "Apps" }, Titles(Send(ECommandNumber.SCGetFavorites, ax)));
        }

        [Fact]
        public void EachNotificationRequestComesBackOnceUnderTheNameThePanelReadsForItsForm()
        {
            FileDownload offer = new FileDownload("http://127.0.0.1/offer.msi", "offer.msi", m_engine, m_engine.Settings, m_home);
            NotificationMessage text = new NotificationMessage { Description = "Text" };
            NotificationMessage download = new NotificationMessage { Description = "Offer", CommandItem = new CommandItem(ECommandNumber.DownloadFileByURL) { Object = offer } };
            NotificationMessage purchase = new NotificationMessage { CommandItem = new CommandItem(ECommandNumber.HandleSingleFileTransfer) { Object = new HistoryData { Key = "k" } } };
            NotificationMessage question = new NotificationMessage { Description = "Open?", NotificationForum = NotificationForum.WINFORMS_MESSAGE_BOX, CommandItem = new CommandItem(ECommandNumber.CMD_EXEC_CUSTOM_ACTION) };
            NotificationMessage box = new NotificationMessage { Description = "Done", NotificationForum = NotificationForum.OK };
            NotificationMessage okCancel = new NotificationMessage { Description = "Go?", NotificationForum = NotificationForum.OK_CANCEL };
            var cases = new[]
            {
                Tuple.Create(ECommandNumber.SCShowNotification, text, ECommandNumber.UI_ADD_NOTIFICATION),
                Tuple.Create(ECommandNumber.ShowNotificationMessage, download, ECommandNumber.UI_ADD_NOTIFICATION),
                Tuple.Create(ECommandNumber.AddDownloadNotification, purchase, ECommandNumber.QI_NOTIFICATION),
                Tuple.Create(ECommandNumber.SHOW_NOTIFICATION_MSG, question, ECommandNumber.QI_NOTIFICATION),
                Tuple.Create(ECommandNumber.AddNotificationMessage, box, ECommandNumber.QI_NOTIFICATION),
                Tuple.Create(ECommandNumber.SHOW_NOTIFICATION_MSG, okCancel, ECommandNumber.QI_NOTIFICATION)
            };
            foreach (var request in cases)
            {
                CommandItem reply = Send(request.Item1, request.Item2);
                Assert.Equal(request.Item3, reply.CommandNumber);
                Assert.Same(request.Item2, reply.Object);
            }
            Assert.Equal(cases.Length, Seen(item => item.Object is NotificationMessage).Count);
        }

        [Fact]
        public void ACopiedPurchaseLeavesTheListADismissedOneIsNoLongerNewAndUnpluggingTheActivePhoneClearsTheList()
        {
            IDevice ax = Device("AX-500");
            Activate(ax);
            string pc = Path.Combine(m_home, "waves.3gp");
            File.WriteAllText(pc, "video");
            List<BaseFileTransferInfo> batch = new List<BaseFileTransferInfo>
            {
                new BaseFileTransferInfo { SourceFile = pc, TargetLocation = "\\\\C:\\Videos\\", UserData = "k1" },
                new BaseFileTransferInfo { SourceFile = pc, TargetLocation = "\\\\E:\\Videos\\" },
                new BaseFileTransferInfo { Direction = EFileTransferDirection.ToPC, SourceFile = "\\\\C:\\Images\\beach.png", TargetLocation = m_home, UserData = "k2" }
            };
            Send(ECommandNumber.CMD_DOWNLOAD, batch);
            WaitFor(item => item.CommandNumber == ECommandNumber.HandleSingleFileTransfer);
            HistoryData copied = (HistoryData)WaitFor(item => item.CommandNumber == ECommandNumber.UI_REMOVE_DATA_ENTRY).Object;
            Assert.Equal("k1", copied.Key);
            Assert.Equal(EUpdateType.DEVICE_TRANSFER, copied.UpdateType);

            Send(ECommandNumber.CMD_NOTIFICATION_KEY_DELETE_BY_BUTTON, null, "k1");
            Assert.Equal("k1", WaitFor(item => item.CommandNumber == ECommandNumber.ResetSinglePurchaseNotification).Object2);

            Plug("BX-200", false);
            WaitFor(item => item.CommandNumber == ECommandNumber.PhoneDisconnected);
            Plug("AX-500", false);
            WaitFor(item => item.CommandNumber == ECommandNumber.UE_CONNECTION_INTERRUPTED);
            Assert.Equal(2, Seen(item => item.CommandNumber == ECommandNumber.PhoneDisconnected).Count);
        }

        private void Plug(string model, bool connected)
        {
            TestFolders.Plug(m_phones, model, connected);
        }
    }
}
