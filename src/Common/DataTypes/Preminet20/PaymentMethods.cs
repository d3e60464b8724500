using System.Collections.Generic;

namespace Aldavo.Common.DataTypes.Preminet20
{
    /// <summary>
    /// The server's answer to a payment-methods request: how the item can be paid, the fields
    /// each way asks for and, once filled in, the user's answers. The engine sends it back with
    /// PaymentMethod set to trigger the purchase.
    /// </summary>
    public interface IPaymentMethods
    {
        PaymentPurchase Purchase { get; }
        /// <summary>The payment details by payment method key ("sms", "creditcard", "custom"...).</summary>
        Dictionary<string, PaymentDetails> PurchaseOptions { get; }
        /// <summary>The field sets by query id.</summary>
        Dictionary<string, QueryRequest> Queries { get; }
        /// <summary>The user's answers by query id.</summary>
        Dictionary<string, QueryResponse> QueryResponseDict { get; }
        /// <summary>The key of the payment method the user chose.</summary>
        string PaymentMethod { get; set; }
    }

    /// <summary>
    /// Payment methods as the server sends them; Error holds what the server refused.
    /// </summary>
    public class PaymentMethods : IPaymentMethods, IBasePreminetResponse20
    {
        public PaymentPurchase Purchase { get; set; } = new PaymentPurchase();
        public Dictionary<string, PaymentDetails> PurchaseOptions { get; set; } = new Dictionary<string, PaymentDetails>();
        public Dictionary<string, QueryRequest> Queries { get; set; } = new Dictionary<string, QueryRequest>();
        public Dictionary<string, QueryResponse> QueryResponseDict { get; set; } = new Dictionary<string, QueryResponse>();
        public string PaymentMethod { get; set; }
        public Dictionary<string, Configuration10.Error> Error { get; set; } = new Dictionary<string, Configuration10.Error>();
        /// <summary>The item and price option these methods pay for, by item id; the purchase names them.</summary>
        internal Dictionary<string, PurchaseEntity> Entities { get; set; }
    }

    /// <summary>
    /// The server's answer to a payment-methods request: the ways an item's price option can be paid, by
    /// payment method key.
    /// </summary>
    public class PaymentMethodsResponse : BasePreminetResponse20
    {
        public Dictionary<string, IPaymentMethods> Methods { get; set; } = new Dictionary<string, IPaymentMethods>();
    }

    /// <summary>
    /// The purchase part of the payment methods.
    /// </summary>
    public class PaymentPurchase
    {
        public PurchaseInformation Information { get; set; } = new PurchaseInformation();
    }

    /// <summary>
    /// The terms of paying and the ways to pay.
    /// </summary>
    public class PurchaseInformation
    {
        /// <summary>Terms the user must accept before paying, or null.</summary>
        public MessageText Disclamer { get; set; }
        /// <summary>The ways to pay by payment method key.</summary>
        public Dictionary<string, Payment> Payments { get; set; } = new Dictionary<string, Payment>();
    }

    /// <summary>
    /// One way to pay.
    /// </summary>
    public class Payment
    {
        /// <summary>The id of the fields it asks for (a key of Queries and QueryResponseDict).</summary>
        public string QueryId { get; set; }
    }

    /// <summary>
    /// How one payment method is carried out.
    /// </summary>
    public class PaymentDetails
    {
        public string QueryId { get; set; }
        /// <summary>The messages an SMS payment sends, by id.</summary>
        public Dictionary<string, SMSDetail> SmsDetails { get; set; } = new Dictionary<string, SMSDetail>();
    }

    /// <summary>
    /// One SMS that pays for an item.
    /// </summary>
    public class SMSDetail
    {
        public string Number { get; set; }
        public string Text { get; set; }
    }

    /// <summary>
    /// The fields a payment method asks for.
    /// </summary>
    public class QueryRequest
    {
        /// <summary>The fields by id, in the order shown.</summary>
        public Dictionary<string, QueryElement> QueryElement { get; set; } = new Dictionary<string, QueryElement>();
    }

    /// <summary>
    /// One field of a payment form.
    /// </summary>
    public class QueryElement
    {
        /// <summary>"numeric", "freetext", "singleselect" or "configuration".</summary>
        public string Type { get; set; }
        public string Id { get; set; }
        /// <summary>The field's caption, or null.</summary>
        public QueryLabel Label { get; set; }
        /// <summary>"hidden" for a masked field, or null.</summary>
        public string Variant { get; set; }
        /// <summary>"cardNumber", "cardExpMonth", "cardExpYear", or null.</summary>
        public string Semantics { get; set; }
        public bool Optional { get; set; }
        /// <summary>The choices of a "singleselect" field.</summary>
        public Dictionary<string, Option> Option { get; set; } = new Dictionary<string, Option>();
    }

    /// <summary>
    /// A field's caption: its text, or a key when the text is empty.
    /// </summary>
    public class QueryLabel
    {
        public string Value { get; set; }
        public string Key { get; set; }
    }

    /// <summary>
    /// One choice of a "singleselect" field: Value is shown, Name is sent back.
    /// </summary>
    public class Option
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }

    /// <summary>
    /// The user's answers to one field set.
    /// </summary>
    public class QueryResponse
    {
        /// <summary>The answers by field id.</summary>
        public Dictionary<string, Response> Response { get; set; } = new Dictionary<string, Response>();
    }

    /// <summary>
    /// The answer to one field.
    /// </summary>
    public class Response
    {
        public List<string> Value { get; set; } = new List<string>();
    }

    /// <summary>
    /// An item to buy, as a purchase request names it.
    /// </summary>
    public class PurchaseEntity
    {
        public string Id { get; set; }
        /// <summary>The item's timestamp from the catalogue.</summary>
        public string Timestamp { get; set; }
        public string PurchaseOptionId { get; set; }
        /// <summary>A ticket of an earlier purchase step, or null.</summary>
        public string Ticket { get; set; }
        public bool Gift { get; set; }
    }
}
