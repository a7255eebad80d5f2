using Newtonsoft.Json;
using Resto.Front.Api.Data.Print;
using Resto.Front.Api.DalneNex.Models.Invoices;

namespace Resto.Front.Api.DalneNex.Models;

/// <summary>
/// Body of a non-fiscal receipt: one print block per top-level element of the document, aligned by
/// the element's name.
/// </summary>
internal sealed class NonfiscalReceipt
{
    [JsonProperty("print_blocks")]
    public List<InvoicePrintBlock> PrintBlocks { get; private set; }

    internal static NonfiscalReceipt Create(Document document)
    {
        var elements = document?.Markup?.Elements() ?? [];
        return new NonfiscalReceipt
        {
            PrintBlocks = elements.Select(element => InvoicePrintBlock.Create(element.Value, element.Name.LocalName)).ToList()
        };
    }
}
