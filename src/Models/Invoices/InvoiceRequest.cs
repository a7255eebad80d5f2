/*
 * Builds the request body for the invoice service from a cheque or bill task, for a sale, a return
 * or a preorder. The three task factories start from an empty instance and fill it through a chain
 * of private Add methods, each setting one member and returning the same instance. Sales put card
 * and cash payments into Payments, while returns put them into Payouts and add the returned
 * document's numbers. Preorders carry no money lines at all. Members left null are dropped from
 * the JSON.
 */
using Newtonsoft.Json;
using Resto.Front.Api.Data.Device.Tasks;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Print;
using Resto.Front.Api.DalneNex.Extension;
using System;
using System.Collections.Generic;

namespace Resto.Front.Api.DalneNex.Models.Invoices
{
    internal sealed class InvoiceRequest
    {
        /// <summary>
        /// Used by the task factories. Every list starts null, so whatever the Add chain doesn't
        /// set is omitted from the JSON.
        /// </summary>
        private InvoiceRequest() { }

        /// <summary>
        /// Stores each argument as given, with registrationNo filling
        /// ReturnedDocumentCashRegisterRegistrationNo. RequestId is not among the arguments, so it
        /// stays Guid.Empty on this path.
        /// </summary>
        [JsonConstructor]
        private InvoiceRequest(
            List<InvoiceDiscountAddition> discountsAdditions,
            List<InvoiceItem> items,
            List<InvoicePayment> payments,
            InvoicePrintBlocks printBlocks,
            List<InvoiceVoidedItem> voidedItems,
            List<InvoicePayment> payouts = null,
            string registrationNo = null,
            string returnedDocumentNumber = null)
        {
            ReturnedDocumentCashRegisterRegistrationNo = registrationNo;
            ReturnedDocumentNumber = returnedDocumentNumber;
            DiscountsAdditions = discountsAdditions;
            VoidedItems = voidedItems;
            PrintBlocks = printBlocks;
            Payments = payments;
            Payouts = payouts;
            Items = items;
        }

        [JsonProperty("discounts_additions", NullValueHandling = NullValueHandling.Ignore)]
        public List<InvoiceDiscountAddition> DiscountsAdditions { get; private set; }

        [JsonProperty("items", NullValueHandling = NullValueHandling.Ignore)]
        public List<InvoiceItem> Items { get; private set; }

        [JsonProperty("payments", NullValueHandling = NullValueHandling.Ignore)]
        public List<InvoicePayment> Payments { get; private set; }

        [JsonProperty("print_blocks", NullValueHandling = NullValueHandling.Ignore)]
        public InvoicePrintBlocks PrintBlocks { get; private set; }

        /// <summary>
        /// A Guid is a value type and never null, so request_id is always written, as the empty
        /// Guid when no id was set.
        /// </summary>
        [JsonProperty("request_id", NullValueHandling = NullValueHandling.Ignore)]
        public Guid RequestId { get; private set; }

        [JsonProperty("voided_items", NullValueHandling = NullValueHandling.Ignore)]
        public List<InvoiceVoidedItem> VoidedItems { get; private set; }

        [JsonProperty("payouts", NullValueHandling = NullValueHandling.Ignore)]
        public List<InvoicePayment> Payouts { get; private set; }

        [JsonProperty("returned_document_cash_register_registration_no", NullValueHandling = NullValueHandling.Ignore)]
        public string ReturnedDocumentCashRegisterRegistrationNo { get; private set; }

        [JsonProperty("returned_document_number", NullValueHandling = NullValueHandling.Ignore)]
        public string ReturnedDocumentNumber { get; private set; }

        /// <summary>
        /// Wraps the JSON constructor for callers that already hold every part. Optional arguments
        /// left out stay null and are not serialized.
        /// </summary>
        internal static InvoiceRequest Create(
            List<InvoiceDiscountAddition> discountsAdditions,
            List<InvoiceItem> items,
            List<InvoicePayment> payments,
            InvoicePrintBlocks printBlocks,
            List<InvoiceVoidedItem> voidedItems,
            List<InvoicePayment> payouts = null,
            string registrationNo = null,
            string returnedDocumentNumber = null)
            => new InvoiceRequest(discountsAdditions, items, payments, printBlocks, voidedItems, payouts, registrationNo, returnedDocumentNumber);

        internal static InvoiceRequest Create(ChequeTask chequeTask, IReadOnlyList<IPaymentItem> payments)
        {
            var request = new InvoiceRequest();

            // Missing discount or increase sums count as 0, so a task with neither leaves
            // DiscountsAdditions null. The payments argument only feeds the print blocks; the
            // money lines come from the task's own card and cash payments.
            request.AddDiscountsAdditions(chequeTask.DiscountSum ?? 0, chequeTask.IncreaseSum ?? 0)
                .AddRequestId(chequeTask.OrderId)
                .AddVoidedItems(chequeTask.Sales)
                .AddInvoiceItem(chequeTask.Sales)
                .AddInvoicePayment(chequeTask.CardPayments, chequeTask.CashPayments)
                .AddPrintBlocks(chequeTask.TextAfterCheque, chequeTask.TextBeforeCheque, chequeTask.TableNumberLocalized, payments);

            return request;
        }

