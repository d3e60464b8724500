/*
 * Runs the UI side of the program on its own thread. Run calls Init, which builds the main form
 * and the handlers behind its windows and hooks the engine's UI and engine events, then runs the
 * WinForms message loop until the form closes. Command items handled in OnUIEventInCurrentThread
 * drive startup: engine init leads to configuration, then device detection; a successful login
 * check leads to catalog browses and a theme download. Each step's ticket ID is stored with
 * MakeTicketKnown and later consumed with IsTicketKnown, so results that were not requested here
 * are dropped. Finished downloads are either copied to the phone or opened on the PC, and failed
 * ones can be retried. InitializeModule must store the engine and settings before the thread
 * reaches Init.
 */
#region Using directives
using Common;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Collections;
using System.IO;
using System.Runtime.InteropServices;
using System.Web;
using System.Windows.Forms;
using System.Threading;
using System.Collections.Generic;
using Aldavo.Common.Queueing;
using Aldavo.StdUI.UI.GenericControls;
#endregion

namespace Aldavo.StdUI
{
    /// <summary>
    /// Controller - in this class all MainForm object command processing
	///              and flow controlling logic is contained
	///              based on the event that is received from engine
    /// </summary>
	public class Controller : AbstractRunnable, IEngineModule
    {
        /// <summary>
        /// Raised from OnUIEventInCurrentThread for each command item that gets past the
        /// communication-error check, before the command-specific switch runs.
        /// </summary>
        public delegate void CommandDispatchHandler(CommandItem cmdItem);
        public event CommandDispatchHandler UICommandReceivedEvent;
        /// <summary>
        /// Raised only for successful, unprocessed CMD_DOWNLOAD results: once per transfer unit
        /// when the item carries a list, otherwise once with the item object cast to
        /// IProgressMonitor.
        /// </summary>
        public delegate void DownloadProgressHandler(IProgressMonitor download);
        public event DownloadProgressHandler DownloadEvent;

        /// <summary>
        /// Notified at the end of OnUIEventInCurrentThread for every UI event that is not returned
        /// early from the switch.
        /// </summary>
        ArrayList m_UIThreadListeners;
        /// <summary>
        /// Notified by OnEngineEvent, which Init registers on the engine dispatcher's EngineEvent.
        /// </summary>
        ArrayList m_EngineThreadListeners;
        MainForm m_mainForm;
        IEngine m_engine;
        ISettings m_settings;
        IconManager m_iconManager;
        // CatalogHandler - contains the catalog tree, list view and user's tickets behind the catalogs views
        BrowsingHandler m_CatalogHandler;
        PurchaseHandler m_PurchaseHandler;
        // DownloadsHandler - contains the my downloads tree, list view and user's tickets behind the my downloads views
        MyDownloadsHandler m_MyDownloadsHandler;
        PhoneHandler m_PhoneHandler;
        ManualsHandler m_ManualsHandler;

        /// <summary>
        /// General set of outstanding ticket IDs, held as boxed ulong values. ArrayList.Contains
        /// and Remove compare them by value, and duplicates are allowed, so Remove takes out only
        /// one copy.
        /// </summary>
        ArrayList m_tickets;
        /// <summary>
        /// One ArrayList of ticket IDs per ETicketTarget value, indexed by the enum's integer
        /// value. Any target cast to int must therefore be below the number of enum values counted
        /// in the constructor.
        /// </summary>
        ArrayList m_ticketTargets;
        /// <summary>
        /// Extra data stored per ticket: a transparency flag for catalog browses made at login, or
        /// the CatalogNode for browses made through CreateBrowserRequest.
        /// </summary>
        Dictionary<ulong, Object> m_ticketInfos;

        /// <summary>
        /// Tickets from CreateBrowserRequest that have no CMD_CATALOG_BROWSE result yet;
        /// PendingCatalogRequests reports whether any remain.
        /// </summary>
        ArrayList m_catalogrequests;

		/// <summary>
		/// Only allocates the collections; engine and settings arrive later through
		/// InitializeModule, and handlers and the form are built in Init.
		/// </summary>
		public Controller()
		{
            m_tickets = new ArrayList();
            m_UIThreadListeners = new ArrayList();
            m_EngineThreadListeners = new ArrayList();
            m_ticketTargets = new ArrayList();
            m_ticketInfos = new Dictionary<ulong, Object>();
            m_catalogrequests = new ArrayList();
            // Create and initialize a list for each target
            int cntTargets = Enum.GetValues(typeof(ETicketTarget)).Length;
            // Builds one list per enum value. If ETicketTarget had five values, lists 0 to 4 would
            // exist, matching the (int)target casts used by the ticket methods.
            for (int idx = 0; idx < cntTargets; ++idx)
            {
                m_ticketTargets.Add(new ArrayList());
            }
		}

        /// <summary>
        /// The null check covers the case where no handler has subscribed yet.
        /// </summary>
        public void FireUICommandReceivedEvent(CommandItem cmdItem)
        {
            if (UICommandReceivedEvent != null)
            {
                UICommandReceivedEvent(cmdItem);
            }
        }

		#region AbstractRunnable Class Implementation - Separate Thread For Controller

