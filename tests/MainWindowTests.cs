using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using Aldavo.Common.DataTypes;
using Aldavo.Common.Queueing;
using Aldavo.StdUI;
using Aldavo.StdUI.UI.Dialogs;
using Aldavo.StdUI.UI.GenericControls;
using Common;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The main window's jobs in the running program: panes, settings, about, exit, the device menu, refresh,
    /// the wizard, theme and picture, the PC client update and the message panels. Each test leaves the
    /// Work phone (AX-500) active and online, as the program starts.
    /// </summary>
    [Collection("Program")]
    public class MainWindowTests
    {
        /// <summary>
        /// Static because the engine is shared by every test instance; the listener is attached
        /// only once, so commands are recorded once each.
        /// </summary>
        private static readonly List<CommandItem> s_items = new List<CommandItem>();
        private static bool s_listening;
        private readonly ProgramFixture m_program;

        public MainWindowTests(ProgramFixture program)
        {
            m_program = program;
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", program.Home);
            if (!s_listening)
            {
                s_listening = true;
                program.Engine.EngineDispatcher.EngineEvent.AddListener(delegate(CommandItem item, IEngine e, ISettings s)
                {
                    lock (s_items) { s_items.Add(item); }
                });
            }
            // Waiting before clearing drops the commands of the previous test's reconnection.
            WaitOnline("Work phone");
            lock (s_items) { s_items.Clear(); }
        }

        #region Helpers
        private MainForm Window
        {
            get { return m_program.MainForm; }
        }

        private void Menu(string menu, string item)
        {
            // Menus and their items are found by control name, not by displayed text.
            m_program.OnUI(() => { ((ToolStripMenuItem)Window.MainMenuStrip.Items[menu]).DropDownItems[item].PerformClick(); return true; });
        }

        /// <summary>
        /// Runs the action, which opens a modal dialog, and returns the dialog once it shows.
        /// </summary>
        private T Open<T>(Action open) where T : Form
        {
            // BeginInvoke, not Invoke: ShowDialog would block the call until the dialog closed.
            Window.BeginInvoke(open);
            T dialog = null;
            // The assignment inside the condition keeps the dialog found when the wait ends.
            m_program.WaitFor(() => (dialog = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible)) != null);
            return dialog;
        }

        private T OpenFromMenu<T>(string menu, string item) where T : Form
        {
            return Open<T>(() => ((ToolStripMenuItem)Window.MainMenuStrip.Items[menu]).DropDownItems[item].PerformClick());
        }

        private void Press(Form dialog, DialogResult result)
        {
            m_program.OnUI(() => { ProgramFixture.FindAll<Button>(dialog).First(b => b.DialogResult == result).PerformClick(); return true; });
            // The dialog is only hidden once the button's result is handled, so the wait keeps the
            // next step from racing it.
            m_program.WaitFor(() => !dialog.Visible);
        }

        private bool Shows(Control root, string text)
        {
            return ProgramFixture.FindAll<Control>(root).Any(c => c.Visible && c.Text == text);
        }

        /// <summary>
        /// Waits until the phone named is active and online with its catalogues and no panel over them.
        /// </summary>
        private void WaitOnline(string phone)
        {
            // ShowError false means no error panel covers the catalogue.
            m_program.WaitFor(() => Window.phoneCombo.Text == phone && m_program.Controller.ActiveDevice.IsConnected
                && !Window.ShowError && Window.CatalogWindow.Visible
                && ProgramFixture.FindAll<CatalogItem>(Window.CatalogWindow).Count >= 4);
        }

        private List<CommandItem> Items(Func<CommandItem, bool> match)
        {
            lock (s_items) { return s_items.Where(match).ToList(); }
        }

        /// <summary>
        /// Refreshes and waits until the phone's configuration has been answered and the catalogues it names.
        /// </summary>
        private void Refresh()
        {
            // Counted before the refresh, so the wait needs a new answer; no pending catalogue
            // requests means the named catalogues have also arrived.
            int answered = Items(i => i.CommandNumber == ECommandNumber.GetAllowedEvents).Count;
            Menu("toolsToolStripMenuItem", "refreshContentToolStripMenuItem");
            m_program.WaitFor(() => Items(i => i.CommandNumber == ECommandNumber.GetAllowedEvents).Count > answered
                && !m_program.Controller.PendingCatalogRequests());
        }

        private string PhoneFile(string model, string name)
        {
            return Path.Combine(m_program.Home, "Phones", model, name);
        }

        private void Plug(string model, bool connected)
        {
            TestFolders.Plug(Path.Combine(m_program.Home, "Phones"), model, connected);
        }

        private void ChoosePhone(string name)
        {
            // ChangePhone takes the phone's index in the combo box.
            m_program.OnUI(() => { m_program.Controller.PhoneHandler.ChangePhone(Window.phoneCombo.Items.IndexOf(name)); return true; });
        }
        #endregion

        [Fact]
        public void ViewMenuAndSideButtonsSwitchPanesAndThePortalPagesComeFromTheServer()
        {
            TabControl tabs = (TabControl)Window.Controls.Find("tabControl", true)[0];
            string[] items = { "myNokiaToolStripMenuItem", "myDownloadsToolStripMenuItem", "guidesManualsToolStripMenuItem", "homeToolStripMenuItem" };
            for (int i = 0; i < items.Length; i++)
            {
                Menu("viewToolStripMenuItem", items[i]);
                // The View items are taken in reverse order of the tabs, so they select tabs 3, 2,
                // 1 and 0.
                Assert.Equal(3 - i, m_program.OnUI(() => tabs.SelectedIndex));
            }
            foreach (string button in new[] { "My account", "Home" })
            {
                m_program.OnUI(() => { ProgramFixture.FindAll<Button>(Window).First(b => b.Text == button).PerformClick(); return true; });
            }
            // "Home" is pressed last and selects tab 0.
            Assert.Equal(0, m_program.OnUI(() => tabs.SelectedIndex));

            // Mono's WebBrowser shows nothing: the pages the panes are given are those of the settings, on the server.
            using (WebClient client = new WebClient())
            {
                // Fetched over HTTP because the browser control shows nothing.
                Assert.Contains("My account", client.DownloadString(Singletons.SettingsObj.MyNokia));
                Assert.Contains("Welcome", client.DownloadString(Singletons.SettingsObj.MyNokiaMiniview));
            }
        }

        [Fact]
        public void SettingsDialogWritesProxyAndDirectCopyKeptForTheNextRun()
        {
            // The first round also checks that the spaces around the proxy are trimmed when saved.
            foreach (string proxy in new[] { " http://127.0.0.1:3128 ", "" })
            {
                SettingsDialog dialog = OpenFromMenu<SettingsDialog>("toolsToolStripMenuItem", "settingsToolStripMenuItem");
                m_program.OnUI(() =>
                {
                    ProgramFixture.FindAll<TextBox>(dialog).Single().Text = proxy;
                    CheckBox copy = ProgramFixture.FindAll<CheckBox>(dialog).Single();
                    // Toggled each round: from the starting value it is set in the first round and
                    // cleared in the second, as the assertion below expects.
                    copy.Checked = !copy.Checked;
                    return true;
                });
                Press(dialog, DialogResult.OK);
                m_program.WaitFor(() => Items(i => i.CommandNumber == ECommandNumber.ExecWriteSettings).Count > 0);
                // Cleared so the next round waits for a write of its own.
                lock (s_items) { s_items.Clear(); }
                // Read from the executing folder, as the next run would.
                Settings next = new Settings(Folders.GetExecutingFolder());
                Assert.Equal(proxy.Trim(), next.ProxyAddress);
                Assert.Equal(proxy.Length > 0, next.DirectCopy);
            }
        }

        [Fact]
        public void AboutShowsTheRunningVersionAndExitAsksFirst()
        {
            AboutDialog about = OpenFromMenu<AboutDialog>("helpToolStripMenuItem", "aboutNokiaDownloadToolStripMenuItem");
            // The version is shown with all four parts.
            m_program.WaitFor(() => Shows(about, Singletons.SettingsObj.RunningVersion.ToString(4)) && Shows(about, Window.Text));
            m_program.OnUI(() => { about.Close(); return true; });

            BaseDialog exit = OpenFromMenu<BaseDialog>("fileToolStripMenuItem", "exitToolStripMenuItem");
            m_program.WaitFor(() => Shows(exit, "Exit the program?"));
            Press(exit, DialogResult.Cancel);
            // Cancel keeps the window open and sends no shutdown.
            Assert.True(m_program.OnUI(() => Window.Visible && Window.SoftKill));
            Assert.Empty(Items(i => i.CommandNumber == ECommandNumber.CMD_MAIN_SHUTDOWN));
        }

        [Fact]
        public void RenameTheActivePhone()
        {
            // Renamed and then back, so later tests still find "Work phone".
            foreach (string name in new[] { "Office phone", "Work phone" })
            {
                RenameDeviceDialog dialog = OpenFromMenu<RenameDeviceDialog>("toolsToolStripMenuItem", "renameDeviceToolStripMenuItem");
                m_program.OnUI(() => ProgramFixture.FindAll<TextBox>(dialog).Single().Text = name);
                Press(dialog, DialogResult.OK);
                m_program.WaitFor(() => Window.phoneCombo.Text == name && m_program.Controller.ActiveDevice.FriendlyName == name);
            }
        }

        [Fact]
        public void DeleteAPhoneNotPluggedInButNotOnePluggedIn()
        {
            DeletePhone choose = OpenFromMenu<DeletePhone>("toolsToolStripMenuItem", "deleteDeviceToolStripMenuItem");
            m_program.OnUI(() => ProgramFixture.FindAll<ComboBox>(choose).Single().SelectedItem = "Work phone");
            BaseDialog refused = Open<BaseDialog>(() => ProgramFixture.FindAll<Button>(choose).First(b => b.DialogResult == DialogResult.OK).PerformClick());
            m_program.WaitFor(() => Shows(refused, "A connected phone cannot be removed."));
            Press(refused, DialogResult.OK);

            // Only a phone that is not plugged in can be removed.
            Plug("BX-200", false);
            m_program.WaitFor(() => Items(i => i.CommandNumber == ECommandNumber.PhoneDisconnected).Count > 0);
            choose = OpenFromMenu<DeletePhone>("toolsToolStripMenuItem", "deleteDeviceToolStripMenuItem");
            m_program.OnUI(() => ProgramFixture.FindAll<ComboBox>(choose).Single().SelectedItem = "Home phone");
            BaseDialog confirm = Open<BaseDialog>(() => ProgramFixture.FindAll<Button>(choose).First(b => b.DialogResult == DialogResult.OK).PerformClick());
            m_program.WaitFor(() => Shows(confirm, "Remove the phone \"Home phone\" from the list of phones?"));
            Press(confirm, DialogResult.OK);
            m_program.WaitFor(() => !Window.phoneCombo.Items.Contains("Home phone"));

            // Plugged in again, it is known again and becomes the active phone: back to the Work phone.
            Plug("BX-200", true);
            WaitOnline("Home phone");
            ChoosePhone("Work phone");
            WaitOnline("Work phone");
        }

        [Fact]
        public void AddPhoneStartsTheWizardBesideTheProgram()
        {
            Menu("toolsToolStripMenuItem", "addNewDeviceToolStripMenuItem");
            Process wizard = Singletons.SettingsObj.GCWProcess;
            Assert.EndsWith("GCWizard.exe", wizard.StartInfo.FileName);
            Assert.False(wizard.HasExited);
            // The user closes it; the program learns it only at the next start, which starts a new one.
            wizard.CloseMainWindow();
            // The wizard's exit is checked through /proc by process id, which exists on Linux
            // only.
            m_program.WaitFor(() => !Directory.Exists("/proc/" + wizard.Id));
            Window.BeginInvoke(new Action(() => ((ToolStripMenuItem)Window.MainMenuStrip.Items["toolsToolStripMenuItem"]).DropDownItems["addNewDeviceToolStripMenuItem"].PerformClick()));
            // Another Process object appears only when a new wizard is started.
            m_program.WaitFor(() => Singletons.SettingsObj.GCWProcess != wizard);
            Assert.False(Singletons.SettingsObj.GCWProcess.HasExited);
            Singletons.SettingsObj.GCWProcess.CloseMainWindow();
            Assert.True(Singletons.SettingsObj.GCWProcess.WaitForExit(10000));
        }

        [Fact]
        public void RefreshContentAsksForTheManagerUpdateAndThePhonesAgain()
        {
            Refresh();
            m_program.WaitFor(() => Items(i => i.CommandNumber == ECommandNumber.NetServerConnect).Count > 0);
            // The list was cleared in the constructor, so this counts only this refresh's request.
            Assert.Single(Items(i => i.CommandNumber == ECommandNumber.ECmdUpdateManager));
            Assert.Contains(Items(i => i.CommandNumber == ECommandNumber.SetActiveDevice), i => ((IDevice)i.Object).FriendlyName == "Work phone");
            WaitOnline("Work phone");
        }

        [Fact]
        public void TheWorkPhoneModelsThemeAndPictureAreShown()
        {
            // The colour and picture size are those of the model files whose presence is checked
            // below.
            m_program.WaitFor(() => SkinLoader.GetColor("COLOR1000") == Color.FromArgb(20, 40, 80) && Window.PhoneImage.Size == new Size(90, 180));
            Assert.True(File.Exists(Path.Combine(Folders.GetThemesFolder(Singletons.SettingsObj), "AX-500_theme.zip")));
            Assert.True(File.Exists(Path.Combine(Folders.GetDevicesFolder(), "AX-500_device.zip")));
        }

        [Fact]
        public void AnotherPhoneIsChosenAndItsNewerPcClientOffered()
        {
            ChoosePhone("Home phone");
            WaitOnline("Home phone");
            m_program.WaitFor(() => Items(IsUpdateOffer).Count > 0);
            // Only the Home phone's configuration offers a newer PC client.
            NotificationMessage offer = (NotificationMessage)Items(IsUpdateOffer).Single().Object;
            Assert.Equal("A software update is available.", offer.Description);

            // The notification's button starts the download; once done the user is asked to install it.
            m_program.Engine.EnqueueCommand(offer.CommandItem);
            // The notification's command is queued as its button would queue it; Cancel declines
            // the install question.
            m_program.Answer<BaseDialog>(DialogResult.Cancel, d => Assert.Contains("Install it now?", ProgramFixture.Texts(d)));
            m_program.WaitFor(() => Items(IsInstallOffer).Count > 0);
            NotificationMessage install = (NotificationMessage)Items(IsInstallOffer).Single().Object;
            Assert.Equal("The software update has been downloaded. Install it now?", install.Description);
            Assert.StartsWith("Stand-in installer", File.ReadAllText(((ProcessStartInfo)install.CommandItem.Object).FileName));
            // The install command carries a ForceKill command as Object2.
            Assert.Equal(ECommandNumber.ForceKill, ((CommandItem)install.CommandItem.Object2).CommandNumber);

            // The Work phone's configuration offers the running version: no offer.
            lock (s_items) { s_items.Clear(); }
            // Cleared so only this switch's commands are checked.
            ChoosePhone("Work phone");
            WaitOnline("Work phone");
            Assert.Empty(Items(IsUpdateOffer));
        }

        private static bool IsUpdateOffer(CommandItem item)
        {
            NotificationMessage message = item.Object as NotificationMessage;
            return message != null && message.CommandItem != null && message.CommandItem.Object is FileDownload;
        }

        private static bool IsInstallOffer(CommandItem item)
        {
            NotificationMessage message = item.Object as NotificationMessage;
            return message != null && message.CommandItem != null && message.CommandItem.CommandNumber == ECommandNumber.StartMsiSyncProcess;
        }

        [Fact]
        public void PanelsForAPhoneWithoutClientNoServerConfigurationAndAPhoneUnplugged()
        {
            string applications = PhoneFile("AX-500", "applications.xml");
            string withClient = File.ReadAllText(applications);
            // With this value changed in the phone's applications file, the refresh reports the
            // phone not supported.
            TestFolders.Rewrite(applications, withClient.Replace("0x20007803", "0x20000000"));
            Refresh();
            m_program.WaitFor(() => Window.ShowError && Shows(Window, "Phone not supported"));
            LinkLabel link = m_program.OnUI(() => ProgramFixture.FindAll<LinkLabel>(Window).Single(l => l.Visible && l.Text.Contains("/compatibility")));
            Assert.Equal("http://127.0.0.1:8642/compatibility", m_program.Opened(() => m_program.OnUI(() => ProgramFixture.ClickLink(link))));
            TestFolders.Rewrite(applications, withClient);
            Refresh();
            WaitOnline("Work phone");

            string configuration = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "configuration", "AX-500.xml");
            // Without its server configuration the phone shows the "No connection" panel.
            File.Move(configuration, configuration + ".away");
            try
            {
                Refresh();
                m_program.WaitFor(() => Window.ShowError && Shows(Window, "No connection"));
            }
            finally
            {
                // Put back in finally, so later tests find the file even when the wait fails.
                File.Move(configuration + ".away", configuration);
            }
            Refresh();
            WaitOnline("Work phone");

            Plug("AX-500", false);
            // The empty action opens nothing; the dialog comes from the unplugging.
            BaseDialog lost = Open<BaseDialog>(() => { });
            m_program.WaitFor(() => Shows(lost, "The connection to the phone was lost."));
            Press(lost, DialogResult.OK);
            Plug("AX-500", true);
            WaitOnline("Work phone");
        }
    }
}

