using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Web;
using Aldavo.Common;
using Aldavo.Common.DataTypes;
using Aldavo.Common.DataTypes.Configuration10;
using Aldavo.Common.DataTypes.Preminet20;
using Aldavo.Common.Queueing;
using Common;
using Engine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Configuration, browsing and downloads through the engine, against the content server stand-in.
    /// </summary>
    public class ServerTests : IDisposable
    {
        /// <summary>
        /// Each test instance gets its own home folder. Dispose deletes it recursively, along with
        /// every engine folder NewEngine creates beneath it.
        /// </summary>
        private readonly string m_home = TestFolders.NewHome();
        private readonly ContentServer.Server m_server;
        private readonly MainEngine m_engine;
        private readonly string m_data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");

        public ServerTests()
        {
            m_server = new ContentServer.Server(TestFolders.FreePort(), m_data);
            m_server.Start();
            m_engine = NewEngine(m_server.Address);
        }

        public void Dispose()
        {
            // The engine is stopped before the server it talks to. The home folder is removed
            // last, after nothing is running against it.
            m_engine.Stop();
            m_server.Stop();
            Directory.Delete(m_home, true);
        }

        #region Helpers
        /// <summary>
        /// The model "AX-500" is the name the server files under files/devices and files/themes are
        /// keyed by.
        /// </summary>
        private class TestDevice : IDevice
        {
            public string SerialNumber { get { return "123"; } }
            public string FriendlyName { get { return "Test"; } }
            public string DeviceModel { get { return "AX-500"; } }
            public bool IsConnected { get { return true; } }
            public bool IsFileSystemOpen { get { return true; } }
            public bool IsCatalogsCompatible { get { return true; } }
            public EDeviceValidity DeviceValidity { get; set; }
            public int[] MediaTypes { get { return new int[0]; } }
            public MemoryStatus ExternalMemoryStatus { get { return null; } }
        }

        /// <summary>
        /// Each engine gets its own settings folder, so a second engine in the same test does not
        /// share settings with m_engine. The 5000 ms server timeout is half of the 10 s that Run
        /// waits for a reply.
        /// </summary>
        private MainEngine NewEngine(string serverAddress)
        {
            string folder = Path.Combine(m_home, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, Settings.FileName), "<Settings><ServerAddress>" + serverAddress
                + "</ServerAddress><ServerTimeOut>5000</ServerTimeOut></Settings>");
            MainEngine engine = new MainEngine(new Settings(folder));
            engine.ActiveDevice = new TestDevice();
            engine.Start();
            return engine;
        }

        /// <summary>
        /// The meaning of object1 and object2 depends on the command number. The handler is
        /// attached before enqueueing, so a fast completion cannot be missed. A reply later than 10
        /// s fails the test.
        /// </summary>
        private static CommandItem Run(MainEngine engine, ECommandNumber number, object object1, object object2)
        {
            CommandItem item = new CommandItem(number);
            item.Object = object1;
            item.Object2 = object2;
            ManualResetEvent done = new ManualResetEvent(false);
            item.CommandExecutedEvent += delegate { done.Set(); };
            engine.EnqueueCommand(item);
            Assert.True(done.WaitOne(10000));
            return item;
        }

        /// <summary>
        /// Runs the download; returns its completion status and file.
        /// </summary>
        private KeyValuePair<uint, string> Download(FileDownload download)
        {
            // This stays (0, null) until the completed listener fires, and the wait below fails
            // the test if it never does. Status 0 is success.
            KeyValuePair<uint, string> result = new KeyValuePair<uint, string>();
            ManualResetEvent done = new ManualResetEvent(false);
            download.AddProgressCompletedListener(delegate(object sender, uint status, string fileName)
            {
                result = new KeyValuePair<uint, string>(status, fileName);
                done.Set();
            });
            // The command reply comes back with Processed false and the same download in Object.
            // The result arrives only through the completed listener, hence the second wait.
            CommandItem reply = Run(m_engine, ECommandNumber.CMD_DOWNLOAD, download, null);
            Assert.Equal(AldavoError.OK, reply.ErrorCode);
            Assert.False(reply.Processed);
            Assert.Same(download, reply.Object);
            Assert.True(done.WaitOne(10000));
            return result;
        }

        private Catalog20 Browse(ICatalogBrowse catalog, CatalogNode node)
        {
            // The browsed node comes back untouched in Object2, and the catalogue holding its
            // contents comes back in Object.
            CommandItem reply = Run(m_engine, ECommandNumber.CMD_CATALOG_BROWSE, catalog, node);
            Assert.Same(node, reply.Object2);
            return (Catalog20)reply.Object;
        }
        #endregion

        [Fact]
        public void ConfigurationOfThePhoneModel()
        {
            CommandItem reply = Run(m_engine, ECommandNumber.NetServerConnect, m_engine.ActiveDevice, true);
            Assert.Equal(AldavoError.Success, reply.ErrorCode);
            Assert.True((bool)reply.Object2);
            ClientConfiguration configuration = ((ConfigurationResponse)reply.Object).ClientConfiguration;
            Assert.True(((Catalog10)configuration.Catalogs["media"]).Transparent);
            Assert.Equal(m_server.Address + "/catalog/extras", ((Catalog10)configuration.PCClientConfiguration.PCConfigurationCatalogs["extrasUri"]).UriAddress);
            Assert.Equal(m_server.Address + "/files/devices/AX-500_device.zip", configuration.PCClientConfiguration.PCClientConfigurations["deviceImage"]);
            Assert.Equal("games", configuration.Groups["essentials"].Detail["games"].ContentDict["id"].Value);
        }

        [Fact]
        public void BrowsingAFolderReturnsItsChildrenToMergeIntoTheTree()
        {
            ConfigurationResponse configuration = (ConfigurationResponse)Run(m_engine, ECommandNumber.NetServerConnect, m_engine.ActiveDevice, null).Object;
            Catalog20 catalog = Browse(configuration.ClientConfiguration.Catalogs["games"], null);
            CatalogNode games = (CatalogNode)catalog.GetRootNode().FirstChild;
            CatalogNode puzzle = (CatalogNode)games.FirstChild;
            Assert.Equal("Games", games.GetEntity().Name);
            Assert.Equal("games.puzzle", puzzle.Key);
            // Before browsing, the folder is a placeholder with a key but no entity and no
            // children.
            Assert.Null(puzzle.GetEntity());
            Assert.False(puzzle.HasChildren);

            Catalog20 reply = Browse(puzzle.Catalog, puzzle);
            Assert.Empty(reply.Error);
            // The first child of the reply's root is the browsed folder itself. Merging brings its
            // entity and children into the existing node, and those children keep the reply as
            // their catalogue.
            puzzle.Merge((CatalogNode)reply.GetRootNode().FirstChild);
            Assert.Equal("Puzzle", puzzle.GetEntity().Name);
            CatalogNode blocks = (CatalogNode)puzzle.FirstChild;
            CatalogNode sudoku = (CatalogNode)blocks.NextSibling;
            Assert.Same(puzzle, blocks.ParentNode);
            Assert.Same(reply, blocks.Catalog);
            Assert.Equal(EntityTypes.ItemRef, blocks.Value.Type);
            Assert.True(blocks.GetEntity().PurchaseOptions["0"].Free);
            Assert.Equal("EUR 2.00", sudoku.GetEntity().PurchaseOptions["0"].PriceText);
            Assert.Null(sudoku.NextSibling);
        }

        [Fact]
        public void StaleSessionGivesError416UntilIgnored()
        {
            Catalog20 catalog = Browse(new Catalog10 { UriAddress = m_server.Address + "/catalog/games" }, null);
            CatalogNode games = (CatalogNode)catalog.GetRootNode().FirstChild;
            // The server rejects a session it did not hand out with error key "416".
            catalog.Session = "an earlier run";
            Catalog20 reply = Browse(catalog, games);
            Assert.True(reply.Error.ContainsKey("416"));
            catalog.IgnoreSession = true;
            Assert.Empty(Browse(catalog, games).Error);
        }

        [Fact]
        public void DownloadArrivesWholeUnderTheOwnersName()
        {
            string folder = Folders.GetThemesFolder(m_engine.Settings);
            FileDownload download = new FileDownload(m_server.Address + "/files/themes/AX-500_theme.zip", "", m_engine, m_engine.Settings, folder + "\\");
            download.OnUserRenameFile = delegate(FileDownload sender, ref string fileName)
            {
                // Only the file name changes, and the directory chosen by the download is kept.
                fileName = Path.GetDirectoryName(fileName) + "\\AX-500_renamed.zip";
                return true;
            };
            KeyValuePair<uint, string> result = Download(download);
            Assert.Equal(0u, result.Key);
            Assert.Equal(Path.Combine(folder, "AX-500_renamed.zip"), result.Value);
            Assert.Equal(File.ReadAllBytes(Path.Combine(m_data, "files", "themes", "AX-500_theme.zip")), File.ReadAllBytes(result.Value));
            Assert.Equal(EDownloadStatus.Downloaded, download.DownloadStatus);
        }

        [Fact]
        public void SvgIconIsSavedAsBitmapUnderTheIconCacheName()
        {
            string uri = m_server.Address + "/files/icons/blocks.svg";
            // The cache name is URL-encoded so that the URI and the suffix form a single file
            // name. DontResolveFileName keeps that name as given. The saved file ends in .svg even
            // though conversion makes its content PNG.
            string name = HttpUtility.UrlEncode(uri + "_blocks");
            string folder = Folders.GetIconDownloadsFolder(m_engine.Settings, null);
            FileDownload download = new FileDownload(uri, name, m_engine, m_engine.Settings, folder + "\\");
            download.DontResolveFileName = true;
            download.AllowConversion = true;
            KeyValuePair<uint, string> result = Download(download);
            Assert.Equal(0u, result.Key);
            Assert.Equal(Path.Combine(folder, name + ".svg"), result.Value);
            Assert.Equal("image/png", download.ContentType);
            using (Bitmap bitmap = new Bitmap(result.Value))
            {
                Assert.Equal(32, bitmap.Width);
            }
        }

        [Fact]
        public void CancelledDownloadReportsCancelledAndLeavesNoFile()
        {
            string folder = Folders.GetTempFolder(m_engine.Settings);
            FileDownload download = new FileDownload(m_server.Address + "/files/content/sunset.png", "", m_engine, m_engine.Settings, folder);
            // This cancels at the first progress report, before the file is complete.
            download.AddProgressChangedListener(delegate { download.CancelOperation(); return 0; });
            KeyValuePair<uint, string> result = Download(download);
            Assert.Equal((uint)EDownloadStatus.Cancelled, result.Key);
            Assert.Equal(EDownloadStatus.Cancelled, download.DownloadStatus);
            Assert.Empty(Directory.GetFiles(folder));
        }

        [Fact]
        public void PaidItemsFileIsNeverServed()
        {
            string folder = Folders.GetDownloadsFolder(m_engine.Settings, m_engine.ActiveDevice);
            KeyValuePair<uint, string> result = Download(new FileDownload(m_server.Address + "/files/content/sudoku.jar", "", m_engine, m_engine.Settings, folder));
            // The server refuses the paid item, and the download reports that refusal as a socket
            // error. No partial file may be left in the folder.
            Assert.Equal((uint)DLSTATUS.DLSTATUS_ERROR_SOCKET, result.Key);
            Assert.Empty(Directory.GetFiles(folder));
        }

        [Fact]
        public void UnreachableServerGivesTheErrorsTheUIShows()
        {
            // A freshly found free port has nothing listening, so every request fails to connect.
            string address = "http://127.0.0.1:" + TestFolders.FreePort();
            MainEngine engine = NewEngine(address);
            CommandItem reply = Run(engine, ECommandNumber.NetServerConnect, engine.ActiveDevice, null);
            Assert.NotEqual(AldavoError.Success, reply.ErrorCode);
            Assert.Null(reply.Object);

            ManualResetEvent done = new ManualResetEvent(false);
            uint status = 0;
            // The target is m_home, so Dispose removes anything written there.
            FileDownload download = new FileDownload(address + "/files/content/blocks.jar", "", engine, engine.Settings, m_home);
            download.AddProgressCompletedListener(delegate(object sender, uint s, string fileName) { status = s; done.Set(); });
            Run(engine, ECommandNumber.CMD_DOWNLOAD, download, null);
            Assert.True(done.WaitOne(10000));
            Assert.Equal((uint)EDownloadStatus.InetError, status);
            // Dispose only stops m_engine, so this second engine is stopped here.
            engine.Stop();
        }
    }
}
