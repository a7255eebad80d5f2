// Stand-in for the host SDK (Resto.Front.Api): plain data classes, enums and interfaces of the host's data.
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Print;
using Resto.Front.Api.Data.Device.Settings;

namespace Resto.Front.Api.Data.Print
{
    public sealed class Document
    {
        public XElement Markup { get; set; }
    }

    public interface IPrinterQueueRef
    {
        string Name { get; }
    }
}

namespace Resto.Front.Api.Data.Orders
{
    public enum OrderStatus { NotClosed, Closed }

    public interface IOrder
    {
        Guid Id { get; }
        int Number { get; }
        OrderStatus Status { get; }
        bool WasPrepaid { get; }
        decimal FullSum { get; }
        decimal ResultSum { get; }
        IReadOnlyList<IPaymentItem> Payments { get; }
    }

    public sealed class PastOrder
    {
        public Guid OrderId { get; set; }
    }

    public interface ICafeSession
    {
    }
}

namespace Resto.Front.Api.Data.Payments
{
    public enum PaymentStatus { Candidate, Pending, Processed }

    public enum PaymentTypeKind { Cash, Card, Credit, Writeoff, Voucher }

    public interface IPaymentItem
    {
        PaymentStatus Status { get; }
        bool IsPrepay { get; }
        decimal Sum { get; }
        PaymentAdditionalData AdditionalData { get; }
    }

    public sealed class PaymentAdditionalData
    {
        public string CustomData { get; set; }
    }
}

namespace Resto.Front.Api.Data.Security
{
    public interface IUser
    {
    }
}

namespace Resto.Front.Api.Exceptions
{
    public sealed class PaymentActionFailedException : Exception
    {
        public PaymentActionFailedException(string message) : base(message)
        {
        }
    }
}

namespace Resto.Front.Api.UI
{
    public interface IViewManager
    {
        void ShowErrorPopup(string message);
        void ShowOkPopup(string title, string message);
    }
}
