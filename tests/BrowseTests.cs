using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Web;
using System.Windows.Forms;
using Aldavo.Common.DataTypes;
using Aldavo.Common.DataTypes.NewContent;
using Aldavo.Common.DataTypes.Preminet20;
using Aldavo.Common.Queueing;
using Aldavo.StdUI;
using Common;
using Engine;
using Engine.EngineServices.Favorites;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Catalogue browsing, item details, icons and the "new" markers in the running program, through BrowsingHandler,
    /// the engine and the content server stand-in.
    /// </summary>
    [Collection("Program")]
    public class BrowseTests
    {
        private readonly ProgramFixture m_program;

        public BrowseTests(ProgramFixture program)
        {
            m_program = program;
            // The program is shared by the "Program" collection, so every test first waits until
            // the catalogue lines are present.
            m_program.WaitFor(() => CatalogLine("Essentials") != null && CatalogLine("On the web") != null);
        }

        #region Helpers
        private MainForm Form
        {
            get { return m_program.MainForm; }
        }

        private CatalogItem CatalogLine(string text)
        {
            // Returns null when no line has that text. The constructor's wait depends on that.
            return ProgramFixture.FindAll<CatalogItem>(Form.CatalogWindow).FirstOrDefault(line => line.itemButton.Text == text);
        }

        private List<BrowseItem> Lines()
        {
            return ProgramFixture.FindAll<BrowseItem>(Form.BrowseWindow);
        }

        private BrowseItem Line(string key)
        {
            // Assumes every browse line's Tag is a CatalogNode. Any other Tag makes the cast
            // throw.
            return Lines().FirstOrDefault(line => ((CatalogNode)line.Tag).Key == key);
        }

        /// <summary>
        /// Waits until the browse pane lists exactly these nodes, and returns its path.
        /// </summary>
        private string WaitForListing(params string[] keys)
        {
            // SetEquals ignores order and duplicates. The wait lasts until the visible pane lists
            // exactly these keys, no more and no fewer.
            m_program.WaitFor(() => Form.BrowseWindow.Visible && new HashSet<string>(Lines().Select(line => ((CatalogNode)line.Tag).Key)).SetEquals(keys));
            // The path is the LinkLabel texts in control order, joined by single spaces.
            return m_program.OnUI(() => string.Join(" ", ProgramFixture.FindAll<LinkLabel>(Form.BrowseWindow).Select(part => part.Text)));
        }

        /// <summary>
        /// Clicks the control as the user does (its Click event).
        /// </summary>
        private void Click(Control control)
        {
            // Raises Click through the protected OnClick on the UI thread. Labels have no
            // PerformClick.
            m_program.OnUI(() => typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(control, new object[] { EventArgs.Empty }));
        }

        private T Find<T>(Control root, string text) where T : Control
        {
            // Hidden controls with the same text are skipped. First throws when no visible one
            // matches.
            return m_program.OnUI(() => ProgramFixture.FindAll<T>(root).First(control => control.Text == text && control.Visible));
        }

        private Bitmap IconOf(ContentLine line)
        {
            // The icon box is told apart by its 48-pixel width. Single throws if none or several
            // match.
            return (Bitmap)ProgramFixture.FindAll<PictureBox>(line).Single(box => box.Width == 48).Image;
        }

        /// <summary>
        /// Opens a folder by a favourite on it (the favourites pane's click).
        /// </summary>
        private void OpenFavourite(string folderKey)
        {
            // Only FolderID is set, and the sender is null. That is enough for the pane to open
            // the folder.
            m_program.OnUI(() => Form.FavouritesWindow.FavoriteClickEvent(new Favorite { FolderID = folderKey }, null));
        }

        private void CloseBrowsePane()
        {
            m_program.OnUI(() => Form.BrowseWindow.EventClickTitleNavi(null, null));
        }
        #endregion

        [Fact]
        public void BundleFolderAndItemOpenWithTheirPathDetailsAndIconsAndBackLeadsToTheTop()
        {
            // Counted before browsing, so the later check shows that the replies added no
            // catalogue line.
            int catalogLines = m_program.OnUI(() => ProgramFixture.FindAll<CatalogItem>(Form.CatalogWindow).Count);
            m_program.OnUI(() => { CatalogLine("Essentials").itemButton.PerformClick(); return 0; });
            Assert.Equal("Essentials", WaitForListing("games", "apps"));
            Click(Find<AldavoButton>(m_program.OnUI(() => Line("games")), "Open"));
            Assert.Equal("Essentials > Games", WaitForListing("games.puzzle", "games.action"));
            Click(Find<AldavoButton>(m_program.OnUI(() => Line("games.puzzle")), "Open"));
            Assert.Equal("Essentials > Games > Puzzle", WaitForListing("games.puzzle.blocks", "games.puzzle.sudoku"));
            // The replies were merged into the trees: no catalogue line was added for them.
            Assert.Equal(catalogLines, m_program.OnUI(() => ProgramFixture.FindAll<CatalogItem>(Form.CatalogWindow).Count));
            // Blocks' SVG icon is downloaded and converted, Sudoku's inline SVG rasterised: both replace the placeholder.
            Bitmap placeholder = m_program.OnUI(() => SkinLoader.GetBitmap("CatalogsNotSupportedFileFormatIcon"));
            // A reference comparison. It relies on SkinLoader returning the same placeholder
            // instance every time, which the icon test asserts with Assert.Same.
            m_program.WaitFor(() => IconOf(Line("games.puzzle.blocks")) != placeholder && IconOf(Line("games.puzzle.sudoku")) != placeholder);
            // The rasterised SVG is 64 wide even though its box is 48 wide.
            Assert.Equal(64, m_program.OnUI(() => IconOf(Line("games.puzzle.sudoku")).Width));

            Click(Find<Label>(m_program.OnUI(() => Line("games.puzzle.sudoku")), "Sudoku"));
            ContentDetailsWindow details = Form.DetailsWindowCatalogs;
            // Opening the details hides the browse pane.
            m_program.WaitFor(() => details.Visible && !Form.BrowseWindow.Visible);
            List<string> texts = m_program.OnUI(() => ProgramFixture.FindAll<Control>(details).Where(c => c.Visible).Select(c => c.Text).ToList());
            Assert.Contains("Sudoku", texts);
            Assert.Contains("Content type: Game", texts);
            Assert.Contains("Version: 2.0", texts);
            Assert.Contains("Nine by nine number puzzles.", texts);
            Assert.Contains("EUR 2.00", texts);
            Assert.Contains("Preview", texts);
            Assert.Contains("Buy", texts);
            Assert.DoesNotContain("Download", texts);
            Assert.False(Find<AldavoButton>(details, "Preview").Bounds.IntersectsWith(Find<AldavoButton>(details, "Buy").Bounds));
            // With the bottom panel open the pane gets shorter and Buy moves up beside the price panel, clear of it.
            m_program.OnUI(() => { Form.expandMainSplitContainer(); return 0; });
            // The price label's parent is the price panel. Buy must stay clear of that whole
            // panel, not just the label.
            Assert.False(Find<AldavoButton>(details, "Buy").Bounds.IntersectsWith(Find<Control>(details, "EUR 2.00").Parent.Bounds));

            // Back from the details returns to the listing it came from. Each Back after that goes
            // up one level, and Back at the top hides the pane.
            Click(Find<Label>(details, "Back"));
            Assert.Equal("Essentials > Games > Puzzle", WaitForListing("games.puzzle.blocks", "games.puzzle.sudoku"));
            Click(Find<Label>(Form.BrowseWindow, "Back"));
            Assert.Equal("Essentials > Games", WaitForListing("games.puzzle", "games.action"));
            Click(Find<Label>(Form.BrowseWindow, "Back"));
            Assert.Equal("Essentials", WaitForListing("games", "apps"));
            Click(Find<Label>(Form.BrowseWindow, "Back"));
            m_program.WaitFor(() => !Form.BrowseWindow.Visible);
        }

        [Fact]
        public void PaidItemDetailsOfferEachPriceOptionAndFreeItemsDownload()
        {
            // A favourite opens the folder directly, without going through the catalogue lines.
            OpenFavourite("games.action");
            WaitForListing("games.action.racer", "games.action.more");
            Click(Find<Label>(m_program.OnUI(() => Line("games.action.racer")), "Racer"));
            m_program.WaitFor(() => Form.DetailsWindowCatalogs.Visible);
            List<string> prices = m_program.OnUI(() => ProgramFixture.FindAll<AldavoRadioButton>(Form.DetailsWindowCatalogs).Select(c => c.Text).ToList());
            // Sorted, because only the set of price options is checked, not their order.
            Assert.Equal(new[] { "EUR 1.00 a week", "EUR 3.00" }, prices.OrderBy(price => price));
            Assert.Equal("Buy", Find<AldavoButton>(Form.DetailsWindowCatalogs, "Buy").Text);

            OpenFavourite("media.images");
            WaitForListing("media.images.sunset", "media.images.forest");
            Click(Find<Label>(m_program.OnUI(() => Line("media.images.sunset")), "Sunset"));
            m_program.WaitFor(() => Form.DetailsWindowCatalogs.Visible);
            Assert.NotNull(Find<AldavoButton>(Form.DetailsWindowCatalogs, "Download"));
            // A free item gets a Download button and no price options.
            Assert.Empty(m_program.OnUI(() => ProgramFixture.FindAll<AldavoRadioButton>(Form.DetailsWindowCatalogs)));
            CloseBrowsePane();
        }

        [Fact]
        public void WallpaperPreviewShowsInThePhoneFrameOfTheActiveModel()
        {
            // The preview frame comes from this device zip, so the test waits until it has been
            // fetched.
            m_program.WaitFor(() => File.Exists(Path.Combine(Folders.GetDevicesFolder(), "AX-500_device.zip")));
            OpenFavourite("media.images");
            WaitForListing("media.images.sunset", "media.images.forest");
            Click(Find<AldavoButton>(m_program.OnUI(() => Line("media.images.forest")), "Preview"));
            PreviewForm preview = Form.PreviewDlg;
            m_program.WaitFor(() => preview.Visible);
            // The frame and screen of the AX-500's device picture zip (preview.png 240x400, screen at 32,80 176x208).
            Assert.Equal(new Size(240, 400), m_program.OnUI(() => preview.DevicePreviewPanel.BackgroundImage.Size));
            // The content panel is placed exactly on the screen rectangle of the device picture.
            Assert.Equal(new Rectangle(32, 80, 176, 208), m_program.OnUI(() => preview.ContentPreviewPanel.Bounds));
            Assert.NotNull(m_program.OnUI(() => preview.ContentPreviewPanel.BackgroundImage));
            Assert.NotNull(Find<AldavoButton>(preview, "Buy"));
            m_program.OnUI(() => { preview.Close(); return 0; });
            m_program.WaitFor(() => !preview.Visible);

            // Other previews open with the program the system has for them.
            OpenFavourite("media.sounds");
            WaitForListing("media.sounds.bells", "media.sounds.chime");
            // Opened returns the path of the file the program handed to the system. Its bytes must
            // equal the served preview.
            string opened = m_program.Opened(() => Click(Find<AldavoButton>(m_program.OnUI(() => Line("media.sounds.bells")), "Preview")));
            Assert.Equal(File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "files", "previews", "bells.mid")), File.ReadAllBytes(opened));
            CloseBrowsePane();
        }

        [Fact]
        public void AFolderIsFoundByItsKeyInEveryCatalogueAndAnUnknownKeyOpensNothing()
        {
            OpenFavourite("media.sounds");
            Assert.Equal("Media > Ringtones", WaitForListing("media.sounds.bells", "media.sounds.chime"));
            OpenFavourite("extras.pc");
            Assert.Equal("Extras > PC software", WaitForListing("extras.pc.backup", "extras.pc.photo"));
            // An unknown key opens nothing, so the previous listing and path stay.
            OpenFavourite("games.nothing");
            Assert.Equal("Extras > PC software", WaitForListing("extras.pc.backup", "extras.pc.photo"));
            CloseBrowsePane();
        }

        [Fact]
        public void StaleSessionError416IsRetriedWithoutTheSessionAndMerged()
        {
            OpenFavourite("media.videos");
            WaitForListing("media.videos.waves", "media.videos.city");
            // The parent of an item's node is the folder that was listed.
            CatalogNode folder = m_program.OnUI(() => (CatalogNode)((CatalogNode)Line("media.videos.waves").Tag).ParentNode);
            CloseBrowsePane();
            Catalog20 stale = folder.Catalog;
            string session = stale.Session;
            m_program.OnUI(() =>
            {
                // A stale session makes the server answer with error 416. The program must then
                // retry without the session and merge the reply into the same folder node.
                stale.Session = "stale";
                m_program.Controller.CreateBrowserRequest(ETicketTarget.CatalogWindowHidden, folder, stale);
                return 0;
            });
            // The retry replaces folder.Catalog with a new object.
            m_program.WaitFor(() => folder.Catalog != stale);
            Assert.True(stale.IgnoreSession);
            Assert.Empty(folder.Catalog.Error);
            Assert.Equal("Videos", folder.GetEntity().Name);
            // Restored because later tests in the collection share this catalogue.
            stale.Session = session;
            stale.IgnoreSession = false;
        }

        [Fact]
        public void LinesShownAreNewUntilSavedOnClosingForTheActivePhone()
        {
            // The "new" marker is the visible picture box at (26, 2) in a catalogue line.
            Func<CatalogItem, bool> marked = line => ProgramFixture.FindAll<PictureBox>(line).Any(box => box.Location == new Point(26, 2) && box.Visible);
            Assert.True(m_program.OnUI(() => marked(CatalogLine("Essentials")) && marked(CatalogLine("Wallpapers"))));
            IDevice phone = m_program.Controller.ActiveDevice;
            string file = Path.Combine(Folders.GetDeviceFolder(phone), "NewContent.txt");
            // Closing the program saves the seen lines as "parent<TAB>key" lines in the active
            // phone's NewContent.txt. The top level uses "_#r00t#_" as its parent.
            m_program.Engine.Report(new CommandItem(ECommandNumber.SCApplicationClosing));
            m_program.WaitFor(() => File.Exists(file) && File.ReadAllLines(file).Contains("_#r00t#_\tessentials"));
            Assert.Contains("media\tmedia.images", File.ReadAllLines(file));
            // A fresh cache reads the saved file. Lines already shown are no longer new, and keys
            // never shown stay new.
            NewContentCache nextRun = new NewContentCache();
            nextRun.SetDevice(phone);
            Assert.False(nextRun.IsNew("_#r00t#_", "essentials"));
            Assert.True(nextRun.IsNew("_#r00t#_", "unseen"));
        }

        [Fact]
        public void IconsAreCachedUnderTheirAddressAndIdAndSvgIsRasterised()
        {
            IconManager icons = m_program.Controller.IconManager;
            string uri = m_program.Server.Address + "/files/icons/notes.png";
            DataEntity entity = new DataEntity { Icon = new Aldavo.Common.DataTypes.Preminet20.Icon { Id = "notes-test", Uri = uri } };
            // The cache file name is the URL-encoded "address_id" plus ".png". The same string
            // comes back as the icon id.
            string file = Path.Combine(Folders.GetIconDownloadsFolder(null, null), HttpUtility.UrlEncode(uri + "_notes-test") + ".png");
            // Deleted so that the first resolve has to download.
            File.Delete(file);
            Bitmap placeholder = m_program.OnUI(() => SkinLoader.GetBitmap("CatalogsNotSupportedFileFormatIcon"));
            Bitmap arrived = null;
            string id = "";
            // A missing icon gives the placeholder at once, and the callback later receives the
            // downloaded bitmap.
            Bitmap first = m_program.OnUI(() => icons.ResolveIcon(entity, null, ref id, delegate(Bitmap bitmap) { arrived = bitmap; }));
            Assert.Same(placeholder, first);
            Assert.Equal(HttpUtility.UrlEncode(uri + "_notes-test"), id);
            m_program.WaitFor(() => arrived != null);
            Assert.True(File.Exists(file));
            string cachedId = "";
            // Now served from the cache file, so the real bitmap is returned directly with the
            // same id.
            Bitmap cached = m_program.OnUI(() => icons.ResolveIcon(entity, null, ref cachedId, delegate { }));
            Assert.NotSame(placeholder, cached);
            Assert.Equal(arrived.Size, cached.Size);
            Assert.Equal(id, cachedId);

            Bitmap rasterised = null;
            string svg = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(
                "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"8\" height=\"8\"><rect width=\"8\" height=\"8\" fill=\"#f00\"/></svg>"));
            // An embedded SVG also returns the placeholder first. The callback then receives the
            // bitmap rasterised at 64x64, although the drawing declares 8x8, so its centre pixel
            // is red.
            Assert.Same(placeholder, m_program.OnUI(() => icons.ResolveEmbeddedIcon(svg, "svg-test", "", delegate(Bitmap bitmap) { rasterised = bitmap; })));
            m_program.WaitFor(() => rasterised != null);
            Assert.Equal(new Size(64, 64), rasterised.Size);
            Assert.Equal(Color.FromArgb(255, 0, 0).ToArgb(), rasterised.GetPixel(32, 32).ToArgb());
        }
    }

    /// <summary>
    /// What the engine reports for the "new" markers: the phone made active, and the closing before the shutdown's reply.
    /// </summary>
    public class NewContentReportTests : IDisposable
    {
        /// <summary>
        /// Each test gets its own home folder and engine, apart from the shared program.
        /// </summary>
        private readonly string m_home = TestFolders.NewHome();
        private readonly List<CommandItem> m_items = new List<CommandItem>();
        private readonly MainEngine m_engine;

        public NewContentReportTests()
        {
            TestFolders.CopyPhones(m_home);
            m_engine = new MainEngine(new Settings(m_home));
            m_engine.EngineDispatcher.EngineEvent.AddListener(delegate(CommandItem item, IEngine e, ISettings s)
            {
                // PulseAll wakes WaitFor as soon as a command is dispatched.
                lock (m_items) { m_items.Add(item); Monitor.PulseAll(m_items); }
            });
            m_engine.Start();
        }

        public void Dispose()
        {
            m_engine.Stop();
            Environment.SetEnvironmentVariable(PhoneConnectivity.Connectivity.FolderVariable, null);
            Directory.Delete(m_home, true);
        }

        private int WaitFor(ECommandNumber number)
        {
            lock (m_items)
            {
                // Gives up after 10 seconds. Monitor.Wait releases the lock and checks again at
                // least every 200 ms.
                DateTime end = DateTime.Now.AddSeconds(10);
                while (!m_items.Any(item => item.CommandNumber == number))
                {
                    Assert.True(DateTime.Now < end, number + " not dispatched");
                    Monitor.Wait(m_items, 200);
                }
                // Index of the first dispatch of that command, so tests can compare the order of
                // dispatches.
                return m_items.FindIndex(item => item.CommandNumber == number);
            }
        }

        private void Send(ECommandNumber number, object argument)
        {
            CommandItem item = new CommandItem(number);
            item.Object = argument;
            m_engine.EnqueueCommand(item);
        }

        [Fact]
        public void ActivationReportsThePhoneToPopulate()
        {
            Send(ECommandNumber.CMD_DETECT_DEVICES, null);
            // Picks the phone by its serial number from the detection result.
            IDevice phone = ((List<IDevice>)m_items[WaitFor(ECommandNumber.GetDevices)].Object).First(d => d.SerialNumber == "356000000000202");
            Send(ECommandNumber.SetActiveDevice, phone);
            CommandItem populate = m_items[WaitFor(ECommandNumber.SCStartDevicesPopulate)];
            Assert.Equal("356000000000202", ((IDevice)populate.Object).SerialNumber);
            // The active phone is reported before the populate starts.
            Assert.True(WaitFor(ECommandNumber.SetActiveDevice) < m_items.IndexOf(populate));
        }
    }
}
