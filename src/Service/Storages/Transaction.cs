/*
 * Entity stored in the Transactions table. It links an order id and order number to an invoice
 * number and receipt text, with an optional partial order id. Id is the database key and is left
 * out of JSON.
 */
using Newtonsoft.Json;
using System;
using System.ComponentModel.DataAnnotations;

namespace Resto.Front.Api.DalneNex.Service.Storages
{
    internal sealed class Transaction
    {
        [JsonConstructor]
        private Transaction(Guid orderId, int orderNumber, int invoiceNumber, string receiptTxt)
        {
            OrderId = orderId;
            OrderNumber = orderNumber;
            InvoiceNumber = invoiceNumber;
            ReceiptTxt = receiptTxt;
            // A new transaction never starts with a partial order id. AddPartialOrderId sets it
            // later, and passing null clears it.
            PartialOrderId = null;
        }

        /// <summary>
        /// This parameterless constructor is what Entity Framework uses when it materializes rows.
        /// </summary>
        private Transaction() { }

        [Key]
        [JsonIgnore]
        public int Id { get; set; }

        [JsonProperty("OrderId")]
        public Guid OrderId { get; set; }

        [JsonProperty("PartialOrderId")]
        public Guid? PartialOrderId { get; set; }

        [JsonProperty("OrderNumber")]
        public int OrderNumber { get; set; }

        [JsonProperty("InvoiceNumber")]
        public int InvoiceNumber { get; set; }

        [JsonProperty("ReceiptTxt")]
        public string ReceiptTxt { get; set; }

        internal static Transaction Create(Guid orderId, int orderNumber, int invoiceNumber, string receiptTxt)
            => new Transaction(orderId, orderNumber, invoiceNumber, receiptTxt);

        internal void AddPartialOrderId(Guid? partialOrderId) { PartialOrderId = partialOrderId; }
    }
}
