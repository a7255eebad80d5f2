namespace Resto.Front.Api.DalneNex.Enums;

/// <summary>
/// Commands offered to the till; each label is the resource of the same name.
/// </summary>
internal enum QueryInfoType
{
    None,
    PrintLastReceipt,
    PrintBeInvoiceNumber,
}