namespace Tests
{
    /// <summary>
    /// The rules the main window's jobs rest on: the shutdown order, the update's version comparison, the
    /// settings file and where a model's theme is kept.
    /// </summary>
    public class MainWindowRuleTests : IDisposable
    {
        private readonly string m_home = TestFolders.NewHome();

        public void Dispose()
        {
            Directory.Delete(m_home, true);
        }

        [Fact]
        public void ShutdownAndForceKillTellTheApplicationIsClosingBeforeTheShutdownReply()
        {
            Engine.MainEngine engine = new Engine.MainEngine(new Settings(m_home));
            List<ECommandNumber> seen = new List<ECommandNumber>();
            engine.EngineDispatcher.UIEvent.AddListener(delegate(CommandItem item, IEngine e, ISettings s)
            {
                lock (seen) { seen.Add(item.CommandNumber); }
            });
            engine.Start();
            engine.EnqueueCommand(new CommandItem(ECommandNumber.CMD_MAIN_SHUTDOWN));
            engine.EnqueueCommand(new CommandItem(ECommandNumber.ForceKill));
            // Waits up to 100 × 50 ms = 5 seconds for the six expected items.
            for (int wait = 0; wait < 100 && seen.Count < 6; wait++)
            {
                System.Threading.Thread.Sleep(50);
            }
            engine.Stop();
            // CMD_INIT_ENGINE comes from Start; each shutdown command announces the closing before
            // its own reply.
            Assert.Equal(new List<ECommandNumber> { ECommandNumber.CMD_INIT_ENGINE, ECommandNumber.SCApplicationClosing, ECommandNumber.CMD_MAIN_SHUTDOWN,
                ECommandNumber.ForceKill, ECommandNumber.SCApplicationClosing, ECommandNumber.CMD_MAIN_SHUTDOWN }, seen);
        }

