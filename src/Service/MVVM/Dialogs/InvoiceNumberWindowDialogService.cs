/*
 * Asks the user for an invoice number in a modal WPF window and returns it, or null when the
 * window is cancelled, closed or fails. The view model gets a close callback that sets the
 * window's DialogResult, which ends the modal dialog.
 */
using System;
using Microsoft.Extensions.DependencyInjection;
using Resto.Front.Api.DalneNex.Extension;
using Resto.Front.Api.DalneNex.Interfaces;
using Resto.Front.Api.DalneNex.Service.MVVM.Views;

namespace Resto.Front.Api.DalneNex.Service.MVVM.Dialogs;

internal class InvoiceNumberWindowDialogService : IInvoiceNumberWindowDialogService
{
    private readonly IServiceProvider _serviceProvider;
    private readonly ILog _log;

    public InvoiceNumberWindowDialogService(IPluginContextWrapper pluginContext, IServiceProvider serviceProvider)
    {
        _serviceProvider = serviceProvider;
        _log = pluginContext.Log;
    }
    
    public string? ShowSettingsWindow()
    {
        _log.StartMethod();
        try
        {
            // Invoke runs the window on the UI thread and blocks the caller until it closes.
            return System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                var viewModel = _serviceProvider.GetRequiredService<IInvoiceNumberViewModel>();
                var invoiceNumberWindow = new InvoiceNumberWindow(viewModel);
                viewModel.SetCloseAction(result => invoiceNumberWindow.DialogResult = result);
                
                var dialogResult = invoiceNumberWindow.ShowDialog();
                
                // ShowDialog returns bool?, and only true counts as confirmed.
                return dialogResult == true ? viewModel.InvoiceNumber : null;
            });
        }
        catch (Exception e)
        {
            _log.DebugError(e);
            return null;
        }
    }
}
