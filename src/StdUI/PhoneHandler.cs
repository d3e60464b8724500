using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using Aldavo.Common;
using Common;
using Aldavo.Common.DataTypes;
using Aldavo.Common.Queueing;
using Aldavo.Ui.SkinLoading;
using Aldavo.StdUI.SkinLoading;
using Aldavo.StdUI;
using Aldavo.StdUI.UI.GenericControls;
using Aldavo.StdUI.Utils;

namespace Aldavo.StdUI
{
    /// <summary>
    /// Phone related handling
    /// </summary>
    public class PhoneHandler : IControllerHandler
    {

        #region Members

        /// <summary>
        /// Active phone
        /// </summary>
        private IDevice m_activeDevice;

        /// <summary>
        /// Phone list for combo box
        /// </summary>
        private List<IDevice> m_DeviceList = new List<IDevice>();

        /// <summary>
        /// Contains connected phone paths
        /// Index: Lowercase path, value: phone name, e.g. 2/, Flaminki
        /// </summary>
        private Dictionary<string, string> m_DevicePaths;

        /// <summary>
        /// Maps drive letters to free memory size values (in bytes).
        /// </summary>
        private Dictionary<String, long> m_freeSpaceOnDisk;

        private Timer m_memoryStatusTimer;

        #endregion

        // Phone handling counters
        private int m_exceptionCount;

        #region Public methods

        /// <summary>
        /// Constructor
        /// </summary>
        public PhoneHandler()
        {
            m_freeSpaceOnDisk = new Dictionary<string, long>();

            AddMeToControllerListener();

            m_memoryStatusTimer = new Timer();
            // 15000 ms, so memory statuses are polled every 15 s. The timer is created stopped. It
            // is started when paths arrive and stopped when the active device disconnects.
            m_memoryStatusTimer.Interval = 15000;
            m_memoryStatusTimer.Tick += new EventHandler(MemoryStatusTimerTick);
        }

        private void MemoryStatusTimerTick(object sender, EventArgs args)
        {
            // No ticket is registered. The GetMemoryStatuses branch does not check tickets, so
            // every result updates the bars.
            Singletons.EngineObj.EnqueueCommand(new CommandItem(ECommandNumber.GetMemoryStatuses));
        }

