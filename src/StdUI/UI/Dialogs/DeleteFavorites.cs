using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Aldavo.StdUI.SkinLoading;

namespace Aldavo.StdUI.UI.Dialogs
{
    /// <summary>
    /// Lists the favourites with their icons and check boxes; the caller deletes the tags of the
    /// checked ones after its own confirmation.
    /// </summary>
    public class DeleteFavorites : Form
    {
        #region Variables

        private System.ComponentModel.IContainer components = null;
        private Label myPromptLabel;
        private ListView myFavoritesList;
        private ImageList myIcons;
        private AldavoButton myOKButton;
        private AldavoButton myCancelButton;

        #endregion // Variables

        #region Constructor

        /// <summary>
        /// Builds an empty dialog; fill it with AddFavorites.
        /// </summary>
        public DeleteFavorites()
        {
            InitializeComponent();
            // MainForm.mainForm must exist before the dialog is built.
            Icon = MainForm.mainForm.Icon;
            Text = MainForm.mainForm.Text;
            myPromptLabel.Text = Singletons.LangObj.GetString("Dialog.DeleteFavorites.Text");
            myOKButton.Text = Singletons.LangObj.GetString("Global.Button.Ok");
            myCancelButton.Text = Singletons.LangObj.GetString("Global.Button.Cancel");
            BackgroundImage = SkinGetter.GetColorSlide("COLOR4002", "COLOR4003", true);
            // Only OnClose undoes this. Every dialog that is built must also be shown and closed,
            // or the main window stays dimmed.
            MainForm.mainForm.DimUI(true);
        }

        #endregion // Constructor

        #region Functions

        /// <summary>
        /// Adds one unchecked row per favourite. The three lists run in parallel; an icon may be
        /// null (the row then has none).
        /// </summary>
        /// <param name="names">Favourite titles.</param>
        /// <param name="icons">Favourite icons.</param>
        /// <param name="tags">The favourites themselves, returned by GetSelectedTags.</param>
        public void AddFavorites(List<string> names, List<Bitmap> icons, List<object> tags)
        {
            myFavoritesList.BeginUpdate();
            // names sets the count; icons and tags need at least as many entries, or indexing
            // throws.
            for (int i = 0; i < names.Count; i++)
            {
                ListViewItem row = new ListViewItem(names[i]);
                row.Tag = tags[i];
                if (icons[i] != null)
                {
                    // The image list scales the icon to 24 by 24.
                    myIcons.Images.Add(icons[i]);
                    // Images are only appended, so earlier rows keep valid indices when
                    // AddFavorites is called again. A row without an icon keeps index -1.
                    row.ImageIndex = myIcons.Images.Count - 1;
                }
                myFavoritesList.Items.Add(row);
            }
            myFavoritesList.EndUpdate();
        }

        /// <summary>
        /// The tags of the checked rows, in list order; empty when none is checked.
        /// </summary>
        public List<object> GetSelectedTags()
        {
            List<object> tags = new List<object>();
            foreach (ListViewItem row in myFavoritesList.CheckedItems)
            {
                tags.Add(row.Tag);
            }
            return tags;
        }

        #endregion // Functions

        #region Event handlers

        private void OnClose(object sender, FormClosedEventArgs e)
        {
            MainForm.mainForm.DimUI(false);
        }

        #endregion // Event handlers

        #region Designer

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components owns myIcons, so this also disposes the image list.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.myPromptLabel = new System.Windows.Forms.Label();
            this.myFavoritesList = new System.Windows.Forms.ListView();
            this.myIcons = new System.Windows.Forms.ImageList(this.components);
            this.myOKButton = new AldavoButton();
            this.myCancelButton = new AldavoButton();
            this.SuspendLayout();
            // 
            // myPromptLabel
            // 
            this.myPromptLabel.BackColor = System.Drawing.Color.Transparent;
            this.myPromptLabel.Location = new System.Drawing.Point(12, 12);
            this.myPromptLabel.Name = "myPromptLabel";
            this.myPromptLabel.Size = new System.Drawing.Size(300, 32);
            this.myPromptLabel.TabIndex = 3;
            this.myPromptLabel.Text = "Favourites";
            // 
            // myIcons
            // 
            this.myIcons.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.myIcons.ImageSize = new System.Drawing.Size(24, 24);
            // 
            // myFavoritesList
            // 
            this.myFavoritesList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.myFavoritesList.CheckBoxes = true;
            this.myFavoritesList.Location = new System.Drawing.Point(15, 48);
            this.myFavoritesList.MultiSelect = false;
            this.myFavoritesList.Name = "myFavoritesList";
            this.myFavoritesList.Size = new System.Drawing.Size(297, 200);
            this.myFavoritesList.SmallImageList = this.myIcons;
            this.myFavoritesList.TabIndex = 0;
            this.myFavoritesList.View = System.Windows.Forms.View.List;
            // 
            // myOKButton
            // 
            this.myOKButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.myOKButton.AutoSize = true;
            this.myOKButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.myOKButton.Location = new System.Drawing.Point(126, 260);
            this.myOKButton.Name = "myOKButton";
            this.myOKButton.Size = new System.Drawing.Size(90, 24);
            this.myOKButton.TabIndex = 1;
            // 
            // myCancelButton
            // 
            this.myCancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.myCancelButton.AutoSize = true;
            this.myCancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.myCancelButton.Location = new System.Drawing.Point(222, 260);
            this.myCancelButton.Name = "myCancelButton";
            this.myCancelButton.Size = new System.Drawing.Size(90, 24);
            this.myCancelButton.TabIndex = 2;
            // 
            // DeleteFavorites
            // 
            this.AcceptButton = this.myOKButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.CancelButton = this.myCancelButton;
            this.ClientSize = new System.Drawing.Size(324, 296);
            this.Controls.Add(this.myPromptLabel);
            this.Controls.Add(this.myFavoritesList);
            this.Controls.Add(this.myOKButton);
            this.Controls.Add(this.myCancelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DeleteFavorites";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "DeleteFavorites";
            this.TopMost = true;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.OnClose);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion // Designer
    }
}
