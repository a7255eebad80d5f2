/*
 * Models the reply to an invoice request. It carries the echoed request id, a replay flag, the
 * status, registration and numbering data, the nested VMI reply, receipt text, signature, cash
 * balance and amounts. It extends Response, whose members are declared elsewhere. Every member
 * except Amount is set by the JSON constructor and has a private setter.
 */
using Newtonsoft.Json;

namespace Resto.Front.Api.DalneNex.Models.Invoices.Responses
{
    internal sealed class InvoiceResponse : Response
    {
        [JsonConstructor]
        private InvoiceResponse(
            string requestId,
            bool replayed,
            string status,
            string registrationId,
            string requestNumber,
            int documentNumber,
            int receiptNumber,
            int nonfiscalNumber,
            double returnAmount,
            InvoiceVmiResponse vmiResponse,
            string receiptTxt,
            string documentSignature,
            int preorderNumber,
            decimal cashBalance,
            double amount)
        {
            RequestId = requestId;
            Replayed = replayed;
            Status = status;
            RegistrationId = registrationId;
            RequestNumber = requestNumber;
            DocumentNumber = documentNumber;
            ReceiptNumber = receiptNumber;
            NonfiscalNumber = nonfiscalNumber;
            ReturnAmount = returnAmount;
            VmiResponse = vmiResponse;
            ReceiptTxt = receiptTxt;
            DocumentSignature = documentSignature;
            PreorderNumber = preorderNumber;
            CashBalance = cashBalance;
            Amount = amount;
        }

        [JsonProperty("request_id")]
        public string RequestId { get; private set; }

        [JsonProperty("replayed")]
        public bool Replayed { get; private set; }

        [JsonProperty("status")]
        public string Status { get; private set; }

        [JsonProperty("registration_id")]
        public string RegistrationId { get; private set; }

        [JsonProperty("request_number")]
        public string RequestNumber { get; private set; }

        /// <summary>
        /// The numbers in this group are ints, so any key missing from the JSON reads as 0.
        /// </summary>
        [JsonProperty("document_number")]
        public int DocumentNumber { get; private set; }

        [JsonProperty("receipt_number")]
        public int ReceiptNumber { get; private set; }

        [JsonProperty("nonfiscal_number")]
        public int NonfiscalNumber { get; private set; }

        /// <summary>
        /// ReturnAmount and Amount are double while CashBalance is decimal, so the money values
        /// here don't share one type.
        /// </summary>
        [JsonProperty("return_amount")]
        public double ReturnAmount { get; private set; }

        /// <summary>
        /// Holds the nested reply with document info and errors. It is null when the key is absent.
        /// </summary>
        [JsonProperty("vmi_response")]
        public InvoiceVmiResponse VmiResponse { get; private set; }

        [JsonProperty("receipt_txt")]
        public string ReceiptTxt { get; private set; }

        [JsonProperty("document_signature")]
        public string DocumentSignature { get; private set; }

        [JsonProperty("preorder_number")]
        public int PreorderNumber { get; private set; }

        [JsonProperty("cash_balance")]
        public decimal CashBalance { get; private set; }

        /// <summary>
        /// Unlike the other keys this one is capitalized. Its setter is public, so other code can
        /// overwrite Amount after parsing.
        /// </summary>
        [JsonProperty("Amount")]
        public double Amount { get; set; }
    }
}