		/// <summary>
		/// Thread entry. Application.Run blocks until the main form closes. Any exception from Init
		/// or the message loop is traced and shown in a message box.
		/// </summary>
		protected override void Run()
        {
            // Stays false if Init throws, so the shutdown dialog, which needs
            // Singletons.MainFormObj, is shown only after Init has returned true.
            Boolean useDetailedExceptionHandling = false;

            try
            {
                // Initialize controller and mainform object parameters and handlers.
                useDetailedExceptionHandling = Init();

                // Run the UI message loop.
                Application.Run(m_mainForm);
            }
            catch (System.Exception ex)
            {
                devtools.TRACE.LINE("CONTROLLER CATCH: " + ex.ToString());
                MessageBox.Show(ex.ToString(), "Program crashed", MessageBoxButtons.OK, MessageBoxIcon.Error);
                if (useDetailedExceptionHandling)
                {
                    // ForceKill is set before EndApplication so that the form is forced closed
                    // when the shutdown command comes back.
                    BaseDialog.ShowErrorDialog(Singletons.MainFormObj, "Nokia Download!", "HomePanel.Offline.ShuttingDown");
                    // Close the sytem
                    Singletons.MainFormObj.ForceKill = true;
                    EndApplication();
                }
            }
        }

        /// <summary>
        /// The order matters. The skin loader needs the engine and settings from InitializeModule.
        /// The singletons must exist before MainForm is built, and the handlers read their windows
        /// through Singletons.MainFormObj, so they come after the form. The default theme is loaded
        /// here for both arguments; a model-specific theme may replace parts of it later.
        /// </summary>
        private bool Init()
        {
            // Initialize the Skin Loader
            SkinLoader.Initialize(m_engine, m_settings);
            // This loads the default theme
            // Later, the Controller will re-trigger the loading for the particular phone model's theme
            // That will potentially override some parts of the default theme
            SkinLoader.LoadSkin(m_settings.DefaultTheme, m_settings.DefaultTheme);

            // Initialize global variables for StdUI
            Singletons.InitSingletons(this, m_engine, m_settings, null /*LangObj*/, new LocalizationProvider(m_settings.Language));

            // The icon manager is created after the form, so IconManager returns null until Init
            // has reached this point.
            m_mainForm = new MainForm(this);
            m_iconManager = new IconManager();

            // The catalog handler gets the browse, catalog and details windows, plus the two
            // ticket targets whose results it owns.
            m_CatalogHandler = new BrowsingHandler(Singletons.MainFormObj.BrowseWindow, Singletons.MainFormObj.CatalogWindow,
                Singletons.MainFormObj.DetailsWindowCatalogs, ETicketTarget.BrowseWindow, ETicketTarget.CatalogWindow);
            m_PhoneHandler = new PhoneHandler();
            m_MyDownloadsHandler = new MyDownloadsHandler(Singletons.MainFormObj.myDownloadsWindow.DownloadTabs, m_PhoneHandler);
            m_PurchaseHandler = new PurchaseHandler(Singletons.MainFormObj.PurchaseForm, m_CatalogHandler);
            m_ManualsHandler = new ManualsHandler();

            // Set after construction because the purchase handler needs the catalog handler in its
            // constructor, and each refers to the other.
            m_CatalogHandler.SetPurchaseHandler(m_PurchaseHandler);

            // UI events go to the main form, and engine events go to OnEngineEvent, which forwards
            // them to the engine-thread listeners.
            m_engine.EngineDispatcher.UIEvent.AddListener(new CommandDelegate(m_mainForm.OnUIEvent));

            m_engine.EngineDispatcher.EngineEvent.AddListener(new CommandDelegate(OnEngineEvent));

            // for engine settings handling
            m_settings.AddListener(new SettingsChanged(OnSettingsChanged));

            // Signalled only once handlers and listeners are wired, just before the busy message
            // is shown.
            m_startEvent.Set();
            m_mainForm.ShowBusyHomeAndCatalogs(Singletons.LangObj.GetString(
                "HomePanel.Offline.Initializing"), true);

            // The true result tells Run that Init completed, so its catch block may use the form
            // for the shutdown dialog.
            return true;
        }

        /// <summary>
        /// Only stores the references; queueLimit is not kept. It must run before Run starts, since
        /// Init dereferences both fields.
        /// </summary>
        public void InitializeModule (IEngine engine, int queueLimit, ISettings settings)
        {
            m_engine = engine;
            m_settings = settings;
        }
		
        public IconManager IconManager
        {
            get { return m_iconManager; }
            set {}
        }

        public IEngine Engine
        {
            get { return m_engine; }
        }

        /// <summary>
        /// Reads Singletons.SettingsObj rather than m_settings, so it is valid only after Init has
        /// called InitSingletons.
        /// </summary>
        public ISettings Settings
        {
            get { return Singletons.SettingsObj; }
        }

        public Aldavo.Common.DataTypes.IDevice ActiveDevice
        {
            get { return m_PhoneHandler.ActiveDevice; }
        }

        public PhoneHandler PhoneHandler
        {
            get { return m_PhoneHandler; }
        }
        public MyDownloadsHandler DownloadsHandler
        {
            get
            {
                return m_MyDownloadsHandler;
            }
        }

        #region Subscribtion

        /// <summary>
        /// Listeners are called in the order added. A listener added twice is called twice.
        /// </summary>
        public void AddListenerUIThread(IControllerHandler listener)
        {
            m_UIThreadListeners.Add(listener);
        }

        public void AddListenerEngineThread(IControllerHandler listener)
        {
            m_EngineThreadListeners.Add(listener);
        }  

        #endregion

        #region Event Procesing

