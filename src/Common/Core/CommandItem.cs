using Aldavo.Common;
using Aldavo.Common.Queueing;

namespace Common
{
    /// <summary>
    /// Listener of the engine's dispatched items.
    /// </summary>
    public delegate void CommandDelegate(CommandItem item, IEngine engine, ISettings settings);

    /// <summary>
    /// One unit of work on the engine queue: the request going in and, in the same item, the reply coming back.
    /// </summary>
    public class CommandItem
    {
        /// <summary>
        /// Raised on the item that was enqueued, after the engine has dispatched its result.
        /// </summary>
        public delegate void CommandExecutedEventHandler(CommandItem sender, object data);

        #region Members
        private ECommandNumber m_commandNumber;
        private object m_object;
        private object m_object2;
        private AldavoError m_errorCode;
        private string m_errorMsg;
        private ulong m_ticketID;
        private bool m_processed;
        #endregion

        /// <summary>
        /// Raised once the command has been handled and dispatched.
        /// </summary>
        public event CommandExecutedEventHandler CommandExecutedEvent;

        public CommandItem()
        {
        }

        public CommandItem(ECommandNumber number)
        {
            m_commandNumber = number;
        }

        #region Properties
        /// <summary>
        /// What the command asks for, or what the engine reports.
        /// </summary>
        public ECommandNumber CommandNumber
        {
            get { return m_commandNumber; }
            set { m_commandNumber = value; }
        }

        /// <summary>
        /// The request's argument; the engine replaces it with the result.
        /// </summary>
        public object Object
        {
            get { return m_object; }
            set { m_object = value; }
        }

        /// <summary>
        /// A second argument; comes back unchanged unless the reply defines it.
        /// </summary>
        public object Object2
        {
            get { return m_object2; }
            set { m_object2 = value; }
        }

        /// <summary>
        /// The result code of the command; 0 on success.
        /// </summary>
        public AldavoError ErrorCode
        {
            get { return m_errorCode; }
            set { m_errorCode = value; }
        }

        /// <summary>
        /// A text for the error, where the handler has one.
        /// </summary>
        public string ErrorMsg
        {
            get { return m_errorMsg; }
            set { m_errorMsg = value; }
        }

        /// <summary>
        /// The ticket the engine gave the item when it was enqueued.
        /// </summary>
        public ulong TicketID
        {
            get { return m_ticketID; }
            set { m_ticketID = value; }
        }

        /// <summary>
        /// True once the command's work is done; false while it goes on (a running download).
        /// </summary>
        public bool Processed
        {
            get { return m_processed; }
            set { m_processed = value; }
        }
        #endregion

        /// <summary>
        /// True for an item the engine reports on its own: it is dispatched, not handled.
        /// </summary>
        internal bool Reported;

        /// <summary>
        /// Raises CommandExecutedEvent.
        /// </summary>
        internal void FireCommandExecuted()
        {
            CommandExecutedEventHandler handler = CommandExecutedEvent;
            if (handler != null)
            {
                handler(this, m_object);
            }
        }
    }
}
