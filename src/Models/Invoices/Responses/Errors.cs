/*
 * Wraps the list of Error entries that a reply carries under the JSON key error.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Resto.Front.Api.DalneNex.Models.Invoices.Responses
{
    internal sealed class Errors
    {
        [JsonConstructor]
        private Errors(List<Error> error)
        {
            Error = error;
        }
        [JsonProperty("error")]
        public List<Error> Error { get; private set; }
    }
}
