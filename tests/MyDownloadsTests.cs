using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Aldavo.Common.DataTypes;
using Aldavo.Common.DataTypes.PurchaseSync;
using Aldavo.Common.Queueing;
using Aldavo.StdUI;
using Aldavo.StdUI.UI.GenericControls;
using Common;
using Xunit;
using TreeNode = Aldavo.StdUI.TreeNode;

namespace Tests
{
    /// <summary>
    /// The Mobile content tab of My Downloads on the running program: the phone tree, copies both ways, set as,
    /// delete and uninstall, and the phone client install, on the AX-500 (and CX-900) of the phone stand-in.
    /// Each test puts back the phone files it changes.
    /// </summary>
    [Collection("Program")]
    public class MyDownloadsTests
    {
        /// <summary>
        /// One list and one engine listener for all instances: xUnit makes a new instance per test,
        /// and the engine raises its events on its own thread, so every access locks the list.
        /// </summary>
        private static readonly List<CommandItem> s_seen = new List<CommandItem>();
        private static bool s_listening;
        private readonly ProgramFixture m_program;
        private readonly string m_samples = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Phones");
        private readonly string m_phones;

        public MyDownloadsTests(ProgramFixture program)
        {
            m_program = program;
            m_phones = Path.Combine(program.Home, "Phones");
            lock (s_seen)
            {
                // Adding the listener only once keeps each command from being recorded once per
                // test run so far.
                if (!s_listening)
                {
                    program.Engine.EngineDispatcher.EngineEvent.AddListener(delegate(CommandItem item, IEngine e, ISettings s) { lock (s_seen) { s_seen.Add(item); } });
                    s_listening = true;
                }
            }
            // Each test starts on the AX-500 with its tree built as far as the client, which the
            // CX-900 test switches back to before it ends.
            m_program.WaitFor(() => Tree().Contains(" Content client") && m_program.Controller.ActiveDevice.SerialNumber == "356000000000501");
        }

        #region Helpers
        private MyDownloadsHandler Handler
        {
            get { return m_program.Controller.DownloadsHandler; }
        }

        private MyDownloadsTabs Tabs
        {
            get { return m_program.MainForm.myDownloadsWindow.DownloadTabs; }
        }

        private string Ax(params string[] parts)
        {
            return Path.Combine(m_phones, "AX-500", Path.Combine(parts));
        }

        /// <summary>
        /// Starts a user action on the UI thread without waiting for it (it may open dialogs); Finish waits for its end.
        /// </summary>
        private IAsyncResult Start(Action action)
        {
            return m_program.MainForm.BeginInvoke(action);
        }

        private void Finish(IAsyncResult action)
        {
            // The 30 s cap makes an unanswered dialog fail the test instead of hanging it.
            Assert.True(action.AsyncWaitHandle.WaitOne(30000), "action still running");
        }

        /// <summary>
        /// Waits for the next dialog, answers it and returns its text.
        /// </summary>
        private string Answer(DialogResult result)
        {
            string text = null;
            m_program.Answer<BaseDialog>(result, dialog => text = ProgramFixture.Texts(dialog));
            // Stays null if no dialog came to the callback.
            return text;
        }

        /// <summary>
        /// The phone tree as built: a line per node, indented by its depth.
        /// </summary>
        private List<string> Tree()
        {
            return m_program.OnUI(() => Lines(Tabs.PhoneTree, ""));
        }

        private static List<string> Lines(TreeNode node, string indent)
        {
            // Depth-first, one space per level: "Sounds" under a drive gives " Sounds", and
            // "bell.mid" under its "Simple" gives "   bell.mid".
            return node.getChilds().SelectMany(n => new[] { indent + n.getName() }.Concat(Lines(n, indent + " "))).ToList();
        }

        private TreeNode Node(string name)
        {
            return m_program.OnUI(() => Find(Tabs.PhoneTree, name));
        }

        /// <summary>
        /// On the UI thread: ticks the phone tree's nodes of these names, clicks, and unticks them (a tree refresh
        /// between would make new nodes).
        /// </summary>
        private T Tick<T>(Func<T> click, params string[] names)
        {
            foreach (string name in names)
            {
                // Throws if no node has the name, since Find then returns null.
                Find(Tabs.PhoneTree, name).Selected = true;
            }
            T result = click();
            foreach (string name in names)
            {
                // Looked up again because the click may have rebuilt or emptied the tree; a node
                // now gone is skipped.
                TreeNode node = Find(Tabs.PhoneTree, name);
                if (node != null)
                {
                    node.Selected = false;
                }
            }
            return result;
        }

