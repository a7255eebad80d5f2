// Stand-in for the POS host: the operation and notification services that the plug-in reaches through PluginContext.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Resto.Front.Api;
using Resto.Front.Api.Data.Device;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Print;
using Resto.Front.Api.Devices;
using Resto.Front.Api.UI;

namespace FrontHost
{
    public sealed class Operations : IOperationService
    {
        private readonly TextWriter _output;
        public Operations(TextWriter output) => _output = output;
        public ICashRegisterFactory CashRegisterFactory { get; private set; }
        public IChequeTaskProcessor ChequeTaskProcessor { get; private set; }
        public Button<(IOrder order, ICashRegisterInfo cashRegisterInfo, IViewManager viewManager)> ClosedOrderButton { get; private set; }
        public Button<(PastOrder pastOrder, IViewManager viewManager)> PastOrderButton { get; private set; }
        public Func<(Guid arg1, Document arg2), Document> BeforeFormatHandler { get; private set; }

        public List<Order> Orders { get; } = new List<Order>();
        public List<PointOfSale> PointsOfSale { get; } = new List<PointOfSale>();
        public Dictionary<Guid, DeviceInfo> DeviceInfos { get; } = new Dictionary<Guid, DeviceInfo>();
        public Dictionary<string, string> CustomData { get; } = new Dictionary<string, string>();
        public List<string> ErrorMessages { get; } = new List<string>();
        public List<Document> Printed { get; } = new List<Document>();
        public PrinterRef ReceiptPrinter { get; set; } = new PrinterRef { Name = "Receipt printer" };
        public PrinterRef ReportPrinter { get; set; } = new PrinterRef { Name = "Report printer" };

        public IDisposable RegisterChequeTaskProcessor(IChequeTaskProcessor processor) => Keep(processor, () => ChequeTaskProcessor, v => ChequeTaskProcessor = v);
        public IDisposable RegisterCashRegisterFactory(ICashRegisterFactory factory) => Keep(factory, () => CashRegisterFactory, v => CashRegisterFactory = v);
        public IDisposable AddButtonToClosedOrderScreen(string caption, Action<(IOrder order, ICashRegisterInfo cashRegisterInfo, IViewManager viewManager)> callback) =>
            Keep(new Button<(IOrder, ICashRegisterInfo, IViewManager)>(caption, callback), () => ClosedOrderButton, v => ClosedOrderButton = v);
        public IDisposable AddButtonToPastOrderScreen(string caption, Action<(PastOrder pastOrder, IViewManager viewManager)> callback) =>
            Keep(new Button<(PastOrder, IViewManager)>(caption, callback), () => PastOrderButton, v => PastOrderButton = v);
        public IDisposable RegisterBeforeFormatDocumentHandler(Func<(Guid arg1, Document arg2), Document> handler) => Keep(handler, () => BeforeFormatHandler, v => BeforeFormatHandler = v);

        /// <summary>Keeps a registration; disposing what is returned removes it, unless something replaced it since.</summary>
        private static IDisposable Keep<T>(T value, Func<T> current, Action<T> set) where T : class
        {
            set(value);
            return new Unsubscriber(() => { if (current() == value) set(null); });
        }

        public HostTerminalSettings GetHostTerminalSettings() =>
            new HostTerminalSettings { Culture = CultureInfo.CurrentCulture, UICulture = CultureInfo.CurrentUICulture };

        public IEnumerable<IPointOfSale> GetHostTerminalPointsOfSale() => PointsOfSale.ToList();
        public DeviceInfo GetDeviceInfo(Guid deviceId) => DeviceInfos.TryGetValue(deviceId, out var info) ? info : null;

        public IPrinterQueueRef TryGetReceiptChequePrinter(bool throwOnMissing = false) =>
            ReceiptPrinter ?? (throwOnMissing ? throw new InvalidOperationException("No receipt printer.") : (IPrinterQueueRef)null);
        public IPrinterQueueRef GetReportPrinter() => ReportPrinter;

        /// <summary>
        /// Unlike a real host, which sends the document to the printer, this stub only records it
        /// in Printed and writes the printer name and one rendered line per markup element to the
        /// output; cutPaper is ignored and the result is always true.
        /// </summary>
        public bool Print(IPrinterQueueRef printer, Document document, bool cutPaper)
        {
            Printed.Add(document);
            _output.WriteLine($"[print {printer?.Name}]");
            foreach (var line in Render(document?.Markup))
                _output.WriteLine(line);
            return true;
        }

        /// <summary>One line per element of printer markup; wrapping (font, section) elements are unwrapped.</summary>
        public static IEnumerable<string> Render(XElement element)
        {
            if (element == null)
                yield break;
            if (element.HasElements)
            {
                foreach (var line in element.Elements().SelectMany(Render))
                    yield return line;
                yield break;
            }
            switch (element.Name.LocalName)
            {
                case "qrcode": yield return "[QR] " + element.Value; break;
                case "pair": yield return $"{(string)element.Attribute("left")} {(string)element.Attribute("right")}"; break;
                case "line": yield return new string('-', 32); break;
                case "doc": break;
                default: yield return element.Value; break;
            }
        }

        public IOrder TryGetOrderById(Guid orderId) => Orders.FirstOrDefault(order => order.Id == orderId);
        public void AddOrUpdateCustomData(string key, string value) => CustomData[key] = value;

        /// <summary>
        /// This stub only records the message and writes it with its source to the output, ignoring
        /// displayTime, where a real host shows the message on the terminal screen for that long.
        /// </summary>
        public void AddErrorMessage(string message, string source, TimeSpan displayTime)
        {
            ErrorMessages.Add(message);
            _output.WriteLine($"[message] {source}: {message}");
        }
    }

    public sealed class Notifications : INotificationService
    {
        public Notification<(IOrder order, IReadOnlyCollection<IPaymentItem> paymentItems, IOperationService operationService, IViewManager viewManager)> BeforeDoCheque { get; }
            = new Notification<(IOrder, IReadOnlyCollection<IPaymentItem>, IOperationService, IViewManager)>();
        public Notification<(CultureInfo culture, CultureInfo uiCulture)> CurrentCultureChanged { get; }
            = new Notification<(CultureInfo, CultureInfo)>();
        public Resolver<IOrder, IPointOfSale> BillChequePosResolving { get; } = new Resolver<IOrder, IPointOfSale>();
    }
}
