using System.Drawing;
using System.Windows.Forms;

using Aldavo.StdUI.SkinLoading;
using Aldavo.StdUI.Utils;

namespace Aldavo.StdUI
{
    /// <summary>
    /// DownloadsWindow is the panel which holds any active and downloading items and shows their status.
    /// </summary>
    public partial class DownloadsWindow : UserControl, ISkinImplementer
    {
        /// <summary>
        /// Constructor
        /// Initializes DownloadWindow and its components.
        /// </summary>
        public DownloadsWindow()
        {
            
            // InitializeComponent has to run first, because it creates the header label and the
            // back panel that the rest of the constructor uses.
            InitializeComponent();
            
            // Setting the loaded language to gui parts. Done here to avoid problems in
            // designer.
            if (Singletons.LangObj != null)
            {
                // If no language object is loaded, the label keeps the designer text.
                this.myDownloadWindowHeaderLabel.Text = Singletons.LangObj.GetString("DownloadsPanel.Header");
            }
            
            this.Initialize();

            // Adding skinning listener to this component.
            this.AddMeToSkinningListener();

            // Set DownloadsPanel to be double buffered.
            this.DoubleBuffered = true;
            // This only reaches controls that exist now. Download items are added later, so each
            // one gets its own SetDoubleBuffer call in AddDownload_event.
            DoubleBufferer.SetDoubleBufferAll(this);    // set all children to double buffering also            
        } // Constructor


        /// <summary>
        /// Update the ui according to the current skin
        /// </summary>
        public void SkinnifyMe()
        {
            // This runs on every skin change and also re-reads the header text. Unlike the
            // constructor, it does not check LangObj for null.
            this.BackgroundImage = SkinGetter.GetColorSlide("COLOR11000", "COLOR11001", true);
            this.BackgroundImageLayout = ImageLayout.Stretch;
            this.myDownloadWindowHeaderLabel.Font = new Font("Nokia Sans", 10f, System.Drawing.FontStyle.Bold);
            this.myDownloadWindowHeaderLabel.Text = Singletons.LangObj.GetString("DownloadsPanel.Header");
        }


        /// <summary>
        /// Public method for adding this object to the listener table.
        /// </summary>
        public void AddMeToSkinningListener()
        {
            // If the main form does not exist yet, this control never receives skin updates and
            // keeps its designer look.
            if (MainForm.mainForm != null)
            {
                MainForm.mainForm.SkinningListeners += SkinnifyMe;
            }
        }


        /// <summary>
        /// Initializes DownloadsWindow component and adds its's event handling hidden methods to
        /// event handlers.
        /// </summary>
        private void Initialize()
        {
            // add listener for controllers AddDownload event
            if (Singletons.ControllerObj != null)
            {
                Singletons.ControllerObj.DownloadEvent +=
                    new Controller.DownloadProgressHandler(AddDownload_event);
            }
        }


        /// <summary>
        /// Event handler for adding downloads in DownloadWindow.
        /// </summary>
        /// <param name="monitorable">Class object which is sub type of IProgressMonitor.</param>
        private void AddDownload_event(global::Common.IProgressMonitor monitorable)
        {
            if (monitorable.Silent)
            {
                return;
            }

            if (!monitorable.Monitorable)
            {
                return;
            }

            bool add = monitorable.Monitorable;
            if (add && monitorable is global::Common.FileDownload)
            {
                add = !((global::Common.FileDownload)monitorable).IsSlave;
            }

            if (add)
            {
                // Layout is suspended so the new docked item is placed in a single pass at
                // ResumeLayout below.
                this.myBackPanel.SuspendLayout();

                DownloadsItem item = new DownloadsItem(monitorable);
                item.Dock = DockStyle.Top;
                item.AutoSize = true;
                item.BringToFront();
                item.myDownloadActionButton.Cursor = Cursors.Hand;
                DoubleBufferer.SetDoubleBuffer(item);
                this.myBackPanel.Controls.Add(item);

                // open up download panel if it is collapsed
                Singletons.MainFormObj.expandMainSplitContainer();

                this.myBackPanel.ResumeLayout(true);
            } // if
        } // AddDownload_event


    } // DownloadsWindow
} // Aldavo.StdUI