        [Fact]
        public void OnlyAnOfferedVersionNewerThanTheRunningOneIsAnUpdate()
        {
            System.Reflection.MethodInfo requiresUpdate = typeof(PhoneHandler).GetMethod("requiresUpdate",
                System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            Version running = new Version(1, 2, 0, 0);
            // The handler is made without running a constructor, so requiresUpdate must use only
            // its arguments.
            Func<string, bool> offered = version => (bool)requiresUpdate.Invoke(System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(PhoneHandler)), new object[]
            {
                new Aldavo.Common.DataTypes.Configuration10.Action { UpdateDetails = new Aldavo.Common.DataTypes.Configuration10.UpdateDetails { Version = version } },
                running
            });
            Assert.Equal(new[] { true, true, true, false, false, false },
                new[] { "1.10", "1.2.0.1", "", "1.2.0.0", "1.2", "1.1.9.9" }.Select(offered));
        }

        [Fact]
        public void SettingsSavedAreReadBackOnTheNextRun()
        {
            File.WriteAllText(Path.Combine(m_home, Settings.FileName), "<Settings><ServerAddress>http://127.0.0.1:1</ServerAddress>"
                + "<MyNokia>{server}/files/web/portal.html</MyNokia></Settings>");
            foreach (string proxy in new[] { "http://127.0.0.1:3128", "" })
            {
                Settings settings = new Settings(m_home);
                settings.ProxyAddress = proxy;
                settings.DirectCopy = proxy.Length > 0;
                settings.Save();
                Settings next = new Settings(m_home);
                Assert.Equal(proxy, next.ProxyAddress);
                Assert.Equal(proxy.Length > 0, next.DirectCopy);
                Assert.Equal("http://127.0.0.1:1/files/web/portal.html", next.MyNokia);
            }
        }