        /// <summary>
        /// Handles one command item on the UI thread. A communication error may stop processing
        /// early. Otherwise the command event fires, the startup chain advances by command number,
        /// and every UI-thread listener gets the item. Cases that return early skip the listeners,
        /// and so does a declined disclaimer.
        /// </summary>
        public void OnUIEventInCurrentThread(CommandItem item, IEngine engine, ISettings settings)
        {
            try
            {
                // Check for communications and licensing errors 
                // In the MainForm class task error checker can't handle the situation correctly without catch itself in engine event handler
                if ((((Aldavo.Common.AldavoError)item.ErrorCode) == Aldavo.Common.AldavoError.COMMUNICATION_ERROR))
                {
                    devtools.TRACE.LINE("ENGINE EXCEPTION ERROR: " + item.ErrorMsg);
                    // The phone handler decides whether a communication error ends processing. A
                    // false result returns without firing events or notifying listeners.
                    if (!this.PhoneHandler.HandleEngineExceptionError())
                    {
                        // Not handled further
                        return;
                    }
                }
                // Fired before the switch, so subscribers see the item even when a ticket check
                // below rejects it.
                FireUICommandReceivedEvent(item);

                switch (item.CommandNumber)
                {
                    // First step of startup. It may ask for the disclaimer, then requests the
                    // engine configuration and records that ticket so the next case accepts its
                    // result.
                    case ECommandNumber.CMD_INIT_ENGINE:
                        // Initialize the UI once the engine is up
                        // Ask if service disclaimer can be acknowledged...
                        if (Singletons.SettingsObj.FirstTimeDisclaimer)
                        {
                            // Declining the disclaimer enqueues the shutdown and returns without
                            // notifying listeners. Accepting it queues default-settings
                            // initialisation ahead of the configuration request.
                            if (DialogResult.OK != CheckFirstTimeDisclaimer())
                            {
                                // shut the system down...
                                EndApplication();
                                return;
                            }
                            else
                            {
                                CommandItem toInitSettings = new CommandItem(ECommandNumber.CMD_INIT_DEFAULT_SETTINGS);
                                Singletons.EngineObj.EnqueueCommand(toInitSettings);
                            }
                        }
                        m_mainForm.ShowBusyHomeAndCatalogs(Singletons.LangObj.GetString("HomePanel.Offline.Initializing"), true);
                        {
                            // The ID is added only to the general ticket list, which is what the
                            // CMD_ENGINE_INIT_CONFIGURATION case checks.
                            ulong ticketID = m_engine.EnqueueCommand(new CommandItem(ECommandNumber.CMD_ENGINE_INIT_CONFIGURATION));
                            MakeTicketKnown(ticketID);
                        }
                        break;
                    case ECommandNumber.CMD_ENGINE_INIT_CONFIGURATION:
                        // Passing true consumes the ticket, so a second result with the same ID,
                        // or a result this controller never requested, returns here and reaches no
                        // listener.
                        if (!IsTicketKnown(item.TicketID, true))
                        {
                            return;
                        }
                        m_mainForm.ShowBusyHomeAndCatalogs(Singletons.LangObj.GetString("HomePanel.Offline.CollectingDevices"), true);
                        {
                            // The device-detection ticket is recorded, but no case in this switch
                            // handles CMD_DETECT_DEVICES, so its result only reaches the event and
                            // the listeners.
                            ulong ticketID = m_engine.EnqueueCommand(new CommandItem(ECommandNumber.CMD_DETECT_DEVICES));
                            MakeTicketKnown(ticketID);
                        }
                        break;
                    case ECommandNumber.CMD_CATALOG_BROWSE:
                        // Marks a CreateBrowserRequest browse as answered. IDs that are not in the
                        // list, such as login-time browses, leave it unchanged.
                        m_catalogrequests.Remove(item.TicketID);
                        break;
                    case ECommandNumber.CMD_LOGIN_CHECK:
                        // A login-check result counts only if its ticket was recorded with
                        // MakeTicketKnown, and it is consumed here.
                        if (!IsTicketKnown(item.TicketID, true))
                        {
                            return;
                        }
                        // On success the form goes online, the two browser panes get their URLs
                        // from settings, and every configured catalog is browsed.
                        if (item.ErrorCode == Aldavo.Common.AldavoError.SUCCESS)
                        {
                            Singletons.MainFormObj.SetOnlineStatus(true);
                            Singletons.MainFormObj.ShowBusyHomeAndCatalogs(Singletons.LangObj.GetString("HomePanel.Offline.FetchingContent"), true);
                            Singletons.MainFormObj.SetMiniBrowserUrl(m_settings.MyNokia);
                            Singletons.MainFormObj.SetMyNokiaBrowserUrl(m_settings.MyNokiaMiniview);

                            // The item object is read as a ConfigurationResponse and its
                            // ClientConfiguration is then used directly; an exception here is
                            // caught by the outer handler.
                            Aldavo.Common.DataTypes.Configuration10.ConfigurationResponse cfgRes =
                                item.Object as Aldavo.Common.DataTypes.Configuration10.ConfigurationResponse;
                            Dictionary<string, Aldavo.Common.DataTypes.Preminet20.ICatalogBrowse> catalogs =
                                cfgRes.ClientConfiguration.Catalogs;
                            if (catalogs != null)
                            {
                                // Each configured catalog becomes one browse command, recorded
                                // under CatalogWindow with its transparency flag as ticket info.
                                // With two catalogs, one a transparent Catalog10 and one of
                                // another type, the infos would be true and false.
                                foreach (KeyValuePair<string, Aldavo.Common.DataTypes.Preminet20.ICatalogBrowse> kvp in catalogs)
                                {
                                    CommandItem browseCatalogCmd;
                                    browseCatalogCmd = new CommandItem(ECommandNumber.CMD_CATALOG_BROWSE);
                                    browseCatalogCmd.Object = kvp.Value;
                                    ulong ticketID = Singletons.EngineObj.EnqueueCommand(browseCatalogCmd);
                                    bool transparent = false;
                                    if (kvp.Value is Aldavo.Common.DataTypes.Configuration10.Catalog10)
                                    {
                                        // UI needs to to special behavior handling for transparent catalogs
                                        Aldavo.Common.DataTypes.Configuration10.Catalog10 browseCatalog =
                                            (Aldavo.Common.DataTypes.Configuration10.Catalog10)kvp.Value;
                                        transparent = browseCatalog.Transparent;
                                    }
                                    // The three-argument overload stores the flag and also adds
                                    // the ticket to the CatalogWindow list and the general list.
                                    Singletons.ControllerObj.MakeTicketKnown(ETicketTarget.CatalogWindow,
                                      transparent/*SO far only catalog type information is nedded*/, ticketID);
                                }
                            }
                            // The optional PC configuration can add one extra catalog and a device
                            // theme.
                            if (cfgRes.ClientConfiguration.PCClientConfiguration != null)
                            {
                                CommandItem toBrowseCatalog;
                                Aldavo.Common.DataTypes.Preminet20.ICatalogBrowse browseCatalog = null;
                                Aldavo.Common.DataTypes.Configuration10.PCClientConfiguration pcCfg =
                                    cfgRes.ClientConfiguration.PCClientConfiguration;
                                // The catalog under the "extrasUri" key is always recorded as
                                // transparent.
                                if (pcCfg.PCConfigurationCatalogs.TryGetValue(
                                    "extrasUri", out browseCatalog))
                                {
                                    toBrowseCatalog = new CommandItem(ECommandNumber.CMD_CATALOG_BROWSE);
                                    toBrowseCatalog.Object = browseCatalog;
                                    ulong ticket = Singletons.EngineObj.EnqueueCommand(toBrowseCatalog);
                                    Singletons.ControllerObj.MakeTicketKnown(ETicketTarget.CatalogWindow, true, ticket);
                                }

                                Dictionary<string, string> pcCfgDictionary = pcCfg.PCClientConfigurations;
                                string themeUri = null;
                                // A "deviceTheme" entry starts the model theme download, or loads
                                // an existing copy (see TriggerThemeDownloading).
                                if (pcCfgDictionary.TryGetValue("deviceTheme", out themeUri))
                                    TriggerThemeDownloading(themeUri);
                            }
                        }
                        else
                        {
                            // On a failed login the busy indicator is cleared and the offline
                            // error is shown instead of content.
                            Singletons.MainFormObj.ShowBusyHomeAndCatalogs("", false);
                            Singletons.MainFormObj.ShowLargeErrorMessage(
                                true,
                                "ErrorMsg.Connection.OfflineHeader",
                                "ErrorMsg.InternetConnection");
                        }
                        break;
                        // handle download done
                    case (ECommandNumber.CMD_GENERIC_OS_DOWNLOAD):
                        // The FileDownload comes in Object and the downloaded-file description in
                        // Object2; both are dereferenced below.
                        FileDownload dl = item.Object as FileDownload;

                        Aldavo.Common.DataTypes.PurchaseSync.DownloadedContentFile fileContent =
                            item.Object2 as Aldavo.Common.DataTypes.PurchaseSync.DownloadedContentFile;

                        // Only EDownloadStatus.Downloaded counts as success. Any other status goes
                        // to FileDownloadFailed, which decides between a notice and a retry
                        // prompt.
                        if (dl.DownloadStatus == EDownloadStatus.Downloaded)
                        {
                            OnDownloadedContentType(dl, fileContent);
                        }
                        else
                            FileDownloadFailed(dl, fileContent.Filename, (uint)dl.DownloadStatus);

                        break;
                    case ECommandNumber.CMD_DOWNLOAD:
                        // Skips failed or already processed download items, so DownloadEvent fires
                        // only for fresh successes.
                        if (item.ErrorCode == Aldavo.Common.AldavoError.SUCCESS && !item.Processed)
                        {
                            if (item.Object is List<Aldavo.Common.DataTypes.BaseFileTransferInfo>)
                            {
                                List<Aldavo.Common.DataTypes.BaseFileTransferInfo> transferUnits =
                                    (List<Aldavo.Common.DataTypes.BaseFileTransferInfo>)item.Object;
                                // Each element is cast to FileTransferInfo. An exception from a
                                // subscriber is swallowed per unit, so the remaining units are
                                // still raised.
                                foreach (FileTransferInfo unit in transferUnits)
                                {
                                    try
                                    {
                                        if (DownloadEvent != null)
                                        {
                                            DownloadEvent(unit);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        ; // we need this only for UIEvent handlers, but the handled error are not processed further.
                                    }
                                }
                            }
                            else
                                try
                                {
                                    if (DownloadEvent != null)
                                    {
                                        DownloadEvent((IProgressMonitor)item.Object);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    ; // we need this only for UIEvent handlers, but the handled error are not processed further.
                                }
                        }
                        break;
                    // SoftKill is cleared before Close, so the form's close handling sees a real
                    // shutdown.
                    case ECommandNumber.CMD_MAIN_SHUTDOWN:
                        Singletons.MainFormObj.SoftKill = false;
                        Singletons.MainFormObj.Close();
                        break;
                    default:
                        break;
                }
            }
            catch (System.Exception ex)
            {
                // Exceptions from the switch are only traced; execution continues to the listener
                // loop below.
                devtools.TRACE.LINE(ex.ToString());
            }
 
            // Send the event forward to all registered UI listeners
            try
            {
                // The whole loop is inside one try, so an exception from one listener skips every
                // listener after it.
                foreach (IControllerHandler listener in m_UIThreadListeners)
                {
                    listener.HandleControllerEventUIThread(item, engine, settings);
                }
            }
            catch (System.Exception ex)
            {
                devtools.TRACE.LINE(ex.ToString());
            }
        }

        /// <summary>
        /// Runs on whatever thread raises the engine dispatcher's EngineEvent. There is no try
        /// block, so a listener's exception propagates to that dispatcher.
        /// </summary>
        private void OnEngineEvent(CommandItem item, IEngine engine, ISettings settings)
        {
            // Send the events forward to the rest of program...
            foreach (IControllerHandler listener in m_EngineThreadListeners)
            {
                listener.HandleControllerEventEngineThread(item, engine, settings);
            }
        }


        private void OnSettingsChanged()
        {
        }

        #endregion

        /// <summary>
        /// Queues the shutdown command and decrements the instance count through Win32API. When
        /// that command comes back as a UI event, the CMD_MAIN_SHUTDOWN case closes the main form.
        /// </summary>
        public void EndApplication()
        {
            m_engine.EnqueueCommand(new CommandItem(ECommandNumber.CMD_MAIN_SHUTDOWN));
            Win32API.DecInstanceCount();
        }

        /// <summary>
        /// True while any browse started by CreateBrowserRequest still has no CMD_CATALOG_BROWSE
        /// result, or until ClearPendingRequests empties the list.
        /// </summary>
        public bool PendingCatalogRequests()
        {
            if (m_catalogrequests.Count > 0)
                return true;
            else
                return false;
        }

        public void ClearPendingRequests()
        {
            m_catalogrequests.Clear();
        }

        /// <summary>
        /// Phone content is offered for copying to the connected device. Any other content type
        /// goes to HandlePCContent for opening on the PC. The returned status is set once at the
        /// start and not changed here.
        /// </summary>
        public Aldavo.Common.AldavoError OnDownloadedContentType(FileDownload dl, Aldavo.Common.DataTypes.PurchaseSync.DownloadedContentFile fileContent)
        {
            Aldavo.Common.AldavoError status = Aldavo.Common.AldavoError.SUCCESS;

            // The purchase record is taken from the download's UserData and is dereferenced
            // without a null check when the content is for the phone.
            Aldavo.Common.DataTypes.PurchaseSync.PurchaseHistory phRec =
                dl.UserData as Aldavo.Common.DataTypes.PurchaseSync.PurchaseHistory;

            // Nothing happens for phone content when the device is disconnected, or when it is
            // neither catalog-compatible nor a valid client update.
            if (Aldavo.Common.DataTypes.PurchaseSync.EContentFilter.CONTENT_TYPE_PHONE_FLASH == fileContent.ContentType)
            {
                if (ActiveDevice.IsConnected)
                    if (ActiveDevice.IsCatalogsCompatible ||
                        Aldavo.Common.DataTypes.PurchaseSync.ESpecialContent.Valid == phRec.SpecialContent)
                    {
                        DialogResult dlgResult;
                        // A client update always asks for confirmation. Other content skips the
                        // dialog when the DirectCopy setting is on, and otherwise asks with the
                        // file name filled in.
                        if (Aldavo.Common.DataTypes.PurchaseSync.ESpecialContent.Valid == phRec.SpecialContent)
                            dlgResult = BaseDialog.ShowConfirmationDialog(Singletons.MainFormObj, "Nokia Download!", "", Singletons.LangObj.GetString("MessageBox.UpdateClient"), "", "");
                        else if (Singletons.SettingsObj.DirectCopy)
                            dlgResult = DialogResult.OK;
                        else
                            dlgResult = BaseDialog.ShowConfirmationDialog(Singletons.MainFormObj, "Nokia Download!", "", string.Format(
                                Singletons.LangObj.GetString("MessageBox.CopyToDevice"), System.IO.Path.GetFileName(fileContent.Filename)), "", "");

                        // copy the file to the phone
                        if (DialogResult.OK == dlgResult)
                        {
                            // The transfer unit copies the file path, user data, content type,
                            // MIME types and rights objects from the download and its purchase
                            // record.
                            FileTransferManager ftm = new FileTransferManager();
                            FileTransferInfo ftUnit = new FileTransferInfo();
                            if (Aldavo.Common.DataTypes.PurchaseSync.ESpecialContent.Valid == phRec.SpecialContent)
                                ftUnit.DirectMobileClientUpdate = true;
                            ftUnit.Direction = Aldavo.Common.DataTypes.EFileTransferDirection.ToDevice;
                            ftUnit.SourceFile = fileContent.Filename;
                            ftUnit.UserData = dl.UserData;
                            ftUnit.ContentType = phRec.ContentType;
                            ftUnit.UserData2 = dl.UserData2;
                            ftUnit.MIMEType = phRec.MimeType;
                            ftUnit.DeliveryMIME = phRec.LockMime;
                            // Note that ftUnit.Rightsobjects is a List<string> so we need here format conversion.
                            ftUnit.RightsObjects = phRec.GetRightsObjects();

                            // The location is resolved before the unit is added, and the whole set
                            // is sent last.
                            ftm.TransferLocation(ftUnit);
                            ftm.Add(ftUnit);
                            ftm.SetAsOption();
                            ftm.Send();
                        }
                    }
            }
            else
            {
                // The download status is passed on as received; it is Downloaded here, because
                // this method is only called for that status.
                HandlePCContent(dl, (uint)dl.DownloadStatus, fileContent.Filename); /*If we got content file and status is downloaded so that is success for download*/
            }
            return status;
        }

        /// <summary>
        /// The progress-monitor utility gets this form, the message builder and the launch action,
        /// which are defined just below.
        /// </summary>
        public void HandlePCContent(object sender, uint status, string filename)
        {
            Utils.ProgressMonitorUtil.HandleOnMonitorProcessCompletedCallback(Singletons.MainFormObj, OnPCContentDownloadCompletedMessage,
                                                                                            OnPCContentDownloadCompletedAction,
                                                                                            sender, status, filename);
        }
        /// <summary>
        /// Fills the notification with a localized launch prompt naming only the file part of the
        /// path, shown as a WinForms message box.
        /// </summary>
        private void OnPCContentDownloadCompletedMessage(Aldavo.Common.DataTypes.NotificationMessage msg, object sender, uint status, string fileName)
        {
            msg.Description = String.Format(Singletons.LangObj.GetString("MessageBox.LaunchPCContent"), System.IO.Path.GetFileName(fileName));
            msg.MessageType = Aldavo.Common.DataTypes.NotificationMessageType.DLG_MESSAGE;
            msg.Name = "Nokia Download!";
            msg.NotificationForum = Aldavo.Common.DataTypes.NotificationForum.WINFORMS_MESSAGE_BOX;
        }
        /// <summary>
        /// Builds a shell "open" of the file, run from the file's own folder; for example,
        /// C:\dl\a.pdf gets C:\dl as its working directory. It is wrapped in a
        /// CMD_EXEC_CUSTOM_ACTION command.
        /// </summary>
        private void OnPCContentDownloadCompletedAction(out CommandItem customAction, Control ctrl, object sender, uint status, string fileName)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo();
            startInfo.CreateNoWindow = false;
            startInfo.FileName = fileName;
            startInfo.UseShellExecute = true;
            startInfo.Verb = "open";
            startInfo.WorkingDirectory = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(fileName));

            customAction = new CommandItem(ECommandNumber.CMD_EXEC_CUSTOM_ACTION);
            customAction.Object = startInfo;
            // When the sender is a FileDownload whose UserData is a purchase record, its key is
            // carried in Object2 with the action.
            if ((null != sender) && (sender is FileDownload))
            {
                Aldavo.Common.DataTypes.PurchaseSync.PurchaseHistory ph =
                    ((FileDownload)sender).UserData as Aldavo.Common.DataTypes.PurchaseSync.PurchaseHistory;
                if (null != ph)
                    customAction.Object2 = ph.Key;
            }
        }

