/*
 * Builds one fixed cheque and payment list, turns them into sale, return and preorder requests,
 * and serializes each through Json.NET. The assertions then check JSON field names and values,
 * which pins down the wire format sent to the fiscal service. Texts flattens print blocks into
 * "type:align:text" strings so that their order and alignment can be compared at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using FrontHost;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Resto.Front.Api.Data.Device.Tasks;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Print;
using Resto.Front.Api.DalneNex.Models.Invoices;
using Xunit;

namespace Resto.Front.Api.DalneNex.Tests;

public class InvoiceRequestTests
{
    /// <summary>
    /// Soup 2×5 carries a discount of 1 and an increase of 0.25, and Tea carries only an increase
    /// of 0.5. The after-text puts a qr-named line first in its Footer section, followed by a
    /// header section and a plain line.
    /// </summary>
    private static ChequeTask Cheque() => new()
    {
        Id = Guid.NewGuid(),
        OrderId = Guid.NewGuid(),
        OrderNumber = 5,
        TableNumberLocalized = "Table 5",
        Sales =
        {
            new ChequeSale { Name = "Soup", Amount = 2, Price = 5, DiscountSum = 1, IncreaseSum = 0.25m, ItemCategory = "pcs", TaxId = "A" },
            new ChequeSale { Name = "Tea", Amount = 1, Price = 3, IncreaseSum = 0.5m, ItemCategory = "pcs", TaxId = "B" },
        },
        CardPayments = { new ChequePayment { Sum = 4 } },
        CashPayments = { new ChequePayment { Sum = 5.5m } },
        TextBeforeCheque = new Document { Markup = XElement.Parse("<doc><line><left>Before</left></line></doc>") },
        TextAfterCheque = new Document
        {
            Markup = XElement.Parse(
                "<doc><section name='Footer'><center name='qr'>https://check/1</center><right>Thanks</right></section>" +
                "<section name='header'><left>Welcome</left></section><left>Plain</left></doc>")
        },
    };

    /// <summary>
    /// The first payment's CustomData is a JSON-serialized string holding two lines, which the sale
    /// expects as two centered footer lines. The sums 4 and 5.5 reappear as the refund's payouts.
    /// </summary>
    private static readonly IReadOnlyList<IPaymentItem> Payments = new[]
    {
        new PaymentItem { Sum = 4, AdditionalData = new PaymentAdditionalData { CustomData = JsonConvert.SerializeObject("Line1\nLine2") } },
        new PaymentItem { Sum = 5.5m },
    };

    private static JObject Json(InvoiceRequest request) => JObject.Parse(JsonConvert.SerializeObject(request));

    private static string[] Texts(JToken blocks) => blocks.Select(b => $"{b["type"]}:{b["align"]}:{b["text"]}").ToArray();

    [Fact]
    public void SaleCarriesItemsPaymentsAndPrintBlocksWithQrLast()
    {
        var cheque = Cheque();

        var json = Json(InvoiceRequest.Create(cheque, Payments));

        // The sale is keyed by OrderId, while the return uses the cheque's own Id.
        Assert.Equal(cheque.OrderId.ToString(), (string)json["request_id"]);
        // No cheque-level discount or increase is set here, so the field is left out, as are
        // payouts on a sale.
        Assert.Null(json["discounts_additions"]);
        Assert.Null(json["payouts"]);
        var items = json["items"];
        Assert.Equal(new[] { "Soup", "Tea" }, items.Select(i => (string)i["description"]));
        Assert.Equal(new[] { "A", "B" }, items.Select(i => (string)i["vat_id"]));
        Assert.Equal(2m, (decimal)items[0]["quantity"]);
        Assert.Equal(5m, (decimal)items[0]["unit_price"]);
        Assert.Equal("discount:amount:1", $"{items[0]["discounts_additions"][0]["type"]}:{items[0]["discounts_additions"][0]["mode"]}:{items[0]["discounts_additions"][0]["amount"]}");
        Assert.Equal("addition:amount:0.25", $"{items[0]["discounts_additions"][1]["type"]}:{items[0]["discounts_additions"][1]["mode"]}:{items[0]["discounts_additions"][1]["amount"]}");
        // Tea has no discount, so its addition is the first and only entry.
        Assert.Equal("addition:amount:0.5", $"{items[1]["discounts_additions"][0]["type"]}:{items[1]["discounts_additions"][0]["mode"]}:{items[1]["discounts_additions"][0]["amount"]}");
        // Card gets payment type 2 and cash type 1, and they are kept in the cheque's order.
        Assert.Equal(new[] { "2:Card:4", "1:Cash:5.5" }, json["payments"].Select(p => $"{p["payment_type"]}:{p["payment_type_name"]}:{p["amount"]}"));

        var blocks = json["print_blocks"];
        Assert.Empty(blocks["after_items"]);
        // The table number comes first, then the text before the cheque, then the header section
        // lifted out of the text after it.
        Assert.Equal(new[] { "text:center:Table 5", "text:center:Before", "text:left:Welcome" }, Texts(blocks["before_items"]));
        // The qr line comes last although it stands first in the markup, and the payment's two
        // lines go between the footer text and the plain line.
        Assert.Equal(new[] { "text:right:Thanks", "text:center:Line1", "text:center:Line2", "text:center:Plain", "qr:center:https://check/1" },
            Texts(blocks["before_footer"]));
    }

    [Fact]
    public void ReturnPaysOutAndNamesTheReturnedDocumentWhilePreorderCarriesNoPayments()
    {
        var cheque = Cheque();
        cheque.IsRefund = true;
        // Cheque-level sums show up as top-level discounts_additions on the return.
        cheque.DiscountSum = 2;
        cheque.IncreaseSum = 1;

        var refund = Json(InvoiceRequest.CreateReturn(cheque, Payments, "VMI-1", "17"));
        var preorder = Json(InvoiceRequest.CreatePreorder(cheque));

        Assert.Equal(cheque.Id.ToString(), (string)refund["request_id"]);
        Assert.Null(refund["payments"]);
        // A return lists the payments as payouts and carries no payments field.
        Assert.Equal(new[] { 4m, 5.5m }, refund["payouts"].Select(p => (decimal)p["amount"]));
        Assert.Equal("VMI-1", (string)refund["returned_document_cash_register_registration_no"]);
        Assert.Equal("17", (string)refund["returned_document_number"]);
        Assert.Equal(new[] { "discount:2", "addition:1" }, refund["discounts_additions"].Select(d => $"{d["type"]}:{d["amount"]}"));

        Assert.Null(preorder["payments"]);
        Assert.Null(preorder["payouts"]);
        Assert.Null(preorder["returned_document_number"]);
        Assert.Equal(2, preorder["items"].Count());
        // The preorder gets no payments, so its footer lacks the Line1 and Line2 lines.
        Assert.Equal(new[] { "text:right:Thanks", "text:center:Plain", "qr:center:https://check/1" }, Texts(preorder["print_blocks"]["before_footer"]));
    }
}