        /// <summary>
        /// Called by controller listener interface before the event is passed to all other listeners
        /// </summary>
        /// <param name="item"> A command that was completed by engine thread</param>
        public void HandleControllerEventUIThread(CommandItem item, IEngine engine, ISettings settings)
        {
            switch (item.CommandNumber)
            {
                // Refresh
                case ECommandNumber.RefreshReceived:
                    {
                        // Each refresh received advances the device progress indicator by one
                        // step.
                        Singletons.MainFormObj.StepDeviceProgress();
                    }
                    break;

                // Device removed
                case ECommandNumber.RemoveDevice:
                    {
                        IDevice device = (IDevice)item.Object;
                        // Devices are compared by serial number. A fresh instance of the same
                        // device still clears the active reference.
                        if (ActiveDevice != null && device.SerialNumber == ActiveDevice.SerialNumber)
                        {
                            m_activeDevice = null;
                        }

                        // Trigger active device refresh
                        ulong ticket = Singletons.EngineObj.EnqueueCommand(new CommandItem(ECommandNumber.GetDevices));
                        // A plain ticket has no target, so the refresh falls back to a connected
                        // device or the first device in the list.
                        Singletons.ControllerObj.MakeTicketKnown(ticket);
                    }
                    break;

                // Device renamed
                case ECommandNumber.DeviceNameChanged:
                    {
                        // The combo is emptied before the new list arrives. The "RenameDevice"
                        // ticket info tells the GetDevices branch to only reselect.
                        Singletons.MainFormObj.phoneCombo.Items.Clear();
                        ulong phoneListTicket = Singletons.EngineObj.EnqueueCommand(new CommandItem(ECommandNumber.GetDevices));
                        Singletons.ControllerObj.MakeTicketKnown(ETicketTarget.PhoneHandler, "RenameDevice", phoneListTicket);
                    }
                    break;
                case ECommandNumber.GetDevices:
                    {
                        // Only results for tickets this UI registered are handled. Refreshes
                        // queued elsewhere are ignored here.
                        if (!Singletons.ControllerObj.IsTicketKnown(item.TicketID, true))
                        {
                            return; // ignore
                        }

                        // Check empty list
                        if (item.Object == null)
                        {
                            // A null list means no devices at all, which is handled like the
                            // empty-list case at the end: busy view off and the wizard shown.
                            Singletons.MainFormObj.ShowBusyHomeAndCatalogs("", false);

                            // Show GC if the list is empty
                            Singletons.MainFormObj.StartGCWizard();
                            return;
                        }

                        // The device is shown disconnected while the list is rebuilt. It goes back
                        // on after a rename or when SetActiveDevice reports a connected device.
                        Singletons.MainFormObj.SetDeviceConnectionStatus(false);

                        // Populate phone combo box
                        // At this point list contains connected and previously connected devices
                        m_DeviceList = (List<IDevice>)item.Object;
                        Singletons.MainFormObj.phoneCombo.Items.Clear();

                        // Pick the device
                        IDevice deviceToActivate = null;

                        // The combo is filled in list order, so a combo index equals an index into
                        // m_DeviceList, which ChangePhone and DeleteDevice rely on.
                        foreach (IDevice device in m_DeviceList)
                        {
                            // Add to phone combo
                            Singletons.MainFormObj.phoneCombo.Items.Add(device.FriendlyName);
                        }

                        foreach (IDevice device in m_DeviceList)
                        {
                            // Ticket info holds an IDevice only when the refresh was queued with
                            // an activation target (PhoneConnected, ChangePhone, exception
                            // recovery). It holds the "RenameDevice" string or nothing otherwise,
                            // so the cast yields null and this loop picks nothing. The match is by
                            // serial number because the list is a fresh copy from the engine.
                            IDevice targetDevice = Singletons.ControllerObj.GetTicketInfo(item.TicketID) as IDevice;
                            if (targetDevice != null)
                            {
                                if (device.SerialNumber == targetDevice.SerialNumber)
                                {
                                    deviceToActivate = device;
                                    break;
                                }
                            }
                        }

                        if (deviceToActivate == null)
                        {
                            // Make the same device active that was active before
                            foreach (IDevice device in m_DeviceList)
                            {
                                // The previously active device wins and ends the search. Until
                                // then every connected device overwrites the candidate, so the
                                // last connected device in list order is used when the old active
                                // one is gone.
                                if (m_activeDevice != null && m_activeDevice.SerialNumber == device.SerialNumber)
                                {
                                    deviceToActivate = device;
                                    break;
                                }
                                else if (device.IsConnected)
                                {
                                    deviceToActivate = device;
                                }
                            }
                        }

                        // Select the first device in the list (if there is any)
                        // This also makes sure that something is always selected if somebody manually edits registry
                        if (deviceToActivate == null && m_DeviceList.Count > 0)
                        {
                            // This is reached when nothing is connected and the old active device
                            // is not in the list. An empty non-null list skips it and ends in the
                            // wizard branch below.
                            deviceToActivate = m_DeviceList[0];
                        }

                        // Active device refreshed, triggered by phone renamed
                        if ("RenameDevice".Equals(Singletons.ControllerObj.GetTicketInfo(item.TicketID))
                            && deviceToActivate != null)
                        {
                            // Simply swap active phone image etc.
                            m_activeDevice = deviceToActivate;
                            // A rename refresh only reselects the device in the combo. No paths or
                            // SetActiveDevice commands are queued, and the connection status is
                            // forced back on.
                            Singletons.MainFormObj.phoneCombo.SelectedItem = m_activeDevice.FriendlyName;

                            Singletons.MainFormObj.ShowBusyHomeAndCatalogs("", false);
                            Singletons.MainFormObj.SetDeviceConnectionStatus(true);

                        }
                        else if (deviceToActivate != null)
                        {
                            Singletons.MainFormObj.ShowBusyHomeAndCatalogs(Singletons.LangObj.GetString("HomePanel.Offline.ActivatingDevice"), true);
                            CommandItem getPathsItem = new CommandItem(ECommandNumber.GetPathsByDeviceSerialAsPath);
                            CommandItem setActiveDeviceItem = new CommandItem(ECommandNumber.SetActiveDevice);
                            getPathsItem.Object = deviceToActivate;
                            // The paths request is queued ahead of SetActiveDevice. Its result
                            // starts memory polling.
                            Singletons.EngineObj.EnqueueCommand(getPathsItem);
                            setActiveDeviceItem.Object = deviceToActivate;
                            // The device is stored before activation completes, so a refresh
                            // arriving in between keeps it selected.
                            m_activeDevice = deviceToActivate;
                            ulong ticket = Singletons.EngineObj.EnqueueCommand(setActiveDeviceItem);

                            // Without this, the SetActiveDevice result is dropped by the ticket
                            // check in its branch.
                            Singletons.ControllerObj.MakeTicketKnown(ticket);
                        }
                        else
                        {
                            Singletons.MainFormObj.ShowBusyHomeAndCatalogs("", false);
                            Singletons.MainFormObj.StartGCWizard();
                        }
                    }
                    break;
                case ECommandNumber.GetActiveDevice:
                    {
                        if (!Singletons.ControllerObj.IsTicketKnown(item.TicketID, true))
                        {
                            return; // ignore
                        }

                        // If connected phone will be added to phones list then show the device image and UI
                        if (item.ErrorCode == AldavoError.Success)
                        {
                            Singletons.MainFormObj.ShowBusyHomeAndCatalogs(Singletons.LangObj.GetString("HomePanel.Offline.ConnectingServer"), true);

                            // Store active phone
                            m_activeDevice = (IDevice)item.Object;

                            // A successful result may still carry no device. That is treated as
                            // offline rather than as an error.
                            if (m_activeDevice == null)
                            {
                                Singletons.MainFormObj.SetOnlineStatus(false);
                                break;
                            }

                            // Start server connect
                            CommandItem connectItem = new CommandItem(ECommandNumber.NetServerConnect);
                            connectItem.Object = m_activeDevice;

                            if (m_activeDevice.DeviceValidity ==
                                    EDeviceValidity.OnlyPcClientIsSupported)
                            {
                                // The NetServerConnect result branch runs its mobile-client checks
                                // only when Object2 is set. So only OnlyPcClientIsSupported
                                // devices reach them.
                                connectItem.Object2 = true;
                            }

                            Singletons.ControllerObj.MakeTicketKnown(Singletons.EngineObj.EnqueueCommand(connectItem));


                            CommandItem allowedEventsItem = new CommandItem(ECommandNumber.GetAllowedEvents);
                            allowedEventsItem.Object = m_activeDevice;

                            Singletons.ControllerObj.MakeTicketKnown(Singletons.EngineObj.EnqueueCommand(allowedEventsItem));

                            // If client is not compatible we will have to stop
                            // at this point
                            if (!m_activeDevice.IsCatalogsCompatible)
                            {
                                // The connect and allowed-events requests are already queued at
                                // this point. This only marks the UI as non-compatible.
                                Singletons.MainFormObj.SetNonCompatibleDevice(true);
                                break;
                            }
                        }
                        else
                        {
                            // Nothing is queued here. The device choice relies on the combo's
                            // selection handling reacting to index 0.
                            if (Singletons.MainFormObj.phoneCombo.Items.Count > 0)
                            {
                                // Toss exception letting it choose suitable phone to be active
                                Singletons.MainFormObj.phoneCombo.SelectedIndex = 0;
                            }
                            else
                            {
                                Singletons.MainFormObj.StartGCWizard();
                                Singletons.MainFormObj.phoneCombo.Text = "";
                                Singletons.MainFormObj.SetDeviceImageVisible(null, true, false);
                            }
                        }
                    }
                    break;

                case ECommandNumber.SetActiveDevice:
                    {
                        if (!Singletons.ControllerObj.IsTicketKnown(item.TicketID, true))
                        {
                            return; // ignore
                        }

                        // Failures show their own large error message and return false. A
                        // partially failed file system open still counts as success.
                        if (!SetActiveDeviceReceived(item.ErrorCode))
                        {
                            return; // no change in the device status, exit
                        }

                        Singletons.MainFormObj.ShowBusyHomeAndCatalogs(Singletons.LangObj.GetString("HomePanel.Offline.ActivatingDevice"), true);

                        // The null check comes after the busy message, so the busy view must be
                        // hidden again before leaving.
                        IDevice receivedDevice = (IDevice)item.Object;

                        // Empty device list?
                        if (receivedDevice == null)
                        {
                            Singletons.MainFormObj.ShowBusyHomeAndCatalogs("", false);
                            Singletons.MainFormObj.SetOnlineStatus(false);
                            return;
                        }

                        // Set connected status according to active device
                        Singletons.MainFormObj.SetDeviceConnectionStatus(receivedDevice.IsConnected);

                        // Store active phone
                        m_activeDevice = receivedDevice;

                        // Set connection status
                        SetConnectionTypeImage(receivedDevice);

                        // Get active device
                        ulong ticket = Singletons.EngineObj.EnqueueCommand(new CommandItem(ECommandNumber.GetActiveDevice));
                        // The device state is stored and the image set before the follow-up
                        // GetActiveDevice, whose result starts the server connection.
                        Singletons.ControllerObj.MakeTicketKnown(ticket);

                        // We need to do this for sure now because active compatible phone is chosen and ui refreshed
                        Singletons.MainFormObj.SetNonCompatibleDevice(false);

                        // Load skin for this device if it is available the elsewise default skin will be used.
                        // Also update skin for all skinning listeners too.
                        SkinLoader.LoadSkin(receivedDevice.DeviceModel, null);
                        // Listeners are notified only after the model's skin has loaded, so they
                        // read the new skin.
                        Singletons.MainFormObj.SkinningListeners.Invoke();
                    }
                    break;

                case ECommandNumber.GetMemoryStatuses:
                    {
                        SetMemoryStatuses((List<MemoryStatus>)item.Object);
                    }
                    break;

                // Phone connected, refresh devices with it as the activation target
                case ECommandNumber.PhoneConnected:
                    {
                        IDevice device = (IDevice)item.Object;
                        ulong ticket = Singletons.EngineObj.EnqueueCommand(new CommandItem(ECommandNumber.GetDevices));
                        // The newly connected device becomes the activation target of the refresh.
                        Singletons.ControllerObj.MakeTicketKnown(ETicketTarget.PhoneHandler, device, ticket);
                    }
                    break;

                case ECommandNumber.PhoneDisconnected:
                    {
                        IDevice device = item.Object as IDevice;
                        if (m_activeDevice != null &&
                             device != null && m_activeDevice.SerialNumber == device.SerialNumber)
                        {
                            // This only applies when the disconnected device is the active one.
                            // Memory polling stops and restarts when paths for a device arrive
                            // again.
                            m_memoryStatusTimer.Stop();

                            // Turn off connection status
                            Singletons.MainFormObj.SetDeviceConnectionStatus(false);

                            // Show server connection lost
                            BaseDialog.ShowMessageDialog(Singletons.MainFormObj,
                                "Nokia Download!",
                                Singletons.LangObj.GetString("ErrorMsg.ConnectionLost"));
                        }
                    }
                    break;

                // Paths are ready.
                case ECommandNumber.GetPathsByDeviceSerialAsPathReceived:
                    // Polling starts only once device paths exist. The first tick comes 15 s
                    // later.
                    m_memoryStatusTimer.Start();
                    // The whole path map is replaced on each result.
                    m_DevicePaths = (Dictionary<string, string>)item.Object;
                    break;

                case ECommandNumber.NetServerConnect:

                    Aldavo.Common.DataTypes.Configuration10.ConfigurationResponse conf
                        = (Aldavo.Common.DataTypes.Configuration10.ConfigurationResponse)item.Object;
                    // A failed connect leaves the exception counter untouched.
                    if (item.ErrorCode != AldavoError.Success)
                    {
                        break;
                    }

                    m_exceptionCount = 0;

                    // PC Client config
                    if (conf != null && conf.ClientConfiguration != null &&
                        conf.ClientConfiguration.PCClientConfiguration != null)
                    {
                        Dictionary<string, string> PCClientConfigurations = conf.ClientConfiguration.PCClientConfiguration.PCClientConfigurations;
                        string deviceImageUri = null;
                        // The image download is triggered only when the server config holds a
                        // "deviceImage" entry.
                        if (PCClientConfigurations.TryGetValue("deviceImage", out deviceImageUri))
                        {
                            TriggerDeviceImageDownload(deviceImageUri);
                        }
                    }

                    // Actions from server
                    if (conf != null && conf.ActionRequest != null)
                    {
                        foreach (KeyValuePair<string, Aldavo.Common.DataTypes.Configuration10.Action> entry in conf.ActionRequest)
                        {
                            Aldavo.Common.DataTypes.Configuration10.Action action = entry.Value;
                            // Only "pcclient" actions are processed here. "client" update actions
                            // are looked for below.
                            if (action.Target == "pcclient")
                            {
                                ProcessPCClientAction(action);
                            }
                        }
                    }

                    // This block only runs for connects flagged through Object2 whose device has
                    // its file system open.
                    if (item.Object2 != null && ActiveDevice.IsFileSystemOpen)
                    {
                        // Check whether the force some action
                        bool forceMobClient = false;
                        if (null == conf
                            || null == conf.ActionRequest)
                        {
                            // With no action requests at all, the device is treated as lacking a
                            // compatible mobile client.
                            forceMobClient = true;
                        }
                        else
                        {
                            bool forceUpdateExist = false;
                            Aldavo.Common.DataTypes.Configuration10.Action action = null;
                            // The loop breaks on the first client update, so action still refers
                            // to that update when it is used below.
                            foreach (var entry in conf.ActionRequest)
                            {
                                action = entry.Value;
                                if (!String.IsNullOrEmpty(action.Target) &&
                                    !String.IsNullOrEmpty(action.Type) &&
                                    action.Target.Equals("client") &&
                                    action.Type.Equals("update"))
                                {
                                    forceUpdateExist = true;
                                    break;
                                }
                            }
                            if (forceUpdateExist)
                            {
                                // show this confirmation dialog. 
                                DialogResult result = BaseDialog.ShowConfirmationDialog(
                                    Singletons.MainFormObj,
                                    "Nokia Download!",
                                    "",
                                    Singletons.LangObj.GetString("MessageBox.DownloadMobileClient"),
                                    "", "");
                                if (DialogResult.OK == result)
                                {
                                    //if answer is OK will download and install without other checks

                                    CommandItem downloadCommandItem = new CommandItem(ECommandNumber.DownloadClientUpdate);
                                    downloadCommandItem.Object = action;
                                    // The download is named using the localized mobile-client
                                    // format and the offered version.
                                    downloadCommandItem.Object2 = String.Format(Singletons.LangObj.GetString("ClientName.Mobile.WithVersion"),action.UpdateDetails.Version);
                                    ulong downloadTicket = Singletons.EngineObj.EnqueueCommand(downloadCommandItem);
                                    Singletons.ControllerObj.MakeTicketKnown(downloadTicket);
                                }
                                else
                                {
                                    // show that Device is not available
                                    Singletons.MainFormObj.SetNonCompatibleDevice(true);
                                }

                            }
                            else
                            {
                                forceMobClient = true;
                            }


                        }
                        // Validity is changed on the local device object only, as the following
                        // comment says.
                        if (forceMobClient)
                        {
                            // No config request received -> not compatible client
                            Singletons.MainFormObj.SetNonCompatibleDevice(true);

                            // Client marked non compatible in engine
                            m_activeDevice.DeviceValidity = EDeviceValidity.ClientNotCompatible;
                        }
                    }
                    break;

                case ECommandNumber.MobileClientInstalled:
                    {
                        // After a mobile client install, the devices are refreshed only while the
                        // active device is still not catalogs-compatible.
                        if (!ActiveDevice.IsCatalogsCompatible)
                        {
                            Singletons.ControllerObj.MakeTicketKnown(Singletons.EngineObj.EnqueueCommand(new CommandItem(ECommandNumber.GetDevices)));
                        }
                    }
                    break;

                default:
                    {
                        // All good
                        break;
                    }

            }
        }

