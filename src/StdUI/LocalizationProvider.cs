namespace Aldavo.StdUI
{
    using System;
    using System.Text;
    using System.Resources;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.IO;
    using global::Common;

    /// <summary>
    /// An entity that provides language-specific localized resource strings
    /// according to currently selected user language.
    /// </summary>
    public class LocalizationProvider
    {

        /// <summary>
        /// A delegate you should implement and register to the provider when you
        /// have controls that would like to receive notifications about 
        /// the language changes at the run time.
        /// </summary>
        /// <param name="localizer"></param>
        public delegate void LanguageNotificationCallback(LocalizationProvider localizer);

        /// <summary>
        /// A namespace where resource stream for the given language is stored.
        /// </summary>
        private string m_namespace;

        /// <summary>
        /// A cached value of Resource Manager. It is initialized from within the
        /// Property context. When initialized it points to the resource
        /// stream for the current language.
        /// </summary>
        private ResourceManager m_resourceManager;

        /// <summary>
        /// Current language name.
        /// </summary>
        private string m_language;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="language">Language name, e.g. "de-DE"</param>
        public LocalizationProvider(string language)
        {
            // The resource base name is the fixed prefix plus the language, e.g. "de-DE" gives
            // "Aldavo.StdUI.Language.Download.de-DE".
            m_namespace = "Aldavo.StdUI.Language.Download." + language;
            m_language = language;
        }


        /// <summary>
        /// This property holds all registered callback methods that would
        /// like to receive notifications if the language is changed at the
        /// runtime.
        /// </summary>
        private LanguageNotificationCallback m_languageCallbacks;

        /// <summary>
        /// To Register any listeners to the language change events
        /// </summary>
        public event LanguageNotificationCallback LanguageEvents
        {
            // Synchronized locks on this instance so concurrent subscribe and unsubscribe do not
            // lose delegates.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                m_languageCallbacks += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                m_languageCallbacks -= value;
            }
        }

        /// <summary>
        /// A cached property instance. The getter method initializes the
        /// instance if the instance has not been intialized.
        /// </summary>
        private ResourceManager RM
        {
            get
            {
                try
                {
                    // The manager is built from m_language, again after each change of the
                    // namespace.
                    if (m_resourceManager == null)
                    {

                        // Only these two languages are embedded in the executing assembly; every
                        // other language needs a satellite dll on disk.
                        if (("en-UK" == m_language) || ("zh-CH" == m_language))
                        {
                            m_resourceManager =
                                new ResourceManager(m_namespace, Assembly.GetExecutingAssembly());
                        }
                        else
                        {
                            // For language "de-DE" this is <executing
                            // folder>\de-DE\StdUi.resources.dll.
                            string fname = Folders.GetExecutingFolder() + Path.DirectorySeparatorChar
                                + m_language + Path.DirectorySeparatorChar + "StdUi.resources.dll";
                            // LoadFrom throws if the file is missing, which the catch below turns
                            // into a null return.
                            Assembly lang = System.Reflection.Assembly.LoadFrom(fname);

                            m_resourceManager =
                                new ResourceManager(m_namespace, lang);
                        }

                    }

                    return m_resourceManager;
                }
                catch
                {
                    // A null return makes GetString hit a NullReferenceException, which GetString
                    // turns into an empty string.
                    return null; // We do want to loose all errors here.
                }
            }
        }

        /// <summary>
        /// Provides information for the current language.
        /// On set method notifies all listeners about the
        /// change of the language.
        /// </summary>
        public string LanguageNamespace
        {
            get
            {
                return m_namespace;
            }
            set
            {
                // Listeners are told after the new namespace, its language (the last part) and
                // a cleared manager are stored, so they read the new language's strings.
                m_namespace = value;
                m_language = value.Substring(value.LastIndexOf('.') + 1);
                m_resourceManager = null;

                try
                {
                    // A listener that throws stops the remaining ones in the invocation list; the
                    // exception is only traced.
                    if (m_languageCallbacks != null)
                    {
                        m_languageCallbacks(this);
                    }
                }
                catch (Exception e)
                {
                    devtools.TRACE.LINE(e.ToString());
                }
            }
        }

        /// <summary>
        /// Gets a string from the current language namespace
        /// </summary>
        /// <param name="name">Resource string name</param>
        /// <returns>Language specific resource string</returns>
        public string GetString(string name)
        {
            string ret = null;
            try
            {
                // ResourceManager.GetString returns null for an unknown name, so callers get null
                // for missing keys but empty for load failures.
                ret = RM.GetString(name);
            }
            catch (Exception)
            {
                ret = string.Empty;
            }

            return ret;
        }
    }
}
