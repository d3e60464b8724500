namespace Aldavo.Common
{
    /// <summary>
    /// Result codes of the engine, the phone layer and the downloads. All success names share the value 0.
    /// </summary>
    public enum AldavoError
    {
        #region Success
        /// <summary>
        /// Several names share each value, so compare by value; ToString may return any of the
        /// names that share it.
        /// </summary>
        NONE = 0,
        OK = 0,
        SUCCESS = 0,
        Success = 0,
        NO_ERROR = 0,
        ALDAVO_NO_ERROR = 0,
        ALDAVO_ERROR_OK = 0,
        #endregion

        #region Cancel
        Cancelled = 2,
        UserCancel = 2,
        USER_CANCELED = 2,
        #endregion

        #region Errors
        /// <summary>
        /// The members below count up by one from here: ALDAVO_ERROR_FATAL is 101 and
        /// SortRequestFailed 116. Inserting or reordering a member shifts every later value.
        /// </summary>
        GENERAL_ERROR = 100,
        ALDAVO_ERROR_FATAL,
        ALDAVO_ERROR_INVALID_PARAMETER,
        ALDAVO_ERROR_PROCESS_START_FAILED,
        BadParameter,
        COMMUNICATION_ERROR,
        CORRUPTED_FILE,
        ClientNotCompatibleError,
        DEVICE_NOT_CONNECTED,
        DEVICE_PATH_NOT_FOUND,
        DeviceNotCompatibleError,
        FileSystemOpenError,
        FilesystemOpenPartiallyFailedError,
        InvalidDeviceInformationError,
        NetworkInformationNotFoundErr,
        RSC_SKIN_MISSING,
        SortRequestFailed
        #endregion
    }
}