        [Fact]
        public void AModelsThemeKeptInTheThemesFolderIsTheSkinLoadedForIt()
        {
            Settings settings = new Settings(m_home);
            // A model's theme file in the themes folder is what makes the factory return the zip
            // reader.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "files", "themes", "AX-500_theme.zip"),
                Path.Combine(Folders.GetThemesFolder(settings), "AX-500_theme.zip"));
            Aldavo.Ui.SkinLoading.ISkinReader reader = Aldavo.Ui.SkinLoading.SkinReaderFactory.GetReader(settings, "AX-500", null);
            Assert.IsType<Aldavo.Ui.SkinLoading.ZipSkinReader>(reader);
            Assert.Equal(Color.FromArgb(20, 40, 80), reader.GetColor("COLOR1000"));

            // Colours written with closing tags read as the self-closing ones do.
            string extracted = Path.Combine(m_home, "extracted");
            // A folder of extracted files, read by FileReader instead of an archive.
            Directory.CreateDirectory(extracted);
            File.WriteAllText(Path.Combine(extracted, "colors.xml"), "<colors><color name=\"COLOR1000\" red=\"1\" green=\"2\" blue=\"3\"></color>"
                + "<color name=\"COLOR1001\" red=\"4\" green=\"5\" blue=\"6\"/></colors>");
            Aldavo.Ui.SkinLoading.FileReader files = new Aldavo.Ui.SkinLoading.FileReader();
            files.OpenArchive(extracted, null);
            Assert.Equal(Color.FromArgb(4, 5, 6), files.GetColor("COLOR1001"));
        }
    }
}
