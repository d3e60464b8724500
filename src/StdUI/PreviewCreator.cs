/*
 * Downloads the first preview file of a catalog item through the engine's command queue and then
 * shows it: wallpaper content goes into the main form's preview dialog, drawn over a device
 * picture, and any other content is opened with the shell. The constructor starts the download at
 * once. The completion callback picks a MIME type and hands the file name and type to ShowPreview
 * on a thread-pool thread. ShowDialog moves itself onto the parent form's UI thread before it
 * touches any control. If the preview cannot be shown, the item's preview address is opened
 * instead when it is an http or https address; otherwise an error dialog appears.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Aldavo.StdUI.UI.GenericControls;
using Aldavo.Common.DataTypes.Preminet20;
using Common;
using System.Drawing;
using System.Drawing.Imaging;
using Aldavo.Common;
using Aldavo.Common.Queueing;
using System.Threading;
using Aldavo.StdUI.SkinLoading;
using System.Windows.Forms;
using System.Web;
using Aldavo.Ui.SkinLoading;

namespace Aldavo.StdUI
{
    class PreviewCreator
    {
        //Dialog field dimensions
        private const int m_previewX = 10;
        /// <summary>
        /// ShowDialog uses these only when the device archive cannot be opened or its preview data
        /// fails to load. In that case the content panel sits at (10, 35) with a size of 240 by 318
        /// over the default_preview bitmap.
        /// </summary>
        private const int m_previewY = 35;
        private const int m_previewWidth = 240;
        private const int m_previewHeight = 318;

        /// <summary>
        /// The setter can replace this node after construction. The completion callback reads the
        /// entity stored in the download's UserData, but the web-address fallback and the buy
        /// button read whatever node is current here.
        /// </summary>
        private CatalogNode m_catalogNode;
        private MainForm m_parent;
        private PurchaseHandler m_purchaseHandler;
        private IPriceContainer m_priceContainer;

        public CatalogNode CatalogNode
        {
            get
            {
                return m_catalogNode;
            }
            set
            {
                m_catalogNode = value;
            }
        }

        /// <summary>
        /// The download starts inside the constructor, and the status that StartDownload returns is
        /// discarded.
        /// </summary>
        public PreviewCreator(CatalogNode node, MainForm parent, PurchaseHandler purchaseHandler, IPriceContainer priceContainer)
        {
            m_catalogNode = node;
            m_parent = parent;
            m_purchaseHandler = purchaseHandler;
            m_priceContainer = priceContainer;

            StartDownload();
        }

        /// <summary>
        /// Always returns OK. When the entity has no preview entries, nothing is queued and no
        /// callback will ever fire.
        /// </summary>
        public AldavoError StartDownload()
        {
            AldavoError status = AldavoError.OK;

            DataEntity entity = m_catalogNode.GetEntity();

            LocalizationProvider lang = Singletons.LangObj;

            if (entity.Preview != null && entity.Preview.Count > 0)
            {
                string urlencoded = HttpUtility.UrlEncode(entity.Preview["0"].UriAddress);
                FileDownload download = new FileDownload(entity.Preview["0"].UriAddress, urlencoded, Singletons.EngineObj, Singletons.SettingsObj, Folders.GetTempFolder(Singletons.SettingsObj) + "\\");
                download.DontResolveFileName = true;
                download.ExtensionRequired = true;
                // The entity travels in UserData so the completion callback can read its preview
                // type without touching m_catalogNode.
                download.AddProgressCompletedListener(new ProgressCompletedHandler(download_DownloadCompletedEvent));
                download.Name = String.Format(lang.GetString("DownloadsPanel.PreviewOf"), entity.Name);
                download.UserData = entity;
                CommandItem item = new CommandItem(ECommandNumber.ECommandStartDownload);
                item.Object = download;
                // The download goes to the engine as a start-download command, and the controller
                // is told about the returned ticket.
                UInt64 ticket = Singletons.EngineObj.EnqueueCommand(item);
                Singletons.ControllerObj.MakeTicketKnown(ticket);
            }

            return status;
        }

        void download_DownloadCompletedEvent(object sender, UInt32 status, String fileName)
        {
            // A status of 0 means success; any other value goes to DownloadFailed.
            if (status != 0)
            {
                DownloadFailed(status);
            }
            else
            {
                FileDownload download = sender as FileDownload;
                download.RemoveProgressCompletedListener(new ProgressCompletedHandler(download_DownloadCompletedEvent));
                // Only downloads whose IsSlave flag is false continue to a preview.
                if (!download.IsSlave)
                {
                    DataEntity entity = (DataEntity)download.UserData;
                    // The MIME type falls back in order from Type to Mime to the download's
                    // ContentType. For example, an empty Type with Mime set to "image/png" yields
                    // "image/png".
                    string mime = entity.Preview["0"].Type;

                    if (mime.Equals(String.Empty))
                    {
                        mime = entity.Preview["0"].Mime;
                    }
                    
                    if (mime.Equals(String.Empty))
                        mime = download.ContentType;

                    object[] data = new object[] { fileName, mime };

                    // ShowPreview runs on a pool thread, and the UI work it reaches is marshalled
                    // inside ShowDialog.
                    ThreadPool.QueueUserWorkItem(new WaitCallback(ShowPreview), data);
                }
            }
        }

        /// <summary>
        /// Only the socket and no-host statuses produce a message; every other failure status is
        /// silent.
        /// </summary>
        private void DownloadFailed(UInt32 status)
        {

            if ((UInt32)DLSTATUS.DLSTATUS_ERROR_SOCKET == status)
            {
                // No access to the internet..
                // Show error..
                BaseDialog.ShowErrorDialog(m_parent, "", "ErrorMsg.Failed.Download");
            }
            else if ((UInt32)DLSTATUS.DLSTATUS_ERROR_NOHOST == status)
            {
                // No internet connection.
                BaseDialog.ShowErrorDialog(m_parent, "", "ErrorMsg.InternetConnection");
            }
        }

        private void OnDownloadCompleted(object sender, global::Common.EDownloadStatus status,
                                         string fileName)
        {
        }

        /// <summary>
        /// Expects an object[] holding {fileName, mimeType}. FileContentHandler classifies the
        /// file: small or big wallpapers go to the dialog, and everything else is opened by the
        /// shell.
        /// </summary>
        public void ShowPreview(object stateInfo)
        {
            object[] pair = stateInfo as object[];
            string fileName = pair[0] as string;
            string mimeType = pair[1] as string;

            FileContentHandler filecontent=new FileContentHandler();
            filecontent.SetFilename(fileName);
            filecontent.SetMimeType(mimeType);
            filecontent.SetDirection(Aldavo.Common.DataTypes.EFileTransferDirection.FTRANSFER_INCOMING);
            filecontent.ParseContent();
            try
            {
                if (filecontent.ContentType() == Aldavo.Common.EContentType.WALLPAPER_SMALL || filecontent.ContentType() == Aldavo.Common.EContentType.WALLPAPER_BIG)
                {
                    ShowDialog(fileName);
                }
                else
                {
                    Shell.Open(fileName);
                }
            }
            catch
            {
                // Reached when opening the file throws. The item's preview address is opened
                // instead. A non-web address throws into the inner handler, which traces the
                // exception and shows the preview error. Exceptions raised inside ShowDialog are
                // caught there and never reach this point.
                try
                {
                    DataEntity entity = m_catalogNode.GetEntity();
                    string address = entity.Preview["0"].UriAddress;
                    if (!IsWebAddress(address))
                    {
                        throw new InvalidOperationException("Preview address is not a web address.");
                    }
                    Shell.Open(address);
                }
                catch (Exception e)
                {
                    devtools.TRACE.LINE(e.ToString());
                    BaseDialog.ShowErrorDialog(m_parent, "", "ErrorMsg.Preview");
                }
            }
        }

        private static bool IsWebAddress(string address)
        {
            System.Uri uri;
            return System.Uri.TryCreate(address, UriKind.Absolute, out uri)
                && (uri.Scheme == System.Uri.UriSchemeHttp || uri.Scheme == System.Uri.UriSchemeHttps);
        }

        /// <summary>
        /// When called off the UI thread, it re-runs itself through the parent's Invoke, waits, and
        /// passes back the result. It always returns OK, because failures are shown as a general
        /// error dialog instead.
        /// </summary>
        public AldavoError ShowDialog(string fileName)
        {
            // The dialog's controls belong to the UI thread, so the whole preview is set up there.
            if (m_parent.InvokeRequired)
            {
                return (AldavoError)m_parent.Invoke(new Func<string, AldavoError>(ShowDialog), fileName);
            }
            AldavoError status = AldavoError.OK;
            PreviewForm dialog = Singletons.MainFormObj.PreviewDlg;
            Size size = new Size();
            Point loc = new Point();
            Bitmap preview = null;
            Bitmap contents=null;


            try
            {
                Aldavo.Ui.SkinLoading.ZipDeviceReader skinReader = new Aldavo.Ui.SkinLoading.ZipDeviceReader();
                // For example, a device model "X100" gives "<devices folder>\X100_device.zip".
                string archivePath = Folders.GetDevicesFolder() + "\\" + Singletons.ControllerObj.ActiveDevice.DeviceModel + "_device.zip";
                bool ok = ((uint)AldavoError.OK == skinReader.OpenArchive(archivePath, null));
                
                if (ok)
                {
                    try
                    {
                        preview = skinReader.GetPreviewImage();
                        // The dictionary needs the keys left, top, width and height. A missing key
                        // throws and switches to the hardcoded layout.
                        Dictionary<string, int> coords = skinReader.PreviewCoordinates;
                        loc.X = coords["left"];
                        loc.Y = coords["top"];
                        size.Width = coords["width"];
                        size.Height = coords["height"];
                    }
                    catch (Exception)
                    {
                        /*
                         * Something is wrong with loading the preview data so we continue
                         * using hardcoded values.
                         * */

                        ok = false;
                    }
                    finally
                    {
                        // The archive is closed whether or not reading succeeded, and before the
                        // bitmaps are used.
                        skinReader.CloseArchive();
                    }
                }

                if (!ok)
                {
                    preview = SkinGetter.GetBitmap("default_preview");
                    loc.X = m_previewX;
                    loc.Y = m_previewY;
                    size.Width = m_previewWidth;
                    size.Height = m_previewHeight;
                }

                contents = (Bitmap)Bitmap.FromFile(fileName);

                dialog.ContentPreviewPanel.Size = size;
                dialog.ContentPreviewPanel.Location = loc;
                dialog.ContentPreviewPanel.BackgroundImage = contents;
                dialog.ContentPreviewPanel.BackgroundImageLayout = ImageLayout.Stretch;

                // The device picture keeps its natural size and is drawn unscaled. The content
                // image is stretched into the screen rectangle taken from the archive or the
                // constants.
                dialog.DevicePreviewPanel.Size = new Size(preview.Width, preview.Height);
                dialog.DevicePreviewPanel.BackgroundImage = preview;
                dialog.DevicePreviewPanel.BackgroundImageLayout = ImageLayout.None;

                // The dialog object is shared, so its price container, node and purchase handler
                // are rebound on every preview.
                dialog.SetCaller(m_priceContainer);
                dialog.SetHandle(m_catalogNode);
                dialog.EventClickPurchase = new MainForm.ClickEvent(m_purchaseHandler.ClickEventPurchase);

                Size winsize = new Size();

                // The window is the device picture plus 4 pixels of width and 70 of height. A
                // 300×500 picture gives 304×570. Equal minimum and maximum sizes prevent resizing.
                winsize.Width = preview.Width + 4;
                winsize.Height = preview.Height + 70;

                dialog.Size = winsize;
                dialog.MinimumSize = winsize;
                dialog.MaximumSize = winsize;
                // The buy button appears only when an entity exists and its purchase option "0" is
                // not free. A null entity hides it.
                if (m_catalogNode.GetEntity() != null && !m_catalogNode.GetEntity().PurchaseOptions["0"].Free)
                {
                    dialog.ShowBuyButton(true);
                }
                else
                {
                    dialog.ShowBuyButton(false);
                }

                // Modal, so the panel is only cleared after the user closes the dialog.
                dialog.ShowDialog(m_parent);
                // The dialog is used again for the next preview; this picture and its file are freed.
                dialog.ContentPreviewPanel.BackgroundImage = null;
                contents.Dispose();
            }
            catch (Exception)
            {
                BaseDialog.ShowErrorDialog(m_parent, "", "ErrorMsg.Failed.General");
            }

            return status;
        }
    }
}