        /// <summary>
        /// A return differs from a sale in three ways. Its request id prefers the task Id, its card
        /// and cash payments go into Payouts so Payments stays null, and it names the returned
        /// document by register number and document number.
        /// </summary>
        internal static InvoiceRequest CreateReturn(ChequeTask chequeTask, IReadOnlyList<IPaymentItem> payments, string returnedRegistrationNo, string returnedDocumentNumber)
        {
            var request = new InvoiceRequest();

            request.AddDiscountsAdditions(chequeTask.DiscountSum ?? 0, chequeTask.IncreaseSum ?? 0)
                .AddRequestId(chequeTask.Id ?? chequeTask.OrderId)
                .AddVoidedItems(chequeTask.Sales)
                .AddInvoiceItem(chequeTask.Sales)
                .AddInvoicePayout(chequeTask.CardPayments, chequeTask.CashPayments)
                .AddPrintBlocks(chequeTask.TextAfterCheque, chequeTask.TextBeforeCheque, chequeTask.TableNumberLocalized, payments)
                .AddReturnedDocument(returnedRegistrationNo, returnedDocumentNumber);

            return request;
        }
        internal static InvoiceRequest CreatePreorder(BillTask billTask)
        {
            var request = new InvoiceRequest();

            request.AddDiscountsAdditions(billTask.DiscountSum ?? 0, billTask.IncreaseSum ?? 0)
                .AddRequestId(billTask.Id ?? billTask.OrderId)
                .AddVoidedItems(billTask.Sales)
                .AddInvoiceItem(billTask.Sales)
                .AddPrintBlocks(billTask.TextAfterCheque, billTask.TextBeforeCheque, billTask.TableNumberLocalized, Array.Empty<IPaymentItem>());

            return request;
        }

        private InvoiceRequest AddReturnedDocument(string returnedRegistrationNo, string returnedDocumentNumber)
        {
            ReturnedDocumentCashRegisterRegistrationNo = returnedRegistrationNo;
            ReturnedDocumentNumber = returnedDocumentNumber;
            return this;
        }

        private InvoiceRequest AddPrintBlocks(Document textAfterCheque, Document textBeforeCheque, string tableNumberLocalized, IReadOnlyList<IPaymentItem> payments)
        {
            PrintBlocks = InvoicePrintBlocks.Create(textAfterCheque, textBeforeCheque, tableNumberLocalized, payments);
            return this;
        }

        /// <summary>
        /// Same conversion as AddInvoicePayment; only the member written differs.
        /// </summary>
        private InvoiceRequest AddInvoicePayout(List<ChequePayment> cardPayments, List<ChequePayment> cashPayments)
        {
            Payouts = InvoicePayment.Create(cardPayments, cashPayments);
            return this;
        }

        private InvoiceRequest AddInvoicePayment(List<ChequePayment> cardPayments, List<ChequePayment> cashPayments)
        {
            Payments = InvoicePayment.Create(cardPayments, cashPayments);
            return this;
        }

        private InvoiceRequest AddInvoiceItem(List<ChequeSale> sales)
        {
            Items = InvoiceItem.Create(sales);
            return this;
        }

        private InvoiceRequest AddVoidedItems(List<ChequeSale> sales)
        {
            return this;
        }

        private InvoiceRequest AddRequestId(Guid id)
        {
            RequestId = id;
            return this;
        }

        /// <summary>
        /// Turns the two sums into at most two entries, discount first. Example: a discount of 5.00
        /// and an addition of 0 give one Discount entry of 5.00, while 5.00 and 2.00 give a
        /// Discount entry and an Addition entry.
        /// </summary>
        private InvoiceRequest AddDiscountsAdditions(decimal discountSum, decimal additions)
        {
            // When both sums are zero the member stays null, so no discounts_additions key is
            // sent.
            if ((discountSum == 0.00M) && (additions == 0.00M)) return this;
            var list = new List<InvoiceDiscountAddition>();
            // An entry is added only for a sum above zero. It is sent in amount mode with the
            // localized label.
            if (discountSum > 0.00M)
            {
                list.Add(InvoiceDiscountAddition.Create(
                  discountSum,
                  Resources.Language.Discount,
                  Enums.InvoiceModeType.Amount.GetEnumMemberValue(),
                  Enums.DiscountAdditionType.Discount.GetEnumMemberValue()));
            }
            if (additions > 0.00M)
            {
                list.Add(InvoiceDiscountAddition.Create(
                  additions,
                  Resources.Language.Addition,
                  Enums.InvoiceModeType.Amount.GetEnumMemberValue(),
                  Enums.DiscountAdditionType.Addition.GetEnumMemberValue()));
            }

            // A negative sum passes the check above but adds no entry. With both sums negative the
            // list is empty and is sent as an empty array.
            DiscountsAdditions = list;
            return this;
        }
    }
}
