using System.Windows.Forms;
using Aldavo.StdUI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The start-up chain: engine ready, configuration, phones, activation, server configuration, catalogues.
    /// </summary>
    [Collection("Program")]
    public class StartupTests
    {
        /// <summary>
        /// All tests in the "Program" collection share one running program through this fixture.
        /// </summary>
        private readonly ProgramFixture m_program;

        public StartupTests(ProgramFixture program)
        {
            m_program = program;
        }

        [Fact]
        public void StartUpChainReachesTheCataloguesOfTheActivePhone()
        {
            // Catalogue items appear only once the whole start-up chain has run, so five or more
            // mean it finished.
            m_program.WaitFor(() => ProgramFixture.FindAll<CatalogItem>(m_program.MainForm.CatalogWindow).Count >= 5);
            Assert.Equal("356000000000501", m_program.Controller.ActiveDevice.SerialNumber);
            Assert.Contains(ProgramFixture.FindAll<Control>(m_program.MainForm.CatalogWindow), c => c.Text == "Wallpapers");
        }
    }
}
