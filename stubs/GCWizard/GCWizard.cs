// Stand-in for the connection wizard (GCWizard.exe beside the program), which guides the user through plugging
// in a phone and installing its connection software. The main window starts it to add a phone, from the
// get-connected button and when no phone is known. This stand-in is a plain window that says what it stands
// for and closes: phones of the phone stand-in are plugged in by editing their phone.xml (see README.md).
using System;
using System.Drawing;
using System.Windows.Forms;

namespace GCWizard
{
    /// <summary>
    /// The wizard's window: a text and a Close button.
    /// </summary>
    public class WizardForm : Form
    {
        [STAThread]
        public static void Main()
        {
            Application.Run(new WizardForm());
        }

        /// <summary>
        /// The window with its text and button.
        /// </summary>
        public WizardForm()
        {
            Text = "Get connected";
            ClientSize = new Size(360, 130);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            Label text = new Label();
            text.Text = "Connection wizard stand-in. The real wizard would guide you through connecting a phone. "
                + "To plug in a phone of the phone stand-in, set connected=\"yes\" in its phone.xml.";
            text.SetBounds(12, 12, 336, 70);
            Button close = new Button();
            close.Text = "Close";
            close.SetBounds(268, 92, 80, 26);
            close.Click += delegate { Close(); };
            Controls.Add(text);
            Controls.Add(close);
            AcceptButton = close;
            CancelButton = close;
        }
    }
}
