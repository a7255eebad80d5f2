using Resto.Front.Api.Data.Device;
using Resto.Front.Api.Data.Device.Results;
using Resto.Front.Api.Data.Device.Tasks;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Devices;
using Resto.Front.Api.DalneNex.Interfaces;
using Resto.Front.Api.UI;

namespace Resto.Front.Api.DalneNex.Service.ChequeTaskProcessors
{
    /// <summary>
    /// Only refund cheques get work here: the refund's order is linked to the stored transaction of
    /// the original order. Every other hook is empty.
    /// </summary>
    internal sealed class ChequeTaskProcessor : IChequeTaskProcessor
    {
        private readonly ITransactionStorage _transactionStorage;

        /// <summary>
        /// Runs before the fiscal cheque is processed. For a refund that carries a past order id,
        /// the refund's OrderId is saved as the partial order id on the original order's newest
        /// transaction. GetByOrderId for the refund order then also returns that original
        /// transaction.
        /// </summary>
        public BeforeDoChequeActionResult BeforeDoChequeAction(ChequeTask chequeTask, ICashRegisterInfo device,
            CashRegisterChequeExtensions chequeExtensions,
            IViewManager viewManager)
        {
            if (chequeTask.IsRefund)
            {
                // A refund without a past order id is left unlinked.
                if(chequeExtensions.PastOrderId != null)
                {
                    // The link is saved before the cheque is processed and does not depend on how
                    // processing ends.
                    _transactionStorage.ResolveOriginalOrderId(chequeExtensions.PastOrderId, chequeTask.OrderId);
                }
            }
            return new BeforeDoChequeActionResult(); // no actions before processing of fiscal cheque
        }
        
        /// <summary>
        /// Processor constructor.
        /// </summary>
        public ChequeTaskProcessor(ITransactionStorage transactionStorage)
        {
            _transactionStorage = transactionStorage;
        }

        // NOTE: if the register connected to an FR plugin is used as both the main and the light register, then IsPrimary should return false,
        // since the task handling is performed outside the plugin and there is no distinction between the primary and light registers here.
        /// <summary>
        /// Gets a value indicating whether this processor performs the main actions for the corresponding task.
        /// </summary>
        public bool IsPrimary => false;

        // May be left empty if fiscal register is NOT physical device and do not require PostResult via COM or Network
        /// <summary>
        /// Called after cheque task processing.
        /// </summary>
        /// <param name="chequeTask">Cheque task.</param>
        /// <param name="result">Result of cheque task processing.</param>
        /// <param name="device">Cash Register that processed task.</param>
        /// <param name="operationService">Operation Service.</param>
        /// <param name="viewManager">View Manager.</param>
        public void AfterDoChequeAction(ChequeTask chequeTask, PostResult result, ICashRegisterInfo device,
            IOperationService operationService, IViewManager viewManager)
        {
        }

        /// <summary>
        /// FFD 1.1 correction hooks do not touch stored transactions. The before-hook returns an
        /// empty result, the same as for cheques.
        /// </summary>
        public void AfterDoFfd11CorrectionOnPaymentOrderAction(Ffd11CorrectionTask correctionTask, PostResult result, ICashRegisterInfo device,
            IOperationService operationService, IViewManager viewManager)
        {
        }

        /// <summary>
        /// Session, cash pay-in and pay-out, and X and Z report hooks record nothing in this
        /// plugin.
        /// </summary>
        public void AfterOpenSession(ICashRegisterInfo device, PostResult result, IViewManager viewManager)
        {
        }

        public void AfterPayIn(ICashRegisterInfo device, decimal sum, PostResult result, IViewManager viewManager)
        {
        }

        public void AfterPayOut(ICashRegisterInfo device, decimal sum, PostResult result, IViewManager viewManager)
        {
        }

        public void AfterXReport(ICashRegisterInfo device, PostResult result, IViewManager viewManager)
        {
        }

        public void AfterZReport(ICashRegisterInfo device, PostResult result, IUser authUser, IViewManager viewManager)
        {}

        public BeforeDoChequeActionResult BeforeDoFfd11CorrectionOnPaymentOrderAction(Ffd11CorrectionTask correctionTask, ICashRegisterInfo device,
            IViewManager viewManager)
        {
            return new BeforeDoChequeActionResult();
        }

        public void BeforeOpenSession(ICashRegisterInfo device, IUser authUser, IViewManager viewManager)
        {
        }

        public void BeforePayIn(ICashRegisterInfo device, decimal sumToPayIn, bool isCloseSession, IUser cashier, IViewManager viewManager)
        {
        }

        /// <summary>
        /// sumToPayOut is passed by ref, so a processor can change the amount. Here it is left as
        /// given.
        /// </summary>
        public void BeforePayOut(ICashRegisterInfo device, decimal availableSum, ref decimal sumToPayOut, bool isCloseSession,
            IUser cashier, IViewManager viewManager)
        {
        }

        public void BeforeXReport(ICashRegisterInfo device, IUser authUser, IViewManager viewManager)
        {
        }

        public void BeforeZReport(ICashRegisterInfo device, decimal cashRest, IUser authUser, IViewManager viewManager)
        {
        }
    }
}
