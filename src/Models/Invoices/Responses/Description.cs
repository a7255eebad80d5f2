using Newtonsoft.Json;

namespace Resto.Front.Api.DalneNex.Models.Invoices.Responses
{
    /// <summary>
    /// One localized text of a service error. The JSON key "description" maps to Descript.
    /// </summary>
    internal class Description
    {
        [JsonConstructor]
        private Description(string descript, string locale)
        {
            Descript = descript;
            Locale = locale;
        }

        [JsonProperty("description")]
        public string Descript { get; private set; }

        [JsonProperty("locale")]
        public string Locale { get; private set; }
    }
}
