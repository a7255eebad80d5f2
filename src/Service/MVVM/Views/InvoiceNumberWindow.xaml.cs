/*
 * Code-behind for the invoice number dialog, binding its XAML to the supplied view model.
 */
using System.Windows;
using Resto.Front.Api.DalneNex.Interfaces;

namespace Resto.Front.Api.DalneNex.Service.MVVM.Views;

public partial class InvoiceNumberWindow : Window
{
    public InvoiceNumberWindow(IInvoiceNumberViewModel invoiceNumberViewModel)
    {
        InitializeComponent();
        DataContext = invoiceNumberViewModel;
    }
}