        private T Tick<T>(Func<object, object, T> click, params string[] names)
        {
            // For event handlers, which get a null sender and null arguments.
            return Tick(() => click(null, null), names);
        }

        private static TreeNode Find(TreeNode node, string name)
        {
            // The first match in tree order wins, so a name on both drives (" Images") gives the
            // phone memory's node; null when none matches.
            return node.getChilds().Select(n => n.getName() == name ? n : Find(n, name)).FirstOrDefault(n => n != null);
        }

        private bool PcRow(string name)
        {
            return ProgramFixture.FindAll<Label>(Tabs.PCFileList).Any(l => l.Text == name);
        }

        private bool Seen(ECommandNumber number, Func<CommandItem, bool> match)
        {
            lock (s_seen)
            {
                return s_seen.Any(i => i.CommandNumber == number && match(i));
            }
        }

        /// <summary>
        /// The rows of the notifications panel with the text of the key.
        /// </summary>
        private int Notices(string key)
        {
            return m_program.OnUI(() => ProgramFixture.FindAll<NotificationItem>(m_program.MainForm.myNotificationsWindow)
                .Count(r => r.NotificationMessage == Singletons.LangObj.GetString(key)));
        }

        private string Setting(string kind)
        {
            string file = Ax("settings.xml");
            // No settings file means nothing has been set yet; a missing attribute also gives null
            // through the string cast.
            return File.Exists(file) ? (string)XElement.Load(file).Attribute(kind) : null;
        }

        /// <summary>
        /// Puts back a sample phone file, or removes a file the samples lack, and lists the phone again.
        /// </summary>
        private void Restore(params string[] files)
        {
            foreach (string file in files)
            {
                // Swaps the home's phone root for the samples root, e.g.
                // Phones\AX-500\settings.xml under the home becomes Phones\AX-500\settings.xml
                // under the test's own folder; every file must lie under m_phones.
                string sample = m_samples + file.Substring(m_phones.Length);
                if (File.Exists(sample))
                {
                    File.Copy(sample, file, true);
                }
                else
                {
                    // A file the samples lack was made by the test, so putting back means removing
                    // it.
                    File.Delete(file);
                }
            }
            // The tree only shows disk changes after a refresh.
            m_program.OnUI(() => Handler.ClickEventMobileRefresh(null, null));
        }
        #endregion

        [Fact]
        public void TreeListsDrivesFoldersFilesAndApplicationsAndFollowsRefreshAndTheMemoryCard()
        {
            Assert.Equal(new[] { "Phone memory", " Images", "  beach.png", " Videos", " Sounds", "  Digital", "  Simple", "   bell.mid", " Games", " Others",
                "Memory card", " Images", " Videos", " Sounds", "  Digital", "  Simple", " Games", " Others", "  notes.txt",
                "Applications", " Content client", " Chess" }, Tree());

            // Written straight to disk, so it appears only after the refresh below.
            File.WriteAllText(Ax("E", "Others", "memo.txt"), "memo");
            m_program.OnUI(() => Handler.ClickEventMobileRefresh(null, null));
            m_program.WaitFor(() => Tree().Contains("  memo.txt"));

            string description = File.ReadAllText(Ax("phone.xml"));
            // Renaming the element hides drive E from the phone description, so the memory card
            // should leave the tree.
            TestFolders.Rewrite(Ax("phone.xml"), description.Replace("<drive letter=\"E\"", "<!-- E --><unused"));
            // The drives are read again only on this command; the tree does not follow the file by
            // itself.
            m_program.Engine.EnqueueCommand(new CommandItem(ECommandNumber.GetMemoryStatuses));
            m_program.WaitFor(() => !Tree().Contains("Memory card") && Tree().Contains("Phone memory"));
            TestFolders.Rewrite(Ax("phone.xml"), description);
            m_program.Engine.EnqueueCommand(new CommandItem(ECommandNumber.GetMemoryStatuses));
            m_program.WaitFor(() => Tree().Contains("Memory card") && Tree().Contains("  memo.txt"));

            // memo.txt is not among the samples, so this deletes it.
            Restore(Ax("E", "Others", "memo.txt"));
            m_program.WaitFor(() => !Tree().Contains("  memo.txt"));
        }

