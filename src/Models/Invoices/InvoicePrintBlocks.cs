/*
 * Builds the three lists of text blocks that go around the receipt items, drawing on the
 * platform's print Documents and on the payments' additional data. The main Create fills the
 * before-items list in this order: the table number line, every grandchild element of the
 * before-cheque markup, then the children of the after-cheque section named as the header. The
 * footer list gets, in this order: the children of the section named as the footer, custom-data
 * lines from payments, and the after-cheque top-level elements that are not sections. The footer
 * is then reordered so QR blocks print last. The after-items list stays empty on this path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Newtonsoft.Json;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Print;
using Resto.Front.Api.DalneNex.Enums;
using Resto.Front.Api.DalneNex.Extension;

namespace Resto.Front.Api.DalneNex.Models.Invoices;

/// <summary>
/// Блоки размещения текста для чека
/// </summary>
/// <remarks>
/// <param name="afterItems">Массив блоков информации на печать, размещаемых после массива товарных позиций (items)</param>
/// <param name="beforeFooter">Массив блоков информации на печать, размещаемых непосредственно перед подвалом чека (блоком «Продавец», содержащим данные об Агенте и о Принципале)</param>
/// <param name="beforeItems">Массив блоков информации на печать, размещаемых перед массивом товарных позиций (items)</param>
/// </remarks>
internal sealed class InvoicePrintBlocks
{
    /// <summary>
    /// Lines at least this long have each whitespace run collapsed to one space and are trimmed;
    /// shorter lines are printed as given.
    /// </summary>
    [JsonIgnore]
    private const int _maximumLengthOnCheck = 40;

    /// <summary>
    /// Lets Newtonsoft fill the private setters when a receipt payload is read back; the parameter
    /// names match the JSON-mapped properties.
    /// </summary>
    [JsonConstructor]
    private InvoicePrintBlocks(List<InvoicePrintBlock> afterItems, List<InvoicePrintBlock> beforeFooter, List<InvoicePrintBlock> beforeItems)
    {
        AfterItems = afterItems;
        BeforeFooter = beforeFooter;
        BeforeItems = beforeItems;
    }

    /// <summary>
    /// Массив блоков информации на печать, размещаемых после массива товарных позиций (items)
    /// </summary>
    [JsonProperty("after_items")]
    public List<InvoicePrintBlock> AfterItems { get; private set; }

    /// <summary>
    /// Массив блоков информации на печать, размещаемых непосредственно перед подвалом чека (блоком «Продавец», содержащим данные об Агенте и о Принципале)
    /// </summary>
    [JsonProperty("before_footer")]
    public List<InvoicePrintBlock> BeforeFooter { get; private set; }

    /// <summary>
    /// Массив блоков информации на печать, размещаемых перед массивом товарных позиций (items)
    /// </summary>
    [JsonProperty("before_items")]
    public List<InvoicePrintBlock> BeforeItems { get; private set; }

    /// <summary>
    /// The lists are stored as passed, with no copy or null check.
    /// </summary>
    internal static InvoicePrintBlocks Create(List<InvoicePrintBlock> afterItems, List<InvoicePrintBlock> beforeFooter, List<InvoicePrintBlock> beforeItems)
    {
        return new InvoicePrintBlocks(afterItems, beforeFooter, beforeItems);
    }

    /// <summary>
    /// Both documents must be non-null: textBeforeCheque.Markup and, in AddTextWithoutSections,
    /// textAfterCheque.Markup are dereferenced directly.
    /// </summary>
    internal static InvoicePrintBlocks Create(Document textAfterCheque, Document textBeforeCheque, string tableNumberLocalized, IReadOnlyList<IPaymentItem> payments)
    {
        var afterItems = new List<InvoicePrintBlock>();
        // With no align argument, InvoicePrintBlock.Create centres the table number line.
        var beforeItems = new List<InvoicePrintBlock>
        {
            InvoicePrintBlock.Create(tableNumberLocalized)
        };

        // Any deeper nesting is flattened, because XElement.Value joins the text of all
        // descendants.
        beforeItems.AddRange(GetTextBeforeCheque(textBeforeCheque.Markup));
        // The header section comes from the after-cheque document but is placed before the items.
        beforeItems.AddRange(GetAdditionalByName(textAfterCheque?.Markup, FormatDocumentType.Header.GetEnumMemberValue()));
        var beforeFooter = GetAdditionalByName(textAfterCheque?.Markup, FormatDocumentType.Footer.GetEnumMemberValue());
        var formatCustomData = GetCustomData(payments);
        beforeFooter.AddRange(formatCustomData);
        beforeFooter.AddRange(AddTextWithoutSections(textAfterCheque));
        // Runs last, so QR blocks from the footer section end up below the custom data and the
        // loose text.
        beforeFooter = MoveQrCodeDown(beforeFooter);

        return Create(afterItems, beforeFooter, beforeItems);
    }

    /// <summary>
    /// Only direct children of xElement that are section elements are searched. A null xElement, or
    /// no matching section, gives an empty list.
    /// </summary>
    internal static List<InvoicePrintBlock> GetAdditionalByName(XElement xElement, string name)
    {
        var formatBlocks = ElementValueByName(xElement?.Elements(FormatDocumentType.Section.GetEnumMemberValue()) ?? [], name);
        return (formatBlocks ?? []).ToList();
    }

    private static IEnumerable<InvoicePrintBlock> GetTextBeforeCheque(XElement markup)
    {
        // A null markup gives an empty sequence. Each grandchild becomes one centred text block.
        return markup?.Elements().Elements()?.Select(x => InvoicePrintBlock.Create(x.Value)) ?? [];
    }

    private static IEnumerable<InvoicePrintBlock> ElementValueByName(IEnumerable<XElement> elements, string name)
    {
        var invoicePrintBlocks = new List<InvoicePrintBlock>();
        // The name attribute is compared with name ignoring case, and sections without that
        // attribute are skipped. If several sections match, all their children are emitted in
        // document order.
        var sections = elements.Where(e => e.Attribute(FormatDocumentType.Name.GetEnumMemberValue())?.Value?.Equals(name, StringComparison.InvariantCultureIgnoreCase) == true);
        foreach (var element in sections.Elements())
        {
            // isQr is null when the child has no name attribute, so only an explicit match counts.
            var isQr = element.Attribute(FormatDocumentType.Name.GetEnumMemberValue())?.Value?.Equals(FormatDocumentType.Qr.GetEnumMemberValue(), StringComparison.InvariantCultureIgnoreCase);
            if (isQr == true)
            {
                // QR content is always centred, whatever tag the child has.
                invoicePrintBlocks.Add(InvoicePrintBlock.Create(element.Value, AlignType.Center.GetEnumMemberValue(), FormatDocumentType.Qr.GetEnumMemberValue()));
            }
            else
            {
                // The element's tag name is used as the alignment. A tag naming an AlignType
                // member, ignoring case, sets that alignment; any other tag falls back to centre.
                invoicePrintBlocks.Add(InvoicePrintBlock.Create(element.Value, element.Name.LocalName));
            }
        }

        return invoicePrintBlocks;
    }

    private static List<InvoicePrintBlock> AddTextWithoutSections(Document textAfterCheque)
    {
        // Takes top-level elements that are not sections, each as a centred text block. A null
        // markup gives an empty list.
        var elements = textAfterCheque.Markup?.Elements()
            .Where(x => x.Name != FormatDocumentType.Section.GetEnumMemberValue())
            .Select(x => InvoicePrintBlock.Create(x.Value));
        return elements?.ToList() ?? [];
    }

    private static List<InvoicePrintBlock> MoveQrCodeDown(List<InvoicePrintBlock> footer)
    {
        // OrderBy is stable, and false sorts before true. Non-QR blocks therefore keep their
        // relative order and all QR blocks move to the end. For example, [qr, text1, text2]
        // becomes [text1, text2, qr].
        var sortedFooter = footer.OrderBy(x => x.Type?.Equals(FormatDocumentType.Qr.GetEnumMemberValue(), StringComparison.InvariantCultureIgnoreCase));
        return sortedFooter.ToList();
    }

    private static List<InvoicePrintBlock> GetCustomData(IReadOnlyList<IPaymentItem> payments)
    {
        var invoicePrintBlocks = new List<InvoicePrintBlock>();
        var customData = string.Empty;

        foreach (var payment in payments)
        {
            var additionalData = payment.AdditionalData;
            if (additionalData == null)
            {
                continue;
            }

            try
            {
                // Re-serializing AdditionalData turns whatever object the payment carries into the
                // local AdditionalData shape.
                var data = JsonConvert.DeserializeObject<AdditionalData>(JsonConvert.SerializeObject(additionalData));
                // CustomData is itself JSON-encoded, so it is decoded a second time to get the
                // plain text.
                customData = JsonConvert.DeserializeObject<string>(data?.CustomData ?? string.Empty) ?? string.Empty;
                // Payments whose CustomData is null or empty add nothing.
                if (string.IsNullOrEmpty(data?.CustomData))
                {
                    continue;
                }
            }
            catch (Exception exception)
            {
                // A malformed payload is logged and only that payment is skipped; the other
                // payments still contribute.
                PluginLog.DebugError(PluginContext.Log, "Exception", exception);
                continue;
            }

            // Each '\n'-separated line becomes one centred block, so a payload of "A\nB" gives two
            // blocks.
            invoicePrintBlocks.AddRange((customData.Split('\n')
                .Select(CleanSpacesIfLong) ?? [])
                .Select(x => InvoicePrintBlock.Create(x)));
        }

        return invoicePrintBlocks;
    }

    private static string CleanSpacesIfLong(string input)
    {
        // For example, a 12-character "Total:   100" stays unchanged. A 45-character line with
        // double spaces is collapsed to single spaces and trimmed, which may bring it under 40.
        return input.Length >= _maximumLengthOnCheck ? Regex.Replace(input, @"\s+", " ").Trim() : input;
    }
}
