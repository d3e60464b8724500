using System;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Aldavo.StdUI;
using Aldavo.StdUI.SkinLoading;
using Aldavo.StdUI.UI.GenericControls;
using Aldavo.Common;
using Aldavo.Common.Queueing;
using Aldavo.Common.DataTypes;
using Aldavo.Common.DataTypes.PurchaseSync;
using devtools;

namespace Aldavo.StdUI
{
	/// <summary>
	/// Summary description for NotificationsWindow.
	/// </summary>
	public class NotificationsWindow : System.Windows.Forms.UserControl, Aldavo.StdUI.SkinLoading.ISkinImplementer, IControllerHandler
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label myNotificationHeaderLabel;
		public System.Windows.Forms.Panel myBgPanel;

		/// <summary>
		/// Keyed by HistoryData.Key. A second notification for the same key is refused here, and
		/// the transfer and execute handlers look their item up in this map.
		/// </summary>
		public Dictionary<string, HistoryData> myItemsInNotificationsList; 
		/// <summary>
		/// Keyed by FileDownload.Identifier. A newer download with the same identifier replaces the
		/// older entry, so StartDownload always sends the latest one.
		/// </summary>
		private Dictionary<string, global::Common.FileDownload> myDownloadItemsInNotificationList;

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			myNotificationHeaderLabel = new System.Windows.Forms.Label();
			myBgPanel = new System.Windows.Forms.Panel();
			this.SuspendLayout();
			// 
			// myNotificationHeaderLabel
			// 
			myNotificationHeaderLabel.AutoSize = true;
			myNotificationHeaderLabel.BackColor = System.Drawing.Color.Transparent;
			myNotificationHeaderLabel.Dock = System.Windows.Forms.DockStyle.Top;
			myNotificationHeaderLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			myNotificationHeaderLabel.Location = new System.Drawing.Point(0, 0);
			myNotificationHeaderLabel.Name = "myNotificationHeaderLabel";
			myNotificationHeaderLabel.Size = new System.Drawing.Size(87, 15);
			myNotificationHeaderLabel.TabIndex = 0;
			myNotificationHeaderLabel.Text = "Notifications";
			// 
			// myBgPanel
			// 
			myBgPanel.AutoScroll = true;
			myBgPanel.AutoSize = true;
			myBgPanel.BackColor = System.Drawing.Color.Transparent;
			myBgPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			myBgPanel.Location = new System.Drawing.Point(0, 15);
			myBgPanel.Name = "myBgPanel";
			myBgPanel.Size = new System.Drawing.Size(421, 148);
			myBgPanel.TabIndex = 1;
			// 
			// NotificationsWindow
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.Transparent;
			this.Controls.Add(myBgPanel);
			this.Controls.Add(myNotificationHeaderLabel);
			this.Name = "NotificationsWindow";
			this.Size = new System.Drawing.Size(421, 163);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		#region Controller handling

