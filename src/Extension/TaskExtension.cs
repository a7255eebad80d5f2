using System.Threading.Tasks;
using System.Xml.Linq;
using Resto.Front.Api.Data.Device.Results;
using Resto.Front.Api.Data.Device.Settings;
using Resto.Front.Api.Data.Print;

namespace Resto.Front.Api.DalneNex.Extension;

internal static class TaskExtension
{
    private static readonly string[] _textAfterChequeSections =
    {
        FormatDocumentType.Header.GetEnumMemberValue(),
        FormatDocumentType.Footer.GetEnumMemberValue()
    };

    /// <summary>
    /// Header and footer sections of the latest document that had any.
    /// </summary>
    private static XElement _textAfterCheque;

    /// <summary>
    /// Every sale without a tax id gets the code of the device's active tax item of the sale's VAT
    /// rate; a sale with no such item stays without.
    /// </summary>
    public static void AddTaxId(this BillTask billTask, Guid deviceId, IPluginContextWrapper pluginContextWrapper)
    {
        var settings = pluginContextWrapper.Operation.GetDeviceInfo(deviceId)?.Settings as CashRegisterSettings;
        var taxItems = settings?.FiscalRegisterTaxItems ?? new List<FiscalRegisterTaxItem>();

        foreach (var sale in billTask.Sales.Where(sale => string.IsNullOrEmpty(sale.TaxId)))
        {
            sale.TaxId = taxItems.FirstOrDefault(tax => tax.IsActive && tax.TaxPercent == sale.VatPercent)?.Code;
        }
    }

    /// <summary>
    /// Keeps the header and footer sections of a document the host formats as the latest text after
    /// cheque, and takes them out of it: they are blocks for the fiscal receipt.
    /// </summary>
    public static void SetTextAfterChequeMarkup(this XElement markup)
    {
        var sections = markup?.Elements(FormatDocumentType.Section.GetEnumMemberValue())
            .Where(IsTextAfterChequeSection)
            .ToList();

        if (sections == null || sections.Count == 0)
            return;

        sections.ForEach(section => section.Remove());
        _textAfterCheque = new XElement("doc", sections);
    }

    /// <summary>
    /// Appends the kept sections to the bill's text after cheque, making that document if the host
    /// sent none.
    /// </summary>
    public static Task AddTextAfterCheque(this BillTask billTask)
    {
        return Task.Run(() =>
        {
            billTask.TextAfterCheque ??= new Document();
            billTask.TextAfterCheque.Markup ??= new XElement("doc");
            billTask.TextAfterCheque.Markup.Add(_textAfterCheque?.Elements());
        });
    }

    /// <summary>
    /// Sets the result's VAT totalizers: per tax id, the sum of its sale lines.
    /// </summary>
    public static CashRegisterResult UpdateChequeVatTotalizers(this CashRegisterResult result, List<ChequeSale> sales)
    {
        result.VatTotalizers = sales
            .Where(sale => !string.IsNullOrEmpty(sale.TaxId))
            .GroupBy(sale => sale.TaxId)
            .ToDictionary(group => group.Key, group => group.Sum(sale =>
                sale.Amount.GetValueOrDefault() * sale.Price.GetValueOrDefault()
                - sale.DiscountSum.GetValueOrDefault() + sale.IncreaseSum.GetValueOrDefault()));
        return result;
    }

    private static bool IsTextAfterChequeSection(XElement section)
    {
        var name = section.Attribute(FormatDocumentType.Name.GetEnumMemberValue())?.Value;
        return _textAfterChequeSections.Any(x => string.Equals(x, name, StringComparison.OrdinalIgnoreCase));
    }
}
