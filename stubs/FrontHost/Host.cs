// Stand-in for the POS host: loads the plug-in, keeps what it registered and runs the till's commands against it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using Resto.Front.Api;
using Resto.Front.Api.Data.Device;
using Resto.Front.Api.Data.Device.Results;
using Resto.Front.Api.Data.Device.Settings;
using Resto.Front.Api.Data.Device.Tasks;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Print;
using Resto.Front.Api.Devices;

namespace FrontHost
{
    public sealed class Host : IDisposable
    {
        public const string PluginFileName = "Resto.Front.Api.DalneNex.dll";

        private static readonly (string Setting, string Variable)[] EnvironmentSettings =
        {
            ("EndpointSetting", "FRONT_ENDPOINT"), ("ClientIdSettings", "FRONT_CLIENT_ID"), ("ClientSecretSettings", "FRONT_CLIENT_SECRET"),
            ("RegistrationIdSettings", "FRONT_REGISTRATION_ID"), ("CashRegisterIdSettings", "FRONT_CASH_REGISTER_ID"),
        };

        private readonly TextWriter _output;
        private readonly Dictionary<string, (string Usage, Action<string, string[]> Run)> _commands = new Dictionary<string, (string, Action<string, string[]>)>();
        private readonly Dictionary<Guid, ICashRegister> _devices = new Dictionary<Guid, ICashRegister>();
        private readonly User _cashier = new User { Name = "Cashier" };

        public Host(TextWriter output, TextWriter log, string dataDirectory)
        {
            _output = output;
            Directory.CreateDirectory(dataDirectory);
            PluginContext.Log = new HostLog(log);
            PluginContext.Integration = new Integration(dataDirectory);
            PluginContext.Operations = Operations = new Operations(output);
            PluginContext.Notifications = Notifications = new Notifications();
            ViewManager = new ViewManager(output);
            AddCommands();
        }

        public Operations Operations { get; }
        public Notifications Notifications { get; }
        public ViewManager ViewManager { get; }
        /// <summary>The plug-in object, when its constructor returned.</summary>
        public IFrontPlugin Plugin { get; private set; }
        /// <summary>The device made by the latest <c>device</c> command.</summary>
        public ICashRegister CashRegister { get; private set; }
        /// <summary>The host's copy of that device's settings, as passed to Create or Setup.</summary>
        public CashRegisterSettings DeviceSettings => CashRegister == null ? null : (CashRegisterSettings)Operations.GetDeviceInfo(CashRegister.DeviceId)?.Settings;
        public IReadOnlyList<Order> Orders => Operations.Orders;
        public ChequeTask LastChequeTask { get; private set; }
        public BillTask LastBillTask { get; private set; }
        public CashRegisterResult LastResult { get; private set; }

        public Order GetOrder(int number) => Operations.Orders.FirstOrDefault(order => order.Number == number);

        public void LoadPlugin()
        {
            var path = Path.Combine(Path.GetDirectoryName(typeof(Host).Assembly.Location), PluginFileName);
            var assembly = Assembly.LoadFrom(File.Exists(path) ? path : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, PluginFileName));
            Type[] types;
            try { types = assembly.GetTypes(); }
            catch (ReflectionTypeLoadException e) { types = e.Types; } // under Mono the plug-in's WPF types cannot load
            var type = types.FirstOrDefault(t => t != null && t.IsPublic && t.IsClass && !t.IsAbstract && typeof(IFrontPlugin).IsAssignableFrom(t))
                ?? throw new InvalidOperationException($"{PluginFileName} has no public class implementing IFrontPlugin.");
            try
            {
                Plugin = (IFrontPlugin)Activator.CreateInstance(type);
            }
            catch (Exception e)
            {
                // Under Mono the plug-in's start fails at its WPF step, after it registered everything: go on with that.
                _output.WriteLine("Plug-in start: " + Innermost(e));
                PluginContext.Log.Warn("Plug-in start failed: " + e);
            }
        }