        /// <summary>
        /// A cancelled download shows a notice and returns with no retry prompt. An internet error
        /// shows an error dialog and then falls through to the retry prompt. Every other status
        /// goes straight to the retry prompt.
        /// </summary>
        public void FileDownloadFailed(Object sender, string fileName, uint status)
        {
            // Show info text if content was cancelled
            FileDownload dl = sender as FileDownload;

            switch ((EDownloadStatus)status)
            {
                case EDownloadStatus.Cancelled:
                    BaseDialog.ShowMessageDialog(Singletons.MainFormObj, string.Empty,
                        Singletons.LangObj.GetString("Notification.DownloadCancelled"));
                    return;
                case EDownloadStatus.InetError:
                    {
                        BaseDialog.ShowErrorDialog(
                            Singletons.MainFormObj,
                            "ErrorMsg.InternetConnection",
                            "ErrorMsg.InternetConnection");
                        break;
                    }
            }
            string fileNameToShow = string.Empty;
            // The download's own name is preferred. Otherwise the path is URL-decoded and trimmed
            // to its last part, so dir%2Fmy%20file.jar becomes my file.jar.
            if (dl == null || string.IsNullOrEmpty(dl.Name))
            {
                fileNameToShow = HttpUtility.UrlDecode(fileName);
                fileNameToShow = System.IO.Path.GetFileName(fileNameToShow);
            }
            else
            {
                fileNameToShow = dl.Name;
            }
            DialogResult dlgResult = BaseDialog.ShowConfirmationDialog(
                Singletons.MainFormObj,
                "Nokia Download!",
                "",
                string.Format(Singletons.LangObj.GetString("MessageBox.DownloadAgain"), fileNameToShow), "", ""
            );

            if (DialogResult.OK == dlgResult)
            {
                // A URL string in UserData3 lets the download restart directly. Without one, the
                // downloads window opens on the tab at index 2.
                if (dl != null && dl.UserData3 is string)
                {
                    string url = (string)dl.UserData3;
                    this.m_MyDownloadsHandler.DownloadAgain(string.Empty, url);
                    return;
                }
                Singletons.MainFormObj.OpenDownloadsWindow();
                Singletons.MainFormObj.myDownloadsWindow.SelectTab(2);
            }
        }

