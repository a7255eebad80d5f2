/*
 * Reprints the stored receipts of a closed order. Both PrintCopy overloads reduce their input to
 * an order id and pass it to one shared routine. That routine loads the order's saved
 * transactions, sends each receipt text to the receipt printer and shows the combined print
 * results in one popup.
 */
using System;
using System.Linq;
using System.Text;
using Resto.Front.Api.Data.Device;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.DalneNex.Extension;
using Resto.Front.Api.DalneNex.Interfaces;
using Resto.Front.Api.DalneNex.Resources;
using Resto.Front.Api.UI;

namespace Resto.Front.Api.DalneNex.Service.Project
{
    internal sealed class ClosedOrderScreen : IClosedOrderScreen
    {
        private readonly IPluginContextWrapper _pluginContext;
        private readonly ITransactionStorage _transactionStorage;
        private readonly ILog _log;
        private readonly IPrinter _printer;
        
        public ClosedOrderScreen(IPluginContextWrapper pluginContext, ITransactionStorage storage, IPrinter printer)
        {
            _pluginContext = pluginContext;
            _transactionStorage = storage;
            _log = _pluginContext.Log;
            _printer = printer;
        }
        
        public void PrintCopy(PastOrder pastOrder, IViewManager vm)
        {
            _log.StartMethod("pastOrder", pastOrder);
            PrintCopyByOrderId(pastOrder.OrderId, vm);
            _log.FinishMethod();
        }

        public void PrintCopy(IOrder closedOrder, ICashRegisterInfo cashRegister, IViewManager vm)
        {           
            _log.StartMethod($"closedOrder.id {closedOrder.Id}, closedOrder.Number {closedOrder.Number}, closedOrder.Payments.Count , {closedOrder.Payments.Count}");
            
            PrintCopyByOrderId(closedOrder.Id, vm);
            _log.FinishMethod();
        }

        private void PrintCopyByOrderId(Guid orderId, IViewManager vm)
        {
            var transactions = _transactionStorage.GetByOrderId(orderId);
            // With no saved transactions nothing is printed, and the user sees only an error
            // popup.
            if (!transactions.Any())
            {
                _log.DebugWarn("No transactions were found in the database for this order.");
                vm.ShowErrorPopup(Language.NoTransactions);
                return;
            }
            // The printer is resolved once and reused for every transaction of the order.
            var printerQueueRef = _pluginContext.Operation.TryGetReceiptChequePrinter();
            var sb = new StringBuilder();
            foreach (var transaction in transactions)
            {
                var result = _printer.Print(transaction.ReceiptTxt, printerQueueRef);
                // Results are appended without a separator, in the order the transactions were
                // returned, and shown together after all have printed.
                sb.Append(result);
            }
            vm.ShowOkPopup(Language.PrintCopy, sb.ToString());
        }
    }
}
