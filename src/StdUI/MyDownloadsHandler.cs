/*
 * Connects the downloads tabs to the engine. The constructor wires the tab's click events to
 * handlers, and each handler reads the selected list rows or phone-tree nodes, asks for
 * confirmation where needed, and then either works on local files directly or enqueues a
 * CommandItem on Singletons.EngineObj. Engine replies come back through
 * HandleControllerEventUIThread. That method updates the shared state: four purchase-history
 * lists, the device path map, the folder and application listings, and the memory-card and
 * hard-disk flags. It then redraws: UpdateList rebuilds the three PC-side lists from files on disk
 * plus the history lists, and UpdateDeviceFileList rebuilds the phone tree. A device refresh is a
 * chain: RefreshApplicationList stores the device paths and requests GetFileList and
 * GetSingleFileList, and their replies fill the tree.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Aldavo.Common;
using Aldavo.Common.Queueing;
using Aldavo.StdUI.UI.GenericControls;
using Aldavo.Common.DataTypes;
using Aldavo.Common.DataTypes.PurchaseSync;
using Common;
using System.IO;
using devtools;
using System.Windows.Forms;
using System.Diagnostics;
using System.Drawing;

namespace Aldavo.StdUI
{
	/// <summary>
	/// Registered as a UI-thread engine listener in its constructor, and handed to the tabs through
	/// SetHandler, so it serves both as the target of the tab's button clicks and as the receiver
	/// of engine replies.
	/// </summary>
	public class MyDownloadsHandler : IControllerHandler, IMyDownloadsHandler
	{
		#region members    
	
			
		/// <summary>
		/// Decides whether the memory-card root is shown and listed. Set from ExternalMemoryStatus
		/// on connect or device change and from GetMemoryStatus replies; read by AssignFolderNames,
		/// GetDriveName and GetDeviceFileList.
		/// </summary>
		bool m_isMemoryCardUsed;
		/// <summary>
		/// Same role for the hard-disk root; set when a RefreshApplicationList map contains the
		/// HardDriveRoot key, and from GetMemoryStatus replies.
		/// </summary>
		bool m_isHardDiskUsed;

		MyDownloadsTabs m_MyDownloadsTabs;
		PhoneHandler m_PhoneHandler;
		/// <summary>
		/// Device path map from the RefreshApplicationList reply, keyed by names such as
		/// PhoneMemoryRoot or Images. Values containing ":\" are drive roots; the others are folder
		/// paths relative to a root. Null until the first reply arrives.
		/// </summary>
		Dictionary<string, string> m_DevicePaths;
		/// <summary>
		/// Latest file list per device folder, keyed by drive plus folder name as UpdateFolderFiles
		/// builds it. That is the same form as the folder node tags, which lets
		/// UpdateDeviceFileList find each folder node.
		/// </summary>
		Dictionary<string, List<IDeviceFileInfo>> m_folderFiles = null;		
		/// <summary>
		/// Installed applications from the last GetFileList reply; null before that reply.
		/// </summary>
		List<ApplicationInfo> m_appList = null;
		/// <summary>
		/// Local file paths shown in PCFileList; every UpdateList clears it and refills it from the
		/// imported and transferred folders.
		/// </summary>
		List<string> m_filePaths;

		/// <summary>
		/// Purchase records of every filter; the source of the History tab and the only list
		/// HandlePurchaseItemUpdate changes on every accepted update.
		/// </summary>
		List<HistoryData> m_HistoryDataUndef;
		/// <summary>
		/// Mobile records, drawn as purchase rows in PCFileList.
		/// </summary>
		List<HistoryData> m_HistoryDataMobile;
		/// <summary>
		/// PC records, drawn in PCTabFileList.
		/// </summary>
		List<HistoryData> m_HistoryDataPC;
		/// <summary>
		/// Service records; kept up to date and cleared of notifications, but not drawn by
		/// UpdateList.
		/// </summary>
		List<HistoryData> m_HistoryDataService;

		#endregion
		#region constructors

		/// <summary>
		/// Stores the tabs and phone handler, creates the empty lists, registers for UI-thread
		/// engine events and wires the tab's click events to the handlers below.
		/// </summary>
		public MyDownloadsHandler(MyDownloadsTabs downloadtabs, PhoneHandler phoneHandler)
		{
            m_MyDownloadsTabs = downloadtabs;
			m_PhoneHandler = phoneHandler;
			m_filePaths = new List<string>();

			m_HistoryDataUndef = new List<HistoryData>();
			m_HistoryDataMobile = new List<HistoryData>();
			m_HistoryDataPC = new List<HistoryData>();
			m_HistoryDataService = new List<HistoryData>();


			//register for engine events
			AddMeToControllerListener();

			m_MyDownloadsTabs.SetHandler(this);

			//event for the import file button click
			m_MyDownloadsTabs.EventClickImport = new MainForm.ClickEvent(ClickEventPCImport);
            m_MyDownloadsTabs.EventClickInstall = new MainForm.ClickEvent(ClickEventPCInstall);
			// EventClickDelete is combined with += here and again below, so one delete click runs
			// ClickEventPCDelete and then ClickEventMobileDelete, each working on its own
			// selection. The other events use = and so hold a single handler.
			m_MyDownloadsTabs.EventClickDelete += new MainForm.ClickEvent(ClickEventPCDelete);
			m_MyDownloadsTabs.EventClickRefresh = new MainForm.ClickEvent(ClickEventPCRefresh);
			m_MyDownloadsTabs.EventClickToPC = new MainForm.ClickEvent(ClickEventToPC);

			m_MyDownloadsTabs.EventClickRefreshMobile = new MainForm.ClickEvent(ClickEventMobileRefresh);
			m_MyDownloadsTabs.EventClickDeleteMobile = new MainForm.ClickEvent(ClickEventMobileDelete);
			m_MyDownloadsTabs.EventClickLaunchMobile = new MainForm.ClickEvent(ClickEventMobileLaunch);
			m_MyDownloadsTabs.EventClickDelete += new MainForm.ClickEvent(ClickEventMobileDelete);

			m_MyDownloadsTabs.EventClickManage = new MainForm.ClickEvent(ClickEventManage);
			m_MyDownloadsTabs.EventClickDownloadAgain = new MainForm.ClickEvent(ClickEventDownloadAgain);
			m_MyDownloadsTabs.EventClickRemoveNotification = new MainForm.ClickEvent(ClickEventRemoveNotification);

			m_MyDownloadsTabs.EventClickInstallPC = new MainForm.ClickEvent(ClickEventInstallPC);
			m_MyDownloadsTabs.EventClickDeletePC = new MainForm.ClickEvent(ClickEventDeletePC);
			m_MyDownloadsTabs.EventClickLaunchPC = new MainForm.ClickEvent(ClickEventLaunchPC);
		}

		#endregion

		#region IMyDownloadsHandler Members
			
		/// <summary>
		/// Only queues the reset. The flag is cleared and the lists are redrawn when
		/// ResetSinglePurchaseNotification comes back through HandleControllerEventUIThread. target
		/// must be a ListControlItem whose DataTag is a HistoryData, or the casts throw.
		/// </summary>
		public AldavoError ClickEventRemoveNotification(object target, object sender)
		{
			ListControlItem ListItem = (ListControlItem)target;
			HistoryData history = (HistoryData)ListItem.DataTag;

			CommandItem item = new CommandItem(ECommandNumber.ResetSinglePurchaseNotification);
			item.Object2 = history.Key;
			Singletons.EngineObj.EnqueueCommand(item);

			return AldavoError.NO_ERROR;
		}

		/// <summary>
		/// Starts the device refresh chain: the RefreshApplicationList reply stores the device
		/// paths and in turn requests the application and folder listings.
		/// </summary>
		public AldavoError ClickEventMobileRefresh(object target, object sender)
		{
			CommandItem item = new CommandItem(ECommandNumber.RefreshApplicationList);
			Singletons.EngineObj.EnqueueCommand(item);
			return AldavoError.NO_ERROR;
		}

		/// <summary>
		/// Passes the purchase name and key to DownloadAgain, which enqueues a DownloadAgain
		/// command; nothing is changed locally.
		/// </summary>
		public AldavoError ClickEventDownloadAgain(object target, object sender)
		{
			ListControlItem ListItem = (ListControlItem)target;
			HistoryData history = (HistoryData)ListItem.DataTag;

			DownloadAgain( history.Name, history.Key );
			return AldavoError.NO_ERROR;
		}

        /// <summary>
        /// Moves the downloads window to the tab matching the purchase: Mobile selects tab 0 and PC
        /// selects tab 1. Service and None records leave the window as it is.
        /// </summary>
        public AldavoError ClickEventManage(object target, object sender)
        {
			ListControlItem ListItem = (ListControlItem)target;
			HistoryData history = (HistoryData)ListItem.DataTag;

			if (history.ContentFilter == EContentFilter.Mobile)
			{
				Singletons.MainFormObj.myDownloadsWindow.SelectTab(0);
			}
			else if (history.ContentFilter == EContentFilter.PC)
			{
				Singletons.MainFormObj.myDownloadsWindow.SelectTab(1);
			}

			return AldavoError.NO_ERROR;
        }

		/// <summary>
		/// Sets the selected phone file as wallpaper, ringtone or theme on the phone. With several
		/// items selected, the first one gives both the file name and, through
		/// GetSelectedContentType, the type.
		/// </summary>
		public AldavoError ClickEventMobileLaunch(object target, object sender)
		{
			try
			{
				// Build file list
				List<object> selTags = GetSelectedFilesMobile(m_MyDownloadsTabs.PhoneTree, false);
				// Stays empty when the first item is not usable; the command is still built from its
				// content type.
				string launchFileName = "";
				// Selection is read with clearSelected false, so GetSelectedContentType sees the
				// same items. The loop body ends in break, so only the first item is read: an
				// IDeviceFileInfo gives Location plus Name, and an ApplicationInfo gives its name.
				foreach (object item in selTags)
				{
					if (item != null && item is IDeviceFileInfo)
					{
						launchFileName = ((IDeviceFileInfo)item).Location + ((IDeviceFileInfo)item).Name;
					}
					else if (item != null && item is ApplicationInfo)
					{
						launchFileName = ((ApplicationInfo)item).Name;
					}
					break;
				}
				CommandItem cmdItem = new CommandItem();

				FileContentHandler fileContentHandler = new FileContentHandler();
				fileContentHandler.SetFilename(launchFileName);
				fileContentHandler.ParseContent();
				// Image and Other become a wallpaper command, Sound and Ringingtone a ringtone
				// command, and Theme a theme command. Any other type returns DEVICE_PATH_NOT_FOUND
				// without enqueueing anything.
				switch (GetSelectedContentType())
				{
					case EContentType.Image:
					case EContentType.Other:
						{
							cmdItem.CommandNumber = ECommandNumber.SetScreensaver;
							break;
						}
					case EContentType.Sound:
					case EContentType.Ringingtone:
						{
							cmdItem.CommandNumber = ECommandNumber.SetRingingTone;
							break;
						}
					case EContentType.Theme:
						{
							cmdItem.CommandNumber = ECommandNumber.SetTheme;
							break;
						}
					default:
						{
							return AldavoError.DEVICE_PATH_NOT_FOUND;
						}
				}
				// The engine's reply with the same command number reaches
				// HandleControllerEventUIThread, where the SetTheme, SetScreensaver and
				// SetRingingTone cases post the matching notification.
				cmdItem.Object = launchFileName;
				Singletons.EngineObj.EnqueueCommand(cmdItem);
			} 
			catch (Exception x)
            {
				return AldavoError.GENERAL_ERROR;
            }

			return AldavoError.NO_ERROR;
		}

		/// <summary>
		/// Runs both delete paths over the same tree selection. UninstallApplication takes the
		/// ApplicationInfo nodes and DeleteFileFromMobile takes the IDeviceFileInfo nodes; each
		/// shows its own confirmation and does nothing when it finds no item of its type. An
		/// exception in the first skips the second.
		/// </summary>
		public AldavoError ClickEventMobileDelete(object target, object sender)
		{
			try
			{
				UninstallApplication();
				DeleteFileFromMobile();
			}
			catch (Exception x)
            {
				return AldavoError.GENERAL_ERROR;
            }
					
			return AldavoError.NO_ERROR;
		}

		/// <summary>
		/// target is a string array when files are dropped on the list; any other value opens a
		/// multi-select file dialog. Both paths copy into the imported folder, because copy is
		/// true.
		/// </summary>
		public AldavoError ClickEventPCImport(object target, object sender)
		{
			if (target is string[])
			{
				ImportFile((string[])target, true);
			}
			else
			{
				OpenFileDialog openFileDialog = new OpenFileDialog();
				openFileDialog.Title = Singletons.LangObj.GetString("ContextMenu.ImportFile");
				openFileDialog.Multiselect = true;
				// After a cancel, FileNames is an empty array, so ImportFile copies nothing and
				// only refreshes the lists.
				openFileDialog.ShowDialog();
				ImportFile(openFileDialog.FileNames, true);
				openFileDialog.Dispose();
			}
			return AldavoError.NO_ERROR;
		}

		/// <summary>
		/// target is a single list row, or null to send the current PCFileList selection. Error
		/// codes from TransferToDevice, such as DEVICE_NOT_CONNECTED, are passed through.
		/// </summary>
		public AldavoError ClickEventPCInstall(object target, object sender)
		{
			try
			{
				return TransferToDevice(target);
			}
			catch (Exception x)
			{
				return AldavoError.GENERAL_ERROR;
			}
		}

		/// <summary>
		/// The file is not started here: a ProcessStartInfo for the row's first path is queued as
		/// LaunchPCFile for the engine. Shell execute with the open verb lets non-executable files
		/// open in their associated program, and the working directory is the file's own folder.
		/// </summary>
		public AldavoError ClickEventLaunchPC(object target, object sender)
		{
			try
			{
				ListControlItem ListItem = (ListControlItem)target;

			
				ProcessStartInfo ProcessToStart = new ProcessStartInfo();
				ProcessToStart.CreateNoWindow = false;
				ProcessToStart.FileName = ListItem.AbsolutePath[0];
				ProcessToStart.UseShellExecute = true;
				ProcessToStart.Verb = "open";
				ProcessToStart.WorkingDirectory = Path.GetDirectoryName(Path.GetFullPath(ListItem.AbsolutePath[0]));


				CommandItem cmdItem = new CommandItem(ECommandNumber.LaunchPCFile);
				cmdItem.Object = ProcessToStart;
				Singletons.EngineObj.EnqueueCommand(cmdItem);
			}
			catch (Exception x)
            {
				return AldavoError.GENERAL_ERROR;
            }

			return AldavoError.NO_ERROR;
		}
  
		/// <summary>
		/// Only items that pass IsExtensionRunnableHistoryData are started. The purchase key goes
		/// along in Object2 so the engine can tie the launch to the purchase.
		/// </summary>
		public AldavoError ClickEventInstallPC(object target, object sender)
		{
			try
			{
				ListControlItem ListItem = (ListControlItem)target;
				HistoryData history = (HistoryData)ListItem.DataTag;
				List<string> absolutePaths = history.AbsolutePCPaths;

				// Items that fail the check fall through, and NO_ERROR is returned with nothing
				// queued.
				if (IsExtensionRunnableHistoryData(history))
				{					
					ProcessStartInfo ProcessToStart = new ProcessStartInfo();
					ProcessToStart.CreateNoWindow = false;
					ProcessToStart.FileName = absolutePaths[0];
					ProcessToStart.UseShellExecute = true;
					ProcessToStart.Verb = "open";
					ProcessToStart.WorkingDirectory = Path.GetDirectoryName(Path.GetFullPath(absolutePaths[0]));

					CommandItem cmdItem = new CommandItem(ECommandNumber.LaunchPCFile);
					cmdItem.Object = ProcessToStart;
					cmdItem.Object2 = history.Key;
					Singletons.EngineObj.EnqueueCommand(cmdItem);
				}
			}
			catch (Exception x)
            {
				return AldavoError.GENERAL_ERROR;
            }
			return AldavoError.NO_ERROR;
		}

		/// <summary>
		/// After confirmation, deletes every PC file of one purchase, tells the engine the purchase
		/// is no longer downloaded, and clears its notification. The removal from m_HistoryDataPC
		/// shows on screen when the reset reply triggers UpdateList.
		/// </summary>
		public AldavoError ClickEventDeletePC(object target, object sender)
		{
					
			try
			{
				ListControlItem ListItem = (ListControlItem)target;
				HistoryData history = (HistoryData)ListItem.DataTag;

				string file = history.Name;

				string msgFormat = Singletons.LangObj.GetString("MessageBox.DeletePC.One");
				string message = string.Format( msgFormat, file );

				DialogResult result;
				result = BaseDialog.ShowConfirmationDialog(Singletons.MainFormObj, "Nokia Download!", "", message, "", "");

				if (DialogResult.OK == result)
				{
					// A failing File.Delete lands in the catch below. Later files, the engine
					// commands and the list removal are then skipped, and GENERAL_ERROR is
					// returned.
					foreach(string absolutePath in history.AbsolutePCPaths )
					{
						File.Delete(absolutePath);
					}

					CommandItem removeasdownloaded = new CommandItem(ECommandNumber.SinglePurchaseWasNotDownloaded);
					removeasdownloaded.Object = history.Name;
					removeasdownloaded.Object2 = history.Key;
					Singletons.EngineObj.EnqueueCommand(removeasdownloaded);

					m_HistoryDataPC.Remove(history);
					CommandItem item = new CommandItem(ECommandNumber.ResetSinglePurchaseNotification);
					item.Object2 = history.Key;
					Singletons.EngineObj.EnqueueCommand(item);
				}
			}
			catch (Exception x)
            {
				return AldavoError.GENERAL_ERROR;
            }
			return AldavoError.NO_ERROR;
		}

		/// <summary>
		/// Passes target straight through; null makes TransferToPC use the phone-tree selection and
		/// clear it.
		/// </summary>
		public AldavoError ClickEventToPC(object target, object sender)
		{
			try
			{
				TransferToPC(target);
			}
			catch (Exception x)
            {
				return AldavoError.GENERAL_ERROR;
            }
			return AldavoError.NO_ERROR;
		}

		/// <summary>
		/// DeleteFileFromPC works on the PCFileList selection and ignores target. Its own error
		/// code, such as CORRUPTED_FILE, is returned.
		/// </summary>
		public AldavoError ClickEventPCDelete(object target, object sender)
		{
			try
			{
				return DeleteFileFromPC();
			}
			catch (Exception x)
            {
				return AldavoError.GENERAL_ERROR;
            }
		}

		/// <summary>
		/// Rebuilds the three PC-side lists from disk and the in-memory history; no engine command
		/// is sent.
		/// </summary>
		public AldavoError ClickEventPCRefresh(object target, object sender)
		{
			try
			{
				UpdateList();
				return AldavoError.NO_ERROR;
			}
			catch (Exception x)
			{
				return AldavoError.GENERAL_ERROR;
			}
		}

		/// <summary>
		/// Every engine reply this listener receives passes through here on the UI thread. Replies
		/// whose error code is anything other than NO_ERROR or USER_CANCELED are ignored entirely,
		/// so a failed command leaves state and screen unchanged. Several cases queue further
		/// commands, and the replies to those come back through here as well.
		/// </summary>
		public void HandleControllerEventUIThread(CommandItem item, global::Common.IEngine engine, global::Common.ISettings settings)
		{
			if (item.ErrorCode == AldavoError.NO_ERROR || item.ErrorCode == AldavoError.USER_CANCELED)
			{
				
					switch (item.CommandNumber)
					{
						// Replies to the launch commands queued by ClickEventMobileLaunch; each
						// only posts a notification through SetAsReceived.
						case ECommandNumber.SetTheme:
						{
							SetAsReceived("Theme");
							break;
						}
						case ECommandNumber.SetScreensaver:
						{
							SetAsReceived("Wallpaper");
							break;
						}
						case ECommandNumber.SetRingingTone:
						{
							SetAsReceived("Ringtone");
							break;
						}
						// The key arrives in Object2. The flag is cleared in whichever lists hold
						// that key and the lists are redrawn. When the main form counts no
						// download items and no notification items, its split container is
						// collapsed.
						case ECommandNumber.ResetSinglePurchaseNotification:
						{
							CleanNotification(m_HistoryDataMobile, (string)item.Object2);
							CleanNotification(m_HistoryDataPC, (string)item.Object2);
							CleanNotification(m_HistoryDataService, (string)item.Object2);
							CleanNotification(m_HistoryDataUndef, (string)item.Object2);
							UpdateList();

							int downloads = Singletons.MainFormObj.countDownloadStatusItems();
							int notifications = Singletons.MainFormObj.countNotificationItems();

							if ((notifications < 1) && (downloads < 1))
							{
								Singletons.MainFormObj.collapseMainSplitContainer();
							}

							break;
						}
						// Object maps each content filter to its records. Only the lists whose
						// filter is present are replaced: a missing filter keeps that list's old
						// contents, while a present but empty list clears it.
						case ECommandNumber.HandlePurchaseHistory:
						{
							Dictionary<EContentFilter, List<HistoryData>> historyByFilter = (Dictionary<EContentFilter, List<HistoryData>> )item.Object;
							
							if (historyByFilter.ContainsKey(EContentFilter.Mobile))
							{
								m_HistoryDataMobile.Clear();
								foreach (HistoryData historyItem in historyByFilter[EContentFilter.Mobile])
								{
									m_HistoryDataMobile.Add(historyItem);
								}
							}

							if (historyByFilter.ContainsKey(EContentFilter.None))
							{
								m_HistoryDataUndef.Clear();
								foreach (HistoryData historyItem in historyByFilter[EContentFilter.None])
								{
									m_HistoryDataUndef.Add(historyItem);
								}
							}

							if (historyByFilter.ContainsKey(EContentFilter.PC))
							{
								m_HistoryDataPC.Clear();
								foreach (HistoryData historyItem in historyByFilter[EContentFilter.PC])
								{
									m_HistoryDataPC.Add(historyItem);
								}
							}

							if (historyByFilter.ContainsKey(EContentFilter.Service))
							{
								m_HistoryDataService.Clear();
								foreach (HistoryData historyItem in historyByFilter[EContentFilter.Service])
								{
									m_HistoryDataService.Add(historyItem);
								}
							}
							
							UpdateList();
							
							break;
						}
						// A single added, service or removed record; HandlePurchaseItemUpdate
						// ignores every other update type.
						case ECommandNumber.HandlePruchaseHistoryUpdate:
						{
							HandlePurchaseItemUpdate((HistoryData)item.Object);
							break;
						}
						// Unprocessed transfer replies are skipped. Processed ones schedule
						// device-side refreshes and notifications through FileTransferred, then
						// redraw the PC lists.
						case ECommandNumber.HandleSingleFileTransfer:
						{
							if (item.Processed)
							{
								FileTransferred((List<BaseFileTransferInfo>)item.Object);
								UpdateList();
							}
							break;
						}
						// Replies to the key lists queued by TransferToDevice. Object2 holds the
						// PurchaseHistory records, which are then sent file by file.
						case ECommandNumber.OnGetDependency:
						{
							OnTransferDependency((List<PurchaseHistory>)item.Object2);
							break;
						}
						case ECommandNumber.OnMultipleFilesItemTransfer:
						{
							OnMultipleFilesItemTransfer((List<PurchaseHistory>)item.Object2);
							break;
						}
						
						// After a delete on the phone, the folder listings are requested again for
						// every root in use.
						case ECommandNumber.DeleteFilesFromDevice:
						{
							GetDeviceFileList();
							break;
						}
						// Only a disconnect of the active device clears the tree; events for other
						// devices are ignored.
						case ECommandNumber.DeviceDisconnected:
						{
							if (m_PhoneHandler.ActiveDevice != null && m_PhoneHandler.ActiveDevice.Equals(item.Object))
							{
								ClearAndShowTree();
							}
							break;
						}
						// Same as ActiveDeviceChanged below, but only for the active device: the
						// tree is cleared, the memory-card flag follows ExternalMemoryStatus, and
						// RefreshApplicationList restarts the listing chain.
						case ECommandNumber.DeviceConnected:
						{
							if (m_PhoneHandler.ActiveDevice != null && m_PhoneHandler.ActiveDevice.Equals(item.Object))
							{
								ClearAndShowTree();

								if (m_PhoneHandler.ActiveDevice.ExternalMemoryStatus != null)
								{
									m_isMemoryCardUsed = true;
								}
								else
								{
									m_isMemoryCardUsed = false;
								}

								CommandItem refreshItem = new CommandItem(ECommandNumber.RefreshApplicationList);
								Singletons.EngineObj.EnqueueCommand(refreshItem);
							}
							break;
						}
						case ECommandNumber.ActiveDeviceChanged:
						{
							ClearAndShowTree();

							if (m_PhoneHandler.ActiveDevice != null && m_PhoneHandler.ActiveDevice.ExternalMemoryStatus != null)
							{
								m_isMemoryCardUsed = true;
							}
							else
							{
								m_isMemoryCardUsed = false;
							}

							CommandItem refreshItem = new CommandItem(ECommandNumber.RefreshApplicationList);
							Singletons.EngineObj.EnqueueCommand(refreshItem);
							break;
						}
						// Scans the reported media types and requests a new device listing only
						// when the set of roots differs from the current flags. An unchanged
						// report sends nothing, so repeated identical reports cause no further
						// refresh.
						case ECommandNumber.GetMemoryStatus:
						{
							List<MemoryStatus> memoryStatusList = (List<MemoryStatus>)item.Object;
							bool memoryCardFound = false;
							bool hardDiskFound = false;

							foreach (MemoryStatus status in memoryStatusList)
							{
								if (status.MediaType == "memcard")
								{
									memoryCardFound = true;
								}
								if (status.MediaType == "harddrive")
								{
									hardDiskFound = true;
								}
							}

							if (hardDiskFound != m_isHardDiskUsed || memoryCardFound != m_isMemoryCardUsed)
							{
								m_isHardDiskUsed = hardDiskFound;
								m_isMemoryCardUsed = memoryCardFound;

								CommandItem refreshItem = new CommandItem(ECommandNumber.RefreshApplicationList);
								Singletons.EngineObj.EnqueueCommand(refreshItem);
							}
							break;
						}
						// Object is the device path map. The hard-disk flag follows the presence
						// of the HardDriveRoot key, and the drive and folder nodes are built from
						// the new map. Two listings are then requested: GetFileList for
						// applications and, through GetDeviceFileList, GetSingleFileList for the
						// media folders.
						case ECommandNumber.RefreshApplicationList:
						{
							m_DevicePaths = (Dictionary<string, string>)item.Object;

							if (m_DevicePaths.ContainsKey("HardDriveRoot"))
							{
								m_isHardDiskUsed = true;
							}
							else
							{
								m_isHardDiskUsed = false;
							}

							AssignFolderNames();

							CommandItem getFileListItem = new CommandItem(ECommandNumber.GetFileList);
							Singletons.EngineObj.EnqueueCommand(getFileListItem);
							
							GetDeviceFileList();
							break;
						}
						// Application list reply: stored in m_appList, then the tree is rebuilt.
						// The rebuild reuses the folder listings kept in m_folderFiles, so the
						// tree is complete whichever of the two replies arrives last.
						case ECommandNumber.GetFileList:
						{
							ClearAndShowTree();
							m_appList = (List<ApplicationInfo>)item.Object;
							UpdateDeviceFileList();
							break;
						}
						// Folder listing reply: Object holds one file list per folder and Object2
						// the matching folder strings. They are merged into m_folderFiles before
						// the tree is rebuilt with the current m_appList.
						case ECommandNumber.GetSingleFileList:
						{
							ClearAndShowTree();
							UpdateFolderFiles((List<IDeviceFileInfo>[])item.Object, (string[])item.Object2);
							UpdateDeviceFileList();
							break;
						}
                        // An unprocessed reply shows the CompleteUninstallation message. A
                        // processed one re-requests the application list, so the removed entries
                        // leave the tree.
                        case ECommandNumber.UninstallApplication:
                        {
                            if (!item.Processed)
                            {
                                LocalizationProvider lp = Singletons.LangObj;
                                 string message = lp.GetString("MessageBox.CompleteUninstallation");
                                 BaseDialog.ShowMessageDialog(Singletons.MainFormObj, "Nokia Download!", message);
                            }
                            else
                            {
                                CommandItem getFileListItem = new CommandItem(ECommandNumber.GetFileList);
                                Singletons.EngineObj.EnqueueCommand(getFileListItem);
                            }
							break;
						}
					}
			}
		}

		public void HandleControllerEventEngineThread(CommandItem item, global::Common.IEngine engine, global::Common.ISettings settings)
		{
		}

		#endregion

		#region Purchase history handling

		public void AddMeToControllerListener()
		{
			Singletons.ControllerObj.AddListenerUIThread(this);
		}

		        
        /// <summary>
        /// Clears NotificationFlag on the first record with the key. The changed record is put back
        /// at the same index with RemoveAt and Insert, so the list order, and therefore the row
        /// order in UpdateList, stays the same. A missing key leaves the list alone.
        /// </summary>
        private void CleanNotification(List<HistoryData> list, string key)
        {
            if (FindHistoryWithKey(list, key))
            {
                int i = GetHistoryDataIndex(list, key);
                HistoryData historyItem = list[i];
                historyItem.NotificationFlag = false;
                list.RemoveAt(i);
                list.Insert(i, historyItem);
            }
        }
		
		
        /// <summary>
        /// Accepts only Remove, Service and NewHistoryItem updates. m_HistoryDataUndef is changed
        /// the same way for all three: any record with the key is dropped and the new one appended,
        /// so an updated record moves to the end. The list for the record's filter then gains the
        /// record when its key is new there (Service or NewHistoryItem), or loses it on Remove. A
        /// new record whose key already exists there leaves that list as it was.
        /// </summary>
        private void HandlePurchaseItemUpdate(HistoryData history)
        {
			if (history.UpdateType != EUpdateType.Remove &&
				history.UpdateType != EUpdateType.Service &&
				history.UpdateType != EUpdateType.NewHistoryItem)
			{
				return;
			}

			// True for new and service entries, which are added; false for Remove, which removes.
			bool isNewOrServiceUpdated = (history.UpdateType != EUpdateType.Remove);
			bool isRemove = (!isNewOrServiceUpdated);

			if (FindHistoryWithKey(m_HistoryDataUndef, history.Key))
			{
				RemoveHistoryWithKey(m_HistoryDataUndef, history.Key);
				m_HistoryDataUndef.Add(history);
			}
			else
			{
				m_HistoryDataUndef.Add(history);
			}

			switch( history.ContentFilter)
			{
				case EContentFilter.Mobile:
				{
					if (!FindHistoryWithKey(m_HistoryDataMobile, history.Key) && isNewOrServiceUpdated)
					{
						m_HistoryDataMobile.Add(history);
					}
					else if (FindHistoryWithKey(m_HistoryDataMobile, history.Key) && !isNewOrServiceUpdated )
					{
						if (isRemove)
						{
							m_HistoryDataMobile.Remove(history);
						}
						
					}
					break;
				}
				case EContentFilter.PC:
				{
					if (!FindHistoryWithKey(m_HistoryDataPC, history.Key) && isNewOrServiceUpdated)
					{
						m_HistoryDataPC.Add(history);
					}
					else if (FindHistoryWithKey(m_HistoryDataPC, history.Key) && !isNewOrServiceUpdated)
					{
						m_HistoryDataPC.Remove(history);
					}
					break;
				}
				case EContentFilter.Service:
				{
					if (!FindHistoryWithKey(m_HistoryDataService, history.Key) && isNewOrServiceUpdated)
					{
						m_HistoryDataService.Add(history);
					}
					else if (FindHistoryWithKey(m_HistoryDataService, history.Key) && !isNewOrServiceUpdated)
					{
						m_HistoryDataService.Remove(history);
					}
					break;
				}
			}

			UpdateList();
        }
		
		/// <summary>
		/// Linear search by Key; a miss returns new HistoryData() instead of null.
		/// </summary>
		private HistoryData GetHistoryData(List<HistoryData> list, string key)
        {
            foreach (HistoryData history in list)
            {
                if (history.Key == key)
                {
                    return history;
                }
            }
            return new HistoryData();
        }

		/// <summary>
		/// Index of the first record with the key, or -1. CleanNotification calls it only after
		/// FindHistoryWithKey succeeded.
		/// </summary>
		private int GetHistoryDataIndex(List<HistoryData> list, string key)
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].Key == key)
                {
                    return i;
                }
            }
            return -1;
        }

		/// <summary>
		/// True when GetHistoryData returns a record with a non-empty Key, so a stored record whose
		/// Key is null or empty also counts as absent.
		/// </summary>
		private bool FindHistoryWithKey(List<HistoryData> list, string key)
        {
            HistoryData history = GetHistoryData(list, key);
            if (history.Key == null || history.Key == "")
            {
                return false;
            }
            return true;
        }

		/// <summary>
		/// Removes only the first record with the key. The break leaves the foreach before the
		/// modified list is enumerated again, which would otherwise throw.
		/// </summary>
		private void RemoveHistoryWithKey(List<HistoryData> list, string key)
        {
            foreach (HistoryData historyItem in list)
            {
                if (historyItem.Key == key)
                {
                    list.Remove(historyItem);
                    break;
                }
            }
        }

		/// <summary>
		/// Sends multi-file purchases only when the active device is connected and
		/// IsCatalogsCompatible; otherwise nothing is sent. NO_ERROR is returned either way.
		/// </summary>
		public AldavoError OnMultipleFilesItemTransfer(List<PurchaseHistory> phList)
		{
			AldavoError error = AldavoError.NO_ERROR;

			if (Singletons.ControllerObj.ActiveDevice.IsConnected &&
				Singletons.ControllerObj.ActiveDevice.IsCatalogsCompatible )
			{
				foreach (PurchaseHistory ph in phList)
				{
					HandleMultipleFilesItemTransfer( ph );
				}
			}
			
			return error;
		}

		/// <summary>
		/// Builds one FileTransferManager per purchase and sends it. Each file carries the purchase
		/// key as UserData, together with the purchase's MIME type, delivery MIME type and rights
		/// objects.
		/// </summary>
		private void HandleMultipleFilesItemTransfer(PurchaseHistory ph)
		{
			FileTransferManager ftm = new FileTransferManager();

			if (ph.DownloadedPCFiles != null)
			{
				string target = string.Empty;

				for (int i = 0; i < ph.DownloadedPCFiles.Count; i++)
				{
					FileTransferInfo fileInfo = new FileTransferInfo();

					fileInfo.Direction = EFileTransferDirection.FromPC;
					fileInfo.SourceFile = ph.DownloadedPCFiles[i];

					fileInfo.UserData = ph.Key;
					fileInfo.Dependency = false;
					fileInfo.MIMEType = ph.MimeType;
					fileInfo.DeliveryMIME = ph.LockMime;
					fileInfo.RightsObjects = ph.GetRightsObjects();

					// TransferLocation picks the target folder for the first file only, and every
					// later file reuses it, so all parts land together. For three files, the
					// location is computed once and copied to the second and third.
					if (i == 0)
					{
						ftm.TransferLocation(fileInfo);
						target = fileInfo.TargetLocation;
					}
					else
					{
						fileInfo.TargetLocation = target;
					}
					
					ftm.Add(fileInfo);
				}

			}

			ftm.Send();
		}

		/// <summary>
		/// Same gate as OnMultipleFilesItemTransfer: nothing is sent unless the active device is
		/// connected and IsCatalogsCompatible, and NO_ERROR is returned either way.
		/// </summary>
		public AldavoError OnTransferDependency(List<PurchaseHistory> phList)
		{
			AldavoError error = AldavoError.NO_ERROR;

			if (Singletons.ControllerObj.ActiveDevice.IsConnected &&
				Singletons.ControllerObj.ActiveDevice.IsCatalogsCompatible )
			{
				foreach (PurchaseHistory ph in phList)
				{
					HandleDependencyTransfer( ph );
				}
			}
			
			return error;
		}

		/// <summary>
		/// Dependencies are queued before the purchase's own files in one manager, so one Send
		/// carries both. Unlike HandleMultipleFilesItemTransfer, every file gets its own
		/// TransferLocation, and SetAsOption is called after each.
		/// </summary>
		private void HandleDependencyTransfer(PurchaseHistory ph)
		{
			FileTransferManager ftm = new FileTransferManager();

			if (ph.DownloadedDependencies != null)
			{
				foreach (string dependencyPath in ph.DownloadedDependencies)
				{
					FileTransferInfo fileInfo = new FileTransferInfo();

					fileInfo.Direction = EFileTransferDirection.FromPC;
					fileInfo.SourceFile = dependencyPath;

					fileInfo.UserData = ph.Key;
					fileInfo.Dependency = true;
					fileInfo.MIMEType = ph.MimeType;
					fileInfo.DeliveryMIME = ph.LockMime;
					fileInfo.RightsObjects = ph.GetRightsObjects();
					ftm.TransferLocation(fileInfo);
					ftm.SetAsOption();
					ftm.Add(fileInfo);
				}
			}
            
            if (ph.DownloadedPCFiles != null)
			{
				foreach (string filePath in ph.DownloadedPCFiles)
				{
					FileTransferInfo fileInfo = new FileTransferInfo();
	                fileInfo.Direction = EFileTransferDirection.FromPC;
					fileInfo.SourceFile = filePath;
					fileInfo.UserData = ph.Key;
					fileInfo.Dependency = false;
					fileInfo.MIMEType = ph.MimeType;
					ftm.TransferLocation(fileInfo);
					ftm.SetAsOption();
					ftm.Add(fileInfo);
				}
			}			
			ftm.Send();
		}

		/// <summary>
		/// Called with a processed HandleSingleFileTransfer reply, and only transfers from the PC
		/// count. A MobileClientUpdate action triggers one GetFileList. Every other transfer adds
		/// its target folder once to the refresh list and may post a set-as notification. For
		/// example, three files sent to two folders produce one GetSingleFileList naming those two
		/// folders.
		/// </summary>
		public AldavoError FileTransferred(List<BaseFileTransferInfo> transferList)
		{
			AldavoError error = AldavoError.NO_ERROR;
			bool hasMobileClientUpdate = false;
			List<string> refreshTargetList = new List<string>();

			foreach (BaseFileTransferInfo transferInfo in transferList)
			{
				if (transferInfo != null && EFileTransferDirection.FromPC == transferInfo.Direction )
				{
                    if( EFileTransferAction.MobileClientUpdate == transferInfo.Action )
                    {
				        hasMobileClientUpdate = true;
                    }
                    else
                    {
                        //refresh list only once per location
                        if (!refreshTargetList.Contains(transferInfo.TargetLocation))
                        {
                            refreshTargetList.Add(transferInfo.TargetLocation);
                        }
                        //Handling for set as option feature
                        CheckSetAsOption(transferInfo);
                    }
				}
			}

			if (hasMobileClientUpdate)
			{
				CommandItem cmdItem = new CommandItem(ECommandNumber.GetFileList);
				Singletons.EngineObj.EnqueueCommand(cmdItem);
			}

			if (refreshTargetList.Count > 0)
			{
				// Copies the distinct folders into an array in first-seen order, the same command
				// shape GetDeviceFileList sends.
				string[] refreshTargets = new string[refreshTargetList.Count];
				int i = 0;
				foreach (string target in refreshTargetList)
				{
					refreshTargets[i++] = target;
				}

				CommandItem cmdItem = new CommandItem(ECommandNumber.GetSingleFileList);
				cmdItem.Object = refreshTargets;
				Singletons.EngineObj.EnqueueCommand(cmdItem);
			}

			return error;
		}

		/// <summary>
		/// One transfer gives at most one notification: wallpaper, ringtone or theme set, depending
		/// on the action the transfer carried.
		/// </summary>
		private void CheckSetAsOption(BaseFileTransferInfo transferInfo)
		{
			LocalizationProvider lp = Singletons.LangObj;
			if (EFileTransferAction.SetWallpaper == transferInfo.Action)
			{
				SendNotification(lp.GetString("Notification.WallpaperSet"), NotificationMessageType.Modern );
			}
			if (EFileTransferAction.SetRingtone == transferInfo.Action)
			{
				SendNotification(lp.GetString("Notification.RingtoneSet"), NotificationMessageType.Modern );
			}
			if (EFileTransferAction.SetTheme == transferInfo.Action)
			{
				SendNotification(lp.GetString("Notification.ThemeSet"), NotificationMessageType.Modern );
			}
		}


		/// <summary>
		/// Maps the names passed by HandleControllerEventUIThread to the same three notifications
		/// CheckSetAsOption posts; any other name posts nothing.
		/// </summary>
		private void SetAsReceived(string type)
		{
			LocalizationProvider lp = Singletons.LangObj;
			switch (type)
			{
				case "Wallpaper":
				{
					SendNotification(lp.GetString("Notification.WallpaperSet"), NotificationMessageType.Modern );
					break;
				}
				case "Ringtone":
				{
					SendNotification(lp.GetString("Notification.RingtoneSet"), NotificationMessageType.Modern );
					break;
				}
				case "Theme":
				{
					SendNotification(lp.GetString("Notification.ThemeSet"), NotificationMessageType.Modern );
					break;
				}
			}
		}

		/// <summary>
		/// Notifications are not shown directly; they are queued as AddNotificationMessage for the
		/// engine.
		/// </summary>
		private void SendNotification(string description, NotificationMessageType type)
		{
			NotificationMessage notification = new NotificationMessage();
			notification.Description = description;
			notification.MessageType = type;
			CommandItem cmdItem = new CommandItem(ECommandNumber.AddNotificationMessage);
			cmdItem.Object = notification;
			Singletons.EngineObj.EnqueueCommand(cmdItem);
		}
		#endregion
		#region file transfer handling
		/// <summary>
		/// With copy true, each path is copied into the active device's imported folder, with a
		/// question before overwriting a file of the same name; declined files are skipped. With
		/// copy false, new paths are only recorded in m_filePaths and given rows, and paths already
		/// recorded are skipped. Either way, UpdateList runs at the end: it clears m_filePaths and
		/// the lists and rebuilds them from the imported and transferred folders and the history
		/// lists.
		/// </summary>
		public AldavoError ImportFile(string[] paths, bool copy)
		{
			AldavoError error = AldavoError.NO_ERROR;

			if (copy)
			{
				try
				{
					// StartUpdate and EndUpdate bracket the row additions, and the catch below
					// also calls EndUpdate, so a failure still ends the update.
					m_MyDownloadsTabs.StartUpdate();

					foreach (string path in paths)
					{
						// Only the file name is kept. Two sources with the same name therefore map
						// to the same target, and the second one triggers the overwrite question.
						string targetPath = global::Common.Folders.GetImportedFolder(Singletons.SettingsObj, m_PhoneHandler.ActiveDevice) + "\\" + Path.GetFileName(path);
						if (!File.Exists(targetPath))
						{
							File.Copy(path, targetPath);
							AddFileToList(targetPath);
						}
						else
						{
							LocalizationProvider lp = Singletons.LangObj;
							string message = string.Format( lp.GetString("MessageBox.FileExist"), Path.GetFileName(path));
							
							DialogResult result;
							result = BaseDialog.ShowConfirmationDialog(Singletons.MainFormObj, "Nokia Download!", "", message, string.Empty, string.Empty);

							if (DialogResult.OK == result)
							{
								File.Copy(path, targetPath, true);
								AddFileToList(targetPath);
							}
						}
					}
					m_MyDownloadsTabs.EndUpdate();
				}
				catch (System.Exception x)
				{
					// An exception ends the whole batch: files already copied stay, the rest are
					// skipped, and the error is returned.
					TRACE.LINE(x.ToString());
					m_MyDownloadsTabs.EndUpdate();
					error = AldavoError.GENERAL_ERROR;
				}
			}
			else
			{
				m_MyDownloadsTabs.StartUpdate();

				foreach (string path in paths)
				{
					if (!m_filePaths.Contains(path))
					{
						m_filePaths.Add(path );
						AddFileToList(path);
					}
				}
				m_MyDownloadsTabs.EndUpdate();
			}
			UpdateList();
			return error;
		}

		/// <summary>
		/// null reads the phone-tree selection and clears it; any other value is treated as the
		/// single item. Device files are queued as ToPC transfers, each with a location from
		/// TransferLocation, and the manager is sent only when it holds at least one. Selected
		/// applications are not copied; if any were selected, one CannotTransferInstalledApp
		/// message is shown. NO_ERROR is returned in all cases.
		/// </summary>
		public AldavoError TransferToPC(object selectedItem)
		{
			List<IDeviceFileInfo> transferList = new List<IDeviceFileInfo>();
			List<BaseFileTransferInfo> localFileList = new List<BaseFileTransferInfo>();
			FileTransferManager fileMgr = new FileTransferManager();
			List<ApplicationInfo> applicationList = new List<ApplicationInfo>();
            List<object> selectedItems = new List<object>();

            if (selectedItem == null)
            {
                selectedItems = GetSelectedFilesMobile(m_MyDownloadsTabs.PhoneTree, true);
            }
            else
            {
                selectedItems.Add(selectedItem);
            }

			foreach (object item in selectedItems)
			{
				if (item != null && item is IDeviceFileInfo)
				{
					transferList.Add((IDeviceFileInfo)item);
				}
				else if (item != null && item is ApplicationInfo)
				{
					applicationList.Add( (ApplicationInfo)item);
				}
			}

			foreach (IDeviceFileInfo info in transferList)
			{
				FileTransferInfo fileInfo = new FileTransferInfo();
				fileInfo.Direction = EFileTransferDirection.ToPC;
				fileInfo.SourceFile = info.Location + info.Name;
				fileMgr.TransferLocation(fileInfo);
				fileMgr.Add(fileInfo);
			}

			if (fileMgr.Count > 0)
			{
				fileMgr.Send();
			}

			if (applicationList.Count > 0)
			{
				BaseDialog.ShowMessageDialog(Singletons.MainFormObj, "Nokia Download!", Singletons.LangObj.GetString("ErrorMsg.CannotTransferInstalledApp"));
			}
			return AldavoError.NO_ERROR;
		}

		/// <summary>
		/// Sends PC rows to the phone. null takes the PCFileList selection; otherwise the argument
		/// must be one ListControlItem. Dependency and multi-file purchases are set aside as key
		/// lists and queued as OnGetDependency and OnMultipleFilesItemTransfer, whose replies
		/// HandleControllerEventUIThread turns into transfers. Every other row becomes one FromPC
		/// transfer. A notification reset is queued for each purchase row sent directly.
		/// </summary>
		public AldavoError TransferToDevice(object singleItem)
		{
			FileTransferManager fileMgr = new FileTransferManager();
			List<object> selectedItems = new List<object>();
			if(singleItem == null)
			{
				selectedItems = m_MyDownloadsTabs.PCFileList.GetSelectedTags();
			}
			else
			{
				selectedItems.Add(singleItem);
			}
			
			List<ListControlItem> items = new List<ListControlItem>();
			foreach (object item in selectedItems)
			{
				items.Add((ListControlItem)item);
			}

			//These will be only used when observing results from file transfer.
			List<string> dependencySetAsOptionList = new List<string>();
			List<string> multipleFilesItemList = new List<string>();
			
			// The device check comes after the rows are read but before anything is queued, so a
			// disconnected device returns DEVICE_NOT_CONNECTED with no command or transfer sent.
			if (m_PhoneHandler.ActiveDevice.IsConnected == false)
			{
				return AldavoError.DEVICE_NOT_CONNECTED;
			}

			foreach (ListControlItem item in items)
			{
				FileTransferInfo fileInfo = new FileTransferInfo();
				// Rows without a DataTag are plain imported files; they go out with only a source
				// path, and no MIME type, key or rights data.
				if (item.DataTag != null)
				{
					HistoryData history = (HistoryData)item.DataTag;

					//In case we find the dependency item we add it to its own list and continue ops for other files in download
					if (history.IsDependencyItem)
					{
						dependencySetAsOptionList.Add(history.Key);
						continue;
					}
					//In case we find a item which is multiple files item we add it to its own list and continue ops for other files in download
					else if (history.IsMultipleFilesItem)
					{
						multipleFilesItemList.Add(history.Key);
						continue;
					}

					fileInfo.MIMEType = history.Mime;
					fileInfo.DeliveryMIME = history.DeliveryMime;
					
					fileInfo.UserData = history.Key;
					fileInfo.ContentType = history.ContentType;
					
					fileInfo.RightsObjects = history.RightsObjects;

                    if (ESpecialContent.MobileClient == history.SpecialContent)
                    {
                        fileInfo.DirectMobileClientUpdate = true;
                    }

					CommandItem resetNotificationItem = new CommandItem(ECommandNumber.ResetSinglePurchaseNotification);
					resetNotificationItem.Object2 = history.Key;
					Singletons.EngineObj.EnqueueCommand(resetNotificationItem);
				}
				fileInfo.Direction = EFileTransferDirection.FromPC;

				// Only the first path is sent; multi-file purchases were routed to their own
				// command above.
				if (item.AbsolutePath != null)
				{
					fileInfo.SourceFile = item.AbsolutePath[0];
				}
				
				fileMgr.TransferLocation(fileInfo);
				fileMgr.Add(fileInfo);
			}
			
			if (fileMgr.Count > 0)
			{
				//In case send is started for single items we offer situation for user to set content automatically. Not set as option
				if ((fileMgr.Count + dependencySetAsOptionList.Count) == 1)
				{
					// The sum is 1 only when the manager holds exactly one file and no dependency
					// items were set aside. One file plus one dependency item gives 2, so
					// SetAsOption is not called. Multi-file items are not counted.
					fileMgr.SetAsOption();
				}
				fileMgr.Send();
			}

			if (dependencySetAsOptionList.Count > 0)
			{
				CommandItem cmdItem = new CommandItem(ECommandNumber.OnGetDependency);
				cmdItem.Object = dependencySetAsOptionList;
				Singletons.EngineObj.EnqueueCommand(cmdItem);
			}

			if (multipleFilesItemList.Count > 0)
			{
				CommandItem cmdItem = new CommandItem(ECommandNumber.OnMultipleFilesItemTransfer);
				cmdItem.Object = multipleFilesItemList;
				Singletons.EngineObj.EnqueueCommand(cmdItem);
			}


			return AldavoError.NO_ERROR;
		}

		/// <summary>
		/// Same routing as the list-row overload, but for HistoryData records passed directly. This
		/// overload has no connection check, and it sends each record's first AbsolutePCPaths
		/// entry.
		/// </summary>
		public AldavoError TransferToDevice(List<HistoryData> transferItems)
		{
			
			FileTransferManager fileMgr = new FileTransferManager();
			
			List<string> dependencySetAsOptionList = new List<string>();
			List<string> multipleFilesItemList = new List<string>();

			foreach (HistoryData history in transferItems)
			{
				FileTransferInfo fileInfo = new FileTransferInfo();
				if (history.IsDependencyItem)
				{
					dependencySetAsOptionList.Add(history.Key);
					continue;
				}
				else if (history.IsMultipleFilesItem)
				{
					multipleFilesItemList.Add(history.Key);
					continue;
				}

				fileInfo.MIMEType = history.Mime;
				fileInfo.DeliveryMIME = history.DeliveryMime;
				
				fileInfo.UserData = history.Key;
				fileInfo.ContentType = history.ContentType;
				
				fileInfo.RightsObjects = history.RightsObjects;

                if (ESpecialContent.MobileClient == history.SpecialContent)
                {
                    fileInfo.DirectMobileClientUpdate = true;
                }

				CommandItem resetNotificationItem = new CommandItem(ECommandNumber.ResetSinglePurchaseNotification);
				resetNotificationItem.Object2 = history.Key;
				Singletons.EngineObj.EnqueueCommand(resetNotificationItem);

				fileInfo.Direction = EFileTransferDirection.FromPC;
				if (history.AbsolutePCPaths != null)
				{
					fileInfo.SourceFile = history.AbsolutePCPaths[0];
				}
				
				fileMgr.TransferLocation(fileInfo);
				fileMgr.Add(fileInfo);
			}
			
			if (fileMgr.Count > 0)
			{
				// Same rule as the row overload: SetAsOption is called only for one file with no
				// dependency items.
				if ((fileMgr.Count + dependencySetAsOptionList.Count) == 1)
				{
					fileMgr.SetAsOption();
				}
				fileMgr.Send();
			}

			if (dependencySetAsOptionList.Count > 0)
			{
				CommandItem cmdItem = new CommandItem(ECommandNumber.OnGetDependency);
				cmdItem.Object = dependencySetAsOptionList;
				Singletons.EngineObj.EnqueueCommand(cmdItem);
			}
			
			if (multipleFilesItemList.Count > 0)
			{
				CommandItem cmdItem = new CommandItem(ECommandNumber.OnMultipleFilesItemTransfer);
				cmdItem.Object = multipleFilesItemList;
				Singletons.EngineObj.EnqueueCommand(cmdItem);
			}
			
			return AldavoError.NO_ERROR;
		}

		/// <summary>
		/// Deletes the selected PCFileList rows after one confirmation. For a single row, the
		/// dialog names the file (the purchase name, or else the file name); for several rows it
		/// shows the count. A single row without paths shows a failure message and returns
		/// CORRUPTED_FILE. Each row is handled in its own try, so a file in use or another failure
		/// shows a message for that row and the loop goes on.
		/// </summary>
		public AldavoError DeleteFileFromPC()
		{
			AldavoError error = AldavoError.NO_ERROR;
			LocalizationProvider lp = Singletons.LangObj;
			List<object> selectedItems = m_MyDownloadsTabs.PCFileList.GetSelectedTags();
			List<ListControlItem> items = new List<ListControlItem>();

			foreach ( object item in selectedItems)
			{
				items.Add((ListControlItem)item);
			}

			int selectCount = items.Count;
			if (selectCount > 0)
			{
				string message = "";
				if (selectCount > 1)
				{
					message = string.Format(lp.GetString("MessageBox.DeletePC.Many"), selectCount );
				}
				else
				{
					string file = string.Empty;
					if (items[0].DataTag != null && items[0].DataTag is HistoryData)
					{
						HistoryData data = (HistoryData)items[0].DataTag;
						file = data.Name;
					}
					else
					{
						file = Path.GetFileName(items[0].AbsolutePath[0]);
					}

					if (items[0].AbsolutePath != null && 0 < items[0].AbsolutePath.Count)
					{
						message = string.Format(lp.GetString("MessageBox.DeletePC.One"), file );
					}
					else
					{
						error = AldavoError.CORRUPTED_FILE;

						BaseDialog.ShowMessageDialog(Singletons.MainFormObj, "Nokia Download!", string.Format(lp.GetString("ErrorMsg.Failed.DeleteFile.PC"), items[0].Tag));
						return error;
					}
				}
				
				DialogResult result;
				result = BaseDialog.ShowConfirmationDialog(Singletons.MainFormObj, "Nokia Download!", "", message, string.Empty, string.Empty);

				if (DialogResult.OK == result)
				{
					for (int i = 0; i < selectCount; i++)
					{
						try
						{
							if (items[i].AbsolutePath != null && 0 < items[i].AbsolutePath.Count)
							{
								foreach (string absolutePath in items[i].AbsolutePath)
								{					
									File.Delete(absolutePath);
								}
								// Purchase rows also tell the engine the purchase is no longer
								// downloaded, drop the record from m_HistoryDataMobile (the source
								// of the PCFileList purchase rows), and queue a notification
								// reset.
								if (items[i].DataTag != null)
								{
									CommandItem removeasdownloaded = new CommandItem(ECommandNumber.SinglePurchaseWasNotDownloaded);
									removeasdownloaded.Object2 = ((HistoryData)items[i].DataTag).Key;
									Singletons.EngineObj.EnqueueCommand(removeasdownloaded);

									m_HistoryDataMobile.Remove((HistoryData)items[i].DataTag);
									CommandItem item = new CommandItem(ECommandNumber.ResetSinglePurchaseNotification);
									item.Object2 = ((HistoryData)items[i].DataTag).Key;
									Singletons.EngineObj.EnqueueCommand(item);
								}
							}
							else
							{
								BaseDialog.ShowMessageDialog(Singletons.MainFormObj, "Nokia Download!", string.Format(lp.GetString("ErrorMsg.Failed.DeleteFile.PC"), items[i].Tag));
							}
						}
						catch (System.IO.IOException)
						{
							BaseDialog.ShowMessageDialog(Singletons.MainFormObj, "Nokia Download!", string.Format(lp.GetString("ErrorMsg.Failed.DeleteFile.FileInUse"), items[i].Tag));
						} 
						catch (System.Exception)
						{
							BaseDialog.ShowMessageDialog(Singletons.MainFormObj, "Nokia Download!", string.Format(lp.GetString("ErrorMsg.Failed.DeleteFile.PC"), items[i].Tag));
						}
					}
					UpdateList();
				}
			}
			
			return error;
		}

		/// <summary>
		/// Rebuilds all three PC-side lists from scratch. First come the files in the active
		/// device's imported and transferred folders (none without an active device), then the
		/// purchase rows. m_HistoryDataMobile feeds PCFileList, m_HistoryDataPC feeds PCTabFileList
		/// and m_HistoryDataUndef feeds HistoryTabFileList. A record with NotificationFlag set gets
		/// a second, highlighted row. For Mobile and PC records, each call also queues an
		/// AddDownloadNotification carrying a HandleSingleFileTransfer command for the record.
		/// </summary>
		private void UpdateList()
		{
			m_filePaths.Clear();

			if (m_PhoneHandler.ActiveDevice != null)
			{
				m_filePaths.AddRange(Directory.GetFiles(global::Common.Folders.GetImportedFolder(Singletons.SettingsObj, m_PhoneHandler.ActiveDevice)));
				m_filePaths.AddRange(Directory.GetFiles(global::Common.Folders.GetTransferredFolder(Singletons.SettingsObj, m_PhoneHandler.ActiveDevice)));
			}

			m_MyDownloadsTabs.PCFileList.ClearList();
			m_MyDownloadsTabs.PCTabFileList.ClearList();
			m_MyDownloadsTabs.HistoryTabFileList.ClearList();
			
			m_MyDownloadsTabs.StartUpdate();
			foreach (string path in m_filePaths)
			{
				AddFileToList(path);
			}
			m_MyDownloadsTabs.EndUpdate();

			
			{ //Adding history data items
				// Counts of flagged records per list; after the loops, SetNotificationTitle turns
				// them into the list titles.
				int mobileCounter = 0;
				int pcCounter = 0;
				int historyCounter = 0;
				m_MyDownloadsTabs.StartUpdate();

				foreach (HistoryData history in m_HistoryDataMobile)
				{
					ListControlItem ListItem = new ListControlItem();
					ListItem.AbsolutePath = history.AbsolutePCPaths;
					ListItem.DataTag = history;
					ListItem.Tag = history.Name;

					string contentType = Singletons.LangObj.GetString(history.ContentType);

                    bool isProtected = history.IsProtected;

					m_MyDownloadsTabs.AddRowPCFileList(history.Name, contentType, GetExtraText(history), ListItem, isProtected, false);

					if (history.NotificationFlag)
					{
                        mobileCounter++;
                        
						m_MyDownloadsTabs.AddRowPCFileList(history.Name, contentType, GetExtraText(history), ListItem, isProtected, true);

						CommandItem addnotification = new CommandItem(ECommandNumber.AddDownloadNotification);

						NotificationMessage notification = new NotificationMessage();
						notification.CommandItem = new CommandItem(ECommandNumber.HandleSingleFileTransfer);
						
						notification.MessageType = NotificationMessageType.Monitoring;
						notification.CommandItem.Object = history;

						addnotification.Object = notification;
						addnotification.Object2 = history;
						Singletons.EngineObj.EnqueueCommand(addnotification);
                    }
				}

				foreach (HistoryData history in m_HistoryDataPC)
				{
					ListControlItem ListItem = new ListControlItem();
					ListItem.AbsolutePath = history.AbsolutePCPaths;
					ListItem.DataTag = history;
					ListItem.Tag = history.Name;

					string contentType = Singletons.LangObj.GetString(history.ContentType);
					m_MyDownloadsTabs.AddRowPCTabFileList(history.Name, contentType, ListItem, false);

					if (history.NotificationFlag)
					{
                        pcCounter++;

						m_MyDownloadsTabs.AddRowPCTabFileList(history.Name, contentType, ListItem, true);

						CommandItem addnotification = new CommandItem(ECommandNumber.AddDownloadNotification);

                        NotificationMessage notification = new NotificationMessage();
                        notification.CommandItem = new CommandItem(ECommandNumber.HandleSingleFileTransfer);

                        notification.MessageType = NotificationMessageType.Monitoring;
                        notification.CommandItem.Object = history;

                        addnotification.Object = notification;
						addnotification.Object2 = history;
                        Singletons.EngineObj.EnqueueCommand(addnotification);
					}
				}

				foreach (HistoryData history in m_HistoryDataUndef)
				{
					string price = history.Price;
					string transferedWith = Singletons.LangObj.GetString(history.DownloadedWith);
					// A record with an empty PurchaseTime shows its DownloadDay instead.
					string downloadTime = history.PurchaseTime != string.Empty ? history.PurchaseTime : history.DownloadDay;

					ListControlItem ListItem = new ListControlItem();
					ListItem.AbsolutePath = history.AbsolutePCPaths;
					ListItem.DataTag = history;
					ListItem.Tag = history.Name;

					bool contentInPC = history.ContentInPC;
					bool downloadAgain = history.DownloadAgainButton;
					bool isProtected = history.IsProtected;
            
					string contentType = Singletons.LangObj.GetString(history.ContentType);

					m_MyDownloadsTabs.AddRowHistoryFileList(history.Name, contentType, price, transferedWith, downloadTime, GetExtraText(history), ListItem, contentInPC, downloadAgain, isProtected, false);

					if (history.NotificationFlag)
					{
                        historyCounter++;

						// The highlighted duplicate passes false for contentInPC and
						// downloadAgain, unlike the normal row above.
						m_MyDownloadsTabs.AddRowHistoryFileList(history.Name, contentType, price, transferedWith, downloadTime, GetExtraText(history), ListItem, false, false, isProtected, true);
					}
				}
				m_MyDownloadsTabs.EndUpdate();
                SetNotificationTitle(mobileCounter, m_MyDownloadsTabs.PCFileList, Singletons.LangObj.GetString("Notification.NewItemMobile"), Singletons.LangObj.GetString("Notification.NewItemsMobile"));

                SetNotificationTitle(pcCounter, m_MyDownloadsTabs.PCTabFileList, Singletons.LangObj.GetString("Notification.NewItemPC"), Singletons.LangObj.GetString("Notification.NewItemsPC"));

                // The History tab title uses the same text keys as the PC tab.
                SetNotificationTitle(historyCounter, m_MyDownloadsTabs.HistoryTabFileList, Singletons.LangObj.GetString("Notification.NewItemPC"), Singletons.LangObj.GetString("Notification.NewItemsPC"));
			}
		}

        /// <summary>
        /// Two or more uses the plural text and one the singular, each formatted with the count;
        /// zero clears the title and passes false. For example, 3 flagged records give
        /// string.Format(itemstext, 3).
        /// </summary>
        private void SetNotificationTitle(int notifications, ListControl list, string itemtext, string itemstext)
		{
            if (notifications > 1)
            {
                list.SetNotificationTitle(string.Format(itemstext,notifications), true);
            }
            else if (notifications == 1)
            {
                list.SetNotificationTitle(string.Format(itemtext, notifications), true);
            }
            else
            {
                list.SetNotificationTitle("", false);
            }
		}


		/// <summary>
		/// Builds the detail text as seven localized label lines, each ending in a newline. A null
		/// value leaves just its label, since concatenating null adds nothing.
		/// </summary>
		private string GetExtraText(HistoryData history)
		{
			string transferedWith = Singletons.LangObj.GetString(history.DownloadedWith);
			string desc = "";
			desc +=  Singletons.LangObj.GetString("MyDownloadsPanel.ItemDetail.Purchased") + history.PurchaseTime + "\n";
			desc +=  Singletons.LangObj.GetString("MyDownloadsPanel.ItemDetail.Version") + history.Version +"\n";
			desc +=  Singletons.LangObj.GetString("MyDownloadsPanel.ItemDetail.Payment") + history.PaymentMethod + "\n";
			desc +=  Singletons.LangObj.GetString("MyDownloadsPanel.ItemDetail.DateDownloaded") + history.DownloadDay + "\n";
			desc +=  Singletons.LangObj.GetString("MyDownloadsPanel.ItemDetail.Price") + history.Price + "\n";
			desc +=  Singletons.LangObj.GetString("MyDownloadsPanel.ItemDetail.DownloadedWith") + transferedWith + "\n";
			desc += Singletons.LangObj.GetString("MyDownloadsPanel.ItemDetail.Location") + history.Location+"\n";
			return desc;
		}
		#endregion

		#region delete from device

		/// <summary>
		/// Collects ApplicationInfo nodes from the selection without clearing it. If any selected
		/// app has the Uid compared below, a not-removable message is shown for each such app and
		/// nothing is uninstalled, not even the other selected apps. Otherwise one confirmation
		/// (the name for one app, the count for several) comes before a single UninstallApplication
		/// command carrying the whole list.
		/// </summary>
		public AldavoError UninstallApplication()
		{
			List<ApplicationInfo> applicationList = new List<ApplicationInfo>();

			List<object> items = GetSelectedFilesMobile(m_MyDownloadsTabs.PhoneTree, false);
			foreach (object item in items)
			{
				if (item is ApplicationInfo)
				{
					applicationList.Add( (ApplicationInfo)item);
				}
			}            
			// Only show confirmation dialog if files selected
			if (applicationList.Count > 0)
			{
				
                LocalizationProvider lp = Singletons.LangObj;

                bool undeletablefound = false;
                foreach (ApplicationInfo app in applicationList)
                {
                    if ("0x20007803" == app.Uid)
                    {
                        string message = string.Format(lp.GetString("ErrorMsg.ApplicationNotRemovable"), app.Name);
                        BaseDialog.ShowMessageDialog(Singletons.MainFormObj, "Nokia Download!", message);
                        undeletablefound = true;
                    }
                }

                if (!undeletablefound)
                {
                    string message = "";
                    if (applicationList.Count > 1)
                    {
                        message = string.Format(lp.GetString("MessageBox.Uninstall.Many"), applicationList.Count);
                    }
                    else
                    {
                        message = string.Format(lp.GetString("MessageBox.Uninstall.One"), applicationList[0].Name);
                    }

                    DialogResult result;
                    result = BaseDialog.ShowConfirmationDialog(Singletons.MainFormObj, "Nokia Download!", "", message, "", "");

                    if (DialogResult.OK == result)
                    {
                        CommandItem cmdItem = new CommandItem(ECommandNumber.UninstallApplication);
                        cmdItem.Object = applicationList;
                        Singletons.EngineObj.EnqueueCommand(cmdItem);
                    }
                }
			}

			return AldavoError.NO_ERROR;
		}

		
		/// <summary>
		/// Depth-first walk in child order. A node counts when it is selected and carries Tag2,
		/// which only file and application nodes get; drive and folder nodes are still searched
		/// below. With clearSelected true, each returned node is deselected.
		/// </summary>
		private List<object> GetSelectedFilesMobile(TreeNode node, bool clearSelected )
		{
			List<object> items = new List<object>();
			foreach (TreeNode child in node.getChilds())
			{
				if (child.Selected && (child.Tag2 != null))
				{
					if (clearSelected)
					{
						child.Selected = false;
					}
					items.Add( child.Tag2 );
				}
				if (child.isChilds())
				{
					List<object> recursedItems = GetSelectedFilesMobile(child, clearSelected);
					foreach ( object item in recursedItems )
					{
						items.Add( item );
					}
				}
			}
			return (items);
		}

		/// <summary>
		/// Turns the selected device files into DeleteFileInfo entries, each with Deleted false,
		/// and after confirmation queues one DeleteFilesFromDevice command. The reply re-requests
		/// the folder listings through GetDeviceFileList.
		/// </summary>
		public AldavoError DeleteFileFromMobile()
		{
			AldavoError error = AldavoError.NO_ERROR;
			List<DeleteFileInfo> deleteList = new List<DeleteFileInfo>();

			List<object> items = GetSelectedFilesMobile(m_MyDownloadsTabs.PhoneTree, false);
			List<IDeviceFileInfo> transferList = new List<IDeviceFileInfo>();
			foreach (object item in items)
			{
				if (item is IDeviceFileInfo)
				{
					transferList.Add((IDeviceFileInfo)item);
				}
			}
			string allRootFolder = global::Common.Folders.GetDownloadsFolder(Singletons.SettingsObj, m_PhoneHandler.ActiveDevice);
			foreach (IDeviceFileInfo info in transferList)
			{
				string filename = info.Location + info.Name;
				// The first two characters of Location plus Name are dropped before the name is
				// sent.
				filename = filename.Substring(2);

				DeleteFileInfo deleteInfo = new DeleteFileInfo();
				deleteInfo.FileName = filename;
				deleteInfo.Deleted = false;
				deleteList.Add(deleteInfo);
			}
			// Only show confirmation dialog if files selected
			if (deleteList.Count > 0)
			{
				LocalizationProvider lp = Singletons.LangObj;
				string message = "";
				if (deleteList.Count > 1)
				{
					message = string.Format(lp.GetString("MessageBox.DeleteDevice.Many"), deleteList.Count);
				}
				else
				{
					message = string.Format(lp.GetString("MessageBox.DeleteDevice.One"), Path.GetFileName(deleteList[0].FileName));
				}

				DialogResult result;
				result = BaseDialog.ShowConfirmationDialog(Singletons.MainFormObj, "Nokia Download!", "", message, "", "");

				if (DialogResult.OK == result)
				{
					CommandItem cmdItem = new CommandItem(ECommandNumber.DeleteFilesFromDevice);
					cmdItem.Object = deleteList;

					Singletons.EngineObj.EnqueueCommand(cmdItem);
				}
			}
			return error;
		}

		#endregion
		#region mobile file listing

		/// <summary>
		/// Adds one PCFileList row for a plain file. The type label comes from FileContentHandler
		/// parsing the file name alone, and the details show the InformationNotFound text, because
		/// no purchase record is attached and DataTag stays null.
		/// </summary>
		private void AddFileToList(string path)
		{
			string[] data = new string[2];

			FileInfo info = new FileInfo(path);

			long fileSizeKB = (info.Length + 500) / 1000;

			string name = Path.GetFileName(path);
			data[0] = name;

			string contentType;

			FileContentHandler fileContentHandler = new FileContentHandler();
			fileContentHandler.SetFilename(name);
			fileContentHandler.ParseContent();
			// Image and Other share the image label, and Sound and Ringingtone the music label;
			// Theme and any unlisted type fall to the generic label.
			switch (fileContentHandler.ContentType())
			{
				case EContentType.Image:
				case EContentType.Other:
					contentType = Singletons.LangObj.GetString("ContentType.Image");
					break;
				case EContentType.Sound:
				case EContentType.Ringingtone:
					contentType = Singletons.LangObj.GetString("ContentType.Music");
					break;
				case EContentType.Video:
					contentType = Singletons.LangObj.GetString("ContentType.Video");
					break;
				case EContentType.Application:
					contentType = Singletons.LangObj.GetString("ContentType.Application");
					break;
				case EContentType.Game:
					contentType = Singletons.LangObj.GetString("ContentType.Game");
					break;
				default:
					contentType = Singletons.LangObj.GetString("ContentType.Others");
					break;
			}

			data[1] = contentType;
			ListControlItem ListItem = new ListControlItem();
			ListItem.AbsolutePath = new List<string>();
			ListItem.AbsolutePath.Add(path);
			ListItem.Tag = name;

			string extraText = Singletons.LangObj.GetString("MyDownloadsPanel.ItemDetail.InformationNotFound");

			m_MyDownloadsTabs.AddRowPCFileList(data[0], data[1], extraText, ListItem, false, false);	
		}

		/// <summary>
		/// Compares the first two characters of each root path with drive, checking hard disk, then
		/// memory card, then phone memory; the first two are tried only when their flag is set. No
		/// match gives the generic Other label.
		/// </summary>
		private string GetDriveName(string drive)
		{
			if (m_isHardDiskUsed && m_DevicePaths["HardDriveRoot"].Substring(0, 2) == drive)
			{
				return Singletons.LangObj.GetString("MyDownloadsPanel.MobileContentTab.HardDisk");
			}

			if (m_isMemoryCardUsed && m_DevicePaths["MemoryCardRoot"].Substring(0, 2) == drive)
			{
				return Singletons.LangObj.GetString("MyDownloadsPanel.MobileContentTab.MemoryCard");
			}

			if (m_DevicePaths["PhoneMemoryRoot"].Substring(0, 2) == drive)
			{
				return Singletons.LangObj.GetString("MyDownloadsPanel.MobileContentTab.PhoneMemory");
			}

			return Singletons.LangObj.GetString("ContentType.Other");
		}
		#endregion
		/// <summary>
		/// Values containing ":\" are roots. For each root in use, a drive node tagged with the
		/// root's first two characters is added to PhoneTree unless one exists, and the relative
		/// folders are then placed under it. Memory-card and hard-disk roots whose flag is off get
		/// no node. Returns at once while no path map has arrived.
		/// </summary>
		private void AssignFolderNames()
		{
			if (m_DevicePaths == null)
			{
				return;
			}

			foreach (KeyValuePair<string, string> devicePath in m_DevicePaths)
			{
				if (devicePath.Value.Contains(":\\"))
				{
					string currentRootName = devicePath.Value.Substring(0, 2);

					if (devicePath.Key == Aldavo.Common.LocContentStr.MemoryCardRoot && !m_isMemoryCardUsed)
					{
						continue;
					}
					if (devicePath.Key == Aldavo.Common.LocContentStr.HardDriveRoot && !m_isHardDiskUsed)
					{
						continue;
					}

					TreeNode tree = null;
					if (!ChildExistsWithTag(m_MyDownloadsTabs.PhoneTree, currentRootName, false))
					{
						tree = new DefaultTreeNode(GetDriveName(currentRootName), m_MyDownloadsTabs.PhoneTree);
						tree.Tag = currentRootName;
						tree.CanSelect = false;
						tree.CanExpand = true;
						m_MyDownloadsTabs.PhoneTree.addChild(tree);
					}

					tree = FindChildWithTag(m_MyDownloadsTabs.PhoneTree, currentRootName, false);
					AssignFolderNames(tree, currentRootName);
				}
			}
		}

		/// <summary>
		/// Adds every relative value (one with no ":\") under the drive node, tagging each folder
		/// node with the drive name plus the folder name, so tags stay distinct across drives. The
		/// folder name is the second-to-last backslash segment; when a third-to-last segment
		/// exists, the node with that folder's tag becomes the parent. For example, Data\Images\ on
		/// drive C: gives a node tagged C:Images placed under the one tagged C:Data.
		/// </summary>
		private void AssignFolderNames(TreeNode tree, string rootName)
		{
			foreach (KeyValuePair<string, string> devicePath in m_DevicePaths)
			{
				if (!devicePath.Value.Contains(":\\"))
				{
					string[] folderArray = devicePath.Value.Split('\\');
					string currentFolderName = folderArray[folderArray.GetLength(0) - 2];

					if (!ChildExistsWithTag(tree, rootName + currentFolderName, true))
					{
						TreeNode parentNode = tree;

						int length = folderArray.GetLength(0);
						if (length >= 3)
						{
							string parentFolderName = folderArray[length - 3];
							parentNode = FindChildWithTag(tree, rootName + parentFolderName, true);
						}

						TreeNode subTree = new DefaultTreeNode(currentFolderName, parentNode);
						subTree.Tag = rootName + currentFolderName;
						parentNode.addChild(subTree);
						subTree.CanSelect = false;
						subTree.CanExpand = true;
					}
				}
			}
		}


		#region Treeview handling
		private bool ChildExistsWithTag(TreeNode tree, string tag, bool goRecursive)
		{
			return FindChildWithTag(tree, tag, goRecursive) != null;
		}

		/// <summary>
		/// Compares each child's Tag with Equals, so string tags match by value. With goRecursive,
		/// a child's whole subtree is searched before the next sibling. Returns the first match or
		/// null.
		/// </summary>
		private TreeNode FindChildWithTag(TreeNode tree, object tag, bool goRecursive)
		{
			List<TreeNode> childs = tree.getChilds();
			for(int i = 0; i < childs.Count; i++)
			{
				TreeNode child = childs[i];
				
				if (child.Tag != null && child.Tag.Equals(tag))
				{
					return child;
				}

				if (goRecursive)
				{
					TreeNode subChild = FindChildWithTag(child, tag, goRecursive);
					if (subChild != null)
					{
						return subChild;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the second-to-last backslash segment; for Data\Images\ that is Images. A name
		/// with no backslash makes the index -1 and throws IndexOutOfRangeException.
		/// </summary>
		private string RemoveBackSlash(string name)
		{
			string[] parts = name.Split('\\');
			return parts[parts.Length - 2];
		}

		/// <summary>
		/// Rebuilds the phone tree from stored state. Each folder node gets fresh children from
		/// m_folderFiles, and an entry whose key matches no node tag is skipped. The applications
		/// node, tagged apps, is created once and refilled from m_appList. In a folder, a file
		/// whose name is already there is skipped; an application whose name already has a node is
		/// skipped. InitializeTree then hands the tree to the control.
		/// </summary>
		public AldavoError UpdateDeviceFileList()
		{
			AldavoError error = AldavoError.NO_ERROR;
		

			AssignFolderNames();

			if (m_folderFiles != null)
			{
				//Old nodes are destroyed and recreated, low count of UI elements to control
				foreach (KeyValuePair<string, List<IDeviceFileInfo>> itemList in m_folderFiles)
				{
					string key = itemList.Key;
					List<IDeviceFileInfo> values = itemList.Value;
					TreeNode folder = FindChildWithTag(m_MyDownloadsTabs.PhoneTree, key, true);
					if (folder != null)
					{
						folder.clearChilds();


						foreach (IDeviceFileInfo info in values)
						{
							if (folder != null && !ChildExistsWithTag(folder, info.Name, false))
							{
								TreeNode subElement = new DefaultTreeNode(info.Name, folder);
								subElement.Tag = info.Name;
								subElement.Tag2 = info;
								subElement.CanExpand = false;
								subElement.CanSelect = true;
								folder.addChild(subElement);
							}
						}
					}
				}
			}
			
			TreeNode appfolder = FindChildWithTag(m_MyDownloadsTabs.PhoneTree, "apps", false);
			if (appfolder == null)
			{
				appfolder = new DefaultTreeNode(Singletons.LangObj.GetString("MyDownloadsPanel.MobileContentTab.Applications"), m_MyDownloadsTabs.PhoneTree);
				appfolder.Tag = "apps";
				appfolder.CanSelect = false;
				appfolder.CanExpand = true;
				m_MyDownloadsTabs.PhoneTree.addChild(appfolder);
			}
			appfolder.clearChilds();
			// m_appList is null until a GetFileList result arrives; the folders are drawn without it.
			foreach (ApplicationInfo appInfo in m_appList ?? new List<ApplicationInfo>())
			{
				string key = appInfo.Name;
				TreeNode folder = FindChildWithTag(appfolder, key, true);

				if (folder == null)
				{
					folder = new DefaultTreeNode(appInfo.Name, appfolder);
					appfolder.addChild(folder);
					folder.Tag = key;
					folder.Tag2= appInfo;
					folder.CanSelect = true;
					folder.CanExpand = false;
				}
			}
			m_MyDownloadsTabs.PhoneTreeControl.InitializeTree(m_MyDownloadsTabs.PhoneTree);

			return error;
		}

		/// <summary>
		/// folderFiles and folders are parallel arrays, and pairs with a null on either side are
		/// skipped. The key is the third backslash segment plus the second-to-last, matching the
		/// folder node tags from AssignFolderNames. For example, \\C:\Data\Images\ splits into two
		/// empty strings, C:, Data, Images and an empty string, giving the key C:Images. A later
		/// listing for the same folder replaces the earlier one, and keys are never removed.
		/// </summary>
		public AldavoError UpdateFolderFiles(List<IDeviceFileInfo>[] folderFiles, string[] folders)
		{
			AldavoError error = AldavoError.NO_ERROR;

			if (m_folderFiles == null)
			{
				m_folderFiles = new Dictionary<string, List<IDeviceFileInfo>>();
			}


			// Store folder lists for later use
			for (int i = 0; i < folderFiles.Length; i++)
			{
				if (folderFiles[i] != null && folders[i] != null)
				{
					string[] pathParts = folders[i].Split('\\');
					string driveName = pathParts[2];
					string folderName = pathParts[pathParts.Length - 2];

					m_folderFiles[driveName + folderName] = folderFiles[i];
					
				}
			}
			return error;
		}

		/// <summary>
		/// Clears the tree control and also redraws the PC-side lists, whose file section depends
		/// on the active device.
		/// </summary>
		public AldavoError ClearAndShowTree()
		{
			AldavoError error = AldavoError.NO_ERROR;

			m_MyDownloadsTabs.PhoneTreeControl.ClearTree();
			UpdateList();
			return error;
		}

		#endregion
		public void DownloadAgain(string name, string key)
		{
			CommandItem item = new CommandItem(ECommandNumber.DownloadAgain);
			item.Object = name;
			item.Object2 = key;
			Singletons.EngineObj.EnqueueCommand(item);
		}

		/// <summary>
		/// Requests listings for six media folders per root: phone memory always, plus six each for
		/// memory card and hard disk when their flags are set, so the array holds 6, 12 or 18
		/// strings. Each string is two backslashes, then the root path, then the relative folder
		/// path. A missing key contributes an empty string through GetDevicePath. The reply comes
		/// back as GetSingleFileList.
		/// </summary>
		public AldavoError GetDeviceFileList()
		{
			AldavoError error = AldavoError.NO_ERROR;
			string[] folders = null;
			int size = 6; // At least phone memory foder does exists so we always want results from 6 folders

			if (m_isMemoryCardUsed)
            {
				size += 6;
			}

			if (m_isHardDiskUsed)
			{
				size += 6;
			}

			int index = 0;
			folders = new string[size];

			string phoneMemoryRootFolder = "\\\\" + GetDevicePath("PhoneMemoryRoot");
			folders[index++] = phoneMemoryRootFolder + GetDevicePath("Images");
			folders[index++] = phoneMemoryRootFolder + GetDevicePath("Videos");
			folders[index++] = phoneMemoryRootFolder + GetDevicePath("DigitalSounds");
			folders[index++] = phoneMemoryRootFolder + GetDevicePath("SimpleSounds");
			folders[index++] = phoneMemoryRootFolder + GetDevicePath("Games");
			folders[index++] = phoneMemoryRootFolder + GetDevicePath("Others");

			if (m_isMemoryCardUsed)
			{
				// MemoryCard folders
				string memoryCardRootFolder = "\\\\" + GetDevicePath("MemoryCardRoot");
				folders[index++] = memoryCardRootFolder + GetDevicePath("Images");
				folders[index++] = memoryCardRootFolder + GetDevicePath("Videos");
				folders[index++] = memoryCardRootFolder + GetDevicePath("DigitalSounds");
				folders[index++] = memoryCardRootFolder + GetDevicePath("SimpleSounds");
				folders[index++] = memoryCardRootFolder + GetDevicePath("Games");
				folders[index++] = memoryCardRootFolder + GetDevicePath("Others");
			}

			if (m_isHardDiskUsed)
			{
				// Harddisk folders
				string hardDiskRootFolder = "\\\\" + GetDevicePath("HardDriveRoot");
				folders[index++] = hardDiskRootFolder + GetDevicePath("Images");
				folders[index++] = hardDiskRootFolder + GetDevicePath("Videos");
				folders[index++] = hardDiskRootFolder + GetDevicePath("DigitalSounds");
				folders[index++] = hardDiskRootFolder + GetDevicePath("SimpleSounds");
				folders[index++] = hardDiskRootFolder + GetDevicePath("Games");
				folders[index++] = hardDiskRootFolder + GetDevicePath("Others");
			}

			CommandItem cmdItem = new CommandItem(ECommandNumber.GetSingleFileList);
			cmdItem.Object = folders;
			Singletons.EngineObj.EnqueueCommand(cmdItem);

			return error;
		}
		
		/// <summary>
		/// A failed lookup, whether from a missing key or from a map that has not arrived yet,
		/// yields an empty string instead of an exception.
		/// </summary>
		public string GetDevicePath(string key)
		{
			string path = string.Empty;

			try
			{
				path = m_DevicePaths[key];
			}
			catch (System.Exception x)
			{
			}
			return path;
		}

		/// <summary>
		/// A tag that is not a ListControlItem gives an empty string; otherwise the first stored
		/// path is returned.
		/// </summary>
		public string GetListControlItemsPath(object tag)
        {
			ListControlItem item = tag as ListControlItem;
			if (item == null)
			{
				return string.Empty;
			}
			return item.AbsolutePath[0];
		}

        /// <summary>
        /// True only when the first PC path has the extension .exe, .com, .bat or .msi and the
        /// content type is empty or ContentType.Application. The switch compares exactly, so .EXE
        /// is not accepted. A record with no paths gives false.
        /// </summary>
        public bool IsExtensionRunnableHistoryData(HistoryData historyData)
        {
			List<string> historyAbsolutePath = historyData.AbsolutePCPaths;
			if (historyAbsolutePath == null || historyAbsolutePath.Count <= 0)
			{
				return false;
			}
			
			string extension = System.IO.Path.GetExtension(historyAbsolutePath[0]);
            
			if (!historyData.ContentType.Equals(string.Empty) && !historyData.ContentType.Equals("ContentType.Application"))
			{
				return false;
			}

            switch (extension)
            {
                case ".exe":
                case ".com":
                case ".bat":
                case ".msi":
                    return true;
            }
            return false;
        }

		// This should NOT be called if no file or folder is selected!
		public string GetSelectedType()
		{
			// Turns the first selected item's content type into a context menu label; Application,
			// Game and any other type give an empty string.
			switch (GetSelectedContentType())
			{
				case EContentType.Image:
				case EContentType.Other:
					{	
						return Singletons.LangObj.GetString("ContextMenu.SetAsWallpaper");
					}
				case EContentType.Sound:
				case EContentType.Ringingtone:
					{
						return Singletons.LangObj.GetString("ContextMenu.SetAsRingtone");
					}
				case EContentType.Theme:
					{
						return Singletons.LangObj.GetString("ContextMenu.SetAsTheme");
					}
				case EContentType.Application:
				case EContentType.Game:
				default:
					{
						return "";
					}
			}
		}

		/// <summary>
		/// Only the first selected item is parsed. A device file supplies its name, MIME type and
		/// the location key from GetLocFolderFromDevicePath; an application supplies only its name,
		/// and any other tag an empty name. No selection returns Unknown.
		/// </summary>
		private EContentType GetSelectedContentType()
		{
			List<object> items = GetSelectedFilesMobile(m_MyDownloadsTabs.PhoneTree, false);

			foreach (object item in items)
			{
				string path = "";
				string mimeType = "";
				string location = "";
				if (item != null && item is IDeviceFileInfo)
				{
					IDeviceFileInfo info = (IDeviceFileInfo)item;
					path = info.Name;
					mimeType = info.MIMEType;
					location = GetLocFolderFromDevicePath(info.Location);
				}
				else if (item != null && item is ApplicationInfo)
				{
					path = ((ApplicationInfo)item).Name;
				}

				FileContentHandler fileContentHandler = new FileContentHandler();

				fileContentHandler.SetFilename(path);
				fileContentHandler.SetMimeType(mimeType);
				fileContentHandler.SetLocation(location);
				fileContentHandler.ParseContent();

				return fileContentHandler.ContentType();
			}
			return EContentType.Unknown;
		}

		/// <summary>
		/// Maps a device location to a key of m_DevicePaths. Leading backslashes are trimmed, then
		/// the first map value in enumeration order that the path contains is cut off, along with
		/// everything before it. The remainder is compared with each value: an exact match gives
		/// that key, and otherwise the key of the contained value stays. With no contained value,
		/// nothing is cut, and the result is empty unless the whole path equals a value. Null or
		/// empty input gives an empty string.
		/// </summary>
		public string GetLocFolderFromDevicePath(string devicePath)
		{
			string folderKey = "";
			if (!string.IsNullOrEmpty(devicePath))
			{
				string path = devicePath.TrimStart('\\');
				string matchedPath = string.Empty;
				foreach (KeyValuePair<string, string> pair in m_DevicePaths)
				{
					if (path.Contains(pair.Value))
					{
						matchedPath = pair.Value;
						folderKey = pair.Key;
						break;
					}
				}
				path = path.Substring(path.IndexOf(matchedPath) + matchedPath.Length);

				foreach (KeyValuePair<string, string> pair in m_DevicePaths)
				{
					if (path.Equals(pair.Value))
					{
						folderKey = pair.Key;
						break;
					}
				}
			}
			return folderKey;
		}

		#region enums

		public enum EDevicePathKey
		{
						
			Images,
			Videos,
			DigitalSounds,
			SimpleSounds,
			Games,
			Others,
			
			MCImages,
			MCVideos,
			MCDigitalSounds,
			MCSimpleSounds,
			MCGames,
			MCOthers,
			
			HDImages,
			HDVideos,
			HDDigitalSounds,
			HDSimpleSounds,
			HDGames,
			HDOthers,
			
			PhoneMemoryRoot,
			MemoryCardRoot,

			Applications,

			HardDiskRoot,

			Sounds,
			MCSounds,
			HDSounds,

		}

		#endregion

		/// <summary>
		/// Row payload for the PC-side lists.
		/// </summary>
		public class ListControlItem
		{
			/// <summary>
			/// HistoryData for purchase rows; null for plain files added by AddFileToList.
			/// </summary>
			public object DataTag = null;
			/// <summary>
			/// Display name, also shown in DeleteFileFromPC failure messages.
			/// </summary>
			public object Tag = null;
            /// <summary>
            /// Files on the PC; callers read element 0 as the file to launch, send or name.
            /// </summary>
            public List<string> AbsolutePath = null;
        }
    }
}