        #region Event Chains with Ticket Id. + Other

        /// <summary>
        /// Scans the per-target lists in index order and returns the first target holding the ID,
        /// or Undefined if none does. The ID is not removed.
        /// </summary>
        public ETicketTarget TicketTarget(ulong ticketID)
        {
            for (int idx = 0; idx < m_ticketTargets.Count; ++idx)
            {
                ArrayList curTarget = (ArrayList)m_ticketTargets[idx];
                if (curTarget.Contains(ticketID))
                {
                    return (ETicketTarget)idx;
                }
            }
            return ETicketTarget.Undefined;
        }

        /// <summary>
        /// Checks only the general list; per-target lists and ticket infos are left as they are.
        /// </summary>
        public bool IsTicketKnown(ulong ticketID, bool removeAfter)
        {
            if (m_tickets.Contains(ticketID))
            {
                if (removeAfter)
                {
                    m_tickets.Remove(ticketID);
                }
                return true;
            }
            return false;
        }

        public bool IsTicketKnown(ETicketTarget target, ulong ticketID)
        {
            return IsTicketKnown(target, ticketID, false);
        }

        /// <summary>
        /// Checks and optionally removes the ID from one target's list only. The general list and
        /// the info dictionary keep their entries.
        /// </summary>
        public bool IsTicketKnown(ETicketTarget target, ulong ticketID, bool removeAfter)
        {
            ArrayList curTarget = (ArrayList)m_ticketTargets[(int)target];
            if (curTarget.Contains(ticketID))
            {
                if (removeAfter)
                {
                    curTarget.Remove(ticketID);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// No duplicate check: recording an ID twice means two removals are needed before
        /// IsTicketKnown returns false.
        /// </summary>
        public void MakeTicketKnown(ulong ticketID)
        {
            m_tickets.Add(ticketID);
        }

        /// <summary>
        /// Adding to both lists lets the general check consume the ticket while the targeted entry
        /// remains for TicketTarget and the target handlers.
        /// </summary>
        public void MakeTicketKnown(ETicketTarget target, ulong ticketID)
        {
            // If it targedted to special UI handler..
            ((ArrayList)m_ticketTargets[(int)target]).Add(ticketID);
            // Note also the general handling without target... 
            MakeTicketKnown(ticketID);

        }

        /// <summary>
        /// The info is replaced if the ID already has one, so a repeated call keeps only the latest
        /// value.
        /// </summary>
        public void MakeTicketKnown(ETicketTarget target, object additional, ulong ticketID)
        {
            // The ticket can already be known; its additional info is then updated
            if (m_ticketInfos.ContainsKey(ticketID))
                m_ticketInfos[ticketID] = additional;
            else
                m_ticketInfos.Add(ticketID, additional);
            MakeTicketKnown(target, ticketID);

        }

        /// <summary>
        /// Returns null both for unknown IDs and for IDs stored with a null info value.
        /// </summary>
        public object GetTicketInfo(ulong ticketID)
        {
            if (m_ticketInfos.ContainsKey(ticketID))
            {
                return m_ticketInfos[ticketID];
            }
            return null;
        }

        /// <summary>
        /// Browses one node of a catalog. The ticket is recorded for the given target with the node
        /// as its info, and also as pending until the CMD_CATALOG_BROWSE result arrives.
        /// </summary>
        public void CreateBrowserRequest(ETicketTarget target, Aldavo.Common.DataTypes.Preminet20.CatalogNode catalogNode,
            Aldavo.Common.DataTypes.Preminet20.Catalog20 catalog)
        {
            CommandItem toBrowseCatalog;
            toBrowseCatalog = new CommandItem(ECommandNumber.CMD_CATALOG_BROWSE);
            toBrowseCatalog.Object = catalog;
            toBrowseCatalog.Object2 = catalogNode;
            ulong ticket = m_engine.EnqueueCommand(toBrowseCatalog);
            MakeTicketKnown(target, catalogNode, ticket);
            m_catalogrequests.Add(ticket);
        }

        /// <summary>
        /// UI has launch background download of uri for catalog node applet icons
        /// The engine command mechanism is used and icon manager dispacher is used for the event notificaiton
        /// </summary>
        /// <param name="uri"></param>
        public string DownloadItem(string uri, string id, ProgressCompletedHandler callback, object userData)
        {
            // A null or empty URI returns an empty string without starting anything.
            if (uri == null)
            {
                return string.Empty;
            }
            if (uri.Equals(string.Empty))
            {
                return string.Empty;
            }
            // Find the files download folder
            string pathToSave = Folders.GetIconDownloadsFolder(m_settings, this.PhoneHandler.ActiveDevice)+ "\\";

            // Chack from the fielname if its already downloaded
            string tempFile = HttpUtility.UrlEncode(uri + "_" + id);
            string filename = Folders.GetIconDownloadsFolder(m_settings, this.PhoneHandler.ActiveDevice) +"\\"+ tempFile;
            FileDownload fd = null;

            if (File.Exists(filename))
            {
                return filename;
            }
            else
            {
                fd = new FileDownload(
                                uri,  // URL to download from
                                tempFile,                               // Filename to save as.
                                m_engine,                               // For event dispatching
                                m_settings,                             // For network parameters
                                pathToSave                              // Target directory path
                                );
            }

            // The download is silent, and conversion from SVG/PNG is allowed; user data is
            // attached only when supplied.
            fd.DontResolveFileName = true;
            // Note: the icons are downloaded in SVG/PNG format, if not supported in Engine they are converted to compatible icon formats
            fd.AllowConversion = true;
            fd.Silent = true;
            if (userData != null)
            {
                fd.UserData = userData;
            }
            // The caller's callback is registered before the download is enqueued, so completion
            // reaches it through the download's own listener.
            fd.AddProgressCompletedListener(new ProgressCompletedHandler(callback));

            CommandItem downloadCommand = new CommandItem(ECommandNumber.CMD_DOWNLOAD);
            downloadCommand.Object = fd;
            // The ticket goes only into the general list; no target list is involved.
            ulong ticketId = m_engine.EnqueueCommand(downloadCommand);
            MakeTicketKnown(ticketId);

            // An empty return means the icon is not on disk yet and will arrive through the
            // callback.
            return string.Empty; /*No real file for temporary Icon*/
            
        }
        #endregion

        /// <summary>
        /// Shows the disclaimer modally; any result other than OK ends the application in the
        /// CMD_INIT_ENGINE case.
        /// </summary>
        private DialogResult CheckFirstTimeDisclaimer()
        {
            UI.Dialogs.DisclaimerDialog dlgDisc = new UI.Dialogs.DisclaimerDialog();
            return dlgDisc.ShowDialog();
        }

        /// <summary>
        /// Computes the model-specific target file first. If that file already exists, it goes
        /// straight to completion handling; otherwise a silent download is queued into the themes
        /// folder.
        /// </summary>
        public void TriggerThemeDownloading(string themeUri)
        {
            string downloadDir = Folders.GetThemesFolder(Settings) + "\\";
            string themeFilename = System.IO.Path.GetFileName(themeUri);
            string themeFileTarget = downloadDir + themeFilename;
            // Renaming before the existence check means the check looks for <model>_theme.zip, the
            // same name that OnThemeRename gives the download.
            this.OnThemeRename(null, ref themeFileTarget);
            if (System.IO.File.Exists(themeFileTarget))
            {
                OnThemeDownloadCompleted(null, 0, themeFileTarget);
            }
            else
            {
                // OnThemeRename is passed to the download as well, so the downloaded file gets the
                // same model-based name.
                FileDownload download = new FileDownload(themeUri, "", Singletons.EngineObj, Singletons.SettingsObj, downloadDir);
                download.AddProgressCompletedListener(new ProgressCompletedHandler(OnThemeDownloadCompleted));
                download.OnUserRenameFile = new FileDownload.UserRenameFileCallback(OnThemeRename);
                download.Silent = true;
                CommandItem toExecute = new CommandItem(Aldavo.Common.Queueing.ECommandNumber.CMD_DOWNLOAD);
                toExecute.Object = download;
                m_engine.EnqueueCommand(toExecute);
            }
        }

        /// <summary>
        /// Replaces the file name with &lt;model&gt;_theme.zip in the same folder. For model M1 and
        /// themes\skin.zip, the name becomes themes\M1_theme.zip and the method returns true; it
        /// returns false when the name is already that.
        /// </summary>
        private bool OnThemeRename(FileDownload download, ref string fileName)
        {
            bool rename = false;
            string newName = string.Empty;
            string pathToFile = System.IO.Path.GetDirectoryName(fileName);

            // ActiveDevice is dereferenced here, so a device must be active whenever a theme is
            // named.
            newName = pathToFile + "\\" + ActiveDevice.DeviceModel + "_theme.zip";

            if (rename = (!string.Equals(newName, fileName)))
            {
                fileName = newName;
            }

            return rename;
        }

        /// <summary>
        /// Called with the downloaded or existing theme file. It loads the model's skin only when
        /// the file name matches the active device's model.
        /// </summary>
        private void OnThemeDownloadCompleted(object sender, uint status, string fileName)
        {
            // When called off the UI thread, the utility re-invokes this method on the form and
            // the current call returns.
            if (Utils.ProgressMonitorUtil.CheckInvokeRequiredOnMonitorProcessCompletedCallback(Singletons.MainFormObj, OnThemeDownloadCompleted, sender, status, fileName))
            {
                return;
            }
            // A failed or cancelled download leaves no theme to load.
            if (status != (uint)Aldavo.Common.AldavoError.Success)
            {
                return;
            }
            // A file for a different model, for example after the active device has changed, is
            // ignored.
            string modelBasedTheme = ActiveDevice.DeviceModel;
            if (System.IO.Path.GetFileNameWithoutExtension(fileName).Equals(modelBasedTheme+"_theme"))
            {
                SkinLoader.LoadSkin(modelBasedTheme, null);
                // This will cause the skin to reset only for the listener using ModelBasedSkinChanger
                Singletons.MainFormObj.SkinningListeners.Invoke();
                // The reskin put back the skin's phone picture: show the model's again
                Singletons.MainFormObj.SetDeviceImageVisible(ActiveDevice, true, ActiveDevice.IsConnected);
            }
        }

        /// <summary>
        /// Loads the model skin after an extraction, but only if the worker neither failed nor was
        /// cancelled and the zip name matches the active model.
        /// </summary>
        private void OnExtractZipCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            string modelBasedTheme = ActiveDevice.DeviceModel;
            string zipFile = (string)e.Result;
            // e.Result is read before this check; an extraction worker sets it to the zip path.
            if ((e.Error != null) || e.Cancelled)
            {
                return;
            }
            if (System.IO.Path.GetFileNameWithoutExtension(zipFile).Equals(modelBasedTheme+"_theme"))
            {
                SkinLoader.LoadSkin(modelBasedTheme, null);
                // This will cause the skin to reset only for the listener using ModelBasedSkinChanger
                Singletons.MainFormObj.SkinningListeners.Invoke();
            }
        }
        /// <summary>
        /// Background-worker body that extracts a zip into a hidden folder beside it, named after
        /// the zip. For example, themes\M1_theme.zip extracts into themes\M1_theme.
        /// </summary>
        private void OnExtractZipFile(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            
            string zipFile = (string)e.Argument;
            // An early cancellation leaves e.Result unset.
            if (worker.CancellationPending)
            {
                e.Cancel = true;
                return;
            }
            string unZippedPath = string.Empty;
            try
            {
                unZippedPath = System.IO.Path.GetDirectoryName(zipFile)+"\\"+System.IO.Path.GetFileNameWithoutExtension(zipFile);
                if (!System.IO.Directory.Exists(unZippedPath))
                {
                    System.IO.Directory.CreateDirectory(unZippedPath);
                    // The folder is made hidden only when it is created here; an existing folder
                    // keeps its attributes.
                    System.IO.File.SetAttributes(unZippedPath, System.IO.FileAttributes.Hidden);
                }
            }
            catch (Exception ex)
            {
                // A failure while creating the folder only requests cancellation; extraction below
                // still runs.
                worker.CancelAsync();
            }

            IntPtr zipHandle = IntPtr.Zero;
            try
            {
                // Extraction runs only when opening the archive returns OK.
                uint result = Aldavo.Ui.SkinLoading.ZipLib.ZipLib.OpenArchive(ref zipHandle, zipFile);
                if (result == (uint)Aldavo.Common.AldavoError.OK)
                {
                    result = Aldavo.Ui.SkinLoading.ZipLib.ZipLib.ExtractAll(zipHandle, unZippedPath);
                }
            }
            finally
            {
                // The archive handle is closed in finally whenever it was opened, even if
                // extraction throws.
                if (IntPtr.Zero != zipHandle)
                {
                    Aldavo.Ui.SkinLoading.ZipLib.ZipLib.CloseArchive(ref zipHandle);
                }
            }
            // The zip path is returned so that the completion handler can compare its name against
            // the active model.
            e.Result = zipFile;
        }
        #endregion
	}
}
