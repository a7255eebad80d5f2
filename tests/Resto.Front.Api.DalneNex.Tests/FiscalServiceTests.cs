using System;
using System.Linq;
using FiscalService;
using Resto.Front.Api.DalneNex.Service.Project;
using Resto.Front.Api.DalneNex.Service.Storages;
using Xunit;

namespace Resto.Front.Api.DalneNex.Tests;

/// <summary>
/// The register's jobs against the fiscal service stand-in, through the plug-in as its start joins it.
/// </summary>
public sealed class FiscalServiceTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for every test method, so each test gets a fresh port and its
    /// own service.
    /// </summary>
    private readonly int _port = TestHost.FreePort();
    private readonly FiscalServer _service;

    public FiscalServiceTests()
    {
        _service = TestHost.StartService(_port);
        // Runs before any TestHost is created in a test, so every start in it connects to this
        // service with client "client"; the last test calls it again to change that.
        TestHost.DeviceEnvironment(_port, "client");
    }

    public void Dispose() => _service.Dispose();

    /// <summary>The first start fetches and stores the rates; the next one offers them as tax items.</summary>
    private static TestHost WithRates()
    {
        using (var first = new TestHost())
            first.Run("device");
        var host = new TestHost();
        host.Run("device");
        return host;
    }

    /// <summary>A new start, so that no token of an earlier one is reused.</summary>
    private static string StartAndSell(int order)
    {
        using var host = new TestHost();
        return host.Run("device") + host.Run($"sale {order} Soup:1:10:20") + host.Run("z");
    }

    /// <summary>
    /// Returns the trimmed text after the first occurrence of from, up to the next occurrence of
    /// to; for example "Document no   12\n" with ("Document no", "\n") gives "12".
    /// </summary>
    private static string Between(string text, string from, string to)
    {
        var start = text.IndexOf(from, StringComparison.Ordinal) + from.Length;
        return text.Substring(start, text.IndexOf(to, start, StringComparison.Ordinal) - start).Trim();
    }

    [Fact]
    public void DeviceCreationStoresTheServicesRatesAndTheNextStartOffersThem()
    {
        using var host = WithRates();

        // Both lists are flattened to "code:rate:active" strings and sorted before comparing,
        // because neither source promises an order.
        var stored = new Storage(new PluginContextWrapper()).GetVatRateEntity().Items.Select(x => $"{x.Code}:{x.RatePercent}:{x.IsActive}");
        var offered = host.Host.DeviceSettings.FiscalRegisterTaxItems.Select(x => $"{x.Code}:{x.TaxPercent:0}:{x.IsActive}");
        Assert.Contains("A:20:True", stored);
        Assert.Equal(stored.OrderBy(x => x), offered.OrderBy(x => x));
    }

    [Fact]
    public void SaleIsRegisteredStoredAndPrintedAndItsRefundNamesItsDocument()
    {
        using var host = WithRates();

        // Soup 2×5.5 at 20 plus Tea 1×3 at 10 is 14; less the discount of 1 that is 13, paid as 6
        // cash and 7 card.
        var sale = host.Run("sale 8001 Soup:2:5.5:20 Tea:1:3:10 discount=1 cash=6 card=7");
        var saleResult = host.Host.LastResult;
        var refund = host.Run("refund 8002 8001 Tea:1:3:10");
        var secondRefund = host.Run("refund 8002 8001 Soup:1:5.5:20 card=5.5");

        var document = Between(sale, "Document no", "\n");
        Assert.Contains("[print Receipt printer]", sale);
        Assert.Contains($"[QR] doc={document};", sale);
        Assert.Equal(document, saleResult.DocumentNumber);
        Assert.Equal("1", saleResult.SessionNumber);
        Assert.Equal(6m, saleResult.CashSum);
        // The totalizers match the 13 spread in proportion to each line: 11×13/14 ≈ 10.21 for A
        // and 3×13/14 ≈ 2.79 for B.
        Assert.Equal(10.21m, saleResult.VatTotalizers["A"]);
        Assert.Equal(2.79m, saleResult.VatTotalizers["B"]);
        var stored = new TransactionStorage(new PluginContextWrapper()).GetByOrderId(host.Host.GetOrder(8001).Id).Single();
        Assert.Equal(int.Parse(document), stored.InvoiceNumber);
        Assert.Contains("TOTAL", stored.ReceiptTxt);
        // The sale leaves its document number under a key built from its order number, which both
        // refunds then name as the returned document.
        Assert.Equal(document, host.Host.Operations.CustomData["PRIROLINFiscalRegister-Return:8001"]);

        Assert.Equal(document, Between(refund, "Returned document", "\n"));
        Assert.Equal(document, Between(secondRefund, "Returned document", "\n"));
        // The expected 3 equals the sale's 6 in cash less the Tea refund's 3, so the card-paid
        // second refund leaves cash unchanged.
        Assert.Equal(3m, host.Host.LastResult.CashSum);
    }

    [Fact]
    public void PreBillGetsTaxIdsAndTheKeptHeaderAndIsPrinted()
    {
        using var host = WithRates();

        host.Run("format <doc><section name='header'><center>Welcome guest</center></section></doc>");
        var bill = host.Run("bill 8003 Cake:1:4:20 Juice:1:2:10");

        // The 20 and 10 percent lines are mapped to the stored rate codes A and B.
        Assert.Equal(new[] { "A", "B" }, host.Host.LastBillTask.Sales.Select(x => x.TaxId));
        Assert.Contains("PREORDER", bill);
        Assert.Contains("Welcome guest", bill);
    }

    [Fact]
    public void CashReportsAndTextChangeTheRegisterAndPrint()
    {
        using var host = WithRates();

        host.Run("payin 50");
        var afterPayIn = host.Host.LastResult.CashSum;
        host.Run("payout 20");
        var afterPayOut = host.Host.LastResult.CashSum;
        var tooMuch = host.Run("payout 1000");
        var x = host.Run("x");
        var z = host.Run("z");
        var text = host.Run("text Hello guest");

        Assert.Equal(50m, afterPayIn);
        Assert.Equal(30m, afterPayOut);
        // A withdrawal above the 30 balance is refused with both a popup and an error, and the
        // balance stays 30.
        Assert.Contains("[popup error] withdrawal 1000.00 exceeds the cash balance 30.00", tooMuch);
        Assert.Contains("Error: withdrawal 1000.00 exceeds the cash balance 30.00", tooMuch);
        Assert.Equal(30m, host.Host.LastResult.CashSum);
        Assert.Contains("[print Report printer]", x);
        Assert.Contains("X REPORT", x);
        Assert.Contains("[print Report printer]", z);
        Assert.Contains("Z REPORT", z);
        Assert.Contains("session 2", z);
        Assert.Contains("Hello guest", text);
    }

    [Fact]
    public void ChequesRejectedBeforeAnyRequest()
    {
        using var host = WithRates();

        // 7 percent has no stored rate, so the sale is refused before any request is made.
        Assert.Contains("Error: No tax has been set: Soup", host.Run("sale 8004 Soup:1:10:7"));
        Assert.Contains("Error: A sale with a negative total (containers) is prohibited", host.Run("sale 8005 Bottle:1:-5:20"));
        Assert.Contains("Error: Making prepayments is prohibited", host.Run("sale 8006 Soup:1:10:20 prepaid=4 cash=6"));
        Assert.Contains("Error: Returned document number is empty", host.Run("refund 8007 8999 Soup:1:10:20 cash=10"));
        // The four rejected cheques never reached the service, so the first document it registers
        // is still number 1.
        Assert.Contains("Document no                              1", host.Run("text first document"));
    }

    [Fact]
    public void RefusedTokenOrUnreachableServiceIsReportedWithoutCrashing()
    {
        // The throwaway start stores the rates first, so both following failures come from the
        // token step alone.
        WithRates().Dispose();
        // With the third argument "wrong" the service refuses the token request.
        TestHost.DeviceEnvironment(_port, "client", "wrong");
        var refused = StartAndSell(8008);
        // A new free port has no service listening, so the service is unreachable.
        TestHost.DeviceEnvironment(TestHost.FreePort(), "client");
        var unreachable = StartAndSell(8009);

        foreach (var output in new[] { refused, unreachable })
        {
            Assert.Contains("[message] Resto.Front.Api.DalneNex: Error receiving the access token of the fiscal service", output);
            Assert.Contains("Error: Error receiving the access token of the fiscal service", output);
            // Neither a print nor a cash sum may appear, since the sale must stop at the token
            // error.
            Assert.DoesNotContain("[print", output);
            Assert.DoesNotContain("cash sum", output);
        }
    }
}
