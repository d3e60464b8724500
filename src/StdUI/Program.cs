using System.Threading;
using System.Runtime.CompilerServices;
using Common;

[assembly: InternalsVisibleTo("Tests")]

namespace Aldavo.StdUI
{
    /// <summary>
    /// Starts the program: the settings, the engine, and the controller, which runs the main window on its own
    /// STA thread.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// Queue limit handed to the controller (it does not use it).
        /// </summary>
        private const int QueueLimit = 100;

        static void Main()
        {
            Controller controller = new Controller();
            global::Engine.MainEngine engine = Start(new Settings(Folders.GetExecutingFolder()), controller);
            controller.Join();
            engine.Stop();
        }

        /// <summary>
        /// Joins the engine on these settings to the controller and starts both; returns the running engine.
        /// </summary>
        internal static global::Engine.MainEngine Start(ISettings settings, Controller controller)
        {
            global::Engine.MainEngine engine = new global::Engine.MainEngine(settings);
            controller.InitializeModule(engine, QueueLimit, settings);
            controller.Start();

            // The engine's first report goes to the main window through Control.Invoke, which needs the window's
            // handle: the engine starts once the handle exists, unless the controller thread has ended before.
            Thread watcher = new Thread(controller.Join);
            watcher.IsBackground = true;
            watcher.Start();
            while (watcher.IsAlive)
            {
                MainForm mainForm = Singletons.MainFormObj;
                if (mainForm != null && mainForm.IsHandleCreated)
                {
                    engine.Start();
                    break;
                }
                Thread.Sleep(50);
            }
            return engine;
        }
    }
}