        private void SetConnectionTypeImage(IDevice device)
        {
            Singletons.MainFormObj.phoneCombo.SelectedItem = device.FriendlyName;

            // Only the first media type decides the icon, so MediaTypes must hold at least one
            // entry. EOther and any unlisted value leave the icon as the previous device left it.
            switch (device.MediaTypes[0])
            {
                case (int)EMediaTypes.ENone:
                case (int)EMediaTypes.EStorage:
                    {
                        // Disable connection image
                        Singletons.MainFormObj.connectionTypeImage.Visible = false;
                        break;
                    }

                case (int)EMediaTypes.EBtobex:
                    {
                        Singletons.MainFormObj.connectionTypeImage.BackgroundImage =
                            SkinLoader.GetBitmap("PNG10004");
                        Singletons.MainFormObj.connectionTypeImage.Visible = true;
                        break;
                    }

                case (int)EMediaTypes.EPcsuite:
                    {
                        Singletons.MainFormObj.connectionTypeImage.BackgroundImage =
                            SkinLoader.GetBitmap("PNG10005");
                        Singletons.MainFormObj.connectionTypeImage.Visible = true;
                        break;
                    }

                case (int)EMediaTypes.EDatacable:
                    {
                        Singletons.MainFormObj.connectionTypeImage.BackgroundImage =
                            SkinLoader.GetBitmap("PNG10006");
                        Singletons.MainFormObj.connectionTypeImage.Visible = true;
                        break;
                    }

                case (int)EMediaTypes.EOther:
                    {
                        break;
                    }
            }

        }


