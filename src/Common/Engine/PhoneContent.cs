using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Aldavo.Common;
using Aldavo.Common.DataTypes;
using Aldavo.Common.DataTypes.Preminet20;
using Aldavo.Common.DataTypes.PurchaseSync;
using Aldavo.Common.Queueing;
using Aldavo.PhoneComm.Device;
using Common;

namespace Engine
{
    /// <summary>
    /// The commands on the active phone's content: its folders and files, its applications, set-as,
    /// SMS, and file copies between the PC and the phone. Each needs the active phone plugged in, else
    /// it ends with DEVICE_NOT_CONNECTED.
    /// </summary>
    public partial class PhoneService
    {
        #region Members
        private const int CopyBufferSize = 65536;

        /// <summary>
        /// What the phone sets a file as, by the action a copy carries out after it.
        /// </summary>
        private static readonly Dictionary<EFileTransferAction, string> s_setAs = new Dictionary<EFileTransferAction, string>
        {
            { EFileTransferAction.SetWallpaper, "wallpaper" },
            { EFileTransferAction.SetRingtone, "ringtone" },
            { EFileTransferAction.SetTheme, "theme" }
        };
        #endregion

        private void HandleContent()
        {
            Handle(ECommandNumber.RefreshApplicationList, OnRefreshApplicationList);
            Handle(ECommandNumber.GetFileList, OnGetFileList);
            Handle(ECommandNumber.GetSingleFileList, OnGetSingleFileList);
            Handle(ECommandNumber.DeleteFilesFromDevice, OnDeleteFilesFromDevice);
            Handle(ECommandNumber.UninstallApplication, OnUninstallApplication);
            Handle(ECommandNumber.SetScreensaver, delegate(CommandItem item) { SetAs(item, "wallpaper"); });
            Handle(ECommandNumber.SetRingingTone, delegate(CommandItem item) { SetAs(item, "ringtone"); });
            Handle(ECommandNumber.SetTheme, delegate(CommandItem item) { SetAs(item, "theme"); });
            Handle(ECommandNumber.EngineThread_sendSMS, OnSendSms);
            Handle(ECommandNumber.OnGetDependency, OnGetPurchases);
            Handle(ECommandNumber.OnMultipleFilesItemTransfer, OnGetPurchases);
            Handle(ECommandNumber.DownloadClientUpdate, OnDownloadClientUpdate);
        }

        /// <summary>
        /// The active phone if it is plugged in; else null, and the item ends with DEVICE_NOT_CONNECTED.
        /// </summary>
        private PhoneDevice Plugged(CommandItem item)
        {
            PhoneDevice device = m_engine.ActiveDevice as PhoneDevice;
            if (device == null || !device.IsConnected)
            {
                item.ErrorCode = AldavoError.DEVICE_NOT_CONNECTED;
                return null;
            }
            return device;
        }

        #region Commands
        /// <summary>
        /// Dictionary&lt;string,string&gt; path map of the active phone, its drives read again.
        /// </summary>
        private void OnRefreshApplicationList(CommandItem item)
        {
            PhoneDevice device = Plugged(item);
            if (device != null)
            {
                device.ReadMemory();
                item.Object = device.GetPathMap();
            }
        }

        /// <summary>
        /// List&lt;ApplicationInfo&gt; of the applications installed on the active phone.
        /// </summary>
        private void OnGetFileList(CommandItem item)
        {
            PhoneDevice device = Plugged(item);
            if (device != null)
            {
                item.Object = device.GetApplications();
            }
        }

        /// <summary>
        /// For the string[] of folders in Object ("\\C:\Images\"): List&lt;IDeviceFileInfo&gt;[] of their files,
        /// one list per folder; Object2 the folders.
        /// </summary>
        private void OnGetSingleFileList(CommandItem item)
        {
            PhoneDevice device = Plugged(item);
            if (device == null)
            {
                return;
            }
            string[] folders = (string[])item.Object;
            List<IDeviceFileInfo>[] files = new List<IDeviceFileInfo>[folders.Length];
            for (int i = 0; i < folders.Length; i++)
            {
                files[i] = device.ListFolder(folders[i]);
            }
            item.Object = files;
            item.Object2 = folders;
        }