        [Fact]
        public void FilesDroppedOnTheListAreImportedAndARowDroppedOnTheTreeIsCopiedAndSetAsWallpaper()
        {
            string pc = Directory.CreateDirectory(Path.Combine(m_program.Home, "pc")).FullName;
            File.Copy(Ax("C", "Images", "beach.png"), Path.Combine(pc, "sunrise.png"), true);
            m_program.OnUI(() => Tabs.EventClickImport(new[] { Path.Combine(pc, "sunrise.png") }, Tabs.PCFileList));
            string imported = Path.Combine(Folders.GetImportedFolder(m_program.Engine.Settings, m_program.Controller.ActiveDevice), "sunrise.png");
            Assert.True(File.Exists(imported));
            Assert.True(m_program.OnUI(() => PcRow("sunrise.png")));

            // Walks up from the row's label to the control whose Tag is the list item a drag would
            // carry.
            object row = m_program.OnUI(() =>
            {
                Control cell = ProgramFixture.FindAll<Label>(Tabs.PCFileList).First(l => l.Text == "sunrise.png");
                while (!(cell.Tag is MyDownloadsHandler.ListControlItem))
                {
                    cell = cell.Parent;
                }
                return cell.Tag;
            });
            // Counted first: rows from earlier tests stay, so only a rise shows the new notice.
            int notices = Notices("Notification.WallpaperSet");
            // Run without waiting, because the drop opens a dialog that blocks the UI thread until
            // answered here.
            IAsyncResult drop = Start(() => Tabs.EventClickInstall(row, Tabs.PhoneTreeControl));
            Assert.Contains("sunrise.png: Set as wallpaper", Answer(DialogResult.OK));
            Finish(drop);
            m_program.WaitFor(() => Tree().Contains("  sunrise.png") && Notices("Notification.WallpaperSet") > notices);
            Assert.Equal(File.ReadAllBytes(imported), File.ReadAllBytes(Ax("C", "Images", "sunrise.png")));
            // The phone records the wallpaper as a phone path, not the PC copy's path.
            Assert.Equal("C:\\Images\\sunrise.png", Setting("wallpaper"));

            File.Delete(imported);
            m_program.OnUI(() => Handler.ClickEventPCRefresh(null, null));
            // sunrise.png is not among the samples, so it is removed and the settings file put
            // back.
            Restore(Ax("C", "Images", "sunrise.png"), Ax("settings.xml"));
            m_program.WaitFor(() => !Tree().Contains("  sunrise.png"));
        }

        [Fact]
        public void APhoneFileDraggedToTheListIsCopiedIntoTheTransferredFolder()
        {
            // The node's Tag2 holds the phone file the drag carries.
            IDeviceFileInfo notes = (IDeviceFileInfo)Node("notes.txt").Tag2;
            m_program.OnUI(() => Tabs.EventClickToPC(notes, Tabs.PCFileList));
            string copy = Path.Combine(Folders.GetTransferredFolder(m_program.Engine.Settings, m_program.Controller.ActiveDevice), "notes.txt");
            m_program.WaitFor(() => PcRow("notes.txt"));
            Assert.Equal(File.ReadAllBytes(Ax("E", "Others", "notes.txt")), File.ReadAllBytes(copy));

            File.Delete(copy);
            m_program.OnUI(() => Handler.ClickEventPCRefresh(null, null));
        }

        [Fact]
        public void TheTickedPhoneFileIsSetAsRingtone()
        {
            int notices = Notices("Notification.RingtoneSet");
            // Asked while the file is ticked, as the menu would see it.
            Assert.Equal("Set as ringtone", m_program.OnUI(() => Tick(() => Handler.GetSelectedType(), "bell.mid")));
            m_program.OnUI(() => Tick(Handler.ClickEventMobileLaunch, "bell.mid"));
            m_program.WaitFor(() => Notices("Notification.RingtoneSet") > notices);
            Assert.Equal("C:\\Sounds\\Simple\\bell.mid", Setting("ringtone"));

            // With an image and a sound ticked, the first gives both the command and the file.
            notices = Notices("Notification.WallpaperSet");
            Assert.Equal("Set as wallpaper", m_program.OnUI(() => Tick(() => Handler.GetSelectedType(), "beach.png", "bell.mid")));
            m_program.OnUI(() => Tick(Handler.ClickEventMobileLaunch, "beach.png", "bell.mid"));
            m_program.WaitFor(() => Notices("Notification.WallpaperSet") > notices);
            Assert.Equal("C:\\Images\\beach.png", Setting("wallpaper"));

            Restore(Ax("settings.xml"));
        }