        /// <summary>
        /// Called by controller listener interface before the event is passed to all other listeners
        /// </summary>
        /// <param name="item"> A command that was completed by engine thread</param>
        public void HandleControllerEventEngineThread(CommandItem item, IEngine engine, ISettings settings)
        {
            // Not used.
        }

        /// <summary>
        /// This method uses controller interface to listen to command completions
        /// </summary>
        public void AddMeToControllerListener()
        {
            // The handler registers for UI-thread delivery, so all branches may touch controls
            // directly.
            Singletons.ControllerObj.AddListenerUIThread(this);
        }

        /// <summary>
        /// Handles engine exception error
        /// </summary>
        /// <returns>True if no more handling is needed. False means that the 
        /// calling function can continue its own error handling</returns>
        public bool HandleEngineExceptionError()
        {
            m_exceptionCount++;

            // Engine connection to active device was lost while
            // in filesystem mode.
            if (ActiveDevice != null &&
                 ActiveDevice.IsFileSystemOpen &&
                 !ActiveDevice.IsCatalogsCompatible)
            {
                // Yield
                return true;
            }

            // Find some suitable device to be set as active
            // (considering also a special case when only PC client is installed)
            IDevice phone = null;
            // The counter picks the recovery strategy. On the first exception (count 1) the
            // current active device is retried. From count 2 to 9 it prefers another connected
            // device, then any other device. From count 10 on nothing is chosen and only a plain
            // device refresh is queued. A successful NetServerConnect resets the counter to zero.
            if (m_exceptionCount < 2)
            {
                // First time try first current active device with fs mounted
                phone = ActiveDevice;
            }

            // This loop only looks for a different device that is connected. When ActiveDevice is
            // null both loops skip every entry, so the plain refresh below runs.
            foreach (IDevice device in m_DeviceList) 
            {
                if (ActiveDevice != null
                     && ActiveDevice.SerialNumber != device.SerialNumber
                     && m_exceptionCount < 10
                     && device.IsConnected && phone == null)
                {
                    phone = device;
                    break;
                }
            }

            // This runs only if no connected alternative was found. It takes the first device
            // whose serial differs from the active one, connected or not.
            foreach (IDevice device in m_DeviceList) 
            {
                if (ActiveDevice != null &&
                    ActiveDevice.SerialNumber != device.SerialNumber &&
                    m_exceptionCount < 10
                    && phone == null)
                {
                    phone = device;
                    break;
                }
            }

            // Make phone active
            if (phone != null)
            {
                // Refresh devices with the phone as the activation target
                CommandItem item = new CommandItem(ECommandNumber.GetDevices);
                ulong ticket = Singletons.EngineObj.EnqueueCommand(item);
                // The device is stored as ticket info, so the GetDevices result activates it by
                // serial number.
                Singletons.ControllerObj.MakeTicketKnown(ETicketTarget.PhoneHandler, phone, ticket);

                return false; // continue with the exception handler
            }

            // Refresh phones, list is empty
            Singletons.ControllerObj.MakeTicketKnown(Singletons.EngineObj.EnqueueCommand(new CommandItem(ECommandNumber.GetDevices)));

            // Continue error handling
            return false;
        }