        /// <summary>
        /// Deletes each DeleteFileInfo of the List in Object; Deleted tells which files were there.
        /// </summary>
        private void OnDeleteFilesFromDevice(CommandItem item)
        {
            PhoneDevice device = Plugged(item);
            if (device != null)
            {
                foreach (DeleteFileInfo file in (List<DeleteFileInfo>)item.Object)
                {
                    file.Deleted = device.DeleteFile(file.FileName);
                }
            }
        }

        /// <summary>
        /// Removes each application of the List&lt;ApplicationInfo&gt; in Object; Processed: done on the phone.
        /// </summary>
        private void OnUninstallApplication(CommandItem item)
        {
            PhoneDevice device = Plugged(item);
            if (device != null)
            {
                foreach (ApplicationInfo application in (List<ApplicationInfo>)item.Object)
                {
                    device.Uninstall(application.Uid);
                }
            }
        }

        /// <summary>
        /// Sets the file or application named in Object as the phone's wallpaper, ringtone or theme.
        /// </summary>
        private void SetAs(CommandItem item, string kind)
        {
            PhoneDevice device = Plugged(item);
            if (device != null)
            {
                device.SetAs(kind, (string)item.Object);
            }
        }

        /// <summary>
        /// Sends each SMSDetail of the Dictionary in Object from the active phone.
        /// </summary>
        private void OnSendSms(CommandItem item)
        {
            PhoneDevice device = Plugged(item);
            if (device != null)
            {
                foreach (SMSDetail sms in ((Dictionary<string, SMSDetail>)item.Object).Values)
                {
                    device.SendSms(sms.Number, sms.Text);
                }
            }
        }

        /// <summary>
        /// Object2: List&lt;PurchaseHistory&gt; of the purchases whose keys are in Object, from the active
        /// phone's history (keys without a purchase are left out).
        /// </summary>
        private void OnGetPurchases(CommandItem item)
        {
            if (m_engine.ActiveDevice == null)
            {
                item.ErrorCode = AldavoError.DEVICE_NOT_CONNECTED;
                return;
            }
            HistoryStore store = new HistoryStore(m_engine.ActiveDevice);
            store.Load();
            List<PurchaseHistory> purchases = new List<PurchaseHistory>();
            foreach (string key in (List<string>)item.Object)
            {
                PurchaseHistory purchase = store.GetPurchase(key);
                if (purchase != null)
                {
                    purchases.Add(purchase);
                }
            }
            item.Object2 = purchases;
        }

        /// <summary>
        /// Downloads the phone client that the Configuration10.Action in Object offers (its UpdateDetails.Uri; the
        /// progress row named by the string in Object2), then copies it to the active phone's Others folder as the
        /// client update, which installs it and reports MobileClientInstalled. Processed false.
        /// </summary>
        private void OnDownloadClientUpdate(CommandItem item)
        {
            PhoneDevice device = Plugged(item);
            if (device == null)
            {
                return;
            }
            Dictionary<string, string> paths = device.GetPathMap();
            BaseFileTransferInfo client = new BaseFileTransferInfo { TargetLocation = "\\\\" + paths["PhoneMemoryRoot"] + paths["Others"], DirectMobileClientUpdate = true };
            FileDownload download = new FileDownload(((Aldavo.Common.DataTypes.Configuration10.Action)item.Object).UpdateDetails.Uri, "",
                m_engine, m_engine.Settings, Folders.GetTempFolder(m_engine.Settings));
            download.Name = (string)item.Object2;
            download.AddProgressCompletedListener(delegate(object sender, uint status, string file)
            {
                if (status == (uint)EDownloadStatus.Downloaded)
                {
                    client.SourceFile = file;
                    CopyBatch(device, new List<BaseFileTransferInfo> { client });
                }
            });
            CommandItem fetch = new CommandItem(ECommandNumber.CMD_DOWNLOAD);
            fetch.Object = download;
            m_engine.EnqueueCommand(fetch);
            item.Processed = false;
        }
        #endregion

