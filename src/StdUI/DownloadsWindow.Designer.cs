using System.Drawing;
using System.Windows.Forms;

namespace Aldavo.StdUI
{
    public partial class DownloadsWindow
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Label myDownloadWindowHeaderLabel;
        public System.Windows.Forms.Panel myBackPanel;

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
            this.myDownloadWindowHeaderLabel = new System.Windows.Forms.Label();
            this.myBackPanel = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // myDownloadWindowHeaderLabel
            // 
            this.myDownloadWindowHeaderLabel.AutoSize = true;
            this.myDownloadWindowHeaderLabel.BackColor = System.Drawing.Color.Transparent;
            this.myDownloadWindowHeaderLabel.Dock = System.Windows.Forms.DockStyle.Top;
            this.myDownloadWindowHeaderLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.myDownloadWindowHeaderLabel.Location = new System.Drawing.Point(0, 0);
            this.myDownloadWindowHeaderLabel.Name = "myDownloadWindowHeaderLabel";
            this.myDownloadWindowHeaderLabel.Size = new System.Drawing.Size(115, 15);
            this.myDownloadWindowHeaderLabel.TabIndex = 0;
            this.myDownloadWindowHeaderLabel.Text = "Download Status";
            // 
            // myBackPanel
            // 
            this.myBackPanel.AutoScroll = true;
            this.myBackPanel.AutoSize = true;
            this.myBackPanel.BackColor = System.Drawing.Color.Transparent;
            this.myBackPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.myBackPanel.Location = new System.Drawing.Point(0, 15);
            this.myBackPanel.Name = "myBackPanel";
            this.myBackPanel.Size = new System.Drawing.Size(452, 148);
            this.myBackPanel.TabIndex = 1;
            // 
            // DownloadsWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.myBackPanel);
            this.Controls.Add(this.myDownloadWindowHeaderLabel);
            this.Name = "DownloadsWindow";
            this.Size = new System.Drawing.Size(452, 163);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
