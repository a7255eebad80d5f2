/*
 * Holds the invoice number typed into the dialog and exposes confirm and cancel commands, each of
 * which reports its outcome through a close callback that the dialog service supplies before
 * showing the window.
 */
using System;
using System.Windows.Input;
using Resto.Front.Api.DalneNex.Interfaces;

namespace Resto.Front.Api.DalneNex.Service.MVVM.ViewModels
{
    internal class InvoiceNumberViewModel : ObservableObject, IInvoiceNumberViewModel
    {
        public string InvoiceNumber
        {
            get => _invoiceNumber;
            set
            {
                if (_invoiceNumber == value) return;
                _invoiceNumber = value;
            }
        }
        
        private string _invoiceNumber = string.Empty;

        public ICommand ConfirmCommand { get; }
        public ICommand CancelCommand { get; }
        
        /// <summary>
        /// Null until SetCloseAction is called, and both commands do nothing until then.
        /// </summary>
        private Action<bool>? _closeAction;

        public InvoiceNumberViewModel()
        {
            ConfirmCommand = new RelayCommand(Confirm);
            CancelCommand = new RelayCommand(Cancel);
        }
        
        /// <summary>
        /// A later call replaces the earlier callback.
        /// </summary>
        public void SetCloseAction(Action<bool> closeAction)
        {
            _closeAction = closeAction;
        }

        private void Confirm()
        {
            // True signals confirmation, and Cancel passes false.
            _closeAction?.Invoke(true);
        }

        private void Cancel()
        {
            _closeAction?.Invoke(false);
        }
    }
}
