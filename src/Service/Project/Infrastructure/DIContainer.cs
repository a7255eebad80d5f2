/*
 * Builds the plugin's service provider, registers its services with Subscription as the hosted
 * service, and starts the hosted services inside the constructor. Dispose stops them and then
 * disposes the provider, logging any failure in either step instead of rethrowing it.
 */
namespace Resto.Front.Api.DalneNex.Service.Project.Infrastructure;

internal class DIContainer : IDisposable
{
    private readonly ILog _log = PluginContext.Log;

    internal readonly ServiceProvider Services;

    internal DIContainer()
    {
        var services = new ServiceCollection();
        RegisterServices(services);
        Services = services.BuildServiceProvider();

        // Resolving the hosted services here creates Subscription and, through its constructor,
        // the services it depends on. An exception raised while starting leaves this constructor.
        Services.StartHost();
    }
    private void RegisterServices(IServiceCollection services)
    {
        // A transient registration gives a new instance on every resolution, while a singleton is
        // created once per provider.
        services.AddTransient<IInvoiceNumberWindowDialogService, InvoiceNumberWindowDialogService>();
        services.AddSingleton<IPluginCashRegisterSettings, PluginCashRegisterSettings>();
        services.AddSingleton<ISendConfigAttributeCache, SendConfigAttributeCache>();
        services.AddTransient<IInvoiceNumberViewModel, InvoiceNumberViewModel>();
        services.AddSingleton<IPluginContextWrapper, PluginContextWrapper>();
        services.AddSingleton<IPrepaymentValidator, PrepaymentValidator>();
        services.AddSingleton<ICashRegisterFactory, CashRegisterFactory>();
        services.AddSingleton<IChequeTaskProcessor, ChequeTaskProcessor>();
        services.AddSingleton<ITransactionStorage, TransactionStorage>();
        services.AddSingleton<IClosedOrderScreen, ClosedOrderScreen>();
        services.AddSingleton<IQueryInfoManager, QueryInfoManager>();
        services.AddSingleton<IDocumentHandler, DocumentHandler>();
        services.AddSingleton<IHttpSender, HttpSender>();
        services.AddSingleton<IPrinter, Printer>();
        services.AddSingleton<IStorage, Storage>();
        services.AddSingleton<IReport, Report>();

        services.AddHostedService<Subscription>();
    }
    
    public void Dispose()
    {
        try
        {
            Services.StopHost();
        }
        catch (Exception ex)
        {
            _log.DebugError(ex);
        }

        // This step has its own try so the provider is still disposed when stopping throws.
        try
        {
            Services.Dispose();
        }
        catch (Exception ex)
        {
            _log.DebugError(ex);
        }
    }
}
