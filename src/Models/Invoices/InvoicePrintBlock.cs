using System;
using Newtonsoft.Json;
using Resto.Front.Api.DalneNex.Enums;
using Resto.Front.Api.DalneNex.Extension;

namespace Resto.Front.Api.DalneNex.Models.Invoices;

/// <summary>
/// Блоки выводимые на печать
/// <remarks>
/// <param name="align">Выравнивание текста. Допустимые значения: left/center/right</param>
/// <param name="text">Текст</param>
/// <param name="type">Если передано значение «qr», то при печати показ qr-кода. </param>
/// </remarks>
/// </summary>
internal sealed class InvoicePrintBlock
{
    [JsonIgnore]
    private const string DefaultType = "text";

    [JsonConstructor]
    private InvoicePrintBlock(string align, string text, string type)
    {
        Align = align;
        Text = text;
        Type = type;
    }

    /// <summary>
    /// Выравнивание текста. 
    /// </summary>
    /// <value>left/center/right</value>
    [JsonProperty("align")]
    public string Align { get; private set; }

    [JsonProperty("text")]
    public string Text { get; private set; }

    /// <summary>
    /// Если передано значение «qr», то при печати показ qr-кода.
    /// </summary>
    [JsonProperty("type")]
    public string Type { get; private set; }

    /// <summary>
    /// Null text becomes empty; type passes through unchanged and defaults to text.
    /// </summary>
    internal static InvoicePrintBlock Create(string text, string align = "", string type = DefaultType)
    {
        if (string.IsNullOrEmpty(text))
        {
            text = string.Empty;
        }

        // Align is matched case-insensitively against the AlignType names, so left or Right both
        // resolve; Enum.TryParse also accepts numeric strings.
        if (!string.IsNullOrEmpty(align) && Enum.TryParse(align, true, out AlignType alignType))
        {
            align = alignType.GetEnumMemberValue();
        }
        else
        {
            // Empty or unrecognised align, e.g. a tag name like b, falls back to center.
            align = AlignType.Center.GetEnumMemberValue();
        }

        return new InvoicePrintBlock(align, text, type);
    }
}
