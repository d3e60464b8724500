using System;
using System.Collections.Generic;
using System.Threading;
using Aldavo.Common;
using Aldavo.Common.Queueing;
using Common;

namespace Engine
{
    /// <summary>
    /// Handles one command: puts its result into the item (Object, Object2, ErrorCode, Processed).
    /// </summary>
    public delegate void CommandHandler(CommandItem item);

    /// <summary>
    /// The engine: one queue worked by one thread. Each item is handled where its data lives (the services
    /// register their commands), then dispatched on EngineEvent, then UIEvent, then its CommandExecutedEvent.
    /// </summary>
    public class MainEngine : IEngine
    {
        #region Members
        private readonly EngineDispatcher m_dispatcher = new EngineDispatcher();
        private readonly Dictionary<ECommandNumber, CommandHandler> m_handlers = new Dictionary<ECommandNumber, CommandHandler>();
        private readonly Queue<CommandItem> m_queue = new Queue<CommandItem>();
        private readonly ISettings m_settings;
        private ulong m_lastTicket;
        private Thread m_thread;
        private bool m_stopped;
        private Aldavo.Common.DataTypes.IDevice m_activeDevice;
        private readonly PhoneService m_phones;
        #endregion

        /// <summary>
        /// The engine on these settings, with its services.
        /// </summary>
        public MainEngine(ISettings settings)
        {
            m_settings = settings;
            Handle(ECommandNumber.CMD_INIT_DEFAULT_SETTINGS, OnInitDefaultSettings);
            Handle(ECommandNumber.ExecWriteSettings, delegate(CommandItem item) { m_settings.Save(); });
            Handle(ECommandNumber.CMD_MAIN_SHUTDOWN, OnShutdown);
            Handle(ECommandNumber.ForceKill, delegate(CommandItem item) { EnqueueCommand(new CommandItem(ECommandNumber.CMD_MAIN_SHUTDOWN)); });
            // The services: each registers the commands whose data it holds.
            m_phones = new PhoneService(this);
            new ServerService(this);
            new DownloadService(this);
            new PurchaseService(this);
            new HistoryService(this);
            new FavoritesService(this);
            new NotificationService(this);
        }

        #region IEngine
        public EngineDispatcher EngineDispatcher
        {
            get { return m_dispatcher; }
        }

        public ulong EnqueueCommand(CommandItem item)
        {
            lock (m_queue)
            {
                item.TicketID = ++m_lastTicket;
                m_queue.Enqueue(item);
                Monitor.Pulse(m_queue);
                return item.TicketID;
            }
        }
        #endregion

        /// <summary>
        /// The settings the engine works with.
        /// </summary>
        public ISettings Settings
        {
            get { return m_settings; }
        }

        /// <summary>
        /// The phone service; the CMD_DOWNLOAD handler hands phone copies to its Transfer.
        /// </summary>
        public PhoneService Phones
        {
            get { return m_phones; }
        }

        /// <summary>
        /// The phone the user works with; set by the phone service, null while there is none.
        /// </summary>
        public Aldavo.Common.DataTypes.IDevice ActiveDevice
        {
            get { return m_activeDevice; }
            set { m_activeDevice = value; }
        }

        /// <summary>
        /// Registers the handler of a command; a later registration of the same number replaces it.
        /// </summary>
        public void Handle(ECommandNumber number, CommandHandler handler)
        {
            m_handlers[number] = handler;
        }

        /// <summary>
        /// Queues an item the engine reports on its own: it is dispatched, not handled.
        /// </summary>
        public void Report(CommandItem item)
        {
            item.Reported = true;
            item.Processed = true;
            EnqueueCommand(item);
        }

        /// <summary>
        /// Starts the queue thread and reports CMD_INIT_ENGINE. Call it once the listeners are registered.
        /// </summary>
        public void Start()
        {
            Report(new CommandItem(ECommandNumber.CMD_INIT_ENGINE));
            m_thread = new Thread(Work);
            m_thread.IsBackground = true;
            m_thread.Name = "Engine";
            m_thread.Start();
        }

        /// <summary>
        /// Stops the queue thread after the item it is working on, and the phone poll.
        /// </summary>
        public void Stop()
        {
            m_phones.Stop();
            lock (m_queue)
            {
                m_stopped = true;
                Monitor.Pulse(m_queue);
            }
        }

        private void Work()
        {
            while (true)
            {
                CommandItem item;
                lock (m_queue)
                {
                    while (m_queue.Count == 0 && !m_stopped)
                    {
                        Monitor.Wait(m_queue);
                    }
                    if (m_stopped)
                    {
                        return;
                    }
                    item = m_queue.Dequeue();
                }
                Execute(item);
            }
        }

        /// <summary>
        /// Handles one item and dispatches its result.
        /// </summary>
        private void Execute(CommandItem item)
        {
            CommandHandler handler;
            if (!item.Reported && m_handlers.TryGetValue(item.CommandNumber, out handler))
            {
                item.Processed = true;
                try
                {
                    handler(item);
                }
                catch (Exception ex)
                {
                    devtools.TRACE.LINE("Command " + item.CommandNumber + " failed: " + ex);
                    item.ErrorCode = AldavoError.GENERAL_ERROR;
                    item.ErrorMsg = ex.Message;
                    item.Processed = true;
                }
            }
            else
            {
                item.Processed = true;
            }
            Dispatch(item);
        }

        /// <summary>
        /// Dispatches the item on EngineEvent, then UIEvent, then raises its CommandExecutedEvent.
        /// </summary>
        private void Dispatch(CommandItem item)
        {
            m_dispatcher.EngineEvent.Dispatch(item, this, m_settings);
            m_dispatcher.UIEvent.Dispatch(item, this, m_settings);
            try
            {
                item.FireCommandExecuted();
            }
            catch (Exception ex)
            {
                devtools.TRACE.LINE("CommandExecutedEvent failed on " + item.CommandNumber + ": " + ex);
            }
        }

        #region Settings commands
        private void OnInitDefaultSettings(CommandItem item)
        {
            m_settings.FirstTimeDisclaimer = false;
            m_settings.Save();
        }

        /// <summary>
        /// The program closes: SCApplicationClosing goes to the listeners before the reply, on which the UI
        /// closes its window. ForceKill (after an update installer has been started) closes it the same way.
        /// </summary>
        private void OnShutdown(CommandItem item)
        {
            CommandItem closing = new CommandItem(ECommandNumber.SCApplicationClosing);
            closing.Reported = true;
            closing.Processed = true;
            Dispatch(closing);
        }
        #endregion
    }
}
