using System;
using System.Windows.Forms;
using System.Drawing;
using Aldavo.StdUI.Utils;

namespace Aldavo.StdUI.UI.Dialogs
{
    public partial class AboutDialog
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private AldavoButton myCloseButton;
        private System.Windows.Forms.Label myHeaderLabel;
        private System.Windows.Forms.Label myVersionHeaderLabel;
        private System.Windows.Forms.Label myCopyrightLabel;
        private System.Windows.Forms.Label myVersionLabel;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.myCloseButton = new AldavoButton();
            this.myHeaderLabel = new System.Windows.Forms.Label();
            this.myVersionHeaderLabel = new System.Windows.Forms.Label();
            this.myCopyrightLabel = new System.Windows.Forms.Label();
            this.myVersionLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // myCloseButton
            // 
            this.myCloseButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.myCloseButton.AutoSize = true;
            this.myCloseButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.myCloseButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.myCloseButton.Location = new System.Drawing.Point(334, 153);
            this.myCloseButton.Name = "myCloseButton";
            this.myCloseButton.Size = new System.Drawing.Size(90, 24);
            this.myCloseButton.TabIndex = 0;
            // 
            // myHeaderLabel
            // 
            this.myHeaderLabel.AutoSize = true;
            this.myHeaderLabel.BackColor = System.Drawing.Color.Transparent;
            this.myHeaderLabel.Font = new System.Drawing.Font("Nokia Sans", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.myHeaderLabel.Location = new System.Drawing.Point(82, 35);
            this.myHeaderLabel.Name = "myHeaderLabel";
            this.myHeaderLabel.Size = new System.Drawing.Size(189, 25);
            this.myHeaderLabel.TabIndex = 1;
            this.myHeaderLabel.Text = "Nokia Download!";
            // 
            // myVersionHeaderLabel
            // 
            this.myVersionHeaderLabel.AutoSize = true;
            this.myVersionHeaderLabel.BackColor = System.Drawing.Color.Transparent;
            this.myVersionHeaderLabel.Location = new System.Drawing.Point(84, 82);
            this.myVersionHeaderLabel.Name = "myVersionHeaderLabel";
            this.myVersionHeaderLabel.Size = new System.Drawing.Size(42, 13);
            this.myVersionHeaderLabel.TabIndex = 2;
            this.myVersionHeaderLabel.Text = "Version";
            // 
            // myCopyrightLabel
            // 
            this.myCopyrightLabel.AutoSize = true;
            this.myCopyrightLabel.BackColor = System.Drawing.Color.Transparent;
            this.myCopyrightLabel.Location = new System.Drawing.Point(84, 105);
            this.myCopyrightLabel.Name = "myCopyrightLabel";
            this.myCopyrightLabel.Size = new System.Drawing.Size(184, 13);
            this.myCopyrightLabel.TabIndex = 3;
            this.myCopyrightLabel.Text = "Copyright Nokia. All Rights Reserved.";
            // 
            // myVersionLabel
            // 
            this.myVersionLabel.AutoSize = true;
            this.myVersionLabel.BackColor = System.Drawing.Color.Transparent;
            this.myVersionLabel.Location = new System.Drawing.Point(156, 82);
            this.myVersionLabel.Name = "myVersionLabel";
            this.myVersionLabel.Size = new System.Drawing.Size(44, 13);
            this.myVersionLabel.TabIndex = 4;
            this.myVersionLabel.Text = "X.X.X.X";
            // 
            // AboutDialog
            // 
            this.AcceptButton = this.myCloseButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.myCloseButton;
            this.ClientSize = new System.Drawing.Size(436, 189);
            this.Controls.Add(this.myVersionLabel);
            this.Controls.Add(this.myCopyrightLabel);
            this.Controls.Add(this.myVersionHeaderLabel);
            this.Controls.Add(this.myHeaderLabel);
            this.Controls.Add(this.myCloseButton);
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(444, 218);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(444, 218);
            this.Name = "AboutDialog";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "AboutDialog";
            this.TopMost = true;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.OnClose);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
