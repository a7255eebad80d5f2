/*
 * Implements the host's cash register device by sending each operation to a remote service through
 * the HTTP sender, then printing the receipt text the service returns on the receipt cheque
 * printer. Sales, refunds, bills, pay-ins, pay-outs and non-fiscal text each build a request
 * model, send it with a matching send type and block on the result. An unsuccessful response
 * throws PaymentActionFailedException. Successful sales and refunds are saved to transaction
 * storage, and the refund path reads that storage to find the sale it returns. Every method that
 * returns a CashRegisterResult gets it from GetCashRegisterData, which queries the service and
 * also caches the registration number that refund requests carry.
 */
namespace Resto.Front.Api.DalneNex.Service.CashRegisters
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Devices;
    using Data.Device;
    using Data.Device.Results;
    using Data.Device.Tasks;
    using Data.Device.Settings;
    using Data.Orders;
    using Data.Payments;
    using Data.Print;
    using Data.Security;
    using Exceptions;
    using Extension;
    using Interfaces;
    using Microsoft.Extensions.DependencyInjection;
    using Project;
    using UI;

    /// <summary>
    /// One instance serves one device id. Its only mutable state is the device state and the cached
    /// registration number, so repeated calls share both.
    /// </summary>
    internal sealed class CashRegister : ICashRegister
    {
        private readonly IPluginCashRegisterSettings _pluginCashRegisterSettings;
        private readonly IPluginContextWrapper _pluginContextWrapper;
        private readonly IPrepaymentValidator _prepaymentValidator;
        private readonly ITransactionStorage _transactionStorage;
        private readonly IQueryInfoManager _queryInfoManager;
        /// <summary>
        /// Starts at the enum's default value and changes only through Start, Stop and
        /// RemoveDevice. GetDeviceInfo and GetCashRegisterStatus report it as text.
        /// </summary>
        private Data.Device.State _deviceState;

        private readonly IHttpSender _httpSender;
        private readonly IPrinter _printer;
        private readonly IReport _report;
        private readonly ILog _log;

        #region Properties

        /// <inheritdoc cref="ICashRegister"/>
        public string DeviceName => GlobalConst.NamePlugin;

        /// <inheritdoc cref="ICashRegister"/>
        public Guid DeviceId { get; private set; }

        #endregion

        /// <summary>
        /// The factory is the only way to build an instance because the constructor is private. All
        /// dependencies are resolved from the given provider at that point.
        /// </summary>
        internal static CashRegister CreateNew(Guid deviceId, IServiceProvider serviceProvider)
        {
            return new CashRegister(deviceId, serviceProvider);
        }

        /// <summary>
        /// Holds string.Empty until GetCashRegisterData has run once, and is overwritten on every
        /// later call. DoRefund sends whatever value it holds at that moment.
        /// </summary>
        private string _returnedRegistrationNo = string.Empty;

        private CashRegister(Guid deviceId, IServiceProvider serviceProvider)
        {
            // GetRequiredService throws InvalidOperationException when a service is not
            // registered, so construction fails at once rather than at first use.
            _pluginCashRegisterSettings = serviceProvider.GetRequiredService<IPluginCashRegisterSettings>();
            _pluginContextWrapper = serviceProvider.GetRequiredService<IPluginContextWrapper>();
            _prepaymentValidator = serviceProvider.GetRequiredService<IPrepaymentValidator>();
            _transactionStorage = serviceProvider.GetRequiredService<ITransactionStorage>();
            _queryInfoManager = serviceProvider.GetRequiredService<IQueryInfoManager>();

            _httpSender = serviceProvider.GetRequiredService<IHttpSender>();
            _printer = serviceProvider.GetRequiredService<IPrinter>();
            _report = serviceProvider.GetRequiredService<IReport>();
            // The log comes from the context wrapper, not from the provider.
            _log = _pluginContextWrapper.Log;

            DeviceId = deviceId;
        }

        /// <inheritdoc cref="ICashRegister"/>
        public void Dispose()
        {
        }

        /// <inheritdoc cref="ICashRegister"/>
        public CashRegisterDriverParameters GetCashRegisterDriverParameters()
        {
            // A new capability object is built on each call. The host reads these flags and font
            // widths to decide which tasks it sends and how wide to lay out text.
            return new CashRegisterDriverParameters
            {
                CanPrintText = true,
                CanPrintBarcode = true,
                CanPrintLogo = true,
                CanPrintQRCode = true,
                CanUseFontSizes = false,
                Font0Width = 44,
                Font1Width = 42,
                Font2Width = 22,
                IsCancellationSupported = false,
                ZeroCashOnClose = false,
                IsBillTaskSupported = true,
                IsRegisterStatusSupported = false,
                SupportsPayInAfterSessionClose = false,
                PrintNonFiscalPrepayCheque = true,
                PrintDetailedChequeWithPrepay = true,
                IsCustomDuplicateCheckSupported = true
            };
        }

        /// <inheritdoc cref="ICashRegister"/>
        public DirectIoResult DirectIo(DirectIoTask task, IUser cashier, IViewManager viewManager)
        {
            _log.StartMethod();
            // The null check runs before parsing, so a missing code throws instead of returning
            // the error result below.
            if (task.CommandCode == null)
            {
                throw new ArgumentNullException(nameof(task.CommandCode));
            }

            DirectIoResult result;
            // Enum.TryParse is case-sensitive here and also accepts numeric strings. A numeric
            // string such as "7" parses even if no member has that value, and it is passed to the
            // manager unchanged.
            if (Enum.TryParse(task.CommandCode, out Enums.QueryInfoType queryInfoType))
            {
                result = _queryInfoManager.ExecuteCommand(queryInfoType);
            }
            else
            {
                // An unrecognised command name does not throw. The caller gets a result whose
                // dictionary holds a single ERROR entry.
                result = new DirectIoResult(null, new Dictionary<string, string> { { "ERROR", "ERROR Get QueryInfoType" } });
            }

            _log.FinishMethod();
            return result;
        }

        /// <inheritdoc cref="ICashRegister"/>
        public CashRegisterResult DoPayIn(PayInTask task, IUser cashier, IViewManager viewManager)
        {
            return Proceed(task.Sum, viewManager, Enums.SendType.CashInsertion);
        }

        /// <inheritdoc cref="ICashRegister"/>
        public CashRegisterResult DoPayOut(PayOutTask task, IUser cashier, IViewManager viewManager)
        {
            return Proceed(task.Sum, viewManager, Enums.SendType.CashWithdrawal);
        }

        /// <summary>
        /// Shared by pay-in and pay-out. The sum is sent as given, and only the send type tells the
        /// service the direction. Reading .Result blocks the calling thread, and a faulted task
        /// surfaces as an AggregateException.
        /// </summary>
        private CashRegisterResult Proceed(decimal sum, IViewManager viewManager, Enums.SendType sendType)
        {
            _log.StartMethod($"sum {sum}");

            var cashWithdrawalInsertionRequest = Models.CashWithdrawalInsertionRequest.Create(sum);
            var response = _httpSender.SendAsync<Models.Invoices.Responses.InvoiceResponse,
                Models.CashWithdrawalInsertionRequest>(cashWithdrawalInsertionRequest, sendType).Result;

            // A failed pay-in or pay-out shows a popup and then throws, so the host does not record
            // the cash operation.
            if (!response.IsSuccessful)
            {
                _log.DebugError(nameof(response.ErrorMessage), response.ErrorMessage);
                viewManager.ShowErrorPopup(response.ErrorMessage);
                throw new PaymentActionFailedException(response.ErrorMessage);
            }
            else
            {
                // The receipt is printed only on success. The failure branch throws, so control
                // reaches the final balance query only after a print.
                var printerRef = _pluginContextWrapper.Operation.TryGetReceiptChequePrinter();
                _printer.Print(response.ReceiptTxt, printerRef);
            }

            _log.FinishMethod();
            return GetCashRegisterData();
        }

        /// <inheritdoc cref="ICashRegister"/>
        public CashRegisterResult DoXReport(XReportTask task, IUser cashier, IViewManager viewManager)
        {
            // The report service does the printing. The result is a fresh balance query, not data
            // from the report.
            _report.PrintX();
            return GetCashRegisterData();
        }

        /// <inheritdoc cref="ICashRegister"/>
        public CashRegisterResult DoZReport(ICafeSession cafeSession, ZReportTask task, IUser cashier, IViewManager viewManager)
        {
            // The cafe session and task are not passed on. The Z report runs through the report
            // service alone.
            _report.PrintZ();
            return GetCashRegisterData();
        }

        /// <inheritdoc cref="ICashRegister"/>
        public CashRegisterResult DoBillCheque(BillTask billTask, IViewManager viewManager)
        {
            _log.StartMethod();

            // A refund bill sends nothing and prints nothing. It only returns the current register
            // data.
            if (billTask.IsRefund)
            {
                _log.FinishMethod();
                return GetCashRegisterData();
            }

            // Tax ids are attached before HasTax runs, so the check sees them. The trailing text
            // task is waited on synchronously so the request is built from the completed bill.
            billTask.AddTaxId(DeviceId, _pluginContextWrapper);
            billTask.AddTextAfterCheque().Wait();

            if (!HasTax(billTask.Sales, out var error))
            {
                _log.DebugError($"No tax has been set for this products {error}");
                throw new PaymentActionFailedException(error);
            }

            // Bills go out as preorders and are never saved to transaction storage, so DoRefund
            // can never pick a bill as the sale to return.
            var invoiceRequest = Models.Invoices.InvoiceRequest.CreatePreorder(billTask);
            var response = _httpSender.SendAsync<
                Models.Invoices.Responses.InvoiceResponse,
                Models.Invoices.InvoiceRequest>(invoiceRequest, Enums.SendType.Preorder).Result;

            if (!response.IsSuccessful)
            {
                _log.DebugError("Error Bill", response);
                throw new PaymentActionFailedException(response.ErrorMessage);
            }

            var printerRef = _pluginContextWrapper.Operation.TryGetReceiptChequePrinter();
            _printer.Print(response.ReceiptTxt, printerRef);

            _log.FinishMethod();
            return GetCashRegisterData();
        }

        /// <inheritdoc cref="ICashRegister"/>
        public CashRegisterResult DoCheque(ChequeTask chequeTask, IViewManager viewManager,
            IOperationDataContext context, IOperationService operationService)
        {
            // The checks run in a fixed order: negative-sum sale, prepayment, missing tax, then
            // dispatch. Each one throws before any request is sent, so a rejected cheque leaves no
            // trace on the service.
            _log.StartMethod(new string('=', 30));

            if (IsContainers(chequeTask))
            {
                throw new PaymentActionFailedException(Resources.Language.SaleContainersProhibited);
            }

            // The order may be null. Both the sale and refund paths then fall back to an empty
            // payment list.
            var order = _pluginContextWrapper.Operation.TryGetOrderById(chequeTask.OrderId);

            CheckFullPrepayment(chequeTask, order, viewManager);

            if (!HasTax(chequeTask.Sales, out var error))
            {
                _log.DebugError($"No tax has been set for this products {error}");
                throw new PaymentActionFailedException(error);
            }

            if (chequeTask.IsRefund)
            {
                var cashRegisterResult = DoRefund(chequeTask, viewManager, context, order);

                _log.FinishMethod();
                return cashRegisterResult;
            }

            var cashRegisterResultCheque = DoFiscalCheque(chequeTask, viewManager, context, order);

            _log.FinishMethod();
            // VAT totalizers are filled only on the sale path. A refund result is returned as
            // DoRefund built it.
            return cashRegisterResultCheque.UpdateChequeVatTotalizers(chequeTask.Sales);
        }

        private void CheckFullPrepayment(ChequeTask chequeTask, IOrder order, IViewManager viewManager)
        {
            _log.StartMethod();

            // Any prepayment id at all rejects the cheque. It throws ArgumentException rather than
            // PaymentActionFailedException.
            if (chequeTask.PrepaymentIds.Count > 0)
            {
                _log.DebugError($"Making prepayments is prohibited.");
                throw new ArgumentException(Resources.Language.MakingPrepaymentsIsProhibited);
            }

            _log.FinishMethod();
        }

        private bool IsContainers(ChequeTask chequeTask)
        {
            _log.StartMethod();

            // Example: a sale with ResultSum -50 yields true and is rejected as containers. A
            // refund with the same sum yields false and goes on.
            var result = !chequeTask.IsRefund && chequeTask.ResultSum < 0;

            _log.FinishMethod($"result is", result);
            return result;
        }

        /// <summary>
        /// Collects every sale without a tax id instead of stopping at the first. Each entry reads
        /// "NoTaxHasBeenSet: name: code", one a line. An empty sales list yields true.
        /// </summary>
        private bool HasTax(List<ChequeSale> sales, out string error)
        {
            var errorText = new System.Text.StringBuilder();

            // The out value stays empty whenever the method returns true.
            error = string.Empty;
            foreach (var sale in sales)
            {
                if (string.IsNullOrEmpty(sale.TaxId))
                {
                    if (errorText.Length > 0) errorText.AppendLine();
                    errorText.Append(string.Join(": ", Resources.Language.NoTaxHasBeenSet, sale.Name, sale.Code));
                }
            }

            if (errorText.Length == 0)
            {
                return true;
            }
            else
            {
                error = errorText.ToString();
                return false;
            }
        }

        private CashRegisterResult DoFiscalCheque(ChequeTask chequeTask, IViewManager viewManager,
          IOperationDataContext operationDataContext, IOrder order)
        {
            _log.StartMethod();

            // A null order sends the invoice with no payment items, not a failure.
            var paymentItems = order?.Payments ?? Array.Empty<IPaymentItem>();

            var invoiceRequest = Models.Invoices.InvoiceRequest.Create(chequeTask, paymentItems);
            var response = _httpSender.SendAsync<
                Models.Invoices.Responses.InvoiceResponse,
                Models.Invoices.InvoiceRequest>(invoiceRequest, Enums.SendType.Receipt).Result;

            if (!response.IsSuccessful)
            {
                _log.DebugError("Error pay", response);
                throw new PaymentActionFailedException(response.ErrorMessage);
            }

            // The document is saved before printing, so if printing throws, storage still holds it
            // and a later refund can find the sale.
            _transactionStorage.Save(chequeTask.OrderId, chequeTask.OrderNumber, response.DocumentNumber, response.ReceiptTxt);
            var printerRef = _pluginContextWrapper.Operation.TryGetReceiptChequePrinter();
            _printer.Print(response.ReceiptTxt, printerRef);

            // The document number is stored as a string in the order's custom data, under a key
            // built from the order number.
            _pluginContextWrapper.Operation.AddOrUpdateCustomData(GlobalConst.GetReturnCustomDataKey(chequeTask.OrderNumber), response.DocumentNumber.ToString());
            _log.FinishMethod();

            return GetCashRegisterData(response.DocumentNumber);
        }

        private CashRegisterResult DoRefund(ChequeTask chequeTask, IViewManager viewManager,
            IOperationDataContext context, IOrder order)
        {
            _log.StartMethod();

            // Takes the earliest saved document for the order, the sale: refunds are saved too, after
            // the sale they return.
            var saleTransaction = _transactionStorage.GetByOrderId(chequeTask.OrderId).OrderBy(x => x.Id).FirstOrDefault();

            // With no saved document for the order there is nothing to reference, so the refund
            // fails before any request is sent.
            if (saleTransaction == null)
            {
                _log.DebugError("returned document number is empty");
                throw new PaymentActionFailedException("Returned document number is empty");
            }

            var paymentItems = order?.Payments ?? Array.Empty<IPaymentItem>();

            // The return references the sale's invoice number and the cached registration number
            // from the latest GetCashRegisterData call.
            var invoiceRequest = Models.Invoices.InvoiceRequest.CreateReturn(chequeTask, paymentItems, _returnedRegistrationNo, saleTransaction.InvoiceNumber.ToString());
            var response = _httpSender.SendAsync<
                Models.Invoices.Responses.InvoiceResponse,
                Models.Invoices.InvoiceRequest>(invoiceRequest, Enums.SendType.Return).Result;

            if (!response.IsSuccessful)
            {
                _log.DebugError("Error pay", response);
                throw new PaymentActionFailedException(response.ErrorMessage);
            }

            // The refund is saved under the same order id. Because lookups take the lowest Id, a
            // second refund for that order still references the original sale.
            _transactionStorage.Save(chequeTask.OrderId, chequeTask.OrderNumber, response.DocumentNumber, response.ReceiptTxt);
            var printerRef = _pluginContextWrapper.Operation.TryGetReceiptChequePrinter();
            _printer.Print(response.ReceiptTxt, printerRef);

            _log.FinishMethod();

            return GetCashRegisterData(response.DocumentNumber);
        }

        /// <inheritdoc cref="ICashRegister"/>
        internal CashRegisterResult GetCashRegisterData(int documentNumber)
        {
            // This runs the full register query, then overwrites only the document number,
            // formatted with int.ToString in the current culture.
            var result = GetCashRegisterData();
            result.DocumentNumber = documentNumber.ToString();
            return result;
        }

        /// <inheritdoc cref="ICashRegister"/>
        public CashRegisterResult GetCashRegisterData()
        {
            _log.StartMethod();

            // The request body is null because this send type needs no payload. Each call makes a
            // network round trip.
            var response = _httpSender.SendAsync<Models.CashRegisterResponse, string>(null, Enums.SendType.CashRegister).Result;
            // Every balance query refreshes the cached registration number used by refunds.
            _returnedRegistrationNo = response.VmiRegistrationNo;

            // The last argument is the local time, formatted as text by DateTime.Now.ToString in
            // the current culture.
            var cashRegisterResult = new CashRegisterResult(
                response.CashBalance,
                response.GrandTotal,
                null,
                response.CashRegisterSeriesNo,
                response.FiscalDayNumber.ToString(),
                null,
                null,
                DateTime.Now.ToString());

            _log.FinishMethod("cashRegisterResult is", cashRegisterResult);
            return cashRegisterResult;
        }

        private decimal GetTotalIncomeSum()
        {
            var totalSum = 0m;

            return totalSum;
        }

        /// <inheritdoc cref="ICashRegister"/>
        public DeviceInfo GetDeviceInfo()
        {
            // The comment is just the state's enum name, and the settings are those last passed to
            // Setup through the shared settings object.
            return new DeviceInfo
            {
                State = _deviceState,
                Comment = _deviceState.ToString(),
                Settings = _pluginCashRegisterSettings.DeviceSettings
            };
        }

        /// <inheritdoc cref="ICashRegister"/>
        public QueryInfoResult GetQueryInfo()
        {
            _log.StartMethod();

            var result = _queryInfoManager.GetQueryInfoResult();

            _log.FinishMethod();
            return result;
        }

        /// <inheritdoc cref="ICashRegister"/>
        public void CustomerDisplayIdle(TimeSpan timeToIdle)
        {

        }

        /// <inheritdoc cref="ICashRegister"/>
        public void CustomerDisplayText(CustomerDisplayTextTask task)
        {

        }

        /// <inheritdoc cref="ICashRegister"/>
        public CashRegisterResult DoOpenSession(OpenSessionTask task, IUser cashier, IViewManager viewManager)
        {
            return GetCashRegisterData();
        }

        /// <inheritdoc cref="ICashRegister"/>
        public CashRegisterStatus GetCashRegisterStatus(GetCashRegisterStatusTask task)
        {
            // The error code and session status are constant. Only the status bar text follows the
            // device state.
            var cashRegisterStatus = new CashRegisterStatus
            {
                ErrorCode = 0,
                SessionStatus = 1,
                StatusBarInfo = _deviceState.ToString()
            };

            return cashRegisterStatus;
        }

        /// <inheritdoc cref="ICashRegister"/>
        public bool IsDrawerOpened()
        {
            return false;
        }

        /// <inheritdoc cref="ICashRegister"/>
        public void OpenDrawer(IUser cashier, IViewManager viewManager)
        {

        }

        /// <inheritdoc cref="ICashRegister"/>
        public void RemoveDevice()
        {
            // These three methods only change the reported state. No device or network work
            // happens here.
            _deviceState = Data.Device.State.Removed;
        }

        /// <inheritdoc cref="ICashRegister"/>
        public void Start()
        {
            _deviceState = Data.Device.State.Work;
        }

        /// <inheritdoc cref="ICashRegister"/>
        public void Stop()
        {
            _deviceState = Data.Device.State.Stopped;
        }

        /// <summary>
        /// On a first attempt no state is saved yet, so the current state is serialised into the
        /// operation's custom data and false is returned. A retry of the same operation then finds
        /// that saved state and compares it with the current one.
        /// </summary>
        private bool IsChequeOperationSuccessful(ChequeTask chequeTask, IOperationDataContext operationDataContext)
        {
            var stateBefore = GetStateBefore(operationDataContext);
            var currentState = GetCurrentState();

            if (stateBefore != null)
            {
                if (IsChequeOperationSuccessful(chequeTask, stateBefore, currentState))
                {
                    _log.DebugInfo($"Checking success for operation {chequeTask.Id}, previous operation attempt successful.");
                    return true;
                }

                _log.DebugInfo($"Checking success for operation {chequeTask.Id}, previous operation attempt unsuccessful, continuing.");
            }
            else
            {
                _log.DebugInfo($"stateBefore == null, setting customData for operation {chequeTask.Id}");
                operationDataContext.SetCustomData(Models.VerifierState.SerializeState(currentState));
            }

            return false;
        }

        private bool IsChequeOperationSuccessful(ChequeTask chequeTask, Models.VerifierState stateBefore, Models.VerifierState currentState)
        {
            var expectedCashSumDiff = chequeTask.CashPayment;
            // Example: cash 100 and card payments 50 and 30 give an expected cash difference of
            // 100 and an expected income difference of 180. For a refund both are negated, to -100
            // and -180.
            var expectedTotalIncomeSumDiff = chequeTask.CashPayment + chequeTask.CardPayments.Sum(item => item.Sum);

            if (chequeTask.IsRefund)
            {
                expectedCashSumDiff = -expectedCashSumDiff;
                expectedTotalIncomeSumDiff = -expectedTotalIncomeSumDiff;
            }

            return IsChequeOperationSuccessful(stateBefore, currentState, expectedCashSumDiff, expectedTotalIncomeSumDiff);
        }

        private bool IsChequeOperationSuccessful(Models.VerifierState stateBefore, Models.VerifierState currentState,
            decimal expectedCashSumDiff, decimal expectedTotalIncomeSumDiff)
        {

            // A null income sum on either side counts as success. Otherwise success needs an exact
            // match. Example: before 1000 and after 1180 give a difference of 180, which matches
            // the expected 180.
            if (currentState.TotalIncomeSum == null || stateBefore.TotalIncomeSum == null ||
                currentState.TotalIncomeSum - stateBefore.TotalIncomeSum == expectedTotalIncomeSumDiff)
            {
                if (currentState.TotalIncomeSum != null && stateBefore.TotalIncomeSum != null)
                {
                    _log.DebugInfo($"Total income sum deviation: expected diff: {expectedTotalIncomeSumDiff}, but actual diff is: " +
                                           $"{currentState.TotalIncomeSum.Value - stateBefore.TotalIncomeSum.Value}");
                }
                return true;
            }

            return false;
        }

        private Models.VerifierState GetCurrentState()
        {
            var totalIncomeSum = GetTotalIncomeSum();

            return new Models.VerifierState
            {
                TotalIncomeSum = totalIncomeSum
            };
        }

        /// <summary>
        /// Null or empty custom data means no earlier attempt. Otherwise the text is deserialised,
        /// after being read a second time from the context.
        /// </summary>
        private static Models.VerifierState GetStateBefore(IOperationDataContext operationDataContext)
        {
            return string.IsNullOrEmpty(operationDataContext.GetCustomData())
                ? null
                : Models.VerifierState.DeserializeState(operationDataContext.GetCustomData());
        }

        /// <inheritdoc cref="ICashRegister"/>
        public CashRegisterResult PrintText(PrintTextTask task, IUser cashier, IViewManager viewManager)
        {
            _log.StartMethod("Document", task.Document);

            // The host's document is wrapped as a non-fiscal receipt. The service formats it, and
            // its returned text is what gets printed.
            var nonfiscalReceipt = Models.NonfiscalReceipt.Create(task.Document);
            var response = _httpSender.SendAsync<
                Models.Invoices.Responses.InvoiceResponse,
                Models.NonfiscalReceipt>(nonfiscalReceipt, Enums.SendType.NonFiscalReceipt).Result;

            if (!response.IsSuccessful)
            {
                _log.DebugError("Error print text", response);
                throw new PaymentActionFailedException(response.ErrorMessage);
            }

            var printerRef = _pluginContextWrapper.Operation.TryGetReceiptChequePrinter();
            _printer.Print(response.ReceiptTxt, printerRef);

            _log.FinishMethod();
            return GetCashRegisterData();
        }

        /// <inheritdoc cref="ICashRegister"/>
        public void Setup(DeviceSettings settings)
        {
            _log.StartMethod();
            // Settings are stored in the shared settings service, so later GetDeviceInfo calls
            // report the new values.
            _pluginCashRegisterSettings.Update(settings);
            _log.FinishMethod();
        }
    }
}