        /// <summary>
        /// Changes the active phone and updates phone list to device selection listbox
        /// </summary>
        /// <param name="index"> Index of the phone in the list</param>
        public void ChangePhone(int index)
        {
            // An index outside the list is ignored without feedback.
            if (index < m_DeviceList.Count &&
                    index >= 0)
            {
                // Get phone at index
                IDevice phone = m_DeviceList[index];

                // Refresh devices with the phone as the activation target
                CommandItem item = new CommandItem(ECommandNumber.GetDevices);
                ulong ticket = Singletons.EngineObj.EnqueueCommand(item);
                Singletons.ControllerObj.MakeTicketKnown(ETicketTarget.PhoneHandler, phone, ticket);
                // The busy view stays until the refresh has activated the device.
                Singletons.MainFormObj.ShowBusyHomeAndCatalogs(Singletons.LangObj.GetString("HomePanel.Offline.ActivatingDevice"), true);
            }
        }

        /// <summary>
        /// Deletes a device
        /// </summary>
        /// <param name="index">Index of the device to be deleted</param>
        public void DeleteDevice(int index)
        {
            if (m_DeviceList.Count > index && index >= 0)
            {
                IDevice device = m_DeviceList[index];

                // A connected device cannot be removed. The error is shown and nothing is queued.
                if (device.IsConnected)
                {
                    BaseDialog.ShowErrorDialog(Singletons.MainFormObj,
                        "",
                        "ErrorMsg.RemovingConnectedDevice");
                    return;
                }

                // Removing the last device closes the application after confirmation.
                if (m_DeviceList.Count == 1)
                {
                    DialogResult dialogResult = BaseDialog.ShowConfirmationDialog(
                        Singletons.MainFormObj, "Nokia Download!", "", 
                        Singletons.LangObj.GetString("MessageBox.NoDevice"), "", "");
                    
                    if (dialogResult == DialogResult.OK)
                    {
                        // close the application
                        Singletons.MainFormObj.ForceKill = true;

                        // Remove device from list
                        CommandItem item = new CommandItem(ECommandNumber.RemoveDevice);
                        item.Object = device;
                        Singletons.EngineObj.EnqueueCommand(item);
                        Singletons.MainFormObj.Close();
                    }
                }
                else
                {
                    DialogResult dialogResult = BaseDialog.ShowConfirmationDialog(
                        Singletons.MainFormObj,
                        "Nokia Download!",
                        "",
                        string.Format(
                            Singletons.LangObj.GetString("Dialog.DeleteDeviceConfirmation.Text"), 
                            device.FriendlyName), "", "");

                    if (dialogResult == DialogResult.OK)
                    {
                        // Remove device from list
                        CommandItem item = new CommandItem(ECommandNumber.RemoveDevice);
                        item.Object = device;
                        Singletons.EngineObj.EnqueueCommand(item);
    
                    }
                }
            }
        }

