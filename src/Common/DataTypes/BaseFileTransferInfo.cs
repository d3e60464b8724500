using System.Collections.Generic;
using Common;

namespace Aldavo.Common.DataTypes
{
    /// <summary>
    /// Which way a file goes.
    /// </summary>
    public enum EFileTransferDirection
    {
        /// <summary>From the PC to the phone.</summary>
        FromPC = 0,
        ToDevice = FromPC,
        /// <summary>From the phone to the PC.</summary>
        ToPC = 1,
        FTRANSFER_INCOMING = ToPC,
        /// <summary>A file just downloaded to the PC, handed on to the phone.</summary>
        DOWNLOAD_TO_PC = 2
    }

    /// <summary>
    /// What the phone does with a file once it has arrived.
    /// </summary>
    public enum EFileTransferAction
    {
        None = 0,
        /// <summary>The file is the phone client's own update.</summary>
        MobileClientUpdate,
        SetWallpaper,
        SetRingtone,
        SetTheme
    }

    /// <summary>
    /// One file moved between the PC and the phone. The UI fills in what to move; the transfer
    /// engine sets the action and target, reports progress and completion, and stops when cancelled.
    /// </summary>
    public class BaseFileTransferInfo : IProgressMonitor, ICancel
    {
        #region Members
        private ProgressChangedHandler m_progressChanged;
        private ProgressCompletedHandler m_progressCompleted;
        private EFileTransferAction m_action;
        private volatile bool m_cancelled;
        #endregion

        #region Transfer data
        public EFileTransferDirection Direction { get; set; }
        /// <summary>The file to move: a PC path, or a phone path ("\\" + drive + folder + name).</summary>
        public string SourceFile { get; set; }
        /// <summary>The folder the file goes to.</summary>
        public string TargetLocation { get; set; }
        /// <summary>The purchase's history key, when the file is a purchase.</summary>
        public object UserData { get; set; }
        public object UserData2 { get; set; }
        /// <summary>True for a file another purchase needs on the phone.</summary>
        public bool Dependency { get; set; }
        public string MIMEType { get; set; }
        public string DeliveryMIME { get; set; }
        public List<string> RightsObjects { get; set; }
        /// <summary>The content type's language key, or "".</summary>
        public string ContentType { get; set; }
        /// <summary>True when the file is the phone client's update, to install at once.</summary>
        public bool DirectMobileClientUpdate { get; set; }

        /// <summary>
        /// What the phone does with the file once it has arrived.
        /// </summary>
        public EFileTransferAction Action
        {
            get { return m_action; }
        }

        /// <summary>
        /// True once the user or the idle timer has stopped the transfer.
        /// </summary>
        public bool IsCancelled
        {
            get { return m_cancelled; }
        }
        #endregion

        #region Engine side
        /// <summary>
        /// Sets what the phone does with the file once it has arrived.
        /// </summary>
        public void SetAction(EFileTransferAction action)
        {
            m_action = action;
        }

        /// <summary>
        /// Tells the listeners the transfer's progress, 0..100.
        /// </summary>
        public void ReportProgress(int percent)
        {
            ProgressChangedHandler handler = m_progressChanged;
            if (handler != null)
            {
                handler(this, percent, null);
            }
        }

        /// <summary>
        /// Tells the listeners the transfer has ended; status 0 is success (EInstallResultCodes).
        /// </summary>
        public void ReportCompleted(uint status, string fileName)
        {
            ProgressCompletedHandler handler = m_progressCompleted;
            if (handler != null)
            {
                handler(this, status, fileName);
            }
        }
        #endregion

        #region IProgressMonitor
        /// <summary>
        /// The file's name, without its folder.
        /// </summary>
        public string Name
        {
            get { return SourceFile == null ? "" : SourceFile.Substring(SourceFile.LastIndexOfAny(new char[] { '\\', '/' }) + 1); }
        }

        /// <summary>
        /// Language key of the row's text: copying to the PC or to the phone.
        /// </summary>
        public string ActionDescription
        {
            get { return Direction == EFileTransferDirection.ToPC ? "DownloadsPanel.CopyingToPC" : "DownloadsPanel.CopyingToDevice"; }
        }

        public bool Silent
        {
            get { return false; }
        }

        public bool Monitorable
        {
            get { return true; }
        }

        public void AddProgressChangedListener(ProgressChangedHandler handler)
        {
            m_progressChanged += handler;
        }

        public void RemoveProgressChangedListener(ProgressChangedHandler handler)
        {
            m_progressChanged -= handler;
        }

        public void AddProgressCompletedListener(ProgressCompletedHandler handler)
        {
            m_progressCompleted += handler;
        }

        public void RemoveProgressCompletedListener(ProgressCompletedHandler handler)
        {
            m_progressCompleted -= handler;
        }
        #endregion

        #region ICancel
        /// <summary>
        /// Stops the transfer at the user's request.
        /// </summary>
        public void CancelOperation()
        {
            m_cancelled = true;
        }

        /// <summary>
        /// Stops the transfer because no progress came for too long.
        /// </summary>
        public void CancelOperationInterrupted()
        {
            m_cancelled = true;
        }
        #endregion
    }
}
