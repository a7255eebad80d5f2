/*
 * Contracts that the plug-in's services are written against. They cover the host's plug-in context
 * and the device settings, the per-SendType request configuration and the typed HTTP sender, and
 * printing and reports. They also cover local storage of VAT rates and transactions, checks on
 * prepaid orders, copies of closed orders and the invoice number dialog.
 */
using System.Threading.Tasks;
using Resto.Front.Api.Data.Device;
using Resto.Front.Api.Data.Device.Results;
using Resto.Front.Api.Data.Device.Settings;
using Resto.Front.Api.Data.Print;
using Resto.Front.Api.DalneNex.Models;
using Resto.Front.Api.DalneNex.Models.Vat;

namespace Resto.Front.Api.DalneNex.Interfaces;

internal interface IPluginContextWrapper
{
    ILog Log { get; }

    IOperationService Operation { get; }

    IPluginIntegrationService Integration { get; }

    INotificationService Notification { get; }
}

internal interface IPluginCashRegisterSettings
{
    DeviceSettings DeviceSettings { get; }

    DeviceStringSetting EndpointSetting { get; }

    DeviceStringSetting ClientIdSettings { get; }

    DeviceStringSetting ClientSecretSettings { get; }

    DeviceStringSetting RegistrationIdSettings { get; }

    DeviceStringSetting CashRegisterIdSettings { get; }

    DeviceStringSetting NoPrintReceiptTemplateSettings { get; }

    void Update(DeviceSettings settings);

    void UpdateDeviceId(Guid newDeviceId);

    CashRegisterSettings GetDefaultDeviceSettings();
}

internal interface ISendConfigAttributeCache
{
    Dictionary<SendType, SendConfigAttribute> Cache { get; }

    /// <summary>
    /// Reads the request of every send type with the current settings put into its URL.
    /// </summary>
    void InitializationCache();
}

internal interface IHttpSender
{
    /// <summary>
    /// The sendType fixes the HTTP method and relative URL declared on it in SendType; request is
    /// the body, and TResponse must derive from Response, as CashRegisterResponse does.
    /// </summary>
    Task<TResponse> SendAsync<TResponse, TRequest>(TRequest request, SendType sendType)
        where TResponse : Response;
}

internal interface IPrinter
{
    string Print(string receiptTxt, IPrinterQueueRef printerQueueRef);
}

internal interface IReport
{
    void PrintX();

    void PrintZ();
}

internal interface IStorage
{
    void SaveVatRateEntity(VatRateResponse vatRateResponse);

    VatRateEntity GetVatRateEntity();
}

internal interface ITransactionStorage
{
    /// <summary>
    /// Save stores the receipt text together with the order id, the order number and the invoice
    /// number.
    /// </summary>
    void Save(Guid orderId, int orderNumber, int invoiceNumber, string receiptTxt);

    /// <summary>
    /// Both lookups return a nullable Transaction, so a caller must handle the case where none is
    /// stored.
    /// </summary>
    Transaction? GetByInvoiceNumber(int invoiceNumber);

    Transaction? GetLast();

    void ResolveOriginalOrderId(Guid? originalOrderId, Guid partialOrderId);

    /// <summary>
    /// The order id is nullable here and in ResolveOriginalOrderId, so callers may pass null.
    /// </summary>
    IReadOnlyCollection<Transaction> GetByOrderId(Guid? orderId);
}

internal interface IPrepaymentValidator
{
    /// <summary>
    /// Cancels closing a prepaid order whose prepayment equals its total.
    /// </summary>
    void ValidateOrderClosing(IOrder order, IReadOnlyCollection<IPaymentItem> paymentItems, IOperationService os, IViewManager vm);

    /// <summary>
    /// Whether the order's prepayments and the cheque's prepayment cover the order's sum.
    /// </summary>
    bool IsFullyPrepaid(ChequeTask chequeTask, IOrder order);
}

internal interface IClosedOrderScreen
{
    void PrintCopy(PastOrder pastOrder, IViewManager vm);

    /// <summary>
    /// This overload takes a closed IOrder together with a cash register's info instead of a
    /// PastOrder.
    /// </summary>
    void PrintCopy(IOrder closedOrder, ICashRegisterInfo cashRegister, IViewManager vm);
}

internal interface IQueryInfoManager
{
    QueryInfoResult GetQueryInfoResult();

    DirectIoResult ExecuteCommand(QueryInfoType queryInfoType);
}

internal interface IDocumentHandler
{
    Document BeforeFormat(Guid printingDeviceId, Document documentMarkup);
}

internal interface IInvoiceNumberWindowDialogService
{
    string? ShowSettingsWindow();
}

/// <summary>
/// Public because the public window takes it.
/// </summary>
public interface IInvoiceNumberViewModel
{
    /// <summary>
    /// Only a getter is exposed, so the window can read the number but cannot set it through this
    /// interface.
    /// </summary>
    string InvoiceNumber { get; }

    /// <summary>
    /// The close action arrives through this method rather than a constructor argument, so it can
    /// be set after the view model is created.
    /// </summary>
    void SetCloseAction(Action<bool> closeAction);
}
