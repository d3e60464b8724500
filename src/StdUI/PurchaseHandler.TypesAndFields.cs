/*
 * Declares the nested enums, the query row property classes and the private state that the
 * purchase flow's methods share across steps and engine callbacks.
 */
using System;
using System.Collections.Generic;
using Aldavo.Common;
using Aldavo.Common.Queueing;
using System.Windows.Forms;
using Aldavo.Common.DataTypes.Preminet20;
using Aldavo.StdUI.UI.GenericControls;
using Aldavo.Common.DataTypes;
using Aldavo.Common.DataTypes.Configuration10;

namespace Aldavo.StdUI
{
    #region Type (partial) declarations...

    public partial class PurchaseHandler : IControllerHandler
    {
        #region Public structs, enumerations and constants...

        /// <summary>
        /// Button identifiers; the purchase flow uses ESMSPurchase, ECreditCardPurchase,
        /// EAccountPurchase, EDirectPurchase and ECustomPurchase to tell payment radio buttons
        /// apart.
        /// </summary>
        public enum ButtonId
        {
            EHome, 
            ECatalogs, 
            EGuidesManuals, 
            EMyDownloads, 
            EMyNokia, 
            EGetConnected,
            ECopyToPC, 
            ECopyToMobile,
            EDelete,
            EBuy,
            ENext,
            EBack,
            ECancel,
            EImage,
            EPreview,
            ESizer,
            EOnlineIcon,
            ECommit,
            EDownload,
            EMobileTab,
            EPCTab,
            EDownloadHistoryTab,
            EManageSubscriptionsTab,
            EOk,
            EView,
            EUpdate,
            ESMSPurchase,
            ECreditCardPurchase,
            EAccountPurchase,
            ESubscriptionPurchase,
            EDirectPurchase,
            ENone,
            ERenew,
            ETerminate,
            EAccept,
            EDecline,
            EFavorites,
            EPurchaseOption,
            ECustomPurchase
        };

        /// <summary>
        /// Validation rule of a text query row, chosen from the query's Semantics and Optional flag
        /// and checked in CheckInputValidity.
        /// </summary>
        public enum TextBoxType
        {
            EAny,
            ENotEmpty,
            ECreditCardNumber,
            ECreditCardExpMonth,
            ECreditCardExpYear
        };

        /// <summary>
        /// Settings for one query row; the object is kept in the row label's Tag.
        /// </summary>
        protected class QueryItemProperties
        {
            public string Key;
            public string Label;
            public bool ReadOnly = false;
        };

        private class QueryComboBoxProperties : QueryItemProperties
        {
        }

        /// <summary>
        /// Value is the text the box starts with; Password masks input and Numeric adds key
        /// filtering.
        /// </summary>
        private class QueryTextBoxProperties : QueryItemProperties
        {
            public bool Password;
            public bool Numeric;
            public TextBoxType TextType;
            public string Value;
        }

        #endregion

        #region Private data...

        /// <summary>
        /// Query rows drawn for each payment radio button, refilled on every redraw and read by
        /// validation and response copying.
        /// </summary>
        private Dictionary<AldavoRadioButton, List<Control>> m_RadioBtnControls;
        private Dictionary<string, IPaymentMethods> m_PaymentMethods;
        private PurchaseForm m_PurchaseForm;
        private BrowsingHandler m_BrowsingHandler;
        private IPaymentMethods m_paymentInterface;
        private PurchaseOption m_purchaseOption;
        private CatalogNode m_node;
        private string m_purchaseOptionKey;
        private IPriceContainer m_SenderItem;
        /// <summary>
        /// 3 without a purchase disclaimer, 4 with one; set when a method is chosen.
        /// </summary>
        private int m_NumberOfSteps;
        /// <summary>
        /// Set in KeyDown and read in KeyPress of numeric boxes.
        /// </summary>
        private bool m_nonNumeric = false;
        /// <summary>
        /// Set once a purchase succeeds; keeps device events from showing the action button again.
        /// </summary>
        private bool m_PurchaseComplete;
        /// <summary>
        /// True for SMS or DRM content; enables the not-connected warning on device changes.
        /// </summary>
        private bool m_bConnectionRequired;
        private bool m_bPurchaseSuccesfull;
        private string m_NoQueriesString = "";
        /// <summary>
        /// Serial of the active device when the purchase began.
        /// </summary>
        private string m_PhoneSerial = "";
        /// <summary>
        /// Payment method key used by SendPurchase; the confirmation path uses m_purchaseOptionKey.
        /// </summary>
        private string m_selectedPaymentMethod;

        #endregion
    }

    #endregion
}
