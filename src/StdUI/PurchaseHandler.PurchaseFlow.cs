/*
 * Runs the purchase dialog for a catalog item. ClickEventPurchase either hands over to the
 * catalog's disclaimer window or resets the purchase form and asks the engine for payment methods.
 * The controller later delivers those methods to HandleControllerEventUIThread, and
 * PaymentMethodsReceived draws a radio button for each method along with its query fields. After a
 * method is chosen, the action button leads through input validation, an optional purchase
 * disclaimer and a confirmation step; the purchase is then queued to the engine, and its
 * completion handler either finishes the form or leaves the user on confirmation. The screen order
 * is carried by the form's ClickAction, ClickBack and ClickCancel delegates, which each step
 * reassigns, and by shared fields such as m_paymentInterface, m_purchaseOptionKey, m_NumberOfSteps
 * and m_RadioBtnControls.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using devtools;
using System.Text;
using Common;
using Aldavo.Common;
using Aldavo.Common.Queueing;
using Aldavo.Common.DataTypes.Preminet20;
using System.Drawing;
using Aldavo.StdUI.UI.GenericControls;
using Aldavo.Common.DataTypes;
using Aldavo.Common.DataTypes.Configuration10;

namespace Aldavo.StdUI
{
    #region Type (partial) declarations...

    public partial class PurchaseHandler
    {
        #region Construction...

        /// <summary>
        /// Takes the form that shows every step and the browsing handler whose navigation method
        /// becomes the cancel and finish action. The map of radio buttons to their query rows
        /// starts empty and is refilled each time payment methods are drawn.
        /// </summary>
        public PurchaseHandler(
            PurchaseForm purchaseForm,
            BrowsingHandler browsingHandler)
        {
            // Registers for UI-thread controller events, so HandleControllerEventUIThread runs
            // where it may touch the form's controls directly.
            AddMeToControllerListener();
            m_PurchaseForm = purchaseForm;
            m_BrowsingHandler = browsingHandler;
            m_RadioBtnControls = new Dictionary<AldavoRadioButton, List<Control>>();
        }

        #endregion

        #region Implementation of IControllerHandler...

        /// <summary>
        /// Reacts to three controller commands: a change of active device, a change in a device's
        /// connection state, and the arrival of the payment methods requested by
        /// ClickEventPurchase. Any other command number falls through the switch untouched.
        /// </summary>
        public void HandleControllerEventUIThread(CommandItem item,
            IEngine engine, ISettings settings)
        {
            switch (item.CommandNumber)
            {
                case ECommandNumber.MainPanel_ActiveDevice :
                    // The as cast leaves activeDevice null for a payload of another type, and the
                    // null check below then skips the warning.
                    IDevice activeDevice = item.Object as IDevice;
                    // Shows the warning and dims the action button when the purchase needs the
                    // phone and the active device is another one or not connected.
                    // m_PurchaseComplete keeps the action button in its finished state.
                    if (activeDevice != null && m_bConnectionRequired && (m_PhoneSerial != activeDevice.SerialNumber || 
                                      !activeDevice.IsConnected))
                    {
                        m_PurchaseForm.SetActionButtonState(!m_PurchaseComplete, true);
                        EnableWarning();
                    }
                    break;

                case ECommandNumber.MainPanel_DeviceConnectionStateChange :                    
                    IDevice device = item.Object as IDevice;
                    // The warning is lifted only when the device that changed state is the active
                    // device, is now connected and has the serial recorded in m_PhoneSerial when
                    // the purchase began. Connecting a different phone leaves the warning up.
                    if (Singletons.ControllerObj.ActiveDevice != null && device != null
                        && Singletons.ControllerObj.ActiveDevice.SerialNumber == device.SerialNumber
                        && device.IsConnected && (m_PhoneSerial == device.SerialNumber))
                    {
                        // The second argument false undims the action button, the reverse of the
                        // not-connected case above.
                        m_PurchaseForm.SetActionButtonState(!m_PurchaseComplete, false);
                        DisableWarning();                        
                    }
                    break;

                case ECommandNumber.EngineThread_PaymentMethods :
                    // The payload maps a payment method key such as "sms", "creditcard", "custom"
                    // or "direct" to its payment data. A payload of another type becomes null,
                    // which makes the drawing throw and end in the general error dialog.
                    m_PaymentMethods = item.Object as System.Collections.Generic.Dictionary<string, IPaymentMethods>;
                    // Draws the methods through the same entry point that the confirmation step's
                    // Back button uses; both arguments are ignored, so null is enough.
                    ClickEventGetPaymentMethods(null, null);
                    break;
            }
        }

        /// <summary>
        /// Engine-thread events need no handling here; this handler registers only for UI-thread
        /// delivery.
        /// </summary>
        public void HandleControllerEventEngineThread(CommandItem item,
            IEngine engine, ISettings settings)
        {
        }

        public void AddMeToControllerListener()
        {
            Singletons.ControllerObj.AddListenerUIThread(this);
        }

        #endregion

        #region Purchase specific stuff...

        public AldavoError ClickEventPreview(object target, object sender)
        {
            // The PreviewCreator constructor receives the node, the main form, this handler and
            // the price container. The instance is not kept, and the casts throw if target or
            // sender have other types.
            PreviewCreator previewCreator = new PreviewCreator((CatalogNode)target, Singletons.MainFormObj, this, (IPriceContainer)sender);

            return AldavoError.ALDAVO_ERROR_OK;
        }

        /// <summary>
        /// Redraws the payment method choice from the last list stored in m_PaymentMethods. It runs
        /// when that list arrives and again as the Back action of the confirmation step.
        /// </summary>
        public AldavoError ClickEventGetPaymentMethods(object target, object sender)
        {
            try
            {
                m_PurchaseForm.ClearPanel();
                // Clears any SMS info text set by an earlier HandleNoQueriesSituation, so the
                // confirmation step shows it only if it is set again on this pass.
                m_NoQueriesString = "";
                // Going back to the method choice drops the do-not-disconnect request that
                // ClickEventConfirm turned on.
                m_PurchaseForm.AskNotToDisconnect = false;
                return PaymentMethodsReceived(m_PaymentMethods);
            }
            catch (Exception e)
            {
                // Any exception while drawing is logged and reported with the general error text,
                // and the caller gets the fatal error code.
                TRACE.LINE("Exception: " + e.ToString());
                BaseDialog.ShowErrorDialog(Singletons.MainFormObj, "", "ErrorMsg.Failed.General");
                return AldavoError.ALDAVO_ERROR_FATAL;
            }
        } 

        /// <summary>
        /// Starts a purchase for the catalog node passed as target. When sender is a price
        /// container, its selected price picks the purchase option. The method also serves as the
        /// Back action of the purchase disclaimer step, which restarts the flow from the payment
        /// method request.
        /// </summary>
        public AldavoError ClickEventPurchase(object target, object sender)
        {
            try
            {
                CatalogNode itemNode = target as CatalogNode;
                CatalogNode rootNode = target as CatalogNode;
                // Walks up the parent chain from the item until it reaches a node whose entity has
                // a disclaimer, or the catalog root.
                while ( true )
                {
                    if (rootNode != null && rootNode.GetEntity().Disclaimer != null || rootNode.IsRoot)
                    {
                        break;
                    }
                    rootNode = rootNode.ParentNode as CatalogNode;
                }

                Catalog20 catalog = null;
                // The catalog is taken from the found node's first child when that child is a
                // catalog node; otherwise catalog stays null and no disclaimer window is shown.
                if (rootNode.FirstChild is CatalogNode)
                {
                    catalog = ((CatalogNode)rootNode.FirstChild).Catalog;
                }

                // A catalog disclaimer is shown only while the catalog's DisclaimerShown is false.
                // In that case the disclaimer window takes over and this method returns before the
                // purchase form is touched.
                if (rootNode != null && rootNode.GetEntity().Disclaimer != null && catalog != null && !catalog.DisclaimerShown)
                {
                    string disName = itemNode.GetEntity().Name;
                    // ResolveIcon gets the window's SetIcon as a setter and may return null, so
                    // the bitmap is applied here only when one comes back at once.
                    Bitmap disBmp = Singletons.ControllerObj.IconManager.ResolveIcon(itemNode.GetEntity(), rootNode.Catalog,
                        ref disName,
                        new IconManager.IconSetter(Singletons.MainFormObj.disclaimerWindow.SetIcon));

                    if (disBmp != null)
                    {
                        Singletons.MainFormObj.disclaimerWindow.SetIcon(disBmp);
                    }

                    // Cancelling the disclaimer browses back to the item's parent through the
                    // browsing handler. The window also receives this handler, the first catalog
                    // node, and the original target and sender.
                    Singletons.MainFormObj.disclaimerWindow.CancelHandle = itemNode.ParentNode;
                    Singletons.MainFormObj.disclaimerWindow.ClickCancel = new MainForm.ClickEvent(m_BrowsingHandler.ClickEventFromBrowseNaviButton);
                    Singletons.MainFormObj.disclaimerWindow.PurchaseHandler = this;
                    Singletons.MainFormObj.disclaimerWindow.DisclaimerCatalogNode = (CatalogNode)rootNode.FirstChild;
                    Singletons.MainFormObj.disclaimerWindow.Target = target;
                    Singletons.MainFormObj.disclaimerWindow.Sender = sender;
                    // A null name or null body text becomes an empty string in the window.
                    Singletons.MainFormObj.disclaimerWindow.WindowTitle = rootNode.GetEntity().Name == null ? "" : rootNode.GetEntity().Name;
                    Singletons.MainFormObj.disclaimerWindow.DisclaimerMessage = rootNode.GetEntity().Disclaimer.BodyText == null ? "" : rootNode.GetEntity().Disclaimer.BodyText.Value;
                    Singletons.MainFormObj.disclaimerWindow.ShowOnTop();

                    return AldavoError.ALDAVO_ERROR_OK;
                }

                // From here the purchase form is reset for a new purchase, starting at step 0.
                m_PurchaseForm.WindowTitle = Singletons.LangObj.GetString("CatalogsPanel.Purchase.Header");
                m_PurchaseForm.ClearPanel();
                m_PurchaseForm.AskNotToDisconnect = false;

                DataEntity entity = itemNode.GetEntity();

                string name = entity.Name;

                Bitmap logo = Singletons.ControllerObj.IconManager.ResolveIcon(entity,
                    itemNode.Catalog,
                    ref name,
                    new IconManager.IconSetter(m_PurchaseForm.SetIcon));

                    // When sender is not a price container, m_SenderItem keeps the container from
                    // an earlier call. If none has ever been set, payment methods are not
                    // requested and the form waits on its connecting text.
                    if (sender is IPriceContainer)
                    {
                        m_SenderItem = sender as IPriceContainer;
                    }

                    if (m_SenderItem != null)
                    {
                        // With no selected price the option key falls back to "0", and the
                        // entity's PurchaseOptions supplies the option under that key.
                        string key = (m_SenderItem.GetSelectedPrice() != null) ? m_SenderItem.GetSelectedPrice() as string : "0";
                        m_purchaseOption = entity.PurchaseOptions[key];

                        // Asks the engine thread for payment methods for this item and option,
                        // using a one-entry purchase map. The answer comes back as the
                        // EngineThread_PaymentMethods case in HandleControllerEventUIThread.
                        CommandItem getPaymentMethodsCmd = new CommandItem(ECommandNumber.EngineThread_PaymentMethods);
                        Dictionary<string, PurchaseEntity> purchaseEntity = GetPurchaseEntity(entity, m_purchaseOption);
                        getPaymentMethodsCmd.Object = itemNode;
                        getPaymentMethodsCmd.Object2 = purchaseEntity;

                        ulong ticket = Singletons.EngineObj.EnqueueCommand(getPaymentMethodsCmd);
                        Singletons.ControllerObj.MakeTicketKnown(ticket);

                        // The price label joins the localized price caption and the option's
                        // PriceText with a single space.
                        m_PurchaseForm.Price = Singletons.LangObj.GetString("MyDownloadsPanel.ItemDetail.Price") + " "
                            + m_purchaseOption.PriceText;
                    }

                    m_PurchaseForm.ShowOnTop();
                
                m_PurchaseForm.SetIcon(logo);
                m_PurchaseForm.Name = entity.Name;
                // The content type shown is the entity's Type. When Type is empty, the first
                // content purpose under key "0" is used instead. Any exception while reading
                // either, such as a missing key, leaves the content type empty.
                String contentType = "";
                try
                {
                    if (entity.Type.Equals(string.Empty))
                    {
                        contentType = entity.DownloadableContent.ContentPurposes["0"].Value;
                    }
                    else
                    {
                        contentType = entity.Type;
                    }
                }
                catch (Exception)
                {
                    contentType = "";
                }
                m_PurchaseForm.ContentType = contentType;
                m_PurchaseForm.Version = entity.SubscribableContent.Version;

                // The second argument true dims back and action while cancel stays active; the
                // action button reads Next until a method is chosen.
                m_PurchaseForm.SetBackButtonState(true, true);
                m_PurchaseForm.SetActionButtonState(true, true);
                m_PurchaseForm.SetCancelButtonState(true, false);
                m_PurchaseForm.SetHandle(itemNode);
                m_PurchaseForm.SetBackHandle(itemNode);
                m_PurchaseForm.ActionButtonText = Singletons.LangObj.GetString("CatalogsPanel.Button.Next");
                m_PurchaseForm.CancelButtonText = Singletons.LangObj.GetString("Global.Button.Cancel");
                // Resets the finished flag so device events may change the action button again.
                // Also records the active device's serial, which later connection events are
                // matched against.
                m_PurchaseComplete = false;
                m_PhoneSerial = Singletons.ControllerObj.ActiveDevice.SerialNumber;

                // m_node is the item that CheckIfContentIsSecure inspects and that the success
                // handler adds to download history.
                m_node = itemNode;

                // A connecting message fills the panel until the payment methods arrive and
                // PaymentMethodsReceived clears it.
                Label label = new Label();
                label.Text = Singletons.LangObj.GetString("HomePanel.Offline.ConnectingServer");
                label.Font = new Font("Nokia Sans", 10.0F, FontStyle.Regular);
                label.ForeColor = System.Drawing.Color.Black;
                m_PurchaseForm.AddToPanel(label, null);

                m_PurchaseForm.SetCancelHandle(itemNode.ParentNode);
                // Step 0 is the waiting step. m_NumberOfSteps keeps its value from any earlier
                // purchase until a payment method is chosen.
                m_PurchaseForm.SetStep(0, m_NumberOfSteps);

                // Cancel browses back to the parent node; Next runs ClickEventCheckValues, which
                // validates the chosen method's fields.
                m_PurchaseForm.ClickCancel = new MainForm.ClickEvent(m_BrowsingHandler.ClickEventFromBrowseNaviButton);
                m_PurchaseForm.ClickAction = new MainForm.ClickEvent(ClickEventCheckValues);
            }
            catch (Exception e)
            {
                TRACE.LINE("Exception: " + e.ToString());
                BaseDialog.ShowErrorDialog(Singletons.MainFormObj, "", "ErrorMsg.Failed.General");
                return AldavoError.ALDAVO_ERROR_FATAL;
            }

            return AldavoError.ALDAVO_ERROR_OK;
        }
        /// <summary>
        /// Action of the method choice step. When every mandatory field of the chosen method is
        /// valid, it copies the input into the method's responses and moves on to the disclaimer or
        /// confirmation step. Otherwise the form stays put with the invalid fields marked.
        /// </summary>
        private AldavoError ClickEventCheckValues(object target, object sender)
        {
            try
            {
                m_PurchaseForm.AskNotToDisconnect = false;
                if (CheckInputValidity(m_paymentInterface))
                {
                    FillPurchaseConfirmation(m_paymentInterface, m_purchaseOptionKey);
                    return ClickEventDisclaimer(target, sender);
                }
            }
            catch (Exception e)
            {
                TRACE.LINE("Exception: " + e.ToString());
                BaseDialog.ShowErrorDialog(Singletons.MainFormObj, "", "ErrorMsg.Failed.General");
                return AldavoError.ALDAVO_ERROR_FATAL;
            }
            return AldavoError.ALDAVO_ERROR_OK;
        }

        /// <summary>
        /// Shows the chosen payment method's own purchase disclaimer as step 2 when its purchase
        /// information carries one; without one it goes straight to confirmation. This step exists
        /// only when m_NumberOfSteps is 4, as set by the radio button handler.
        /// </summary>
        private AldavoError ClickEventDisclaimer(object target, object sender)
        {
            try
            {
                m_PurchaseForm.AskNotToDisconnect = false;
                if (m_paymentInterface.Purchase.Information.Disclamer == null)
                {
                    return ClickEventConfirm(target, sender);
                }
                else
                {
                    m_PurchaseForm.ClearPanel();
                    m_PurchaseForm.SetStep(2, m_NumberOfSteps);
                    m_PurchaseForm.WindowTitle = Singletons.LangObj.GetString("Disclaimer.Header");
                    m_PurchaseForm.ActionButtonText = Singletons.LangObj.GetString("Disclaimer.Button.Accept");

                    m_PurchaseForm.SetBackButtonState(true, false);
                    m_PurchaseForm.SetActionButtonState(true, false);
                    m_PurchaseForm.SetCancelButtonState(true, false);

                    // Back restarts through ClickEventPurchase, which clears the panel and
                    // requests the payment methods again; Accept moves on to confirmation.
                    m_PurchaseForm.ClickBack = new MainForm.ClickEvent(this.ClickEventPurchase);
                    m_PurchaseForm.ClickAction = new MainForm.ClickEvent(this.ClickEventConfirm);

                    Label textLabel = new Label();
                    // With AutoSize off the label keeps the set height of 200, so the text has
                    // room to wrap.
                    textLabel.AutoSize = false;
                    textLabel.ForeColor = System.Drawing.Color.Black;
                    textLabel.Size = new Size(1, 200);
                    textLabel.Text = m_paymentInterface.Purchase.Information.Disclamer.BodyText.Value;

                    textLabel.Font = new Font("Nokia Sans", 12.0F, FontStyle.Regular);
                    m_PurchaseForm.AddToPanel(textLabel, null);
                }
            }
            catch (Exception e)
            {
                TRACE.LINE("Exception: " + e.ToString());
                BaseDialog.ShowErrorDialog(Singletons.MainFormObj, "", "ErrorMsg.Failed.General");
                return AldavoError.ALDAVO_ERROR_FATAL;
            }
            return AldavoError.ALDAVO_ERROR_OK;
        }

        /// <summary>
        /// Last step before payment. It asks the user not to disconnect, sets step N-1 of N (2 of
        /// 3, or 3 of 4), and shows m_NoQueriesString, which is either SMS info text or empty. Back
        /// redraws the method choice; Confirm calls ClickEventMakePurchase.
        /// </summary>
        private AldavoError ClickEventConfirm(object target, object sender)
        {
            try
            {
                m_PurchaseForm.AskNotToDisconnect = true;

                m_PurchaseForm.WindowTitle = Singletons.LangObj.GetString("Purchase.Confirm.Header");
                m_PurchaseForm.ActionButtonText = Singletons.LangObj.GetString("Global.Button.Confirm");
                m_PurchaseForm.SetStep(m_NumberOfSteps - 1, m_NumberOfSteps);
                m_PurchaseForm.SetBackButtonState(true, false);
                m_PurchaseForm.SetActionButtonState(true, false);
                m_PurchaseForm.SetCancelButtonState(true, false);

                m_PurchaseForm.ClickBack = new MainForm.ClickEvent(this.ClickEventGetPaymentMethods);
                m_PurchaseForm.ClickAction = new MainForm.ClickEvent(this.ClickEventMakePurchase);

                Label textLabel = new Label();
                textLabel.AutoSize = false;
                textLabel.ForeColor = System.Drawing.Color.Black;
                textLabel.Size = new Size(1, 200);
                textLabel.Text = m_NoQueriesString;

                textLabel.Font = new Font("Nokia Sans", 12.0F, FontStyle.Regular);
                m_PurchaseForm.ClearPanel();
                m_PurchaseForm.AddToPanel(textLabel, null);
            }
            catch (Exception e)
            {
                TRACE.LINE("Exception: " + e.ToString());
                BaseDialog.ShowErrorDialog(Singletons.MainFormObj, "", "ErrorMsg.Failed.General");
                return AldavoError.ALDAVO_ERROR_FATAL;
            }
            return AldavoError.ALDAVO_ERROR_OK;
        }

        /// <summary>
        /// Returns the SMS details of the chosen method's "sms" purchase option, or null when there
        /// is none; the result becomes the payload of the sendSMS command.
        /// </summary>
        private Dictionary<string, SMSDetail> GetSMSDetails()
        {
            PaymentDetails smsOption;

            if (!m_paymentInterface.PurchaseOptions.TryGetValue("sms", out smsOption))
            {
                return null;
            }

            return smsOption.SmsDetails;
        }

        /// <summary>
        /// Completion handler for purchase commands. It is raised off the UI thread, so it first
        /// re-enters itself on the form's thread through Invoke and then unsubscribes from that
        /// command. On failure the user stays on confirmation with an error; on success it queues a
        /// download history entry and switches the form to its finished state.
        /// </summary>
        void OnPurchaseCommandExecutedEvent(CommandItem sender, object data)
        {
            // An SMS sent is no purchase: the TriggerPurchase that follows it reports the result.
            if (sender.CommandNumber == ECommandNumber.EngineThread_sendSMS) return;
            if (m_PurchaseForm.InvokeRequired)
            {
                // Invoke blocks until the UI-thread call has finished, so the unsubscribe runs
                // after the result has been handled.
                m_PurchaseForm.Invoke(new CommandItem.CommandExecutedEventHandler(OnPurchaseCommandExecutedEvent), new object[] { sender, data });
                sender.CommandExecutedEvent -= OnPurchaseCommandExecutedEvent;
                return;
            }
            try
            {
                if (sender.ErrorCode != AldavoError.ALDAVO_ERROR_OK)
                {
                    // On failure the command's Object is read as the payment methods response,
                    // whose Error map carries the server's messages.
                    IPaymentMethods paymethods = (IPaymentMethods)sender.Object;

                    m_bPurchaseSuccesfull = false;

                    string errorString = string.Empty;
                    if (((Aldavo.Common.DataTypes.Preminet20.IBasePreminetResponse20)paymethods).Error != null && ((Aldavo.Common.DataTypes.Preminet20.IBasePreminetResponse20)paymethods).Error.Count > 0)
                    {
                        // Joins every error body text with ", ", so errors "A" and "B" give "A,
                        // B". The joined text is then formatted into the localized network error
                        // message.
                        foreach (KeyValuePair<string, Aldavo.Common.DataTypes.Configuration10.Error> errorItem in ((Aldavo.Common.DataTypes.Preminet20.IBasePreminetResponse20)paymethods).Error)
                        {
                            if (!errorString.Equals(string.Empty))
                            {
                                errorString += ", ";
                            }
                            errorString += errorItem.Value.Message.BodyText.Value;
                        }
                    }
                    String networkError;

                    networkError = Singletons.LangObj.GetString("ErrorMsg.Network");
                    string errorMessage = string.Format(networkError, errorString);
                    BaseDialog.ShowMessageDialog(Singletons.MainFormObj, "Nokia Download!", errorMessage);
                    // The user stays on Confirm and may try again, go back or cancel.
                    m_PurchaseForm.SetBackButtonState(true, false);
                    m_PurchaseForm.SetActionButtonState(true, false);
                    m_PurchaseForm.SetCancelButtonState(true, false);
                }
                else
                {                  
                    m_bPurchaseSuccesfull = true;
                    PurchaseOption option = m_purchaseOption;

                    // Manage and View options add no download history entry. Any other option
                    // queues EngineThread_AddToDownloadHistory for the item, using the same
                    // one-entry purchase map that was built when payment methods were requested.
                    if (option != null && option.Purchase != EPurchase.Manage && option.Purchase != EPurchase.View )
                    {
                        CatalogNode node = m_node;
                        DataEntity itemEntity = node.GetEntity();
                        Dictionary<string, PurchaseEntity> purchaseEntity = GetPurchaseEntity(itemEntity, option);

                        CommandItem purchaseCommand = new CommandItem(ECommandNumber.EngineThread_AddToDownloadHistory);
                        purchaseCommand.Object = node;
                        purchaseCommand.Object2 = purchaseEntity;

                        ulong downloadTicket = Singletons.EngineObj.EnqueueCommand(purchaseCommand);
                        Singletons.ControllerObj.MakeTicketKnown(downloadTicket);
                    }

                    // Step N of N marks completion. The cancel button becomes Close, and a first
                    // argument of false hides back and action.
                    m_PurchaseForm.SetStep(m_NumberOfSteps, m_NumberOfSteps);
                    m_PurchaseForm.ClearPanel();
                    m_PurchaseForm.WindowTitle = Singletons.LangObj.GetString("Purchase.PurchaseComplete");
                    m_PurchaseForm.CancelButtonText = Singletons.LangObj.GetString("Global.Button.Close");

                    m_PurchaseForm.SetBackButtonState(false, false);
                    m_PurchaseForm.SetActionButtonState(false, false);
                    m_PurchaseForm.SetCancelButtonState(true, false);
                    // Once set, m_PurchaseComplete keeps device events from bringing the action
                    // button back.
                    m_PurchaseComplete = true;
                    if (m_node != null)
                    {                        
                        // The form's handle moves to the item's parent, and the action delegate
                        // becomes browsing navigation.
                        m_PurchaseForm.SetHandle(m_node.ParentNode);
                    }                   
                    m_PurchaseForm.ClickAction = new MainForm.ClickEvent(m_BrowsingHandler.ClickEventFromBrowseNaviButton);                    
                }
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Completion handler for the sendSMS command; like the purchase handler, it re-enters
        /// itself on the form's thread and then unsubscribes. A failed send shows the general error
        /// and re-enables action and cancel. A successful send queues TriggerPurchase for the same
        /// payment methods.
        /// </summary>
        void OnSMSSendExecutedEvent(CommandItem sender, object data)
        {
            if (m_PurchaseForm.InvokeRequired)
            {
                m_PurchaseForm.Invoke(new CommandItem.CommandExecutedEventHandler(OnSMSSendExecutedEvent), new object[] { sender, data });
                sender.CommandExecutedEvent -= OnSMSSendExecutedEvent;
                return;
            }
            if (sender.ErrorCode != AldavoError.ALDAVO_ERROR_OK)
            {
                string errorMessage = string.Format(Singletons.LangObj.GetString("ErrorMsg.Failed.General"), string.Empty);
                BaseDialog.ShowErrorDialog(Singletons.MainFormObj, "Nokia Download!", "ErrorMsg.Failed.General");
                m_PurchaseForm.WindowTitle = Singletons.LangObj.GetString("ErrorMsg.Failed.General");
                m_PurchaseForm.SetActionButtonState(true, false);
                m_PurchaseForm.SetCancelButtonState(true, false);
            }
            else
            {
                // The second command reports the purchase's result.
                CommandItem itemData = new CommandItem();
                itemData.CommandNumber = ECommandNumber.EngineThread_TriggerPurchase;
                itemData.CommandExecutedEvent += OnPurchaseCommandExecutedEvent;
                itemData.Object = m_paymentInterface;
                // On this path m_purchaseOptionKey is "sms", so the follow-up purchase carries the
                // SMS payment method.
                m_paymentInterface.PaymentMethod = m_purchaseOptionKey;
                Singletons.EngineObj.EnqueueCommand(itemData);
            }
        }

        /// <summary>
        /// Action of the confirmation step. With no payment method chosen it returns the invalid
        /// parameter error code and does nothing. SMS is sent first through EngineThread_sendSMS,
        /// and OnSMSSendExecutedEvent follows it with TriggerPurchase; creditcard, custom, account
        /// and direct trigger the purchase at once. Any other key leaves the command number at its
        /// default.
        /// </summary>
        private AldavoError ClickEventMakePurchase(object target, object sender)
        {
            if (m_paymentInterface == null)
            {
                return AldavoError.ALDAVO_ERROR_INVALID_PARAMETER;
            }

            CommandItem itemData = new CommandItem();

            switch (m_purchaseOptionKey)
            {
                case "sms":
                    itemData.CommandNumber = ECommandNumber.EngineThread_sendSMS;
                    itemData.CommandExecutedEvent += OnSMSSendExecutedEvent;
                    itemData.Object = GetSMSDetails();
                    itemData.Object2 = m_paymentInterface;
                    break;
                case "creditcard":
                    itemData.CommandNumber = ECommandNumber.EngineThread_TriggerPurchase;
                    itemData.Object = m_paymentInterface;
                    break;
                case "custom":
                    itemData.CommandNumber = ECommandNumber.EngineThread_TriggerPurchase;
                    itemData.Object = m_paymentInterface;
                    break;
                case "account":
                    itemData.CommandNumber = ECommandNumber.EngineThread_TriggerPurchase;
                    itemData.Object = m_paymentInterface;
                    break;
                case "direct":
                    itemData.CommandNumber = ECommandNumber.EngineThread_TriggerPurchase;
                    itemData.Object = m_paymentInterface;
                    break;
            }

            m_paymentInterface.PaymentMethod = m_purchaseOptionKey;
            // The purchase handler is attached for every key. For SMS it returns at once on the
            // sendSMS command and handles only the TriggerPurchase queued later.
            itemData.CommandExecutedEvent += OnPurchaseCommandExecutedEvent;
            ulong ticket = Singletons.EngineObj.EnqueueCommand(itemData);
            Singletons.ControllerObj.MakeTicketKnown(ticket);
            // All three buttons are dimmed while the engine works; the completion handlers set
            // them again.
            m_PurchaseForm.SetBackButtonState(true, true);
            m_PurchaseForm.SetActionButtonState(true, true);
            m_PurchaseForm.SetCancelButtonState(true, true);
            return AldavoError.ALDAVO_ERROR_OK;
        }

        /// <summary>
        /// Builds a one-entry map keyed by the item's Id, describing a purchase of that item with
        /// the option found under key, with no ticket and no gift.
        /// </summary>
        public Dictionary<string, PurchaseEntity> GetPurchaseEntity(DataEntity itemEntity, string key)
        {
            Dictionary<string, PurchaseEntity> entity = new Dictionary<string, PurchaseEntity>();
            PurchaseEntity p = new PurchaseEntity();

            p.Id = itemEntity.Id;
            p.Timestamp = itemEntity.Timestamp;
            p.PurchaseOptionId = itemEntity.PurchaseOptions[key].Id;
            p.Ticket = null;
            p.Gift = false;

            entity.Add(p.Id, p);

            return entity;
        }

        /// <summary>
        /// Builds the same map as the key overload but takes the option directly.
        /// ClickEventPurchase and the success handler both use it, so the payment method request
        /// and the download history entry describe the same purchase.
        /// </summary>
        public Dictionary<string, PurchaseEntity> GetPurchaseEntity(DataEntity itemEntity, PurchaseOption option)
        {
            Dictionary<string, PurchaseEntity> entity = new Dictionary<string, PurchaseEntity>();
            PurchaseEntity p = new PurchaseEntity();

            p.Id = itemEntity.Id;
            p.Timestamp = itemEntity.Timestamp;
            p.PurchaseOptionId = option.Id;
            p.Ticket = null;
            p.Gift = false;

            entity.Add(p.Id, p);

            return entity;
        }

        // handler of the event when some payment methods have arrived into client
        // -----------------------------------------------------------------------
        public AldavoError PaymentMethodsReceived(Dictionary<string, IPaymentMethods> paymentMethods)
        {
            // let's draw them on screen..

            AldavoError errCode = AldavoError.ALDAVO_ERROR_OK;

            // Rebuilds the method choice from scratch: the panel is emptied before any button is
            // added.
            m_PurchaseForm.ClearPanel();
            
            // Clearing the map drops the query rows of an earlier pass; FillPurchaseOptionInfo
            // refills them for each method.
            m_RadioBtnControls.Clear();
            // Called for its side effect: for DRM content it sets m_bConnectionRequired. Its
            // return value is ignored here.
            CheckIfContentIsSecure();

            // FillPurchaseOptionInfo resets queryCount on every call. After the loop it therefore
            // holds the row count of the last credit card or custom method drawn, or 0 if neither
            // was drawn.
            int queryCount = 0;

            foreach (KeyValuePair<string, IPaymentMethods> pair in paymentMethods)
            {
                IPaymentMethods paymentInterface = pair.Value;

                // Every radio button reports to PurchaseOptionRadioBtn_CheckStateChangedEvent,
                // which records the choice in the shared fields.
                AldavoRadioButton radioBtn = new AldavoRadioButton();
                radioBtn.Dock = DockStyle.Top;
                radioBtn.CheckedChanged += new EventHandler(PurchaseOptionRadioBtn_CheckStateChangedEvent);

                switch (pair.Key)
                {
                    case "sms":

                        // The SMS button gets no query rows here; its details are read through
                        // GetSMSDetails at purchase time.
                        radioBtn.Key = pair.Key;
                        radioBtn.Enabled = true;
                        m_PurchaseForm.AddToPanel(radioBtn, paymentInterface);
                        radioBtn.Text = Singletons.LangObj.GetString("Purchase.PaymentMethod.Button.SMS");
                        radioBtn.Font = new System.Drawing.Font("Nokia Sans", 8.25F, FontStyle.Regular);
                        radioBtn.m_buttonId = ButtonId.ESMSPurchase;
                        break;


                    case "creditcard":

                        // Credit card and custom buttons carry their payment methods object in
                        // Tag, which the check handler copies to m_paymentInterface. Their query
                        // rows are drawn right after the button.
                        radioBtn.Key = pair.Key;
                        radioBtn.Tag = paymentInterface;
                        radioBtn.Enabled = true;
                        m_PurchaseForm.AddToPanel(radioBtn, paymentInterface);
                        radioBtn.Text = Singletons.LangObj.GetString("Purchase.PaymentMethod.Button.CreditCard");
                        radioBtn.Font = new System.Drawing.Font("Nokia Sans", 8.25F, FontStyle.Regular);
                        radioBtn.m_buttonId = ButtonId.ECreditCardPurchase;

                        FillPurchaseOptionInfo(paymentInterface, ButtonId.ECreditCardPurchase, ref queryCount);
                        break;

                    case "direct":
                        // Direct purchase appears as a disabled button with a picture and a
                        // not-supported text, so it cannot be chosen.
                        radioBtn.Enabled = false;
                        radioBtn.Text = Singletons.LangObj.GetString("ErrorMsg.DirectPurchaseNotSupported");
                        radioBtn.Size = new Size(100, 40);
                        radioBtn.AutoSize = false;
                        PictureBox pic = new PictureBox();
                        pic.Image = SkinLoader.GetBitmap("PNG10012");
                        pic.Size = new Size(33, 30);
                        m_PurchaseForm.AddToPanel(pic, paymentInterface);
                        m_PurchaseForm.AddToPanel(radioBtn, paymentInterface);
                        pic.Dock = DockStyle.Left;
                        break;

                    case "custom":

                        radioBtn.Key = pair.Key;
                        radioBtn.Tag = paymentInterface;
                        radioBtn.Enabled = true;
                        m_PurchaseForm.AddToPanel(radioBtn, paymentInterface);
                        radioBtn.Text = Singletons.LangObj.GetString("Purchase.PaymentMethod.Button.Custom");
                        radioBtn.Font = new System.Drawing.Font("Nokia Sans", 8.25F, FontStyle.Regular);
                        radioBtn.m_buttonId = ButtonId.ECustomPurchase;

                        FillPurchaseOptionInfo(paymentInterface, ButtonId.ECustomPurchase, ref queryCount);
                        break;
                }
            }
            {
                // With exactly one method, the last panel control is checked if it is enabled,
                // which runs the check handler just as a click would; a disabled direct button
                // stays unchecked.
                if (paymentMethods.Count == 1)
                {
                    AldavoRadioButton button = (AldavoRadioButton)m_PurchaseForm.PanelControls[m_PurchaseForm.PanelControls.Count - 1];
                    button.Checked = button.Enabled;
                }

                // If only one payment method "Custom Purchase" is available and there is no need to input data, trigger the purchase automatically
                if (null != paymentMethods && 1 == paymentMethods.Count && paymentMethods.ContainsKey("custom") && 0 == queryCount)
                {
                    // A single custom method with no rows is sent at once through SendPurchase,
                    // skipping validation, disclaimer and confirmation.
                    m_paymentInterface = paymentMethods["custom"];
                    m_selectedPaymentMethod = "custom";
                    m_PurchaseForm.ClickAction = new MainForm.ClickEvent(this.ClickEventCheckValues);
                    SendPurchase();
                }
                // Either way, the action button goes back to validation and reads Next, and back
                // is dimmed.
                m_PurchaseForm.ClickAction = new MainForm.ClickEvent(this.ClickEventCheckValues);

                m_PurchaseForm.SetBackButtonState(true, true);
                m_PurchaseForm.ActionButtonText = Singletons.LangObj.GetString("CatalogsPanel.Button.Next");


                return errCode;
            }
        }

        /// <summary>
        /// Event handler to handle controls checked state change.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void PurchaseOptionRadioBtn_CheckStateChangedEvent(object sender, EventArgs args)
        {
            // Acts only for the button being checked; the button being unchecked raises the same
            // event and is ignored.
            if (((AldavoRadioButton)sender).Checked)
            {
                AldavoRadioButton button = (AldavoRadioButton)sender;
                // The button's Tag becomes m_paymentInterface, and its Key becomes both
                // m_purchaseOptionKey and m_selectedPaymentMethod.
                m_paymentInterface = (IPaymentMethods)button.Tag;
                m_purchaseOptionKey = button.Key;
                m_selectedPaymentMethod = button.Key;

                // Step count: without a purchase disclaimer the steps are choose 1, confirm 2,
                // complete 3. With a disclaimer they are choose 1, disclaimer 2, confirm 3,
                // complete 4.
                if (m_paymentInterface.Purchase.Information.Disclamer == null)
                {
                    m_NumberOfSteps = 3;
                }
                else
                {
                    m_NumberOfSteps = 4;
                }
                m_PurchaseForm.SetStep(1, m_NumberOfSteps);

                switch (button.m_buttonId)
                {
                    case ButtonId.ESMSPurchase:
                        // SMS always needs the phone. The warning shows and action dims when an
                        // active device exists but is not connected.
                        m_bConnectionRequired = true;

                        if (Singletons.ControllerObj.ActiveDevice != null && Singletons.ControllerObj.ActiveDevice.IsConnected == false)
                        {
                            EnableWarning();
                            m_PurchaseForm.SetActionButtonState(true, true);
                        }
                        else
                        {
                            m_PurchaseForm.SetActionButtonState(true, false);
                            DisableWarning();
                        }
                        break;
                    case ButtonId.EDirectPurchase:
                        // Direct purchase keeps the same rule as the default branch below.
                        m_bConnectionRequired = false;
                        if (CheckIfContentIsSecure() && !Singletons.ControllerObj.ActiveDevice.IsConnected)
                        {
                            m_PurchaseForm.SetActionButtonState(true, true);
                            EnableWarning();
                        }
                        else
                        {
                            m_PurchaseForm.SetActionButtonState(true, false);
                            DisableWarning();
                        }
                        break;
                    default:
                        // The requirement is cleared first, and CheckIfContentIsSecure then sets
                        // it again for DRM content. A disconnected active device raises the
                        // warning only for DRM content. Reversing the two steps would lose the DRM
                        // flag.
                        m_bConnectionRequired = false;
                        if (CheckIfContentIsSecure() && !Singletons.ControllerObj.ActiveDevice.IsConnected)
                        {
                            m_PurchaseForm.SetActionButtonState(true, true);
                            EnableWarning();
                        }
                        else
                        {
                            m_PurchaseForm.SetActionButtonState(true, false);
                            DisableWarning();
                        }
                        break;
                }
            }
        }

        private void EnableWarning()
        {
            m_PurchaseForm.WarnNotConnected(true);
        }

        public void DisableWarning()
        {
            m_PurchaseForm.WarnNotConnected(false);
        }

        /// <summary>
        /// Sends the purchase without the confirmation step, keyed by m_selectedPaymentMethod, and
        /// does nothing when no payment method is set. Its command mapping matches
        /// ClickEventMakePurchase, but no ticket is registered and the buttons are left as they
        /// are.
        /// </summary>
        public void SendPurchase()
        {
            if (m_paymentInterface == null)
            {
                return;
            }

            CommandItem itemData = new CommandItem();

            switch (m_selectedPaymentMethod)
            {
                case "sms":
                    itemData.CommandNumber = ECommandNumber.EngineThread_sendSMS;
                    itemData.CommandExecutedEvent += OnSMSSendExecutedEvent;
                    itemData.Object = GetSMSDetails();
                    itemData.Object2 = m_paymentInterface;
                    break;
                case "creditcard":
                    itemData.CommandNumber = ECommandNumber.EngineThread_TriggerPurchase;
                    itemData.Object = m_paymentInterface;
                    break;
                case "custom":
                    itemData.CommandNumber = ECommandNumber.EngineThread_TriggerPurchase;
                    itemData.Object = m_paymentInterface;
                    break;
                case "account":
                    itemData.CommandNumber = ECommandNumber.EngineThread_TriggerPurchase;
                    itemData.Object = m_paymentInterface;
                    break;
                case "direct":
                    itemData.CommandNumber = ECommandNumber.EngineThread_TriggerPurchase;
                    itemData.Object = m_paymentInterface;
                    break;
            }

            m_paymentInterface.PaymentMethod = m_selectedPaymentMethod;
            itemData.CommandExecutedEvent += OnPurchaseCommandExecutedEvent;
            Singletons.EngineObj.EnqueueCommand(itemData);
        }

        /// <summary>
        /// Checks if the content is DRM protected or not.
        /// </summary>
        /// <returns>true if content is DRM protected, otherwise returns false.</returns>
        public bool CheckIfContentIsSecure()
        {
            // Content counts as DRM protected when the entity's download MIME type contains
            // "application/vnd.oma.drm". A match also sets m_bConnectionRequired, but a non-match
            // never clears it, so callers reset the flag first when needed. A null entity or null
            // MIME type gives false.
            bool isContentSecured = false;

            DataEntity e = m_node.GetEntity();

            if (e != null)
            {
                string mime = e.DownloadableContent.Mime;
                if (mime != null)
                {
                    if (mime.Contains("application/vnd.oma.drm"))
                    {
                        m_bConnectionRequired = true;
                        isContentSecured = true;
                    }
                }
            }
            return isContentSecured;
        }

        /// <summary>
        /// Purchase Query Info
        /// </summary>
        /// <param name="paymentInterface"></param>
        private void FillPurchaseOptionInfo(IPaymentMethods paymentInterface, ButtonId btnId, ref int queryCount)
        {
            // Draws the input rows for one payment method under its radio button. It finds the
            // button by ButtonId, resets its entry in m_RadioBtnControls, and looks up the
            // method's PaymentDetails by the button's Key and the QueryRequest by its QueryId. It
            // then builds one row per supported query element. queryCount ends as the number of
            // rows built, or 0 when the button, details or query is missing.
            AldavoRadioButton radioBtn = null;

            queryCount = 0;

            // Find out Radio Button to map it with control collection
            foreach (Control ctrl in m_PurchaseForm.PanelControls)
            {
                if (ctrl is AldavoRadioButton && btnId == ((AldavoRadioButton)ctrl).m_buttonId)
                {
                    radioBtn = (AldavoRadioButton)ctrl;
                    break;
                }
            }
            if (radioBtn == null)
            {
                return;
            }

            if (m_RadioBtnControls.ContainsKey(radioBtn))
            {
                m_RadioBtnControls[radioBtn].Clear();
            }
            else
            {
                m_RadioBtnControls[radioBtn] = new List<Control>();
            }

            PaymentDetails paymentProcess = null;

            if (!paymentInterface.PurchaseOptions.TryGetValue(radioBtn.Key, out paymentProcess))
            {
                return;
            }

            // Get Query Info for specific payment method
            QueryRequest query = null;
            if (!paymentInterface.Queries.TryGetValue(paymentProcess.QueryId, out query))
            {
                return;
            }

            // Create textbox to represent query item
            Panel panel = null;
            QueryTextBoxProperties props;
            QueryComboBoxProperties comboboxProps;

            List<Control> queryPanels = new List<Control>();

            foreach (KeyValuePair<string, QueryElement> queryElemWithId in query.QueryElement)
            {
                panel = null;

                switch (queryElemWithId.Value.Type)
                {
                    // Numeric rows filter keys and take their validation from Semantics: card
                    // number, expiry month and expiry year get their own checks. Any other numeric
                    // row must be non-empty unless it is Optional.
                    case "numeric":

                        props = new QueryTextBoxProperties();
                        props.Key = queryElemWithId.Value.Id;
                        props.Label = queryElemWithId.Value.Label.Value;

                        // An empty label value falls back to the label's key.
                        if (string.IsNullOrEmpty(props.Label))
                        {
                            props.Label = queryElemWithId.Value.Label.Key;
                        }
                        // Variant "hidden" masks the input with asterisks.
                        props.Password = null != queryElemWithId.Value.Variant && queryElemWithId.Value.Variant.Equals("hidden");
                        props.Numeric = true;
                        props.ReadOnly = false;

                        switch (queryElemWithId.Value.Semantics)
                        {
                            case "cardNumber":
                                props.TextType = TextBoxType.ECreditCardNumber;
                                break;
                            case "cardExpMonth":
                                props.TextType = TextBoxType.ECreditCardExpMonth;
                                break;
                            case "cardExpYear":
                                props.TextType = TextBoxType.ECreditCardExpYear;
                                break;
                            default:
                                if (queryElemWithId.Value.Optional)
                                {
                                    props.TextType = TextBoxType.EAny;
                                }
                                else
                                {
                                    props.TextType = TextBoxType.ENotEmpty;
                                }
                                break;
                        }
                        panel = CreateTextQueryItem(m_PurchaseForm.PanelControls, props);
                        break;

                    case "freetext":

                        props = new QueryTextBoxProperties();
                        props.Key = queryElemWithId.Value.Id;
                        props.Label = queryElemWithId.Value.Label.Value;

                        if (string.IsNullOrEmpty(props.Label))
                        {
                            props.Label = queryElemWithId.Value.Label.Key;
                        }
                        props.Password = null != queryElemWithId.Value.Variant && queryElemWithId.Value.Variant.Equals("hidden");
                        props.Numeric = false;
                        props.ReadOnly = false;

                        if (queryElemWithId.Value.Optional)
                        {
                            props.TextType = TextBoxType.EAny;
                        }
                        else
                        {
                            props.TextType = TextBoxType.ENotEmpty;
                        }
                        panel = CreateTextQueryItem(m_PurchaseForm.PanelControls, props);
                        break;

                    // A single-select query becomes a drop-down list filled with the element's
                    // options. For a mandatory one, CheckInputValidity requires a selection with a
                    // non-empty Value.
                    case "singleselect":

                        comboboxProps = new QueryComboBoxProperties();
                        comboboxProps.Key = queryElemWithId.Value.Id;
                        comboboxProps.Label = queryElemWithId.Value.Label.Value;
                        comboboxProps.ReadOnly = false;

                        panel = CreateOptionQueryItem(m_PurchaseForm.PanelControls, comboboxProps);

                        foreach (KeyValuePair<string, Option> optElm in queryElemWithId.Value.Option)
                        {
                            PopulateOptionQueryItem(panel, optElm.Value);
                        }
                        break;

                    case "configuration":

                        // Of the configuration queries, only the one with Id "IMEI" is kept. The
                        // rest are skipped with continue, so they get no row and no count.
                        if ("IMEI" != queryElemWithId.Value.Id)
                            continue;

                        props = new QueryTextBoxProperties();
                        props.Key = queryElemWithId.Value.Id;

                        if (null != queryElemWithId.Value.Label)
                        {
                            props.Label = queryElemWithId.Value.Label.Value;
                            if (string.IsNullOrEmpty(props.Label))
                            {
                                props.Label = queryElemWithId.Value.Label.Key;
                            }
                        }
                        else
                        {
                            props.Label = null;
                        }

                        // If IMEI no specified, set currently connected device imei no.
                        if (string.IsNullOrEmpty(props.Value))
                        {
                            IDevice device = Singletons.ControllerObj.ActiveDevice;
                            props.Value = (null != device) ? device.SerialNumber : null;
                        }
                        props.Password = false;
                        props.Numeric = false;
                        props.ReadOnly = true;
                        props.TextType = TextBoxType.EAny;
                        panel = CreateTextQueryItem(m_PurchaseForm.PanelControls, props);
                        // The row and its controls are hidden but still counted and still copied
                        // into the response. The textbox Tag is set to its text, matching what
                        // TextChanged stores for editable boxes.
                        if (panel != null)
                        {
                            panel.Visible = false;
                            for (int i = 0; i < panel.Controls.Count; i++ )
                            {
                                if (panel.Controls[i] is TextBox)
                                    panel.Controls[i].Tag = panel.Controls[i].Text;
                                panel.Controls[i].Visible = false;
                            }
                        }

                        break; 
                }
                // Each built row is tagged with its QueryElement, which CheckInputValidity reads
                // for the Optional flag.
                if (panel != null)
                {
                    queryCount++;
                    panel.Tag = queryElemWithId.Value;
                    queryPanels.Add(panel);
                }
            }

            // Stop displaying hidden queryItems
            for (int index1 = 0; index1 < queryPanels.Count - 1; index1++ )
            {
                // Moves each hidden row toward the end by swapping it down one place at a time.
                // For example, [hidden, A, B] becomes [A, B, hidden], so visible fields come
                // first.
                if (!queryPanels[index1].Visible)
                {
                    for (int index2 = index1; index2 < queryPanels.Count - 1; index2++)
                    {
                        Panel tmp = queryPanels[index2] as Panel;
                        queryPanels[index2] = queryPanels[index2 + 1];
                        queryPanels[index2 + 1] = tmp;
                    }
                }
            }

            // Registers the rows, in their new order, under the radio button for validation and
            // response copying, and adds each one to the form with its QueryElement.
            for (int i = 0; i < queryPanels.Count; i++)
            {
                m_RadioBtnControls[radioBtn].Add(queryPanels[i]);
                m_PurchaseForm.AddToPanel(queryPanels[i], queryPanels[i].Tag);
            }
        }

        /// <summary>
        /// Adds one option to the combo at Controls[0] of a row built by CreateOptionQueryItem; the
        /// list shows each option's Value and stores the Option object itself.
        /// </summary>
        private void PopulateOptionQueryItem(Panel queryItem, Option option)
        {
            ComboBox combo = (ComboBox)queryItem.Controls[0];

            combo.DisplayMember = "Value";
            combo.ValueMember = "Name";
            combo.Items.Add(option);
        }

        /// <summary>
        /// Builds a label-and-textbox row and adds it to parent at once. The textbox is added
        /// first, so it is Controls[0] and the label is Controls[1]; CheckInputValidity and
        /// GetResponseData depend on that order. The textbox Name is the query key, matched against
        /// response keys, and the label's Tag holds props for validation.
        /// </summary>
        private Panel CreateTextQueryItem(Control.ControlCollection parent, QueryTextBoxProperties props)
        {
            // Create control
            Panel textPanel = new Panel();
            textPanel.Dock = DockStyle.Top;
            textPanel.Size = new Size(10, 30);
            parent.Add(textPanel);

            Label descriptionLabel = new Label();
            descriptionLabel.Dock = DockStyle.Left;
            descriptionLabel.Text = props.Label;
            descriptionLabel.Font = new Font("Nokia Sans", 8.25F, FontStyle.Regular);
            descriptionLabel.ForeColor = System.Drawing.Color.Black;
            descriptionLabel.Tag = props;
            descriptionLabel.Size = new Size(250, 30);

            TextBox textBox = new TextBox();
            textBox.Name = props.Key;
            textBox.Text = props.Value;
            textBox.Font = new Font("Nokia Sans", 8.25F, FontStyle.Regular);
            textBox.Margin = new Padding(0, 0, 0, 0);
            textBox.Dock = DockStyle.Left;
            textBox.Enabled = !props.ReadOnly;

            if (props.Password)
            {
                textBox.PasswordChar = '*';
            }

            // Editable numeric boxes get the KeyDown and KeyPress pair that drops non-digit keys.
            // Read-only boxes get no handlers and are disabled.
            if (props.Numeric && !props.ReadOnly)
            {
                textBox.KeyDown += new KeyEventHandler(textBox_KeyDown);
                textBox.KeyPress += new KeyPressEventHandler(textBox_KeyPress);
            }
            if (!props.ReadOnly)
            {
                textBox.TextChanged += new EventHandler(textBox_TextChanged);
            }

            textPanel.Controls.Add(textBox);
            textPanel.Controls.Add(descriptionLabel);
            return textPanel;
        }

        /// <summary>
        /// Uses the same row layout for a single-select query: the combo is Controls[0], and the
        /// label with props in its Tag is Controls[1]. Both the panel and the combo are named by
        /// the query key, and DropDownList lets the user pick only listed options.
        /// </summary>
        private Panel CreateOptionQueryItem(Control.ControlCollection parent, QueryComboBoxProperties props)
        {
            // Main Panel
            Panel parentPanel = new Panel();
            parentPanel.Size = new Size(10, 30);
            parentPanel.Dock = DockStyle.Top;
            parent.Add(parentPanel);

            ComboBox queryCombo = new ComboBox();
            parentPanel.Name = props.Key;
            queryCombo.Name = props.Key;
            queryCombo.Margin = new Padding(0, 0, 0, 0);
            queryCombo.SelectedIndexChanged += new EventHandler(optionCombo_SelectedIndexChanged);
            queryCombo.Dock = DockStyle.Left;
            queryCombo.Enabled = !props.ReadOnly;
            queryCombo.DropDownStyle = ComboBoxStyle.DropDownList;

            Label descriptionLabel = new Label();
            descriptionLabel.Text = props.Label;
            descriptionLabel.Font = new Font("Nokia Sans", 8.25F, FontStyle.Regular);
            descriptionLabel.Dock = DockStyle.Left;
            descriptionLabel.Visible = true;
            descriptionLabel.ForeColor = System.Drawing.Color.Black;
            descriptionLabel.Tag = props;
            descriptionLabel.Size = new Size(250, 30);

            parentPanel.Controls.Add(queryCombo);
            parentPanel.Controls.Add(descriptionLabel);

            parentPanel.Visible = true;
            return parentPanel;
        }

        /// <summary>
        /// Stores the selected Option in the combo's Tag, where GetResponseData looks for it. Also
        /// clears the pink invalid mark, hides the warning and undims the action button.
        /// </summary>
        private void optionCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            ComboBox box = sender as ComboBox;
            box.Tag = box.SelectedItem;
            box.BackColor = Color.White;
            DisableWarning();
            if (m_bConnectionRequired)
            {
                bool isPhoneConnected = Singletons.ControllerObj.ActiveDevice.IsConnected;
            }

            m_PurchaseForm.SetActionButtonState(true, false);
        }

        /// <summary>
        /// Mirrors the text into Tag and clears the pink invalid mark set by CheckInputValidity.
        /// Also hides the warning and undims the action button.
        /// </summary>
        private void textBox_TextChanged(object sender, EventArgs e)
        {
            TextBox box = sender as TextBox;
            box.Tag = box.Text;
            box.BackColor = System.Drawing.Color.White;
            DisableWarning();
            if (m_bConnectionRequired)
            {
                bool isPhoneConnected = Singletons.ControllerObj.ActiveDevice.IsConnected;
            }

            m_PurchaseForm.SetActionButtonState(true, false);
        }

        /// <summary>
        /// KeyPress follows KeyDown for the same key, so the flag set there decides whether this
        /// character is dropped.
        /// </summary>
        private void textBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            e.Handled = m_nonNumeric;
        }

        /// <summary>
        /// Flags every key except top-row and keypad digits and a few editing and navigation keys.
        /// For example, "a" sets m_nonNumeric and its character is then dropped in
        /// textBox_KeyPress, while 5 or Backspace clear the flag.
        /// </summary>
        private void textBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Initialize the flag to false.
            m_nonNumeric = false;

            // Determine whether the keystroke is a number from the top of the keyboard.
            if (e.KeyCode < Keys.D0 || e.KeyCode > Keys.D9)
            {
                // Determine whether the keystroke is a number from the keypad.
                if (e.KeyCode < Keys.NumPad0 || e.KeyCode > Keys.NumPad9)
                {
                    // Determine whether the keystroke is an allowed editing or navigation key.
                    if (e.KeyCode != Keys.Back && e.KeyCode != Keys.Tab &&
                                    e.KeyCode != Keys.CapsLock && e.KeyCode != Keys.Home &&
                                    e.KeyCode != Keys.End && e.KeyCode != Keys.Left &&
                                    e.KeyCode != Keys.Right &&
                                    e.KeyCode != Keys.Delete && e.KeyCode != Keys.NumLock)
                    {
                        // A non-numerical keystroke was pressed.
                        // Set the flag to true and evaluate in KeyPress event.
                        m_nonNumeric = true;
                    }
                }
            }
        }

        /// <summary>
        /// When payment method is selected, this method opens the Summary view of purchase UI.
        /// </summary>
        /// <param name="btnKey">key of radio button for payment method</param>
        private void FillPurchaseConfirmation(IPaymentMethods paymentInterface,
            string btnKey)
        {
            // Finds the chosen method's radio button by key, and returns without change when the
            // button or its payment details are missing.
            AldavoRadioButton radioBtn = null;

            // Find out Radio Button to map it with control collection
            foreach (Control ctrl in m_PurchaseForm.PanelControls)
            {
                if (ctrl is AldavoRadioButton && ((AldavoRadioButton)ctrl).Key.Equals(btnKey))
                {
                    radioBtn = (AldavoRadioButton)ctrl;
                    break;
                }
            }
            if (radioBtn == null)
            {
                return;
            }

            PaymentDetails paymentProcess = null;

            if (!paymentInterface.PurchaseOptions.TryGetValue(radioBtn.Key, out paymentProcess))
            {
                return;
            }

            // GetResponseData must run before ClearPanel, because it reads the entered values from
            // the rows still held in m_RadioBtnControls and on the panel.
            GetResponseData(paymentInterface, radioBtn.Key);
            // Get Query Info for specific payment method
            QueryRequest query = null;

            // After copying, the panel and radio map are emptied. When the method has no query,
            // the SMS info text may be set for the confirmation step.
            m_PurchaseForm.ClearPanel();
            m_RadioBtnControls.Clear();

            if (!paymentInterface.Queries.TryGetValue(paymentProcess.QueryId, out query))
            {
                HandleNoQueriesSituation(radioBtn);
                return;
            }
            // Create textbox to represent query item

            Panel panel = null;

            // Create purchase information
            // Payment method.
            QueryTextBoxProperties props;

            // Payment properties.
            foreach (KeyValuePair<string, QueryElement> queryElemWithId in query.QueryElement)
            {
                panel = null;
                
                    // Each element with a label becomes a read-only row. Its value is the first
                    // entry of its response, found through the QueryId of the purchase
                    // information's payment entry for btnKey. Elements without a label are left
                    // out.
                    props = new QueryTextBoxProperties();
                    props.Key = queryElemWithId.Value.Id;

                    if (null != queryElemWithId.Value.Label)
                    {
                        props.Label = queryElemWithId.Value.Label.Value;
                        if (string.IsNullOrEmpty(props.Label))
                        {
                            props.Label = queryElemWithId.Value.Label.Key;
                        }
                        if (null != queryElemWithId.Value.Variant)
                        {
                            props.Password = queryElemWithId.Value.Variant.Equals("hidden");
                        }
                        props.Numeric = false;
                        props.ReadOnly = true;
                        string id = paymentInterface.Purchase.Information.Payments[btnKey].QueryId;
                        if (paymentInterface.QueryResponseDict[id].Response[props.Key].Value.Count > 0)
                        {
                            props.Value = paymentInterface.QueryResponseDict[id].Response[props.Key].Value[0];
                        }
                        panel = CreateTextQueryItem(m_PurchaseForm.PanelControls, props);

                        m_PurchaseForm.PanelControls.Add(panel);
                    }
            }

            // An empty panel after the loop means no element had a label, and that case is handled
            // like a method without queries.
            if (0 == m_PurchaseForm.PanelControls.Count)
            {
                HandleNoQueriesSituation(radioBtn);
            }
        }

        /// <summary>
        /// Only SMS sets m_NoQueriesString, which ClickEventConfirm shows. Credit card and account
        /// leave it as ClickEventGetPaymentMethods reset it.
        /// </summary>
        private void HandleNoQueriesSituation(AldavoRadioButton radioBtn)
        {
            switch (radioBtn.m_buttonId)
            {
                    case ButtonId.ESMSPurchase:
                        m_NoQueriesString = Singletons.LangObj.GetString("Purchase.SMS.Info");
                        break;
                    case ButtonId.ECreditCardPurchase:
                    case ButtonId.EAccountPurchase:
                        break;
            }
        }

        /// <summary>
        /// Gets response data to update IPaymentMethod object's QueryResponseDict in 'Selected' key.
        /// </summary>
        /// <param name="paymethods">Payment methods object</param>
        /// <param name="btnKey">'Selected' key</param>
        private void GetResponseData(IPaymentMethods paymethods, string btnKey)
        {
            // Copies the values entered under the button with btnKey into the response map of that
            // method's query. For each stored row, the first control's Name is the response key. A
            // combo's selected Option stores its Name, and a textbox stores its Text, replacing
            // any earlier value. Rows whose name is not a response key are skipped.
            AldavoRadioButton radioBtn;
            foreach (Control ctrl in m_PurchaseForm.PanelControls)
            {
                if (ctrl is AldavoRadioButton)
                {
                    radioBtn = (AldavoRadioButton)ctrl;
                    if (radioBtn.Key.Equals(btnKey) && null != paymethods && null != paymethods.QueryResponseDict)
                    {
                        string id = paymethods.Purchase.Information.Payments[btnKey].QueryId;
                        Dictionary<string, Response> response;
                        response = paymethods.QueryResponseDict[id].Response;

                        if (m_RadioBtnControls.ContainsKey(radioBtn))
                        {
                            List<Control> tmpControls = m_RadioBtnControls[radioBtn];
                            for (int iter = 0; iter < tmpControls.Count; iter++)
                            {
                                Control queryTextBox = tmpControls[iter].Controls[0];
                                if (response.ContainsKey(queryTextBox.Name))
                                {
                                    if (queryTextBox.Tag is Option)
                                    {
                                        response[queryTextBox.Name].Value.Clear();
                                        response[queryTextBox.Name].Value.Add(((Option)queryTextBox.Tag).Name);
                                    }
                                    else
                                    {
                                        response[queryTextBox.Name].Value.Clear();
                                        response[queryTextBox.Name].Value.Add(queryTextBox.Text);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }



        /// <summary>
        /// Validates only the rows of the radio button whose key is m_purchaseOptionKey, skipping
        /// optional rows. Returns true when that button has no rows or every mandatory row passes.
        /// </summary>
        private bool CheckInputValidity(IPaymentMethods paymentInterface)
        {
            bool isValid = false;

            int mandatoryEmptyControlCount = 0;

            foreach (Control ctrl in m_PurchaseForm.PanelControls)
            {
                if (ctrl is AldavoRadioButton)
                {
                    AldavoRadioButton radioBtn = (AldavoRadioButton)ctrl;
                    if (!radioBtn.Key.Equals(m_purchaseOptionKey))
                    {
                        continue;
                    }

                    int queryCount = 0;
                    if (m_RadioBtnControls.ContainsKey(radioBtn))
                    {
                        queryCount = m_RadioBtnControls[radioBtn].Count;
                    }
                    // A method with no stored rows, such as SMS, passes at once.
                    if (0 == queryCount)
                    {
                        break;
                    }

                    // Rows are checked from last to first, so Select is called last on the topmost
                    // invalid row and focus ends there.
                    for (int i = queryCount - 1; 0 <= i; i--)
                    {
                        Panel panel = (Panel)m_RadioBtnControls[radioBtn][i];
                        QueryElement queryElement = (QueryElement)panel.Tag;
                        if (!queryElement.Optional)
                        {
                            Control queryItem = m_RadioBtnControls[radioBtn][i].Controls[0];
                            Control queryText = m_RadioBtnControls[radioBtn][i].Controls[1];
                            isValid = true;
                            // A textbox row is checked against the TextType in the props kept on
                            // its label at Controls[1]. A combo row needs a selected option with a
                            // non-empty Value.
                            if (queryItem is TextBox)
                            {
                                QueryTextBoxProperties props = (QueryTextBoxProperties)queryText.Tag;
                                switch (props.TextType)
                                {
                                    case TextBoxType.ECreditCardNumber:
                                        isValid = CheckCreditCardNumber(((TextBox)queryItem).Text);
                                        break;
                                    case TextBoxType.ECreditCardExpMonth:
                                        isValid = CheckCreditCardExpirationMonth(((TextBox)queryItem).Text);
                                        break;
                                    case TextBoxType.ECreditCardExpYear:
                                        isValid = CheckCreditCardExpirationYear(((TextBox)queryItem).Text);
                                        break;
                                    case TextBoxType.ENotEmpty:
                                        isValid = !((TextBox)queryItem).Text.Equals(string.Empty);
                                        break;
                                    default:
                                        isValid = true;
                                        break;
                                }
                            }
                            else if (queryItem is ComboBox)
                            {
                                Option option = (Option)((ComboBox)queryItem).SelectedItem;
                                isValid = !((null == option) || option.Value.Equals(string.Empty));
                            }

                            if (!isValid)
                            {
                                queryItem.Select();
                                // The pink mark stays until that field's TextChanged or
                                // SelectedIndexChanged handler turns it white again.
                                queryItem.BackColor = Color.Pink;
                                mandatoryEmptyControlCount++;
                            }
                        }
                    }

                    if (0 < mandatoryEmptyControlCount)
                    {
                        break;
                    }
                }
            }

            if (0 < mandatoryEmptyControlCount)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Check if the Credit card number is valid, 
        /// using the Luhn algorithm: http://en.wikipedia.org/wiki/Luhn_algorithm .
        /// </summary>
        /// <param name="text">Credit card number to check.</param>
        private bool CheckCreditCardNumber(string text)
        {
            // Luhn check: counting from the right, digits in odd positions add as they are, and
            // digits in even positions are doubled and their digit sum added. For example,
            // "79927398713" sums to 70, so it passes. Any non-digit makes int.Parse throw and
            // returns false. An empty or all-zero number gives sum 0 and fails.
            int length = text.Length;

            int sum = 0;
            int tmp = 0;
            while (0 < length)
            {
                try
                {
                    sum += int.Parse(text.Substring(length - 1, 1));
                    length--;

                    if (0 == length)
                    {
                        break;
                    }

                    // tmp is at most 18, so tmp / 10 plus tmp % 10 is its digit sum; 8 doubles to
                    // 16 and adds 1 + 6 = 7.
                    tmp = 2 * int.Parse(text.Substring(length - 1, 1));
                    sum += (tmp / 10);
                    sum += (tmp % 10);
                    length--;
                }
                catch (Exception)
                {
                    return false;
                }
            }

            if (0 < sum && 0 == (sum % 10))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Check if the Credit card expiration month is valid ((2 digit) 01-12).
        /// </summary>
        /// <param name="text">Credit card expiration month to check.</param>
        private bool CheckCreditCardExpirationMonth(string text)
        {
            // Accepts exactly two characters that parse to 1 through 12, so "07" passes while "7"
            // and "13" fail. A parse error returns false.
            try
            {
                if (2 == text.Length)
                {
                    int month = int.Parse(text);

                    if (0 < month && 13 > month)
                    {
                        return true;
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }

            return false;
        }

        /// <summary>
        /// Check if the Credit card expiration year is valid ((2 digit) 01-99 or (4 digit) 2000-9999).
        /// </summary>
        /// <param name="text">Credit card expiration year to check.</param>
        private bool CheckCreditCardExpirationYear(string text)
        {
            // Accepts two characters parsing to 1–99 or four characters parsing to 2000–9999.
            // "00", "1999" and "123" fail, and text that does not parse returns false.
            try
            {
                int year = int.Parse(text);
                if ((2 == text.Length) && (0 < year && 100 > year))
                {
                    return true;
                }
                else if ((4 == text.Length) && (1999 < year && 10000 > year))
                {
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }

            return false;
        }

        #endregion
    }
    #endregion
}
