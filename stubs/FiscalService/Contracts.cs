// Stand-in for the remote fiscal service: request bodies as the plug-in sends them, the VAT rate table and the error type.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace FiscalService
{
    /// <summary>A check-level or item-level discount or addition.</summary>
    internal sealed class Adjustment
    {
        [JsonProperty("amount")] public decimal Amount { get; set; }
        [JsonProperty("description")] public string Description { get; set; }
        [JsonProperty("mode")] public string Mode { get; set; }
        [JsonProperty("type")] public string Type { get; set; }
    }

    internal sealed class SaleItem
    {
        [JsonProperty("comment")] public string Comment { get; set; }
        [JsonProperty("description")] public string Description { get; set; }
        [JsonProperty("discounts_additions")] public List<Adjustment> DiscountsAdditions { get; set; }
        [JsonProperty("quantity")] public decimal Quantity { get; set; }
        [JsonProperty("unit")] public string Unit { get; set; }
        [JsonProperty("unit_price")] public decimal UnitPrice { get; set; }
        [JsonProperty("vat_id")] public string VatId { get; set; }
    }

    internal sealed class Payment
    {
        [JsonProperty("amount")] public decimal Amount { get; set; }
        [JsonProperty("payment_type")] public int PaymentType { get; set; }
        [JsonProperty("payment_type_name")] public string PaymentTypeName { get; set; }

        public bool IsCash => PaymentType == 1;

        public string Name => PaymentType switch
        {
            1 => "Cash",
            2 => "Card",
            _ => string.IsNullOrWhiteSpace(PaymentTypeName) ? $"Payment type {PaymentType}" : PaymentTypeName,
        };
    }

    internal sealed class PrintBlock
    {
        [JsonProperty("align")] public string Align { get; set; }
        [JsonProperty("text")] public string Text { get; set; }
        [JsonProperty("type")] public string Type { get; set; }
    }

    internal sealed class PrintBlocks
    {
        [JsonProperty("before_items")] public List<PrintBlock> BeforeItems { get; set; }
        [JsonProperty("after_items")] public List<PrintBlock> AfterItems { get; set; }
        [JsonProperty("before_footer")] public List<PrintBlock> BeforeFooter { get; set; }
    }

    /// <summary>Body of receipts, returns and preorders.</summary>
    internal sealed class DocumentRequest
    {
        [JsonProperty("discounts_additions")] public List<Adjustment> DiscountsAdditions { get; set; }
        [JsonProperty("items")] public List<SaleItem> Items { get; set; }
        [JsonProperty("payments")] public List<Payment> Payments { get; set; }
        [JsonProperty("payouts")] public List<Payment> Payouts { get; set; }
        [JsonProperty("print_blocks")] public PrintBlocks PrintBlocks { get; set; }
        [JsonProperty("request_id")] public string RequestId { get; set; }
        [JsonProperty("returned_document_number")] public string ReturnedDocumentNumber { get; set; }
        [JsonProperty("returned_document_cash_register_registration_no")] public string ReturnedRegistrationNo { get; set; }
    }

    internal sealed class CashRequest
    {
        [JsonProperty("amount")] public decimal Amount { get; set; }
    }

    internal sealed class NonfiscalRequest
    {
        [JsonProperty("print_blocks")] public List<PrintBlock> PrintBlocks { get; set; }
    }

    internal sealed class VatRate
    {
        [JsonProperty("id")] public int Id { get; set; }
        [JsonProperty("cash_register_id")] public int CashRegisterId { get; set; }
        [JsonProperty("code")] public string Code { get; set; }
        [JsonProperty("description")] public string Description { get; set; }
        [JsonProperty("rate_percent")] public int RatePercent { get; set; }
        [JsonProperty("tax_free")] public bool TaxFree { get; set; }
        [JsonProperty("special_goods_group")] public string SpecialGoodsGroup { get; set; }
        [JsonProperty("is_active")] public bool IsActive { get; set; }
        [JsonProperty("updated_at")] public DateTime UpdatedAt { get; set; }

        /// <summary>The rate table this stand-in register works with.</summary>
        public static List<VatRate> Table(int cashRegisterId)
        {
            var updated = new DateTime(2024, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            VatRate Rate(int id, string code, string text, int percent, bool free, string group, bool active) => new VatRate
            {
                Id = id, CashRegisterId = cashRegisterId, Code = code, Description = text, RatePercent = percent,
                TaxFree = free, SpecialGoodsGroup = group, IsActive = active, UpdatedAt = updated,
            };
            return new List<VatRate>
            {
                Rate(1, "A", "Standard", 20, false, null, true),
                Rate(2, "B", "Reduced", 10, false, null, true),
                Rate(3, "C", "Tax free", 0, true, null, true),
                Rate(4, "D", "Medicines", 5, false, "medicines", true),
                Rate(5, "E", "Former reduced rate", 9, false, null, false),
            };
        }
    }

    /// <summary>A refused request: the HTTP status and the reason sent back as {"error": ...}.</summary>
    internal sealed class FiscalError : Exception
    {
        public FiscalError(int status, string message) : base(message) => Status = status;

        public int Status { get; }

        public static FiscalError Bad(string message) => new FiscalError(400, message);
        public static FiscalError NotFound(string message) => new FiscalError(404, message);
        public static FiscalError Conflict(string message) => new FiscalError(409, message);
    }
}
