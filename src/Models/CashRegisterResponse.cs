/*
 * Current register data read from the service's JSON: each JsonProperty maps a snake_case field to
 * a property, and deriving from Response lets IHttpSender.SendAsync return it as TResponse.
 */
using Newtonsoft.Json;

namespace Resto.Front.Api.DalneNex.Models;

/// <summary>
/// Current data of the register.
/// </summary>
internal sealed class CashRegisterResponse : Response
{
    [JsonProperty("vmi_registration_no")]
    public string VmiRegistrationNo { get; set; }

    [JsonProperty("cash_balance")]
    public decimal CashBalance { get; set; }

    [JsonProperty("grand_total")]
    public decimal GrandTotal { get; set; }

    [JsonProperty("cash_register_series_no")]
    public string CashRegisterSeriesNo { get; set; }

    [JsonProperty("fiscal_day_number")]
    public int FiscalDayNumber { get; set; }
}
