using System;
using System.Windows.Forms;

namespace Aldavo.StdUI
{
    /// <summary>
    /// One favourite tile: the icon over its name. A click on the icon or the name counts as a
    /// click on the tile.
    /// </summary>
    public class FavouriteItem : Control
    {
        #region members
        /// <summary>The favourite's name.</summary>
        public Label Label;
        /// <summary>The favourite's icon.</summary>
        public PictureBox Picture;
        #endregion

        /// <summary>
        /// Builds an empty tile.
        /// </summary>
        public FavouriteItem()
        {
            InitializeComponent();
        }

        #region Component Designer generated code
        private void InitializeComponent()
        {
            this.Label = new System.Windows.Forms.Label();
            this.Picture = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.Picture)).BeginInit();
            this.SuspendLayout();
            // 
            // Picture
            // 
            this.Picture.BackColor = System.Drawing.Color.Transparent;
            this.Picture.Location = new System.Drawing.Point(26, 4);
            this.Picture.Name = "Picture";
            this.Picture.Size = new System.Drawing.Size(48, 48);
            this.Picture.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.Picture.TabStop = false;
            this.Picture.Click += new System.EventHandler(this.OnPartClick);
            // 
            // Label
            // 
            this.Label.AutoEllipsis = true;
            this.Label.BackColor = System.Drawing.Color.Transparent;
            this.Label.Font = new System.Drawing.Font("Nokia Sans", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Label.Location = new System.Drawing.Point(0, 54);
            this.Label.Name = "Label";
            this.Label.Size = new System.Drawing.Size(100, 32);
            this.Label.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.Label.Click += new System.EventHandler(this.OnPartClick);
            // 
            // FavouriteItem
            // 
            this.SetStyle(System.Windows.Forms.ControlStyles.SupportsTransparentBackColor, true);
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.Label);
            this.Controls.Add(this.Picture);
            this.Cursor = System.Windows.Forms.Cursors.Hand;
            this.Name = "FavouriteItem";
            this.Size = new System.Drawing.Size(100, 88);
            ((System.ComponentModel.ISupportInitialize)(this.Picture)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion

        private void OnPartClick(object sender, EventArgs e)
        {
            // This raises the tile's own Click with the tile as sender, so subscribers never need
            // to hook the label or the picture.
            OnClick(e);
        }
    }
}
