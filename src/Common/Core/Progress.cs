using Aldavo.Common;

namespace Common
{
    /// <summary>
    /// Told when a long job has ended; status 0 is success, otherwise an AldavoError, EDownloadStatus,
    /// DLSTATUS or EInstallResultCodes value.
    /// </summary>
    public delegate void ProgressCompletedHandler(object sender, uint status, string fileName);

    /// <summary>
    /// Told of a long job's progress, in percent 0..100.
    /// </summary>
    public delegate uint ProgressChangedHandler(object sender, int progressPercentage, object additionalData);

    /// <summary>
    /// A long job (download, transfer) whose progress the UI can show.
    /// </summary>
    public interface IProgressMonitor
    {
        string Name { get; }
        /// <summary>A language key telling what the job does.</summary>
        string ActionDescription { get; }
        bool Silent { get; }
        bool Monitorable { get; }
        void AddProgressChangedListener(ProgressChangedHandler handler);
        void RemoveProgressChangedListener(ProgressChangedHandler handler);
        void AddProgressCompletedListener(ProgressCompletedHandler handler);
        void RemoveProgressCompletedListener(ProgressCompletedHandler handler);
    }

    /// <summary>
    /// A long job that can be stopped.
    /// </summary>
    public interface ICancel
    {
        /// <summary>Stops the job at the user's request.</summary>
        void CancelOperation();
        /// <summary>Stops the job because it stood idle too long.</summary>
        void CancelOperationInterrupted();
    }

    /// <summary>
    /// State of a download.
    /// </summary>
    public enum EDownloadStatus : uint
    {
        Downloaded = 0,
        Downloading = 1,
        Cancelled = (uint)AldavoError.Cancelled,
        InetError = DLSTATUS.DLSTATUS_ERROR_NOHOST
    }

    /// <summary>
    /// Completion status of a failed download.
    /// </summary>
    public enum DLSTATUS : uint
    {
        DLSTATUS_ERROR_SOCKET = 10,
        DLSTATUS_ERROR_NOHOST = 11
    }

    /// <summary>
    /// Completion status of a transfer or install.
    /// </summary>
    public enum EInstallResultCodes : uint
    {
        Success = 0,
        Cancelled = (uint)AldavoError.Cancelled
    }
}