		public NotificationsWindow()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			//
			//Register with the UI command dispatcher.
			//
			if(Singletons.ControllerObj != null)
			{
				Singletons.ControllerObj.UICommandReceivedEvent += new Controller.CommandDispatchHandler(this.OnCommandReceivedEvent);
				AddMeToControllerListener();
			}
			AddMeToSkinningListener();
			myItemsInNotificationsList = new Dictionary<string, HistoryData>();
			myDownloadItemsInNotificationList = new Dictionary<string, global::Common.FileDownload>();
		}

		public void HandleControllerEventUIThread(global::Common.CommandItem cmdItem, 
			global::Common.IEngine engine, global::Common.ISettings settings)
		{
			// Connection loss drops every shown notification and both lookup maps, so no stale
			// item can start a transfer.
			if (cmdItem.CommandNumber == ECommandNumber.QI_NOTIFICATION)
			{
				AddNotification(cmdItem);
			}
			else if (cmdItem.CommandNumber == ECommandNumber.UI_NOTIFICATION)
			{
				//Handled in UI.
			}
			else if (cmdItem.CommandNumber == ECommandNumber.UE_CONNECTION_INTERRUPTED)
			{
				ClearPanel();
			}
					
		}

		public void HandleControllerEventEngineThread(global::Common.CommandItem cmdItem,
			global::Common.IEngine engine, global::Common.ISettings settings)
		{
			//
			// Convert execution to GUI thread.
			//
			try
			{
				// Invoke runs the handler on the UI thread and blocks the engine thread until it
				// returns. Exceptions thrown by the handler also come back here and are only
				// traced.
				Singletons.MainFormObj.Invoke(new global::Common.CommandDelegate(HandleControllerEventUIThread), new object[] {cmdItem, engine, settings});
			}
			catch (System.Exception ex)
			{
				TRACE.LINE(ex.ToString());
			}
		}


		public void AddMeToControllerListener()
		{
			//
			// Defines CommandItems listened
			//
			Singletons.ControllerObj.AddListenerEngineThread(this);
		}

		private void OnCommandReceivedEvent(global::Common.CommandItem cmdItem)
		{

			switch(cmdItem.CommandNumber)
			{
				case ECommandNumber.UI_REMOVE_DATA_ENTRY:
				{
					//
					// Check if this is notification not clearing command issued 
					// when user removes geq-content from device.
					//
					if (cmdItem.CommandNumber == ECommandNumber.UI_REMOVE_DATA_ENTRY  &&
						cmdItem.Object != null)
					{
						// For this command the payload must be a HistoryData. Only device-transfer
						// entries clear a matching notification.
						if (((HistoryData)cmdItem.Object).UpdateType == EUpdateType.DEVICE_TRANSFER)
						{
							//
							// Also remove possible active notifications about this item
							//
							myItemsInNotificationsList.Remove(((HistoryData)cmdItem.Object).Key);

							// The panel only ever receives NotificationItem controls from
							// AddNotificationItem. Any other control type would make this cast
							// throw.
							foreach (NotificationItem item in myBgPanel.Controls)
							{
								if (item.HistoryDataKey == ((HistoryData)cmdItem.Object).Key)
								{
									// Removing from Controls invalidates the enumerator, so the
									// loop must break right after the single removal.
									myBgPanel.Controls.Remove(item);
									item.Dispose();
									if (myBgPanel.Controls.Count > 0)
									{
										myBgPanel.Controls[0].BringToFront();
									}
									break;
								}
							}
						}
					}
				}
					
					break;
				case ECommandNumber.UI_ADD_NOTIFICATION:
					AddNotification(cmdItem);
					break;
			}
		}


		#endregion

		#region ISkinImplementer Members

		public void SkinnifyMe()
		{
			this.BackgroundImage = Aldavo.StdUI.SkinLoading.SkinGetter.GetColorSlide("COLOR4002", "COLOR4003", true);
			this.BackgroundImageLayout =  ImageLayout.Stretch;
            
			myNotificationHeaderLabel.Font = new Font("Nokia Sans", 10, FontStyle.Bold);
			myNotificationHeaderLabel.Text = Singletons.LangObj.GetString("NotificationsPanel.Header");
		}

		public void AddMeToSkinningListener()
		{
			// Subscribes only if the main form already exists when this control is constructed.
			// Otherwise skin changes are never applied to it.
			if (MainForm.mainForm != null)
				MainForm.mainForm.SkinningListeners +=new MainForm.SkinningEvent(SkinnifyMe);
		}

		private void ClearPanel()
		{
			// Both maps are emptied together with the controls, so buttons on disposed items find
			// nothing to act on.
			myItemsInNotificationsList.Clear();
			myDownloadItemsInNotificationList.Clear();
			int count = myBgPanel.Controls.Count;
			//This is needed to properly remove all controlls form panel...
			for (int i = count; i>0; i--)
			{
				// Disposing a child also removes it from its parent's Controls. Walking from the
				// last index down keeps the remaining indices valid.
				myBgPanel.Controls[i - 1].Dispose();
			}
			myBgPanel.Controls.Clear();
		}

		#endregion

		/// <summary>
		/// This method handles incoming notifications and dispatches them to
		/// their final destination. That might be a simple notification panel at the bottom of the
		/// list or the method might also execute the command item inside the notification item.
		/// This method makes the final decisions regarding the notification and it's own item.
		/// </summary>
		/// <param name="cmdItem"></param>
		/// <returns></returns>
		public AldavoError AddNotification(global::Common.CommandItem cmdItem)
		{
			// A null payload shows nothing, and the method returns NONE on every path.
			NotificationMessage notification = (NotificationMessage) cmdItem.Object;

			if (notification != null)
			{
				//
				// Process "multiple choise" notifications first
				//
				if (notification.NotificationForum == NotificationForum.YESNO)
				{
					DialogResult result = BaseDialog.ShowYesNoDialog(Singletons.MainFormObj,
						"Nokia Download!", "",
						GetNotificationMessage(notification),					
						string.Empty,
						string.Empty);

					// Only OK queues the work. The primary command goes first, then the command
					// chained in Object2, if any.
					if (result == DialogResult.OK)
					{
						//
						// Proceed with action
						//
						if (notification.CommandItem != null) 
							Singletons.EngineObj.EnqueueCommand(notification.CommandItem);
						if (notification.CommandItem != null &&
							notification.CommandItem.Object2 != null &&
							notification.CommandItem.Object2 is global::Common.CommandItem)
							Singletons.EngineObj.EnqueueCommand((global::Common.CommandItem)notification.CommandItem.Object2);
					}
					return AldavoError.NONE;
				}

				else if (notification.NotificationForum == NotificationForum.OK)
				{
					BaseDialog.ShowMessageDialog(Singletons.MainFormObj,
						"Nokia Download!",
						GetNotificationMessage(notification));

					return AldavoError.NONE;
				}

				else if(notification.NotificationForum == NotificationForum.OK_CANCEL)
				{
					// Only OK queues both commands, in the same order as for YESNO.
					bool accepted = BaseDialog.ShowConfirmationDialog(Singletons.MainFormObj, "Nokia Download!", "", GetNotificationMessage(notification),
						Singletons.LangObj.GetString("Global.Button.Ok"), Singletons.LangObj.GetString("Global.Button.Cancel")) == DialogResult.OK;
					if (accepted && notification.CommandItem != null) 
						Singletons.EngineObj.EnqueueCommand(notification.CommandItem);
					if (accepted && notification.CommandItem != null &&
						notification.CommandItem.Object2 != null &&
						notification.CommandItem.Object2 is global::Common.CommandItem)
						Singletons.EngineObj.EnqueueCommand((global::Common.CommandItem)notification.CommandItem.Object2);

					return AldavoError.NONE;
				}
							



				//
				// If above "multiple choise" logic returns it and does not get here,
				// we proceed to show this notification as an notificationItem.
				//
				AddNotificationItem(cmdItem);
			}
					



			return AldavoError.NONE;
		}

		protected void AddNotificationItem(global::Common.CommandItem cmdItem)
		{
			NotificationMessage notification = (NotificationMessage) cmdItem.Object;

			if (notification.CommandItem == null 
				&& notification == null)
			{

				return;
			}
			bool okToProceed = false;
			// Queue-item notifications need a HistoryData payload and get de-duplicated by its
			// key. Any other command is shown only if it has a non-empty Description.
			if (cmdItem != null && 
				(cmdItem.CommandNumber == ECommandNumber.QI_NOTIFICATION ||
				cmdItem.CommandNumber == ECommandNumber.UI_NOTIFICATION))
			{
				//
				//We check the notification list so we don't get multiple copies of the same notification.
				//

				try
				{
					// Dictionary.Add throws on a duplicate key. The catch below then returns, so
					// the same item is never listed twice.
					myItemsInNotificationsList.Add(((HistoryData)notification.CommandItem.Object).Key, 
						(HistoryData)notification.CommandItem.Object);
					okToProceed = true;
				}
				catch (Exception ex)
				{

					return;
				}
			}
			else if(notification.Description != null && notification.Description != string.Empty)
			{
				//
				// This is notification with humanized text.
				//
				okToProceed = true;


			}

			if(okToProceed)
			{
				//
				// Create notification item
				//
				this.SuspendLayout();
				NotificationItem newItem = new NotificationItem();
				newItem.NotificationAction = null;
				string notificationMessage = string.Empty;
            
				// The handler picks the follow-up action. Mobile content is copied to the phone
				// after a confirmation, and any other filter is opened on the PC.
				if (notification.CommandItem != null
					&& notification.CommandItem.Object is HistoryData)
				{
					newItem.HistoryDataKey = ((HistoryData)notification.CommandItem.Object).Key;
					if (((HistoryData)notification.CommandItem.Object).ContentFilter == EContentFilter.MOBILE)
					{
						notificationMessage = Singletons.LangObj.GetString("Notification.NewItemMobile");
						notificationMessage = string.Format(notificationMessage,
							((HistoryData)notification.CommandItem.Object).Name);
						newItem.NotificationAction = 
							new OnNotificationTransfer(StartTransfer);
					}
					else
					{
						notificationMessage = Singletons.LangObj.GetString("Notification.NewItemPC");
						notificationMessage = string.Format(notificationMessage,
							((HistoryData)notification.CommandItem.Object).Name);
						newItem.NotificationAction = 
							new OnNotificationTransfer(StartExecute);
					}
					
				}

				else if (notification.CommandItem != null
					&& notification.CommandItem.Object is global::Common.FileDownload)
				{
					// Here Description is used directly as the format string, without a
					// language-file lookup.
					notificationMessage = notification.Description;
					if (notification.ArgumentsForLocalizedMessage != null)
					{
						notificationMessage = string.Format(notificationMessage,
							notification.ArgumentsForLocalizedMessage);
					}
					// HistoryDataKey carries the download identifier here. The StartDownload
					// delegate looks it up in the download map, not the history map.
					newItem.HistoryDataKey = ((global::Common.FileDownload)notification.CommandItem.Object).Identifier;
					newItem.NotificationAction = 
						new OnNotificationTransfer(StartDownload);
					// An older item already on screen keeps the same key, so clicking either item
					// starts the newest FileDownload.
					if (!myDownloadItemsInNotificationList.ContainsKey(newItem.HistoryDataKey))
					{
						myDownloadItemsInNotificationList.Add(newItem.HistoryDataKey, (global::Common.FileDownload) notification.CommandItem.Object);
					}
					else
					{
						//
						// New item can be proposed without forgetting about the old one...
						//
						myDownloadItemsInNotificationList[newItem.HistoryDataKey] = (global::Common.FileDownload) notification.CommandItem.Object;
					}
				}

                else if (notification.RequestLocalizedString)
				{
					//
					//Get the content from the languagefile to the notificationMessage (for displaying).
					//
					notificationMessage = Singletons.LangObj.GetString(notification.Description);
					//
					//If the languagefile message requires additional info, tack it on to the notification message.
					//
					if(notification.ArgumentsForLocalizedMessage != null)
					{
						notificationMessage = string.Format(notificationMessage, 
							notification.ArgumentsForLocalizedMessage);
					}
				}

				//
				//Directly render the message from CommandItem's description.
				//
				else
				{
					notificationMessage = notification.Description;
				}
				newItem.NotificationMessage = notificationMessage;

                
				newItem.Dock = DockStyle.Top;
				newItem.AutoSize = true;
				newItem.BringToFront();
				newItem.myNotificationButton.Cursor = Cursors.Hand;
				newItem.myRemoveNotificationButton.Cursor = Cursors.Hand;
				myBgPanel.Controls.Add(newItem);

				Singletons.MainFormObj.expandMainSplitContainer();
				this.ResumeLayout(true);
			} // if bool okToProceed
		}

		private void StartDownload(string dlKey)
		{
			try
			{
				//
				// Execute command defined in Notification message
				//
				global::Common.FileDownload fd = myDownloadItemsInNotificationList[dlKey];
				global::Common.CommandItem cmdItem = new global::Common.CommandItem(ECommandNumber.UI_START_FILE_DOWNLOAD);
				cmdItem.Object = fd;
				
				Singletons.EngineObj.EnqueueCommand(cmdItem);
			}
			catch (Exception ex)
			{
				TRACE.LINE("Exception: " + ex.ToString());
			}
		}

		private void StartTransfer(string historyDataKey)
		{
			HistoryData historyData;
			// Items removed by UI_REMOVE_DATA_ENTRY or ClearPanel are no longer in the map, so the
			// click does nothing.
			if (historyDataKey != null &&
				historyDataKey != string.Empty &&
				GetNotificationHistoryData(historyDataKey, out historyData))
			{

				DialogResult result;
				result = BaseDialog.ShowYesNoDialog(Singletons.MainFormObj, "Nokia Download!", "",
					string.Format(Singletons.LangObj.GetString("MessageBox.CopyToDevice"), historyData.Name),					
					string.Empty,
					string.Empty);

				if (result == DialogResult.OK)
				{
					List<HistoryData> toBeTransferedList = new List<HistoryData>();
					toBeTransferedList.Add(historyData);
					Singletons.ControllerObj.DownloadsHandler.TransferToDevice(toBeTransferedList);
				}
			}
		}

		private void StartExecute(string historyDataKey)
		{
			HistoryData historyData;
			if (historyDataKey != null &&
				historyDataKey != string.Empty &&
				GetNotificationHistoryData(historyDataKey, out historyData))
			{
				//
				// Execute command defined in Notification message
				//
				if (historyData.AbsolutePCPaths != null)
					Singletons.ControllerObj.HandlePCContent(null, 0, historyData.AbsolutePCPaths[0]);
			}
		}


		public delegate void OnNotificationTransfer(string historyDataKey);

		/// <summary>
		/// Returns HistoryData from notificationlist.
		/// </summary>
		/// <param name="historyDataKey"></param>
		/// <param name="value"></param>
		/// <returns></returns>
		public bool GetNotificationHistoryData(string historyDataKey, out HistoryData value)
		{

			// TryGetValue throws on a null key, so callers check for null before calling.
			return myItemsInNotificationsList.TryGetValue(historyDataKey, out value);
		}
        
		/// <summary>
		/// This method goes thru a NotificationMessage object and formats
		/// the message so it so it can be rendered.
		/// </summary>
		/// <param name="msg"></param>
		/// <returns></returns>
		private string GetNotificationMessage(NotificationMessage msg)
		{
			string notificationMessage = string.Empty;
			//
			//Directly render the message from CommandItem's description.
			//
			if (!msg.RequestLocalizedString)
			{
				notificationMessage = msg.Description;
			}
			//
			//Get the content from the languagefile to the notificationMessage (for displaying).
			//
			else
			{
				// With RequestLocalizedString set, Description is a language-file key. The
				// arguments fill its {0}, {1} placeholders.
				notificationMessage = Singletons.LangObj.GetString(msg.Description);
				//
				//If the languagefile message requires additional info, tack it on to the notification message.
				//
				if(msg.ArgumentsForLocalizedMessage != null)
				{
					notificationMessage = string.Format(notificationMessage, 
						msg.ArgumentsForLocalizedMessage);
				}

			}

			return notificationMessage;
		}
	}
}
