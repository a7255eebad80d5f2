using System.Collections.Generic;
using Newtonsoft.Json;

namespace Resto.Front.Api.DalneNex.Models.Vat;

/// <summary>
/// Ответ на запрос о налоговых ставках
/// </summary>
internal sealed class VatRateResponse : Response
{
    /// <summary>
    /// Items stays null when the reply carries no items key.
    /// </summary>
    [JsonConstructor]
    private VatRateResponse(List<VatItem> items)
    {
        Items = items;
    }

    /// <summary>
    /// Налоговые ставки
    /// </summary>
    [JsonProperty("items")]
    public List<VatItem> Items { get; set; }
}
