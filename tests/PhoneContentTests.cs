using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Aldavo.Common;
using Aldavo.Common.DataTypes;
using Aldavo.Common.DataTypes.Preminet20;
using Aldavo.Common.DataTypes.PurchaseSync;
using Aldavo.Common.Queueing;
using Common;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The commands on the active phone's content (the Mobile content tab), as the UI sends them.
    /// </summary>
    public partial class PhoneTests
    {
        /// <summary>
        /// The folders the phone tree asks for: six per drive of the path map, "\\" + root + folder.
        /// </summary>
        private static string[] TreeFolders(Dictionary<string, string> paths)
        {
            // Roots missing from the map are skipped, so a phone with phone memory and a memory
            // card gives 2 × 6 = 12 folders. The order is root-major, with the folder order inside
            // each root.
            return (from root in new[] { "PhoneMemoryRoot", "MemoryCardRoot", "HardDriveRoot" }
                    where paths.ContainsKey(root)
                    from folder in new[] { "Images", "Videos", "DigitalSounds", "SimpleSounds", "Games", "Others" }
                    select "\\\\" + paths[root] + paths[folder]).ToArray();
        }

        private List<string> Applications()
        {
            // Each application becomes "Name Uid" in the order the engine returns them, so the
            // assertions also check that order.
            return ((List<ApplicationInfo>)Send(ECommandNumber.GetFileList).Object).Select(a => a.Name + " " + a.Uid).ToList();
        }

        private XElement PhoneFile(string model, string name)
        {
            // Reads a phone's XML file straight from its copied folder, without going through the
            // engine, to see what a command wrote there.
            return XElement.Load(Path.Combine(m_phones, model, name));
        }

        [Fact]
        public void TreeFoldersOfThePathMapListTheirFilesAndThePhoneItsApplications()
        {
            Send(ECommandNumber.SetActiveDevice, Device(AX));
            // The reply's Object holds the active phone's path map. The folders the tree would ask
            // for are built from it.
            string[] folders = TreeFolders((Dictionary<string, string>)Send(ECommandNumber.RefreshApplicationList).Object);
            CommandItem listing = Send(ECommandNumber.GetSingleFileList, folders);

            // Object2 of the reply is the very array that was sent, so each result list pairs with
            // its folder by index.
            Assert.Same(folders, listing.Object2);
            List<IDeviceFileInfo>[] files = (List<IDeviceFileInfo>[])listing.Object;
            // There is one list per folder, empty ones included. AX has no hard drive: 2 roots × 6
            // folders = 12.
            Assert.Equal(12, files.Length);
            // Only three files exist across all twelve folders, and they come out in folder order.
            // Location is the folder prefix and Name the file name.
            Assert.Equal(new[] { "\\\\C:\\Images\\beach.png image/png", "\\\\C:\\Sounds\\Simple\\bell.mid audio/midi", "\\\\E:\\Others\\notes.txt text/plain" },
                files.SelectMany(f => f).Select(f => f.Location + f.Name + " " + f.MIMEType));
            Assert.Equal(new[] { "Content client 0x20007803", "Chess 0x2000A001" }, Applications());
        }

        [Fact]
        public void CopiesBothWaysLandInTheirFoldersCarryOutTheirActionsAndEndInOneReport()
        {
            IDevice ax = Device(AX);
            Send(ECommandNumber.SetActiveDevice, ax);
            // A transfer whose Object is a URL string instead of a batch returns false.
            Assert.False(m_engine.Phones.Transfer(new CommandItem(ECommandNumber.CMD_DOWNLOAD) { Object = "http://127.0.0.1/a.png" }));
            string pc = Directory.CreateDirectory(Path.Combine(m_home, "pc")).FullName;
            // The expected reports below show an intermediate percent (65) only for this
            // 100000-byte file. The small text files report 100 only.
            File.WriteAllBytes(Path.Combine(pc, "song.mid"), new byte[100000]);
            foreach (string name in new[] { "game.jar", "client2.sis", "skipped.png" })
            {
                File.WriteAllText(Path.Combine(pc, name), name);
            }
            BaseFileTransferInfo song = new BaseFileTransferInfo { SourceFile = Path.Combine(pc, "song.mid"), TargetLocation = "\\\\C:\\Sounds\\Simple\\" };
            song.SetAction(EFileTransferAction.SetRingtone);
            BaseFileTransferInfo game = new BaseFileTransferInfo { SourceFile = Path.Combine(pc, "game.jar"), TargetLocation = "\\\\C:\\Games\\" };
            // Although marked DOWNLOAD_TO_PC, a direct client update still lands on the phone. It
            // installs as client2, and its Action becomes MobileClientUpdate.
            BaseFileTransferInfo client = new BaseFileTransferInfo { Direction = EFileTransferDirection.DOWNLOAD_TO_PC,
                SourceFile = Path.Combine(pc, "client2.sis"), TargetLocation = "\\\\C:\\Others\\", DirectMobileClientUpdate = true };
            BaseFileTransferInfo skipped = new BaseFileTransferInfo { SourceFile = Path.Combine(pc, "skipped.png"), TargetLocation = "\\\\C:\\Images\\" };
            // Cancelled before sending, it is reported done with status 2 and never written to the
            // phone.
            skipped.CancelOperation();
            string transferred = Folders.GetTransferredFolder(m_engine.Settings, ax);
            // ToPC copies from the phone into the phone's transferred folder on the PC.
            BaseFileTransferInfo back = new BaseFileTransferInfo { Direction = EFileTransferDirection.ToPC,
                SourceFile = "\\\\C:\\Images\\beach.png", TargetLocation = transferred };
            List<BaseFileTransferInfo> batch = new List<BaseFileTransferInfo> { song, game, client, skipped, back };
            List<string> reports = new List<string>();
            foreach (BaseFileTransferInfo info in batch)
            {
                // foreach gives each iteration its own info variable, so every report names its
                // own file.
                info.AddProgressChangedListener(delegate(object sender, int percent, object data) { reports.Add(info.Name + " " + percent); return 0; });
                info.AddProgressCompletedListener(delegate(object sender, uint status, string file) { reports.Add(info.Name + " done " + status); });
            }

            // The batch is not finished when the reply comes. Completion arrives as a separate
            // HandleSingleFileTransfer item that carries the same list.
            Assert.False(Send(ECommandNumber.CMD_DOWNLOAD, batch).Processed);
            CommandItem done = WaitFor(delegate(CommandItem item) { return item.CommandNumber == ECommandNumber.HandleSingleFileTransfer; });
            Assert.Same(batch, done.Object);
            Assert.True(done.Processed);
            // The client update raises MobileClientInstalled for the active phone.
            Assert.Same(ax, WaitFor(delegate(CommandItem item) { return item.CommandNumber == ECommandNumber.MobileClientInstalled; }).Object);

            // Reports keep batch order, each file's progress before its completion. Status 0 is a
            // completed transfer, and 2 is the cancelled one.
            Assert.Equal(new[] { "song.mid 65", "song.mid 100", "song.mid done 0", "game.jar 100", "game.jar done 0", "client2.sis 100",
                "client2.sis done 0", "skipped.png done 2", "beach.png 100", "beach.png done 0" }, reports);
            Assert.Equal(100000, new FileInfo(Path.Combine(m_phones, "AX-500", "C", "Sounds", "Simple", "song.mid")).Length);
            Assert.True(File.Exists(Path.Combine(m_phones, "AX-500", "C", "Games", "game.jar")));
            Assert.False(File.Exists(Path.Combine(m_phones, "AX-500", "C", "Images", "skipped.png")));
            Assert.Equal(File.ReadAllBytes(Path.Combine(m_phones, "AX-500", "C", "Images", "beach.png")), File.ReadAllBytes(Path.Combine(transferred, "beach.png")));
            Assert.Equal(EFileTransferAction.MobileClientUpdate, client.Action);
            // game.jar installs under its file name. "Content client" is gone, and client2 carries
            // its Uid 0x20007803.
            Assert.Equal(new[] { "Chess 0x2000A001", "game 0x2000A002", "client2 0x20007803" }, Applications());
            // SetRingtone records the target path without the leading "\\\\".
            Assert.Equal("C:\\Sounds\\Simple\\song.mid", (string)PhoneFile("AX-500", "settings.xml").Attribute("ringtone"));
        }

        [Fact]
        public void PurchasesAskedForByKeyComeFromTheActivePhonesHistory()
        {
            IDevice ax = Device(AX);
            Send(ECommandNumber.SetActiveDevice, ax);
            HistoryStore store = new HistoryStore(ax);
            // The first list becomes the PC files and the second the dependencies, as the
            // assertion below reads them.
            store.Put(new HistoryData { Key = "k1", AbsolutePCPaths = new List<string> { "a.jar" } }, new List<string> { "lib.jar" });
            store.Save();

            foreach (ECommandNumber number in new[] { ECommandNumber.OnGetDependency, ECommandNumber.OnMultipleFilesItemTransfer })
            {
                // Both commands look the keys up in the active phone's saved history and answer in
                // Object2. The unknown key "gone" yields nothing, leaving one entry.
                PurchaseHistory purchase = ((List<PurchaseHistory>)Send(number, new List<string> { "k1", "gone" }).Object2).Single();
                Assert.Equal(new[] { "k1", "a.jar", "lib.jar" }, new[] { purchase.Key, purchase.DownloadedPCFiles[0], purchase.DownloadedDependencies[0] });
            }
        }

        [Fact]
        public void ListedFilesDeletedAndApplicationsUninstalledLeaveThePhone()
        {
            Send(ECommandNumber.SetActiveDevice, Device(AX));
            // The first file listed under C:'s Images folder is used as the file to delete.
            IDeviceFileInfo beach = ((List<IDeviceFileInfo>[])Send(ECommandNumber.GetSingleFileList, new[] { "\\\\C:\\Images\\" }).Object)[0][0];
            List<DeleteFileInfo> delete = new List<DeleteFileInfo>
            {
                new DeleteFileInfo { FileName = (beach.Location + beach.Name).Substring(2) },
                new DeleteFileInfo { FileName = "E:\\Images\\gone.png" }
            };
            // A missing file does not fail the command: the error code stays NO_ERROR, and only
            // that entry's Deleted is false.
            Assert.Equal(AldavoError.NO_ERROR, Send(ECommandNumber.DeleteFilesFromDevice, delete).ErrorCode);
            Assert.Equal(new[] { true, false }, delete.Select(d => d.Deleted));
            Assert.False(File.Exists(Path.Combine(m_phones, "AX-500", "C", "Images", "beach.png")));

            // The application is given by both Name and Uid.
            CommandItem uninstall = Send(ECommandNumber.UninstallApplication, new List<ApplicationInfo> { new ApplicationInfo { Name = "Chess", Uid = "0x2000A001" } });
            Assert.True(uninstall.Processed);
            Assert.Equal(new[] { "Content client 0x20007803" }, Applications());
        }

        [Fact]
        public void SetAsAndSmsAreRecordedOnThePhoneWhilePluggedIn()
        {
            Send(ECommandNumber.SetActiveDevice, Device(BX));
            // The screensaver is stored in the phone's wallpaper attribute, again without the
            // leading "\\\\".
            Assert.Equal(AldavoError.NO_ERROR, Send(ECommandNumber.SetScreensaver, "\\\\C:\\Images\\logo.png").ErrorCode);
            Assert.Equal(AldavoError.NO_ERROR, Send(ECommandNumber.SetTheme, "Ocean").ErrorCode);
            XElement settings = PhoneFile("BX-200", "settings.xml");
            Assert.Equal(new[] { "C:\\Images\\logo.png", "Ocean" }, new[] { (string)settings.Attribute("wallpaper"), (string)settings.Attribute("theme") });
            Dictionary<string, SMSDetail> sms = new Dictionary<string, SMSDetail> { { "1", new SMSDetail { Number = "12345", Text = "BUY 7" } } };
            // The texts go in Object and a PaymentMethods in Object2.
            Assert.Equal(AldavoError.NO_ERROR, Send(ECommandNumber.EngineThread_sendSMS, sms, new PaymentMethods()).ErrorCode);

            // Once unplugged, commands needing the phone fail with DEVICE_NOT_CONNECTED, so the
            // outbox keeps only the text sent while plugged in.
            Plug("BX-200", false);
            WaitForReport(ECommandNumber.PhoneDisconnected, BX);
            Assert.Equal(AldavoError.DEVICE_NOT_CONNECTED, Send(ECommandNumber.EngineThread_sendSMS, sms, new PaymentMethods()).ErrorCode);
            Assert.Equal(AldavoError.DEVICE_NOT_CONNECTED, Send(ECommandNumber.RefreshApplicationList).ErrorCode);
            Assert.Equal(new[] { "12345 BUY 7" }, PhoneFile("BX-200", "outbox.xml").Elements("sms").Select(s => (string)s.Attribute("number") + " " + s.Value));
        }
    }
}
