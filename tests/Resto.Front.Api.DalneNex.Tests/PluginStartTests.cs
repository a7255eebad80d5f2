/*
 * Starts the plug-in in a TestHost the way the host does, with no reachable fiscal service. It
 * then checks what the start registers, the copy buttons, direct IO, the format handler, the
 * prepayment check, refund linking and culture changes. WithDevice points the device at an unused
 * port with an empty client id and runs the device command. AddOrder puts orders into the host's
 * list so that commands can find them by number.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using FrontHost;
using Resto.Front.Api.Data.Device;
using Resto.Front.Api.Data.Device.Tasks;
using Resto.Front.Api.DalneNex.Service.Project;
using Resto.Front.Api.DalneNex.Service.Storages;
using Xunit;

namespace Resto.Front.Api.DalneNex.Tests;

/// <summary>
/// The jobs that need no fiscal service, started as the host starts them.
/// </summary>
public class PluginStartTests
{
    private static TestHost WithDevice()
    {
        // An empty client id means no request is sent, so the unused port is never contacted.
        TestHost.DeviceEnvironment(TestHost.FreePort(), clientId: "");
        var host = new TestHost();
        host.Run("device");
        return host;
    }

    private static Order AddOrder(TestHost host, int number)
    {
        var order = new Order { Id = Guid.NewGuid(), Number = number, Status = Resto.Front.Api.Data.Orders.OrderStatus.Closed };
        host.Host.Operations.Orders.Add(order);
        return order;
    }

    [Fact]
    public void StartRegistersFactoryProcessorButtonsAndFormatHandlerBeforeItsWpfStepFails()
    {
        using var host = new TestHost();

        var operations = host.Host.Operations;
        // Every registration below has already happened, even though the start's WPF step fails.
        Assert.StartsWith("Plug-in start:", host.Output.ToString());
        Assert.Equal("Resto.Front.Api.DalneNex", operations.CashRegisterFactory.FactoryCode);
        Assert.NotNull(operations.ChequeTaskProcessor);
        Assert.Equal("Print copy", operations.ClosedOrderButton.Caption);
        Assert.Equal("Print copy", operations.PastOrderButton.Caption);
        Assert.NotNull(operations.BeforeFormatHandler);
    }

    [Fact]
    public void DeviceWithNoClientIdSendsNothingAndOffersStoredRatesOrThePlaceholder()
    {
        using var host = WithDevice();

        var stored = new Storage(new PluginContextWrapper()).GetVatRateEntity();
        // Stored rates may come from another test; when none are stored, only the placeholder code
        // "-1" is offered.
        var expected = stored == null ? new[] { "-1" } : stored.Items.Select(x => x.Code).ToArray();
        var offered = host.Host.DeviceSettings.FiscalRegisterTaxItems.Select(x => x.Code).ToArray();
        Assert.Equal(expected.OrderBy(x => x), offered.OrderBy(x => x));
        Assert.Empty(host.Host.Operations.ErrorMessages);
        Assert.Equal(State.Work, host.Host.CashRegister.GetDeviceInfo().State);
    }

    [Fact]
    public void CopyButtonsReprintStoredReceiptsAndSaySoWhenThereAreNone()
    {
        using var host = WithDevice();
        var order = AddOrder(host, 7001);
        AddOrder(host, 7002);
        // The stored line "QR:center:doc=1" is printed as a QR code, which the output shows as
        // "[QR] doc=1".
        new TransactionStorage(new PluginContextWrapper()).Save(order.Id, 7001, 1, "Stored receipt\nQR:center:doc=1");

        var copy = host.Run("copy 7001");
        var pastCopy = host.Run("pastcopy 7001");
        // Order 7002 exists but has no stored receipt, so only an error popup appears and nothing
        // is printed.
        var none = host.Run("pastcopy 7002");

        Assert.Contains("Stored receipt", copy);
        Assert.Contains("[QR] doc=1", copy);
        Assert.Contains("[popup] Print copy: Receipt printed", copy);
        Assert.Contains("Stored receipt", pastCopy);
        Assert.Contains("[popup error] No receipts were found for this order", none);
        Assert.DoesNotContain("[print", none);
    }

    [Fact]
    public void DirectIoPrintsTheLastReceiptAndAnswersErrorsForUnknownCodesAndTheMissingWindow()
    {
        using var host = WithDevice();
        new TransactionStorage(new PluginContextWrapper()).Save(Guid.NewGuid(), 7003, 2, "Last receipt");

        var last = host.Run("io PrintLastReceipt");
        var unknown = host.Run("io Bogus");
        // Printing by invoice number needs a window that is missing here, so the command answers
        // with an error.
        var byNumber = host.Run("io PrintBeInvoiceNumber");

        Assert.Contains("Last receipt", last);
        Assert.Contains("Message: Receipt printed", last);
        Assert.Contains("ERROR: ERROR Get QueryInfoType", unknown);
        Assert.StartsWith("Error: ", byNumber);
        // Only these two commands are advertised, so "Bogus" is unknown.
        Assert.Equal(new[] { "PrintLastReceipt", "PrintBeInvoiceNumber" }, host.Host.CashRegister.GetQueryInfo().SupportedCommands.Select(x => x.Code));
    }

    [Fact]
    public void BeforeFormatEmptiesTheNoPrintTemplateAndKeepsOtherDocuments()
    {
        using var host = new TestHost();

        var suppressed = host.Run("format <doc><section name='noprint'><left>Hidden</left></section></doc>");
        var kept = host.Run("format <doc><section name='body'><left>Shown</left></section></doc>");

        // A document with a noprint section is emptied, and any other document is returned
        // unchanged.
        Assert.Equal("<doc />", suppressed.Trim());
        Assert.Equal("<doc><section name=\"body\"><left>Shown</left></section></doc>", kept.Trim());
    }

    [Fact]
    public void ClosingAnOrderWhosePrepaymentEqualsItsDiscountedTotalIsCancelled()
    {
        using var host = WithDevice();

        // Soup at 10 less the discount of 2 is 8, which equals the prepayment, so closing is
        // cancelled and the order stays NotClosed.
        var output = host.Run("sale 7004 Soup:1:10:20 discount=2 prepaid=8");

        Assert.Contains("Cancelled: The prepayment equals the order total", output);
        Assert.Equal(Resto.Front.Api.Data.Orders.OrderStatus.NotClosed, host.Host.GetOrder(7004).Status);
    }

    [Fact]
    public void ProcessorLinksARefundOrderToTheOriginalOrdersReceipt()
    {
        using var host = new TestHost();
        var storage = new TransactionStorage(new PluginContextWrapper());
        var original = Guid.NewGuid();
        var refund = new ChequeTask { IsRefund = true, OrderId = Guid.NewGuid() };
        storage.Save(original, 7009, 3, "Original receipt");

        // Called directly with PastOrderId set, so the refund order is linked to the original
        // order's stored receipt.
        host.Host.Operations.ChequeTaskProcessor.BeforeDoChequeAction(refund, new CashRegisterInfo(),
            new CashRegisterChequeExtensions { PastOrderId = original }, host.Host.ViewManager);

        Assert.Equal("Original receipt", storage.GetByOrderId(refund.OrderId).Single().ReceiptTxt);
    }

    [Fact]
    public void CultureChangeSetsTheThreadCultures()
    {
        using var host = new TestHost();
        try
        {
            host.Run("culture de-DE");

            Assert.Equal("de-DE", Thread.CurrentThread.CurrentCulture.Name);
            Assert.Equal("de-DE", Thread.CurrentThread.CurrentUICulture.Name);
            Assert.Equal("de-DE", CultureInfo.DefaultThreadCurrentCulture.Name);
        }
        finally
        {
            // The defaults are process-wide, so they are reset to keep de-DE from leaking into
            // later tests.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = null;
            Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;
        }
    }
}