        public void Execute(string line)
        {
            line = line?.Trim() ?? "";
            if (line.Length == 0) return;
            var space = line.IndexOf(' ');
            var name = (space < 0 ? line : line.Substring(0, space)).ToLowerInvariant();
            var rest = space < 0 ? "" : line.Substring(space + 1).Trim();
            if (!_commands.TryGetValue(name, out var command))
            {
                _output.WriteLine($"Unknown command '{name}': type help");
                return;
            }
            try
            {
                command.Run(rest, rest.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries));
            }
            catch (UsageException)
            {
                _output.WriteLine("Usage: " + command.Usage);
            }
            catch (Exception e)
            {
                _output.WriteLine("Error: " + Innermost(e));
                PluginContext.Log.Error($"{name}: {e}");
            }
        }

        public void Dispose()
        {
            Plugin?.Dispose();
            Plugin = null;
            foreach (var device in _devices.Values) device.Dispose();
            _devices.Clear();
        }

        private void AddCommands()
        {
            void Add(string usage, Action<string, string[]> run) => _commands[usage.Split(' ')[0]] = (usage, run);
            Add("help", (r, a) => SayAll(_commands.Values.Select(c => "  " + c.Usage)));
            Add("quit", (r, a) => { });
            Add("device", (r, a) => MakeDevice());
            Add("sale <order> <name:quantity:price:vat%>... [cash=N] [card=N] [discount=N] [prepaid=N]", (r, a) => Cheque(a, false));
            Add("refund <order> <original order> <name:quantity:price:vat%>... [cash=N] [card=N]", (r, a) => Cheque(a, true));
            Add("bill <order> <name:quantity:price:vat%>...", (r, a) => Bill(a));
            Add("payin <sum>", (r, a) => Show(Device().DoPayIn(new PayInTask { Sum = Dec(At(a, 0)) }, _cashier, ViewManager)));
            Add("payout <sum>", (r, a) => Show(Device().DoPayOut(new PayOutTask { Sum = Dec(At(a, 0)) }, _cashier, ViewManager)));
            Add("x", (r, a) => Show(Device().DoXReport(new XReportTask(), _cashier, ViewManager)));
            Add("z", (r, a) => Show(Device().DoZReport(null, new ZReportTask(), _cashier, ViewManager)));
            Add("open", (r, a) => Show(Device().DoOpenSession(new OpenSessionTask(), _cashier, ViewManager)));
            Add("data", (r, a) => Show(Device().GetCashRegisterData()));
            Add("status", (r, a) =>
            {
                var status = Device().GetCashRegisterStatus(new GetCashRegisterStatusTask());
                Say($"error code {status.ErrorCode}, session status {status.SessionStatus}, status bar {status.StatusBarInfo}");
            });
            Add("info", (r, a) => SayAll(Device().GetQueryInfo()?.SupportedCommands?.Select(c => $"{c.Code}: {c.Name}")));
            Add("params", (r, a) =>
            {
                var parameters = Device().GetCashRegisterDriverParameters();
                SayAll(typeof(CashRegisterDriverParameters).GetProperties().Select(p => $"{p.Name} = {p.GetValue(parameters)}"));
            });
            Add("devinfo", (r, a) =>
            {
                var info = Device().GetDeviceInfo();
                Say($"state {info.State}, comment {info.Comment}");
                SayAll(info.Settings?.Settings.Select(s => $"  {s.Name} = {(s as DeviceStringSetting)?.Value ?? (s as DeviceBooleanSetting)?.Value.ToString()}"));
            });
            Add("text <words>", (r, a) =>
            {
                var device = Device();
                var document = new Document { Markup = new XElement("doc", new XElement("left", r.Length > 0 ? r : throw new UsageException())) };
                Show(device.PrintText(new PrintTextTask { Document = document }, _cashier, ViewManager));
            });
            Add("io <command code>", (r, a) =>
            {
                var result = Device().DirectIo(new DirectIoTask { CommandCode = At(a, 0) }, _cashier, ViewManager);
                SayAll(result?.Values?.Select(pair => $"{pair.Key}: {pair.Value}"));
                SayAll(Operations.Render(result?.Document?.Markup).Select(documentLine => "  " + documentLine));
            });
            Add("copy <order>", (r, a) => Press(Operations.ClosedOrderButton, "closed-order", (KnownOrder(At(a, 0)), CashRegister == null ? null : Info(), ViewManager)));
            Add("pastcopy <order>", (r, a) => Press(Operations.PastOrderButton, "past-order", (new PastOrder { OrderId = KnownOrder(At(a, 0)).Id }, ViewManager)));
            Add("format <xml>", (r, a) =>
            {
                XElement markup;
                try { markup = XElement.Parse(r); }
                catch (XmlException) { throw new UsageException(); }
                var handler = Operations.BeforeFormatHandler ?? throw new InvalidOperationException("No before-format handler is registered.");
                Say($"{handler((Guid.Empty, new Document { Markup = markup }))?.Markup?.ToString(SaveOptions.DisableFormatting)}");
            });
            Add("setup <name=value>...", (r, a) => Setup(a));
            Add("culture <name>", (r, a) =>
            {
                CultureInfo culture;
                try { culture = new CultureInfo(At(a, 0)); }
                catch (CultureNotFoundException) { throw new UsageException(); }
                Notifications.CurrentCultureChanged.Raise((culture, culture));
                Say($"culture {Thread.CurrentThread.CurrentCulture.Name}, UI culture {Thread.CurrentThread.CurrentUICulture.Name}");
            });
            Add("stop", (r, a) =>
            {
                var device = Device();
                device.Stop();
                device.RemoveDevice();
                Say($"device {device.DeviceId} stopped and removed");
                if (Plugin == null) Say($"no plug-in object to dispose (its constructor did not return)");
                Plugin?.Dispose();
                Plugin = null;
            });
        }

        private void MakeDevice()
        {
            var factory = Operations.CashRegisterFactory ?? throw new InvalidOperationException("No cash-register factory is registered.");
            var settings = Copy(factory.DefaultDeviceSettings);
            foreach (var (name, variable) in EnvironmentSettings)
            {
                var value = Environment.GetEnvironmentVariable(variable);
                if (!string.IsNullOrEmpty(value) && settings.Settings.FirstOrDefault(s => s.Name == name) is DeviceStringSetting setting)
                    setting.Value = value;
            }
            var deviceId = settings.DeviceId = Guid.NewGuid();
            Operations.DeviceInfos[deviceId] = new DeviceInfo { Settings = settings };
            var device = _devices[deviceId] = CashRegister = factory.Create(deviceId, settings);
            Operations.PointsOfSale.Add(new PointOfSale { CashRegister = new CashRegisterInfo { Id = deviceId } });
            device.Start();
            Say($"device {deviceId} ({device.DeviceName}) started");
            SayAll(settings.FiscalRegisterTaxItems?.Select(tax => FormattableString.Invariant($"  tax {tax.Code}: {tax.TaxPercent}% {tax.Name}, active {tax.IsActive}")));
            SayAll(settings.FiscalRegisterPaymentTypes?.Select(payment => $"  payment type {payment.Id}: {payment.Name}"));
        }

        private void Setup(string[] args)
        {
            var device = Device();
            var settings = Copy(DeviceSettings);
            foreach (var arg in args.Length > 0 ? args : throw new UsageException())
            {
                var equals = arg.IndexOf('=');
                var name = equals > 0 ? arg.Substring(0, equals) : throw new UsageException();
                var value = arg.Substring(equals + 1);
                switch (settings.Settings.FirstOrDefault(s => s.Name == name))
                {
                    case DeviceStringSetting text: text.Value = value; break;
                    case DeviceBooleanSetting flag when bool.TryParse(value, out var b): flag.Value = b; break;
                    case null: throw new InvalidOperationException($"The device has no setting {name}.");
                    default: throw new UsageException();
                }
            }
            Operations.DeviceInfos[device.DeviceId].Settings = settings;
            device.Setup(settings);
            Say($"device {device.DeviceId} set up: {string.Join(", ", args)}");
        }

        private sealed class OrderArgs
        {
            public readonly List<(string Name, decimal Quantity, decimal Price, decimal Vat)> Items = new List<(string, decimal, decimal, decimal)>();
            public decimal? Cash, Card;
            public decimal Discount, Prepaid;
        }

        private static OrderArgs ParseOrderArgs(IEnumerable<string> args)
        {
            var parsed = new OrderArgs();
            foreach (var arg in args)
            {
                var value = arg.Substring(arg.IndexOf('=') + 1);
                switch (arg.Split('=')[0].ToLowerInvariant())
                {
                    case "cash": parsed.Cash = Dec(value); continue;
                    case "card": parsed.Card = Dec(value); continue;
                    case "discount": parsed.Discount = Dec(value); continue;
                    case "prepaid": parsed.Prepaid = Dec(value); continue;
                }
                var parts = arg.Split(':');
                var n = parts.Length >= 4 ? parts.Length : throw new UsageException();
                parsed.Items.Add((string.Join(":", parts.Take(n - 3)), Dec(parts[n - 3]), Dec(parts[n - 2]), Dec(parts[n - 1].TrimEnd('%'))));
            }
            return parsed.Items.Count > 0 ? parsed : throw new UsageException();
        }

        private Order MakeOrder(int number, OrderArgs args, bool isRefund = false)
        {
            var order = GetOrder(number);
            if (order == null)
                Operations.Orders.Add(order = new Order { Id = Guid.NewGuid(), Number = number });
            else if (order.Status == OrderStatus.Closed && !isRefund)
                throw new InvalidOperationException($"Order {number} is already closed.");
            order.FullSum = args.Items.Sum(item => item.Quantity * item.Price);
            order.ResultSum = order.FullSum - args.Discount;
            order.WasPrepaid = false;
            order.Payments.Clear();
            return order;
        }

        /// <summary>Sale lines; the discount is split over them by their sums, the rest on the last line, so no cheque-level discount is left.</summary>
        private List<ChequeSale> Sales(OrderArgs args, bool withTaxIds)
        {
            var taxes = DeviceSettings?.FiscalRegisterTaxItems ?? new List<FiscalRegisterTaxItem>();
            var total = args.Items.Sum(item => item.Quantity * item.Price);
            var discountLeft = args.Discount;
            return args.Items.Select((item, i) =>
            {
                var discount = i == args.Items.Count - 1 || total == 0
                    ? discountLeft
                    : Math.Round(args.Discount * item.Quantity * item.Price / total, 2, MidpointRounding.AwayFromZero);
                discountLeft -= discount;
                return new ChequeSale
                {
                    Name = item.Name, Code = (i + 1).ToString(CultureInfo.InvariantCulture), Amount = item.Quantity, Price = item.Price,
                    VatPercent = item.Vat, ItemCategory = "pcs", DiscountSum = discount,
                    // As the real host does from its tax mapping: the device's active tax item of that rate.
                    TaxId = withTaxIds ? taxes.FirstOrDefault(tax => tax.IsActive && tax.TaxPercent == item.Vat)?.Code : null,
                };
            }).ToList();
        }

        private void Cheque(string[] a, bool isRefund)
        {
            var device = Device();
            var number = Int(At(a, 0));
            var pastOrderId = isRefund ? GetOrder(Int(At(a, 1)))?.Id ?? Guid.NewGuid() : (Guid?)null;
            var args = ParseOrderArgs(a.Skip(isRefund ? 2 : 1));
            var order = MakeOrder(number, args, isRefund);
            var task = LastChequeTask = new ChequeTask
            {
                Id = Guid.NewGuid(), OrderId = order.Id, OrderNumber = number, IsRefund = isRefund, Sales = Sales(args, true),
                ResultSum = order.ResultSum, TableNumberLocalized = $"Order {number}",
                TextBeforeCheque = EmptyDocument(), TextAfterCheque = EmptyDocument(),
            };
            if (args.Prepaid > 0)
            {
                var prepay = new PaymentItem { Kind = PaymentTypeKind.Cash, IsPrepay = true, Sum = args.Prepaid, Status = PaymentStatus.Processed };
                order.Payments.Add(prepay);
                order.WasPrepaid = true;
                task.PrepaymentIds.Add(prepay.Id);
            }
            var cash = args.Cash ?? (args.Card == null ? order.ResultSum - args.Prepaid : 0m);
            if (cash > 0)
            {
                order.Payments.Add(new PaymentItem { Kind = PaymentTypeKind.Cash, Sum = cash, Status = PaymentStatus.Candidate });
                task.CashPayment = cash;
                task.CashPayments.Add(new ChequePayment { Sum = cash });
            }
            if (args.Card > 0)
            {
                order.Payments.Add(new PaymentItem { Kind = PaymentTypeKind.Card, Sum = args.Card.Value, Status = PaymentStatus.Candidate });
                task.CardPayments.Add(new ChequePayment { Sum = args.Card.Value });
            }
            try
            {
                Notifications.BeforeDoCheque.Raise((order, order.Payments, Operations, ViewManager));
            }
            catch (OperationCanceledException e)
            {
                Say($"Cancelled: {e.Message}");
                return;
            }
            var processor = Operations.ChequeTaskProcessor;
            processor?.BeforeDoChequeAction(task, Info(), new CashRegisterChequeExtensions { PastOrderId = pastOrderId }, ViewManager);
            var result = device.DoCheque(task, ViewManager, new OperationDataContext(), Operations);
            processor?.AfterDoChequeAction(task, new PostResult(), Info(), Operations, ViewManager);
            order.Status = OrderStatus.Closed;
            order.Payments.ForEach(payment => payment.Status = PaymentStatus.Processed);
            Say($"order {number} closed ({order.Id})");
            Show(result);
        }

        private void Bill(string[] a)
        {
            Device();
            var number = Int(At(a, 0));
            var args = ParseOrderArgs(a.Skip(1));
            var order = MakeOrder(number, args);
            var deviceId = Notifications.BillChequePosResolving.Resolve(order)?.CashRegister?.Id;
            Say($"bill device: {deviceId}");
            if (deviceId == null || !_devices.TryGetValue(deviceId.Value, out var device))
                throw new InvalidOperationException("The resolved point of sale has no device of this host.");
            LastBillTask = new BillTask
            {
                Id = Guid.NewGuid(), OrderId = order.Id, OrderNumber = number, Sales = Sales(args, false),
                ResultSum = order.ResultSum, TableNumberLocalized = $"Order {number}", TextBeforeCheque = EmptyDocument(), TextAfterCheque = null,
            };
            Show(device.DoBillCheque(LastBillTask, ViewManager));
        }

        private void Press<T>(Button<T> button, string screen, T argument)
        {
            if (button == null) throw new InvalidOperationException($"No {screen} button is registered.");
            Say($"[button] {button.Caption}");
            button.Callback(argument);
        }

        private void Show(CashRegisterResult result)
        {
            LastResult = result;
            Say($"cash sum {Text(result?.CashSum)}, total income {Text(result?.TotalIncomeSum)}, document {Text(result?.DocumentNumber)}, session {Text(result?.SessionNumber)}");
            SayAll(result?.VatTotalizers?.Select(vat => FormattableString.Invariant($"  VAT {vat.Key}: {vat.Value}")));
        }

        private ICashRegister Device() => CashRegister ?? throw new InvalidOperationException("No device: run 'device' first.");
        private CashRegisterInfo Info() => new CashRegisterInfo { Id = Device().DeviceId };
        private Order KnownOrder(string number) => GetOrder(Int(number)) ?? throw new InvalidOperationException($"Unknown order {number}.");
        private void Say(FormattableString text) => _output.WriteLine(FormattableString.Invariant(text));
        private void SayAll(IEnumerable<string> lines) { foreach (var line in lines ?? Enumerable.Empty<string>()) _output.WriteLine(line); }
        private static Document EmptyDocument() => new Document { Markup = new XElement("doc") };
        private static string Text(object value) => value == null ? "-" : Convert.ToString(value, CultureInfo.InvariantCulture);
        private static string At(string[] args, int index) => index < args.Length ? args[index] : throw new UsageException();
        private static decimal Dec(string text) =>
            decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out var value) ? value : throw new UsageException();
        private static int Int(string text) =>
            int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var value) ? value : throw new UsageException();

        /// <summary>The innermost exception's message on one line (a type-load failure tells its first loader exception).</summary>
        private static string Innermost(Exception e)
        {
            while (e.InnerException != null || e is ReflectionTypeLoadException { LoaderExceptions: { Length: > 0 } })
                e = e.InnerException ?? ((ReflectionTypeLoadException)e).LoaderExceptions[0];
            return e.Message.Replace(Environment.NewLine, " ").Replace('\n', ' ');
        }

        /// <summary>Copies device settings into new objects: the plug-in's defaults are static objects that must stay as they are.</summary>
        private static CashRegisterSettings Copy(DeviceSettings source)
        {
            var register = source as CashRegisterSettings;
            return new CashRegisterSettings
            {
                DeviceId = source.DeviceId, FactoryCode = register?.FactoryCode, Description = register?.Description, FriendlyName = register?.FriendlyName,
                FiscalRegisterPaymentTypes = register?.FiscalRegisterPaymentTypes?.Select(p => new FiscalRegisterPaymentType { Id = p.Id, Name = p.Name }).ToList(),
                FiscalRegisterTaxItems = register?.FiscalRegisterTaxItems?.ToList(), // the items are immutable
                Settings = source.Settings.Select(setting => setting switch
                {
                    DeviceStringSetting s => new DeviceStringSetting { Name = s.Name, Label = s.Label, Value = s.Value, MaxLength = s.MaxLength },
                    DeviceBooleanSetting b => new DeviceBooleanSetting { Name = b.Name, Label = b.Label, Value = b.Value },
                    _ => (DeviceSetting)null,
                }).Where(setting => setting != null).ToList(),
            };
        }

        private sealed class UsageException : Exception { }
    }
}
