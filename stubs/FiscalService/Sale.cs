// Stand-in for the remote fiscal service: prices a receipt, return or preorder from its items and renders its body.
using System;
using System.Collections.Generic;
using System.Linq;

namespace FiscalService
{
    /// <summary>One discount or addition as applied: its signed value (discounts negative).</summary>
    internal sealed class Applied
    {
        public string Label;
        public decimal Value;
    }

    internal sealed class PricedLine
    {
        public SaleItem Item;
        public VatRate Rate;
        public decimal Gross;
        public List<Applied> Adjustments;
        public decimal Net => Gross + Adjustments.Sum(a => a.Value);
    }

    /// <summary>A checked and priced document: lines, the document's own adjustments and the total.</summary>
    internal sealed class Sale
    {
        public List<PricedLine> Lines;
        public decimal Subtotal;
        public List<Applied> Adjustments;
        public decimal Total => Subtotal + Adjustments.Sum(a => a.Value);

        public static decimal Round(decimal value) => Math.Round(value, 2, MidpointRounding.AwayFromZero);

        /// <summary>VAT contained in a VAT-inclusive amount.</summary>
        public static decimal Tax(decimal amount, VatRate rate) =>
            rate.TaxFree || rate.RatePercent == 0 ? 0m : Round(amount * rate.RatePercent / (100m + rate.RatePercent));

        public static Sale Price(DocumentRequest request, IList<VatRate> rates)
        {
            if (request.Items == null || request.Items.Count == 0) throw FiscalError.Bad("items are required");
            var lines = new List<PricedLine>();
            foreach (var item in request.Items)
            {
                if (item == null) throw FiscalError.Bad("an item is null");
                var name = item.Description ?? "";
                var rate = rates.FirstOrDefault(r => r.Code == item.VatId);
                if (rate == null) throw FiscalError.Bad($"item '{name}': unknown vat_id '{item.VatId}'");
                if (!rate.IsActive) throw FiscalError.Bad($"item '{name}': vat rate '{rate.Code}' is not active");
                if (item.Quantity <= 0) throw FiscalError.Bad($"item '{name}': quantity must be positive");
                if (item.UnitPrice <= 0) throw FiscalError.Bad($"item '{name}': unit_price must be positive");
                var gross = Round(item.Quantity * item.UnitPrice);
                var line = new PricedLine { Item = item, Rate = rate, Gross = gross, Adjustments = Apply(gross, item.DiscountsAdditions, $"item '{name}'") };
                if (line.Net < 0) throw FiscalError.Bad($"item '{name}': discounts exceed the line sum {ReceiptText.Money(gross)}");
                lines.Add(line);
            }
            var subtotal = lines.Sum(l => l.Net);
            var sale = new Sale { Lines = lines, Subtotal = subtotal, Adjustments = Apply(subtotal, request.DiscountsAdditions, "receipt") };
            if (sale.Total < 0) throw FiscalError.Bad($"discounts exceed the subtotal {ReceiptText.Money(subtotal)}");
            return sale;
        }

        /// <summary>Amount mode takes the amount as is; percent mode (also the default) a percentage of the base.</summary>
        private static List<Applied> Apply(decimal baseSum, List<Adjustment> adjustments, string where)
        {
            var applied = new List<Applied>();
            foreach (var a in adjustments ?? new List<Adjustment>())
            {
                if (a == null) continue;
                if (a.Amount < 0) throw FiscalError.Bad($"{where}: discount/addition amount must not be negative");
                var type = (a.Type ?? "").Trim().ToLowerInvariant();
                if (type != "discount" && type != "addition") throw FiscalError.Bad($"{where}: discount/addition type must be 'discount' or 'addition', got '{a.Type}'");
                var mode = string.IsNullOrWhiteSpace(a.Mode) ? "percent" : a.Mode.Trim().ToLowerInvariant();
                if (mode != "amount" && mode != "percent") throw FiscalError.Bad($"{where}: discount/addition mode must be 'amount' or 'percent', got '{a.Mode}'");
                var value = mode == "percent" ? Round(baseSum * a.Amount / 100m) : a.Amount;
                var label = string.IsNullOrWhiteSpace(a.Description) ? (type == "discount" ? "Discount" : "Addition") : a.Description.Trim();
                if (mode == "percent") label += $" {ReceiptText.Quantity(a.Amount)}%";
                applied.Add(new Applied { Label = label, Value = type == "discount" ? -value : value });
            }
            return applied;
        }

        /// <summary>The total split by VAT code; the document's own adjustments are spread in proportion to the lines.</summary>
        public Dictionary<string, decimal> AmountsByVat()
        {
            var result = new Dictionary<string, decimal>();
            string last = null;
            foreach (var group in Lines.GroupBy(l => l.Rate.Code))
            {
                var net = group.Sum(l => l.Net);
                result[last = group.Key] = Subtotal == 0 ? 0 : Round(net * Total / Subtotal);
            }
            if (last != null) result[last] += Total - result.Values.Sum(); // rounding remainder
            return result;
        }

        public void Render(ReceiptText text, PrintBlocks blocks, List<Payment> money, string moneyPrefix, decimal change, bool showChange, Dictionary<string, decimal> byVat)
        {
            text.Blocks(blocks?.BeforeItems).Rule();
            foreach (var line in Lines)
            {
                var item = line.Item;
                text.Line(string.IsNullOrWhiteSpace(item.Description) ? "(item)" : item.Description);
                if (!string.IsNullOrWhiteSpace(item.Comment)) text.Line("  " + item.Comment);
                var unit = string.IsNullOrWhiteSpace(item.Unit) ? "" : " " + item.Unit.Trim();
                text.Row($"  {ReceiptText.Quantity(item.Quantity)}{unit} x {ReceiptText.Money(item.UnitPrice)}", $"= {ReceiptText.Money(line.Gross)} {line.Rate.Code}");
                foreach (var a in line.Adjustments) text.Row("  " + a.Label, ReceiptText.Signed(a.Value));
            }
            text.Rule();
            if (Adjustments.Count > 0)
            {
                text.Row("Subtotal", ReceiptText.Money(Subtotal));
                foreach (var a in Adjustments) text.Row(a.Label, ReceiptText.Signed(a.Value));
            }
            text.Row("TOTAL", ReceiptText.Money(Total));
            foreach (var p in money) text.Row(moneyPrefix + p.Name, ReceiptText.Money(p.Amount));
            if (showChange) text.Row("Change", ReceiptText.Money(change));
            foreach (var pair in byVat)
            {
                var rate = Lines.First(l => l.Rate.Code == pair.Key).Rate;
                text.Row($"VAT {rate.Code} {rate.RatePercent}% of {ReceiptText.Money(pair.Value)}", ReceiptText.Money(Tax(pair.Value, rate)));
            }
            text.Blocks(blocks?.AfterItems).Blocks(blocks?.BeforeFooter);
        }
    }
}
