/*
 * Holds the counters nested in document info: the fiscal day number, the receipt number within
 * that day and the non-fiscal document number within that day. Each reads as 0 when its key is
 * missing from the JSON.
 */
using Newtonsoft.Json;

namespace Resto.Front.Api.DalneNex.Models.Invoices.Responses
{
    internal sealed class InvoiceSpecificDocumentTypeNumber
    {
        /// <summary>
        /// Only Json.NET creates this type, through the private constructor; there is no factory.
        /// </summary>
        [JsonConstructor]
        private InvoiceSpecificDocumentTypeNumber(int fiscalDayNumber, int receiptNumberInFiscalDay, int nonFiscalDocumentNumberInFiscalDay)
        {
            FiscalDayNumber = fiscalDayNumber;
            ReceiptNumberInFiscalDay = receiptNumberInFiscalDay;
            NonFiscalDocumentNumberInFiscalDay = nonFiscalDocumentNumberInFiscalDay;
        }

        [JsonProperty("fiscalDayNumber")]
        public int FiscalDayNumber { get; private set; }

        [JsonProperty("receiptNumberInFiscalDay")]
        public int ReceiptNumberInFiscalDay { get; private set; }

        [JsonProperty("nonFiscalDocumentNumberInFiscalDay")]
        public int NonFiscalDocumentNumberInFiscalDay { get; private set; }
    }
}
