using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Aldavo.StdUI;
using Common;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The guides page of the active phone (AX-500): rows from the server's guides list, Update and View.
    /// </summary>
    [Collection("Program")]
    public class GuidesTests
    {
        private readonly ProgramFixture m_program;

        public GuidesTests(ProgramFixture program)
        {
            m_program = program;
        }

        [Fact]
        public void UpdateDownloadsTheLatestIssueAndViewOpensIt()
        {
            try
            {
                Click("guidesBtn");
                m_program.WaitFor(() => ProgramFixture.FindAll<ManualItem>(m_program.MainForm.guideWindow).Count == 2);
                ManualItem row = m_program.OnUI(() => ProgramFixture.FindAll<ManualItem>(m_program.MainForm.guideWindow)
                    .Single(r => r.Name == "AX-500-quickstart"));
                ManualEntry entry = row.m_manualEntry;
                Assert.Equal("Version 2", m_program.OnUI(() => row.versionLabel.Text));

                // Issue 1 was downloaded before: the row shows it; Update gets issue 2 and View then opens issue 2.
                Assert.Equal(1, m_program.OnUI(() => { entry.Versions[1].Downloaded = true; return entry.CurrentVersion; }));
                m_program.OnUI(() => { row.updateButton.PerformClick(); return true; });
                m_program.WaitFor(() => entry.Versions[2].Downloaded);
                Assert.Equal(2, m_program.OnUI(() => entry.CurrentVersion));
                Assert.Equal("Version 2", m_program.OnUI(() => row.versionLabel.Text));
                Assert.False(m_program.OnUI(() => row.updateButton.Enabled));
                string folder = Folders.GetDeviceFolder(m_program.Controller.ActiveDevice);
                string document = Path.Combine(folder, "Manuals", "quickstart-2.txt");
                Assert.StartsWith("AX-500 Quick start guide, issue 2", File.ReadAllText(document));

                Assert.Equal(document, m_program.Opened(() => m_program.OnUI(() => { ProgramFixture.FindAll<AldavoButton>(row).Single(b => b.Text == "View").PerformClick(); return true; })));

                // The history was saved encrypted and reads back with issue 2 downloaded.
                Assert.False(File.Exists(Path.Combine(folder, "manuals.xml")));
                string copy = Path.Combine(m_program.Home, "history");
                File.Copy(Path.Combine(folder, "manuals"), copy);
                ManualHistory history = new ManualHistory();
                history.LoadFromFile(copy + ".xml");
                VersionData issue2 = history.Manuals["AX-500-quickstart"].Versions[2];
                Assert.True(issue2.Downloaded);
                Assert.Equal("quickstart-2.txt", issue2.DocumentName);
                Assert.Equal(m_program.Server.Address + "/files/manuals/AX-500/quickstart-2.txt", issue2.DocumentUri);
            }
            finally
            {
                Click("homeBtn");
            }
        }

        /// <summary>
        /// Clicks a button of the main window's side bar.
        /// </summary>
        private void Click(string button)
        {
            m_program.OnUI(() => { ProgramFixture.FindAll<Button>(m_program.MainForm).Single(b => b.Name == button).PerformClick(); return true; });
        }
    }

    /// <summary>
    /// The manuals history file: written encrypted through FileCryptoService, read back whole.
    /// </summary>
    public class ManualHistoryTests
    {
        [Fact]
        public void HistoryIsStoredEncryptedAndReadsBack()
        {
            string folder = Path.Combine(Path.GetTempPath(), "manuals-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string file = Path.Combine(folder, "manuals.xml");
            ManualHistory history = new ManualHistory();
            ManualEntry entry = new ManualEntry();
            entry.Id = "guide";
            entry.Name = "Guide & tips";
            entry.SetIconData("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8BQDwAEhQGAhKmMIQAAAABJRU5ErkJggg==");
            entry.AddVersion(new VersionData { Version = 1, DocumentUri = "http://127.0.0.1:1/files/a b.txt?x=1&y=%20", Downloaded = true, DocumentName = "a b.txt", Timestamp = "2024-02-01" });
            entry.AddVersion(new VersionData { Version = 3, DocumentUri = "http://127.0.0.1:1/files/c.txt" });
            history.AddDocument(entry);

            history.SaveToFile(file);

            Assert.False(File.Exists(file));
            Assert.DoesNotContain("Guide", Encoding.UTF8.GetString(File.ReadAllBytes(Path.Combine(folder, "manuals"))));
            ManualHistory loaded = new ManualHistory();
            loaded.LoadFromFile(file);
            Assert.False(File.Exists(file));
            ManualEntry back = loaded.Manuals["guide"];
            Assert.Equal("Guide & tips", back.Name);
            Assert.NotNull(back.Icon);
            Assert.Equal(1, back.CurrentVersion);
            Assert.Equal(3, back.LatestVersion);
            VersionData first = back.Versions[1];
            Assert.Equal("http://127.0.0.1:1/files/a b.txt?x=1&y=%20", first.DocumentUri);
            Assert.Equal("a b.txt", first.DocumentName);
            Assert.Equal("2024-02-01", first.Timestamp);
            Assert.False(back.Versions[3].Downloaded);

            // A write that fails (here a folder holds the plain file's name) keeps the history saved before.
            Directory.CreateDirectory(file);
            history.SaveToFile(file);
            Directory.Delete(file);
            loaded = new ManualHistory();
            loaded.LoadFromFile(file);
            Assert.Equal("Guide & tips", loaded.Manuals["guide"].Name);
        }
    }
}