        [Fact]
        public void TickedFilesAreDeletedAndApplicationsUninstalledAfterConfirmationButNotThePhoneClient()
        {
            // The dialog must come without any uninstall, whatever the answer.
            IAsyncResult click = Start(() => Tick(Handler.ClickEventMobileDelete, "Content client"));
            Assert.Contains("\"Content client\" cannot be removed", Answer(DialogResult.OK));
            Finish(click);

            click = Start(() => Tick(Handler.ClickEventMobileDelete, "Chess"));
            Assert.Contains("Remove Chess from the phone?", Answer(DialogResult.OK));
            Finish(click);
            click = Start(() => Tick(Handler.ClickEventMobileDelete, "notes.txt"));
            Assert.Contains("Delete notes.txt from the phone?", Answer(DialogResult.OK));
            Finish(click);
            m_program.WaitFor(() => !Tree().Contains(" Chess") && !Tree().Contains("  notes.txt"));
            Assert.False(File.Exists(Ax("E", "Others", "notes.txt")));
            // Only the client's entry is left, so Chess went and the client stayed.
            Assert.Equal(new[] { "0x20007803" }, XElement.Load(Ax("applications.xml")).Elements().Select(a => (string)a.Attribute("uid")));

            Restore(Ax("E", "Others", "notes.txt"), Ax("applications.xml"));
            m_program.WaitFor(() => Tree().Contains(" Chess") && Tree().Contains("  notes.txt"));
        }

        [Fact]
        public void PurchasesWithDependenciesOrSeveralFilesAreCopiedWhole()
        {
            string pc = Directory.CreateDirectory(Path.Combine(m_program.Home, "purchases")).FullName;
            foreach (string name in new[] { "clip.3gp", "codec.txt", "left.png", "right.png" })
            {
                File.WriteAllText(Path.Combine(pc, name), name);
            }
            HistoryData dependent = new HistoryData { Key = "mobile-dep", IsDependencyItem = true, AbsolutePCPaths = new List<string> { Path.Combine(pc, "clip.3gp") } };
            HistoryData pair = new HistoryData { Key = "mobile-pair", IsMultipleFilesItem = true,
                AbsolutePCPaths = new List<string> { Path.Combine(pc, "left.png"), Path.Combine(pc, "right.png") } };
            HistoryStore store = new HistoryStore(m_program.Controller.ActiveDevice);
            store.Load();
            // The second argument is the dependency list; codec.txt must be copied along with the
            // clip.
            store.Put(dependent, new List<string> { Path.Combine(pc, "codec.txt") });
            // A multi-file purchase with no dependencies.
            store.Put(pair, null);
            store.Save();

            foreach (HistoryData purchase in new[] { dependent, pair })
            {
                // Built like a row of the PC list, with every file of the purchase as its path.
                MyDownloadsHandler.ListControlItem row = new MyDownloadsHandler.ListControlItem { DataTag = purchase, Tag = purchase.Name, AbsolutePath = purchase.AbsolutePCPaths };
                m_program.OnUI(() => Handler.ClickEventPCInstall(row, null));
            }
            m_program.WaitFor(() => new[] { "  clip.3gp", "  codec.txt", "  left.png", "  right.png" }.All(Tree().Contains));
            // Each file goes to the folder of its kind: text to Others, video to Videos, image to
            // Images.
            Assert.True(File.Exists(Ax("C", "Others", "codec.txt")) && File.Exists(Ax("C", "Videos", "clip.3gp")) && File.Exists(Ax("C", "Images", "right.png")));

            // Loaded again before removing, so entries saved meanwhile are kept.
            store.Load();
            store.Remove(dependent.Key);
            store.Remove(pair.Key);
            store.Save();
            Restore(Ax("C", "Others", "codec.txt"), Ax("C", "Videos", "clip.3gp"), Ax("C", "Images", "left.png"), Ax("C", "Images", "right.png"));
            m_program.WaitFor(() => !Tree().Contains("  memo.txt"));
        }

        [Fact]
        public void ADownloadedPhoneItemIsOfferedForCopyAndLandsInItsFolder()
        {
            string file = Path.Combine(m_program.Home, "waves.3gp");
            File.WriteAllText(file, "video");
            PurchaseHistory purchase = new PurchaseHistory { Key = "mobile-video", ContentType = "ContentType.Video", MimeType = "video/3gpp" };
            FileDownload download = new FileDownload("http://127.0.0.1/waves.3gp", "", m_program.Engine, m_program.Engine.Settings, m_program.Home) { UserData = purchase };
            // The phone content type is what makes the program offer a copy.
            DownloadedContentFile content = new DownloadedContentFile { ContentType = EContentFilter.CONTENT_TYPE_PHONE_FLASH, Filename = file };
            // Not waited on, because the offer is a dialog.
            IAsyncResult offer = Start(() => m_program.Controller.OnDownloadedContentType(download, content));
            Assert.Contains("Copy waves.3gp to the phone?", Answer(DialogResult.OK));
            Finish(offer);
            m_program.WaitFor(() => Tree().Contains("  waves.3gp"));
            Assert.True(File.Exists(Ax("C", "Videos", "waves.3gp")));

            Restore(Ax("C", "Videos", "waves.3gp"));
            m_program.WaitFor(() => !Tree().Contains("  waves.3gp"));
        }

