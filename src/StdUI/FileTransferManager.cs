using System.Collections.Generic;
using System.Windows.Forms;

using Common;
using Aldavo.Common;
using Aldavo.Common.DataTypes;
using Aldavo.Common.Queueing;
using Aldavo.StdUI.UI.GenericControls;

namespace Aldavo.StdUI
{
    /// <summary>
    /// Collects one batch of file copies between the PC and the active phone and hands it to the
    /// engine as one CMD_DOWNLOAD whose Object is the List&lt;BaseFileTransferInfo&gt;. The
    /// Controller shows a progress row per file from the engine's echo; the engine reports the
    /// finished batch as HandleSingleFileTransfer.
    /// </summary>
    public class FileTransferManager
    {
        #region Variables

        private List<BaseFileTransferInfo> m_batch = new List<BaseFileTransferInfo>();
        private bool m_setAsOption;

        #endregion // Variables

        #region Properties

        /// <summary>
        /// Number of transfers added so far.
        /// </summary>
        public int Count
        {
            get { return m_batch.Count; }
        }

        #endregion // Properties

        #region Functions

        /// <summary>
        /// Fills TargetLocation. To the PC: the active phone's transferred-files folder. To the
        /// phone: "\\" + the phone memory root + the phone folder for the file's content kind,
        /// from the phone's path map, the same form as the folders the phone tree lists.
        /// </summary>
        public void TransferLocation(FileTransferInfo info)
        {
            if (EFileTransferDirection.ToPC == info.Direction)
            {
                info.TargetLocation = Folders.GetTransferredFolder(Singletons.SettingsObj, Singletons.ControllerObj.ActiveDevice);
                return;
            }

            string folderKey;
            switch (GetContentType(info))
            {
                case EContentType.Image:
                case EContentType.Other:
                case EContentType.WALLPAPER_SMALL:
                case EContentType.WALLPAPER_BIG:
                    folderKey = "Images";
                    break;
                case EContentType.Video:
                    folderKey = "Videos";
                    break;
                case EContentType.Sound:
                    folderKey = "DigitalSounds";
                    break;
                case EContentType.Ringingtone:
                    folderKey = "SimpleSounds";
                    break;
                case EContentType.Game:
                    folderKey = "Games";
                    break;
                default:
                    folderKey = "Others";
                    break;
            }

            Dictionary<string, string> paths = Singletons.ControllerObj.PhoneHandler.DevicePaths;
            string folder;
            paths.TryGetValue(folderKey, out folder);
            info.TargetLocation = "\\\\" + paths["PhoneMemoryRoot"] + folder;
        }

        /// <summary>
        /// Adds a transfer to the batch.
        /// </summary>
        public void Add(FileTransferInfo info)
        {
            m_batch.Add(info);
        }

        /// <summary>
        /// Asks Send to offer setting the batch's one plain item (not a dependency, not a phone
        /// client update) as wallpaper, ring tone or theme once it is on the phone.
        /// </summary>
        public void SetAsOption()
        {
            m_setAsOption = true;
        }

        /// <summary>
        /// Makes the set-as offer if asked for, then queues the batch; an empty batch sends
        /// nothing.
        /// </summary>
        public void Send()
        {
            if (m_batch.Count == 0)
            {
                return;
            }
            if (m_setAsOption)
            {
                OfferSetAs();
            }

            CommandItem item = new CommandItem(ECommandNumber.CMD_DOWNLOAD);
            item.Object = m_batch;
            Singletons.EngineObj.EnqueueCommand(item);
            devtools.TRACE.LINE("FileTransferManager: " + m_batch.Count + " file(s) queued");
        }

        /// <summary>
        /// With exactly one plain item whose content can be set on the phone, asks the user and
        /// on Yes marks the item's action; the engine performs it after the copy.
        /// </summary>
        private void OfferSetAs()
        {
            BaseFileTransferInfo plain = null;
            foreach (BaseFileTransferInfo info in m_batch)
            {
                if (!info.Dependency && !info.DirectMobileClientUpdate)
                {
                    if (plain != null)
                    {
                        return;
                    }
                    plain = info;
                }
            }
            if (plain == null)
            {
                return;
            }

            EFileTransferAction action;
            string labelKey;
            switch (GetContentType(plain))
            {
                case EContentType.Image:
                case EContentType.Other:
                case EContentType.WALLPAPER_SMALL:
                case EContentType.WALLPAPER_BIG:
                    action = EFileTransferAction.SetWallpaper;
                    labelKey = "ContextMenu.SetAsWallpaper";
                    break;
                case EContentType.Sound:
                case EContentType.Ringingtone:
                    action = EFileTransferAction.SetRingtone;
                    labelKey = "ContextMenu.SetAsRingtone";
                    break;
                case EContentType.Theme:
                    action = EFileTransferAction.SetTheme;
                    labelKey = "ContextMenu.SetAsTheme";
                    break;
                default:
                    return;
            }

            string question = string.Format(Singletons.LangObj.GetString("MessageBox.SetAsOption"),
                plain.Name, Singletons.LangObj.GetString(labelKey));
            if (DialogResult.OK == BaseDialog.ShowYesNoDialog(Singletons.MainFormObj, Singletons.MainFormObj.Text, "", question, "", ""))
            {
                plain.SetAction(action);
            }
        }

        /// <summary>
        /// Content kind of a transfer from its file name and MIME type.
        /// </summary>
        private static EContentType GetContentType(BaseFileTransferInfo info)
        {
            FileContentHandler handler = new FileContentHandler();
            handler.SetFilename(info.SourceFile);
            handler.SetMimeType(info.MIMEType ?? "");
            handler.ParseContent();
            return handler.ContentType();
        }

        #endregion // Functions
    }
}
