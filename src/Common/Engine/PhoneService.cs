using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Xml.Linq;
using Aldavo.Common;
using Aldavo.Common.DataTypes;
using Aldavo.Common.Queueing;
using Aldavo.PhoneComm.Device;
using Common;
using PhoneConnectivity;

namespace Engine
{
    /// <summary>
    /// The phone commands: the phones known (remembered across runs) and plugged in, the active phone, its
    /// paths and memory, removing and renaming a phone. Polls the connectivity library and reports the
    /// phones plugged in or out. A command whose phone stops answering ends with COMMUNICATION_ERROR.
    /// The commands on the active phone's content are in PhoneContent.cs.
    /// </summary>
    public partial class PhoneService
    {
        #region Members
        private const int PollInterval = 2000;
        private readonly MainEngine m_engine;
        private readonly string m_knownFile = Path.Combine(Folders.GetApplicationDataFolder(), "Phones.xml");
        /// <summary>
        /// The known phones; also the lock of the poll and the commands.
        /// </summary>
        private readonly List<PhoneDevice> m_devices = new List<PhoneDevice>();
        private readonly Timer m_timer;
        #endregion

        /// <summary>
        /// Reads the known phones, sees which are plugged in, registers the commands and starts the poll.
        /// </summary>
        public PhoneService(MainEngine engine)
        {
            m_engine = engine;
            if (File.Exists(m_knownFile))
            {
                foreach (XElement known in XElement.Load(m_knownFile).Elements())
                {
                    m_devices.Add(new PhoneDevice(known));
                }
            }
            Detect(false);
            Handle(ECommandNumber.GetDevices, OnGetDevices);
            Handle(ECommandNumber.SetActiveDevice, OnSetActiveDevice);
            Handle(ECommandNumber.GetActiveDevice, OnGetActiveDevice);
            Handle(ECommandNumber.GetPathsByDeviceSerialAsPath, OnGetPaths);
            Handle(ECommandNumber.GetMemoryStatuses, OnGetMemoryStatuses);
            Handle(ECommandNumber.RemoveDevice, OnRemoveDevice);
            Handle(ECommandNumber.DeviceNameChanged, OnDeviceNameChanged);
            HandleContent();
            m_timer = new Timer(Poll, null, PollInterval, PollInterval);
        }

        /// <summary>
        /// Stops the poll.
        /// </summary>
        public void Stop()
        {
            m_timer.Dispose();
        }

        #region Detection
        /// <summary>
        /// Registers a phone command: it runs under the lock, and a phone that stops answering makes it a
        /// COMMUNICATION_ERROR, and is reported unplugged at once if it is (not only at the next poll). Each is
        /// followed by RefreshReceived, which steps the phone-busy animation.
        /// </summary>
        private void Handle(ECommandNumber number, CommandHandler handler)
        {
            m_engine.Handle(number, delegate(CommandItem item)
            {
                lock (m_devices)
                {
                    try
                    {
                        handler(item);
                    }
                    catch (PhoneLinkException ex)
                    {
                        devtools.TRACE.LINE("Phone link lost on " + item.CommandNumber + ": " + ex.Message);
                        item.ErrorCode = AldavoError.COMMUNICATION_ERROR;
                        Detect(true);
                    }
                }
                m_engine.Report(new CommandItem(ECommandNumber.RefreshReceived));
            });
        }

        private void Poll(object state)
        {
            try
            {
                Detect(true);
            }
            catch (Exception ex)
            {
                devtools.TRACE.LINE("Phone poll failed: " + ex);
            }
        }

        /// <summary>
        /// Compares the phones plugged in with the known ones: a new phone is remembered, and each phone
        /// plugged in or out is reported when asked, the active one also as MainPanel_ActiveDevice.
        /// </summary>
        private void Detect(bool report)
        {
            List<Phone> plugged = Connectivity.ConnectedPhones();
            lock (m_devices)
            {
                foreach (PhoneDevice device in m_devices)
                {
                    if (device.IsConnected && !plugged.Exists(delegate(Phone phone) { return phone.SerialNumber == device.SerialNumber; }))
                    {
                        device.Detach();
                        Tell(report, ECommandNumber.PhoneDisconnected, device);
                        Tell(report && device == m_engine.ActiveDevice, ECommandNumber.MainPanel_ActiveDevice, device);
                    }
                }
                foreach (Phone phone in plugged)
                {
                    PhoneDevice device = Find(phone.SerialNumber);
                    if (device == null)
                    {
                        device = new PhoneDevice(phone);
                        m_devices.Add(device);
                        Save();
                    }
                    if (!device.IsConnected)
                    {
                        device.Attach(phone);
                        Tell(report, ECommandNumber.PhoneConnected, device);
                        Tell(report && device == m_engine.ActiveDevice, ECommandNumber.MainPanel_ActiveDevice, device);
                    }
                }
            }
        }

