// Stand-in for the POS host: the host's own objects that it hands to the plug-in.
using System;
using System.Collections.Generic;
using System.IO;
using Resto.Front.Api;
using Resto.Front.Api.Data.Device;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Print;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.UI;

namespace FrontHost
{
    public sealed class Order : IOrder
    {
        public Guid Id { get; set; }
        public int Number { get; set; }
        public OrderStatus Status { get; set; }
        public bool WasPrepaid { get; set; }
        public decimal FullSum { get; set; }
        public decimal ResultSum { get; set; }
        public List<PaymentItem> Payments { get; set; } = new List<PaymentItem>();
        IReadOnlyList<IPaymentItem> IOrder.Payments => Payments;
    }

    public sealed class PaymentItem : IPaymentItem
    {
        public Guid Id { get; set; } = Guid.NewGuid();
        public PaymentTypeKind Kind { get; set; }
        public PaymentStatus Status { get; set; }
        public bool IsPrepay { get; set; }
        public decimal Sum { get; set; }
        public PaymentAdditionalData AdditionalData { get; set; } = new PaymentAdditionalData();
    }

    public sealed class CashRegisterInfo : ICashRegisterInfo { public Guid Id { get; set; } }

    public sealed class PointOfSale : IPointOfSale
    {
        public CashRegisterInfo CashRegister { get; set; }
        ICashRegisterInfo IPointOfSale.CashRegister => CashRegister;
    }

    public sealed class PrinterRef : IPrinterQueueRef { public string Name { get; set; } }

    public sealed class User : IUser { public string Name { get; set; } }

    public sealed class OperationDataContext : IOperationDataContext
    {
        public string CustomData { get; set; }
        public string GetCustomData() => CustomData;
        public void SetCustomData(string data) => CustomData = data;
    }

    /// <summary>The host's popups, written to the output.</summary>
    public sealed class ViewManager : IViewManager
    {
        private readonly TextWriter _output;
        public ViewManager(TextWriter output) => _output = output;
        public List<string> Popups { get; } = new List<string>();
        /// <summary>
        /// Unlike a real host's popup, no window appears and nothing waits for the user: the
        /// message is only added to Popups and written as one line to the output.
        /// </summary>
        public void ShowErrorPopup(string message) => Show($"[popup error] {message}");
        public void ShowOkPopup(string title, string message) => Show($"[popup] {title}: {message}");
        private void Show(string line)
        {
            Popups.Add(line);
            _output.WriteLine(line);
        }
    }

    /// <summary>The host's log: one line a message, with its level.</summary>
    public sealed class HostLog : ILog
    {
        private readonly TextWriter _log;
        public HostLog(TextWriter log) => _log = log;
        public void Info(string message) => _log.WriteLine("[INFO] " + message);
        public void Warn(string message) => _log.WriteLine("[WARN] " + message);
        public void Error(string message) => _log.WriteLine("[ERROR] " + message);
    }

    public sealed class Integration : IPluginIntegrationService
    {
        private readonly string _dataDirectory;
        public Integration(string dataDirectory) => _dataDirectory = dataDirectory;
        public string GetDataStorageDirectoryPath() => _dataDirectory;
    }

    /// <summary>A button that a plug-in added to one of the host's screens.</summary>
    public sealed class Button<T>
    {
        public Button(string caption, Action<T> callback) => (Caption, Callback) = (caption, callback);
        public string Caption { get; }
        public Action<T> Callback { get; }
    }
}
