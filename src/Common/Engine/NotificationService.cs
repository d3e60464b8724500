using System.Collections.Generic;
using Aldavo.Common;
using Aldavo.Common.DataTypes;
using Aldavo.Common.DataTypes.PurchaseSync;
using Aldavo.Common.Queueing;
using Common;

namespace Engine
{
    /// <summary>
    /// The notifications. A request (SHOW_NOTIFICATION_MSG, SCShowNotification... all one value with
    /// QI_NOTIFICATION) goes back as QI_NOTIFICATION, which the panel reads on the engine thread for dialogs
    /// and new-item rows (keyed by their HistoryData); any other row goes back as UI_ADD_NOTIFICATION, which the
    /// panel reads on the UI thread. Reports UI_REMOVE_DATA_ENTRY when a purchase has been copied to the phone,
    /// and UE_CONNECTION_INTERRUPTED when the active phone is unplugged.
    /// </summary>
    public class NotificationService
    {
        #region Members
        private readonly MainEngine m_engine;
        #endregion

        /// <summary>
        /// Registers the notification commands and listens for phone copies and unplugged phones.
        /// </summary>
        public NotificationService(MainEngine engine)
        {
            m_engine = engine;
            engine.Handle(ECommandNumber.QI_NOTIFICATION, OnNotification);
            engine.Handle(ECommandNumber.CMD_NOTIFICATION_KEY_DELETE_BY_BUTTON, OnDeleteByButton);
            engine.EngineDispatcher.EngineEvent.AddListener(OnEngineEvent);
        }

        #region Commands
        /// <summary>
        /// A row the panel shows from the UI thread (text, a download offered) goes back as UI_ADD_NOTIFICATION;
        /// a dialog or a new-item row stays QI_NOTIFICATION.
        /// </summary>
        private void OnNotification(CommandItem item)
        {
            NotificationMessage message = (NotificationMessage)item.Object;
            bool dialog = message.NotificationForum == NotificationForum.YESNO || message.NotificationForum == NotificationForum.OK
                || message.NotificationForum == NotificationForum.OK_CANCEL;
            if (!dialog && !(message.CommandItem != null && message.CommandItem.Object is HistoryData))
            {
                item.CommandNumber = ECommandNumber.UI_ADD_NOTIFICATION;
            }
        }

        /// <summary>
        /// The user dismissed a row (Object2 its key): the purchase is no longer new, as when it is
        /// dismissed in My Downloads.
        /// </summary>
        private void OnDeleteByButton(CommandItem item)
        {
            CommandItem reset = new CommandItem(ECommandNumber.ResetSinglePurchaseNotification);
            reset.Object2 = item.Object2;
            m_engine.EnqueueCommand(reset);
        }
        #endregion

        private void OnEngineEvent(CommandItem item, IEngine engine, ISettings settings)
        {
            List<BaseFileTransferInfo> batch = item.Object as List<BaseFileTransferInfo>;
            if (item.CommandNumber == ECommandNumber.CMD_DOWNLOAD && item.ErrorCode == AldavoError.OK && batch != null)
            {
                // Told before the copies start (they start once the item is dispatched).
                foreach (BaseFileTransferInfo info in batch)
                {
                    if (info.Direction != EFileTransferDirection.ToPC && info.UserData is string)
                    {
                        info.AddProgressCompletedListener(OnCopiedToPhone);
                    }
                }
            }
            else if (item.CommandNumber == ECommandNumber.PhoneDisconnected && item.Object.Equals(m_engine.ActiveDevice))
            {
                m_engine.Report(new CommandItem(ECommandNumber.UE_CONNECTION_INTERRUPTED));
            }
        }

        /// <summary>
        /// A purchase (history key in UserData) is on the phone: its new-item row goes.
        /// </summary>
        private void OnCopiedToPhone(object sender, uint status, string fileName)
        {
            if (status == (uint)EInstallResultCodes.Success)
            {
                CommandItem removed = new CommandItem(ECommandNumber.UI_REMOVE_DATA_ENTRY);
                removed.Object = new HistoryData { Key = (string)((BaseFileTransferInfo)sender).UserData, UpdateType = EUpdateType.DEVICE_TRANSFER };
                m_engine.Report(removed);
            }
        }
    }
}
