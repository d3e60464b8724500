/*
 * Shows one content item's details (title, type, version, description, icon, screenshot), a panel
 * of selectable prices, and preview and buy buttons inside a skinned sub-window. Callers fill it
 * through the public setters and receive clicks back through the three ClickEvent fields. Each
 * event passes a handle and this window. The back label passes its own stored handle, while
 * preview and buy both pass the handle given to SetHandle. Because AddDetails clears both images,
 * call SetIcon and SetScreenShot after it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Aldavo.StdUI
{
	public class ContentDetailsWindow : Aldavo.StdUI.SubWindow, IPriceContainer
	{
		public MainForm.ClickEvent EventClickTitleNavi;
		public MainForm.ClickEvent EventClickPreview;
		public MainForm.ClickEvent EventClickPurchase;

		/// <summary>
		/// Item handle passed to the preview and purchase events; it stays null until SetHandle is
		/// called.
		/// </summary>
		object m_Handle;
		/// <summary>
		/// Chooses the buy button's caption in SkinnifyMe: download when true, buy when false.
		/// </summary>
		bool m_DirectDownload; 

		private System.Windows.Forms.PictureBox m_iconBox;

		private System.Windows.Forms.Label m_descriptionLabel;
		private System.Windows.Forms.Label m_versionLabel;
		private System.Windows.Forms.Label m_contentTypeLabel;
		private System.Windows.Forms.Label m_titleLabel;
		private System.Windows.Forms.PictureBox m_screenshot;
		private AldavoButton m_previewButton;
		private AldavoButton m_buyButton;
		private System.Windows.Forms.Label m_backLabel;
		private System.Windows.Forms.Panel m_pricePanel;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public ContentDetailsWindow() : base()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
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
			this.m_iconBox = new System.Windows.Forms.PictureBox();
			this.m_titleLabel = new System.Windows.Forms.Label();
			this.m_contentTypeLabel = new System.Windows.Forms.Label();
			this.m_versionLabel = new System.Windows.Forms.Label();
			this.m_descriptionLabel = new System.Windows.Forms.Label();
			this.m_screenshot = new System.Windows.Forms.PictureBox();
			this.m_previewButton = new Aldavo.StdUI.AldavoButton();
			this.m_buyButton = new Aldavo.StdUI.AldavoButton();
			this.m_backLabel = new System.Windows.Forms.Label();
			this.m_pricePanel = new System.Windows.Forms.Panel();
			this.mainPanel.SuspendLayout();
			this.titlePanelMiddle.SuspendLayout();
			this.bgPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_iconBox)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.m_screenshot)).BeginInit();
			this.SuspendLayout();
			// 
			// mainPanel
			// 
			this.mainPanel.Controls.Add(this.m_pricePanel);
			this.mainPanel.Controls.Add(this.m_buyButton);
			this.mainPanel.Controls.Add(this.m_previewButton);
			this.mainPanel.Controls.Add(this.m_screenshot);
			this.mainPanel.Controls.Add(this.m_descriptionLabel);
			this.mainPanel.Controls.Add(this.m_versionLabel);
			this.mainPanel.Controls.Add(this.m_contentTypeLabel);
			this.mainPanel.Controls.Add(this.m_titleLabel);
			this.mainPanel.Controls.Add(this.m_iconBox);
			this.mainPanel.Size = new System.Drawing.Size(363, 436);
			// 
			// titlePanelMiddle
			// 
			this.titlePanelMiddle.Controls.Add(this.m_backLabel);
			this.titlePanelMiddle.Size = new System.Drawing.Size(325, 56);
			this.titlePanelMiddle.Controls.SetChildIndex(this.m_backLabel, 0);
			this.titlePanelMiddle.Controls.SetChildIndex(this.windowText, 0);
			// 
			// titlePanelEnd
			// 
			this.titlePanelEnd.Location = new System.Drawing.Point(319, 0);
			// 
			// windowText
			// 
			this.windowText.Size = new System.Drawing.Size(233, 56);
			// 
			// bgPanel
			// 
			this.bgPanel.Size = new System.Drawing.Size(363, 436);
			// 
			// m_iconBox
			// 
			this.m_iconBox.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
			this.m_iconBox.Location = new System.Drawing.Point(24, 24);
			this.m_iconBox.Name = "m_iconBox";
			this.m_iconBox.Size = new System.Drawing.Size(52, 52);
			this.m_iconBox.TabIndex = 0;
			this.m_iconBox.TabStop = false;
			// 
			// m_titleLabel
			// 
			this.m_titleLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.m_titleLabel.Font = new System.Drawing.Font("Nokia Sans", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_titleLabel.ForeColor = System.Drawing.Color.Black;
			this.m_titleLabel.Location = new System.Drawing.Point(82, 24);
			this.m_titleLabel.Name = "m_titleLabel";
			this.m_titleLabel.Size = new System.Drawing.Size(246, 20);
			this.m_titleLabel.TabIndex = 1;
			this.m_titleLabel.Text = "titl";
			// 
			// m_contentTypeLabel
			// 
			this.m_contentTypeLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.m_contentTypeLabel.Font = new System.Drawing.Font("Nokia Sans", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_contentTypeLabel.ForeColor = System.Drawing.Color.Black;
			this.m_contentTypeLabel.Location = new System.Drawing.Point(83, 45);
			this.m_contentTypeLabel.Name = "m_contentTypeLabel";
			this.m_contentTypeLabel.Size = new System.Drawing.Size(243, 19);
			this.m_contentTypeLabel.TabIndex = 2;
			this.m_contentTypeLabel.Text = "ctype";
			// 
			// m_versionLabel
			// 
			this.m_versionLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.m_versionLabel.Font = new System.Drawing.Font("Nokia Sans", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_versionLabel.ForeColor = System.Drawing.Color.Black;
			this.m_versionLabel.Location = new System.Drawing.Point(83, 63);
			this.m_versionLabel.Name = "m_versionLabel";
			this.m_versionLabel.Size = new System.Drawing.Size(255, 16);
			this.m_versionLabel.TabIndex = 3;
			this.m_versionLabel.Text = "ver";
			// 
			// m_descriptionLabel
			// 
			this.m_descriptionLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.m_descriptionLabel.Font = new System.Drawing.Font("Nokia Sans", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_descriptionLabel.ForeColor = System.Drawing.Color.Black;
			this.m_descriptionLabel.Location = new System.Drawing.Point(24, 97);
			this.m_descriptionLabel.Name = "m_descriptionLabel";
			this.m_descriptionLabel.Size = new System.Drawing.Size(227, 126);
			this.m_descriptionLabel.TabIndex = 4;
			this.m_descriptionLabel.Text = "desc";
			// 
			// m_screenshot
			// 
			this.m_screenshot.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.m_screenshot.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
			this.m_screenshot.Location = new System.Drawing.Point(13, 276);
			this.m_screenshot.Name = "m_screenshot";
			this.m_screenshot.Size = new System.Drawing.Size(335, 152);
			this.m_screenshot.TabIndex = 5;
			this.m_screenshot.TabStop = false;
			// 
			// m_previewButton
			// 
			this.m_previewButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.m_previewButton.DialogResult = System.Windows.Forms.DialogResult.None;
			this.m_previewButton.ForeColor = System.Drawing.Color.Black;
			this.m_previewButton.Location = new System.Drawing.Point(118, 235);
			this.m_previewButton.Name = "m_previewButton";
			this.m_previewButton.Size = new System.Drawing.Size(106, 24);
			this.m_previewButton.TabIndex = 6;
			this.m_previewButton.Click += new System.EventHandler(this.OnClickPreview);
			// 
			// m_buyButton
			// 
			this.m_buyButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.m_buyButton.DialogResult = System.Windows.Forms.DialogResult.None;
			this.m_buyButton.ForeColor = System.Drawing.Color.Black;
			this.m_buyButton.Location = new System.Drawing.Point(151, 235);
			this.m_buyButton.Name = "m_buyButton";
			this.m_buyButton.Size = new System.Drawing.Size(113, 24);
			this.m_buyButton.TabIndex = 7;
			this.m_buyButton.Click += new System.EventHandler(this.OnClickBuy);
			// 
			// m_backLabel
			// 
			this.m_backLabel.AutoSize = true;
			this.m_backLabel.Dock = System.Windows.Forms.DockStyle.Right;
			this.m_backLabel.Location = new System.Drawing.Point(300, 0);
			this.m_backLabel.Name = "m_backLabel";
			this.m_backLabel.Padding = new System.Windows.Forms.Padding(0, 10, 0, 0);
			this.m_backLabel.Size = new System.Drawing.Size(25, 23);
			this.m_backLabel.TabIndex = 3;
			this.m_backLabel.Text = "bck";
			this.m_backLabel.Click += new System.EventHandler(this.OnClickBack);
			// 
			// m_pricePanel
			// 
			this.m_pricePanel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.m_pricePanel.Location = new System.Drawing.Point(267, 97);
			this.m_pricePanel.Name = "m_pricePanel";
			this.m_pricePanel.Size = new System.Drawing.Size(90, 126);
			this.m_pricePanel.TabIndex = 8;
			// 
			// ContentDetailsWindow
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Name = "ContentDetailsWindow";
			this.Size = new System.Drawing.Size(363, 492);
			this.mainPanel.ResumeLayout(false);
			this.titlePanelMiddle.ResumeLayout(false);
			this.titlePanelMiddle.PerformLayout();
			this.bgPanel.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.m_iconBox)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_screenshot)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		#region public interface

		public override void SkinnifyMe()
		{
			base.SkinnifyMe ();
			
			m_previewButton.SetText(Singletons.LangObj.GetString("Global.Button.Preview"));  // get from language
			// Re-run by SetDownloadable, so the caption follows the latest flag.
			if (m_DirectDownload)
			{
				m_buyButton.SetText(Singletons.LangObj.GetString("CatalogsPanel.Button.Download"));
			}
			else
			{
				m_buyButton.SetText (Singletons.LangObj.GetString("CatalogsPanel.Button.Buy"));
			}
		}

		/// <summary>
		/// The label shows placeholder text until this runs. Its Tag holds the handle that
		/// OnClickBack hands to EventClickTitleNavi.
		/// </summary>
		public void	AddHandleToBack(string returnTo, object handle)
		{
			m_backLabel.Font = new System.Drawing.Font("Nokia Sans", 12F, System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			m_backLabel.ForeColor = SkinLoader.GetColor("COLOR6000");
			m_backLabel.Tag = handle;
			m_backLabel.Text = Singletons.LangObj.GetString("CatalogsPanel.Button.Back");
		}

		public void SetDownloadable(bool downloadable)
		{
			m_DirectDownload = downloadable;
			// Reapplying the skin is what updates the buy button's caption.
			this.SkinnifyMe ();
		}

		public void SetPreviewable(bool previewable)
		{
			m_previewButton.Visible = previewable;
		}

		public void	AddDetails(string title, string contenttype, string version, string description)
		{
			m_titleLabel.Text			= title; 
			m_contentTypeLabel.Text		= Singletons.LangObj.GetString("Column.ContentType")+": "+contenttype; 
			m_versionLabel.Text			= Singletons.LangObj.GetString("About.Version")+": "+version; 
			m_descriptionLabel.Text		= description; 

			// Clears the previous item's images so they do not linger if the new item has none.
			m_screenshot.Image			= null;
			m_iconBox.BackgroundImage	= null;
		}
		
		/// <summary>
		/// Adds one price as a docked radio button whose Tag is the handle GetSelectedPrice
		/// returns.
		/// </summary>
		public void AddPrice(string name, object handle)
		{
			AldavoRadioButton rb		= new AldavoRadioButton();
			rb.Text					= name;
			rb.Dock					= DockStyle.Top;
			rb.Margin				= new System.Windows.Forms.Padding(0,0,0,0);
			rb.Padding				= new System.Windows.Forms.Padding(0,0,0,0);
			
			m_pricePanel.Controls.Add(rb);
			rb.Tag				= handle;
			rb.Checked			= true;

			rb.BringToFront();
			rb.RadioVisible = false;

			// The radio marker shows only when there is a choice. The first price stays hidden;
			// adding a second makes both visible.
			if (m_pricePanel.Controls.Count>1)
			{
				// Assumes the panel holds only AldavoRadioButton controls; any other child would fail
				// the cast.
				foreach (AldavoRadioButton item in m_pricePanel.Controls)
				{
					item.RadioVisible = true;
					item.BringToFront();
				}
			}
		}
		
		/// <summary>
		/// Returns the Tag of the first checked button in control order. Returns null when the
		/// panel is empty or nothing is checked.
		/// </summary>
		public object GetSelectedPrice()
		{
			foreach (AldavoRadioButton rb in m_pricePanel.Controls)
			{
				if (rb.Checked)
				{
					return rb.Tag;
				}
			}
			return null;
		}
		
		public void clearPrices()
		{
			int priceCount = m_pricePanel.Controls.Count;
			// Disposing a control takes it out of its parent's collection, so the loop walks from
			// the last index down to keep the remaining indices valid.
			for (int i=priceCount; i>0; i--)
			{
				m_pricePanel.Controls[i-1].Dispose();
			}
			m_pricePanel.Controls.Clear();
		}
		
		public void SetHandle(object handle)
		{
			m_Handle = handle;
		}

		public void SetScreenShot(Bitmap screenshot)
		{
			m_screenshot.Image = screenshot; 
		}

		public void	SetIcon(Bitmap icon)
		{
			m_iconBox.BackgroundImage = icon; 
		}

		#endregion

		#region private stuff

		void OnClickBack(object sender, System.EventArgs e)
		{
			EventClickTitleNavi(m_backLabel.Tag, this);
		}
		
		void OnClickPreview(object sender, System.EventArgs e)
		{
			EventClickPreview(m_Handle, this);
		}

		void OnClickBuy(object sender, System.EventArgs e)
		{
			EventClickPurchase(m_Handle, this);
		}

		#endregion
	}
}
