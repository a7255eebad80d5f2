/*
 * Exercises the storage classes and the send-config cache directly, in a TestHost that does not
 * load the plug-in. It checks when stored VAT rates are replaced, how transactions are looked up,
 * and how request URLs take the current settings.
 */
using System;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json;
using Resto.Front.Api.Data.Device.Settings;
using Resto.Front.Api.DalneNex.Enums;
using Resto.Front.Api.DalneNex.Models.Vat;
using Resto.Front.Api.DalneNex.Service.CashRegisterFactories;
using Resto.Front.Api.DalneNex.Service.Project;
using Resto.Front.Api.DalneNex.Service.Storages;
using Xunit;

namespace Resto.Front.Api.DalneNex.Tests;

public class StorageTests
{
    /// <summary>
    /// Builds a two-rate response: A with the given description and rate, and B fixed at 10
    /// percent.
    /// </summary>
    private static VatRateResponse Rates(string description, int rate) => JsonConvert.DeserializeObject<VatRateResponse>(
        $"{{\"items\":[{{\"id\":1,\"cash_register_id\":1,\"code\":\"A\",\"description\":\"{description}\",\"rate_percent\":{rate},\"is_active\":true}}," +
        "{\"id\":2,\"cash_register_id\":1,\"code\":\"B\",\"description\":\"Reduced\",\"rate_percent\":10,\"is_active\":true}]}");

    [Fact]
    public void VatRatesAreReplacedOnlyWhenTheirIdsCodesOrRatesChange()
    {
        using var host = new TestHost(loadPlugin: false);
        var storage = new Storage(new PluginContextWrapper());

        storage.SaveVatRateEntity(Rates("Standard", 20));
        // A change only in the description keeps the stored set, so "Standard" survives.
        storage.SaveVatRateEntity(Rates("Renamed", 20));
        var unchanged = storage.GetVatRateEntity().Items.OrderBy(x => x.Code).ToList();
        // A rate change from 20 to 21 replaces the stored set.
        storage.SaveVatRateEntity(Rates("Standard", 21));
        var replaced = storage.GetVatRateEntity().Items.OrderBy(x => x.Code).ToList();

        Assert.Equal("Standard", unchanged[0].Description);
        Assert.Equal(new[] { "A:21", "B:10" }, replaced.Select(x => $"{x.Code}:{x.RatePercent}"));
    }

    [Fact]
    public void TransactionsAreFoundLastByInvoiceNumberAndByOrderIdWithTheLinkedRefundOrder()
    {
        using var host = new TestHost(loadPlugin: false);
        var storage = new TransactionStorage(new PluginContextWrapper());
        var sale = Guid.NewGuid();
        var refund = Guid.NewGuid();
        // A random number from 100000 up, so that its negation in the null lookup below is never a
        // saved invoice.
        var invoice = new Random().Next(100000, int.MaxValue);

        storage.Save(sale, 7, invoice, "sale text");
        // Linking the refund to the sale before saving makes lookups by the refund's id return the
        // sale's receipt too, while the sale's own lookup returns only its own.
        storage.ResolveOriginalOrderId(sale, refund);
        storage.Save(refund, 8, invoice + 1, "refund text");

        Assert.Equal("refund text", storage.GetLast().ReceiptTxt);
        Assert.Equal(sale, storage.GetByInvoiceNumber(invoice).OrderId);
        Assert.Null(storage.GetByInvoiceNumber(-invoice));
        Assert.Equal(new[] { "sale text", "refund text" }, storage.GetByOrderId(refund).OrderBy(x => x.Id).Select(x => x.ReceiptTxt));
        Assert.Equal(new[] { "sale text" }, storage.GetByOrderId(sale).Select(x => x.ReceiptTxt));
        // A null order id yields an empty result rather than an error.
        Assert.Empty(storage.GetByOrderId(null));
    }

    [Fact]
    public void SendConfigUrlsTakeTheCurrentRegistrationAndCashRegisterIds()
    {
        using var host = new TestHost(loadPlugin: false);
        var wrapper = new PluginContextWrapper();
        var settings = new PluginCashRegisterSettings(wrapper, new Storage(wrapper));
        var cache = new SendConfigAttributeCache(settings);

        // A second InitializationCache after Update rebuilds the URLs, and the assertions see R-9
        // and 42 in them.
        cache.InitializationCache();
        settings.Update(new DeviceSettings
        {
            Settings =
            {
                new DeviceStringSetting { Name = "RegistrationIdSettings", Value = "R-9" },
                new DeviceStringSetting { Name = "CashRegisterIdSettings", Value = "42" },
            }
        });
        cache.InitializationCache();

        // Unknown gets no entry in the cache.
        Assert.False(cache.Cache.ContainsKey(SendType.Unknown));
        Assert.Equal(HttpMethod.Post, cache.Cache[SendType.Token].Method);
        Assert.Equal("oauth/token", cache.Cache[SendType.Token].Url);
        Assert.Equal(HttpMethod.Get, cache.Cache[SendType.VatRates].Method);
        Assert.Equal("api/v1/cash_registers/42/vat_rates", cache.Cache[SendType.VatRates].Url);
        Assert.Equal("api/v1/registrations/R-9/receipts", cache.Cache[SendType.Receipt].Url);
        Assert.Equal("api/v1/registrations/R-9/z_reports", cache.Cache[SendType.SendZ].Url);
    }
}
