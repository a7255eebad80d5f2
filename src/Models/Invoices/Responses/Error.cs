/*
 * Models one error entry of a service reply: severity, system code, error code, a detail text and
 * a list of localized descriptions. All of them are read from JSON through the private
 * constructor.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Resto.Front.Api.DalneNex.Models.Invoices.Responses
{
    internal sealed class Error
    {
        [JsonConstructor]
        private Error(string severity, string systemCode, string detail, string errorCode, List<Description> descriptions)
        {
            Severity = severity;
            SystemCode = systemCode;
            Detail = detail;
            ErrorCode = errorCode;
            Descriptions = descriptions;
        }

        [JsonProperty("severity")]
        public string Severity { get; private set; }

        [JsonProperty("systemCode")]
        public string SystemCode { get; private set; }

        [JsonProperty("detail")]
        public string Detail { get; private set; }

        [JsonProperty("errorCode")]
        public string ErrorCode { get; private set; }

        /// <summary>
        /// May hold several texts, one per locale. It is null when the JSON has no descriptions
        /// key.
        /// </summary>
        [JsonProperty("descriptions")]
        public List<Description> Descriptions { get; private set; }
    }
}
