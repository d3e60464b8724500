/*
 * Holds the controller, engine, settings, main form and localization provider in static fields, so
 * any code in the assembly can reach them without passing them around. InitSingletons must run
 * first, or the getters return null. SetMainForm can later replace the form on its own.
 */
using System.Windows.Forms;
using Common;

namespace Aldavo.StdUI
{
    sealed class Singletons
    {
        /// <summary>
        /// Singleton Class. To access the following objects without passing objects in around. 
        /// - Controller         [controller]
        /// - Engine             [engine]
        /// - Settings           [settings]
        /// - MainForm           [mainform]
        /// - Language Provider  [langprovider]
        /// </summary>

        private Singletons() { }

        /// <summary>
        /// Overwrites all five fields, so a second call replaces every stored object.
        /// </summary>
        public static void InitSingletons(Controller controller, IEngine engine, ISettings settings, MainForm mainform, LocalizationProvider langprovider)
        {
            m_controller  = controller;
            m_engine      = engine;
            m_settings    = settings;
            m_mainform    = mainform;
            m_locprovider = langprovider;
        }

        /// <summary>
        /// Changes only the main form and leaves the other four objects as InitSingletons set them.
        /// </summary>
        public static void SetMainForm(MainForm mainform)
        {
            m_mainform = mainform;
        }

        public static LocalizationProvider LangObj
        {
            get { return m_locprovider; }
        }

        public static Controller ControllerObj
        {
            get { return m_controller; }
        }

        public static IEngine EngineObj
        {
            get { return m_engine; }
        }

        public static ISettings SettingsObj
        {
            get { return m_settings; }
        }

        public static MainForm MainFormObj
        {
            get { return m_mainform; }
        }

        private static Controller          m_controller;
        private static IEngine             m_engine;
        private static ISettings           m_settings;
        private static MainForm            m_mainform;
        private static LocalizationProvider m_locprovider;
    }
}
