using System;
using System.Windows.Forms;

using Common;
using Aldavo.Common.DataTypes;
using Aldavo.Common.Queueing;
using Aldavo.StdUI.UI.GenericControls;

namespace Aldavo.StdUI.UI.Dialogs
{
    /// <summary>
    /// Asks a new name for the active phone. On OK with a changed name it queues
    /// DeviceNameChanged (Object = the phone, Object2 = the new name); the engine renames the
    /// phone and echoes the item, and PhoneHandler then reloads the phone list.
    /// </summary>
    public class RenameDeviceDialog : InputDialog
    {
        #region Variables

        private IDevice m_device;

        #endregion // Variables

        #region Constructor

        /// <summary>
        /// Builds the dialog for Controller.ActiveDevice, which must be set, with its current
        /// name in the edit box.
        /// </summary>
        public RenameDeviceDialog()
            : base(MainForm.mainForm, Singletons.LangObj.GetString("Dialog.RenameDevice.Text"), Singletons.ControllerObj.ActiveDevice.FriendlyName)
        {
            m_device = Singletons.ControllerObj.ActiveDevice;
        }

        #endregion // Constructor

        #region Event handlers

        /// <summary>
        /// Sends the rename when the dialog closes with OK and the name has changed.
        /// </summary>
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            base.OnFormClosed(e);
            if (DialogResult == DialogResult.OK && EditText != m_device.FriendlyName)
            {
                CommandItem item = new CommandItem(ECommandNumber.DeviceNameChanged);
                item.Object = m_device;
                item.Object2 = EditText;
                Singletons.EngineObj.EnqueueCommand(item);
            }
        }

        #endregion // Event handlers
    }
}
