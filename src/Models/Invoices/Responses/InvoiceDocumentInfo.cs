/*
 * Describes a registered document inside the VMI reply: its number, its per-fiscal-day counters,
 * an info block, a signature with its time, and its type. Values are set once, through the JSON
 * constructor or Create, and can't be changed later.
 */
using Newtonsoft.Json;

namespace Resto.Front.Api.DalneNex.Models.Invoices.Responses
{
    internal sealed class InvoiceDocumentInfo
    {
        [JsonConstructor]
        private InvoiceDocumentInfo(
            int documentNumber,
            InvoiceSpecificDocumentTypeNumber specificDocumentTypeNumber,
            string documentInfoBlock,
            string documentSignature,
            string signatureDateTime,
            string documentType)
        {
            DocumentNumber = documentNumber;
            // The nested counters object is null when the JSON has no specificDocumentTypeNumber
            // key.
            SpecificDocumentTypeNumber = specificDocumentTypeNumber;
            DocumentInfoBlock = documentInfoBlock;
            DocumentSignature = documentSignature;
            SignatureDateTime = signatureDateTime;
            DocumentType = documentType;
        }

        /// <summary>
        /// The document number is an int, so a missing key reads as 0 rather than null.
        /// </summary>
        [JsonProperty("documentNumber")]
        public int DocumentNumber { get; private set; }

        [JsonProperty("specificDocumentTypeNumber")]
        public InvoiceSpecificDocumentTypeNumber SpecificDocumentTypeNumber { get; private set; }

        [JsonProperty("documentInfoBlock")]
        public string DocumentInfoBlock { get; private set; }

        [JsonProperty("documentSignature")]
        public string DocumentSignature { get; private set; }

        /// <summary>
        /// The signature time is kept as the raw string from JSON; no date parsing happens here.
        /// </summary>
        [JsonProperty("signatureDateTime")]
        public string SignatureDateTime { get; private set; }

        [JsonProperty("documentType")]
        public string DocumentType { get; private set; }

        internal static InvoiceDocumentInfo Create(
            int documentNumber,
            InvoiceSpecificDocumentTypeNumber specificDocumentTypeNumber,
            string documentInfoBlock,
            string documentSignature,
            string signatureDateTime,
            string documentType)
            => new InvoiceDocumentInfo(documentNumber, specificDocumentTypeNumber, documentInfoBlock, documentSignature, signatureDateTime, documentType);
    }
}
