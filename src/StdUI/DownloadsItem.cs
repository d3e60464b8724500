/*
 * A one-row control that tracks a single monitored transfer with a name label, a status label, a
 * progress bar and an action button. When built with a monitor, the constructor fills the labels
 * and subscribes to its progress and completion callbacks. Each progress update moves the bar and
 * restarts an idle timer. Completion marks the row done, sets the status text, unsubscribes and
 * drops the timer. If the timer ticks first, the row removes itself and reports the operation as
 * interrupted. The button either confirms and cancels an unfinished transfer or removes a finished
 * row, collapsing the main splitter when nothing else is listed.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using Common;

using Aldavo.StdUI.Utils;
using Aldavo.StdUI.UI.GenericControls;
using Aldavo.Common.DataTypes;

namespace Aldavo.StdUI
{
    public class DownloadsItem : UserControl
    {
        #region Constructor

        /// <summary>
        /// Builds a row with no monitor, so the designer texts stay and no callbacks are
        /// registered.
        /// </summary>
        public DownloadsItem() : this(null) { }

        public DownloadsItem(IProgressMonitor monitorable)
        {
            InitializeComponent();

            if (monitorable != null)
            {
                myMonitorable = monitorable;
                myDownloadsItemNameLabel.Text = monitorable.Name;
                myDownloadsItemNameLabel.Font = new System.Drawing.Font("Nokia Sans", 8.25f, FontStyle.Regular);
                ToolTip tooltip = new ToolTip();
                tooltip.SetToolTip(myDownloadsItemNameLabel, monitorable.Name);
                // ActionDescription is used as a language key, so the label shows its translation
                // rather than the raw value.
                myDownloadStatusLabel.Text = Singletons.LangObj.GetString(monitorable.ActionDescription);
                myDownloadStatusLabel.Font = new System.Drawing.Font("Nokia Sans", 8.25f, FontStyle.Regular);
                myDownloadActionButton.Image = SkinLoader.GetBitmap(@"PNG9057");
                // From here on the monitor holds references to this row's handlers until
                // DropMonitor removes them.
                SetMonitor();
            }
        }

        #endregion
        #region Instance variables

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label myDownloadsItemNameLabel;
        private System.Windows.Forms.Label myDownloadStatusLabel;
        private System.Windows.Forms.ProgressBar myDownloadProgressBar;
        public System.Windows.Forms.Button myDownloadActionButton;

        /// <summary>
        /// Cleared to null by DropMonitor, and never set when the parameterless constructor is
        /// used.
        /// </summary>
        private IProgressMonitor        myMonitorable;
        /// <summary>
        /// Created on the first progress update. Its Tag keeps the monitor so the tick handler can
        /// still reach it after myMonitorable is cleared.
        /// </summary>
        private Timer                   m_processIdleTimer;
        /// <summary>
        /// Set only by OnDownloadCompleted. It switches the action button from cancelling the
        /// transfer to removing the row.
        /// </summary>
        private bool                    myCompleted;

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.myDownloadsItemNameLabel = new System.Windows.Forms.Label();
            this.myDownloadStatusLabel = new System.Windows.Forms.Label();
            this.myDownloadProgressBar = new System.Windows.Forms.ProgressBar();
            this.myDownloadActionButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // myDownloadsItemNameLabel
            // 
            this.myDownloadsItemNameLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.myDownloadsItemNameLabel.AutoSize = true;
            this.myDownloadsItemNameLabel.BackColor = System.Drawing.Color.Transparent;
            this.myDownloadsItemNameLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.myDownloadsItemNameLabel.Location = new System.Drawing.Point(1, 2);
            this.myDownloadsItemNameLabel.Name = "myDownloadsItemNameLabel";
            this.myDownloadsItemNameLabel.Size = new System.Drawing.Size(109, 13);
            this.myDownloadsItemNameLabel.TabIndex = 0;
            this.myDownloadsItemNameLabel.Text = "Download Item Name";
            this.myDownloadsItemNameLabel.MouseEnter += new System.EventHandler(OnMouseEnterTitle);
            // 
            // myDownloadStatusLabel
            // 
            this.myDownloadStatusLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.myDownloadStatusLabel.AutoSize = true;
            this.myDownloadStatusLabel.BackColor = System.Drawing.Color.Transparent;
            this.myDownloadStatusLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.myDownloadStatusLabel.Location = new System.Drawing.Point(170, 2);
            this.myDownloadStatusLabel.Name = "myDownloadStatusLabel";
            this.myDownloadStatusLabel.Size = new System.Drawing.Size(97, 13);
            this.myDownloadStatusLabel.TabIndex = 1;
            this.myDownloadStatusLabel.Text = "Download Status...";
            this.myDownloadStatusLabel.MouseEnter += new System.EventHandler(OnMouseEnterTitle);
            // 
            // myDownloadProgressBar
            // 
            this.myDownloadProgressBar.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.myDownloadProgressBar.Location = new System.Drawing.Point(278, 4);
            this.myDownloadProgressBar.Name = "myDownloadProgressBar";
            this.myDownloadProgressBar.Size = new System.Drawing.Size(112, 10);
            this.myDownloadProgressBar.Step = 1;
            this.myDownloadProgressBar.TabIndex = 2;
            // 
            // myDownloadActionButton
            // 
            this.myDownloadActionButton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.myDownloadActionButton.FlatAppearance.BorderSize = 0;
            this.myDownloadActionButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.myDownloadActionButton.Location = new System.Drawing.Point(395, 0);
            this.myDownloadActionButton.Name = "myDownloadActionButton";
            this.myDownloadActionButton.Size = new System.Drawing.Size(16, 15);
            this.myDownloadActionButton.TabIndex = 3;
            this.myDownloadActionButton.Click += new System.EventHandler(this.myDownloadActionButton_Click);
            // 
            // DownloadsItem
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.myDownloadActionButton);
            this.Controls.Add(this.myDownloadProgressBar);
            this.Controls.Add(this.myDownloadStatusLabel);
            this.Controls.Add(this.myDownloadsItemNameLabel);
            this.Name = "DownloadsItem";
            this.Size = new System.Drawing.Size(422, 18);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        
        #region Instance methods

        private void SetMonitor()
        {
            myMonitorable.AddProgressChangedListener(this.OnDownloadProgressChanged);
            myMonitorable.AddProgressCompletedListener(this.OnDownloadCompleted);
        }

        /// <summary>
        /// Removes exactly the delegates SetMonitor added, then forgets the monitor.
        /// </summary>
        private void DropMonitor()
        {
            myMonitorable.RemoveProgressChangedListener(this.OnDownloadProgressChanged);
            myMonitorable.RemoveProgressCompletedListener(this.OnDownloadCompleted);
            myMonitorable = null;
        }

        private void UpdateTimer(int aProgressPercentage)
        {
            if (m_processIdleTimer == null)
            {
                m_processIdleTimer = new Timer();
                // Timer.Interval is in milliseconds, so a ServerTimeOut of 15000 gives an idle
                // window of 30000 ms.
                m_processIdleTimer.Interval = 2 * Singletons.SettingsObj.ServerTimeOut;
                m_processIdleTimer.Tick += new EventHandler(OnIdleTimerTick);
                m_processIdleTimer.Tag = myMonitorable;
            }

            // Turning the timer off and on again restarts its countdown, so each update pushes the
            // deadline back a full interval. At 100 percent it stays off and completion takes
            // over.
            m_processIdleTimer.Enabled = false;

            if (aProgressPercentage < 100)
            {
                m_processIdleTimer.Enabled = true;
            }
        }

        
    
        private void myDownloadActionButton_Click(object sender, EventArgs e)
        {
            // Both counts are read before this row is removed, so this row is still included. With
            // 1 download and 0 notifications, removing it collapses the splitter.
            int downloadsCount = Singletons.MainFormObj.countDownloadStatusItems();
            int notifsCount = Singletons.MainFormObj.countNotificationItems();

            if (!myCompleted)
            {
                String Message = string.Empty;
                // Any monitor that is neither type leaves the message empty. Transfers toward the
                // device and those in other directions get different texts.
                if (myMonitorable is FileDownload)
                {
                    Message = Singletons.LangObj.GetString("MessageBox.CancelDownload");
                }
                else
                    if (myMonitorable is BaseFileTransferInfo)
                    {

                        BaseFileTransferInfo fileInfo = (BaseFileTransferInfo)myMonitorable;

                        if (EFileTransferDirection.ToDevice == fileInfo.Direction)
                        {
                            Message = Singletons.LangObj.GetString("MessageBox.CancelCopyingDevice");
                        }
                        else
                        {
                            Message = Singletons.LangObj.GetString("MessageBox.CancelCopyingPC");
                        }


                    }
                 DialogResult confirmCancel = BaseDialog.ShowConfirmationDialog(Singletons.MainFormObj, "Nokia Download!", string.Empty, Message, System.String.Empty, System.String.Empty);
      
                if (confirmCancel == DialogResult.OK)
                {

                    try
                    {
                        ((ICancel)myMonitorable).CancelOperation();
                        Parent.Controls.Remove(this);
                        DropMonitor();

                    }
                    catch (Exception ex) {
                        devtools.TRACE.LINE("Cancel download exception: " + ex.ToString());
                    }
                   

               }
            }
            else
            {
                Parent.Controls.Remove(this);

                if (downloadsCount < 2 && notifsCount < 1)           {
                      Singletons.MainFormObj.collapseMainSplitContainer(); //collapse maimsplitter if no any download/notification
                   }


            }
      }
        #endregion

        #region Message handlers

        private uint OnDownloadProgressChanged(object sender, int progressPercentage, object additionalData)
        {
            // the arguments are passed to the OnDownloadProgressChanged method to avoid a stack corruption
            // when the method is executed on a different than the IDE thread
            if (ProgressMonitorUtil.CheckInvokeRequiredOnProgressChangedCallback(Singletons.MainFormObj,
                                                                                this.OnDownloadProgressChanged,
                                                                                sender, progressPercentage, additionalData))
            {
                return 0;
            }
            // Assigned unchecked, so it relies on the monitor reporting within the bar's default
            // range of 0 to 100.
            myDownloadProgressBar.Value = progressPercentage;
            UpdateTimer(progressPercentage);
            return 0;
        }

        private void OnDownloadCompleted(object sender, uint status, string fileName)
        {
            // the arguments are passed to the OnProcessCompleted method to avoid a stack corruption
            // when the method is executed on a different than the IDE thread
            if (ProgressMonitorUtil.CheckInvokeRequiredOnMonitorProcessCompletedCallback(Singletons.MainFormObj,
                                                                                this.OnDownloadCompleted,
                                                                                sender, status, fileName))
            {
                return;
            }

            // Set before the status text so that any later click removes the row instead of asking
            // to cancel.
            myCompleted = true;

            if (status == (uint)EInstallResultCodes.Success)
            {
                myDownloadStatusLabel.Text = Singletons.LangObj.GetString("Notification.DownloadComplete");
            }
            else if (status == (uint)EInstallResultCodes.Cancelled)
            {
                myDownloadStatusLabel.Text = Singletons.LangObj.GetString("Notification.DownloadCancelled");
            }
            else
            {
                myDownloadStatusLabel.Text = Singletons.LangObj.GetString("ErrorMsg.Failed.Download");
            }
         
            // No further callbacks are needed. Stopping and releasing the timer keeps a late tick
            // from removing the finished row.
            DropMonitor();

            if (m_processIdleTimer != null)
            {
                m_processIdleTimer.Enabled = false;
                m_processIdleTimer = null;
            }

            
        }

        /// <summary>
        /// Runs only when no progress update has arrived for a full interval.
        /// </summary>
        private void OnIdleTimerTick(object sender, EventArgs e)
        {
            // One tick ends the row, so the timer stops here.
            ((Timer)sender).Enabled = false;
            try
            {
                Parent.Controls.Remove(this);
                DropMonitor();

                Timer timer = sender as Timer;
                if (timer != null)
                {
                    // The monitor is read from the Tag because DropMonitor has just cleared
                    // myMonitorable.
                    ICancel progress = timer.Tag as ICancel;
                    if (progress != null)
                    {
                        progress.CancelOperationInterrupted();
                    }
                }
            }
            catch (Exception ex)
            {
                devtools.TRACE.LINE("Idle timer exception: " + ex.ToString());
            }
        }

        private void OnMouseEnterTitle(object sender, EventArgs e)
        {
            ((Label)sender).Parent.Focus();
        }

        #endregion
    }

}
