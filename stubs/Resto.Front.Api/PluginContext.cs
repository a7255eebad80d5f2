// Stand-in for the host SDK (Resto.Front.Api): the plug-in's entry points into its host.
// The host stand-in (stubs/FrontHost) fills the static properties of PluginContext.
using System;
using System.Collections.Generic;
using System.Globalization;
using Resto.Front.Api.Data.Device;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Print;
using Resto.Front.Api.Devices;
using Resto.Front.Api.UI;

namespace Resto.Front.Api
{
    public static class PluginContext
    {
        public static ILog Log { get; set; }
        public static IOperationService Operations { get; set; }
        public static INotificationService Notifications { get; set; }
        public static IPluginIntegrationService Integration { get; set; }
    }

    /// <summary>The class of a plug-in that the host constructs with its parameterless constructor.</summary>
    public interface IFrontPlugin : IDisposable
    {
    }

    public interface ILog
    {
        void Info(string message);
        void Warn(string message);
        void Error(string message);
    }

    public interface IPluginIntegrationService
    {
        string GetDataStorageDirectoryPath();
    }

    public interface IOperationDataContext
    {
        string GetCustomData();
        void SetCustomData(string data);
    }

    public sealed class HostTerminalSettings
    {
        public CultureInfo Culture { get; set; }
        public CultureInfo UICulture { get; set; }
    }

    public interface IOperationService
    {
        IDisposable RegisterChequeTaskProcessor(IChequeTaskProcessor processor);
        IDisposable RegisterCashRegisterFactory(ICashRegisterFactory factory);
        IDisposable AddButtonToClosedOrderScreen(string caption, Action<(IOrder order, ICashRegisterInfo cashRegisterInfo, IViewManager viewManager)> callback);
        IDisposable AddButtonToPastOrderScreen(string caption, Action<(PastOrder pastOrder, IViewManager viewManager)> callback);
        IDisposable RegisterBeforeFormatDocumentHandler(Func<(Guid arg1, Document arg2), Document> handler);
        HostTerminalSettings GetHostTerminalSettings();
        IEnumerable<IPointOfSale> GetHostTerminalPointsOfSale();
        DeviceInfo GetDeviceInfo(Guid deviceId);
        IPrinterQueueRef TryGetReceiptChequePrinter(bool throwOnMissing = false);
        IPrinterQueueRef GetReportPrinter();
        bool Print(IPrinterQueueRef printer, Document document, bool cutPaper);
        IOrder TryGetOrderById(Guid orderId);
        void AddOrUpdateCustomData(string key, string value);
        void AddErrorMessage(string message, string source, TimeSpan displayTime);
    }

    public interface INotificationService
    {
        Notification<(IOrder order, IReadOnlyCollection<IPaymentItem> paymentItems, IOperationService operationService, IViewManager viewManager)> BeforeDoCheque { get; }
        Notification<(CultureInfo culture, CultureInfo uiCulture)> CurrentCultureChanged { get; }
        Resolver<IOrder, IPointOfSale> BillChequePosResolving { get; }
    }

    /// <summary>A host event: plug-ins subscribe, the host raises it.</summary>
    public sealed class Notification<T>
    {
        private readonly List<Action<T>> _handlers = new List<Action<T>>();

        public IDisposable Subscribe(Action<T> handler)
        {
            _handlers.Add(handler);
            return new Unsubscriber(() => _handlers.Remove(handler));
        }

        public void Raise(T value)
        {
            foreach (var handler in _handlers.ToArray())
                handler(value);
        }
    }

    /// <summary>A host question that the last subscribed plug-in answers.</summary>
    public sealed class Resolver<TArg, TResult>
    {
        private readonly List<Func<TArg, TResult>> _handlers = new List<Func<TArg, TResult>>();

        public IDisposable Subscribe(Func<TArg, TResult> handler)
        {
            _handlers.Add(handler);
            return new Unsubscriber(() => _handlers.Remove(handler));
        }

        public TResult Resolve(TArg value)
        {
            if (_handlers.Count == 0)
                throw new InvalidOperationException("Nothing is subscribed.");
            return _handlers[_handlers.Count - 1](value);
        }
    }

    public sealed class Unsubscriber : IDisposable
    {
        private Action _dispose;

        public Unsubscriber(Action dispose) => _dispose = dispose;

        public void Dispose()
        {
            _dispose?.Invoke();
            _dispose = null;
        }
    }
}
