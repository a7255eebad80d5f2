/*
 * Enumerations whose EnumMember attributes give each member the lowercase string it stands for. A
 * serializer that honours EnumMember, such as Newtonsoft's StringEnumConverter, then writes and
 * reads "left" or "percent" rather than the member name or number.
 */
using System.Runtime.Serialization;

namespace Resto.Front.Api.DalneNex.Enums;

/// <summary>
/// Names used in the host's document markup.
/// </summary>
internal enum FormatDocumentType
{
    [EnumMember(Value = "section")] Section,
    [EnumMember(Value = "name")] Name,
    [EnumMember(Value = "header")] Header,
    [EnumMember(Value = "footer")] Footer,
    [EnumMember(Value = "qr")] Qr,
}

internal enum AlignType
{
    [EnumMember(Value = "left")] Left,
    [EnumMember(Value = "center")] Center,
    [EnumMember(Value = "right")] Right,
}

internal enum InvoiceModeType
{
    [EnumMember(Value = "amount")] Amount,
    [EnumMember(Value = "percent")] Percent,
}

internal enum DiscountAdditionType
{
    [EnumMember(Value = "discount")] Discount,
    [EnumMember(Value = "addition")] Addition,
}
