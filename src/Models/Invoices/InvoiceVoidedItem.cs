/*
 * Holds one voided invoice line as a JSON object with description, quantity, unit, unit price and
 * VAT id. Create and the JSON constructor both just store their arguments, and the private setters
 * keep an instance unchanged afterwards.
 */
using Newtonsoft.Json;

namespace Resto.Front.Api.DalneNex.Models.Invoices
{
    internal sealed class InvoiceVoidedItem
    {
        /// <summary>
        /// Json.NET uses this private constructor when reading the object from JSON.
        /// </summary>
        [JsonConstructor]
        private InvoiceVoidedItem(string description, decimal quantity, string unit, decimal unitPrice, string vatId)
        {
            Description = description;
            Quantity = quantity;
            Unit = unit;
            UnitPrice = unitPrice;
            VatId = vatId;
        }
        [JsonProperty("description")]
        public string Description { get; private set; }

        [JsonProperty("quantity")]
        public decimal Quantity { get; private set; }

        [JsonProperty("unit")]
        public string Unit { get; private set; }

        [JsonProperty("unit_price")]
        public decimal UnitPrice { get; private set; }

        [JsonProperty("vat_id")]
        public string VatId { get; private set; }

        /// <summary>
        /// Other code can only build an instance through Create, because the constructor is
        /// private.
        /// </summary>
        internal static InvoiceVoidedItem Create(
            string description,
            decimal quantity,
            string unit,
            decimal unitPrice,
            string vatId)
            => new InvoiceVoidedItem(description, quantity, unit, unitPrice, vatId);
    }
}
