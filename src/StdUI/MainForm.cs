/*
 * Builds and drives the application's main window. Its parts are a menu bar, a left sidebar with
 * the device picture and four section buttons, and a tab control whose tab strip is hidden, so the
 * buttons pick pages by index. Below them sits a split area for notifications and downloads. The
 * constructor builds the controls, applies localized text when a language object exists, collapses
 * the bottom area and invokes SkinningListeners once so SkinnifyMe applies colours and bitmaps.
 * Other code then calls public methods that switch overlays on the catalogs tab, such as the busy
 * window, the error panel and the browse and details views; ShowBusyHomeAndCatalogs saves and
 * restores child visibility in m_WindowVisibility, and m_showError blocks those busy changes while
 * an error is shown. The device picture goes through PhoneImage, which keeps a full and a dimmed
 * copy, and corner-blended overlay icons are cached by name combination until the skin is
 * reapplied.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using devtools;
using System.Diagnostics;
using Aldavo.Common.DataTypes;
using Aldavo.StdUI.SkinLoading;
using System.Collections.Generic;
using Aldavo.Ui.SkinLoading;
using System.IO;
using Aldavo.StdUI.UI;
using Common;
using Aldavo.Common;
using Aldavo.StdUI.UI.GenericControls;
using Aldavo.StdUI.UI.Dialogs;
using Aldavo.Common.Queueing;

namespace Aldavo.StdUI
{
    public class MainForm : Form, SkinLoading.ISkinImplementer
    {
        public const double DimFactor = 0.8;
        /// <summary>
        /// Static handle to the single window. The constructor sets it together with
        /// Singletons.SetMainForm before InitializeComponent, so code that reaches the form through
        /// either path during construction sees a form whose controls may not exist yet.
        /// </summary>
        public static MainForm mainForm;
        public PreviewForm PreviewDlg;

        /// <summary>
        /// Handler shape for DeleteFavoritesEvent: the target is the list of selected favourite
        /// tags, and the sender is this form.
        /// </summary>
        public delegate Aldavo.Common.AldavoError ClickEvent(object target, object sender);
        public ClickEvent DeleteFavoritesEvent;

        private Controller m_Controller;

        /// <summary>
        /// Controls on the catalogs tab that were visible when busy mode started. The values are
        /// only ever written as true, and the dictionary is emptied on the first non-busy call, so
        /// the saved states are restored only once.
        /// </summary>
        private Dictionary<Control, bool> m_WindowVisibility;
        /// <summary>
        /// Frame counter for the device progress strip. It holds 0 between cycles and runs 1 to 13
        /// while animating.
        /// </summary>
        private int m_deviceProgress;
        private Timer m_AnimationTimer;
        /// <summary>
        /// When true, OnExit skips the exit confirmation and proceeds as if the user had confirmed.
        /// </summary>
        public bool ForceKill;
        /// <summary>
        /// While true, closing the form is always cancelled, and shutdown is handed to the
        /// controller instead. Setting it false lets a close go through untouched.
        /// </summary>
        public bool SoftKill = true;

        /// <summary>
        /// Overlay icons keyed by the four corner names joined with '|'. SkinnifyMe clears the
        /// cache so icons are rebuilt from the new skin bitmaps.
        /// </summary>
        private Dictionary<string, Bitmap> m_IconCache = new Dictionary<string, Bitmap>();
        /// <summary>
        /// True while the large error or incompatible-device panel was last requested visible. In
        /// that state ShowBusyHomeAndCatalogs does nothing.
        /// </summary>
        private bool m_showError;

        public delegate void SkinningEvent();
        /// <summary>
        /// Multicast delegate of repaint callbacks. The constructor adds SkinnifyMe and invokes it
        /// once, so every listener added before that point also runs at start-up.
        /// </summary>
        public SkinningEvent SkinningListeners;
        /// <summary>
        /// The undimmed device picture, plus a copy whose non-transparent pixels carry alpha 64.
        /// Both are rebuilt only when a different bitmap reference is assigned to PhoneImage.
        /// </summary>
        private Bitmap m_DeviceImage;
        private Bitmap m_DeviceImageDimmed;
        /// <summary>
        /// Chooses which of the two device pictures PhoneImageBox shows. SetDeviceConnectionStatus
        /// sets it to true when no device is connected.
        /// </summary>
        private bool m_DimDeviceImage;

        private System.ComponentModel.IContainer components;
        private MenuStrip mainMenu;
        private ToolStripMenuItem fileToolStripMenuItem;
        private ToolStripMenuItem exitToolStripMenuItem;
        private ToolStripMenuItem viewToolStripMenuItem;
        private ToolStripMenuItem homeToolStripMenuItem;
        private ToolStripMenuItem guidesManualsToolStripMenuItem;
        private ToolStripMenuItem myDownloadsToolStripMenuItem;
        private ToolStripMenuItem myNokiaToolStripMenuItem;
        private ToolStripMenuItem toolsToolStripMenuItem;
        private ToolStripMenuItem helpToolStripMenuItem;
        private ToolStripMenuItem renameDeviceToolStripMenuItem;
        private ToolStripMenuItem addNewDeviceToolStripMenuItem;
        private ToolStripMenuItem deleteDeviceToolStripMenuItem;
        private ToolStripMenuItem refreshContentToolStripMenuItem;
        private ToolStripMenuItem deleteFavouritesToolStripMenuItem;
        private ToolStripMenuItem settingsToolStripMenuItem;
        private ToolStripMenuItem helpTopicsToolStripMenuItem;
        private ToolStripMenuItem aboutNokiaDownloadToolStripMenuItem;
        private Button homeBtn;
        private AldavoButton getConnectedBtn;
        private Button guidesBtn;
        private Button myNokiaBtn;
        private Button myDownloadsBtn;
        private TabControl tabControl;
        private TabPage tabCatalogs;
        private TabPage tabGuides;
        private TabPage tabDownloads;
        private TabPage tabNokia;
        private Panel leftPanel;
        private Panel bottomPanel;
        private SplitContainer mainSplitContainer;
        private Panel backgroundPanel;
        private SplitContainer notificationsSplitContainer;
        private Panel mainPanel;
        private CatalogWindow catalogWindow;
        private BrowseWindow browseWindow;
        private WebBrowser webBrowserMyNokia;
        private BusyWindow busyWindowCatalogs;
        public ComboBox phoneCombo;
        public ContentDetailsWindow DetailsWindowCatalogs;
        public PurchaseForm PurchaseForm;
        public DisclaimerWindow disclaimerWindow;
        private Label myOnlineStatusLabel;
        private Panel bottomPanelEnd;
        private PictureBox resizePicture;
        private Panel sideTopPanel;
        private PictureBox onlineIcon;
        private PictureBox deviceProgress;
        private WebBrowser miniWebBrowser;
        private SubWindow MyNokiaWindow;
        public MyDownloadsWindow myDownloadsWindow;
        private PictureBox sidePicture;
        public PhoneMemoryBar PhoneMemoryBarExternal;
        public PhoneMemoryBar PhoneMemoryBarInternal;
        public Label DeviceMemoryExternalLabel;
        public Label DeviceMemoryInternalLabel;
        private Panel nonCompatiblePanel;
        private Button incompatibleHeaderLabel;
        private LinkLabel incompatibleLinkLabel;
        public FavouritesWindow FavouritesWindow;
        public SubWindow guideWindow;
        public PictureBox connectionTypeImage;
        private PictureBox PhoneImageBox;
        public DownloadsWindow myDownloadsPanel;
        public NotificationsWindow myNotificationsWindow;

        /// <summary>
        /// Sets the static references first so that code reached from control constructors can find
        /// the form. It then builds the controls, writes localized text and fonts, collapses the
        /// notification area, prepares the progress timer, enables double buffering and applies the
        /// skin once.
        /// </summary>
        public MainForm(Controller controller)
        {
            m_Controller = controller;
            mainForm = this;
            Singletons.SetMainForm(this);

            PreviewDlg = new PreviewForm();
            InitializeComponent();

            m_WindowVisibility = new Dictionary<Control, bool>();

            // A one-pixel item height hides the tab buttons. Pages are then changed only in code
            // through SelectTab, with index 0 for catalogs, 1 for guides, 2 for downloads and 3
            // for the fourth page, which is the order of Controls.Add in InitializeComponent.
            tabControl.ItemSize = new Size(0, 1); // turn off tab buttons bar

            // Initialize controls
            if (Singletons.LangObj != null)
            {
                myOnlineStatusLabel.Text = Singletons.LangObj.GetString("ConnectionStatus.Offline");
                myOnlineStatusLabel.Font = new Font("Nokia Sans", 8.25f, FontStyle.Regular);
                myOnlineStatusLabel.ForeColor = SkinLoader.GetColor("COLOR1008");

                //MyNokia title
                MyNokiaWindow.WindowTitle = Singletons.LangObj.GetString("Panel.MyNokia");
                MyNokiaWindow.ForeColor = SkinLoader.GetColor("COLOR8000");

                //All content title              
                catalogWindow.WindowTitle = "";

                //HomeBrowser
                browseWindow.WindowTitle = Singletons.LangObj.GetString("CatalogsPanel.Header");

                //MyDownloadsPanel
                myDownloadsWindow.WindowTitle = Singletons.LangObj.GetString("MyDownloadsPanel.Header");

                //Other Content Panel
                guideWindow.WindowTitle = Singletons.LangObj.GetString("GuidesAndManualsPanel.Header");

                getConnectedBtn.Text = Singletons.LangObj.GetString("DevicePanel.Button.GetConnected");
                getConnectedBtn.Font = new Font("Nokia Sans", 8.25f, FontStyle.Regular);
                getConnectedBtn.ForeColor = SkinLoader.GetColor("COLOR3000");

                FavouritesWindow.WindowTitle = Singletons.LangObj.GetString("CatalogsPanel.Favourites.Header");

                DeviceMemoryInternalLabel.Text = Singletons.LangObj.GetString("DevicePanel.DeviceMemory");
                DeviceMemoryInternalLabel.Font = new Font("Nokia Sans", 8.25f, FontStyle.Regular);

                DeviceMemoryExternalLabel.Text = Singletons.LangObj.GetString("DevicePanel.ExternalMemory");
                DeviceMemoryExternalLabel.Font = new Font("Nokia Sans", 8.25f, FontStyle.Regular);

                homeBtn.Text = Singletons.LangObj.GetString("Panel.Home");
                guidesBtn.Text = Singletons.LangObj.GetString("Panel.GuidesManuals");
                myDownloadsBtn.Text = Singletons.LangObj.GetString("Panel.MyDownloads");
                myNokiaBtn.Text = Singletons.LangObj.GetString("Panel.MyNokia");
                homeBtn.Font = new Font("Nokia Sans", 10f, FontStyle.Bold);
                guidesBtn.Font = new Font("Nokia Sans", 10f, FontStyle.Bold);
                myDownloadsBtn.Font = new Font("Nokia Sans", 10f, FontStyle.Bold);
                myNokiaBtn.Font = new Font("Nokia Sans", 10f, FontStyle.Bold);

                incompatibleHeaderLabel.Image = SkinGetter.GetBitmap("PNG10012");

                // Main menu
                fileToolStripMenuItem.Text = Singletons.LangObj.GetString("Menu.File");
                fileToolStripMenuItem.Font = new Font("Nokia Sans", 8.25f, FontStyle.Regular);

                exitToolStripMenuItem.Text = Singletons.LangObj.GetString("Menu.File.Exit");
                exitToolStripMenuItem.Font = new Font("Nokia Sans", 8.25f, FontStyle.Regular);

                viewToolStripMenuItem.Text = Singletons.LangObj.GetString("Menu.View");
                viewToolStripMenuItem.Font = new Font("Nokia Sans", 8.25f, FontStyle.Regular);

                guidesManualsToolStripMenuItem.Text = Singletons.LangObj.GetString("Panel.GuidesManuals");
                guidesManualsToolStripMenuItem.Font = new Font("Nokia Sans", 8.25f, FontStyle.Regular);

                homeToolStripMenuItem.Text = Singletons.LangObj.GetString("Panel.Home");
                homeToolStripMenuItem.Font = new Font("Nokia Sans", 8.25f, FontStyle.Regular);

                myDownloadsToolStripMenuItem.Text = Singletons.LangObj.GetString("Panel.MyDownloads");
                myDownloadsToolStripMenuItem.Font = new Font("Nokia Sans", 8.25f, FontStyle.Regular);

                myNokiaToolStripMenuItem.Text = Singletons.LangObj.GetString("Panel.MyNokia");
                myNokiaToolStripMenuItem.Font = new Font("Nokia Sans", 8.25f, FontStyle.Regular);

                toolsToolStripMenuItem.Text = Singletons.LangObj.GetString("Menu.Tools");
                toolsToolStripMenuItem.Font = new Font("Nokia Sans", 8.25f, FontStyle.Regular);

                renameDeviceToolStripMenuItem.Text = Singletons.LangObj.GetString("Menu.Tools.RenameDevice");
                renameDeviceToolStripMenuItem.Font = new Font("Nokia Sans", 8.25f, FontStyle.Regular);

                addNewDeviceToolStripMenuItem.Text = Singletons.LangObj.GetString("Menu.Tools.AddDevice");
                addNewDeviceToolStripMenuItem.Font = new Font("Nokia Sans", 8.25f, FontStyle.Regular);

                deleteDeviceToolStripMenuItem.Text = Singletons.LangObj.GetString("Menu.Tools.DeleteDevice");
                deleteDeviceToolStripMenuItem.Font = new Font("Nokia Sans", 8.25f, FontStyle.Regular);

                refreshContentToolStripMenuItem.Text = Singletons.LangObj.GetString("Menu.Tools.RefreshContent");
                refreshContentToolStripMenuItem.Font = new Font("Nokia Sans", 8.25f, FontStyle.Regular);

                deleteFavouritesToolStripMenuItem.Text = Singletons.LangObj.GetString("Menu.Tools.DeleteFavorites");
                deleteFavouritesToolStripMenuItem.Font = new Font("Nokia Sans", 8.25f, FontStyle.Regular);

                settingsToolStripMenuItem.Text = Singletons.LangObj.GetString("Menu.Tools.Settings");
                settingsToolStripMenuItem.Font = new Font("Nokia Sans", 8.25f, FontStyle.Regular);

                helpToolStripMenuItem.Text = Singletons.LangObj.GetString("Menu.Help");
                helpToolStripMenuItem.Font = new Font("Nokia Sans", 8.25f, FontStyle.Regular);

                helpTopicsToolStripMenuItem.Text = Singletons.LangObj.GetString("Menu.Help.HelpTopics");
                helpTopicsToolStripMenuItem.Font = new Font("Nokia Sans", 8.25f, FontStyle.Regular);

                aboutNokiaDownloadToolStripMenuItem.Text = Singletons.LangObj.GetString("Menu.Help.About");
                aboutNokiaDownloadToolStripMenuItem.Font = new Font("Nokia Sans", 8.25f, FontStyle.Regular);
            }
            else
            {
                // Without a language object only the status label gets text. The other controls
                // keep their designer defaults until later calls overwrite them.
                myOnlineStatusLabel.Text = "Server Offline";
                myOnlineStatusLabel.Font = new Font("Nokia Sans", 8.25f, FontStyle.Regular);
            }

            //Assure Nokia Download! main is collapsed
            collapseMainSplitContainer();
            // Collapsing puts the splitter at the full client height, which hides the
            // notifications and downloads strip until expandMainSplitContainer is called.
            this.FavouritesWindow.SetSmallTitleBar(true);


            // Def. phonebar animation
            m_AnimationTimer = new Timer();
            // With a 2000 ms interval, the tick that blanks the progress strip fires 2 s after the
            // timer starts.
            m_AnimationTimer.Interval = 2000; // 2s
            m_AnimationTimer.Tick += new EventHandler(AnimTickerTick);

            DoubleBufferer.SetDoubleBufferAll(this);
            AddMeToSkinningListener();
            // This runs SkinnifyMe, which needs the controls created by InitializeComponent, so it
            // must stay after that call.
            SkinningListeners();
        }

        /// <summary>
        /// Blanks the progress strip and stops the timer, so the strip disappears once steps stop
        /// arriving long enough for a tick.
        /// </summary>
        private void AnimTickerTick(object sender, EventArgs args)
        {
            deviceProgress.BackgroundImage = null;
            m_AnimationTimer.Stop();
        }

        /// <summary>
        /// Advances the strip one frame per call. Calls 1 to 7 go forward through seven skin
        /// frames, and calls 8 to 13 walk back through the same frames. Call 13 also resets the
        /// counter to 0, so the 14th call shows frame 1 again and the cycle repeats.
        /// </summary>
        public void StepDeviceProgress()
        {
            m_AnimationTimer.Start();
            m_deviceProgress++;
            switch (m_deviceProgress)
            {
                case 1:
                    deviceProgress.BackgroundImage = SkinLoader.GetBitmap("PNG2007");
                    break;
                case 2:
                    deviceProgress.BackgroundImage = SkinLoader.GetBitmap("PNG2008");
                    break;
                case 3:
                    deviceProgress.BackgroundImage = SkinLoader.GetBitmap("PNG2009");
                    break;
                case 4:
                    deviceProgress.BackgroundImage = SkinLoader.GetBitmap("PNG2010");
                    break;
                case 5:
                    deviceProgress.BackgroundImage = SkinLoader.GetBitmap("PNG2011");
                    break;
                case 6:
                    deviceProgress.BackgroundImage = SkinLoader.GetBitmap("PNG2012");
                    break;
                case 7:
                    deviceProgress.BackgroundImage = SkinLoader.GetBitmap("PNG2013");
                    break;
                case 8:
                    deviceProgress.BackgroundImage = SkinLoader.GetBitmap("PNG2012");
                    break;
                case 9:
                    deviceProgress.BackgroundImage = SkinLoader.GetBitmap("PNG2011");
                    break;
                case 10:
                    deviceProgress.BackgroundImage = SkinLoader.GetBitmap("PNG2010");
                    break;
                case 11:
                    deviceProgress.BackgroundImage = SkinLoader.GetBitmap("PNG2009");
                    break;
                case 12:
                    deviceProgress.BackgroundImage = SkinLoader.GetBitmap("PNG2008");
                    break;
                case 13:
                    deviceProgress.BackgroundImage = SkinLoader.GetBitmap("PNG2007");
                    m_deviceProgress = 0;
                    break;
                // This branch runs only if the counter was left outside 0 to 12 before the
                // increment. It resets the counter without changing the image, so the next call
                // restarts at frame 1.
                default:
                    m_deviceProgress = 0;
                    break;
            }
        }

        // MyNokia Browser
        public void SetMyNokiaBrowserUrl(string url)
        {
            // An empty string leaves the current page in place. Any other value is passed to the
            // Uri constructor, which throws UriFormatException for a string that is not an
            // absolute URI.
            if (!url.Equals(string.Empty))
            {
                webBrowserMyNokia.Url = new Uri(url);
            }
        }

        //Mini browser
        public void SetMiniBrowserUrl(string url)
        {
            // Same rule as SetMyNokiaBrowserUrl, applied to the small browser on the catalogs tab.
            if (!url.Equals(string.Empty))
            {
                miniWebBrowser.Url = new Uri(url);
            }
        }

        // Skinning
        public void AddMeToSkinningListener()
        {
            // Each call adds another copy of SkinnifyMe, and a duplicate copy would run twice on
            // every invocation. The constructor adds it once.
            SkinningListeners += new SkinningEvent(this.SkinnifyMe);
        }

        // Skinning
        public void SkinnifyMe()
        {
            // Background
            tabCatalogs.BackgroundImage = SkinGetter.GetColorSlide("COLOR4000", "COLOR4001", false);
            tabGuides.BackgroundImage = SkinGetter.GetColorSlide("COLOR4000", "COLOR4001", false);
            tabDownloads.BackgroundImage = SkinGetter.GetColorSlide("COLOR4000", "COLOR4001", false);
            tabNokia.BackgroundImage = SkinGetter.GetColorSlide("COLOR4000", "COLOR4001", false);

            PhoneImage = SkinGetter.GetBitmap("PNG2014");
            sidePicture.Image = SkinLoader.GetBitmap("PNG3002");
            sideTopPanel.BackgroundImage = SkinLoader.GetBitmap("PNG2000");
            sideTopPanel.ForeColor = SkinLoader.GetColor("COLOR2000");
            bottomPanel.BackgroundImage = SkinLoader.GetBitmap("PNG1022");
            bottomPanelEnd.BackgroundImage = SkinLoader.GetBitmap("PNG1023");
            resizePicture.BackgroundImage = SkinLoader.GetBitmap("PNG9077");
            leftPanel.BackgroundImage = SkinLoader.GetBitmap("PNG3000");
            // The online icon is set only when it has none. SetOnlineStatus owns this image after
            // start-up, so a skin refresh does not replace the current online or offline icon.
            if (onlineIcon.BackgroundImage == null)
            {
                onlineIcon.BackgroundImage = SkinLoader.GetBitmap("PNG10000");
            }

            mainMenu.BackgroundImage = SkinLoader.GetCombinedBitmap("PNG1003", "PNG1004", "PNG1005");
            mainMenu.ForeColor = SkinLoader.GetColor("COLOR1004");

            // Sidebar buttons
            homeBtn.ForeColor = SkinLoader.GetColor("COLOR3000");
            guidesBtn.ForeColor = SkinLoader.GetColor("COLOR3000");
            myDownloadsBtn.ForeColor = SkinLoader.GetColor("COLOR3000");
            myNokiaBtn.ForeColor = SkinLoader.GetColor("COLOR3000");

            //Notcompatible
            nonCompatiblePanel.BackgroundImage =
                    SkinGetter.GetColorSlide(Color.FromArgb(255, 255, 255), Color.FromArgb(219, 219, 219), true);

            //Main menu
            fileToolStripMenuItem.ForeColor = SkinLoader.GetColor("COLOR1004");
            viewToolStripMenuItem.ForeColor = SkinLoader.GetColor("COLOR1004");
            toolsToolStripMenuItem.ForeColor = SkinLoader.GetColor("COLOR1004");
            helpToolStripMenuItem.ForeColor = SkinLoader.GetColor("COLOR1004");

            // Every top-level and drop-down item is cast to ToolStripMenuItem. A separator or
            // other item type added to the menu would throw InvalidCastException here.
            foreach (ToolStripMenuItem topMenuItem in mainMenu.Items)
            {
                foreach (ToolStripMenuItem dropDownItem in topMenuItem.DropDownItems)
                {
                    dropDownItem.BackColor = SkinLoader.GetColor("COLOR1001");
                    dropDownItem.ForeColor = SkinLoader.GetColor("COLOR1004");
                }
            }

            // Clearing before resetSideBtnImage means the next GetOverlayIcon calls blend fresh
            // bitmaps from the current skin instead of the old one.
            m_IconCache.Clear();
            resetSideBtnImage();
        }

        public void AddNotification(string message)
        {
        }

        public void SetNonCompatibleDevice(bool visible)
        {
            m_showError = visible;
            incompatibleHeaderLabel.Text = Singletons.LangObj.GetString("ErrorMsg.Failed.NotCompatibleDeviceTitle");
            incompatibleLinkLabel.Text = Singletons.LangObj.GetString("ErrorMsg.Failed.NotCompatibleDevice");
            string incompatibleText = Singletons.LangObj.GetString("ErrorMsg.Failed.NotCompatibleDevice");
            int urlLeftBound = incompatibleText.IndexOf("http://");
            // The link is expected to end at the first space after the address. The test below
            // handles an address at the very end of the text, where no space follows.
            int urlRightBound = incompatibleText.IndexOf(" ", urlLeftBound);
            if (urlRightBound < 0)
            {
                urlRightBound = incompatibleText.Length;
            }
            string url = incompatibleText.Substring(urlLeftBound, urlRightBound - urlLeftBound);

            // Assigning LinkArea leaves the label with exactly one link, so Links[0] exists when
            // its LinkData is set on the next line.
            incompatibleLinkLabel.LinkArea = new LinkArea(urlLeftBound, urlRightBound - urlLeftBound);
            incompatibleLinkLabel.Links[0].LinkData = url;

            // Hiding first means that setting Visible to true raises VisibleChanged even when the
            // panel was already visible.
            nonCompatiblePanel.Visible = false; // Force calling visibleChanged event
            nonCompatiblePanel.Visible = visible;
            if (visible)
            {
                nonCompatiblePanel.BringToFront();
            }
            else
            {
                nonCompatiblePanel.SendToBack();
            }
        }

        /// <summary>
        /// Reuses the error panel for any message. title and message are first looked up as
        /// language keys, and the raw strings are used when the lookup gives an empty string. The
        /// default LinkArea removes the clickable range, so nothing in the text opens a link.
        /// </summary>
        public void ShowLargeErrorMessage(bool visible, string title, string message)
        {
            m_showError = visible;
            incompatibleHeaderLabel.Text = Singletons.LangObj.GetString(title);
            incompatibleLinkLabel.Text = Singletons.LangObj.GetString(message);

            if (incompatibleHeaderLabel.Text == String.Empty)
            {
                incompatibleHeaderLabel.Text = title;
            }
            if (incompatibleLinkLabel.Text == String.Empty)
            {
                incompatibleLinkLabel.Text = message;
            }

            nonCompatiblePanel.Visible = visible;

            incompatibleLinkLabel.LinkArea = new LinkArea();

            if (visible)
            {
                nonCompatiblePanel.BringToFront();
            }
            else
            {
                nonCompatiblePanel.SendToBack();
            }
        }

        /// <summary>
        /// Switches the catalogs tab into or out of a busy state. Entering busy mode hides every
        /// visible child and records it, and leaving restores the recorded children. The busy
        /// window's visibility, title and animation follow the busy flag on both paths.
        /// </summary>
        public void ShowBusyHomeAndCatalogs(string message, bool busy)
        {
            // While an error panel is up, busy changes are ignored entirely, so the error is not
            // covered and nothing is saved or restored.
            if(m_showError)
            {
                return;
            }
            if (busy)
            {
                if (nonCompatiblePanel.Visible)
                {
                    nonCompatiblePanel.Visible = false;
                }
                // browseWindow is hidden before the loop, so it is never recorded and is not shown
                // again when busy mode ends.
                browseWindow.Visible = false;
                //Store state of all visible windows because this will soon be the ONLY shown window
                foreach (Control window in tabCatalogs.Controls)
                {
                    // A repeated busy call records only controls that are visible now. Controls
                    // hidden by an earlier busy call keep their entries, so everything is still
                    // restored together.
                    if (!m_WindowVisibility.ContainsKey(window) && window.Visible)
                    {
                        m_WindowVisibility.Add(window, true);
                    }
                    else if (window.Visible)
                    {
                        m_WindowVisibility[window] = true;
                    }

                    if (window.Visible)
                    {
                        window.Visible = false;
                    }
                }
            }
            else if (m_WindowVisibility.Count > 0)
            {
                //When busy mode has finished restore the visible state of all available windows
                foreach(KeyValuePair<Control, bool> kp in m_WindowVisibility)
                {
                    kp.Key.Visible = kp.Value;
                }
                //Clear the dictionary so the restoration call works only once
                m_WindowVisibility.Clear();
            }

            // The busy window is itself a child of tabCatalogs. The loop or restore above may have
            // changed it, so its state is set here afterwards.
            busyWindowCatalogs.Visible = busy;
            busyWindowCatalogs.WindowTitle = message;
            busyWindowCatalogs.Animate(busy);

            // Refresh forces an immediate repaint, so the busy window appears before the long
            // operation that usually follows.
            this.Refresh();
        }

        /// <summary>
        /// Hiding the browse window brings back the small browser and the favourites list, which
        /// occupy the same right-hand area of the catalogs tab.
        /// </summary>
        public void HideMe(Control window)
        {
            window.Visible = false;
            if (window == browseWindow)
            {
                miniWebBrowser.Visible = true;
                this.FavouritesWindow.Visible = true;
            }
        }

        /// <summary>
        /// Brings a window to the front and hides the error panel. For a window on the catalogs tab
        /// it also hides every sibling except catalogWindow, which stays as the left column, so
        /// exactly one right-hand view remains.
        /// </summary>
        public void ShowMe(Control window)
        {
            window.Visible = true;
            window.BringToFront();
            if (nonCompatiblePanel.Visible)
            {
                nonCompatiblePanel.Visible = false;
            }
            if (tabCatalogs.Controls.Contains(window))
            {
                // Layout is suspended while children are hidden, so the tab lays out once on
                // ResumeLayout instead of once per hidden child.
                tabCatalogs.SuspendLayout();
                foreach (Control child in tabCatalogs.Controls)
                {
                    if (child != catalogWindow && child != window)
                    {
                        child.Visible = false;
                    }
                }
                tabCatalogs.ResumeLayout(true);
            }
        }

        /// <summary>
        /// Maps each sidebar button to its page index. The View menu handlers reuse this method by
        /// passing the matching button as sender. The restyle at the end runs even for an unknown
        /// sender, leaving the current page highlighted.
        /// </summary>
        private void sideBtn_Click(object sender, EventArgs e)
        {
            if (sender.Equals(homeBtn))
            {
                if (browseWindow.Visible)
                {
                    // Going home while the browse view is open closes it first, so the home page
                    // shows its default layout.
                    this.BrowseWindow.HideWindow();
                }
                tabControl.SelectTab(0);
            }
            else if (sender.Equals(guidesBtn))
            {
                tabControl.SelectTab(1);
            }
            else if (sender.Equals(myDownloadsBtn))
            {
                tabControl.SelectTab(2);
            }
            else if (sender.Equals(myNokiaBtn))
            {
                tabControl.SelectTab(3);
            }

            resetSideBtnImage();
        }

        public void OpenDownloadsWindow()
        {
            tabControl.SelectTab(2);
            resetSideBtnImage();
        }

        /// <summary>
        /// Highlights the hovered menu item and darkens its parent item's text, so the top-level
        /// menu stays readable while its drop-down is used.
        /// </summary>
        private void OnMouseEnterMenuItem(object sender, EventArgs e)
        {
            if (sender is ToolStripMenuItem)
            {
                ToolStripMenuItem source = (ToolStripMenuItem)sender;
                source.BackColor = SkinLoader.GetColor("COLOR1002");
                source.ForeColor = Color.Black;
                if (source.OwnerItem != null)
                {
                    source.OwnerItem.ForeColor = Color.Black;
                }
            }
        }

        /// <summary>
        /// Restores the skin colours set by SkinnifyMe, undoing OnMouseEnterMenuItem for the item
        /// and its parent.
        /// </summary>
        private void OnMouseLeaveMenuItem(object sender, EventArgs e)
        {
            if (sender is ToolStripMenuItem)
            {
                ToolStripMenuItem source = (ToolStripMenuItem)sender;
                source.BackColor = SkinLoader.GetColor("COLOR1001");
                source.ForeColor = SkinLoader.GetColor("COLOR1004");
                if (source.OwnerItem != null)
                {
                    source.OwnerItem.ForeColor = SkinLoader.GetColor("COLOR1004");
                }
            }
        }

        /// <summary>
        /// Gives the button of the selected page its highlighted bitmap and colour and the other
        /// three their normal ones. It must run after every SelectTab call, or the highlight shows
        /// the previous page. The guides and downloads buttons share one pair of skin bitmaps.
        /// </summary>
        private void resetSideBtnImage()
        {
            if (tabControl.SelectedIndex == 0)
            {
                homeBtn.BackgroundImage = SkinLoader.GetBitmap("PNG3004");
                homeBtn.ForeColor = SkinLoader.GetColor("COLOR3001");
            }
            else
            {
                homeBtn.BackgroundImage = SkinLoader.GetBitmap("PNG3003");
                homeBtn.ForeColor = SkinLoader.GetColor("COLOR3000");
            }

            if (tabControl.SelectedIndex == 1)
            {
                guidesBtn.BackgroundImage = SkinLoader.GetBitmap("PNG3006");
                guidesBtn.ForeColor = SkinLoader.GetColor("COLOR3001");
            }
            else
            {
                guidesBtn.BackgroundImage = SkinLoader.GetBitmap("PNG3005");
                guidesBtn.ForeColor = SkinLoader.GetColor("COLOR3000");
            }

            if (tabControl.SelectedIndex == 2)
            {
                myDownloadsBtn.BackgroundImage = SkinLoader.GetBitmap("PNG3006");
                myDownloadsBtn.ForeColor = SkinLoader.GetColor("COLOR3001");
            }
            else
            {
                myDownloadsBtn.BackgroundImage = SkinLoader.GetBitmap("PNG3005");
                myDownloadsBtn.ForeColor = SkinLoader.GetColor("COLOR3000");
            }

            if (tabControl.SelectedIndex == 3)
            {
                myNokiaBtn.BackgroundImage = SkinLoader.GetBitmap("PNG3008");
                myNokiaBtn.ForeColor = SkinLoader.GetColor("COLOR3001");
            }
            else
            {
                myNokiaBtn.BackgroundImage = SkinLoader.GetBitmap("PNG3007");
                myNokiaBtn.ForeColor = SkinLoader.GetColor("COLOR3000");
            }
        }

        /// <summary>
        /// Wired to SelectionChangeCommitted, which fires for user choices but not for changes made
        /// in code, so filling the combo does not switch phones. The handler passes the new
        /// position in the list.
        /// </summary>
        private void OnChangePhone(object sender, EventArgs e)
        {
            Singletons.ControllerObj.PhoneHandler.ChangePhone(((ComboBox)sender).SelectedIndex);
        }

        /// <summary>
        /// Invoke runs the controller handler on the UI thread and blocks the calling thread until
        /// that handler returns.
        /// </summary>
        public void OnUIEvent(CommandItem item, IEngine engine, ISettings settings)
        {
            this.Invoke(new CommandDelegate(m_Controller.OnUIEventInCurrentThread), new object[] { item, engine, settings });
        }

        public BrowseWindow BrowseWindow
        {
            get
            {
                return browseWindow;
            }
            set
            {

            }
        }

        public CatalogWindow CatalogWindow
        {
            get
            {
                return catalogWindow;
            }
            set
            {

            }
        }

        #region MainFormEvents

        /// <summary>
        /// When SoftKill is set, the close is cancelled on both paths. On confirmation, or when
        /// ForceKill skips the dialog, EndApplication takes over shutdown; on refusal the form
        /// simply stays open.
        /// </summary>
        private void OnExit(object sender, FormClosingEventArgs e)
        {
            if (SoftKill) // Soft kill needed becouse installing of application causes to Nokia Download! exiting
            {
                DialogResult res = DialogResult.OK;
                if(!ForceKill)
                {
                    res = BaseDialog.ShowYesNoDialog(this, "Nokia Download!", string.Empty, Singletons.LangObj.GetString("MessageBox.Exit"), string.Empty, string.Empty);
                }
                if (res == DialogResult.OK)
                {
                    e.Cancel = true;
                    Singletons.ControllerObj.EndApplication();
                }
                else
                {
                    e.Cancel = true;
                }
            }   
        }

        #endregion

        #region DeviceCommands

        private void getConnectedBtn_Click(object sender, EventArgs e)
        {
            StartGCWizard();
        }

        /// <summary>
        /// Always hides both memory bars and labels, so they must be shown again separately after a
        /// connect. It swaps the get-connected button for the connection icon and dims the device
        /// picture when disconnected.
        /// </summary>
        public void SetDeviceConnectionStatus(bool connected)
        {
            PhoneMemoryBarExternal.Visible = false;
            DeviceMemoryExternalLabel.Visible = false;
            PhoneMemoryBarInternal.Visible = false;
            DeviceMemoryInternalLabel.Visible = false;

            getConnectedBtn.Visible = !connected;
            connectionTypeImage.Visible = connected;
            myDownloadsWindow.DownloadTabs.ShowNotConnected(!connected);
            m_DimDeviceImage = !connected;
            // Assigning the same bitmap skips the rebuild in the setter but still applies the new
            // dim flag to PhoneImageBox.
            PhoneImage = PhoneImage;
        }

        //Is application online
        public void SetOnlineStatus(bool online)
        {
            // The online path only changes the icon and label. It does not hide the offline
            // message that the offline path places in the error panel.
            if (online)
            {
                onlineIcon.BackgroundImage = SkinLoader.GetBitmap("PNG10001");
                myOnlineStatusLabel.Text = Singletons.LangObj.GetString("ConnectionStatus.Online");
                myOnlineStatusLabel.ForeColor = SkinLoader.GetColor("COLOR1008");
            }
            else
            {
                // Offline mode reuses the error panel with connection text and clears its links so
                // nothing is clickable. It does not set m_showError, so a later busy call can
                // still hide the panel.
                incompatibleHeaderLabel.Text = Singletons.LangObj.GetString("ErrorMsg.Connection.OfflineHeader");
                incompatibleLinkLabel.Text = Singletons.LangObj.GetString("ErrorMsg.Connection.OfflineText");
                incompatibleLinkLabel.Links.Clear();
                nonCompatiblePanel.Visible = true;
                DetailsWindowCatalogs.Visible = false;
                this.PurchaseForm.Visible = false;

                onlineIcon.BackgroundImage = SkinLoader.GetBitmap("PNG10000");
                myOnlineStatusLabel.Text = Singletons.LangObj.GetString("ConnectionStatus.Offline");
                myOnlineStatusLabel.ForeColor = SkinLoader.GetColor("COLOR1008");
            }

            // The catalog list, browse view, favourites and small browser all follow the online
            // flag together.
            catalogWindow.Visible = online;
            browseWindow.Visible = online;
            this.FavouritesWindow.Visible = online;
            miniWebBrowser.Visible = online;
        }

        //Load device image bitmap (invisible normally)
        public void SetDeviceImageVisible(IDevice device, bool visible, bool connected)
        {
            try
            {
                // A device-specific picture is tried only for a non-null device with a non-empty
                // model name. Otherwise the current picture stays.
                if ((device != null) && (device.DeviceModel != null) && (!device.DeviceModel.Equals(String.Empty)))
                {
                    Bitmap deviceBmp = ReadDeviceImage(device.DeviceModel);
                    if (deviceBmp != null)
                    {
                        PhoneImage = deviceBmp;
                    }
                }
            }
            catch(Exception)
            {
                // If loading or dimming throws, the default skin picture is used instead, when the
                // skin provides one.
                Bitmap phoneImage = SkinLoader.GetBitmap("PNG2014");
                if (phoneImage != null)
                {
                    PhoneImage = phoneImage;
                }
            }
            finally
            {
                // A device that is not catalogs-compatible counts as disconnected here, so the
                // get-connected button stays visible for it.
                if(device != null && device.IsCatalogsCompatible == false)
                {
                    connected = false;
                }
                PhoneImageBox.Visible = visible;
                getConnectedBtn.Visible = !connected;
                // Invalidate followed by Update repaints the picture box at once, instead of
                // waiting for the next paint message.
                PhoneImageBox.Invalidate();
                PhoneImageBox.Update();
            }
        }

        /// <summary>
        /// Starts the wizard executable from the application folder. Any copy recorded in settings
        /// is asked to close first, so one instance is tracked. Every failure shows an error dialog
        /// and returns ALDAVO_ERROR_PROCESS_START_FAILED; a successful start returns
        /// ALDAVO_NO_ERROR.
        /// </summary>
        public AldavoError StartGCWizard()
        {
            try
            {
                string gcWizardPath = Folders.GetExecutingFolder() + Path.DirectorySeparatorChar + "GCWizard.exe";

                Process process = null;

                if ((process = Singletons.SettingsObj.GCWProcess) != null)
                {
                    try
                    {
                        // Looking the process up by Id throws ArgumentException when it is no
                        // longer running, and reading Id of an exited process can throw
                        // InvalidOperationException. Both are filtered below.
                        process = Process.GetProcessById(Singletons.SettingsObj.GCWProcess.Id);
                        // CloseMainWindow only asks the process to close its window, and Close
                        // releases this object's handle without waiting for the exit.
                        process.CloseMainWindow();
                        process.Close();
                        process = null;
                    }
                    catch (Exception ex) when (ex is ArgumentException || ex is InvalidOperationException)
                    {
                        // Process not running, or exited. Can ignore as we are doing fresh start anyway with new process
                        process = null;
                    }
                }
                // Every path above leaves process null, so a new instance is always started here
                // and recorded for the next call.
                if (process == null)
                    Singletons.SettingsObj.GCWProcess = Process.Start(gcWizardPath);

            }
            catch (Exception)
            {
                BaseDialog.ShowErrorDialog(Singletons.MainFormObj, "", "ErrorMsg.GCW.StartFailed");
                return AldavoError.ALDAVO_ERROR_PROCESS_START_FAILED;
            }

            return AldavoError.ALDAVO_NO_ERROR;
        }
        #endregion

        /// <summary>
        /// Looks for an archive named after the model in the devices folder; model "X1" gives
        /// "X1_device.zip". It falls back to the default skin picture when no image can be read.
        /// </summary>
        private Bitmap ReadDeviceImage(string deviceModelName)
        {
            Bitmap image = null;
            string archivePath = Folders.GetDevicesFolder() + Path.DirectorySeparatorChar + deviceModelName + "_device.zip";

            if ((image = ReadDeviceImageFromArchive(archivePath)) == null)
            {
                image = SkinLoader.GetBitmap("PNG2014");
            }

            return image;
        }

        /// <summary>
        /// Swallows every exception and returns null, so callers see a missing or unreadable
        /// archive only as the absence of an image.
        /// </summary>
        private Bitmap ReadDeviceImageFromArchive(string archiveName)
        {
            ZipDeviceReader reader = new ZipDeviceReader();
            Bitmap image = null;

            try
            {
                // The image is read only when OpenArchive returns OK. CloseArchive runs in every
                // case, including a failed open.
                if (reader.OpenArchive(archiveName, null) == (uint)AldavoError.OK)
                {
                    image = reader.GetDeviceImage();
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                reader.CloseArchive();
            }

            return image;
        }

        public bool ShowError
        {
            get { return m_showError; }
        }

        #region Device picture testing

        /// <summary>
        /// The setter rebuilds the dimmed copy only for a new bitmap reference, then shows the full
        /// or dimmed copy according to m_DimDeviceImage. Assigning the current value just reapplies
        /// that choice.
        /// </summary>
        public Bitmap PhoneImage
        {
            get
            {
                return m_DeviceImage;
            }
            set
            {
                if (m_DeviceImage != value) // New image
                {
                    m_DeviceImage = value;
                    m_DeviceImageDimmed = new Bitmap(m_DeviceImage);
                    for (int y = 0; y < m_DeviceImageDimmed.Height; y++)
                    {
                        for (int x = 0; x < m_DeviceImageDimmed.Width; x++)
                        {
                            // Pixels with alpha 0 keep the transparent value they got from the
                            // copy. Every other pixel keeps its colour but gets alpha 64; for
                            // example, an opaque (R 200, G 100, B 50) pixel becomes (alpha 64, R
                            // 200, G 100, B 50).
                            Color oldColor = m_DeviceImage.GetPixel(x, y);
                            if (oldColor.A > 0)
                            {
                                m_DeviceImageDimmed.SetPixel(x, y, Color.FromArgb(64, oldColor.R, oldColor.G, oldColor.B));
                            }
                        }
                    }
                }

                if (m_DimDeviceImage)
                {
                    PhoneImageBox.Image = m_DeviceImageDimmed;
                }
                else
                {
                    PhoneImageBox.Image = m_DeviceImage;
                }
            }
        }

        #endregion



        #region new file
        private void MainForm_Paint(object sender, PaintEventArgs e)
        {
        }

        /// <summary>
        /// Draws a custom frame over the whole window, including the non-client area, through the
        /// window device context. The context is released after the Graphics object is disposed,
        /// and drawing stops if no context is returned.
        /// </summary>
        private void DrawMainFormTitleAndBorders()
        {
            IntPtr hdc = Win32API.GetWindowDC(Singletons.MainFormObj.Handle);

            if (hdc == IntPtr.Zero)
                return;

            Graphics graphics = Graphics.FromHdc(hdc);

            // Move and resize title bar to cover borders and original title and system buttons

            Rectangle rect = new Rectangle(new Point(0, 0), Singletons.MainFormObj.Size);
            Pen borderPen = new Pen(SkinLoader.GetColor("COLOR1000"));
            borderPen.Width = 8;
            graphics.DrawRectangle(borderPen, new Rectangle(new Point(0, 0), new Size(rect.Width, rect.Height)));

            // Border and title sizes are derived from the outer and client sizes. For a 1110-wide
            // window with a 1094-wide client the border is 8, and with heights 803 and 765 the
            // title is 803 - 765 - 8 = 30 pixels.
            int borderWidth = (Singletons.MainFormObj.Width - Singletons.MainFormObj.ClientSize.Width) / 2;
            int titleHeight = Singletons.MainFormObj.Height - Singletons.MainFormObj.ClientSize.Height - borderWidth;


            Bitmap topBitmap = SkinLoader.GetCombinedBitmap("PNG1000", "PNG1001", "PNG1002");
            graphics.DrawImage(topBitmap, new Rectangle(0, 0, rect.Width, titleHeight));

            Icon logo = Singletons.MainFormObj.Icon;
            // The logo is a square half the title height; a 30-pixel title gives a 15 x 15 icon at
            // (10, 8).
            Rectangle logoPos = new Rectangle(10, 8, titleHeight / 2, titleHeight / 2);
            graphics.DrawIcon(logo, logoPos);

            Font titleFont = new Font("Nokia Sans", 10, FontStyle.Bold);
            SolidBrush titleBrush = new SolidBrush(Color.White);
            Point fontPos = new Point(36, 6);

            string myTitle = Singletons.MainFormObj.Text;

            graphics.DrawString(myTitle, titleFont, titleBrush, fontPos);

            DrawSystemButtons(ref graphics);

            graphics.Dispose();

            Win32API.ReleaseDC(Singletons.MainFormObj.Handle, hdc);
        }

        /// <summary>
        /// Draws three 18-pixel button images right to left, 5 pixels from the window's right edge
        /// and 8 from its top. In a 1100-wide window they start at x 1077, 1059 and 1041.
        /// </summary>
        static void DrawSystemButtons(ref Graphics graphics)
        {
            int buttonSize = 18;
            int rightMargin = 5;

            Bitmap btnSource = SkinLoader.GetBitmap("PNG1009");
            Rectangle btnPos = new Rectangle(Singletons.MainFormObj.Width - rightMargin - buttonSize, 8, buttonSize, buttonSize);

            graphics.DrawImage(btnSource, btnPos);

            btnSource = SkinLoader.GetBitmap("PNG1008");
            btnPos = new Rectangle(Singletons.MainFormObj.Width - rightMargin - buttonSize * 2, 8, buttonSize, buttonSize);

            graphics.DrawImage(btnSource, btnPos);

            btnSource = SkinLoader.GetBitmap("PNG1006");
            btnPos = new Rectangle(Singletons.MainFormObj.Width - rightMargin - buttonSize * 3, 8, buttonSize, buttonSize);

            graphics.DrawImage(btnSource, btnPos);
        }

        #endregion new file
        #region commandGroupMenu
        private void homeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            sideBtn_Click(homeBtn, e);
        }

        private void guidesManualsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            sideBtn_Click(guidesBtn, e);
        }

        private void myDownloadsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            sideBtn_Click(myDownloadsBtn, e);
        }

        private void myNokiaToolStripMenuItem_Click(object sender, EventArgs e)
        {
            sideBtn_Click(myNokiaBtn, e);
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Queues two engine commands in this order, a content update and then a device refresh,
        /// and registers each returned ticket with the controller so their results are recognised
        /// when they arrive.
        /// </summary>
        private void refreshContentToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CommandItem updateManager = new CommandItem(ECommandNumber.ECmdUpdateManager);
            Singletons.ControllerObj.MakeTicketKnown(Singletons.EngineObj.EnqueueCommand(updateManager));

            CommandItem refreshDevices = new CommandItem(ECommandNumber.ECmdGetDevices);
            Singletons.ControllerObj.MakeTicketKnown(Singletons.EngineObj.EnqueueCommand(refreshDevices));
        }

        void OnClickIncompatibleDeviceLink(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // LinkData holds the URL stored by SetNonCompatibleDevice. The other error paths leave
            // no link to click.
            Shell.Open(e.Link.LinkData.ToString());
        }

        private void addNewDeviceToolStripMenuItem_Click(object sender, EventArgs e)
        {
            StartGCWizard();
        }

        private void renameDeviceToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The rename dialog opens only when an active device with a friendly name exists;
            // otherwise the menu item does nothing.
            if ((Singletons.ControllerObj.ActiveDevice != null) && (Singletons.ControllerObj.ActiveDevice.FriendlyName != null))
            {
                RenameDeviceDialog dlg = new RenameDeviceDialog();
                dlg.ShowDialog();
            }
        }

        private void deleteDeviceToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DeletePhone dlg = new DeletePhone();
            // The dialog lists the combo entries in combo order, so the index it returns is passed
            // straight to DeleteDevice as a position in that order. Each item is read as a string.
            foreach (string phoneName in phoneCombo.Items)
            {
                dlg.AddPhone(phoneName);
            }
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                Singletons.ControllerObj.PhoneHandler.DeleteDevice(dlg.GetSelectedIndex());
            }
        }

        private void aboutNokiaDownloadToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AboutDialog dlg = new AboutDialog();
            dlg.ShowDialog();
        }

        //Delete favorites
        private void OnDeleteFavorites(object sender, EventArgs e)
        {
            // The favourites window supplies names, icons and tags as three lists, which the
            // dialog reads together by position. Only the tags of the chosen entries come back.
            DeleteFavorites dlg = new DeleteFavorites();
            dlg.AddFavorites(FavouritesWindow.GetFavoriteNames(), FavouritesWindow.GetFavoriteIcons(), FavouritesWindow.GetFavoriteTags());
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                List<object> selectedFavorites = dlg.GetSelectedTags();
                if (selectedFavorites.Count > 0)
                {
                    DialogResult confirmDialogResult = BaseDialog.ShowConfirmationDialog(Singletons.MainFormObj, "Nokia Download!", "", Singletons.LangObj.GetString("MessageBox.Deletefavorites"), "", "");
                    // The event fires only after a second confirmation and only when a handler is
                    // attached; it receives the tag list as its target.
                    if (DeleteFavoritesEvent != null && confirmDialogResult == DialogResult.OK)
                    {
                        DeleteFavoritesEvent(selectedFavorites, this);
                    }
                }
            }
        }

        //Help topics menu item
        private void onHelpTopicsMenuItem(object sender, EventArgs e)
        {
            // The help file name is built from the help folder, the fixed prefix
            // "Download_For_PC_", the current Language setting and ".chm".
            string helpFilePath = Folders.GetHelpFolder() + "\\Download_For_PC_" + Singletons.SettingsObj.Language + ".chm";
            Help.ShowHelp(this, helpFilePath);
        }

        private void settingsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SettingsDialog dlg = new SettingsDialog();
            dlg.ShowDialog();
        }

        /// <summary>
        /// Opens the notification area to about a fifth of the client height; a 765-pixel client
        /// gives 765 - 153 = 612 as the splitter position. The splitter only moves up, so an area
        /// already larger than that is left alone.
        /// </summary>
        public void expandMainSplitContainer()
        {
            //Try to adapt total height of notification till to 5th
            int splitDistancePos = this.ClientRectangle.Height - this.ClientRectangle.Height / 5;
            if (mainSplitContainer.SplitterDistance >= splitDistancePos)
            {
                mainSplitContainer.SplitterDistance = splitDistancePos;
            }

        }

        public void collapseMainSplitContainer()
        {
            // Panel2MinSize is 0 in InitializeComponent, which allows the splitter to sit at the
            // full height and hide the bottom panel completely.
            mainSplitContainer.SplitterDistance = this.ClientRectangle.Height;
        }

        /// <summary>
        /// Counts only NotificationItem controls in the notifications panel, skipping any other
        /// child controls.
        /// </summary>
        public int countNotificationItems()
        {
            int items = 0;
            foreach (Control control in myNotificationsWindow.myBgPanel.Controls)
            {
                if (control is NotificationItem)
                {
                    items++;
                }
            }

            return items;

        }

        /// <summary>
        /// Counts only DownloadsItem controls in the downloads strip, skipping any other child
        /// controls.
        /// </summary>
        public int countDownloadStatusItems()
        {
            int items = 0;
            foreach (Control control in myDownloadsPanel.myBackPanel.Controls)
            {
                if (control is DownloadsItem)
                {
                    items++;
                }
            }

            return items;

        }

        public void DimUI(bool isDimmed)
        {
        }
        #endregion

        /// <summary>
        /// Disposes the designer component container before the base form releases its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and lays out every control, menu item and event wiring. Its text and fonts are
        /// defaults that the constructor and SkinnifyMe overwrite afterwards. The order of the four
        /// TabPage additions fixes the page indices used by SelectTab.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.mainMenu = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.viewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.homeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.guidesManualsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.myDownloadsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.myNokiaToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.renameDeviceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.addNewDeviceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteDeviceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.refreshContentToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteFavouritesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.settingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpTopicsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.aboutNokiaDownloadToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.sidePicture = new System.Windows.Forms.PictureBox();
            this.myNokiaBtn = new System.Windows.Forms.Button();
            this.myDownloadsBtn = new System.Windows.Forms.Button();
            this.guidesBtn = new System.Windows.Forms.Button();
            this.homeBtn = new System.Windows.Forms.Button();
            this.PhoneImageBox = new System.Windows.Forms.PictureBox();
            this.phoneCombo = new System.Windows.Forms.ComboBox();
            this.leftPanel = new System.Windows.Forms.Panel();
            this.sideTopPanel = new System.Windows.Forms.Panel();
            this.connectionTypeImage = new System.Windows.Forms.PictureBox();
            this.DeviceMemoryExternalLabel = new System.Windows.Forms.Label();
            this.DeviceMemoryInternalLabel = new System.Windows.Forms.Label();
            this.PhoneMemoryBarInternal = new Aldavo.StdUI.PhoneMemoryBar();
            this.PhoneMemoryBarExternal = new Aldavo.StdUI.PhoneMemoryBar();
            this.deviceProgress = new System.Windows.Forms.PictureBox();
            this.getConnectedBtn = new AldavoButton();
            this.bottomPanel = new System.Windows.Forms.Panel();
            this.onlineIcon = new System.Windows.Forms.PictureBox();
            this.myOnlineStatusLabel = new System.Windows.Forms.Label();
            this.backgroundPanel = new System.Windows.Forms.Panel();
            this.mainSplitContainer = new System.Windows.Forms.SplitContainer();
            this.mainPanel = new System.Windows.Forms.Panel();
            this.tabControl = new System.Windows.Forms.TabControl();
            this.tabCatalogs = new System.Windows.Forms.TabPage();
            this.nonCompatiblePanel = new System.Windows.Forms.Panel();
            this.incompatibleLinkLabel = new System.Windows.Forms.LinkLabel();
            this.incompatibleHeaderLabel = new System.Windows.Forms.Button();
            this.FavouritesWindow = new Aldavo.StdUI.FavouritesWindow();
            this.miniWebBrowser = new System.Windows.Forms.WebBrowser();
            this.PurchaseForm = new Aldavo.StdUI.PurchaseForm();
            this.disclaimerWindow = new Aldavo.StdUI.DisclaimerWindow();
            this.catalogWindow = new Aldavo.StdUI.CatalogWindow();
            this.DetailsWindowCatalogs = new Aldavo.StdUI.ContentDetailsWindow();
            this.browseWindow = new Aldavo.StdUI.BrowseWindow();
            this.busyWindowCatalogs = new Aldavo.StdUI.BusyWindow();
            this.tabGuides = new System.Windows.Forms.TabPage();
            this.guideWindow = new Aldavo.StdUI.SubWindow();
            this.tabDownloads = new System.Windows.Forms.TabPage();
            this.myDownloadsWindow = new Aldavo.StdUI.MyDownloadsWindow();
            this.tabNokia = new System.Windows.Forms.TabPage();
            this.webBrowserMyNokia = new System.Windows.Forms.WebBrowser();
            this.MyNokiaWindow = new Aldavo.StdUI.SubWindow();
            this.notificationsSplitContainer = new System.Windows.Forms.SplitContainer();
            this.myNotificationsWindow = new Aldavo.StdUI.NotificationsWindow();
            this.myDownloadsPanel = new Aldavo.StdUI.DownloadsWindow();
            this.bottomPanelEnd = new System.Windows.Forms.Panel();
            this.resizePicture = new System.Windows.Forms.PictureBox();
            this.mainMenu.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.sidePicture)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.PhoneImageBox)).BeginInit();
            this.leftPanel.SuspendLayout();
            this.sideTopPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.connectionTypeImage)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.deviceProgress)).BeginInit();
            this.bottomPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.onlineIcon)).BeginInit();
            this.backgroundPanel.SuspendLayout();
            this.mainSplitContainer.Panel1.SuspendLayout();
            this.mainSplitContainer.Panel2.SuspendLayout();
            this.mainSplitContainer.SuspendLayout();
            this.mainPanel.SuspendLayout();
            this.tabControl.SuspendLayout();
            this.tabCatalogs.SuspendLayout();
            this.nonCompatiblePanel.SuspendLayout();
            this.tabGuides.SuspendLayout();
            this.tabDownloads.SuspendLayout();
            this.tabNokia.SuspendLayout();
            this.notificationsSplitContainer.Panel1.SuspendLayout();
            this.notificationsSplitContainer.Panel2.SuspendLayout();
            this.notificationsSplitContainer.SuspendLayout();
            this.bottomPanelEnd.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.resizePicture)).BeginInit();
            this.SuspendLayout();
            // 
            // mainMenu
            // 
            this.mainMenu.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.mainMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.viewToolStripMenuItem,
            this.toolsToolStripMenuItem,
            this.helpToolStripMenuItem});
            this.mainMenu.Location = new System.Drawing.Point(0, 0);
            this.mainMenu.Name = "mainMenu";
            this.mainMenu.Size = new System.Drawing.Size(1094, 24);
            this.mainMenu.TabIndex = 0;
            this.mainMenu.Text = "mainMenu";
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.exitToolStripMenuItem});
            this.fileToolStripMenuItem.ForeColor = System.Drawing.SystemColors.ControlLightLight;
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Size = new System.Drawing.Size(35, 20);
            this.fileToolStripMenuItem.Text = "&File";
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.BackColor = System.Drawing.SystemColors.ControlDarkDark;
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Size = new System.Drawing.Size(103, 22);
            this.exitToolStripMenuItem.Text = "Exit";
            this.exitToolStripMenuItem.MouseLeave += new System.EventHandler(this.OnMouseLeaveMenuItem);
            this.exitToolStripMenuItem.MouseEnter += new System.EventHandler(this.OnMouseEnterMenuItem);
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // viewToolStripMenuItem
            // 
            this.viewToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.homeToolStripMenuItem,
            this.guidesManualsToolStripMenuItem,
            this.myDownloadsToolStripMenuItem,
            this.myNokiaToolStripMenuItem});
            this.viewToolStripMenuItem.ForeColor = System.Drawing.SystemColors.ControlLightLight;
            this.viewToolStripMenuItem.Name = "viewToolStripMenuItem";
            this.viewToolStripMenuItem.Size = new System.Drawing.Size(41, 20);
            this.viewToolStripMenuItem.Text = "&View";
            // 
            // homeToolStripMenuItem
            // 
            this.homeToolStripMenuItem.BackColor = System.Drawing.SystemColors.ControlDarkDark;
            this.homeToolStripMenuItem.Name = "homeToolStripMenuItem";
            this.homeToolStripMenuItem.Size = new System.Drawing.Size(159, 22);
            this.homeToolStripMenuItem.Text = "Home";
            this.homeToolStripMenuItem.MouseLeave += new System.EventHandler(this.OnMouseLeaveMenuItem);
            this.homeToolStripMenuItem.MouseEnter += new System.EventHandler(this.OnMouseEnterMenuItem);
            this.homeToolStripMenuItem.Click += new System.EventHandler(this.homeToolStripMenuItem_Click);
            // 
            // guidesManualsToolStripMenuItem
            // 
            this.guidesManualsToolStripMenuItem.BackColor = System.Drawing.SystemColors.ControlDarkDark;
            this.guidesManualsToolStripMenuItem.Name = "guidesManualsToolStripMenuItem";
            this.guidesManualsToolStripMenuItem.Size = new System.Drawing.Size(159, 22);
            this.guidesManualsToolStripMenuItem.Text = "Guides Manuals";
            this.guidesManualsToolStripMenuItem.MouseLeave += new System.EventHandler(this.OnMouseLeaveMenuItem);
            this.guidesManualsToolStripMenuItem.MouseEnter += new System.EventHandler(this.OnMouseEnterMenuItem);
            this.guidesManualsToolStripMenuItem.Click += new System.EventHandler(this.guidesManualsToolStripMenuItem_Click);
            // 
            // myDownloadsToolStripMenuItem
            // 
            this.myDownloadsToolStripMenuItem.BackColor = System.Drawing.SystemColors.ControlDarkDark;
            this.myDownloadsToolStripMenuItem.Name = "myDownloadsToolStripMenuItem";
            this.myDownloadsToolStripMenuItem.Size = new System.Drawing.Size(159, 22);
            this.myDownloadsToolStripMenuItem.Text = "My Downloads";
            this.myDownloadsToolStripMenuItem.MouseLeave += new System.EventHandler(this.OnMouseLeaveMenuItem);
            this.myDownloadsToolStripMenuItem.MouseEnter += new System.EventHandler(this.OnMouseEnterMenuItem);
            this.myDownloadsToolStripMenuItem.Click += new System.EventHandler(this.myDownloadsToolStripMenuItem_Click);
            // 
            // myNokiaToolStripMenuItem
            // 
            this.myNokiaToolStripMenuItem.BackColor = System.Drawing.SystemColors.ControlDarkDark;
            this.myNokiaToolStripMenuItem.Name = "myNokiaToolStripMenuItem";
            this.myNokiaToolStripMenuItem.Size = new System.Drawing.Size(159, 22);
            this.myNokiaToolStripMenuItem.Text = "My Nokia";
            this.myNokiaToolStripMenuItem.MouseLeave += new System.EventHandler(this.OnMouseLeaveMenuItem);
            this.myNokiaToolStripMenuItem.MouseEnter += new System.EventHandler(this.OnMouseEnterMenuItem);
            this.myNokiaToolStripMenuItem.Click += new System.EventHandler(this.myNokiaToolStripMenuItem_Click);
            // 
            // toolsToolStripMenuItem
            // 
            this.toolsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.renameDeviceToolStripMenuItem,
            this.addNewDeviceToolStripMenuItem,
            this.deleteDeviceToolStripMenuItem,
            this.refreshContentToolStripMenuItem,
            this.deleteFavouritesToolStripMenuItem,
            this.settingsToolStripMenuItem});
            this.toolsToolStripMenuItem.ForeColor = System.Drawing.SystemColors.ControlLightLight;
            this.toolsToolStripMenuItem.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.toolsToolStripMenuItem.Name = "toolsToolStripMenuItem";
            this.toolsToolStripMenuItem.Size = new System.Drawing.Size(44, 20);
            this.toolsToolStripMenuItem.Text = "&Tools";
            // 
            // renameDeviceToolStripMenuItem
            // 
            this.renameDeviceToolStripMenuItem.BackColor = System.Drawing.SystemColors.ControlDarkDark;
            this.renameDeviceToolStripMenuItem.Name = "renameDeviceToolStripMenuItem";
            this.renameDeviceToolStripMenuItem.Size = new System.Drawing.Size(168, 22);
            this.renameDeviceToolStripMenuItem.Text = "Rename device";
            this.renameDeviceToolStripMenuItem.MouseLeave += new System.EventHandler(this.OnMouseLeaveMenuItem);
            this.renameDeviceToolStripMenuItem.MouseEnter += new System.EventHandler(this.OnMouseEnterMenuItem);
            this.renameDeviceToolStripMenuItem.Click += new System.EventHandler(this.renameDeviceToolStripMenuItem_Click);
            // 
            // addNewDeviceToolStripMenuItem
            // 
            this.addNewDeviceToolStripMenuItem.BackColor = System.Drawing.SystemColors.ControlDarkDark;
            this.addNewDeviceToolStripMenuItem.Name = "addNewDeviceToolStripMenuItem";
            this.addNewDeviceToolStripMenuItem.Size = new System.Drawing.Size(168, 22);
            this.addNewDeviceToolStripMenuItem.Text = "Add new device";
            this.addNewDeviceToolStripMenuItem.MouseLeave += new System.EventHandler(this.OnMouseLeaveMenuItem);
            this.addNewDeviceToolStripMenuItem.MouseEnter += new System.EventHandler(this.OnMouseEnterMenuItem);
            this.addNewDeviceToolStripMenuItem.Click += new System.EventHandler(this.addNewDeviceToolStripMenuItem_Click);
            // 
            // deleteDeviceToolStripMenuItem
            // 
            this.deleteDeviceToolStripMenuItem.BackColor = System.Drawing.SystemColors.ControlDarkDark;
            this.deleteDeviceToolStripMenuItem.Name = "deleteDeviceToolStripMenuItem";
            this.deleteDeviceToolStripMenuItem.Size = new System.Drawing.Size(168, 22);
            this.deleteDeviceToolStripMenuItem.Text = "Delete device";
            this.deleteDeviceToolStripMenuItem.MouseLeave += new System.EventHandler(this.OnMouseLeaveMenuItem);
            this.deleteDeviceToolStripMenuItem.MouseEnter += new System.EventHandler(this.OnMouseEnterMenuItem);
            this.deleteDeviceToolStripMenuItem.Click += new System.EventHandler(this.deleteDeviceToolStripMenuItem_Click);
            // 
            // refreshContentToolStripMenuItem
            // 
            this.refreshContentToolStripMenuItem.BackColor = System.Drawing.SystemColors.ControlDarkDark;
            this.refreshContentToolStripMenuItem.Name = "refreshContentToolStripMenuItem";
            this.refreshContentToolStripMenuItem.Size = new System.Drawing.Size(168, 22);
            this.refreshContentToolStripMenuItem.Text = "Refresh content";
            this.refreshContentToolStripMenuItem.MouseLeave += new System.EventHandler(this.OnMouseLeaveMenuItem);
            this.refreshContentToolStripMenuItem.MouseEnter += new System.EventHandler(this.OnMouseEnterMenuItem);
            this.refreshContentToolStripMenuItem.Click += new System.EventHandler(this.refreshContentToolStripMenuItem_Click);
            // 
            // deleteFavouritesToolStripMenuItem
            // 
            this.deleteFavouritesToolStripMenuItem.BackColor = System.Drawing.SystemColors.ControlDarkDark;
            this.deleteFavouritesToolStripMenuItem.Name = "deleteFavouritesToolStripMenuItem";
            this.deleteFavouritesToolStripMenuItem.Size = new System.Drawing.Size(168, 22);
            this.deleteFavouritesToolStripMenuItem.Text = "Delete favourites";
            this.deleteFavouritesToolStripMenuItem.MouseLeave += new System.EventHandler(this.OnMouseLeaveMenuItem);
            this.deleteFavouritesToolStripMenuItem.MouseEnter += new System.EventHandler(this.OnMouseEnterMenuItem);
            this.deleteFavouritesToolStripMenuItem.Click += new System.EventHandler(this.OnDeleteFavorites);
            // 
            // settingsToolStripMenuItem
            // 
            this.settingsToolStripMenuItem.BackColor = System.Drawing.SystemColors.ControlDarkDark;
            this.settingsToolStripMenuItem.Name = "settingsToolStripMenuItem";
            this.settingsToolStripMenuItem.Size = new System.Drawing.Size(168, 22);
            this.settingsToolStripMenuItem.Text = "Settings";
            this.settingsToolStripMenuItem.MouseLeave += new System.EventHandler(this.OnMouseLeaveMenuItem);
            this.settingsToolStripMenuItem.MouseEnter += new System.EventHandler(this.OnMouseEnterMenuItem);
            this.settingsToolStripMenuItem.Click += new System.EventHandler(this.settingsToolStripMenuItem_Click);
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.helpTopicsToolStripMenuItem,
            this.aboutNokiaDownloadToolStripMenuItem});
            this.helpToolStripMenuItem.ForeColor = System.Drawing.SystemColors.ControlLightLight;
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            this.helpToolStripMenuItem.Size = new System.Drawing.Size(40, 20);
            this.helpToolStripMenuItem.Text = "H&elp";
            // 
            // helpTopicsToolStripMenuItem
            // 
            this.helpTopicsToolStripMenuItem.BackColor = System.Drawing.SystemColors.ControlDarkDark;
            this.helpTopicsToolStripMenuItem.Name = "helpTopicsToolStripMenuItem";
            this.helpTopicsToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.F1;
            this.helpTopicsToolStripMenuItem.Size = new System.Drawing.Size(197, 22);
            this.helpTopicsToolStripMenuItem.Text = "Help topics";
            this.helpTopicsToolStripMenuItem.MouseLeave += new System.EventHandler(this.OnMouseLeaveMenuItem);
            this.helpTopicsToolStripMenuItem.MouseEnter += new System.EventHandler(this.OnMouseEnterMenuItem);
            this.helpTopicsToolStripMenuItem.Click += new System.EventHandler(this.onHelpTopicsMenuItem);
            // 
            // aboutNokiaDownloadToolStripMenuItem
            // 
            this.aboutNokiaDownloadToolStripMenuItem.BackColor = System.Drawing.SystemColors.ControlDarkDark;
            this.aboutNokiaDownloadToolStripMenuItem.Name = "aboutNokiaDownloadToolStripMenuItem";
            this.aboutNokiaDownloadToolStripMenuItem.Size = new System.Drawing.Size(197, 22);
            this.aboutNokiaDownloadToolStripMenuItem.Text = "About Nokia Download!";
            this.aboutNokiaDownloadToolStripMenuItem.MouseLeave += new System.EventHandler(this.OnMouseLeaveMenuItem);
            this.aboutNokiaDownloadToolStripMenuItem.MouseEnter += new System.EventHandler(this.OnMouseEnterMenuItem);
            this.aboutNokiaDownloadToolStripMenuItem.Click += new System.EventHandler(this.aboutNokiaDownloadToolStripMenuItem_Click);
            // 
            // sidePicture
            // 
            this.sidePicture.BackColor = System.Drawing.Color.Transparent;
            this.sidePicture.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.sidePicture.Location = new System.Drawing.Point(0, 525);
            this.sidePicture.Name = "sidePicture";
            this.sidePicture.Size = new System.Drawing.Size(226, 180);
            this.sidePicture.TabIndex = 8;
            this.sidePicture.TabStop = false;
            // 
            // myNokiaBtn
            // 
            this.myNokiaBtn.BackColor = System.Drawing.Color.Transparent;
            this.myNokiaBtn.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.myNokiaBtn.Cursor = System.Windows.Forms.Cursors.Hand;
            this.myNokiaBtn.FlatAppearance.BorderSize = 0;
            this.myNokiaBtn.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.myNokiaBtn.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.myNokiaBtn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.myNokiaBtn.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.myNokiaBtn.Location = new System.Drawing.Point(0, 382);
            this.myNokiaBtn.Margin = new System.Windows.Forms.Padding(0);
            this.myNokiaBtn.Name = "myNokiaBtn";
            this.myNokiaBtn.Size = new System.Drawing.Size(226, 34);
            this.myNokiaBtn.TabIndex = 8;
            this.myNokiaBtn.Text = "My &Nokia";
            this.myNokiaBtn.UseVisualStyleBackColor = false;
            this.myNokiaBtn.Click += new System.EventHandler(this.sideBtn_Click);
            // 
            // myDownloadsBtn
            // 
            this.myDownloadsBtn.BackColor = System.Drawing.Color.Transparent;
            this.myDownloadsBtn.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.myDownloadsBtn.Cursor = System.Windows.Forms.Cursors.Hand;
            this.myDownloadsBtn.FlatAppearance.BorderSize = 0;
            this.myDownloadsBtn.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.myDownloadsBtn.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.myDownloadsBtn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.myDownloadsBtn.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.myDownloadsBtn.Location = new System.Drawing.Point(0, 348);
            this.myDownloadsBtn.Margin = new System.Windows.Forms.Padding(0);
            this.myDownloadsBtn.Name = "myDownloadsBtn";
            this.myDownloadsBtn.Size = new System.Drawing.Size(226, 34);
            this.myDownloadsBtn.TabIndex = 7;
            this.myDownloadsBtn.Text = "&My Downloads";
            this.myDownloadsBtn.UseVisualStyleBackColor = false;
            this.myDownloadsBtn.Click += new System.EventHandler(this.sideBtn_Click);
            // 
            // guidesBtn
            // 
            this.guidesBtn.BackColor = System.Drawing.Color.Transparent;
            this.guidesBtn.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.guidesBtn.Cursor = System.Windows.Forms.Cursors.Hand;
            this.guidesBtn.FlatAppearance.BorderSize = 0;
            this.guidesBtn.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.guidesBtn.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.guidesBtn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.guidesBtn.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.guidesBtn.Location = new System.Drawing.Point(0, 314);
            this.guidesBtn.Margin = new System.Windows.Forms.Padding(0);
            this.guidesBtn.Name = "guidesBtn";
            this.guidesBtn.Size = new System.Drawing.Size(226, 34);
            this.guidesBtn.TabIndex = 6;
            this.guidesBtn.Text = "&Guides && Manuals";
            this.guidesBtn.UseVisualStyleBackColor = false;
            this.guidesBtn.Click += new System.EventHandler(this.sideBtn_Click);
            // 
            // homeBtn
            // 
            this.homeBtn.BackColor = System.Drawing.Color.Transparent;
            this.homeBtn.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.homeBtn.Cursor = System.Windows.Forms.Cursors.Hand;
            this.homeBtn.FlatAppearance.BorderSize = 0;
            this.homeBtn.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.homeBtn.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.homeBtn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.homeBtn.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.homeBtn.Location = new System.Drawing.Point(0, 277);
            this.homeBtn.Margin = new System.Windows.Forms.Padding(0);
            this.homeBtn.Name = "homeBtn";
            this.homeBtn.Size = new System.Drawing.Size(226, 37);
            this.homeBtn.TabIndex = 5;
            this.homeBtn.Text = "&Home";
            this.homeBtn.UseVisualStyleBackColor = false;
            this.homeBtn.Click += new System.EventHandler(this.sideBtn_Click);
            // 
            // PhoneImageBox
            // 
            this.PhoneImageBox.BackColor = System.Drawing.Color.Transparent;
            this.PhoneImageBox.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.PhoneImageBox.Location = new System.Drawing.Point(63, 40);
            this.PhoneImageBox.Margin = new System.Windows.Forms.Padding(0);
            this.PhoneImageBox.Name = "PhoneImageBox";
            this.PhoneImageBox.Size = new System.Drawing.Size(93, 152);
            this.PhoneImageBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.PhoneImageBox.TabIndex = 1;
            this.PhoneImageBox.TabStop = false;
            // 
            // phoneCombo
            // 
            this.phoneCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.phoneCombo.FormattingEnabled = true;
            this.phoneCombo.Location = new System.Drawing.Point(33, 7);
            this.phoneCombo.Name = "phoneCombo";
            this.phoneCombo.Size = new System.Drawing.Size(165, 21);
            this.phoneCombo.TabIndex = 2;
            this.phoneCombo.SelectionChangeCommitted += new System.EventHandler(this.OnChangePhone);
            // 
            // leftPanel
            // 
            this.leftPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left));
            this.leftPanel.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.leftPanel.Controls.Add(this.sideTopPanel);
            this.leftPanel.Controls.Add(this.sidePicture);
            this.leftPanel.Controls.Add(this.homeBtn);
            this.leftPanel.Controls.Add(this.myNokiaBtn);
            this.leftPanel.Controls.Add(this.guidesBtn);
            this.leftPanel.Controls.Add(this.myDownloadsBtn);
            this.leftPanel.Location = new System.Drawing.Point(0, 24);
            this.leftPanel.Margin = new System.Windows.Forms.Padding(0);
            this.leftPanel.Name = "leftPanel";
            this.leftPanel.Size = new System.Drawing.Size(226, 705);
            this.leftPanel.TabIndex = 1;
            // 
            // sideTopPanel
            // 
            this.sideTopPanel.Controls.Add(this.connectionTypeImage);
            this.sideTopPanel.Controls.Add(this.DeviceMemoryExternalLabel);
            this.sideTopPanel.Controls.Add(this.DeviceMemoryInternalLabel);
            this.sideTopPanel.Controls.Add(this.PhoneMemoryBarInternal);
            this.sideTopPanel.Controls.Add(this.PhoneMemoryBarExternal);
            this.sideTopPanel.Controls.Add(this.deviceProgress);
            this.sideTopPanel.Controls.Add(this.PhoneImageBox);
            this.sideTopPanel.Controls.Add(this.phoneCombo);
            this.sideTopPanel.Controls.Add(this.getConnectedBtn);
            this.sideTopPanel.Location = new System.Drawing.Point(0, 0);
            this.sideTopPanel.Margin = new System.Windows.Forms.Padding(0);
            this.sideTopPanel.Name = "sideTopPanel";
            this.sideTopPanel.Size = new System.Drawing.Size(226, 277);
            this.sideTopPanel.TabIndex = 9;
            // 
            // connectionTypeImage
            // 
            this.connectionTypeImage.BackColor = System.Drawing.Color.Transparent;
            this.connectionTypeImage.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.connectionTypeImage.Location = new System.Drawing.Point(7, 7);
            this.connectionTypeImage.Name = "connectionTypeImage";
            this.connectionTypeImage.Size = new System.Drawing.Size(22, 21);
            this.connectionTypeImage.TabIndex = 8;
            this.connectionTypeImage.TabStop = false;
            // 
            // DeviceMemoryExternalLabel
            // 
            this.DeviceMemoryExternalLabel.BackColor = System.Drawing.Color.Transparent;
            this.DeviceMemoryExternalLabel.Location = new System.Drawing.Point(3, 143);
            this.DeviceMemoryExternalLabel.Name = "DeviceMemoryExternalLabel";
            this.DeviceMemoryExternalLabel.Size = new System.Drawing.Size(57, 49);
            this.DeviceMemoryExternalLabel.TabIndex = 0;
            this.DeviceMemoryExternalLabel.Text = "label1";
            this.DeviceMemoryExternalLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.DeviceMemoryExternalLabel.Visible = false;
            // 
            // DeviceMemoryInternalLabel
            // 
            this.DeviceMemoryInternalLabel.BackColor = System.Drawing.Color.Transparent;
            this.DeviceMemoryInternalLabel.Location = new System.Drawing.Point(159, 143);
            this.DeviceMemoryInternalLabel.Name = "DeviceMemoryInternalLabel";
            this.DeviceMemoryInternalLabel.Size = new System.Drawing.Size(62, 49);
            this.DeviceMemoryInternalLabel.TabIndex = 0;
            this.DeviceMemoryInternalLabel.Text = "label1";
            this.DeviceMemoryInternalLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.DeviceMemoryInternalLabel.Visible = false;
            // 
            // PhoneMemoryBarInternal
            // 
            this.PhoneMemoryBarInternal.BackColor = System.Drawing.Color.Transparent;
            this.PhoneMemoryBarInternal.Location = new System.Drawing.Point(184, 40);
            this.PhoneMemoryBarInternal.Name = "PhoneMemoryBarInternal";
            this.PhoneMemoryBarInternal.Size = new System.Drawing.Size(10, 100);
            this.PhoneMemoryBarInternal.TabIndex = 5;
            this.PhoneMemoryBarInternal.Visible = false;
            // 
            // PhoneMemoryBarExternal
            // 
            this.PhoneMemoryBarExternal.BackColor = System.Drawing.Color.Transparent;
            this.PhoneMemoryBarExternal.Location = new System.Drawing.Point(27, 40);
            this.PhoneMemoryBarExternal.Name = "PhoneMemoryBarExternal";
            this.PhoneMemoryBarExternal.Size = new System.Drawing.Size(10, 100);
            this.PhoneMemoryBarExternal.TabIndex = 4;
            this.PhoneMemoryBarExternal.Visible = false;
            // 
            // deviceProgress
            // 
            this.deviceProgress.BackColor = System.Drawing.Color.Transparent;
            this.deviceProgress.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.deviceProgress.Location = new System.Drawing.Point(19, 215);
            this.deviceProgress.Margin = new System.Windows.Forms.Padding(0);
            this.deviceProgress.Name = "deviceProgress";
            this.deviceProgress.Size = new System.Drawing.Size(190, 6);
            this.deviceProgress.TabIndex = 3;
            this.deviceProgress.TabStop = false;
            // 
            // getConnectedBtn
            // 
            this.getConnectedBtn.Cursor = System.Windows.Forms.Cursors.Hand;
            this.getConnectedBtn.DialogResult = System.Windows.Forms.DialogResult.None;
            this.getConnectedBtn.Location = new System.Drawing.Point(42, 244);
            this.getConnectedBtn.Name = "getConnectedBtn";
            this.getConnectedBtn.Size = new System.Drawing.Size(136, 22);
            this.getConnectedBtn.TabIndex = 3;
            this.getConnectedBtn.Click += new System.EventHandler(this.getConnectedBtn_Click);
            // 
            // bottomPanel
            // 
            this.bottomPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.bottomPanel.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.bottomPanel.Controls.Add(this.onlineIcon);
            this.bottomPanel.Controls.Add(this.myOnlineStatusLabel);
            this.bottomPanel.Location = new System.Drawing.Point(0, 729);
            this.bottomPanel.Margin = new System.Windows.Forms.Padding(0);
            this.bottomPanel.Name = "bottomPanel";
            this.bottomPanel.Size = new System.Drawing.Size(495, 36);
            this.bottomPanel.TabIndex = 2;
            // 
            // onlineIcon
            // 
            this.onlineIcon.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.onlineIcon.BackColor = System.Drawing.Color.Transparent;
            this.onlineIcon.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.onlineIcon.Location = new System.Drawing.Point(0, 0);
            this.onlineIcon.Margin = new System.Windows.Forms.Padding(0);
            this.onlineIcon.Name = "onlineIcon";
            this.onlineIcon.Size = new System.Drawing.Size(36, 36);
            this.onlineIcon.TabIndex = 1;
            this.onlineIcon.TabStop = false;
            // 
            // myOnlineStatusLabel
            // 
            this.myOnlineStatusLabel.BackColor = System.Drawing.Color.Transparent;
            this.myOnlineStatusLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
            this.myOnlineStatusLabel.ForeColor = System.Drawing.Color.White;
            this.myOnlineStatusLabel.Location = new System.Drawing.Point(39, 3);
            this.myOnlineStatusLabel.Name = "myOnlineStatusLabel";
            this.myOnlineStatusLabel.Size = new System.Drawing.Size(170, 33);
            this.myOnlineStatusLabel.TabIndex = 0;
            this.myOnlineStatusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // backgroundPanel
            // 
            this.backgroundPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.backgroundPanel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(64)))), ((int)(((byte)(0)))));
            this.backgroundPanel.Controls.Add(this.mainSplitContainer);
            this.backgroundPanel.Location = new System.Drawing.Point(224, 24);
            this.backgroundPanel.Margin = new System.Windows.Forms.Padding(0);
            this.backgroundPanel.Name = "backgroundPanel";
            this.backgroundPanel.Size = new System.Drawing.Size(870, 705);
            this.backgroundPanel.TabIndex = 4;
            // 
            // mainSplitContainer
            // 
            this.mainSplitContainer.BackColor = System.Drawing.Color.Gray;
            this.mainSplitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mainSplitContainer.Location = new System.Drawing.Point(0, 0);
            this.mainSplitContainer.Margin = new System.Windows.Forms.Padding(0);
            this.mainSplitContainer.Name = "mainSplitContainer";
            this.mainSplitContainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // mainSplitContainer.Panel1
            // 
            this.mainSplitContainer.Panel1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.mainSplitContainer.Panel1.Controls.Add(this.mainPanel);
            // 
            // mainSplitContainer.Panel2
            // 
            this.mainSplitContainer.Panel2.Controls.Add(this.notificationsSplitContainer);
            this.mainSplitContainer.Panel2MinSize = 0;
            this.mainSplitContainer.Size = new System.Drawing.Size(870, 705);
            this.mainSplitContainer.SplitterDistance = 597;
            this.mainSplitContainer.SplitterWidth = 1;
            this.mainSplitContainer.TabIndex = 3;
            // 
            // mainPanel
            // 
            this.mainPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.mainPanel.Controls.Add(this.tabControl);
            this.mainPanel.Location = new System.Drawing.Point(0, 0);
            this.mainPanel.Name = "mainPanel";
            this.mainPanel.Size = new System.Drawing.Size(870, 595);
            this.mainPanel.TabIndex = 1;
            // 
            // tabControl
            // 
            this.tabControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControl.Appearance = System.Windows.Forms.TabAppearance.Buttons;
            this.tabControl.Controls.Add(this.tabCatalogs);
            this.tabControl.Controls.Add(this.tabGuides);
            this.tabControl.Controls.Add(this.tabDownloads);
            this.tabControl.Controls.Add(this.tabNokia);
            this.tabControl.ItemSize = new System.Drawing.Size(100, 20);
            this.tabControl.Location = new System.Drawing.Point(-4, -5);
            this.tabControl.Margin = new System.Windows.Forms.Padding(0);
            this.tabControl.Name = "tabControl";
            this.tabControl.Padding = new System.Drawing.Point(0, 0);
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Size = new System.Drawing.Size(878, 604);
            this.tabControl.SizeMode = System.Windows.Forms.TabSizeMode.Fixed;
            this.tabControl.TabIndex = 0;
            this.tabControl.TabStop = false;
            // 
            // tabCatalogs
            // 
            this.tabCatalogs.BackColor = System.Drawing.SystemColors.Control;
            this.tabCatalogs.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.tabCatalogs.Controls.Add(this.nonCompatiblePanel);
            this.tabCatalogs.Controls.Add(this.FavouritesWindow);
            this.tabCatalogs.Controls.Add(this.miniWebBrowser);
            this.tabCatalogs.Controls.Add(this.PurchaseForm);
            this.tabCatalogs.Controls.Add(this.disclaimerWindow);
            this.tabCatalogs.Controls.Add(this.catalogWindow);
            this.tabCatalogs.Controls.Add(this.DetailsWindowCatalogs);
            this.tabCatalogs.Controls.Add(this.browseWindow);
            this.tabCatalogs.Controls.Add(this.busyWindowCatalogs);
            this.tabCatalogs.Location = new System.Drawing.Point(4, 24);
            this.tabCatalogs.Margin = new System.Windows.Forms.Padding(0);
            this.tabCatalogs.Name = "tabCatalogs";
            this.tabCatalogs.Size = new System.Drawing.Size(870, 576);
            this.tabCatalogs.TabIndex = 1;
            this.tabCatalogs.Text = "tabCatalogs";
            this.tabCatalogs.UseVisualStyleBackColor = true;
            // 
            // nonCompatiblePanel
            // 
            this.nonCompatiblePanel.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.nonCompatiblePanel.Controls.Add(this.incompatibleLinkLabel);
            this.nonCompatiblePanel.Controls.Add(this.incompatibleHeaderLabel);
            this.nonCompatiblePanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.nonCompatiblePanel.Location = new System.Drawing.Point(0, 0);
            this.nonCompatiblePanel.Name = "nonCompatiblePanel";
            this.nonCompatiblePanel.Size = new System.Drawing.Size(870, 576);
            this.nonCompatiblePanel.TabIndex = 9;
            this.nonCompatiblePanel.Visible = false;
            // 
            // incompatibleLinkLabel
            // 
            this.incompatibleLinkLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.incompatibleLinkLabel.BackColor = System.Drawing.Color.Transparent;
            this.incompatibleLinkLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.incompatibleLinkLabel.LinkArea = new System.Windows.Forms.LinkArea(19, 8);
            this.incompatibleLinkLabel.Location = new System.Drawing.Point(230, 289);
            this.incompatibleLinkLabel.Name = "incompatibleLinkLabel";
            this.incompatibleLinkLabel.Size = new System.Drawing.Size(586, 212);
            this.incompatibleLinkLabel.TabIndex = 1;
            this.incompatibleLinkLabel.TabStop = true;
            this.incompatibleLinkLabel.Text = "linkLabel1 incompatibleLinkLabel incompatibleLinkLabel";
            this.incompatibleLinkLabel.UseCompatibleTextRendering = true;
            this.incompatibleLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.OnClickIncompatibleDeviceLink);
            // 
            // incompatibleHeaderLabel
            // 
            this.incompatibleHeaderLabel.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.incompatibleHeaderLabel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.incompatibleHeaderLabel.BackColor = System.Drawing.Color.Transparent;
            this.incompatibleHeaderLabel.FlatAppearance.BorderSize = 0;
            this.incompatibleHeaderLabel.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.incompatibleHeaderLabel.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.incompatibleHeaderLabel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.incompatibleHeaderLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 24F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.incompatibleHeaderLabel.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
            this.incompatibleHeaderLabel.Location = new System.Drawing.Point(232, 170);
            this.incompatibleHeaderLabel.Name = "incompatibleHeaderLabel";
            this.incompatibleHeaderLabel.Size = new System.Drawing.Size(582, 179);
            this.incompatibleHeaderLabel.TabIndex = 0;
            this.incompatibleHeaderLabel.Text = "button1";
            this.incompatibleHeaderLabel.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            this.incompatibleHeaderLabel.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.incompatibleHeaderLabel.UseVisualStyleBackColor = false;
            // 
            // FavouritesWindow
            // 
            this.FavouritesWindow.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.FavouritesWindow.BackColor = System.Drawing.Color.Transparent;
            this.FavouritesWindow.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.FavouritesWindow.ForeColor = System.Drawing.SystemColors.ControlDark;
            this.FavouritesWindow.Location = new System.Drawing.Point(342, 279);
            this.FavouritesWindow.Margin = new System.Windows.Forms.Padding(0);
            this.FavouritesWindow.MinimumSize = new System.Drawing.Size(178, 163);
            this.FavouritesWindow.Name = "FavouritesWindow";
            this.FavouritesWindow.Size = new System.Drawing.Size(513, 310);
            this.FavouritesWindow.TabIndex = 6;
            this.FavouritesWindow.WindowTitle = "Title text here";
            // 
            // miniWebBrowser
            // 
            this.miniWebBrowser.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.miniWebBrowser.Location = new System.Drawing.Point(384, 18);
            this.miniWebBrowser.MinimumSize = new System.Drawing.Size(20, 20);
            this.miniWebBrowser.Name = "miniWebBrowser";
            this.miniWebBrowser.ScrollBarsEnabled = false;
            this.miniWebBrowser.Size = new System.Drawing.Size(430, 245);
            this.miniWebBrowser.TabIndex = 5;
            // 
            // PurchaseForm
            // 
            this.PurchaseForm.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.PurchaseForm.AskNotToDisconnect = false;
            this.PurchaseForm.BackColor = System.Drawing.Color.Transparent;
            this.PurchaseForm.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.PurchaseForm.ContentType = resources.GetString("PurchaseForm.ContentType");
            this.PurchaseForm.ForeColor = System.Drawing.SystemColors.ControlDark;
            this.PurchaseForm.Location = new System.Drawing.Point(342, 18);
            this.PurchaseForm.Margin = new System.Windows.Forms.Padding(0);
            this.PurchaseForm.MinimumSize = new System.Drawing.Size(178, 163);
            this.PurchaseForm.Name = "PurchaseForm";
            this.PurchaseForm.Price = "label1";
            this.PurchaseForm.Size = new System.Drawing.Size(513, 544);
            this.PurchaseForm.TabIndex = 4;
            this.PurchaseForm.Version = resources.GetString("PurchaseForm.Version");
            this.PurchaseForm.Visible = false;
            this.PurchaseForm.WindowTitle = "Title text here";
            // 
            // disclaimerWindow
            // 
            this.disclaimerWindow.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.disclaimerWindow.BackColor = System.Drawing.Color.Transparent;
            this.disclaimerWindow.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.disclaimerWindow.CancelHandle = null;
            this.disclaimerWindow.DisclaimerCatalogNode = null;
            this.disclaimerWindow.DisclaimerMessage = "";
            this.disclaimerWindow.ForeColor = System.Drawing.SystemColors.ControlDark;
            this.disclaimerWindow.Location = new System.Drawing.Point(342, 18);
            this.disclaimerWindow.Margin = new System.Windows.Forms.Padding(0);
            this.disclaimerWindow.MinimumSize = new System.Drawing.Size(178, 163);
            this.disclaimerWindow.Name = "disclaimerWindow";
            this.disclaimerWindow.PurchaseHandler = null;
            this.disclaimerWindow.Sender = null;
            this.disclaimerWindow.Size = new System.Drawing.Size(513, 544);
            this.disclaimerWindow.TabIndex = 4;
            this.disclaimerWindow.Target = null;
            this.disclaimerWindow.Visible = false;
            this.disclaimerWindow.WindowTitle = "Title text here";
            // 
            // catalogWindow
            // 
            this.catalogWindow.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.catalogWindow.AutoScroll = true;
            this.catalogWindow.BackColor = System.Drawing.Color.Transparent;
            this.catalogWindow.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.catalogWindow.ForeColor = System.Drawing.SystemColors.ControlDark;
            this.catalogWindow.Location = new System.Drawing.Point(18, 18);
            this.catalogWindow.Margin = new System.Windows.Forms.Padding(0);
            this.catalogWindow.MinimumSize = new System.Drawing.Size(178, 163);
            this.catalogWindow.Name = "catalogWindow";
            this.catalogWindow.Size = new System.Drawing.Size(305, 544);
            this.catalogWindow.TabIndex = 0;
            this.catalogWindow.WindowTitle = "Title text here";
            // 
            // DetailsWindowCatalogs
            // 
            this.DetailsWindowCatalogs.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.DetailsWindowCatalogs.BackColor = System.Drawing.Color.Transparent;
            this.DetailsWindowCatalogs.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.DetailsWindowCatalogs.ForeColor = System.Drawing.SystemColors.ControlDark;
            this.DetailsWindowCatalogs.Location = new System.Drawing.Point(342, 18);
            this.DetailsWindowCatalogs.Margin = new System.Windows.Forms.Padding(0);
            this.DetailsWindowCatalogs.MinimumSize = new System.Drawing.Size(178, 163);
            this.DetailsWindowCatalogs.Name = "DetailsWindowCatalogs";
            this.DetailsWindowCatalogs.Size = new System.Drawing.Size(513, 544);
            this.DetailsWindowCatalogs.TabIndex = 3;
            this.DetailsWindowCatalogs.Visible = false;
            this.DetailsWindowCatalogs.WindowTitle = "Title text here";
            // 
            // browseWindow
            // 
            this.browseWindow.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.browseWindow.AutoScroll = true;
            this.browseWindow.BackColor = System.Drawing.Color.Transparent;
            this.browseWindow.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.browseWindow.ForeColor = System.Drawing.SystemColors.ControlDark;
            this.browseWindow.Location = new System.Drawing.Point(342, 18);
            this.browseWindow.Margin = new System.Windows.Forms.Padding(0);
            this.browseWindow.MinimumSize = new System.Drawing.Size(178, 163);
            this.browseWindow.Name = "browseWindow";
            this.browseWindow.Size = new System.Drawing.Size(513, 544);
            this.browseWindow.TabIndex = 1;
            this.browseWindow.Visible = false;
            this.browseWindow.WindowTitle = "Title text here";
            // 
            // busyWindowCatalogs
            // 
            this.busyWindowCatalogs.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.busyWindowCatalogs.BackColor = System.Drawing.Color.Transparent;
            this.busyWindowCatalogs.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.busyWindowCatalogs.ForeColor = System.Drawing.SystemColors.ControlDark;
            this.busyWindowCatalogs.Location = new System.Drawing.Point(132, 110);
            this.busyWindowCatalogs.Margin = new System.Windows.Forms.Padding(0);
            this.busyWindowCatalogs.MinimumSize = new System.Drawing.Size(611, 344);
            this.busyWindowCatalogs.Name = "busyWindowCatalogs";
            this.busyWindowCatalogs.Size = new System.Drawing.Size(611, 344);
            this.busyWindowCatalogs.TabIndex = 2;
            this.busyWindowCatalogs.WindowTitle = "Title text here";
            // 
            // tabGuides
            // 
            this.tabGuides.BackColor = System.Drawing.SystemColors.Control;
            this.tabGuides.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.tabGuides.Controls.Add(this.guideWindow);
            this.tabGuides.Location = new System.Drawing.Point(4, 24);
            this.tabGuides.Name = "tabGuides";
            this.tabGuides.Size = new System.Drawing.Size(870, 576);
            this.tabGuides.TabIndex = 2;
            this.tabGuides.Text = "tabGuides";
            this.tabGuides.UseVisualStyleBackColor = true;
            // 
            // guideWindow
            // 
            this.guideWindow.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.guideWindow.BackColor = System.Drawing.Color.Transparent;
            this.guideWindow.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.guideWindow.ForeColor = System.Drawing.SystemColors.ControlDark;
            this.guideWindow.Location = new System.Drawing.Point(18, 17);
            this.guideWindow.Margin = new System.Windows.Forms.Padding(0);
            this.guideWindow.MinimumSize = new System.Drawing.Size(178, 163);
            this.guideWindow.Name = "guideWindow";
            this.guideWindow.Size = new System.Drawing.Size(831, 539);
            this.guideWindow.TabIndex = 0;
            this.guideWindow.WindowTitle = "Title text here";
            // 
            // tabDownloads
            // 
            this.tabDownloads.BackColor = System.Drawing.SystemColors.Control;
            this.tabDownloads.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.tabDownloads.Controls.Add(this.myDownloadsWindow);
            this.tabDownloads.Location = new System.Drawing.Point(4, 24);
            this.tabDownloads.Name = "tabDownloads";
            this.tabDownloads.Size = new System.Drawing.Size(870, 576);
            this.tabDownloads.TabIndex = 3;
            this.tabDownloads.Text = "tabDownloads";
            this.tabDownloads.UseVisualStyleBackColor = true;
            // 
            // myDownloadsWindow
            // 
            this.myDownloadsWindow.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.myDownloadsWindow.BackColor = System.Drawing.Color.Transparent;
            this.myDownloadsWindow.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.myDownloadsWindow.ForeColor = System.Drawing.SystemColors.ControlDark;
            this.myDownloadsWindow.Location = new System.Drawing.Point(19, 13);
            this.myDownloadsWindow.Margin = new System.Windows.Forms.Padding(0);
            this.myDownloadsWindow.MinimumSize = new System.Drawing.Size(178, 163);
            this.myDownloadsWindow.Name = "myDownloadsWindow";
            this.myDownloadsWindow.Size = new System.Drawing.Size(832, 540);
            this.myDownloadsWindow.TabIndex = 0;
            this.myDownloadsWindow.WindowTitle = "Title text here";
            // 
            // tabNokia
            // 
            this.tabNokia.BackColor = System.Drawing.SystemColors.Control;
            this.tabNokia.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.tabNokia.Controls.Add(this.webBrowserMyNokia);
            this.tabNokia.Controls.Add(this.MyNokiaWindow);
            this.tabNokia.Location = new System.Drawing.Point(4, 24);
            this.tabNokia.Name = "tabNokia";
            this.tabNokia.Size = new System.Drawing.Size(870, 576);
            this.tabNokia.TabIndex = 4;
            this.tabNokia.Text = "tabNokia";
            this.tabNokia.UseVisualStyleBackColor = true;
            // 
            // webBrowserMyNokia
            // 
            this.webBrowserMyNokia.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)));
            this.webBrowserMyNokia.Location = new System.Drawing.Point(64, 99);
            this.webBrowserMyNokia.MinimumSize = new System.Drawing.Size(20, 20);
            this.webBrowserMyNokia.Name = "webBrowserMyNokia";
            this.webBrowserMyNokia.ScrollBarsEnabled = false;
            this.webBrowserMyNokia.Size = new System.Drawing.Size(744, 439);
            this.webBrowserMyNokia.TabIndex = 0;
            this.webBrowserMyNokia.Url = new System.Uri("", System.UriKind.Relative);
            // 
            // MyNokiaWindow
            // 
            this.MyNokiaWindow.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.MyNokiaWindow.BackColor = System.Drawing.Color.Transparent;
            this.MyNokiaWindow.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.MyNokiaWindow.ForeColor = System.Drawing.SystemColors.ControlDark;
            this.MyNokiaWindow.Location = new System.Drawing.Point(19, 16);
            this.MyNokiaWindow.Margin = new System.Windows.Forms.Padding(0);
            this.MyNokiaWindow.MinimumSize = new System.Drawing.Size(178, 163);
            this.MyNokiaWindow.Name = "MyNokiaWindow";
            this.MyNokiaWindow.Size = new System.Drawing.Size(829, 541);
            this.MyNokiaWindow.TabIndex = 1;
            this.MyNokiaWindow.WindowTitle = "Title text here";
            // 
            // notificationsSplitContainer
            // 
            this.notificationsSplitContainer.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.notificationsSplitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.notificationsSplitContainer.Location = new System.Drawing.Point(0, 0);
            this.notificationsSplitContainer.Name = "notificationsSplitContainer";
            // 
            // notificationsSplitContainer.Panel1
            // 
            this.notificationsSplitContainer.Panel1.Controls.Add(this.myNotificationsWindow);
            // 
            // notificationsSplitContainer.Panel2
            // 
            this.notificationsSplitContainer.Panel2.Controls.Add(this.myDownloadsPanel);
            this.notificationsSplitContainer.Size = new System.Drawing.Size(870, 107);
            this.notificationsSplitContainer.SplitterDistance = 440;
            this.notificationsSplitContainer.SplitterWidth = 1;
            this.notificationsSplitContainer.TabIndex = 0;
            // 
            // myNotificationsWindow
            // 
            this.myNotificationsWindow.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.myNotificationsWindow.BackColor = System.Drawing.Color.Transparent;
            this.myNotificationsWindow.Dock = System.Windows.Forms.DockStyle.Fill;
            this.myNotificationsWindow.Location = new System.Drawing.Point(0, 0);
            this.myNotificationsWindow.Name = "myNotificationsWindow";
            this.myNotificationsWindow.Size = new System.Drawing.Size(438, 105);
            this.myNotificationsWindow.TabIndex = 0;
            // 
            // myDownloadsPanel
            // 
            this.myDownloadsPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.myDownloadsPanel.BackColor = System.Drawing.Color.Transparent;
            this.myDownloadsPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.myDownloadsPanel.Location = new System.Drawing.Point(0, 0);
            this.myDownloadsPanel.Name = "myDownloadsPanel";
            this.myDownloadsPanel.Size = new System.Drawing.Size(427, 105);
            this.myDownloadsPanel.TabIndex = 0;
            // 
            // bottomPanelEnd
            // 
            this.bottomPanelEnd.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.bottomPanelEnd.BackColor = System.Drawing.Color.Transparent;
            this.bottomPanelEnd.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.bottomPanelEnd.Controls.Add(this.resizePicture);
            this.bottomPanelEnd.Location = new System.Drawing.Point(495, 729);
            this.bottomPanelEnd.Margin = new System.Windows.Forms.Padding(0);
            this.bottomPanelEnd.Name = "bottomPanelEnd";
            this.bottomPanelEnd.Size = new System.Drawing.Size(603, 36);
            this.bottomPanelEnd.TabIndex = 5;
            // 
            // resizePicture
            // 
            this.resizePicture.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.resizePicture.Location = new System.Drawing.Point(591, 28);
            this.resizePicture.Name = "resizePicture";
            this.resizePicture.Size = new System.Drawing.Size(8, 8);
            this.resizePicture.TabIndex = 0;
            this.resizePicture.TabStop = false;
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoValidate = System.Windows.Forms.AutoValidate.EnablePreventFocusChange;
            this.BackColor = System.Drawing.Color.Silver;
            this.ClientSize = new System.Drawing.Size(1094, 765);
            this.Controls.Add(this.bottomPanelEnd);
            this.Controls.Add(this.backgroundPanel);
            this.Controls.Add(this.bottomPanel);
            this.Controls.Add(this.leftPanel);
            this.Controls.Add(this.mainMenu);
            this.DoubleBuffered = true;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.mainMenu;
            this.MinimumSize = new System.Drawing.Size(1100, 770);
            this.Name = "MainForm";
            this.Text = "Nokia Download!";
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.MainForm_Paint);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.OnExit);
            this.mainMenu.ResumeLayout(false);
            this.mainMenu.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.sidePicture)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.PhoneImageBox)).EndInit();
            this.leftPanel.ResumeLayout(false);
            this.sideTopPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.connectionTypeImage)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.deviceProgress)).EndInit();
            this.bottomPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.onlineIcon)).EndInit();
            this.backgroundPanel.ResumeLayout(false);
            this.mainSplitContainer.Panel1.ResumeLayout(false);
            this.mainSplitContainer.Panel2.ResumeLayout(false);
            this.mainSplitContainer.ResumeLayout(false);
            this.mainPanel.ResumeLayout(false);
            this.tabControl.ResumeLayout(false);
            this.tabCatalogs.ResumeLayout(false);
            this.nonCompatiblePanel.ResumeLayout(false);
            this.tabGuides.ResumeLayout(false);
            this.tabDownloads.ResumeLayout(false);
            this.tabNokia.ResumeLayout(false);
            this.notificationsSplitContainer.Panel1.ResumeLayout(false);
            this.notificationsSplitContainer.Panel2.ResumeLayout(false);
            this.notificationsSplitContainer.ResumeLayout(false);
            this.bottomPanelEnd.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.resizePicture)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// Returns a bitmap of the given size with up to four skin bitmaps blended into its
        /// corners; an empty name skips that corner. Results are cached by the four names only, so
        /// a later call with the same names but another size gets the first bitmap. On any
        /// exception the error is traced and a blank, uncached bitmap of the requested size is
        /// returned.
        /// </summary>
        public Bitmap GetOverlayIcon(string topLeft, string topRight, string bottomLeft, string bottomRight, int width, int height)
        {
            try
            {
                string key = topLeft + "|" + topRight + "|" + bottomLeft + "|" + bottomRight;
                if (!m_IconCache.ContainsKey(key))
                {
                    // A new bitmap starts fully transparent. Each corner is blended onto the
                    // result of the previous step, so later corners are drawn over earlier ones
                    // where they overlap.
                    Bitmap background = new Bitmap(width, height);
                    if (topLeft != string.Empty)
                    {
                        background = BlendBitmaps(background, SkinLoader.GetBitmap(topLeft), EBlendLocation.eTopLeft);
                    }
                    if (topRight != string.Empty)
                    {
                        background = BlendBitmaps(background, SkinLoader.GetBitmap(topRight), EBlendLocation.eTopRight);
                    }
                    if (bottomLeft != string.Empty)
                    {
                        background = BlendBitmaps(background, SkinLoader.GetBitmap(bottomLeft), EBlendLocation.eBottomLeft);
                    }
                    if (bottomRight != string.Empty)
                    {
                        background = BlendBitmaps(background, SkinLoader.GetBitmap(bottomRight), EBlendLocation.eBottomRight);
                    }
                    m_IconCache.Add(key, background);
                    return background;
                }
                else
                {
                    return m_IconCache[key];
                }
            }
            catch (Exception e)
            {
                TRACE.LINE("Overlay icon exception: " + e.ToString());
                return new Bitmap(width, height);
            }
        }

        /// <summary>
        /// Selects which corner of the larger bitmap BlendBitmaps writes the smaller one into.
        /// </summary>
        enum EBlendLocation
        {
            eTopLeft,
            eTopRight,
            eBottomLeft,
            eBottomRight
        }

        /// <summary>
        /// Returns a copy of the larger bitmap with the smaller one merged into one corner; pixels
        /// outside that corner are copied unchanged. A null input yields a 1 x 1 bitmap instead.
        /// </summary>
        private Bitmap BlendBitmaps(Bitmap larger, Bitmap smaller, EBlendLocation location)
        {
            if (larger == null || smaller == null)
            {
                return new Bitmap(1, 1);
            }

            int xStart = 0;
            int xEnd = 0;
            int yStart = 0;
            int yEnd = 0;

            Bitmap blendedPicture = new Bitmap(larger);

            switch (location)
            {
                case EBlendLocation.eBottomLeft:
                    xStart = 0;
                    xEnd = smaller.Width;
                    yStart = larger.Height - smaller.Height;
                    yEnd = larger.Height;
                    break;
                case EBlendLocation.eBottomRight:
                    // The right and bottom corners start at the size difference. For example, a 12
                    // x 10 overlay on a 32 x 32 base at bottom right covers x 20 to 31 and y 22 to
                    // 31.
                    xStart = larger.Width - smaller.Width;
                    xEnd = larger.Width;
                    yStart = larger.Height - smaller.Height;
                    yEnd = larger.Height;
                    break;
                case EBlendLocation.eTopLeft:
                    xStart = 0;
                    xEnd = smaller.Width;
                    yStart = 0;
                    yEnd = smaller.Height;
                    break;
                case EBlendLocation.eTopRight:
                    xStart = larger.Width - smaller.Width;
                    xEnd = larger.Width;
                    yStart = 0;
                    yEnd = smaller.Height;
                    break;
            }

            for (int x = xStart; x < xEnd; x++)
            {
                for (int y = yStart; y < yEnd; y++)
                {
                    Color overlayColor = smaller.GetPixel(x - xStart, y - yStart);
                    Color baseColor = larger.GetPixel(x, y);
                    // Colour channels are added, not averaged, and alpha comes from the overlay
                    // alone. A channel sum above 255 makes Color.FromArgb throw, and
                    // GetOverlayIcon's catch then returns a blank bitmap.
                    int r = overlayColor.R + baseColor.R;
                    int g = overlayColor.G + baseColor.G;
                    int b = overlayColor.B + baseColor.B;
                    int a = overlayColor.A;
                    blendedPicture.SetPixel(x, y, Color.FromArgb(a, r, g, b));
                }
            }

            return blendedPicture;
        }
    }
}
