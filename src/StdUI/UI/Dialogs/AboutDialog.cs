/*
 * Builds the about dialog: after the designer creates the controls, it fills in localized texts,
 * the running version and the main form's title, icon and skin background. Each step is skipped
 * when its shared object is null. It dims the main window when constructed and undims it when the
 * form closes.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Aldavo.StdUI.Utils;

namespace Aldavo.StdUI.UI.Dialogs
{
    /// <summary>
    /// ALDAVO-STD-UI 2.0 About Dialog.
    /// </summary>
    public partial class AboutDialog : Form
    {
        #region Constructors
        /// <summary>
        /// AboutDialog constructor.
        /// </summary>
         
        public AboutDialog()
        {
            // Must run first, because the labels and button set below are created here.
            InitializeComponent();
            // Setting the loaded language to gui parts. Done here to avoid problems in
            // designer.
            if (Singletons.LangObj != null)
            {
                myVersionHeaderLabel.Text = Singletons.LangObj.GetString("About.Version");
                myCopyrightLabel.Text = Singletons.LangObj.GetString("About.Copyright");
                myCloseButton.Text = Singletons.LangObj.GetString("Global.Button.Ok");
            }
            if (Singletons.SettingsObj != null)
            {
                // Replaces the designer placeholder text with the running version.
                this.myVersionLabel.Text = Singletons.SettingsObj.RunningVersion.ToString(4);
            }

            if (Singletons.MainFormObj != null)
            {
                myHeaderLabel.Text = Singletons.MainFormObj.Text;
                this.Icon = Singletons.MainFormObj.Icon;
                this.Text = Singletons.MainFormObj.Text;
                this.BackgroundImage = Aldavo.StdUI.SkinLoading.SkinGetter.GetColorSlide("COLOR4002", "COLOR4003", true);
                this.BackgroundImageLayout = ImageLayout.Stretch;
            }

            // Paired with OnClose, which reverses this dimming when the dialog closes.
            MainForm.mainForm.DimUI(true);

        } // Constructor

        /// <summary>
        /// Wired to FormClosed in InitializeComponent.
        /// </summary>
        private void OnClose(object sender, FormClosedEventArgs e)
        {
            MainForm.mainForm.DimUI(false);
        }

        #endregion // Constructors

    } // Class
} // Namespace