        /// <summary>
        /// Set Device and HDD memory status visibility and bar
        /// </summary>
        /// <param name="memoryStatus">List of memory status data sets</param>
        /// <returns>Error</returns>
        public AldavoError SetMemoryStatuses(List<MemoryStatus> memoryStatus)
        {
            AldavoError err = AldavoError.Success;

            bool SDCardExists = false;

            // Loop data sets to set available memory values for device (internal/external)
            if (memoryStatus != null)
            {
                List<MemoryStatus> externalMem = new List<MemoryStatus>();
                List<MemoryStatus> internalMem = new List<MemoryStatus>();
                int memSetAmount = memoryStatus.Count;

                for (int i = 0; i < memSetAmount; i++)
                {
                    // Free space is stored per drive letter on every poll and entries are never
                    // removed. long.Parse throws on a non-numeric amount, which stops the whole
                    // update.
                    m_freeSpaceOnDisk[memoryStatus[i].DriveLetter] = long.Parse(memoryStatus[i].AvailableAmount);

                    // Determine the media type
                    if (memoryStatus[i].MediaType.Equals("device") ||
                            memoryStatus[i].MediaType.Equals("harddrive"))
                    {
                        // Phone memory
                        internalMem.Add(memoryStatus[i]);


                        Singletons.MainFormObj.PhoneMemoryBarInternal.Visible = true;
                        Singletons.MainFormObj.DeviceMemoryInternalLabel.Visible = true;
                    }
                    else if (memoryStatus[i].MediaType.Equals("memcard"))
                    {
                        // SD card
                        externalMem.Add(memoryStatus[i]);

                        Singletons.MainFormObj.PhoneMemoryBarExternal.Visible = true;
                        Singletons.MainFormObj.DeviceMemoryExternalLabel.Visible = true;
                        SDCardExists = true;
                    }
                }

                // Store these tooltips
                UpdateProgressBar(internalMem, Singletons.MainFormObj.PhoneMemoryBarInternal);

                // The external bar is hidden whenever a poll reports no memory card. The internal
                // bar is never hidden here.
                if (!SDCardExists)
                {
                    Singletons.MainFormObj.PhoneMemoryBarExternal.Visible = false;
                    Singletons.MainFormObj.DeviceMemoryExternalLabel.Visible = false;
                }
                else
                {
                    UpdateProgressBar(externalMem, Singletons.MainFormObj.PhoneMemoryBarExternal);
                }
            }
            else
            {
                // Error
                err = AldavoError.BadParameter;
            }

            return err;
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Update sidebars Phone memory progress bar
        /// </summary>
        /// <param name="memoryStatus">List of MemoryStatus that contains drives for Phone memory or Hard drive</param>
        /// <returns>Error</returns>
        public AldavoError UpdateProgressBar(List<MemoryStatus> memoryStatus, PhoneMemoryBar memorybar)
        {
            // Get percent for the progress bar
            int percent = GetPercent(memoryStatus);

            // Update bar
            memorybar.SetPercent(percent);

            //List for sorting out memoryStatuses, Devicememory and Harddrive memory
            List<MemoryStatus> devMemStatus = new List<MemoryStatus>();
            List<MemoryStatus> hddMemStatus = new List<MemoryStatus>();

            // Anything that is not "harddrive" counts as device memory, including a memory card
            // list passed for the external bar.
            foreach (MemoryStatus status in memoryStatus)
            {
                if (status.MediaType == "harddrive")
                {
                    hddMemStatus.Add(status);
                }
                else
                {
                    devMemStatus.Add(status);
                }
            } // foreach ends


            // With an empty list neither branch runs. The bar shows 0 and keeps its old tooltip.
            if (hddMemStatus.Count == 0 && devMemStatus.Count > 0)
            {
                // Bytes to KB by integer division, e.g. 5,242,880 used bytes gives 5120.
                long usedKBytes = GetUsedAmount(devMemStatus) / 1024;
                memorybar.SetToolTip(String.Format(Singletons.LangObj.GetString("DevicePanel.Tooltip"), 
                        percent.ToString(), usedKBytes.ToString()));
            }
            
            else if (hddMemStatus.Count > 0)
            {// if ends
                // The bar shows the combined percent, while the tooltip splits device and hard
                // disk figures into two lines.
                int percentDevice = GetPercent(devMemStatus);
                int percentHard = GetPercent(hddMemStatus);

                long usedDeviceKBytes = GetUsedAmount(devMemStatus) / 1024;
                long usedHardKBytes = GetUsedAmount(hddMemStatus) / 1024;

                memorybar.SetToolTip(String.Format(Singletons.LangObj.GetString("DevicePanel.TooltipDeviceMemory"),
                        percentDevice.ToString(), usedDeviceKBytes.ToString()) +
                        "\r\n" +
                        String.Format(Singletons.LangObj.GetString("DevicePanel.TooltipHardDiskMemory"),
                        percentHard.ToString(), usedHardKBytes.ToString()));

            }// if else ends

            return AldavoError.Success;
        }

        /// <summary>
        /// Get the rounded percent from values
        /// </summary>
        /// <param name="memoryStatus">List containing information of drives, the
        /// objects themselves</param>
        /// <returns>Percent</returns>
        private int GetPercent(List<MemoryStatus> memoryStatus)
        {
            int percent = 0;

            //Calculate percent
            double totalMem = GetTotalAmount(memoryStatus);
            double usedMem = GetUsedAmount(memoryStatus);
            double rawValue = 0;
            // A total of 0 leaves the percent at 0, which avoids dividing by zero.
            if (totalMem > 0)
            {
                rawValue = (usedMem / totalMem) * 100.0f;
            }

            // Round
            if (rawValue <= 1 && rawValue > 0)
            {
                percent = 1;
            }
            else
            {
                percent = (int)rawValue;
            }

            return percent;
        }

        /// <summary>
        /// Get the total amount of memory from all drives.
        /// </summary>
        /// <param name="memoryStatus">List containing information of drives, the
        /// objects themselves</param>
        /// <returns>The amount of memory in Bytes</returns>
        private long GetTotalAmount(List<MemoryStatus> memoryStatus)
        {
            // Loop received status results
            long AMOUNT = 0;
            foreach (MemoryStatus memStatus in memoryStatus)
            {
                AMOUNT += long.Parse(memStatus.TotalAmount);
            } // foreach ends

            return AMOUNT;
        }

        /// <summary>
        /// Get the total amount of used memory from all drives.
        /// </summary>
        /// <param name="memoryStatus">List containing information of drives, the
        /// objects themselves</param>
        /// <returns>The amount of used memory in Bytes</returns>
        private long GetUsedAmount(List<MemoryStatus> memoryStatus)
        {
            // Loop received status results
            long used = 0;
            foreach (MemoryStatus memStatus in memoryStatus)
            {
                // Calculate the difference between total and available amount
                used += long.Parse(memStatus.TotalAmount) - long.Parse(memStatus.AvailableAmount);
            } // foreach ends

            return used;
        }
        #endregion

        #region Public properties

        /// <summary>
        /// Gets active phone
        /// </summary>
        public IDevice ActiveDevice
        {
            get { return m_activeDevice; }
        }

        public Dictionary<string, string> DevicePaths
        {
            get { return m_DevicePaths; }
        }

        /// <summary>
        /// Informs the available amount to given drive
        /// </summary>
        /// <param name="drive">Letter of the disk</param>
        /// <returns>Number of bytes in the drive</returns>
        public long GetFreeSpace(String drive)
        {
            // An unknown drive reports 0 free bytes, the same as a full drive. Keys match exactly
            // as stored from the memory statuses.
            if (m_freeSpaceOnDisk.ContainsKey(drive))
            {
                return m_freeSpaceOnDisk[drive];
            }

            return 0;
        }

        /// <summary>
        /// Get device image from the device archive of the given model, falling
        /// back to the skin's default device image.
        /// </summary>
        private Bitmap ReadDeviceImage(String deviceModelName)
        {
            Bitmap retImage = null;

            // The archive is expected at <devices folder>/<model>_device.zip.
            String archiveName = Folders.GetDevicesFolder() +
                Path.DirectorySeparatorChar +
                deviceModelName + "_device.zip";

            // Read from device folder
            if ((retImage = ReadDeviceImageFromArchive(archiveName)) == null)
            {
                // Read from skin package
                retImage = SkinGetter.GetBitmap("PNG2014");
            }

            return retImage;
        }

        /// <summary>
        /// Read device image from given zip file.
        /// </summary>
        /// <param name="archiveName"> Name of the devic image archive file</param>
        /// <returns> Device image or null if failure</returns>
        private Bitmap ReadDeviceImageFromArchive(String archiveName)
        {
            ZipDeviceReader moduleReader = new ZipDeviceReader();
            Bitmap retImage = null;
            try
            {
                // Read device image, if available
                if (moduleReader.OpenArchive(archiveName, null
                                             ) == (uint)AldavoError.Success)
                {
                    retImage = moduleReader.GetDeviceImage();
                }
            }
            catch (Exception)
            {
                // Not found. Return null.
            }
            finally
            {
                // CloseArchive runs even when opening failed or threw.
                moduleReader.CloseArchive();
            }
            return retImage;
        }

        /// <summary>  
        /// Callback from device image file download  
        /// </summary>  
        /// <param name="sender">FileDownload object</param>  
        /// <param name="status">Download status</param>  
        /// <param name="fileName">Downloaded file</param>  
        private void OnDownloadCompleted(object sender, uint status, String fileName)
        {
            // Ignore cancels
            if ((uint)AldavoError.Cancelled == status)
            {
                // Cancelled downloads keep the current image.
                return;
            }

            // Check whether the file name is what we have been expecting
            String modelName = ActiveDevice.DeviceModel;
            // The extension-less name must be "<model>_device" for the current active device. A
            // file for another model is ignored, e.g. after switching devices mid-download.
            if (!Path.GetFileNameWithoutExtension(fileName).Equals(modelName + "_device"))
            {
                return;
            }

            // Load again if the file has been changed (replaced with official one) or if a default image is still displayed
            Bitmap retImage;
            // Failed statuses other than cancel also end here, showing the skin's default image.
            if ((retImage = ReadDeviceImageFromArchive(fileName)) == null)
            {
                retImage = SkinGetter.GetBitmap("PNG2014");
            }

            Singletons.MainFormObj.PhoneImage = retImage;
        }

        public void TriggerDeviceImageDownload(String deviceImageUri)
        {
            // Stop downloading if the device image already exists. Always re-download the device if it is the offered default device image or if user does not have the default device image (the exact name of device image is unknown at this point if device model is different). 
            String downloadPath = Folders.GetDevicesFolder() + "\\";
            String imageFileName = Path.GetFileName(deviceImageUri);
            String fileName = downloadPath + imageFileName;

            // If a device image already exists
            OnDeviceImageRename(null, ref fileName);
            if (File.Exists(fileName))
            {
                // This reuses the completion path so an existing archive is shown the same way as
                // a fresh download.
                OnDownloadCompleted(null, (uint)AldavoError.Success, fileName);
                return;
            }

            FileDownload download = new FileDownload(deviceImageUri, String.Empty,
                    Singletons.EngineObj, Singletons.SettingsObj, 
                    downloadPath);
            download.AddProgressCompletedListener(
                new ProgressCompletedHandler(OnDownloadCompleted));
            // The downloaded file gets the same model-based name, so it passes the name check in
            // OnDownloadCompleted.
            download.OnUserRenameFile =
                                     new FileDownload.UserRenameFileCallback(
                                     OnDeviceImageRename);
            download.Silent = true;

            CommandItem item = new CommandItem(ECommandNumber.DownloadFileByURL);
            item.Object = download;
            Singletons.EngineObj.EnqueueCommand(item);
        }

        /// <summary>
        /// Renames the device image before downloading so that it is named after the active device model
        /// </summary>    
        /// <param name="download">Download instance</param>
        /// <param name="fileName">The current filename to set</param> 
        private bool OnDeviceImageRename(FileDownload download, ref String fileName)
        {
            bool nameChanged = false;

            String directory = Path.GetDirectoryName(fileName);
            String newFileName = directory + "\\" + ActiveDevice.DeviceModel + "_device.zip";

            // This returns true only when the name actually changed. The download argument is not
            // used.
            if (nameChanged = !String.Equals(newFileName, fileName))
            {
                fileName = newFileName;
            }

            return nameChanged;
        }

        /// <summary>
        /// Handles ActiveDevice received error. Informs the UI slot that handles
        /// the rest
        /// </summary>
        /// <param name="error">Error code</param>
        private bool SetActiveDeviceReceived(AldavoError error)
        {
            MainForm mainForm = Singletons.MainFormObj;

            // Success
            if (error == AldavoError.Success)
            {
                // all good
                return true;
            }

            // Device not compatible
            if (AldavoError.DeviceNotCompatibleError == error)
            {
                mainForm.ShowLargeErrorMessage(true,
                    "ErrorMsg.Failed.DeviceNotCompatible", "");

                // Not all good
                return false;
            }

            // Corrupt or invalid device information.
            else if (AldavoError.ClientNotCompatibleError == error
                        || AldavoError.InvalidDeviceInformationError == error)
            {
                mainForm.ShowLargeErrorMessage(true,
                    "ErrorMsg.InvalidDeviceInformation", "");

                // Not all good
                return false;
            }

            // No network info
            else if (AldavoError.NetworkInformationNotFoundErr == error)
            {
                mainForm.ShowLargeErrorMessage(true,
                    "ErrorMsg.NetworkInfoNotFound", "");

                // Not all good
                return false;
            }

            // File system open error
            else if (AldavoError.FileSystemOpenError == error)
            {
                mainForm.ShowLargeErrorMessage(true,
                    "ErrorMsg.FileSystemOpenError", "");

                // Not all good
                return false;
            }

            // File system open partially successf
            else if (error == AldavoError.FilesystemOpenPartiallyFailedError)
            {
                return true; // ok  
            }

            // General error
            mainForm.ShowLargeErrorMessage(true,
                "ErrorMsg.Connection.OfflineHeader", "ErrorMsg.Failed.General");

            // Not all good
            return false;
        }

        private void ProcessPCClientAction(Aldavo.Common.DataTypes.Configuration10.Action action)
        {
            switch (action.Type)
            {
                case "update":
                    // Non-forced updates also require AllowUpdate. Forced updates bypass that
                    // setting.
                    if (!action.Force)
                    {
                        if(!Singletons.SettingsObj.AllowUpdate) return;
                    }

                    // The version check applies to forced updates too.
                    if (!requiresUpdate(action, Singletons.SettingsObj.RunningVersion)) return;

                    // The URI plus id, URL-encoded, gives the download its name argument.
                    string safeVersionName = System.Web.HttpUtility.UrlEncode(action.UpdateDetails.Uri + "_" + action.UpdateDetails.Id);
                    LocalizationProvider lang = Singletons.LangObj;

                    FileDownload download = new FileDownload(action.UpdateDetails.Uri, safeVersionName, Singletons.EngineObj, Singletons.SettingsObj, Folders.GetTempFolder(Singletons.SettingsObj) + @"\");
                    download.Name = String.Format(lang.GetString("ClientName.PC.WithVersion"), action.UpdateDetails.Version);
                    // Forced updates download at once. Otherwise the download command travels
                    // inside the notification instead of being queued.
                    if (action.Force)
                    {
                        CommandItem commandItem = new CommandItem(ECommandNumber.DownloadFileByURL);
                        download.AddProgressCompletedListener(
                            new ProgressCompletedHandler(OnPCClientForceUpdateDownloadCompleted));
                        commandItem.Object = download;
                        Singletons.EngineObj.EnqueueCommand(commandItem);
                    }
                    else
                    {
                        NotificationMessage notificationMsg = new NotificationMessage();
                        notificationMsg.Name = lang.GetString("Notification.SoftwareUpdate");
                        notificationMsg.Description = lang.GetString("Notification.SoftwareUpdate");
                        notificationMsg.MessageType = NotificationMessageType.Other;

                        notificationMsg.CommandItem = new CommandItem(ECommandNumber.DownloadFileByURL);
                        download.AddProgressCompletedListener(
                            new ProgressCompletedHandler(OnPCClientUpdateDownloadCompleted));
                        notificationMsg.CommandItem.Object = download;

                        CommandItem item = new CommandItem(ECommandNumber.ShowNotificationMessage);
                        item.Object = notificationMsg;
                        Singletons.EngineObj.EnqueueCommand(item);
                    }
                    break;
            }
        }

        private void OnPCClientUpdateDownloadCompleted(Object sender, uint status, String fileName)
        {
            // When called off the UI thread, the callback is re-invoked on the form's thread and
            // this call returns.
            if (ProgressMonitorUtil.CheckInvokeRequiredOnMonitorProcessCompletedCallback(Singletons.MainFormObj, 
                        new ProgressCompletedHandler(OnPCClientUpdateDownloadCompleted), sender, status, fileName))
            {
                return;
            }

            ProgressMonitorUtil.HandleOnMonitorProcessCompletedCallback(Singletons.MainFormObj, 
                new ProgressMonitorUtil.ComposeDownloadCompletedNotifyMessage(OnPCClientUpdateDownloadCompletedMessage),
                new ProgressMonitorUtil.ComposeCustomActionOnDownloadComplete(OnPCClientUpdateDownloadCompletedAction),
                sender, status, fileName);
        }

        private void OnPCClientUpdateDownloadCompletedAction(out CommandItem customAction, Control ctrl, Object sender, uint status, String fileName)
        {
            customAction = null;
            // Only a successful download yields an install action.
            if (status != (uint)AldavoError.Success)
            {
                return;
            }

            ProcessStartInfo info = new ProcessStartInfo();
            info.CreateNoWindow = false;
            info.FileName = fileName;
            info.UseShellExecute = true;
            // The shell "open" verb starts the installer, with the working directory set to the
            // file's folder.
            info.Verb = "open";
            info.WorkingDirectory = Path.GetDirectoryName(Path.GetFullPath(fileName));
            customAction = new CommandItem(ECommandNumber.StartMsiSyncProcess);
            customAction.Object = info;

            // Quit PC Client
            customAction.Object2 = new CommandItem(ECommandNumber.ForceKill);
        }

        private void OnPCClientUpdateDownloadCompletedMessage(NotificationMessage msg, Object sender, uint status, String fileName)
        {
            LocalizationProvider lang = Singletons.LangObj;
            msg.Name = "Nokia Download!";
            msg.MessageType = NotificationMessageType.Other;
            if (status == (uint)AldavoError.Success)
            {
                msg.Description = lang.GetString("MessageBox.UpdateSoftware");
                msg.NotificationForum = NotificationForum.Immediate;
            } 
            else if (status == (uint)AldavoError.UserCancel)
            {
                msg.Description = lang.GetString("Notification.DownloadCancelled");
                msg.NotificationForum = NotificationForum.SplashScreen;
            } 
            else
            {
                msg.Description = lang.GetString("ErrorMsg.Failed.Download");
                msg.NotificationForum = NotificationForum.SplashScreen;
            }
        }

        private void OnPCClientForceUpdateDownloadCompleted(Object sender, uint status, String fileName)
        {
            if (ProgressMonitorUtil.CheckInvokeRequiredOnMonitorProcessCompletedCallback(Singletons.MainFormObj, 
                        new ProgressCompletedHandler(OnPCClientForceUpdateDownloadCompleted), sender, status, fileName))
            {
                return;
            }

            ProgressMonitorUtil.HandleOnMonitorProcessCompletedCallback(Singletons.MainFormObj, 
                new ProgressMonitorUtil.ComposeDownloadCompletedNotifyMessage(OnPCClientForceUpdateDownloadCompletedMessage),
                new ProgressMonitorUtil.ComposeCustomActionOnDownloadComplete(OnPCClientUpdateDownloadCompletedAction),
                sender, status, fileName);
        }

        private void OnPCClientForceUpdateDownloadCompletedMessage(NotificationMessage msg, Object sender, uint status, String fileName)
        {
            LocalizationProvider lang = Singletons.LangObj;
            msg.Name = "Nokia Download!";
            msg.MessageType = NotificationMessageType.Other;
            if (status == (uint)AldavoError.Success)
            {
                msg.Description = lang.GetString("MessageBox.UpdateSoftware");
                // A forced update's success is shown as Critical instead of Immediate. A user
                // cancel has no separate branch and counts as a failed download.
                msg.NotificationForum = NotificationForum.Critical;
            }
            else
            {
                msg.Description = lang.GetString("ErrorMsg.Failed.Download");
                msg.NotificationForum = NotificationForum.SplashScreen;
            }
        }

        /// <summary>
        /// Identifies if the PC client should update itself
        /// </summary>
        /// <param name="action">Update action holding the offered version</param>
        /// <param name="currentVersion">Version of the running client</param>
        /// <returns>True if the offered version is missing or newer than the version we already have</returns>
        private bool requiresUpdate(Aldavo.Common.DataTypes.Configuration10.Action action, Version currentVersion)
        {
            // A missing or empty offered version always counts as requiring an update.
            if (action.UpdateDetails.Version == null || action.UpdateDetails.Version.Equals(String.Empty)) return true;

            // Version throws on a malformed string.
            Version comparedVersion = new Version(action.UpdateDetails.Version);

            return currentVersion.CompareTo(comparedVersion) < 0;
        }
        #endregion
    }
}