        [Fact]
        public void APhoneWithoutTheClientGetsItInstalledAndBecomesValid()
        {
            string cx = Path.Combine(m_phones, "CX-900");
            string description = File.ReadAllText(Path.Combine(cx, "phone.xml"));
            // Plugging the CX-900 makes it active and brings up the client offer.
            TestFolders.Plug(m_phones, "CX-900", true);
            Assert.Contains("A client for the phone is available", Answer(DialogResult.OK));
            // The tree is drawn again as the phone becomes valid: its lines are read from the one that shows the client.
            List<string> tree = null;
            m_program.WaitFor(() => (tree = Tree()).Contains(" client") && m_program.Controller.ActiveDevice.SerialNumber == "356000000000903"
                && m_program.Controller.ActiveDevice.IsCatalogsCompatible && Seen(ECommandNumber.MobileClientInstalled, i => true));
            // Only top-level lines, which are the drives and the applications.
            Assert.Equal(new[] { "Phone memory", "Mass memory", "Applications" }, tree.Where(line => !line.StartsWith(" ")));
            Assert.Contains("  forest.png", tree);
            Assert.Equal(new[] { "Music player 0x2000A001", "client 0x20007803" },
                XElement.Load(Path.Combine(cx, "applications.xml")).Elements().Select(a => (string)a.Attribute("name") + " " + (string)a.Attribute("uid")));

            // OnUI needs a result, hence the 0.
            m_program.OnUI(() => { m_program.Controller.PhoneHandler.ChangePhone(m_program.MainForm.phoneCombo.Items.IndexOf("Work phone")); return 0; });
            m_program.WaitFor(() => m_program.Controller.ActiveDevice.SerialNumber == "356000000000501" && Tree().Contains(" Chess"));
            // The install changed the CX-900's description, applications list and client.jar; all
            // three are put back for later tests.
            TestFolders.Rewrite(Path.Combine(cx, "phone.xml"), description);
            File.Copy(Path.Combine(m_samples, "CX-900", "applications.xml"), Path.Combine(cx, "applications.xml"), true);
            File.Delete(Path.Combine(cx, "C", "Others", "client.jar"));
        }

        [Fact]
        public void FilesGoToThePhoneFolderOfTheirKindAndPhoneFoldersMapBackToTheirKeys()
        {
            Dictionary<string, string> targets = m_program.OnUI(() =>
            {
                FileTransferManager manager = new FileTransferManager();
                Dictionary<string, string> found = new Dictionary<string, string>();
                foreach (string name in new[] { "a.png", "a.svg", "a.mp3", "a.mid", "a.3gp", "a.jar", "a.txt" })
                {
                    // The target depends only on the extension.
                    FileTransferInfo info = new FileTransferInfo { SourceFile = "pc\\" + name };
                    manager.TransferLocation(info);
                    found[name] = info.TargetLocation;
                }
                // Copies to the PC go to the transferred folder whatever the phone folder.
                FileTransferInfo back = new FileTransferInfo { Direction = EFileTransferDirection.ToPC, SourceFile = "\\\\C:\\Images\\beach.png" };
                manager.TransferLocation(back);
                found["back"] = back.TargetLocation;
                return found;
            });
            // png and svg go to Images, mp3 to Digital, mid to Simple, 3gp to Videos, jar and txt
            // to Others.
            Assert.Equal(new[] { "\\\\C:\\Images\\", "\\\\C:\\Images\\", "\\\\C:\\Sounds\\Digital\\", "\\\\C:\\Sounds\\Simple\\", "\\\\C:\\Videos\\", "\\\\C:\\Others\\", "\\\\C:\\Others\\" },
                targets.Values.Take(7));
            Assert.Equal(Folders.GetTransferredFolder(m_program.Engine.Settings, m_program.Controller.ActiveDevice), targets["back"]);

            // A memory-card folder with no key of its own maps to the card root.
            Assert.Equal(new[] { "Images", "DigitalSounds", "SimpleSounds", "Others", "MemoryCardRoot" },
                new[] { "\\\\C:\\Images\\", "\\\\C:\\Sounds\\Digital\\", "\\\\C:\\Sounds\\Simple\\", "\\\\E:\\Others\\", "\\\\E:\\Misc\\" }.Select(Handler.GetLocFolderFromDevicePath));
        }
    }
}
