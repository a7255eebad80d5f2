/*
 * Models the nested reply inside InvoiceResponse: operation status, request number, document info,
 * a repeated-registration flag and an Errors list. Create builds one from the first four values.
 */
using Newtonsoft.Json;

namespace Resto.Front.Api.DalneNex.Models.Invoices.Responses
{
    internal sealed class InvoiceVmiResponse
    {
        [JsonConstructor]
        private InvoiceVmiResponse(
            string operationStatus,
            string requestNumber,
            InvoiceDocumentInfo documentInfo,
            bool repeatedRegistration)
        {
            OperationStatus = operationStatus;
            RequestNumber = requestNumber;
            DocumentInfo = documentInfo;
            RepeatedRegistration = repeatedRegistration;
        }

        [JsonProperty("operationStatus")]
        public string OperationStatus { get; private set; }

        [JsonProperty("requestNumber")]
        public string RequestNumber { get; private set; }

        /// <summary>
        /// Null when the JSON has no documentInfo key, which Create also allows.
        /// </summary>
        [JsonProperty("documentInfo")]
        public InvoiceDocumentInfo DocumentInfo { get; private set; }

        [JsonProperty("repeatedRegistration")]
        public bool RepeatedRegistration { get; private set; }

        /// <summary>
        /// Errors is not a constructor parameter, so an instance built by Create always has it
        /// null.
        /// </summary>
        [JsonProperty("errors")]
        public Errors Errors { get; private set; }

        internal static InvoiceVmiResponse Create(string operationStatus, string requestNumber, InvoiceDocumentInfo documentInfo, bool repeatedRegistration)
            => new InvoiceVmiResponse(operationStatus, requestNumber, documentInfo, repeatedRegistration);
    }
}
