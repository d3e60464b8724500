/*
 * Shows one manual as a row with an icon, name, version text and two buttons, and forwards button
 * clicks to handlers assigned from outside. The constructor builds the controls, then fills them
 * from a ManualEntry, using a skin bitmap when the entry has no icon. Both click handlers pass the
 * row's Tag, which holds that entry, and the row itself, and do nothing while no handler is
 * assigned.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Aldavo.StdUI
{
    public class ManualItem : UserControl
    {
        #region Variables
        private IContainer components;
        private AldavoButton viewButton;
        private PictureBox iconBox;
        private Label nameLabel;
        public Label versionLabel;
        public AldavoButton updateButton;

        public MainForm.ClickEvent EventClickUpdateManual;
        public MainForm.ClickEvent EventClickViewManual;

        public ManualEntry m_manualEntry;
        #endregion Variables

        #region Initializer and Constructor
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.iconBox = new PictureBox();
            this.nameLabel = new Label();
            this.versionLabel = new Label();
            this.updateButton = new AldavoButton();
            this.viewButton = new AldavoButton();
            ((ISupportInitialize)(this.iconBox)).BeginInit();
            this.SuspendLayout();
            // 
            // iconBox
            // 
            this.iconBox.BackgroundImageLayout = ImageLayout.Stretch;
            this.iconBox.Location = new Point(6, 4);
            this.iconBox.Name = "iconBox";
            this.iconBox.Size = new Size(62, 62);
            this.iconBox.TabIndex = 2;
            this.iconBox.TabStop = false;
            // 
            // nameLabel
            // 
            this.nameLabel.AutoSize = true;
            this.nameLabel.Location = new Point(80, 29);
            this.nameLabel.Name = "nameLabel";
            this.nameLabel.Size = new Size(70, 13);
            this.nameLabel.TabIndex = 3;
            this.nameLabel.Text = "manual name";
            // 
            // versionLabel
            // 
            this.versionLabel.AutoSize = true;
            this.versionLabel.Location = new Point(327, 29);
            this.versionLabel.Name = "versionLabel";
            this.versionLabel.Size = new Size(78, 13);
            this.versionLabel.TabIndex = 4;
            this.versionLabel.Text = "manual version";
            // 
            // updateButton
            // 
            this.updateButton.DialogResult = DialogResult.None;
            this.updateButton.Location = new Point(607, 24);
            this.updateButton.Name = "updateButton";
            this.updateButton.Size = new Size(81, 24);
            this.updateButton.TabIndex = 1;
            this.updateButton.Click += OnClickUpdate;
            // 
            // viewButton
            // 
            this.viewButton.DialogResult = DialogResult.None;
            this.viewButton.Location = new Point(714, 24);
            this.viewButton.Name = "viewButton";
            this.viewButton.Size = new Size(74, 24);
            this.viewButton.TabIndex = 0;
            this.viewButton.Click += OnClickView;
            // 
            // ManualItem
            // 
            this.AutoScaleDimensions = new SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.versionLabel);
            this.Controls.Add(this.nameLabel);
            this.Controls.Add(this.iconBox);
            this.Controls.Add(this.updateButton);
            this.Controls.Add(this.viewButton);
            this.Name = "ManualItem";
            this.Size = new Size(801, 70);
            ((ISupportInitialize)(this.iconBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public ManualItem(ManualEntry entry, string versionStr)
        {
            // Must come first: the lines below set properties on controls this call creates.
            InitializeComponent();
            if (entry.Icon != null)
                this.iconBox.Image = entry.Icon;
            else
                this.iconBox.Image = SkinLoader.GetBitmap("CatalogsNotSupportedFileFormatIcon");
            // Replaces the name "ManualItem" set during initialization with the entry's Id.
            this.Name = entry.Id;
            this.nameLabel.Text = entry.Name;
            this.versionLabel.Text = versionStr;
            this.Tag = entry;
            // Button captions come from the language object by key, since initialization leaves
            // them unset.
            this.updateButton.Text = Singletons.LangObj.GetString("GuidesAndManualsPanel.Button.Update");
            this.viewButton.Text = Singletons.LangObj.GetString("GuidesAndManualsPanel.Button.View");
            m_manualEntry = entry;
        }
        #endregion Initializer and Constructor

        #region Events
        private void OnClickView(object sender, EventArgs e)
        {
            if(EventClickViewManual != null)
                EventClickViewManual(this.Tag, this);
        }

        private void OnClickUpdate(object sender, EventArgs e)
        {
            if (EventClickUpdateManual != null)
                EventClickUpdateManual(this.Tag, this);
        }
        #endregion Events
    }
}
