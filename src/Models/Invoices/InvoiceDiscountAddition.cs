using Newtonsoft.Json;

namespace Resto.Front.Api.DalneNex.Models.Invoices;

/// <summary>
/// Скидка/Надбавка, команда принтеру на то сколько будет отображено в чеке
/// </summary>
/// <remarks>
/// <param name="amount">Сумма скидки/надбавки</param>
/// <param name="description">Подпись в чеке. Рекомендуется использовать словосочетания «Скидка» или «Надбавка».</param>
/// <param name="mode">Режим задания скидки/надбавки по сумме в валюте или по процентам.Допустимые значения: amount — скидка/надбавка задается в абсолютном значении; percent — скидка/надбавка задается в процентах (в том числе и по умолчанию)</param>
/// <param name="type">Выбор между скидкой или наценкой</param>
/// </remarks>
internal sealed class InvoiceDiscountAddition
{
    /// <summary>
    /// Parameter names must match the property names for Json.NET binding.
    /// </summary>
    [JsonConstructor]
    private InvoiceDiscountAddition(decimal amount, string description, string mode, string type)
    {
        Amount = amount;
        Description = description;
        Mode = mode;
        Type = type;
    }

    /// <summary>
    /// Сумма скидки/надбавки
    /// </summary>
    [JsonProperty("amount")]
    public decimal Amount { get; private set; }

    /// <summary>
    /// Подпись в чеке. Рекомендуется использовать словосочетания «Скидка» или «Надбавка».
    /// </summary>
    [JsonProperty("description")]
    public string Description { get; private set; }

    /// <summary>
    /// Режим задания скидки/надбавки по сумме в валюте или по процентам.
    /// </summary>
    /// <value>amount; percent</value>
    [JsonProperty("mode")]
    public string Mode { get; private set; }

    /// <summary>
    /// Выбор между скидкой или наценкой
    /// </summary>
    [JsonProperty("type")]
    public string Type { get; private set; }

    /// <summary>
    /// No check is made here: Mode and Type go out as given, and Amount is read as currency or as a
    /// percentage depending on Mode, e.g. 10 means 10 units with amount but 10% with percent.
    /// </summary>
    internal static InvoiceDiscountAddition Create(decimal amount, string description, string mode, string type)
    {
        return new InvoiceDiscountAddition(amount, description, mode, type);
    }
}
