using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

namespace Aldavo.StdUI
{
    partial class DisclaimerWindow
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.MyPictureBox = new System.Windows.Forms.PictureBox();
            this.MyAcceptButton = new AldavoButton();
            this.MyCancelButton = new AldavoButton();
            this.MyDisclaimerHeader = new System.Windows.Forms.Label();
            this.MyMessageArea = new System.Windows.Forms.LinkLabel();
            this.mainPanel.SuspendLayout();
            this.titlePanelMiddle.SuspendLayout();
            this.bgPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.MyPictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // mainPanel
            // 
            this.mainPanel.Controls.Add(this.MyMessageArea);
            this.mainPanel.Controls.Add(this.MyDisclaimerHeader);
            this.mainPanel.Controls.Add(this.MyCancelButton);
            this.mainPanel.Controls.Add(this.MyAcceptButton);
            this.mainPanel.Controls.Add(this.MyPictureBox);
            this.mainPanel.Size = new System.Drawing.Size(521, 337);
            // 
            // titlePanelMiddle
            // 
            this.titlePanelMiddle.Size = new System.Drawing.Size(485, 56);
            // 
            // titlePanelEnd
            // 
            this.titlePanelEnd.Location = new System.Drawing.Point(477, 0);
            // 
            // windowText
            // 
            this.windowText.Size = new System.Drawing.Size(479, 56);
            // 
            // bgPanel
            // 
            this.bgPanel.Size = new System.Drawing.Size(521, 337);
            // 
            // MyPictureBox
            // 
            this.MyPictureBox.Location = new System.Drawing.Point(24, 24);
            this.MyPictureBox.Margin = new System.Windows.Forms.Padding(0);
            this.MyPictureBox.Name = "MyPictureBox";
            this.MyPictureBox.Size = new System.Drawing.Size(62, 62);
            this.MyPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.MyPictureBox.TabIndex = 0;
            this.MyPictureBox.TabStop = false;
            // 
            // MyAcceptButton
            // 
            this.MyAcceptButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.MyAcceptButton.DialogResult = System.Windows.Forms.DialogResult.None;
            this.MyAcceptButton.Location = new System.Drawing.Point(118, 296);
            this.MyAcceptButton.Name = "MyAcceptButton";
            this.MyAcceptButton.Size = new System.Drawing.Size(100, 23);
            this.MyAcceptButton.TabIndex = 2;
            this.MyAcceptButton.Click += new System.EventHandler(this.MyAcceptButton_Click);
            // 
            // MyCancelButton
            // 
            this.MyCancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.MyCancelButton.DialogResult = System.Windows.Forms.DialogResult.None;
            this.MyCancelButton.Location = new System.Drawing.Point(303, 296);
            this.MyCancelButton.Name = "MyCancelButton";
            this.MyCancelButton.Size = new System.Drawing.Size(100, 23);
            this.MyCancelButton.TabIndex = 3;
            this.MyCancelButton.Click += new System.EventHandler(this.MyCancelButton_Click);
            // 
            // MyDisclaimerHeader
            // 
            this.MyDisclaimerHeader.Font = new System.Drawing.Font("Nokia Sans", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.MyDisclaimerHeader.Location = new System.Drawing.Point(19, 98);
            this.MyDisclaimerHeader.Margin = new System.Windows.Forms.Padding(0);
            this.MyDisclaimerHeader.Name = "MyDisclaimerHeader";
            this.MyDisclaimerHeader.Size = new System.Drawing.Size(452, 30);
            this.MyDisclaimerHeader.TabIndex = 4;
            this.MyDisclaimerHeader.Text = "Disclaimer";
            // 
            // MyMessageArea
            // 
            this.MyMessageArea.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.MyMessageArea.Font = new System.Drawing.Font("Nokia Sans", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.MyMessageArea.Location = new System.Drawing.Point(20, 128);
            this.MyMessageArea.Margin = new System.Windows.Forms.Padding(0);
            this.MyMessageArea.Name = "MyMessageArea";
            this.MyMessageArea.Size = new System.Drawing.Size(477, 154);
            this.MyMessageArea.TabIndex = 5;
            this.MyMessageArea.Text = "label1";
            this.MyMessageArea.TabStop = true;
            this.MyMessageArea.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.OnLinkClicked);
            // 
            // DisclaimerWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "DisclaimerWindow";
            this.Size = new System.Drawing.Size(521, 393);
            this.mainPanel.ResumeLayout(false);
            this.mainPanel.PerformLayout();
            this.titlePanelMiddle.ResumeLayout(false);
            this.bgPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.MyPictureBox)).EndInit();
            this.ResumeLayout(false);

        }

        private PictureBox MyPictureBox;
        private AldavoButton MyCancelButton;
        private AldavoButton MyAcceptButton;
        private Label MyDisclaimerHeader;
        private LinkLabel MyMessageArea;


        #endregion

    }
}
