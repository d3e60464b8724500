/*
 * A single row of a notifications list: a message label, an action button that is shown only while
 * an action is set, and a remove button. Clicking the action button calls the action delegate with
 * the row's history key. Clicking remove sends a delete command with that key to the engine and
 * drops the key from the notifications window's item list. The row then takes itself out of its
 * parent and brings the parent's first remaining control to the front.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using Common;
using Aldavo.Common.Queueing;

namespace Aldavo.StdUI
{
    public class NotificationItem : UserControl 
    {
        /// <summary>
        /// Called with myHistoryDataKey; set it only through NotificationAction, whose setter adds
        /// or removes the action button to match.
        /// </summary>
        private NotificationsWindow.OnNotificationTransfer myNotificationAction;
        /// <summary>
        /// Identifies this row's entry: it is passed to the action, carried in the delete command
        /// and used as the key removed from the window's item list. It stays empty until
        /// HistoryDataKey is set.
        /// </summary>
        private string myHistoryDataKey = string.Empty;
        /// <summary>
        /// One tooltip per row, released in Dispose.
        /// </summary>
        private ToolTip myToolTip = new ToolTip();
        public NotificationItem()
        {
            InitializeComponent();
            // A row starts without an action, so without the action button.
            NotificationAction = null;
            // Button images come from the skin only when Singletons.LangObj exists; otherwise the
            // buttons have no image.
            if (Singletons.LangObj != null)
            {
                myNotificationButton.Image = SkinLoader.GetBitmap("PNG9066");
                myRemoveNotificationButton.Image = SkinLoader.GetBitmap("PNG9057");
            }
        }

        public string NotificationMessage
        {
            get { return myNotificationMessageLabel.Text; }
            set
            {
                myNotificationMessageLabel.Text = value;
                // The font is replaced on every set, and the row's tooltip repeats the full message.
                myNotificationMessageLabel.Font = new Font("Nokia Sans", 8.25f, FontStyle.Regular);
                myToolTip.SetToolTip(myNotificationMessageLabel, value);
            }
        }
        public NotificationsWindow.OnNotificationTransfer NotificationAction
        {
            get { return myNotificationAction; }
            set
            {
                myNotificationAction = value;
                // A null action takes the action button out of the row, so its click handler
                // never runs without an action.
                if (myNotificationAction == null)
                    this.Controls.Remove(myNotificationButton);
                else
                    this.Controls.Add(myNotificationButton);

            }
        }

        private void myNotificationButton_Click(object sender, EventArgs e)
        {
            myNotificationAction(myHistoryDataKey);
        }

        private void myRemoveNotificationButton_Click(object sender, EventArgs e)
        {
            // The parent's collection is kept in a local because this.Parent becomes null once the
            // row removes itself below.
            Control.ControlCollection parentControls = this.Parent.Controls;
            
            // The delete command carries the history key in Object2; an empty key is sent as it
            // is.
            CommandItem deleteCommand = new CommandItem(ECommandNumber.CMD_NOTIFICATION_KEY_DELETE_BY_BUTTON);
            deleteCommand.Object2 = myHistoryDataKey;
            Singletons.EngineObj.EnqueueCommand(deleteCommand);
            Singletons.MainFormObj.myNotificationsWindow.myItemsInNotificationsList.Remove(myHistoryDataKey);

            this.Parent.Controls.Remove(this);
            // Checked after the removal, so with no rows left nothing is brought to front.
            if (parentControls.Count > 0)
            {
                parentControls[0].BringToFront();
            }
        }

        /// <summary>
        /// Hovering over the message label gives focus to the label's parent, which is this row.
        /// </summary>
        private void OnMouseEnterTitle(object sender, EventArgs e)
        {
            ((Label)sender).Parent.Focus();
        }

        public string HistoryDataKey
        {
            get { return myHistoryDataKey; }
            set { myHistoryDataKey = value; }
        }

        #region Component Designer generated code

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // The tooltip is disposed only on an explicit dispose, together with the designer
            // components.
            if (disposing)
            {
                myToolTip.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.myNotificationMessageLabel = new System.Windows.Forms.Label();
            this.myRemoveNotificationButton = new System.Windows.Forms.Button();
            this.myNotificationButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // myNotificationMessageLabel
            // 
            this.myNotificationMessageLabel.AutoSize = true;
            this.myNotificationMessageLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.myNotificationMessageLabel.Location = new System.Drawing.Point(3, 2);
            this.myNotificationMessageLabel.Name = "myNotificationMessageLabel";
            this.myNotificationMessageLabel.Size = new System.Drawing.Size(116, 13);
            this.myNotificationMessageLabel.TabIndex = 0;
            this.myNotificationMessageLabel.Text = "You have X new items.";
            this.myNotificationMessageLabel.MouseEnter += new System.EventHandler(this.OnMouseEnterTitle);
            // 
            // myRemoveNotificationButton
            // 
            this.myRemoveNotificationButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.myRemoveNotificationButton.FlatAppearance.BorderSize = 0;
            this.myRemoveNotificationButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.myRemoveNotificationButton.Location = new System.Drawing.Point(227, -1);
            this.myRemoveNotificationButton.Name = "myRemoveNotificationButton";
            this.myRemoveNotificationButton.Size = new System.Drawing.Size(16, 15);
            this.myRemoveNotificationButton.TabIndex = 2;
            this.myRemoveNotificationButton.Click += new System.EventHandler(this.myRemoveNotificationButton_Click);
            // 
            // myNotificationButton
            // 
            this.myNotificationButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.myNotificationButton.FlatAppearance.BorderSize = 0;
            this.myNotificationButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.myNotificationButton.Location = new System.Drawing.Point(197, -1);
            this.myNotificationButton.Name = "myNotificationButton";
            this.myNotificationButton.Size = new System.Drawing.Size(16, 15);
            this.myNotificationButton.TabIndex = 1;
            this.myNotificationButton.Click += new System.EventHandler(this.myNotificationButton_Click);
            // 
            // NotificationItem
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.myRemoveNotificationButton);
            this.Controls.Add(this.myNotificationButton);
            this.Controls.Add(this.myNotificationMessageLabel);
            this.DoubleBuffered = true;
            this.Name = "NotificationItem";
            this.Size = new System.Drawing.Size(254, 24);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label myNotificationMessageLabel;
        public System.Windows.Forms.Button myNotificationButton;
        public System.Windows.Forms.Button myRemoveNotificationButton;
    }
}
