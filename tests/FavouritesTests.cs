using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Aldavo.Common.DataTypes.Preminet20;
using Aldavo.Common.Queueing;
using Aldavo.StdUI;
using Aldavo.StdUI.UI.Dialogs;
using Aldavo.StdUI.UI.GenericControls;
using Common;
using Engine.EngineServices.Favorites;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Favourites in the running program: added from a browse row, listed, opened and deleted from the Tools menu.
    /// </summary>
    [Collection("Program")]
    public class FavouritesTests : IDisposable
    {
        private readonly ProgramFixture m_program;

        public FavouritesTests(ProgramFixture program)
        {
            m_program = program;
            m_program.WaitFor(() => ProgramFixture.FindAll<CatalogItem>(m_program.MainForm.CatalogWindow).Count >= 5);
        }

        /// <summary>
        /// Removes the favourites a test added.
        /// </summary>
        public void Dispose()
        {
            List<IFavorite> all = ((Favorites)Send(ECommandNumber.SCGetFavorites, m_program.Controller.ActiveDevice).Object).GetFavorites().Values.ToList();
            Send(ECommandNumber.SCDeleteFromFavorites, all, m_program.Controller.ActiveDevice);
            m_program.WaitFor(() => Tiles().Count == 0);
        }

        /// <summary>
        /// Sends a command to the program's engine and returns it once it has been dispatched.
        /// </summary>
        private CommandItem Send(ECommandNumber number, object argument, object argument2 = null)
        {
            CommandItem item = new CommandItem(number);
            item.Object = argument;
            item.Object2 = argument2;
            return Run(m_program, item);
        }

        /// <summary>
        /// Enqueues the item and returns it once the engine has handled and dispatched it.
        /// </summary>
        internal static CommandItem Run(ProgramFixture program, CommandItem item)
        {
            ManualResetEvent done = new ManualResetEvent(false);
            item.CommandExecutedEvent += delegate { done.Set(); };
            program.Engine.EnqueueCommand(item);
            Assert.True(done.WaitOne(10000));
            return item;
        }

        private List<FavouriteItem> Tiles()
        {
            return m_program.OnUI(() => ProgramFixture.FindAll<FavouriteItem>(m_program.MainForm.FavouritesWindow));
        }

        /// <summary>
        /// Opens the Essentials bundle and returns the browse row of its Games folder.
        /// </summary>
        private BrowseItem GamesRow()
        {
            m_program.OnUI(() =>
            {
                ProgramFixture.FindAll<CatalogItem>(m_program.MainForm.CatalogWindow).First(c => c.itemButton.Text == "Essentials").itemButton.PerformClick();
                return true;
            });
            BrowseItem row = null;
            m_program.WaitFor(() => (row = ProgramFixture.FindAll<BrowseItem>(m_program.MainForm.BrowseWindow)
                .FirstOrDefault(b => ((CatalogNode)b.Tag).Key == "games")) != null);
            return row;
        }

        /// <summary>
        /// Clicks the button with the text in the row, later, on the UI thread (it may open a modal dialog).
        /// </summary>
        private void Click(Control row, string text)
        {
            m_program.MainForm.BeginInvoke(new MethodInvoker(() => ProgramFixture.FindAll<Button>(row).First(b => b.Text == text).PerformClick()));
        }

        [Fact]
        public void AddingFromABrowseRowRefusesATakenNameAndListsTheFavouriteWithItsIcon()
        {
            BrowseItem games = GamesRow();
            Click(games, "Add to favourites");
            m_program.Answer<InputDialog>(DialogResult.OK, d => Assert.Equal("Games", d.EditText));
            m_program.WaitFor(() => Tiles().Count == 1);

            Click(games, "Add to favourites");
            m_program.Answer<InputDialog>(DialogResult.OK);
            m_program.Answer<BaseDialog>(DialogResult.OK, d => Assert.Contains("A favourite named \"Games\" already exists.", ProgramFixture.Texts(d)));
            m_program.Answer<InputDialog>(DialogResult.OK, d => ProgramFixture.FindAll<TextBox>(d)[0].Text = "My games");
            m_program.WaitFor(() => Tiles().Count == 2);

            Assert.Equal(new[] { "Games", "My games" }, m_program.OnUI(() => Tiles().Select(t => t.Label.Text).ToArray()));
            Assert.True(m_program.OnUI(() => Tiles().All(t => t.Picture.Image.Width == 16 && ((IFavorite)t.Tag).Icon != null)));
        }

        [Fact]
        public void AFavouriteTileOpensItsFolder()
        {
            Send(ECommandNumber.SCAddToFavorites, new Favorite { UserTitle = "Play", FolderID = "games" }, m_program.Controller.ActiveDevice);
            m_program.WaitFor(() => Tiles().Count == 1);

            m_program.OnUI(() =>
            {
                FavouriteItem tile = Tiles()[0];
                m_program.MainForm.FavouritesWindow.FavoriteClickEvent(tile.Tag, tile);
                return true;
            });
            m_program.WaitFor(() => ProgramFixture.FindAll<BrowseItem>(m_program.MainForm.BrowseWindow).Any(b => ((CatalogNode)b.Tag).Key == "games.puzzle"));
        }

        [Fact]
        public void ToolsDeleteFavouritesDeletesTheTickedOnesAfterTheConfirmation()
        {
            Send(ECommandNumber.SCAddToFavorites, new Favorite { UserTitle = "One", FolderID = "games" }, m_program.Controller.ActiveDevice);
            Send(ECommandNumber.SCAddToFavorites, new Favorite { UserTitle = "Two", FolderID = "apps" }, m_program.Controller.ActiveDevice);
            m_program.WaitFor(() => Tiles().Count == 2);
            m_program.MainForm.BeginInvoke(new MethodInvoker(() => ProgramFixture.FindAll<MenuStrip>(m_program.MainForm)[0].Items.OfType<ToolStripMenuItem>()
                .SelectMany(m => m.DropDownItems.OfType<ToolStripMenuItem>()).First(m => m.Text == "Delete favourites...").PerformClick()));

            m_program.Answer<DeleteFavorites>(DialogResult.OK, d => ProgramFixture.FindAll<ListView>(d)[0].Items[0].Checked = true);
            m_program.Answer<BaseDialog>(DialogResult.OK, d => Assert.Contains("Delete the selected favourites?", ProgramFixture.Texts(d)));
            m_program.WaitFor(() => Tiles().Count == 1);
            Assert.Equal("Two", m_program.OnUI(() => Tiles()[0].Label.Text));
        }
    }
}
