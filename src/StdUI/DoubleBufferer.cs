using System;
using System.Windows.Forms;
using System.Reflection;


namespace Aldavo.StdUI
{
    public class DoubleBufferer
    {
        /// <summary>
        /// The walk is depth-first over child controls only; the root control passed in is not
        /// changed itself.
        /// </summary>
        public static void SetDoubleBufferAll(Control control)
        {
            foreach (Control cont in control.Controls)
            {
                SetDoubleBuffer(cont);
                SetDoubleBufferAll(cont);
            }
        }

        /// <summary>
        /// Only the listed control types are changed; anything else is left as it is.
        /// </summary>
        public static void SetDoubleBuffer(Control control)
        {
            //control is not of our concern
            if (
                control is Panel
                || control is Button
                || control is TabControl
                || control is TabPage
                || control is PictureBox
                || control is TableLayoutPanel
                || control is FlowLayoutPanel
                || control is UserControl
                || control is Label
                || control is WebBrowser)
            { }
            else
            {
                return;
            }
            // SetStyle is protected on Control, so it is reached through reflection to set styles
            // on controls this code does not derive from.
            MethodInfo setStyleMethod = typeof(Control).GetMethod("SetStyle", BindingFlags.Instance | BindingFlags.NonPublic);
            // UserPaint together with AllPaintingInWmPaint and DoubleBuffer makes the control
            // paint off-screen, and ResizeRedraw repaints it on every resize. Tab controls and
            // browsers are drawn by the system, which UserPaint would stop, so they do without it.
            ControlStyles userPaint = (control is TabControl || control is WebBrowser) ? 0 : ControlStyles.UserPaint;
            setStyleMethod.Invoke(control, new object[] {userPaint |
                                              ControlStyles.ResizeRedraw |
                                              ControlStyles.AllPaintingInWmPaint |
                                              ControlStyles.DoubleBuffer, true
                                            });
        }
    }
}
