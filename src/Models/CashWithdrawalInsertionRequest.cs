using Newtonsoft.Json;

namespace Resto.Front.Api.DalneNex.Models;

/// <summary>
/// Body of a pay-in or a pay-out.
/// </summary>
internal sealed class CashWithdrawalInsertionRequest
{
    [JsonProperty("amount")]
    public decimal Amount { get; private set; }

    internal static CashWithdrawalInsertionRequest Create(decimal sum) => new() { Amount = sum };
}
