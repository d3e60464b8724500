namespace Aldavo.Common.Queueing
{
    /// <summary>
    /// Command numbers of the engine queue. A request sent under one name and read back under another
    /// (one conversation) shares one value; names that stand in one switch stay distinct.
    /// </summary>
    public enum ECommandNumber
    {
        /// <summary>No command: the engine only echoes it.</summary>
        Unknown = 0,

        #region Start-up and shutdown
        /// <summary>
        /// Values are implicit: each plain member is one more than the member before it, whether
        /// that member is an alias or not. CMD_INIT_ENGINE is 1, ForceKill 7 and GetDevices 8.
        /// Inserting a plain member anywhere renumbers every later command.
        /// </summary>
        CMD_INIT_ENGINE,
        CMD_INIT_DEFAULT_SETTINGS,
        CMD_ENGINE_INIT_CONFIGURATION,
        CMD_MAIN_SHUTDOWN,
        SCApplicationClosing,
        ExecWriteSettings,
        ForceKill,
        #endregion

        #region Phones
        GetDevices,
        /// <summary>
        /// An alias takes no new number, so SetActiveDevice, after the two aliases, is still 9.
        /// </summary>
        CMD_DETECT_DEVICES = GetDevices,
        ECmdGetDevices = GetDevices,
        SetActiveDevice,
        ActiveDeviceChanged = SetActiveDevice,
        /// <summary>The active phone with its connection state: after activation and when it is plugged in or out.</summary>
        MainPanel_ActiveDevice,
        GetActiveDevice,
        GetPathsByDeviceSerialAsPath,
        GetPathsByDeviceSerialAsPathReceived = GetPathsByDeviceSerialAsPath,
        GetMemoryStatuses,
        GetMemoryStatus = GetMemoryStatuses,
        PhoneConnected,
        DeviceConnected = PhoneConnected,
        /// <summary>
        /// Both aliases equal PhoneConnected, so one switch may use only one of these three names
        /// as a case label; two of them would be a duplicate case.
        /// </summary>
        MainPanel_DeviceConnectionStateChange = PhoneConnected,
        PhoneDisconnected,
        DeviceDisconnected = PhoneDisconnected,
        RefreshReceived,
        RemoveDevice,
        DeviceNameChanged,
        GetAllowedEvents,
        SCStartDevicesPopulate,
        ECmdUpdateManager,
        #endregion

        #region Phone content
        RefreshApplicationList,
        GetFileList,
        GetSingleFileList,
        DeleteFilesFromDevice,
        UninstallApplication,
        SetScreensaver,
        SetRingingTone,
        SetTheme,
        HandleSingleFileTransfer,
        OnGetDependency,
        OnMultipleFilesItemTransfer,
        DownloadClientUpdate,
        MobileClientInstalled,
        EngineThread_sendSMS,
        #endregion

        #region Server and catalogues
        NetServerConnect,
        CMD_LOGIN_CHECK = NetServerConnect,
        SCGetConfiguration = NetServerConnect,
        CMD_CATALOG_BROWSE,
        SCBrowseCatalogChildNodes = CMD_CATALOG_BROWSE,
        #endregion

        #region Downloads and history
        /// <summary>
        /// All five download names are one command. CMD_GENERIC_OS_DOWNLOAD, SCDownloadItem and
        /// SCStartDownload each have a value of their own.
        /// </summary>
        CMD_DOWNLOAD,
        DownloadFileByURL = CMD_DOWNLOAD,
        UI_START_FILE_DOWNLOAD = CMD_DOWNLOAD,
        DOWNLOAD_FILE = CMD_DOWNLOAD,
        ECommandStartDownload = CMD_DOWNLOAD,
        CMD_GENERIC_OS_DOWNLOAD,
        SCDownloadItem,
        /// <summary>
        /// Not the same value as ECommandStartDownload, which is CMD_DOWNLOAD.
        /// </summary>
        SCStartDownload,
        SCCommitDownload,
        DownloadAgain,
        HandlePurchaseHistory,
        HandlePruchaseHistoryUpdate,
        ResetSinglePurchaseNotification,
        SinglePurchaseWasNotDownloaded,
        #endregion

        #region Processes on the PC
        SCStartProcess,
        CMD_EXEC_CUSTOM_ACTION = SCStartProcess,
        LaunchPCFile = SCStartProcess,
        StartMsiSyncProcess = SCStartProcess,
        #endregion

        #region Purchase
        EngineThread_PaymentMethods,
        EngineThread_TriggerPurchase,
        EngineThread_AddToDownloadHistory,
        #endregion

        #region Favourites
        SCAddToFavorites,
        SCDeleteFromFavorites,
        SCGetFavorites,
        SCSetFavoriteIcon,
        #endregion

        #region Notifications
        /// <summary>
        /// Six notification names share this value, so a handler cannot tell by the number which of
        /// them was sent.
        /// </summary>
        QI_NOTIFICATION,
        SHOW_NOTIFICATION_MSG = QI_NOTIFICATION,
        ShowNotificationMessage = QI_NOTIFICATION,
        SCShowNotification = QI_NOTIFICATION,
        AddNotificationMessage = QI_NOTIFICATION,
        AddDownloadNotification = QI_NOTIFICATION,
        /// <summary>
        /// This is QI_NOTIFICATION plus one, so it differs from AddNotificationMessage, which is
        /// QI_NOTIFICATION itself.
        /// </summary>
        UI_ADD_NOTIFICATION,
        UI_NOTIFICATION,
        UI_REMOVE_DATA_ENTRY,
        UE_CONNECTION_INTERRUPTED,
        CMD_NOTIFICATION_KEY_DELETE_BY_BUTTON
        #endregion
    }
}
