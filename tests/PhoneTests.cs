using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Aldavo.Common;
using Aldavo.Common.DataTypes;
using Aldavo.Common.Queueing;
using Common;
using Engine;
using PhoneConnectivity;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The phone commands through the engine, on a copy of the stand-in's sample phones
    /// (AX-500 with a memory card and BX-200 plugged in, CX-900 with a hard disk not plugged in).
    /// </summary>
    public partial class PhoneTests : IDisposable
    {
        private const string AX = "356000000000501", BX = "356000000000202", CX = "356000000000903";
        /// <summary>
        /// xUnit builds a new instance for every test, so each test gets its own home folder and
        /// copied phones.
        /// </summary>
        private readonly string m_home = TestFolders.NewHome();
        private readonly string m_phones;
        private readonly List<CommandItem> m_items = new List<CommandItem>();
        private MainEngine m_engine;

        public PhoneTests()
        {
            m_phones = TestFolders.CopyPhones(m_home);
            StartEngine();
        }

        public void Dispose()
        {
            m_engine.Stop();
            // Environment variables are process-wide. Clearing this one keeps later tests in the
            // process from inheriting it.
            Environment.SetEnvironmentVariable(Connectivity.FolderVariable, null);
            Directory.Delete(m_home, true);
        }

        private void StartEngine()
        {
            m_engine = new MainEngine(new Settings(m_home));
            // The listener is added before Start, so no item dispatched while the engine starts is
            // missed.
            m_engine.EngineDispatcher.UIEvent.AddListener(delegate(CommandItem item, IEngine e, ISettings s)
            {
                // Items are only ever added, never removed, so a report stays findable by later
                // waits. PulseAll wakes every waiting WaitFor.
                lock (m_items) { m_items.Add(item); Monitor.PulseAll(m_items); }
            });
            m_engine.Start();
        }

        /// <summary>
        /// Sends a command and returns it once the engine has dispatched its reply.
        /// </summary>
        private CommandItem Send(ECommandNumber number, object argument = null, object argument2 = null)
        {
            CommandItem item = new CommandItem(number);
            item.Object = argument;
            item.Object2 = argument2;
            m_engine.EnqueueCommand(item);
            // The match is by reference: the command's own CommandItem is dispatched back as its
            // reply.
            return WaitFor(delegate(CommandItem seen) { return seen == item; });
        }

        private CommandItem WaitFor(Func<CommandItem, bool> match)
        {
            lock (m_items)
            {
                // Waiting releases the lock so the listener can add items. The 200 ms timeout
                // rechecks the 10 s deadline even when nothing new arrives.
                DateTime end = DateTime.Now.AddSeconds(10);
                while (!m_items.Any(match))
                {
                    Assert.True(DateTime.Now < end, "no such item dispatched");
                    Monitor.Wait(m_items, 200);
                }
                // The first match is returned, so an earlier item with the same number and serial
                // also satisfies a later wait.
                return m_items.First(match);
            }
        }

        private CommandItem WaitForReport(ECommandNumber number, string serial)
        {
            return WaitFor(delegate(CommandItem item) { return item.CommandNumber == number && ((IDevice)item.Object).SerialNumber == serial; });
        }

        private void Plug(string model, bool connected)
        {
            TestFolders.Plug(m_phones, model, connected);
        }

        private IDevice Device(string serial)
        {
            // Single throws unless exactly one detected device has the serial.
            return ((List<IDevice>)Send(ECommandNumber.CMD_DETECT_DEVICES).Object).Single(d => d.SerialNumber == serial);
        }

        [Fact]
        public void DetectionListsPluggedPhonesAndRemembersThemAcrossRunsUnderTheirNewName()
        {
            List<IDevice> devices = (List<IDevice>)Send(ECommandNumber.CMD_DETECT_DEVICES).Object;
            // CX-900 is not plugged in, so only two phones are listed.
            Assert.Equal(new[] { "AX-500", "BX-200" }, devices.Select(d => d.DeviceModel).OrderBy(m => m));
            Assert.True(devices.All(d => d.IsConnected));
            Assert.Equal((int)EMediaTypes.EDatacable, devices.Single(d => d.SerialNumber == AX).MediaTypes[0]);
            // The new name travels in Object2.
            Send(ECommandNumber.DeviceNameChanged, devices.Single(d => d.SerialNumber == BX), "Kitchen");

            // The engine is stopped and restarted with BX unplugged. The name must come back from
            // what was stored, and a known unplugged phone is still listed but not connected.
            m_engine.Stop();
            Plug("BX-200", false);
            StartEngine();
            IDevice bx = Device(BX);
            Assert.Equal("Kitchen", bx.FriendlyName);
            Assert.False(bx.IsConnected);
        }

        [Fact]
        public void PluggedPhoneActivatesOnlineAndKnownOneOfflineButForgottenOneFails()
        {
            IDevice ax = Device(AX);
            CommandItem activation = Send(ECommandNumber.SetActiveDevice, ax);
            Assert.Equal(AldavoError.Success, activation.ErrorCode);
            Assert.Same(ax, m_engine.ActiveDevice);
            Assert.True(ax.IsFileSystemOpen);
            Assert.Same(ax, Send(ECommandNumber.GetActiveDevice).Object);
            Dictionary<string, string> paths = (Dictionary<string, string>)Send(ECommandNumber.GetPathsByDeviceSerialAsPath, ax).Object;
            Assert.Equal("C:\\", paths["PhoneMemoryRoot"]);
            Assert.Equal("E:\\", paths["MemoryCardRoot"]);
            Assert.False(paths.ContainsKey("HardDriveRoot"));
            List<string> keys = paths.Keys.ToList();
            // "Sounds" is listed before "DigitalSounds".
            Assert.True(keys.IndexOf("Sounds") < keys.IndexOf("DigitalSounds"));

            IDevice bx = Device(BX);
            Plug("BX-200", false);
            WaitForReport(ECommandNumber.PhoneDisconnected, BX);
            // A known but unplugged phone activates without opening a file system. Activating it
            // also closes the file system of the phone active before.
            Assert.Equal(AldavoError.Success, Send(ECommandNumber.SetActiveDevice, bx).ErrorCode);
            Assert.False(bx.IsFileSystemOpen);
            Assert.False(ax.IsFileSystemOpen);

            Assert.Same(bx, Send(ECommandNumber.RemoveDevice, bx).Object);
            Assert.Null(m_engine.ActiveDevice);
            // RemoveDevice forgets the phone and clears the active device, so activating it again
            // fails with FileSystemOpenError.
            Assert.Equal(AldavoError.FileSystemOpenError, Send(ECommandNumber.SetActiveDevice, bx).ErrorCode);
        }

        [Fact]
        public void MemoryStatusesAreTheCapacityLessTheFilesOfEachDrive()
        {
            Send(ECommandNumber.SetActiveDevice, Device(AX));
            // Bytes written straight into the card's folder count against its free space.
            File.WriteAllBytes(Path.Combine(m_phones, "AX-500", "E", "Others", "big.bin"), new byte[1000]);
            List<MemoryStatus> memory = (List<MemoryStatus>)Send(ECommandNumber.GetMemoryStatuses).Object;

            Assert.Equal(new[] { "C:device", "E:memcard" }, memory.Select(m => m.DriveLetter + m.MediaType));
            foreach (MemoryStatus drive in memory)
            {
                // The folder is the drive letter without its colon, e.g. "E:" gives "E". Available
                // must equal total minus the size of every file under it.
                long used = new DirectoryInfo(Path.Combine(m_phones, "AX-500", drive.DriveLetter.Substring(0, 1)))
                    .GetFiles("*", SearchOption.AllDirectories).Sum(f => f.Length);
                Assert.Equal(long.Parse(drive.TotalAmount) - used, long.Parse(drive.AvailableAmount));
            }
            Assert.Equal("67108864", memory[1].TotalAmount);
            // More than 1000 bytes are used because the card already held files before big.bin.
            Assert.True(67108864 - long.Parse(memory[1].AvailableAmount) > 1000);
        }

        [Fact]
        public void PluggingInIsReportedAndALinkLostDuringACommandIsACommunicationError()
        {
            Plug("CX-900", true);
            // Plugging in is noticed without any command. The engine reports PhoneConnected on its
            // own.
            IDevice cx = (IDevice)WaitForReport(ECommandNumber.PhoneConnected, CX).Object;
            Assert.True(cx.IsConnected);
            // CX has no memory card, so it has no external memory status.
            Assert.Null(cx.ExternalMemoryStatus);
            Assert.Equal(3, ((List<IDevice>)Send(ECommandNumber.GetDevices).Object).Count);
            Send(ECommandNumber.SetActiveDevice, cx);
            Assert.Contains("HardDriveRoot", ((Dictionary<string, string>)Send(ECommandNumber.GetPathsByDeviceSerialAsPath, cx).Object).Keys);

            // Deleting phone.xml breaks the link mid-session. The next command fails with
            // COMMUNICATION_ERROR and the phone is reported disconnected. After that the statuses
            // are an empty list rather than an error.
            File.Delete(Path.Combine(m_phones, "CX-900", "phone.xml"));
            Assert.Equal(AldavoError.COMMUNICATION_ERROR, Send(ECommandNumber.GetMemoryStatuses).ErrorCode);
            WaitForReport(ECommandNumber.PhoneDisconnected, CX);
            Assert.Empty((List<MemoryStatus>)Send(ECommandNumber.GetMemoryStatuses).Object);
        }
    }
}
