// Stand-in for the remote fiscal service: one cash register's state, the checks on each document and the replies.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace FiscalService
{
    internal enum DocKind { Receipt, Return, Preorder }

    /// <summary>Count and sum of one kind of document in the fiscal day.</summary>
    internal sealed class Tally
    {
        public int Count;
        public decimal Sum;
    }

    /// <summary>The open fiscal day's totals by kind of document and by VAT code.</summary>
    internal sealed class DayTotals
    {
        public static readonly string[] Kinds = { "Receipts", "Returns", "Cash insertions", "Cash withdrawals", "Preorders", "Non-fiscal receipts" };
        public readonly Dictionary<string, Tally> ByKind = Kinds.ToDictionary(k => k, k => new Tally());
        public readonly SortedDictionary<string, decimal> SalesByVat = new SortedDictionary<string, decimal>(StringComparer.Ordinal);
        public readonly SortedDictionary<string, decimal> ReturnsByVat = new SortedDictionary<string, decimal>(StringComparer.Ordinal);

        public void Add(string kind, decimal sum)
        {
            ByKind[kind].Count++;
            ByKind[kind].Sum += sum;
        }

        public static void Add(IDictionary<string, decimal> into, IDictionary<string, decimal> amounts)
        {
            foreach (var pair in amounts) into[pair.Key] = (into.TryGetValue(pair.Key, out var old) ? old : 0m) + pair.Value;
        }
    }

    internal sealed class Register
    {
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        private readonly object _sync = new object();
        private readonly Dictionary<int, decimal> _receipts = new Dictionary<int, decimal>(); // document number -> total
        private DayTotals _today = new DayTotals();
        private int _day = 1, _lastDocument, _fiscalInDay, _nonfiscalInDay;
        private decimal _cash, _grandTotal;

        public Register(string registrationId, string cashRegisterId)
        {
            if (string.IsNullOrWhiteSpace(registrationId)) throw new ArgumentException("registration id is required", nameof(registrationId));
            if (!int.TryParse(cashRegisterId, NumberStyles.None, Inv, out var number))
                throw new ArgumentException($"cash register id must be numeric, got '{cashRegisterId}'", nameof(cashRegisterId));
            RegistrationId = registrationId;
            CashRegisterId = cashRegisterId;
            VmiNo = "VMI-" + cashRegisterId;
            SeriesNo = "SN-" + number.ToString("D6", Inv);
            Rates = VatRate.Table(number);
        }

        public string RegistrationId { get; }
        public string CashRegisterId { get; }
        public string VmiNo { get; }
        public string SeriesNo { get; }
        public List<VatRate> Rates { get; }

        public object Info()
        {
            lock (_sync)
                return new
                {
                    vmi_registration_no = VmiNo, cash_balance = _cash, grand_total = _grandTotal,
                    cash_register_series_no = SeriesNo, fiscal_day_number = _day,
                };
        }

        /// <summary>Receipts, returns and preorders.</summary>
        public Dictionary<string, object> Document(DocKind kind, DocumentRequest request)
        {
            request ??= new DocumentRequest();
            var sale = Sale.Price(request, Rates);
            var total = sale.Total;
            var money = (kind == DocKind.Return ? request.Payouts : request.Payments) ?? new List<Payment>();
            if (money.Any(p => p == null || p.Amount <= 0)) throw FiscalError.Bad("payment and payout amounts must be positive");
            decimal paid = money.Sum(p => p.Amount), cashPaid = money.Where(p => p.IsCash).Sum(p => p.Amount), change = 0;
            switch (kind)
            {
                case DocKind.Receipt:
                    if (paid < total) throw FiscalError.Bad($"payments {ReceiptText.Money(paid)} do not cover the total {ReceiptText.Money(total)}");
                    change = paid - total;
                    if (change > cashPaid) throw FiscalError.Bad("non-cash payments exceed the total; change is given only out of cash");
                    break;
                case DocKind.Return:
                    if (paid != total) throw FiscalError.Bad($"payouts {ReceiptText.Money(paid)} must equal the return total {ReceiptText.Money(total)}");
                    break;
                default:
                    if (money.Count > 0 || request.Payouts?.Count > 0) throw FiscalError.Bad("a preorder takes no payments");
                    break;
            }

            lock (_sync)
            {
                if (kind == DocKind.Return) CheckReturn(request, cashPaid);
                var doc = ++_lastDocument;
                var inDay = kind == DocKind.Preorder ? ++_nonfiscalInDay : ++_fiscalInDay;
                var byVat = sale.AmountsByVat();
                switch (kind)
                {
                    case DocKind.Receipt:
                        _cash += cashPaid - change;
                        _grandTotal += total;
                        _receipts[doc] = total;
                        _today.Add("Receipts", total);
                        DayTotals.Add(_today.SalesByVat, byVat);
                        break;
                    case DocKind.Return:
                        _cash -= cashPaid;
                        _grandTotal -= total;
                        _today.Add("Returns", total);
                        DayTotals.Add(_today.ReturnsByVat, byVat);
                        break;
                    default:
                        _today.Add("Preorders", total);
                        break;
                }

                var at = DateTime.Now;
                var title = kind.ToString().ToUpperInvariant();
                var text = new ReceiptText().Title(title);
                if (kind == DocKind.Return)
                    text.Row("Returned document", request.ReturnedDocumentNumber.Trim()).Row("Returned register", request.ReturnedRegistrationNo);
                sale.Render(text, request.PrintBlocks, money, kind == DocKind.Return ? "Paid out: " : "", change, kind == DocKind.Receipt, byVat);
                Footer(text, doc, kind == DocKind.Preorder ? "Non-fiscal no in day" : "Receipt no in day", inDay, at);
                if (kind != DocKind.Preorder) text.Qr($"doc={doc};reg={VmiNo};sum={ReceiptText.Money(total)};day={_day}");
                var reply = Reply(request.RequestId, doc, kind != DocKind.Preorder, inDay, title, text.ToString(), at);
                if (kind == DocKind.Preorder) reply["preorder_number"] = reply["nonfiscal_number"] = inDay;
                else reply["receipt_number"] = inDay;
                if (kind == DocKind.Return) reply["return_amount"] = total;
                reply["Amount"] = total;
                return reply;
            }
        }

        private void CheckReturn(DocumentRequest request, decimal cashPaid)
        {
            var number = request.ReturnedDocumentNumber?.Trim();
            if (string.IsNullOrEmpty(number)) throw FiscalError.Bad("returned_document_number is required");
            if (string.IsNullOrWhiteSpace(request.ReturnedRegistrationNo)) throw FiscalError.Bad("returned_document_cash_register_registration_no is required");
            if (request.ReturnedRegistrationNo.Trim() != VmiNo)
                throw FiscalError.NotFound($"returned document register '{request.ReturnedRegistrationNo}' is not this register ({VmiNo})");
            if (!int.TryParse(number, NumberStyles.None, Inv, out var doc) || !_receipts.ContainsKey(doc))
                throw FiscalError.NotFound($"no receipt with document number '{number}' on register {VmiNo}");
            if (cashPaid > _cash)
                throw FiscalError.Conflict($"cash payout {ReceiptText.Money(cashPaid)} exceeds the cash balance {ReceiptText.Money(_cash)}");
        }

        public Dictionary<string, object> Cash(bool insertion, CashRequest request)
        {
            var amount = request?.Amount ?? 0m;
            if (amount <= 0) throw FiscalError.Bad("amount must be positive");
            lock (_sync)
            {
                if (!insertion && amount > _cash)
                    throw FiscalError.Conflict($"withdrawal {ReceiptText.Money(amount)} exceeds the cash balance {ReceiptText.Money(_cash)}");
                _cash += insertion ? amount : -amount;
                _today.Add(insertion ? "Cash insertions" : "Cash withdrawals", amount);
                int doc = ++_lastDocument, inDay = ++_nonfiscalInDay;
                var at = DateTime.Now;
                var text = new ReceiptText().Title(insertion ? "CASH INSERTION" : "CASH WITHDRAWAL")
                    .Row("Amount", ReceiptText.Money(amount)).Row("Cash balance", ReceiptText.Money(_cash));
                Footer(text, doc, "Non-fiscal no in day", inDay, at);
                var reply = Reply(null, doc, false, inDay, insertion ? "CASH_INSERTION" : "CASH_WITHDRAWAL", text.ToString(), at);
                reply["nonfiscal_number"] = inDay;
                reply["Amount"] = amount;
                return reply;
            }
        }

        public Dictionary<string, object> Nonfiscal(NonfiscalRequest request)
        {
            lock (_sync)
            {
                _today.Add("Non-fiscal receipts", 0);
                int doc = ++_lastDocument, inDay = ++_nonfiscalInDay;
                var at = DateTime.Now;
                var text = new ReceiptText().Title("NON-FISCAL RECEIPT").Blocks(request?.PrintBlocks);
                Footer(text, doc, "Non-fiscal no in day", inDay, at);
                var reply = Reply(null, doc, false, inDay, "NONFISCAL", text.ToString(), at);
                reply["nonfiscal_number"] = inDay;
                return reply;
            }
        }

        /// <summary>X report (day so far) or Z report (closes the day and opens the next one).</summary>
        public Dictionary<string, object> Report(bool z)
        {
            lock (_sync)
            {
                var doc = ++_lastDocument;
                var at = DateTime.Now;
                var text = new ReceiptText().Title(z ? "Z REPORT" : "X REPORT").Row("Fiscal day", ReceiptText.Number(_day)).Rule();
                foreach (var kind in DayTotals.Kinds)
                {
                    var tally = _today.ByKind[kind];
                    text.Row($"{kind}: {tally.Count}", kind == "Non-fiscal receipts" ? "" : ReceiptText.Money(tally.Sum));
                }
                foreach (var rate in Rates.Where(r => _today.SalesByVat.ContainsKey(r.Code) || _today.ReturnsByVat.ContainsKey(r.Code)))
                {
                    _today.SalesByVat.TryGetValue(rate.Code, out var sales);
                    _today.ReturnsByVat.TryGetValue(rate.Code, out var returns);
                    text.Line($"VAT {rate.Code} {rate.RatePercent}% ({rate.Description})")
                        .Row("  Sales", ReceiptText.Money(sales)).Row("  Returns", ReceiptText.Money(returns))
                        .Row("  Net", ReceiptText.Money(sales - returns)).Row("  Tax", ReceiptText.Money(Sale.Tax(sales - returns, rate)));
                }
                text.Rule().Row("Cash balance", ReceiptText.Money(_cash)).Row("Grand total", ReceiptText.Money(_grandTotal));
                if (z) text.Line($"Fiscal day {_day} closed");
                Footer(text, doc, null, 0, at);

                var reply = Reply(null, doc, false, 0, z ? "Z_REPORT" : "X_REPORT", text.ToString(), at);
                reply["fiscal_day_number"] = _day;
                reply["message"] = z ? $"Fiscal day {_day} closed, day {_day + 1} opened" : $"X report for fiscal day {_day}";
                if (z)
                {
                    _day++;
                    _today = new DayTotals();
                    _fiscalInDay = _nonfiscalInDay = 0;
                }
                return reply;
            }
        }

        private void Footer(ReceiptText text, int doc, string numberLabel, int inDay, DateTime at)
        {
            text.Rule().Row("Document no", ReceiptText.Number(doc)).Row("Fiscal day", ReceiptText.Number(_day));
            if (numberLabel != null) text.Row(numberLabel, ReceiptText.Number(inDay));
            text.Row("Registration no", VmiNo).Row("Series no", SeriesNo).Row("Date", at.ToString("yyyy-MM-dd HH:mm:ss", Inv));
        }

        private Dictionary<string, object> Reply(string requestId, int doc, bool fiscal, int inDay, string type, string text, DateTime at)
        {
            var signature = Sign(doc, text);
            var requestNumber = RequestNumber(doc);
            return new Dictionary<string, object>
            {
                ["request_id"] = requestId, ["replayed"] = false, ["status"] = "Success", ["registration_id"] = RegistrationId,
                ["request_number"] = requestNumber, ["document_number"] = doc, ["cash_balance"] = _cash,
                ["receipt_txt"] = text, ["document_signature"] = signature,
                ["vmi_response"] = Vmi(requestNumber, doc, fiscal ? inDay : 0, fiscal ? 0 : inDay, signature, at, type),
            };
        }

        private object Vmi(string requestNumber, int doc, int receiptInDay, int nonfiscalInDay, string signature, DateTime at, string type) => new
        {
            operationStatus = "Success", requestNumber, repeatedRegistration = false,
            documentInfo = new
            {
                documentNumber = doc,
                specificDocumentTypeNumber = new { fiscalDayNumber = _day, receiptNumberInFiscalDay = receiptInDay, nonFiscalDocumentNumberInFiscalDay = nonfiscalInDay },
                documentSignature = signature, signatureDateTime = at.ToString("yyyy-MM-ddTHH:mm:ss", Inv), documentType = type,
            },
        };

        private string RequestNumber(int doc) => $"{RegistrationId}-{doc.ToString("D6", Inv)}";

        private string Sign(int doc, string text)
        {
            using (var sha = SHA256.Create())
            {
                var hash = sha.ComputeHash(Encoding.UTF8.GetBytes($"{VmiNo}\n{SeriesNo}\n{doc}\n{_day}\n{text}"));
                return string.Concat(hash.Select(b => b.ToString("x2", Inv)));
            }
        }
    }
}
