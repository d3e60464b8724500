namespace Aldavo.StdUI
{
    partial class PurchaseForm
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
            this.m_Contentpanel = new System.Windows.Forms.Panel();
            this.m_AssureIcon = new System.Windows.Forms.PictureBox();
            this.m_Version = new System.Windows.Forms.Label();
            this.m_ContentType = new System.Windows.Forms.Label();
            this.m_AssureText = new System.Windows.Forms.Label();
            this.m_DynamicPanel = new System.Windows.Forms.Panel();
            this.m_PriceLabel = new System.Windows.Forms.Label();
            this.m_NameLabel = new System.Windows.Forms.Label();
            this.m_IconBox = new System.Windows.Forms.PictureBox();
            this.m_backButton = new Aldavo.StdUI.AldavoButton();
            this.m_actionButton = new Aldavo.StdUI.AldavoButton();
            this.m_cancelButton = new Aldavo.StdUI.AldavoButton();
            this.m_stepLabel = new System.Windows.Forms.Label();
            this.m_progressStart = new System.Windows.Forms.PictureBox();
            this.m_progressBarBack = new System.Windows.Forms.PictureBox();
            this.m_progressEnd = new System.Windows.Forms.PictureBox();
            this.m_progressBar = new System.Windows.Forms.PictureBox();
            this.mainPanel.SuspendLayout();
            this.titlePanelMiddle.SuspendLayout();
            this.bgPanel.SuspendLayout();
            this.m_Contentpanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_AssureIcon)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_IconBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_progressStart)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_progressBarBack)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_progressEnd)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_progressBar)).BeginInit();
            this.SuspendLayout();
            // 
            // mainPanel
            // 
            this.mainPanel.Controls.Add(this.m_cancelButton);
            this.mainPanel.Controls.Add(this.m_actionButton);
            this.mainPanel.Controls.Add(this.m_backButton);
            this.mainPanel.Controls.Add(this.m_Contentpanel);
            this.mainPanel.Size = new System.Drawing.Size(463, 513);
            // 
            // titlePanelMiddle
            // 
            this.titlePanelMiddle.Controls.Add(this.m_progressBar);
            this.titlePanelMiddle.Controls.Add(this.m_progressEnd);
            this.titlePanelMiddle.Controls.Add(this.m_progressBarBack);
            this.titlePanelMiddle.Controls.Add(this.m_progressStart);
            this.titlePanelMiddle.Controls.Add(this.m_stepLabel);
            this.titlePanelMiddle.Size = new System.Drawing.Size(424, 56);
            this.titlePanelMiddle.Controls.SetChildIndex(this.m_stepLabel, 0);
            this.titlePanelMiddle.Controls.SetChildIndex(this.m_progressStart, 0);
            this.titlePanelMiddle.Controls.SetChildIndex(this.windowText, 0);
            this.titlePanelMiddle.Controls.SetChildIndex(this.m_progressBarBack, 0);
            this.titlePanelMiddle.Controls.SetChildIndex(this.m_progressEnd, 0);
            this.titlePanelMiddle.Controls.SetChildIndex(this.m_progressBar, 0);
            // 
            // titlePanelEnd
            // 
            this.titlePanelEnd.Location = new System.Drawing.Point(419, 0);
            // 
            // windowText
            // 
            this.windowText.Size = new System.Drawing.Size(252, 56);
            // 
            // bgPanel
            // 
            this.bgPanel.Size = new System.Drawing.Size(463, 513);
            // 
            // m_Contentpanel
            // 
            this.m_Contentpanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.m_Contentpanel.BackColor = System.Drawing.Color.Transparent;
            this.m_Contentpanel.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.m_Contentpanel.Controls.Add(this.m_AssureIcon);
            this.m_Contentpanel.Controls.Add(this.m_Version);
            this.m_Contentpanel.Controls.Add(this.m_ContentType);
            this.m_Contentpanel.Controls.Add(this.m_AssureText);
            this.m_Contentpanel.Controls.Add(this.m_DynamicPanel);
            this.m_Contentpanel.Controls.Add(this.m_PriceLabel);
            this.m_Contentpanel.Controls.Add(this.m_NameLabel);
            this.m_Contentpanel.Controls.Add(this.m_IconBox);
            this.m_Contentpanel.Location = new System.Drawing.Point(24, 24);
            this.m_Contentpanel.Margin = new System.Windows.Forms.Padding(24);
            this.m_Contentpanel.Name = "m_Contentpanel";
            this.m_Contentpanel.Size = new System.Drawing.Size(409, 427);
            this.m_Contentpanel.TabIndex = 0;
            // 
            // m_AssureIcon
            // 
            this.m_AssureIcon.BackColor = System.Drawing.Color.Silver;
            this.m_AssureIcon.Location = new System.Drawing.Point(-2, 120);
            this.m_AssureIcon.Margin = new System.Windows.Forms.Padding(3, 3, 0, 3);
            this.m_AssureIcon.Name = "m_AssureIcon";
            this.m_AssureIcon.Size = new System.Drawing.Size(34, 34);
            this.m_AssureIcon.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.m_AssureIcon.TabIndex = 7;
            this.m_AssureIcon.TabStop = false;
            // 
            // m_Version
            // 
            this.m_Version.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.m_Version.BackColor = System.Drawing.Color.Transparent;
            this.m_Version.Font = new System.Drawing.Font("Nokia Sans", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_Version.ForeColor = System.Drawing.Color.Black;
            this.m_Version.Location = new System.Drawing.Point(83, 51);
            this.m_Version.Name = "m_Version";
            this.m_Version.Size = new System.Drawing.Size(302, 16);
            this.m_Version.TabIndex = 6;
            this.m_Version.Text = "ver";
            // 
            // m_ContentType
            // 
            this.m_ContentType.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.m_ContentType.BackColor = System.Drawing.Color.Transparent;
            this.m_ContentType.Font = new System.Drawing.Font("Nokia Sans", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_ContentType.ForeColor = System.Drawing.Color.Black;
            this.m_ContentType.Location = new System.Drawing.Point(82, 27);
            this.m_ContentType.Name = "m_ContentType";
            this.m_ContentType.Size = new System.Drawing.Size(303, 16);
            this.m_ContentType.TabIndex = 5;
            this.m_ContentType.Text = "ctype";
            // 
            // m_AssureText
            // 
            this.m_AssureText.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.m_AssureText.BackColor = System.Drawing.Color.Silver;
            this.m_AssureText.Font = new System.Drawing.Font("Nokia Sans", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_AssureText.ForeColor = System.Drawing.Color.Black;
            this.m_AssureText.Location = new System.Drawing.Point(32, 120);
            this.m_AssureText.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
            this.m_AssureText.Name = "m_AssureText";
            this.m_AssureText.Size = new System.Drawing.Size(377, 34);
            this.m_AssureText.TabIndex = 4;
            this.m_AssureText.Text = "label1";
            this.m_AssureText.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // m_DynamicPanel
            // 
            this.m_DynamicPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.m_DynamicPanel.AutoScroll = true;
            this.m_DynamicPanel.BackColor = System.Drawing.Color.Transparent;
            this.m_DynamicPanel.Font = new System.Drawing.Font("Nokia Sans", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_DynamicPanel.Location = new System.Drawing.Point(-2, 160);
            this.m_DynamicPanel.Name = "m_DynamicPanel";
            this.m_DynamicPanel.Size = new System.Drawing.Size(411, 262);
            this.m_DynamicPanel.TabIndex = 3;
            // 
            // m_PriceLabel
            // 
            this.m_PriceLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.m_PriceLabel.BackColor = System.Drawing.Color.Transparent;
            this.m_PriceLabel.Font = new System.Drawing.Font("Nokia Sans", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_PriceLabel.ForeColor = System.Drawing.Color.Black;
            this.m_PriceLabel.Location = new System.Drawing.Point(-3, 79);
            this.m_PriceLabel.Name = "m_PriceLabel";
            this.m_PriceLabel.Size = new System.Drawing.Size(402, 30);
            this.m_PriceLabel.TabIndex = 2;
            this.m_PriceLabel.Text = "label1";
            // 
            // m_NameLabel
            // 
            this.m_NameLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.m_NameLabel.BackColor = System.Drawing.Color.Transparent;
            this.m_NameLabel.Font = new System.Drawing.Font("Nokia Sans", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_NameLabel.ForeColor = System.Drawing.Color.Black;
            this.m_NameLabel.Location = new System.Drawing.Point(82, 0);
            this.m_NameLabel.Name = "m_NameLabel";
            this.m_NameLabel.Size = new System.Drawing.Size(303, 22);
            this.m_NameLabel.TabIndex = 1;
            this.m_NameLabel.Text = "namelabel";
            // 
            // m_IconBox
            // 
            this.m_IconBox.BackColor = System.Drawing.Color.Transparent;
            this.m_IconBox.Location = new System.Drawing.Point(0, 0);
            this.m_IconBox.Name = "m_IconBox";
            this.m_IconBox.Size = new System.Drawing.Size(67, 67);
            this.m_IconBox.TabIndex = 0;
            this.m_IconBox.TabStop = false;
            // 
            // m_backButton
            // 
            this.m_backButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.m_backButton.DialogResult = System.Windows.Forms.DialogResult.None;
            this.m_backButton.ForeColor = System.Drawing.Color.Black;
            this.m_backButton.Location = new System.Drawing.Point(96, 478);
            this.m_backButton.Name = "m_backButton";
            this.m_backButton.Size = new System.Drawing.Size(101, 24);
            this.m_backButton.TabIndex = 1;
            this.m_backButton.Click += new System.EventHandler(this.OnClickBack);
            // 
            // m_actionButton
            // 
            this.m_actionButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.m_actionButton.DialogResult = System.Windows.Forms.DialogResult.None;
            this.m_actionButton.ForeColor = System.Drawing.Color.Black;
            this.m_actionButton.Location = new System.Drawing.Point(218, 478);
            this.m_actionButton.Name = "m_actionButton";
            this.m_actionButton.Size = new System.Drawing.Size(83, 24);
            this.m_actionButton.TabIndex = 2;
            this.m_actionButton.Click += new System.EventHandler(this.OnClickAction);
            // 
            // m_cancelButton
            // 
            this.m_cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.m_cancelButton.DialogResult = System.Windows.Forms.DialogResult.None;
            this.m_cancelButton.ForeColor = System.Drawing.Color.Black;
            this.m_cancelButton.Location = new System.Drawing.Point(342, 478);
            this.m_cancelButton.Name = "m_cancelButton";
            this.m_cancelButton.Size = new System.Drawing.Size(91, 24);
            this.m_cancelButton.TabIndex = 3;
            this.m_cancelButton.Click += new System.EventHandler(this.OnClickCancel);
            // 
            // m_stepLabel
            // 
            this.m_stepLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.m_stepLabel.Font = new System.Drawing.Font("Nokia Sans", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_stepLabel.ForeColor = System.Drawing.Color.White;
            this.m_stepLabel.Location = new System.Drawing.Point(261, 0);
            this.m_stepLabel.Name = "m_stepLabel";
            this.m_stepLabel.Size = new System.Drawing.Size(59, 56);
            this.m_stepLabel.TabIndex = 3;
            this.m_stepLabel.Text = "label1";
            this.m_stepLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // m_progressStart
            // 
            this.m_progressStart.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.m_progressStart.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.m_progressStart.Location = new System.Drawing.Point(323, 21);
            this.m_progressStart.Margin = new System.Windows.Forms.Padding(0);
            this.m_progressStart.Name = "m_progressStart";
            this.m_progressStart.Size = new System.Drawing.Size(9, 14);
            this.m_progressStart.TabIndex = 4;
            this.m_progressStart.TabStop = false;
            // 
            // m_progressBarBack
            // 
            this.m_progressBarBack.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.m_progressBarBack.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.m_progressBarBack.Location = new System.Drawing.Point(332, 21);
            this.m_progressBarBack.Margin = new System.Windows.Forms.Padding(0);
            this.m_progressBarBack.Name = "m_progressBarBack";
            this.m_progressBarBack.Size = new System.Drawing.Size(83, 14);
            this.m_progressBarBack.TabIndex = 5;
            this.m_progressBarBack.TabStop = false;
            // 
            // m_progressEnd
            // 
            this.m_progressEnd.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.m_progressEnd.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.m_progressEnd.Location = new System.Drawing.Point(415, 21);
            this.m_progressEnd.Margin = new System.Windows.Forms.Padding(0);
            this.m_progressEnd.Name = "m_progressEnd";
            this.m_progressEnd.Size = new System.Drawing.Size(9, 14);
            this.m_progressEnd.TabIndex = 6;
            this.m_progressEnd.TabStop = false;
            // 
            // m_progressBar
            // 
            this.m_progressBar.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.m_progressBar.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.m_progressBar.Location = new System.Drawing.Point(332, 21);
            this.m_progressBar.Margin = new System.Windows.Forms.Padding(0);
            this.m_progressBar.Name = "m_progressBar";
            this.m_progressBar.Size = new System.Drawing.Size(83, 14);
            this.m_progressBar.TabIndex = 7;
            this.m_progressBar.TabStop = false;
            // 
            // PurchaseForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "PurchaseForm";
            this.Size = new System.Drawing.Size(463, 569);
            this.mainPanel.ResumeLayout(false);
            this.titlePanelMiddle.ResumeLayout(false);
            this.bgPanel.ResumeLayout(false);
            this.m_Contentpanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_AssureIcon)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_IconBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_progressStart)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_progressBarBack)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_progressEnd)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_progressBar)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Panel m_Contentpanel;
        private AldavoButton m_backButton;
        private AldavoButton m_cancelButton;
        private AldavoButton m_actionButton;
        private System.Windows.Forms.Label m_PriceLabel;
        private System.Windows.Forms.Label m_NameLabel;
        private System.Windows.Forms.PictureBox m_IconBox;
        private System.Windows.Forms.Panel m_DynamicPanel;
        private System.Windows.Forms.Label m_stepLabel;
        private System.Windows.Forms.PictureBox m_progressEnd;
        private System.Windows.Forms.PictureBox m_progressBarBack;
        private System.Windows.Forms.PictureBox m_progressStart;
        private System.Windows.Forms.PictureBox m_progressBar;
        private System.Windows.Forms.Label m_AssureText;
        private System.Windows.Forms.Label m_Version;
        private System.Windows.Forms.Label m_ContentType;
        private System.Windows.Forms.PictureBox m_AssureIcon;
    }
}
