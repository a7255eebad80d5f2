/*
 * Supplies the device's extra query commands. It lists every QueryInfoType except None with a
 * localized label. Executing a command reprints a stored transaction's receipt, either the latest
 * one or one found by an invoice number typed into a dialog. Results come back as a DirectIoResult
 * with an empty document and a single "Message" or "Error" entry.
 */
using System;
using System.Collections.Generic;
using Resto.Front.Api.Data.Device.Results;
using Resto.Front.Api.Data.Device.Tasks;
using Resto.Front.Api.Data.Print;
using Resto.Front.Api.DalneNex.Enums;
using Resto.Front.Api.DalneNex.Extension;
using Resto.Front.Api.DalneNex.Interfaces;
using Resto.Front.Api.DalneNex.Resources;

namespace Resto.Front.Api.DalneNex.Service.Project
{
    internal class QueryInfoManager : IQueryInfoManager
    {
        private IPluginContextWrapper _pluginContext;
        private ITransactionStorage _transactionStorage;
        private IPrinter _printer;
        private IInvoiceNumberWindowDialogService _invoiceNumberWindow;
        private readonly ILog _log;

        public QueryInfoManager(IPluginContextWrapper pluginContext, IReport report, ITransactionStorage transactionStorage,
            IPrinter printer, IInvoiceNumberWindowDialogService invoiceNumberWindow)
        {
            _pluginContext = pluginContext;
            _transactionStorage = transactionStorage;
            _printer = printer;
            _invoiceNumberWindow = invoiceNumberWindow;
            _log = _pluginContext.Log;
        }

        public QueryInfoResult GetQueryInfoResult()
        {
            _log.StartMethod();

            var commandList = new List<SupportedCommand>();

            foreach (QueryInfoType type in Enum.GetValues(typeof(QueryInfoType)))
            {
                if (type == QueryInfoType.None)
                    continue;

                // The label is looked up in the resources by the enum member name.
                var label = Language.ResourceManager.GetString(type.ToString());

                // The command id is the enum member name, so the executing side must map that
                // string back to QueryInfoType.
                commandList.Add(new SupportedCommand(type.ToString(), label));
            }

            var queryInfoResult = new QueryInfoResult { SupportedCommands = commandList };

            _log.FinishMethod();

            return queryInfoResult;
        }

        public DirectIoResult ExecuteCommand(QueryInfoType queryInfoType)
        {
            _log.StartMethod(nameof(queryInfoType) + " is", queryInfoType);

            string message = string.Empty;

            try
            {
                // A value without a case here leaves the message empty but still returns a
                // "Message" result.
                switch (queryInfoType)
                {
                    case QueryInfoType.None:
                        // The exception is caught below and returned as an "Error" entry.
                        throw new NotSupportedException();

                    case QueryInfoType.PrintLastReceipt:
                        message = PrintLastReceipt();
                        break;

                    case QueryInfoType.PrintBeInvoiceNumber:
                        message = PrintBeInvoiceNumber();
                        break;
                }
            }
            catch (Exception e)
            {
                _log.DebugError(e);
                // Failures use the "Error" key, while normal results use "Message".
                var directIoResultError = new DirectIoResult(new Document(), new Dictionary<string, string>
                {
                    { "Error", e.Message },
                });

                return directIoResultError;
            }

            var directIoResult = new DirectIoResult(new Document(), new Dictionary<string, string>
            {
                { "Message", message }
            });

            _log.FinishMethod($"{nameof(directIoResult)} is", directIoResult);

            return directIoResult;
        }

        private string PrintBeInvoiceNumber()
        {
            var invoiceNumberString = _invoiceNumberWindow.ShowSettingsWindow();

            // An empty or null dialog result is treated as the user cancelling.
            if (string.IsNullOrEmpty(invoiceNumberString))
            {
                _log.DebugWarn("Client enter cancel");
                return Language.ClientEnterCancel;
            }

            // For example, "00125" parses to 125, while "12a" returns the InvalidNumberFormat
            // message containing the typed text.
            if (!int.TryParse(invoiceNumberString, out var invoiceNumber))
            {
                _log.DebugError("Invalid number format : " + invoiceNumberString);
                return string.Format(Language.InvalidNumberFormat, invoiceNumberString);
            }

            // A null result for an unknown number is handled in Print as no transactions found.
            var transaction = _transactionStorage.GetByInvoiceNumber(invoiceNumber);

            return Print(transaction);
        }

        private string PrintLastReceipt()
        {
            _log.StartMethod();

            var transaction = _transactionStorage.GetLast();

            return Print(transaction);
        }

        private string Print(Storages.Transaction transaction)
        {
            if (transaction == null)
            {
                _log.DebugWarn("No transactions found.");
                return Language.NoTransactionsFound;
            }

            // A null printer reference is not checked here; Printer.Print turns it into the
            // receipt-printer-not-selected message.
            var printerFiscalChequeQueueRef = _pluginContext.Operation.TryGetReceiptChequePrinter(false);

            _log.FinishMethod();
            // The printer's status string becomes the command's "Message" entry.
            return _printer.Print(transaction.ReceiptTxt, printerFiscalChequeQueueRef);
        }
    }
}
