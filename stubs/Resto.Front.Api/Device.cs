// Stand-in for the host SDK (Resto.Front.Api): plain data classes of devices, their settings, tasks and results.
using System;
using System.Collections.Generic;
using Resto.Front.Api.Data.Device.Settings;
using Resto.Front.Api.Data.Print;

namespace Resto.Front.Api.Data.Device
{
    public enum State { Stopped, Work, Removed }

    public interface ICashRegisterInfo
    {
        Guid Id { get; }
    }

    public interface IPointOfSale
    {
        ICashRegisterInfo CashRegister { get; }
    }

    public sealed class DeviceInfo
    {
        public State State { get; set; }
        public string Comment { get; set; }
        public DeviceSettings Settings { get; set; }
    }

    public sealed class CashRegisterChequeExtensions
    {
        public Guid? PastOrderId { get; set; }
    }

    public sealed class CashRegisterDriverParameters
    {
        public bool CanPrintText { get; set; }
        public bool CanPrintBarcode { get; set; }
        public bool CanPrintLogo { get; set; }
        public bool CanPrintQRCode { get; set; }
        public bool CanUseFontSizes { get; set; }
        public int Font0Width { get; set; }
        public int Font1Width { get; set; }
        public int Font2Width { get; set; }
        public bool IsCancellationSupported { get; set; }
        public bool ZeroCashOnClose { get; set; }
        public bool IsBillTaskSupported { get; set; }
        public bool IsRegisterStatusSupported { get; set; }
        public bool SupportsPayInAfterSessionClose { get; set; }
        public bool PrintNonFiscalPrepayCheque { get; set; }
        public bool PrintDetailedChequeWithPrepay { get; set; }
        public bool IsCustomDuplicateCheckSupported { get; set; }
    }

    public sealed class CashRegisterStatus
    {
        public int ErrorCode { get; set; }
        public int SessionStatus { get; set; }
        public string StatusBarInfo { get; set; }
    }
}

namespace Resto.Front.Api.Data.Device.Settings
{
    public class DeviceSettings
    {
        public Guid DeviceId { get; set; }
        public List<DeviceSetting> Settings { get; set; } = new List<DeviceSetting>();
    }

    public sealed class CashRegisterSettings : DeviceSettings
    {
        public string FactoryCode { get; set; }
        public string Description { get; set; }
        public string FriendlyName { get; set; }
        public List<FiscalRegisterPaymentType> FiscalRegisterPaymentTypes { get; set; }
        public List<FiscalRegisterTaxItem> FiscalRegisterTaxItems { get; set; }
    }

    public abstract class DeviceSetting
    {
        public string Name { get; set; }
        public string Label { get; set; }
    }

    public sealed class DeviceStringSetting : DeviceSetting
    {
        public string Value { get; set; }
        public int MaxLength { get; set; }
    }

    public sealed class DeviceBooleanSetting : DeviceSetting
    {
        public bool Value { get; set; }
    }

    public sealed class FiscalRegisterPaymentType
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }

    public sealed class FiscalRegisterTaxItem
    {
        public FiscalRegisterTaxItem(string code, bool isActive, bool isDefault, decimal taxPercent, string name)
        {
            Code = code;
            IsActive = isActive;
            IsDefault = isDefault;
            TaxPercent = taxPercent;
            Name = name;
        }

        public string Code { get; }
        public bool IsActive { get; }
        public bool IsDefault { get; }
        public decimal TaxPercent { get; }
        public string Name { get; }
    }
}

namespace Resto.Front.Api.Data.Device.Tasks
{
    public sealed class ChequeSale
    {
        public string Name { get; set; }
        public string Code { get; set; }
        public string Comment { get; set; }
        public string ItemCategory { get; set; }
        public decimal? Amount { get; set; }
        public decimal? Price { get; set; }
        public decimal? DiscountSum { get; set; }
        public decimal? IncreaseSum { get; set; }
        public decimal? VatPercent { get; set; }
        public string TaxId { get; set; }
    }

    public sealed class ChequePayment
    {
        public decimal Sum { get; set; }
    }

    /// <summary>A pre-bill; a cheque carries the same and its payments.</summary>
    public class BillTask
    {
        public Guid? Id { get; set; }
        public Guid OrderId { get; set; }
        public int OrderNumber { get; set; }
        public bool IsRefund { get; set; }
        public List<ChequeSale> Sales { get; set; } = new List<ChequeSale>();
        public decimal ResultSum { get; set; }
        public decimal? DiscountSum { get; set; }
        public decimal? IncreaseSum { get; set; }
        public string TableNumberLocalized { get; set; }
        public Document TextBeforeCheque { get; set; }
        public Document TextAfterCheque { get; set; }
    }

    public sealed class ChequeTask : BillTask
    {
        public decimal CashPayment { get; set; }
        public List<ChequePayment> CashPayments { get; set; } = new List<ChequePayment>();
        public List<ChequePayment> CardPayments { get; set; } = new List<ChequePayment>();
        public List<Guid> PrepaymentIds { get; set; } = new List<Guid>();
    }

    public sealed class PayInTask
    {
        public decimal Sum { get; set; }
    }

    public sealed class PayOutTask
    {
        public decimal Sum { get; set; }
    }

    public sealed class PrintTextTask
    {
        public Document Document { get; set; }
    }

    public sealed class DirectIoTask
    {
        public string CommandCode { get; set; }
    }

    public sealed class XReportTask { }

    public sealed class ZReportTask { }

    public sealed class OpenSessionTask { }

    public sealed class GetCashRegisterStatusTask { }

    public sealed class CustomerDisplayTextTask { }

    public sealed class Ffd11CorrectionTask { }
}

namespace Resto.Front.Api.Data.Device.Results
{
    public sealed class CashRegisterResult
    {
        public CashRegisterResult(decimal? cashSum, decimal? totalIncomeSum, string documentNumber, string serialNumber,
            string sessionNumber, string receiptNumber, Dictionary<string, decimal> vatTotalizers, string rtcDateTime)
        {
            CashSum = cashSum;
            TotalIncomeSum = totalIncomeSum;
            DocumentNumber = documentNumber;
            SerialNumber = serialNumber;
            SessionNumber = sessionNumber;
            ReceiptNumber = receiptNumber;
            VatTotalizers = vatTotalizers;
            RtcDateTime = rtcDateTime;
        }

        public decimal? CashSum { get; set; }
        public decimal? TotalIncomeSum { get; set; }
        public string DocumentNumber { get; set; }
        public string SerialNumber { get; set; }
        public string SessionNumber { get; set; }
        public string ReceiptNumber { get; set; }
        public Dictionary<string, decimal> VatTotalizers { get; set; }
        public string RtcDateTime { get; set; }
    }

    public sealed class DirectIoResult
    {
        public DirectIoResult(Document document, Dictionary<string, string> values)
        {
            Document = document;
            Values = values;
        }

        public Document Document { get; }
        public Dictionary<string, string> Values { get; }
    }

    public sealed class QueryInfoResult
    {
        public List<SupportedCommand> SupportedCommands { get; set; }
    }

    public sealed class SupportedCommand
    {
        public SupportedCommand(string code, string name)
        {
            Code = code;
            Name = name;
        }

        public string Code { get; }
        public string Name { get; }
    }

    public sealed class BeforeDoChequeActionResult { }

    public sealed class PostResult { }
}