        #region Transfer
        /// <summary>
        /// Starts the copies of a CMD_DOWNLOAD whose Object is a List&lt;BaseFileTransferInfo&gt;, between the
        /// PC and the active phone, once the item has been dispatched (so the progress rows listen from the
        /// start); sets Processed false. Each copy reports progress and completion on its info; the batch
        /// ends with HandleSingleFileTransfer (Object the list), and MobileClientInstalled after a client
        /// update.
        /// </summary>
        /// <returns>False, and nothing done, when Object is no such list.</returns>
        public bool Transfer(CommandItem item)
        {
            List<BaseFileTransferInfo> batch = item.Object as List<BaseFileTransferInfo>;
            if (batch == null)
            {
                return false;
            }
            PhoneDevice device = m_engine.ActiveDevice as PhoneDevice;
            item.CommandExecutedEvent += delegate
            {
                Thread thread = new Thread(delegate() { CopyBatch(device, batch); });
                thread.IsBackground = true;
                thread.Name = "Transfer";
                thread.Start();
            };
            item.Processed = false;
            return true;
        }

        private void CopyBatch(PhoneDevice device, List<BaseFileTransferInfo> batch)
        {
            bool clientInstalled = false;
            foreach (BaseFileTransferInfo info in batch)
            {
                uint status;
                string target = null;
                try
                {
                    if (info.Direction == EFileTransferDirection.ToPC)
                    {
                        Directory.CreateDirectory(info.TargetLocation);
                        target = Path.Combine(info.TargetLocation, info.Name);
                        status = Copy(() => device.OpenFile(info.SourceFile), () => File.Create(target), info);
                        if (status != (uint)EInstallResultCodes.Success)
                        {
                            File.Delete(target);
                        }
                    }
                    else
                    {
                        target = info.TargetLocation + info.Name;
                        status = Copy(() => File.OpenRead(info.SourceFile), () => device.CreateFile(target), info);
                        lock (m_devices)
                        {
                            if (status != (uint)EInstallResultCodes.Success)
                            {
                                device.DeleteFile(target);
                            }
                            else
                            {
                                Arrived(device, info, target);
                                clientInstalled |= info.Action == EFileTransferAction.MobileClientUpdate;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    devtools.TRACE.LINE("Transfer of " + info.SourceFile + " failed: " + ex);
                    status = (uint)AldavoError.GENERAL_ERROR;
                }
                info.ReportCompleted(status, target);
            }
            CommandItem done = new CommandItem(ECommandNumber.HandleSingleFileTransfer);
            done.Object = batch;
            m_engine.Report(done);
            if (clientInstalled)
            {
                CommandItem installed = new CommandItem(ECommandNumber.MobileClientInstalled);
                installed.Object = device;
                m_engine.Report(installed);
            }
        }

        /// <summary>
        /// Opens the source, then the target, and copies, reporting progress and, at each percent of it,
        /// RefreshReceived, until the end or a cancel.
        /// </summary>
        /// <returns>EInstallResultCodes Success or Cancelled.</returns>
        private uint Copy(Func<Stream> openSource, Func<Stream> createTarget, BaseFileTransferInfo info)
        {
            using (Stream source = openSource())
            using (Stream target = createTarget())
            {
                byte[] buffer = new byte[CopyBufferSize];
                long done = 0;
                long percent = 0;
                int read;
                while (!info.IsCancelled && (read = source.Read(buffer, 0, buffer.Length)) > 0)
                {
                    target.Write(buffer, 0, read);
                    done += read;
                    long before = percent;
                    percent = done * 100 / source.Length;
                    info.ReportProgress((int)percent);
                    if (percent != before)
                    {
                        m_engine.Report(new CommandItem(ECommandNumber.RefreshReceived));
                    }
                }
            }
            return (uint)(info.IsCancelled ? EInstallResultCodes.Cancelled : EInstallResultCodes.Success);
        }

        /// <summary>
        /// What the phone does with a file just copied to it: installs the client update (its Action becomes
        /// MobileClientUpdate) or an application package, and sets it as the Action asks.
        /// </summary>
        private static void Arrived(PhoneDevice device, BaseFileTransferInfo info, string target)
        {
            device.Install(target, info.DirectMobileClientUpdate);
            if (info.DirectMobileClientUpdate)
            {
                info.SetAction(EFileTransferAction.MobileClientUpdate);
            }
            string kind;
            if (s_setAs.TryGetValue(info.Action, out kind))
            {
                device.SetAs(kind, target);
            }
        }
        #endregion
    }
}
