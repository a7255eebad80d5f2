using System.Collections.Generic;
using Newtonsoft.Json;
using Resto.Front.Api.Data.Device.Tasks;
using Resto.Front.Api.DalneNex.Enums;
using Resto.Front.Api.DalneNex.Extension;
using Resto.Front.Api.DalneNex.Resources;

namespace Resto.Front.Api.DalneNex.Models.Invoices;

/// <summary>
/// Товарная позиция
/// </summary>
/// <remarks>
/// <param name="comment">Комментарий к товару, выводится в соответствующей секции чека</param>
/// <param name="description">Название позиции</param>
/// <param name="discountsAdditions">Массив объектов скидки/надбавки, описанной выше.(разрешено если discounts_aduitions_allowed:true в корневой секции головы чека)</param>
/// <param name="quantity">Количество товара</param>
/// <param name="unit"> Единицы измерения, например: «шт. », «комп.» </param>
/// <param name="unitPrice">Цена за единицу товара</param>
/// <param name="vatId">Идентификатор налоговой ставки, для товара пробиваемого по данному чеку</param>
/// </remarks>
internal sealed class InvoiceItem
{
    /// <summary>
    /// Json.NET binds these by parameter name; discountsAdditions may be null, and then the key is
    /// left out of the JSON entirely.
    /// </summary>
    [JsonConstructor]
    private InvoiceItem(string comment, string description, List<InvoiceDiscountAddition> discountsAdditions, decimal quantity, string unit, decimal unitPrice, string vatId)
    {
        DiscountsAdditions = discountsAdditions;
        Description = description;
        UnitPrice = unitPrice;
        Comment = comment;
        Quantity = quantity;
        Unit = unit;
        VatId = vatId;
    }

    /// <summary>
    /// Комментарий к товару, выводится в соответствующей секции чека
    /// </summary>
    [JsonProperty("comment")]
    public string Comment { get; private set; }

    /// <summary>
    /// Название позиции
    /// </summary>
    [JsonProperty("description")]
    public string Description { get; private set; }

    /// <summary>
    /// Массив объектов скидки/надбавки, описанной выше.(разрешено если discounts_aduitions_allowed:true в корневой секции головы чека)
    /// </summary>
    [JsonProperty("discounts_additions", NullValueHandling = NullValueHandling.Ignore)]
    public List<InvoiceDiscountAddition> DiscountsAdditions { get; private set; }

    /// <summary>
    /// Количество товара
    /// </summary>
    [JsonProperty("quantity")]
    public decimal Quantity { get; private set; }

    /// <summary>
    /// Единицы измерения, например: «шт. », «комп.»
    /// </summary>
    [JsonProperty("unit")]
    public string Unit { get; private set; }

    /// <summary>
    /// Цена за единицу товара
    /// </summary>
    [JsonProperty("unit_price")]
    public decimal UnitPrice { get; private set; }

    /// <summary>
    /// Идентификатор налоговой ставки, для товара пробиваемого по данному чеку
    /// </summary>
    [JsonProperty("vat_id")]
    public string VatId { get; private set; }

    internal static InvoiceItem Create(string comment, string description, List<InvoiceDiscountAddition> discountsAdditions, decimal quantity, string unit, decimal unitPrice, string vatId)
    {
        return new InvoiceItem(comment, description, discountsAdditions, quantity, unit, unitPrice, vatId);
    }

    /// <summary>
    /// Builds one item per sale, in the order given; a null Amount or Price becomes 0, and
    /// ItemCategory is sent as the unit.
    /// </summary>
    internal static List<InvoiceItem> Create(List<ChequeSale> sales)
    {
        var invoiceItems = new List<InvoiceItem>();
        List<InvoiceDiscountAddition> invoiceDiscountAdditions = null;
        foreach (var chequeSale in sales)
        {
            // A null or zero DiscountSum fails this lifted comparison, so no entry is added and
            // the item's list stays null.
            if (chequeSale.DiscountSum > default(decimal))
            {
                invoiceDiscountAdditions = [];
                // Always sent in amount mode, so a DiscountSum of 15.50 prints as a 15.50 currency
                // discount, not 15.50%.
                invoiceDiscountAdditions.Add(InvoiceDiscountAddition.Create(chequeSale.DiscountSum.GetValueOrDefault(), Language.Discount, InvoiceModeType.Amount.GetEnumMemberValue(), DiscountAdditionType.Discount.GetEnumMemberValue()));
            }

            // A positive IncreaseSum becomes an addition entry, also in amount mode.
            if (chequeSale.IncreaseSum > default(decimal))
            {
                invoiceDiscountAdditions ??= [];
                invoiceDiscountAdditions.Add(InvoiceDiscountAddition.Create(chequeSale.IncreaseSum.GetValueOrDefault(), Language.Addition, InvoiceModeType.Amount.GetEnumMemberValue(), DiscountAdditionType.Addition.GetEnumMemberValue()));
            }

            var invoiceItem = Create(chequeSale.Comment, chequeSale.Name, invoiceDiscountAdditions, chequeSale.Amount.GetValueOrDefault(), chequeSale.ItemCategory, chequeSale.Price.GetValueOrDefault(), chequeSale.TaxId);
            invoiceItems.Add(invoiceItem);
            // Reset so the next sale does not reuse this sale's list.
            invoiceDiscountAdditions = null;
        }

        return invoiceItems;
    }
}
