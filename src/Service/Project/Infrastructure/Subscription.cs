/*
 * Connects the plugin's services to the host when it starts. It registers the cheque task
 * processor and the cash register factory, adds print-copy buttons to the closed and past order
 * screens, hooks document formatting, validates prepayment before a cheque and follows culture
 * changes. Each registration is collected in one CompositeDisposable, so Stop can release them
 * together. Start also creates a WPF application on a separate STA thread when none exists, and
 * Stop asks that application's dispatcher to shut down.
 */
namespace Resto.Front.Api.DalneNex.Service.Project.Infrastructure;

internal sealed class Subscription : IHostedService
{
    public Subscription(
        IPluginContextWrapper pluginContext,
        ICashRegisterFactory cashRegisterFactory,
        IPrepaymentValidator prepaymentValidator,
        IDocumentHandler documentHandler,
        IClosedOrderScreen closedOrderScreen,
        IChequeTaskProcessor chequeTaskProcessor)
    {
        _cashRegisterFactory = cashRegisterFactory;
        _prepaymentValidator = prepaymentValidator;
        _documentHandler = documentHandler;
        _closedOrderScreen = closedOrderScreen;
        _chequeTaskProcessor = chequeTaskProcessor;

        _subscriptions = new CompositeDisposable();
        _pluginContext = pluginContext;
    }

    /// <inheritdoc />
    public void Start()
    {
        Subscribe();
        InitializeUiDispatcher();
    }

    /// <inheritdoc />
    public void Stop()
    {
        Unsubscribe();
        ShutdownUiDispatcher();
    }

    private void Subscribe()
    {
        // Each registration handle returned by the host is kept in _subscriptions, so Unsubscribe
        // can dispose all of them at once.
        _subscriptions.Add(_pluginContext.Operation.RegisterChequeTaskProcessor(_chequeTaskProcessor));
        _subscriptions.Add(_pluginContext.Operation.AddButtonToClosedOrderScreen(
            Resources.Language.PrintCopy,
            x => _closedOrderScreen.PrintCopy(x.order, x.cashRegisterInfo, x.viewManager)));
        _subscriptions.Add(_pluginContext.Operation.AddButtonToPastOrderScreen(
            Resources.Language.PrintCopy,
            x => _closedOrderScreen.PrintCopy(x.pastOrder, x.viewManager)));
        _subscriptions.Add(_pluginContext.Operation.RegisterBeforeFormatDocumentHandler(
            x => _documentHandler.BeforeFormat(x.arg1, x.arg2)));
        _subscriptions.Add(_pluginContext.Notification.BeforeDoCheque.Subscribe(
            x =>
            {
                // An exception thrown by the validator here, such as its
                // OperationCanceledException, is not caught and leaves this handler.
                _prepaymentValidator.ValidateOrderClosing(x.order, x.paymentItems, x.operationService, x.viewManager);
            }));
        _subscriptions.Add(
            _pluginContext.Operation.RegisterCashRegisterFactory(_cashRegisterFactory));
        _subscriptions.Add(_pluginContext.Notification.CurrentCultureChanged.Subscribe(
            xc => { InitLocalization(xc.culture, xc.uiCulture); }));
    }
    private readonly ICashRegisterFactory _cashRegisterFactory;
    private readonly IPrepaymentValidator _prepaymentValidator;
    private readonly IDocumentHandler _documentHandler;
    private readonly IClosedOrderScreen _closedOrderScreen;
    private readonly IChequeTaskProcessor _chequeTaskProcessor;

    private void Unsubscribe()
    {
        _subscriptions.Dispose();
    }

    private readonly CompositeDisposable _subscriptions;
    private readonly IPluginContextWrapper _pluginContext;

    private void InitLocalization(CultureInfo? culture = null, CultureInfo? uiCulture = null)
    {
        // When neither culture is given, both values are read from the host terminal settings.
        if (culture == null && uiCulture == null)
        {
            var hostTerminalSettings = _pluginContext.Operation.GetHostTerminalSettings();
            culture = hostTerminalSettings.Culture;
            uiCulture = hostTerminalSettings.UICulture;
        }

        // The default thread cultures apply to threads created afterwards. The current thread
        // already exists, so its cultures are set directly.
        CultureInfo.DefaultThreadCurrentUICulture = uiCulture;
        CultureInfo.DefaultThreadCurrentCulture = culture;
        Thread.CurrentThread.CurrentUICulture = uiCulture;
        Thread.CurrentThread.CurrentCulture = culture;
    }
    
    /// <exclude />
    [MethodImpl(MethodImplOptions.Synchronized)]
    private static void InitializeUiDispatcher()
    {
        // Already initialized
        if (System.Windows.Application.Current != null)
            return;

        // The signal makes the caller wait until the new application raises Startup, so
        // Application.Current is set by the time this method returns.
        using var uiThreadStartedSignal = new ManualResetEvent(false);
        var uiThread = new Thread(() =>
        {
            // OnExplicitShutdown keeps the application running with no windows open until
            // ShutdownUiDispatcher requests shutdown.
            var app = new System.Windows.Application { ShutdownMode = System.Windows.ShutdownMode.OnExplicitShutdown };

            System.Windows.StartupEventHandler? onStartup = null;
            onStartup = (s, e) =>
            {
                uiThreadStartedSignal.Set();
                app.Startup -= onStartup;
            };
            app.Startup += onStartup;

            app.Run();
        });

        // WPF needs an STA thread for its UI objects and dispatcher.
        uiThread.SetApartmentState(ApartmentState.STA);
        uiThread.Start();
        uiThreadStartedSignal.WaitOne();
    }

    /// <exclude />
    [MethodImpl(MethodImplOptions.Synchronized)]
    private static void ShutdownUiDispatcher()
    {
        // If running, shut it down.
        System.Windows.Application.Current?.Dispatcher.BeginInvokeShutdown(System.Windows.Threading.DispatcherPriority.Normal);
    }
}
