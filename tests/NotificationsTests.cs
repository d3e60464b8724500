using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Aldavo.Common.DataTypes;
using Aldavo.Common.DataTypes.PurchaseSync;
using Aldavo.Common.Queueing;
using Aldavo.StdUI;
using Aldavo.StdUI.UI.GenericControls;
using Common;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The notifications panel in the running program: the requests the handlers send, shown as dialogs or rows,
    /// the rows' actions and their removal.
    /// </summary>
    [Collection("Program")]
    public class NotificationsTests
    {
        private readonly ProgramFixture m_program;

        public NotificationsTests(ProgramFixture program)
        {
            m_program = program;
            // At least five catalog items means the program has finished starting.
            m_program.WaitFor(() => ProgramFixture.FindAll<CatalogItem>(m_program.MainForm.CatalogWindow).Count >= 5);
            // The rows the other jobs' tests left on the shared program go first.
            foreach (NotificationItem row in Rows())
            {
                Click(row.myRemoveNotificationButton);
            }
            foreach (DownloadsItem row in Downloads())
            {
                // A download row's action button removes a finished download.
                Click(row.myDownloadActionButton);
            }
            // The clicks are posted, so the emptying is awaited.
            m_program.WaitFor(() => Rows().Count == 0 && Downloads().Count == 0);
        }

        private List<DownloadsItem> Downloads()
        {
            return m_program.OnUI(() => ProgramFixture.FindAll<DownloadsItem>(m_program.MainForm.myDownloadsPanel));
        }

        private List<NotificationItem> Rows()
        {
            return m_program.OnUI(() => ProgramFixture.FindAll<NotificationItem>(m_program.MainForm.myNotificationsWindow));
        }

        private string[] RowTexts()
        {
            return m_program.OnUI(() => Rows().Select(r => r.NotificationMessage).ToArray());
        }

        /// <summary>
        /// Sends a notification request as the handlers do.
        /// </summary>
        private void Notify(ECommandNumber request, NotificationMessage message)
        {
            CommandItem item = new CommandItem(request);
            item.Object = message;
            m_program.Engine.EnqueueCommand(item);
        }

        /// <summary>
        /// Sends the new-item notification of a purchase as My Downloads does, and waits until it has been shown.
        /// </summary>
        private void NotifyNew(HistoryData purchase)
        {
            CommandItem request = new CommandItem(ECommandNumber.AddDownloadNotification);
            // The new-item row carries a single-file transfer of the purchase as its command, and
            // the purchase itself in Object2.
            request.Object = new NotificationMessage { MessageType = NotificationMessageType.Monitoring, CommandItem = new CommandItem(ECommandNumber.HandleSingleFileTransfer) { Object = purchase } };
            request.Object2 = purchase;
            FavouritesTests.Run(m_program, request);
        }

        private void Click(Button button)
        {
            // Posted rather than invoked, since a click may open a modal dialog that only the test
            // thread can answer.
            m_program.MainForm.BeginInvoke(new MethodInvoker(button.PerformClick));
        }

        /// <summary>
        /// Where the main window's splitter is: smaller while the bottom area (notifications, downloads) shows.
        /// </summary>
        private int Splitter()
        {
            // OnUI lets this run both from the test thread and inside another OnUI call.
            return m_program.OnUI(() => ProgramFixture.FindAll<SplitContainer>(m_program.MainForm).Single(s => s.Name == "mainSplitContainer").SplitterDistance);
        }

        /// <summary>
        /// A file under the program's home to offer as a purchase.
        /// </summary>
        private string PCFile(string name)
        {
            string path = Path.Combine(m_program.Home, name);
            File.WriteAllText(path, "stand-in content");
            return path;
        }

        [Fact]
        public void DialogFormsRunTheNotificationsCommandsOnlyWhenAccepted()
        {
            CommandItem command = new CommandItem(ECommandNumber.UI_NOTIFICATION), chained = new CommandItem(ECommandNumber.UI_NOTIFICATION);
            // A command chained in Object2 must also be sent when the dialog is accepted.
            command.Object2 = chained;
            Notify(ECommandNumber.SHOW_NOTIFICATION_MSG, new NotificationMessage { Description = "Go on?", NotificationForum = NotificationForum.YESNO, CommandItem = command });
            m_program.Answer<BaseDialog>(DialogResult.OK, d => Assert.Contains("Go on?", ProgramFixture.Texts(d)));
            // A ticket above zero shows the command was queued.
            Assert.True(command.TicketID > 0 && chained.TicketID > 0);

            CommandItem declined = new CommandItem(ECommandNumber.UI_NOTIFICATION);
            Notify(ECommandNumber.ShowNotificationMessage, new NotificationMessage { Description = "Carry on?", NotificationForum = NotificationForum.OK_CANCEL, CommandItem = declined });
            // OK/Cancel dialogs show exactly two buttons.
            m_program.Answer<BaseDialog>(DialogResult.Cancel, d => Assert.Equal(2, ProgramFixture.FindAll<Button>(d).Count(b => b.Visible)));
            // Answered after the declined dialog, so that dialog's Cancel has gone through before
            // its command is checked.
            Notify(ECommandNumber.SHOW_NOTIFICATION_MSG, new NotificationMessage { Description = "Done.", NotificationForum = NotificationForum.OK });
            m_program.Answer<BaseDialog>(DialogResult.OK, d => Assert.Contains("Done.", ProgramFixture.Texts(d)));
            // Zero means the declined command was never queued.
            Assert.Equal(0ul, declined.TicketID);
            // Dialog forms add no rows.
            Assert.Empty(Rows());
        }

        [Fact]
        public void TextRowsAreListedOnceLocalisedAndTheirDeleteButtonClosesThePanel()
        {
            // Collapsed first, so a larger bottom area shows as a smaller distance.
            int collapsed = m_program.OnUI(() => { m_program.MainForm.collapseMainSplitContainer(); return Splitter(); });
            // The description is a language key here, shown in its localised text.
            Notify(ECommandNumber.SCShowNotification, new NotificationMessage { Description = "Notification.ContentOpenedInExternalPCApplication", RequestLocalizedString = true, NotificationForum = NotificationForum.OperationSpecific });
            Notify(ECommandNumber.AddNotificationMessage, new NotificationMessage { Description = "The wallpaper has been set." });
            m_program.WaitFor(() => Rows().Count == 2);
            // Sorted, so that the order of the rows is not tested.
            Assert.Equal(new[] { "The content was opened in another program on the PC.", "The wallpaper has been set." }, RowTexts().OrderBy(t => t));
            Assert.True(Splitter() < collapsed);

            foreach (NotificationItem row in Rows())
            {
                Click(row.myRemoveNotificationButton);
            }
            // Removing the last row collapses the bottom area again.
            m_program.WaitFor(() => Rows().Count == 0 && Splitter() == collapsed);
        }

        [Fact]
        public void NewItemRowsCopyToThePhoneOrOfferToOpenOnThePCAndGoWhenCopiedOrDeleted()
        {
            HistoryData video = new HistoryData { Key = "k-video", Name = "waves.3gp", ContentFilter = EContentFilter.MOBILE, Mime = "video/3gpp", AbsolutePCPaths = new List<string> { PCFile("waves.3gp") } };
            HistoryData setup = new HistoryData { Key = "k-setup", Name = "backup.msi", ContentFilter = EContentFilter.PC, AbsolutePCPaths = new List<string> { PCFile("backup.msi") } };
            // The video is sent twice, but a key already listed gets no second row.
            foreach (HistoryData purchase in new[] { video, setup, video })
            {
                NotifyNew(purchase);
            }
            Assert.Equal(2, Rows().Count);
            // The content filter picks the text: MOBILE rows offer the phone, PC rows the PC.
            Assert.Equal(new[] { "New for the phone: waves.3gp", "New on the PC: backup.msi" }, RowTexts().OrderBy(t => t));

            Click(Rows().Single(r => r.HistoryDataKey == "k-setup").myNotificationButton);
            // Cancelled, so the setup row stays.
            m_program.Answer<BaseDialog>(DialogResult.Cancel, d => Assert.Contains("backup.msi has been downloaded. Open it now?", ProgramFixture.Texts(d)));

            Click(Rows().Single(r => r.HistoryDataKey == "k-video").myNotificationButton);
            m_program.Answer<BaseDialog>(DialogResult.OK, d => Assert.Contains("Copy waves.3gp to the phone?", ProgramFixture.Texts(d)));
            // The copy removes the video's row, leaving the setup row.
            m_program.WaitFor(() => Rows().Count == 1);
            // Single also checks that exactly one copy landed on the phone.
            File.Delete(Directory.GetFiles(Path.Combine(m_program.Home, "Phones"), "waves.3gp", SearchOption.AllDirectories).Single());
            DownloadsItem copyRow = null;
            m_program.WaitFor(() => (copyRow = ProgramFixture.FindAll<DownloadsItem>(m_program.MainForm.myDownloadsPanel)
                .SingleOrDefault(d => ProgramFixture.Texts(d).Contains("waves.3gp") && ProgramFixture.Texts(d).Contains("Download complete"))) != null);
            Click(copyRow.myDownloadActionButton);

            Click(Rows()[0].myRemoveNotificationButton);
            m_program.WaitFor(() => Rows().Count == 0);
            // Sent again after removal, so the row comes back once.
            NotifyNew(setup);
            Assert.Single(Rows());
            // A broken connection clears every row.
            FavouritesTests.Run(m_program, new CommandItem(ECommandNumber.UE_CONNECTION_INTERRUPTED));
            Assert.Empty(Rows());
            // Left collapsed, as the next test expects.
            m_program.OnUI(() => { m_program.MainForm.collapseMainSplitContainer(); return true; });
        }

        [Fact]
        public void ADownloadOfferedStartsItsNewestDownloadFromItsRow()
        {
            FileDownload older = null, newer = null;
            foreach (string text in new[] { "Update 1 is available.", "Update {0} is available." })
            {
                // Both downloads fetch the same file; the folder needs its trailing backslash.
                newer = new FileDownload(m_program.Server.Address + "/files/content/bells.mid", "bells-offer.mid", m_program.Engine, m_program.Engine.Settings, Folders.GetTempFolder(m_program.Engine.Settings) + "\\");
                newer.Silent = true;
                // older keeps the first download, newer ends as the second.
                older = older ?? newer;
                // The second text fills {0} from its arguments, giving "Update 2".
                Notify(ECommandNumber.ShowNotificationMessage, new NotificationMessage { Description = text, ArgumentsForLocalizedMessage = text.Contains("{0}") ? new object[] { 2 } : null,
                    CommandItem = new CommandItem(ECommandNumber.DownloadFileByURL) { Object = newer } });
            }
            m_program.WaitFor(() => Rows().Count == 2);
            Assert.Equal(new[] { "Update 1 is available.", "Update 2 is available." }, RowTexts().OrderBy(t => t));

            // The first listed row's button must download newer, while older stays not downloaded.
            Click(Rows()[0].myNotificationButton);
            m_program.WaitFor(() => newer.DownloadStatus == EDownloadStatus.Downloaded);
            Assert.NotEqual(EDownloadStatus.Downloaded, older.DownloadStatus);
            foreach (NotificationItem row in Rows())
            {
                Click(row.myRemoveNotificationButton);
            }
            m_program.WaitFor(() => Rows().Count == 0);
        }
    }
}