        private void Tell(bool report, ECommandNumber number, IDevice device)
        {
            if (report)
            {
                CommandItem item = new CommandItem(number);
                item.Object = device;
                m_engine.Report(item);
            }
        }

        private PhoneDevice Find(string serialNumber)
        {
            return m_devices.Find(delegate(PhoneDevice device) { return device.SerialNumber == serialNumber; });
        }

        /// <summary>
        /// Writes the known phones to the file under the application data folder.
        /// </summary>
        private void Save()
        {
            XElement phones = new XElement("phones");
            foreach (PhoneDevice device in m_devices)
            {
                phones.Add(device.ToXml());
            }
            phones.Save(m_knownFile);
        }
        #endregion

        #region Commands
        /// <summary>
        /// List&lt;IDevice&gt; of the known phones, null when there are none.
        /// </summary>
        private void OnGetDevices(CommandItem item)
        {
            item.Object = m_devices.Count == 0 ? null : new List<IDevice>(m_devices);
        }

        /// <summary>
        /// Makes the phone in Object the active one and reports SCStartDevicesPopulate and MainPanel_ActiveDevice with it. A known phone
        /// that is not plugged in becomes active offline; a phone no longer known cannot be opened
        /// (FileSystemOpenError). A phone plugged in without the phone client can be used from the PC only (OnlyPcClientIsSupported): no catalogues for it.
        /// </summary>
        private void OnSetActiveDevice(CommandItem item)
        {
            PhoneDevice device = Find(((IDevice)item.Object).SerialNumber);
            if (device == null)
            {
                item.ErrorCode = AldavoError.FileSystemOpenError;
                return;
            }
            device.ReadMemory();
            if (device.IsConnected)
            {
                device.DeviceValidity = device.HasClient ? EDeviceValidity.Valid : EDeviceValidity.OnlyPcClientIsSupported;
            }
            PhoneDevice previous = m_engine.ActiveDevice as PhoneDevice;
            if (previous != null)
            {
                previous.IsFileSystemOpen = false;
            }
            device.IsFileSystemOpen = true;
            m_engine.ActiveDevice = device;
            item.Object = device;
            CommandItem populate = new CommandItem(ECommandNumber.SCStartDevicesPopulate);
            populate.Object = device;
            m_engine.Report(populate);
            Tell(true, ECommandNumber.MainPanel_ActiveDevice, device);
        }

        private void OnGetActiveDevice(CommandItem item)
        {
            item.Object = m_engine.ActiveDevice;
            if (item.Object == null)
            {
                item.ErrorCode = AldavoError.DEVICE_NOT_CONNECTED;
            }
        }

        /// <summary>
        /// Dictionary&lt;string,string&gt; path map of the phone in Object.
        /// </summary>
        private void OnGetPaths(CommandItem item)
        {
            item.Object = Find(((IDevice)item.Object).SerialNumber).GetPathMap();
        }

        /// <summary>
        /// List&lt;MemoryStatus&gt; of the active phone's drives; empty while it is not plugged in.
        /// </summary>
        private void OnGetMemoryStatuses(CommandItem item)
        {
            PhoneDevice device = m_engine.ActiveDevice as PhoneDevice;
            item.Object = device == null ? new List<MemoryStatus>() : device.ReadMemory();
        }

        /// <summary>
        /// Forgets the phone in Object; the reply keeps it.
        /// </summary>
        private void OnRemoveDevice(CommandItem item)
        {
            IDevice device = (IDevice)item.Object;
            m_devices.RemoveAll(device.Equals);
            if (device.Equals(m_engine.ActiveDevice))
            {
                m_engine.ActiveDevice = null;
            }
            Save();
        }

        /// <summary>
        /// Renames the phone in Object to the name in Object2; the reply keeps both.
        /// </summary>
        private void OnDeviceNameChanged(CommandItem item)
        {
            Find(((IDevice)item.Object).SerialNumber).FriendlyName = (string)item.Object2;
            Save();
        }
        #endregion
    }
}
