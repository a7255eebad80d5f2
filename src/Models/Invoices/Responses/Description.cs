using Newtonsoft.Json;

namespace Resto.Front.Api.DalneNex.Models.Invoices.Responses
{
    /// <summary>
    /// One localized text of a service error. The JSON key "description" maps to Text.
    /// </summary>
    internal class Description
    {
        [JsonConstructor]
        private Description(string text, string locale)
        {
            Text = text;
            Locale = locale;
        }

        [JsonProperty("description")]
        public string Text { get; private set; }

        [JsonProperty("locale")]
        public string Locale { get; private set; }
    }
}
