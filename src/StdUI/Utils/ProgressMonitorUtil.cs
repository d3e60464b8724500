using Common;
using Aldavo.Common.DataTypes;
using Aldavo.Common.Queueing;
using System;
using System.Windows.Forms;

namespace Aldavo.StdUI.Utils
{
    /// <summary>
    /// Helpers that move download monitor callbacks onto the UI thread of a host control and send
    /// completion notices to the engine.
    /// </summary>
    internal class ProgressMonitorUtil
    {
        /// <summary>
        /// Fills in the notification message that the completion handler creates; it receives the
        /// sender, status and file name unchanged.
        /// </summary>
        public delegate void ComposeDownloadCompletedNotifyMessage(NotificationMessage msg, object sender, uint status, string fileName);
        /// <summary>
        /// This method is used to let the caller compose additional CommandItem to be sent to Engine
        /// The caller may get customized CommandItem and CommandItem object according to status and fileName
        /// </summary>
        /// <param name="cmdItem"></param>
        /// <param name="ctrl"></param>
        /// <param name="sender"></param>
        /// <param name="status"></param>
        /// <param name="fileName"></param>
        public delegate void ComposeCustomActionOnDownloadComplete(out CommandItem cmdItem, Control ctrl, object sender, uint status, string fileName);

        /// <summary>
        /// Check if it is a Invoke issue that triggers the ProgressChangedCallback
        /// </summary>
        /// <param name="ctrl">host Control</param>
        /// <param name="method">event method</param>
        /// <param name="sender">sender of event</param>
        /// <param name="progressPercentage">percentage</param>
        /// <param name="additionalData">addtional data</param>
        /// <returns>true if a Invoke call is done current thread, otherwise return false;</returns>
        public static bool CheckInvokeRequiredOnProgressChangedCallback(Control ctrl, ProgressChangedHandler method,
                                                     object sender, int progressPercentage, object additionalData)
        {
            // A null control means no marshalling is done, so the caller handles the event on
            // whatever thread raised it.
            if (ctrl != null && ctrl.InvokeRequired)
            {
                try
                {
                    // Invoke blocks until the handler has run on the UI thread. An exception from
                    // the handler or a disposed control is swallowed here.
                    ctrl.Invoke(method, new object[] { sender, progressPercentage, additionalData });
                }
                catch (Exception)
                {
                }
                // True tells the caller the handler already ran or was attempted on the UI thread,
                // so it must return without handling the event again.
                return true;
            }
            return false;
        }

        /// <summary>
        /// Check if it is a Invoke issue that triggers the ProcessCompletedCallback
        /// </summary>
        /// <param name="ctrl">host Control</param>
        /// <param name="method">event method</param>
        /// <param name="sender">>sender of event</param>
        /// <param name="status">status of download</param>
        /// <param name="fileName">dowloaded file name</param>
        /// <returns>true if a Invoke call is done current thread, otherwise return false;</returns>
        public static bool CheckInvokeRequiredOnMonitorProcessCompletedCallback(Control ctrl, ProgressCompletedHandler method,
                                                     object sender, uint status, string fileName)
        {
            // The same rule as the progress check: with no control, or when already on the UI
            // thread, the caller does the work itself.
            if (ctrl != null && ctrl.InvokeRequired)
            {
                try
                {
                    // Invoke waits for the UI handler, so the listener is removed only after that
                    // handler has finished or thrown.
                    ctrl.Invoke(method, new object[] { sender, status, fileName });
                }
                catch (Exception)
                {
                }
                finally
                {
                    // The sender must be an IProgressMonitor, or this cast throws from the finally
                    // block.
                    IProgressMonitor monitor = (IProgressMonitor)sender;
                    // Listener removal happens only on the marshalled path. A completion raised on
                    // the UI thread leaves the listener registered.
                    monitor.RemoveProgressCompletedListener(method.Invoke);
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// Generalized method to handle MonitorProcessCompleted Callback
        /// </summary>
        /// <param name="ctrl">host Control</param>
        /// <param name="composeMessageMethod">The NotificationMessage composition method, is not suppose to be null</param>
        /// <param name="composeCustomAction">The additional CommandItem composition method, can be null</param>
        /// <param name="sender">sender of event</param>
        /// <param name="status">status of download</param>
        /// <param name="fileName">dowloaded file name</param>
        public static void HandleOnMonitorProcessCompletedCallback(Control ctrl, ComposeDownloadCompletedNotifyMessage composeMessageMethod, 
                                                                   ComposeCustomActionOnDownloadComplete composeCustomAction,
                                                                   object sender, uint status, string fileName)
        {
            // compose notification message
            NotificationMessage msg = new NotificationMessage();
            // The message is filled before the command item exists. The custom action runs
            // afterwards and sees the composed message only through its own arguments.
            composeMessageMethod(msg, sender, status, fileName);
            // create command item
            CommandItem notifyCmd = new CommandItem(ECommandNumber.SHOW_NOTIFICATION_MSG);
            // The notification command carries the message, and the message carries the optional
            // extra command, so the engine gets both in one enqueue.
            notifyCmd.Object = msg;

            // create additional command item than can be supplied by the caller: e.g. update local state
            CommandItem cmdItem = null;
            // With no custom action, cmdItem stays null and the message carries no follow-up
            // command.
            if(composeCustomAction != null)
                composeCustomAction(out cmdItem, ctrl, sender, status, fileName);
            // add additoinalCommand to notifyMessage
            msg.CommandItem = cmdItem;

            // send to Engine
            Singletons.EngineObj.EnqueueCommand(notifyCmd);
        }
    }
}
