using System.Collections.Generic;
using Newtonsoft.Json;
using Resto.Front.Api.Data.Device.Tasks;

namespace Resto.Front.Api.DalneNex.Models.Invoices;

/// <summary>
/// Тип оплаты
/// </summary>
/// <param name="amount">Сумма оплаты</param>
/// <param name="paymentType">Тип оплаты (1, 2 ...)</param>
/// <param name="paymentTypeName">Название типа оплаты (Наличными, Картой...) При передаче типа оплаты (payment_type) не из списка ниже, название типа оплаты (paymebt_type_name) предается принтеру как есть. В противном случае принтеру предается название типа оплаты, соответствующее payment_type</param>
internal sealed class InvoicePayment
{
    /// <summary>
    /// Parameter names must match the property names for Json.NET binding.
    /// </summary>
    [JsonConstructor]
    private InvoicePayment(decimal amount, int paymentType, string paymentTypeName)
    {
        Amount = amount;
        PaymentType = paymentType;
        PaymentTypeName = paymentTypeName;
    }

    /// <summary>
    /// Сумма оплаты
    /// </summary>
    [JsonProperty("amount")]
    public decimal Amount { get; private set; }

    /// <summary>
    /// Тип оплаты (1, 2 ...)
    /// </summary>
    [JsonProperty("payment_type")]
    public int PaymentType { get; private set; }

    /// <summary>
    /// Название типа оплаты (Наличными, Картой...)
    /// </summary>
    /// <remarks>При передаче типа оплаты (payment_type) не из списка ниже, название типа оплаты (paymebt_type_name) предается принтеру как есть. В противном случае принтеру предается название типа оплаты, соответствующее payment_type</remarks>
    [JsonProperty("payment_type_name")]
    public string PaymentTypeName { get; private set; }

    internal static InvoicePayment Create(decimal amount, int paymentType, string paymentTypeName)
    {
        return new InvoicePayment(amount, paymentType, paymentTypeName);
    }

    /// <summary>
    /// Every card payment comes before any cash payment, each in its own input order; card entries
    /// carry type 2 with name Card, cash entries type 1 with name Cash. A null list throws in its
    /// foreach, and two empty lists give an empty result.
    /// </summary>
    internal static List<InvoicePayment> Create(List<ChequePayment> cardPayments, List<ChequePayment> cashPayments)
    {
        var invoicePayments = new List<InvoicePayment>();

        foreach (var cardPayment in cardPayments)
        {
            var payment = Create(cardPayment.Sum, 2, "Card");
            invoicePayments.Add(payment);
        }

        foreach (var cashPayment in cashPayments)
        {
            var payment = Create(cashPayment.Sum, 1, "Cash");
            invoicePayments.Add(payment);
        }

        return invoicePayments;
    }
}
