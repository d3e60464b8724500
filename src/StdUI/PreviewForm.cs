/*
 * A top-most preview window: a content panel and a buy button sit on a device panel that fills the
 * form. The buy click passes the handle and caller, set earlier through SetHandle and SetCaller,
 * to EventClickPurchase. Showing the form dims the main form, and closing it undims it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using Common;
using Aldavo.Common;

namespace Aldavo.StdUI
{
    public class PreviewForm : System.Windows.Forms.Form, SkinLoading.ISkinImplementer
    {

		/// <summary>
		/// Must be assigned before the buy button is clicked; its return value decides whether the
		/// form closes.
		/// </summary>
		public MainForm.ClickEvent EventClickPurchase;
		/// <summary>
		/// Passed back to the purchase handler as it is, without being read here.
		/// </summary>
		private object m_Handle;
        private IPriceContainer m_caller;
        

        public PreviewForm()
        {
            InitializeComponent();
            // The buy label and skin are applied only when Singletons.LangObj exists.
            if (Singletons.LangObj != null)
            {
                m_buyButton.SetText(Singletons.LangObj.GetString("CatalogsPanel.Button.Buy"));
                m_buyButton.SkinnifyMe();
            }
            // SkinnifyMe is not called here, so the background appears only once the main form
            // raises a skinning event.
            AddMeToSkinningListener();
        }

        public void SkinnifyMe()
        {
            // The two skin colours form a slide image, which RootPanel stretches over the whole
            // form.
            RootPanel.BackgroundImage = SkinLoading.SkinGetter.GetColorSlide("COLOR4002", "COLOR4003", true);
        }

        public void AddMeToSkinningListener()
        {
            // With no main form, this window never receives skinning events.
            if (MainForm.mainForm != null)
                MainForm.mainForm.SkinningListeners +=new MainForm.SkinningEvent(SkinnifyMe);    
        }

		public void SetHandle(object handle)
		{
			m_Handle = handle;
		}

        public void SetCaller(IPriceContainer caller)
        {
            m_caller = caller;
        }

        /// <summary>
        /// Only hides the button; its click handler stays attached.
        /// </summary>
        public void ShowBuyButton(bool show)
        {
            m_buyButton.Visible = show;
        }

        private void OnClickBuy(object sender, EventArgs e)
        {
			// The window stays open unless the handler returns ALDAVO_NO_ERROR, so the buy button
			// remains available after a failure.
			if (EventClickPurchase(m_Handle,m_caller) == AldavoError.ALDAVO_NO_ERROR)
                Close();
        }

        /// <summary>
        /// Paired with OnShow, so the dimming applied when the form was shown is undone on close.
        /// </summary>
        private void OnClose(object sender, FormClosedEventArgs e)
        {
            // dim main form again
            MainForm.mainForm.DimUI(false);
        }

        private void OnShow(object sender, EventArgs e)
        {
            // dim main form
            MainForm.mainForm.DimUI(true);
        }

        #region Designer generated code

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
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PreviewForm));
            this.RootPanel = new System.Windows.Forms.Panel();
            this.DevicePreviewPanel = new System.Windows.Forms.Panel();
            this.ContentPreviewPanel = new System.Windows.Forms.Panel();
            this.m_buyButton = new Aldavo.StdUI.AldavoButton();
            this.RootPanel.SuspendLayout();
            this.DevicePreviewPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // RootPanel
            // 
            this.RootPanel.BackColor = System.Drawing.Color.White;
            this.RootPanel.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.RootPanel.Controls.Add(this.DevicePreviewPanel);
            this.RootPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.RootPanel.Location = new System.Drawing.Point(0, 0);
            this.RootPanel.Name = "RootPanel";
            this.RootPanel.Size = new System.Drawing.Size(352, 536);
            this.RootPanel.TabIndex = 0;
            // 
            // DevicePreviewPanel
            // 
            this.DevicePreviewPanel.BackColor = System.Drawing.Color.Transparent;
            this.DevicePreviewPanel.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.DevicePreviewPanel.Controls.Add(this.m_buyButton);
            this.DevicePreviewPanel.Controls.Add(this.ContentPreviewPanel);
            this.DevicePreviewPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.DevicePreviewPanel.Location = new System.Drawing.Point(0, 0);
            this.DevicePreviewPanel.Name = "DevicePreviewPanel";
            this.DevicePreviewPanel.Size = new System.Drawing.Size(352, 536);
            this.DevicePreviewPanel.TabIndex = 1;
            // 
            // ContentPreviewPanel
            // 
            this.ContentPreviewPanel.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.ContentPreviewPanel.Location = new System.Drawing.Point(67, 70);
            this.ContentPreviewPanel.Margin = new System.Windows.Forms.Padding(0);
            this.ContentPreviewPanel.Name = "ContentPreviewPanel";
            this.ContentPreviewPanel.Size = new System.Drawing.Size(212, 276);
            this.ContentPreviewPanel.TabIndex = 0;
            // 
            // m_buyButton
            // 
            this.m_buyButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.m_buyButton.DialogResult = System.Windows.Forms.DialogResult.None;
            this.m_buyButton.ForeColor = System.Drawing.Color.Black;
            this.m_buyButton.Location = new System.Drawing.Point(119, 509);
            this.m_buyButton.Name = "m_buyButton";
            this.m_buyButton.Size = new System.Drawing.Size(112, 24);
            this.m_buyButton.TabIndex = 1;
            this.m_buyButton.Click += new System.EventHandler(this.OnClickBuy);
            // 
            // PreviewForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.ClientSize = new System.Drawing.Size(352, 536);
            this.Controls.Add(this.RootPanel);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Location = new System.Drawing.Point(100, 100);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PreviewForm";
            this.ShowInTaskbar = false;
            this.Text = "Nokia Download!";
            this.TopMost = true;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.OnClose);
            this.Shown += new System.EventHandler(this.OnShow);
            this.RootPanel.ResumeLayout(false);
            this.DevicePreviewPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        private System.Windows.Forms.Panel RootPanel;
        /// <summary>
        /// A 212x276 area at (67,70) inside DevicePreviewPanel, where the preview content is
        /// placed.
        /// </summary>
        public System.Windows.Forms.Panel ContentPreviewPanel;
        public System.Windows.Forms.Panel DevicePreviewPanel;
        private AldavoButton m_buyButton;
    }
}
