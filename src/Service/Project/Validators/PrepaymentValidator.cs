/*
 * Checks orders against their prepayments. Before a cheque, it cancels closing an unclosed prepaid
 * order whose prepaid payments already equal its total. For a cheque task, it reports whether the
 * order's prepayments plus the cheque's prepaid amount match the total exactly.
 */
namespace Resto.Front.Api.DalneNex.Service.Project.Validators
{
    internal sealed class PrepaymentValidator : IPrepaymentValidator
    {
        private readonly ILog _log;

        public PrepaymentValidator(IPluginContextWrapper pluginContext)
        {
            _log = pluginContext.Log;
        }

        /// <inheritdoc/>
        public void ValidateOrderClosing(
            IOrder order,
            IReadOnlyCollection<IPaymentItem> paymentItems,
            IOperationService os,
            IViewManager vm)
        {
            _log.StartMethod();

            var paymentCandidate = paymentItems.FirstOrDefault();
            // Only the first payment item is examined, and a Candidate or Pending status there
            // skips the check. An empty collection gives null, which does not match the pattern,
            // so the check still runs.
            var ignorePayments = paymentCandidate is
                { Status: PaymentStatus.Candidate or PaymentStatus.Pending };

            if (order.WasPrepaid && order.Status == OrderStatus.NotClosed && !ignorePayments)
            {
                var prepayment = this.GetPrepay(order);

                // Compares against ResultSum. For example, ResultSum 100 with prepaid payments of 100
                // cancels the closing with a localized message.
                if (order.ResultSum == prepayment)
                {
                    _log.DebugError("Prepayment Amount Equals Total");
                    throw new OperationCanceledException
                        (Resources.Language.PrepaymentAmountEqualsTotalMessage);
                }
            }

            _log.FinishMethod();
        }

        /// <inheritdoc/>
        public bool IsFullyPrepaid(ChequeTask chequeTask, IOrder order)
        {
            _log.StartMethod();

            if (chequeTask.IsRefund)
            {
                _log.FinishMethod("Skipping refund check");
                return false;
            }

            var orderPrepay = this.GetPrepay(order);
            var chequeTaskPrepay = this.GetChequePrepay(chequeTask);

            // Example: ResultSum 150, prepaid payments of 50 and a cheque with prepayment ids and
            // ResultSum 100 give 150, so the result is true. Any difference at all gives false.
            var prepSum = orderPrepay + chequeTaskPrepay;

            _log.DebugInfo($"orderPrepay is {orderPrepay}, chequeTaskPrepay {chequeTaskPrepay} = {prepSum}");

            if (order.ResultSum == prepSum)
            {
                _log.FinishMethod($"ResultSum {order.ResultSum} == prepSum {prepSum}");
                return true;
            }

            _log.FinishMethod("false");
            return false;
        }

        private decimal GetChequePrepay(ChequeTask chequeTask)
        {
            // A cheque counts as prepayment only when it lists prepayment ids, and then its whole
            // ResultSum counts.
            if (!chequeTask.PrepaymentIds.Any())
            {
                return decimal.Zero;
            }

            return chequeTask.ResultSum;
        }

        private decimal GetPrepay(IOrder order) => order.Payments.Where(p => p.IsPrepay).Sum(p => p.Sum);
    }
}
