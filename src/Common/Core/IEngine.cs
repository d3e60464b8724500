using System.Collections.Generic;
using System.Threading;

namespace Common
{
    /// <summary>
    /// The engine: takes commands on its queue and dispatches their results.
    /// </summary>
    public interface IEngine
    {
        /// <summary>
        /// Numbers the item, stores the number in TicketID, queues it and returns the number.
        /// </summary>
        ulong EnqueueCommand(CommandItem item);

        /// <summary>
        /// Where listeners of the engine's results register.
        /// </summary>
        EngineDispatcher EngineDispatcher { get; }
    }

    /// <summary>
    /// A module the host program gives the engine and the settings.
    /// </summary>
    public interface IEngineModule
    {
        void InitializeModule(IEngine engine, int queueLimit, ISettings settings);
    }

    /// <summary>
    /// The two channels of dispatched items: the engine thread's and the UI's.
    /// </summary>
    public class EngineDispatcher
    {
        private readonly DispatchEvent m_engineEvent = new DispatchEvent();
        private readonly DispatchEvent m_uiEvent = new DispatchEvent();

        /// <summary>
        /// Listeners called on the engine thread.
        /// </summary>
        public DispatchEvent EngineEvent
        {
            get { return m_engineEvent; }
        }

        /// <summary>
        /// Listeners of the UI; they marshal to their own thread.
        /// </summary>
        public DispatchEvent UIEvent
        {
            get { return m_uiEvent; }
        }
    }

    /// <summary>
    /// A list of listeners, each called with every dispatched item.
    /// </summary>
    public class DispatchEvent
    {
        private readonly List<CommandDelegate> m_listeners = new List<CommandDelegate>();

        public void AddListener(CommandDelegate listener)
        {
            lock (m_listeners)
            {
                m_listeners.Add(listener);
            }
        }

        /// <summary>
        /// Number of registered listeners.
        /// </summary>
        public int Count
        {
            get { lock (m_listeners) { return m_listeners.Count; } }
        }

        /// <summary>
        /// Calls every listener; an exception in one is traced and the others still run.
        /// </summary>
        public void Dispatch(CommandItem item, IEngine engine, ISettings settings)
        {
            CommandDelegate[] listeners;
            lock (m_listeners)
            {
                listeners = m_listeners.ToArray();
            }
            foreach (CommandDelegate listener in listeners)
            {
                try
                {
                    listener(item, engine, settings);
                }
                catch (System.Exception ex)
                {
                    devtools.TRACE.LINE("Listener failed on " + item.CommandNumber + ": " + ex);
                }
            }
        }
    }

    /// <summary>
    /// Runs Run() on its own STA thread; Start returns once the runnable has set m_startEvent.
    /// </summary>
    public abstract class AbstractRunnable
    {
        /// <summary>
        /// Set by Run() when it is ready.
        /// </summary>
        protected ManualResetEvent m_startEvent = new ManualResetEvent(false);
        private Thread m_thread;

        protected abstract void Run();

        /// <summary>
        /// Starts the thread and waits until Run() signals m_startEvent or ends.
        /// </summary>
        public void Start()
        {
            m_thread = new Thread(Run);
            m_thread.SetApartmentState(ApartmentState.STA);
            m_thread.Start();
            while (!m_startEvent.WaitOne(100) && m_thread.IsAlive)
            {
            }
        }

        /// <summary>
        /// Waits until Run() has returned.
        /// </summary>
        public void Join()
        {
            m_thread.Join();
        }
    }
}
