using System;
using System.IO;
using System.Threading;
using Aldavo.Common.Queueing;
using Common;
using Engine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The engine core: the queue, its dispatch order, and the settings.
    /// </summary>
    public class EngineCoreTests : IDisposable
    {
        private readonly string m_home = TestFolders.NewHome();

        public void Dispose()
        {
            Directory.Delete(m_home, true);
        }

        [Fact]
        public void EnqueuedCommandReachesUIListenerWithTicketThenRaisesExecutedEvent()
        {
            MainEngine engine = new MainEngine(new Settings(m_home));
            CommandItem item = new CommandItem(ECommandNumber.CMD_MAIN_SHUTDOWN);
            string order = "";
            ulong seen = 0;
            ManualResetEvent done = new ManualResetEvent(false);
            engine.EngineDispatcher.EngineEvent.AddListener(delegate(CommandItem i, IEngine e, ISettings s)
            {
                if (i == item) { order += "E"; }
            });
            engine.EngineDispatcher.UIEvent.AddListener(delegate(CommandItem i, IEngine e, ISettings s)
            {
                if (i == item) { seen = i.TicketID; order += "U"; }
            });
            engine.EngineDispatcher.UIEvent.AddListener(delegate(CommandItem i, IEngine e, ISettings s) { throw new InvalidOperationException(); });
            item.CommandExecutedEvent += delegate(CommandItem sender, object data) { order += "X"; done.Set(); };
            ulong ticket = engine.EnqueueCommand(item);
            Assert.Equal(ticket, item.TicketID);
            Assert.False(item.Processed);
            engine.Start();
            Assert.True(done.WaitOne(5000));
            Assert.Equal(ticket, seen);
            Assert.True(engine.EnqueueCommand(new CommandItem()) > ticket);
            Assert.Equal("EUX", order);
            Assert.True(item.Processed);
            engine.Stop();
        }

        [Fact]
        public void SettingsWrittenAreReadBackAndListenersTold()
        {
            Settings settings = new Settings(m_home);
            int told = 0;
            settings.AddListener(delegate { told++; });
            settings.ProxyAddress = "proxy:8080";
            settings.DirectCopy = true;
            settings.Save();
            Assert.Equal(1, told);
            Settings again = new Settings(m_home);
            Assert.Equal("proxy:8080", again.ProxyAddress);
            Assert.True(again.DirectCopy);
        }
    }
}
