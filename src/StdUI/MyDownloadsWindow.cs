/*
 * A skinned sub-window hosts a downloads tab control and drives its page selection from three flat
 * buttons in the title bar. A button click maps the sender to index 0, 1 or 2 and calls SelectTab.
 * SelectTab resets all three button images, highlights the chosen button, then switches the tab
 * page. SkinnifyMe reloads the title images and colours, then reruns SelectTab with the current
 * index so the highlight matches the new skin.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Aldavo.StdUI;


using Aldavo.StdUI.SkinLoading;
using Aldavo.StdUI.UI.GenericControls;

namespace Aldavo.StdUI
{
	/// <summary>
	/// Summary description for My Downloads window.
	/// </summary>
	public class MyDownloadsWindow : Aldavo.StdUI.SubWindow
	{
		private System.Windows.Forms.Button btnContent;
		private System.Windows.Forms.Button btnHistory;
		private System.Windows.Forms.Button btnPcContent;
		public MyDownloadsTabs DownloadTabs;

		public MyDownloadsWindow()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			
		}
        
		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			DownloadTabs = new MyDownloadsTabs();
			btnContent = new System.Windows.Forms.Button();
			btnPcContent = new System.Windows.Forms.Button();
			btnHistory = new System.Windows.Forms.Button();
			mainPanel.SuspendLayout();
			titlePanelMiddle.SuspendLayout();
			bgPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// mainPanel
			// 
			
			
			this.mainPanel.Controls.Add(this.DownloadTabs);
			
			this.mainPanel.Size = new System.Drawing.Size(683, 513);
			// 
			// titlePanelBegin
			// 
			
			this.titlePanelBegin.Size = new System.Drawing.Size(44, 75);
			// 
			// titlePanelMiddle
			// 
			
			this.titlePanelMiddle.Controls.Add(this.btnHistory);
			this.titlePanelMiddle.Controls.Add(this.btnPcContent);
			this.titlePanelMiddle.Controls.Add(this.btnContent);
			this.titlePanelMiddle.Size = new System.Drawing.Size(639, 75);
			this.titlePanelMiddle.Controls.SetChildIndex(this.windowText, 0);
			this.titlePanelMiddle.Controls.SetChildIndex(this.btnContent, 0);
			this.titlePanelMiddle.Controls.SetChildIndex(this.btnPcContent, 0);
			this.titlePanelMiddle.Controls.SetChildIndex(this.btnHistory, 0);
			// 
			// titlePanelEnd
			// 
			
			this.titlePanelEnd.Location = new System.Drawing.Point(639, 0);
			this.titlePanelEnd.Size = new System.Drawing.Size(44, 75);
			// 
			// windowText
			// 
			this.windowText.Size = new System.Drawing.Size(227, 56);
			// 
			// bgPanel
			// 
			
			this.bgPanel.Location = new System.Drawing.Point(0, 75);
			this.bgPanel.Size = new System.Drawing.Size(683, 513);
			// 
			// contentTabsPanel
			// 
			this.DownloadTabs.BackColor = System.Drawing.Color.Silver;
			this.DownloadTabs.Dock = System.Windows.Forms.DockStyle.Fill;
			this.DownloadTabs.Location = new System.Drawing.Point(0, 0);
			this.DownloadTabs.Name = "DownloadTabs";
			this.DownloadTabs.Size = new System.Drawing.Size(681, 511);
			this.DownloadTabs.TabIndex = 4;
			// 
			// btnContent
			// 
			this.btnContent.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
			this.btnContent.FlatAppearance.BorderSize = 0;
			this.btnContent.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
			this.btnContent.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
			this.btnContent.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnContent.Font = new System.Drawing.Font("Nokia Sans", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btnContent.ForeColor = System.Drawing.SystemColors.ControlText;
			this.btnContent.Location = new System.Drawing.Point(0, 52);
			this.btnContent.Name = "btnContent";
			this.btnContent.Size = new System.Drawing.Size(107, 23);
			this.btnContent.TabIndex = 3;
			this.btnContent.Text = "Mobile content";
			this.btnContent.UseVisualStyleBackColor = true;
			this.btnContent.Click += new System.EventHandler(this.TabButtonClick);
			// 
			// btnPcContent
			// 
			this.btnPcContent.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
			this.btnPcContent.FlatAppearance.BorderSize = 0;
			this.btnPcContent.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
			this.btnPcContent.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
			this.btnPcContent.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnPcContent.Font = new System.Drawing.Font("Nokia Sans", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btnPcContent.ForeColor = System.Drawing.SystemColors.ControlText;
			this.btnPcContent.Location = new System.Drawing.Point(113, 52);
			this.btnPcContent.Name = "btnPcContent";
			this.btnPcContent.Size = new System.Drawing.Size(100, 23);
			this.btnPcContent.TabIndex = 4;
			this.btnPcContent.Text = "PC Content";
			this.btnPcContent.UseVisualStyleBackColor = true;
			this.btnPcContent.Click += new System.EventHandler(this.TabButtonClick);
			// 
			// btnHistory
			// 
			this.btnHistory.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
			this.btnHistory.FlatAppearance.BorderSize = 0;
			this.btnHistory.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
			this.btnHistory.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
			this.btnHistory.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnHistory.Font = new System.Drawing.Font("Nokia Sans", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btnHistory.ForeColor = System.Drawing.SystemColors.ControlText;
			this.btnHistory.Location = new System.Drawing.Point(219, 52);
			this.btnHistory.Name = "btnHistory";
			this.btnHistory.Size = new System.Drawing.Size(94, 23);
			this.btnHistory.TabIndex = 5;
			this.btnHistory.Text = "History";
			this.btnHistory.UseVisualStyleBackColor = true;
			this.btnHistory.Click += new System.EventHandler(this.TabButtonClick);
			// 
			// MyDownloadsWindow
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.Name = "MyDownloadsWindow";
			this.Size = new System.Drawing.Size(683, 588);
			mainPanel.ResumeLayout(false);
			titlePanelMiddle.ResumeLayout(false);
			bgPanel.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		public override void SkinnifyMe()
		{
			DownloadTabs.SkinnifyMe();
			titlePanelBegin.BackgroundImage = SkinGetter.GetBitmap( "PNG7000" );
			titlePanelMiddle.BackgroundImage = SkinGetter.GetBitmap( "PNG7001" );
			titlePanelEnd.BackgroundImage = SkinGetter.GetBitmap( "PNG7002" );
		    btnContent.ForeColor = SkinGetter.GetColor("COLOR7001");
			btnPcContent.ForeColor = SkinGetter.GetColor("COLOR7001");
			btnHistory.ForeColor = SkinGetter.GetColor("COLOR7001");
			// If SelectedIndex is -1, SelectTab takes the default branch, so all buttons stay
			// reset and the tab control is left alone.
			SelectTab(DownloadTabs.downloadsTabControl.SelectedIndex);
       		windowText.ForeColor = SkinGetter.GetColor("COLOR7000");
		}

		private void ResetTabButtons()
		{
			btnPcContent.BackgroundImage = SkinGetter.GetBitmap("PNG7005");
			btnContent.BackgroundImage = SkinGetter.GetBitmap("PNG7005");
			btnHistory.BackgroundImage = SkinGetter.GetBitmap("PNG7005");
		}

		/// <summary>
		/// Index 0, 1 and 2 must match the page order in downloadsTabControl.
		/// </summary>
		private void TabButtonClick(object sender, System.EventArgs e)
		{
			if (sender.Equals(btnContent))
			{
				SelectTab(0);
			}
			else if (sender.Equals(btnPcContent))
			{
				SelectTab(1);
			}
			else if (sender.Equals(btnHistory))
			{
				SelectTab(2);
			}
		}

		public void SelectTab(int tabIndex)
		{
			// Resetting first leaves exactly one highlighted button. For example, index 1 resets
			// btnContent and btnHistory and gives only btnPcContent the selected image.
			ResetTabButtons();
			switch (tabIndex)
			{				
				case 0:
					btnContent.BackgroundImage = SkinGetter.GetBitmap("PNG7004");
					break;
				case 1:
					btnPcContent.BackgroundImage = SkinGetter.GetBitmap("PNG7004");
					break;

				case 2:
					btnHistory.BackgroundImage = SkinGetter.GetBitmap("PNG7004");
					break;
				// Any other index leaves all buttons reset and does not change the tab control.
				default:
					return;
			}
			// Only indexes 0 to 2 reach this call.
			DownloadTabs.downloadsTabControl.SelectTab(tabIndex);
		}
	}
}
