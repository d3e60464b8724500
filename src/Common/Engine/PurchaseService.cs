using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Aldavo.Common;
using Aldavo.Common.DataTypes.Configuration10;
using Aldavo.Common.DataTypes.Preminet20;
using Aldavo.Common.Queueing;
using Common;

namespace Engine
{
    /// <summary>
    /// Buying at the content server: the payment methods of an item's price option (EngineThread_PaymentMethods)
    /// and the purchase with the chosen method and the user's answers (EngineThread_TriggerPurchase).
    /// </summary>
    public class PurchaseService
    {
        #region Members
        private readonly MainEngine m_engine;
        #endregion

        /// <summary>
        /// Registers the purchase commands.
        /// </summary>
        public PurchaseService(MainEngine engine)
        {
            m_engine = engine;
            engine.Handle(ECommandNumber.EngineThread_PaymentMethods, OnPaymentMethods);
            engine.Handle(ECommandNumber.EngineThread_TriggerPurchase, OnTriggerPurchase);
        }

        #region Commands
        /// <summary>
        /// EngineThread_PaymentMethods(CatalogNode; Dictionary&lt;string, PurchaseEntity&gt; of one item) →
        /// Dictionary&lt;string, IPaymentMethods&gt; by payment method key, each with an empty answer for every
        /// field it asks; null with GENERAL_ERROR when the server gives none.
        /// </summary>
        private void OnPaymentMethods(CommandItem item)
        {
            Dictionary<string, PurchaseEntity> entities = (Dictionary<string, PurchaseEntity>)item.Object2;
            PurchaseEntity entity = entities.Values.First();
            item.Object = null;
            item.ErrorCode = AldavoError.GENERAL_ERROR;
            try
            {
                PaymentMethodsResponse response;
                using (WebResponse answer = ServerService.CreateRequest(Address("payment", entity), m_engine.Settings).GetResponse())
                using (Stream stream = answer.GetResponseStream())
                {
                    response = WireFormat.Read<PaymentMethodsResponse>(stream);
                }
                if (response.Error.Count > 0)
                {
                    devtools.TRACE.LINE("No payment methods: " + string.Join(", ", response.Error.Keys));
                    return;
                }
                foreach (PaymentMethods methods in response.Methods.Values)
                {
                    methods.Entities = entities;
                    foreach (Payment payment in methods.Purchase.Information.Payments.Values)
                    {
                        QueryResponse answers = new QueryResponse();
                        QueryRequest query;
                        if (methods.Queries.TryGetValue(payment.QueryId, out query))
                        {
                            foreach (QueryElement element in query.QueryElement.Values)
                            {
                                answers.Response[element.Id] = new Response();
                            }
                        }
                        methods.QueryResponseDict[payment.QueryId] = answers;
                    }
                }
                item.Object = response.Methods;
                item.ErrorCode = AldavoError.OK;
            }
            catch (Exception ex)
            {
                devtools.TRACE.LINE("No payment methods: " + ex.Message);
                item.ErrorMsg = ex.Message;
            }
        }

        /// <summary>
        /// EngineThread_TriggerPurchase(IPaymentMethods with PaymentMethod set) posts the purchase of the item
        /// the methods were asked for, with the answers to the chosen method's fields. The same IPaymentMethods
        /// comes back; what the server refused (an unpaid purchase) is in its Error table, with GENERAL_ERROR.
        /// </summary>
        private void OnTriggerPurchase(CommandItem item)
        {
            PaymentMethods methods = (PaymentMethods)item.Object;
            methods.Error.Clear();
            try
            {
                StringBuilder form = new StringBuilder();
                foreach (KeyValuePair<string, Response> answer in methods.QueryResponseDict[methods.Purchase.Information.Payments[methods.PaymentMethod].QueryId].Response)
                {
                    form.Append(form.Length == 0 ? "" : "&").Append(System.Uri.EscapeDataString(answer.Key)).Append('=')
                        .Append(System.Uri.EscapeDataString(answer.Value.Value.Count == 0 ? "" : answer.Value.Value[0]));
                }
                byte[] body = Encoding.UTF8.GetBytes(form.ToString());
                HttpWebRequest request = ServerService.CreateRequest(Address("purchase", methods.Entities.Values.First())
                    + "&method=" + System.Uri.EscapeDataString(methods.PaymentMethod), m_engine.Settings);
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(body, 0, body.Length);
                }
                using (WebResponse answer = request.GetResponse())
                using (Stream stream = answer.GetResponseStream())
                {
                    foreach (KeyValuePair<string, Error> error in WireFormat.Read<PaymentMethods>(stream).Error)
                    {
                        methods.Error.Add(error.Key, error.Value);
                    }
                }
            }
            catch (Exception ex)
            {
                devtools.TRACE.LINE("Purchase failed: " + ex.Message);
                methods.Error.Add("0", new Error { Message = new MessageText { BodyText = new BodyText { Value = ex.Message } } });
            }
            item.ErrorCode = methods.Error.Count == 0 ? AldavoError.OK : AldavoError.GENERAL_ERROR;
        }
        #endregion

        /// <summary>
        /// The server's address of the request about the entity's item and price option.
        /// </summary>
        private string Address(string request, PurchaseEntity entity)
        {
            devtools.TRACE.LINE(request + " " + entity.Id + " " + entity.PurchaseOptionId);
            return m_engine.Settings.ServerAddress + "/" + request + "?item=" + System.Uri.EscapeDataString(entity.Id)
                + "&option=" + System.Uri.EscapeDataString(entity.PurchaseOptionId);
        }
    }
}
