/*
 * Draws a flat, button-style radio option whose glyph is a skin bitmap rather than the standard
 * circle. SkinnifyMe picks the bitmap from Enabled and Checked. It runs on construction, on
 * checked changes, on mouse leave, on Enabled and RadioVisible sets, and when the main form raises
 * its skinning listeners. Mouse enter swaps in a hover bitmap until mouse leave restores the
 * skinned one. While RadioVisible is false, every image path returns early.
 */
using System;
using System.Windows.Forms;

namespace Aldavo.StdUI {
	public class AldavoRadioButton : RadioButton, Aldavo.StdUI.SkinLoading.ISkinImplementer {
		public PurchaseHandler.ButtonId m_buttonId;

		private string m_key = "";
		private bool m_RadioVisible = true;

		public AldavoRadioButton() {
			BackColor = System.Drawing.Color.Transparent;

			FlatAppearance.CheckedBackColor = System.Drawing.Color.Transparent;
			FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
			FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
			FlatAppearance.BorderSize = 0;

			FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			Appearance = Appearance.Button;
			TextImageRelation = TextImageRelation.ImageBeforeText;

			ForeColor = System.Drawing.Color.Black;

			ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

			AutoSize = true;

			DoubleBufferer.SetDoubleBufferAll(this);
			AddMeToSkinningListener();

			CheckedChanged += new EventHandler(OnChangedChecked);
			MouseEnter += new System.EventHandler(this.OnMouseEnterArea);
			MouseLeave += new System.EventHandler(this.OnMouseLeaveArea);
		}

		public string Key {
			get { return m_key; }
			set { m_key = value; }
		}

		/// <summary>
		/// This hides base Enabled instead of overriding it, so a set made through a RadioButton or
		/// Control reference changes state without re-skinning.
		/// </summary>
		public new bool Enabled {
			get { return base.Enabled; }
			set {
				base.Enabled = value;
				SkinnifyMe();
			}
		}

		/// <summary>
		/// The getter reports whether an image is shown, not the stored flag. Setting false clears
		/// Image and blocks later image updates until it is set true.
		/// </summary>
		public bool RadioVisible {
			get { return Image != null; }
			set {
				if (!value) {
					Image = null;
					m_RadioVisible = false;
					return;
				}
				m_RadioVisible = true;
				SkinnifyMe();
			}
		}

		private void OnChangedChecked(object sender, EventArgs args) {
			SkinnifyMe();
		}

		/// <summary>
		/// The hover bitmap is applied even when the button is disabled, because Enabled is not
		/// checked here.
		/// </summary>
		private void OnMouseEnterArea(object sender, EventArgs args) {
			if (!m_RadioVisible) return;

			if (Checked) {
				Image = Aldavo.StdUI.SkinLoading.SkinGetter.GetBitmap("PNG9042");
			} else {
				Image = Aldavo.StdUI.SkinLoading.SkinGetter.GetBitmap("PNG9040");
			}
		}

		private void OnMouseLeaveArea(object sender, EventArgs args) {
			if (!m_RadioVisible) return;
			SkinnifyMe();
		}

		public void SkinnifyMe() {
			if (!m_RadioVisible) return;

			if (Enabled) {
				if (Checked) {
					Image = Aldavo.StdUI.SkinLoading.SkinGetter.GetBitmap("PNG9041");
				} else {
					Image = Aldavo.StdUI.SkinLoading.SkinGetter.GetBitmap("PNG9039");
				}
			} else {
				Image = Aldavo.StdUI.SkinLoading.SkinGetter.GetBitmap("PNG9043");
			}
		}

		public void AddMeToSkinningListener() {
			// Subscribes only if the main form exists when the button is built. Otherwise skin
			// changes never reach it, though its own events still re-skin it.
			if (MainForm.mainForm != null) {
				MainForm.mainForm.SkinningListeners += this.SkinnifyMe;
				SkinnifyMe();
			}
		}

		/// <summary>
		/// Stops skin changes reaching a disposed button.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing && MainForm.mainForm != null) {
				MainForm.mainForm.SkinningListeners -= this.SkinnifyMe;
			}
			base.Dispose(disposing);
		}
	}
}
