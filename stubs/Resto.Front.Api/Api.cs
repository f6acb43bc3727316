// Замена API iikoFront (Resto.Front.Api, не раздаётся NuGet): только типы и члены, которые вызывает плагин.
// Хост в памяти, который стоит за ними, - в Terminal.cs.
using System;
using System.Collections.Generic;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.UI;

namespace Resto.Front.Api
{
    public interface IFrontPlugin : IDisposable
    {
    }

    public interface IReceiptPrinter
    {
    }

    public interface ILog
    {
    }

    public interface ILicensingService
    {
    }

    public interface IPaymentProcessor
    {
        string PaymentSystemKey { get; }
        string PaymentSystemName { get; }
    }

    public interface IEditSession
    {
        IOrderProductItem AddOrderProductItem(decimal amount, IProduct product, IOrder order, IOrderGuestItem guest);
        void AddDiscount(IDiscountType discountType, IOrder order);
        void AddOrderExternalData(string key, string value, IOrder order);
    }

    public interface IOperationService
    {
        IDisposable RegisterPaymentSystem(IPaymentProcessor paymentSystem, bool canProcessPaymentsFromOtherTerminals);
        IReadOnlyList<IPaymentType> GetPaymentTypes();
        string GetPaymentSystemKey(IPaymentType paymentType);
        IReadOnlyList<IDiscountType> GetDiscountTypes();
        IReadOnlyList<IProductCategory> GetProductCategories();
        IReadOnlyList<IProduct> GetAllProducts();
        IEditSession CreateEditSession();
        void SubmitChanges(ICredentials credentials, IEditSession editSession);
        string TryGetOrderExternalDataByKey(IOrder order, string key);
        IOrder TryGetOrderById(Guid orderId);
        ICredentials GetCredentials();
    }

    /// <summary>Штрихкод, отсканированный на экране заказа; Handled - плагин обработал его сам.</summary>
    public class BarcodeScannedEventArgs
    {
        public string Barcode { get; set; }
        public IOrder Order { get; set; }
        public IOperationService OperationService { get; set; }
        public IViewManager ViewManager { get; set; }
        public bool Handled { get; set; }
    }

    public interface INotificationService
    {
        IObservable<EntityChangedEventArgs<IOrder>> OrderChanged { get; }
        IObservable<BarcodeScannedEventArgs> OrderEditBarcodeScanned { get; }
        IObservable<(IReceiptPrinter printer, IViewManager viewManager)> CafeSessionOpening { get; }
    }

    public interface IPluginIntegrationService
    {
        string GetConfigsDirectoryPath();
        IDisposable AddButtonToPluginsMenu(string caption, Action<(IViewManager viewManager, IReceiptPrinter printer)> callback);
        IDisposable AddButtonToEditOrderScreen(string caption, Action<(IOrder order, IOperationService operationService, IViewManager viewManager)> callback);
    }

    /// <summary>Службы iikoFront, которые хост выдаёт плагину.</summary>
    public static class PluginContext
    {
        public static IOperationService Operations { get; set; }
        public static INotificationService Notifications { get; set; }
        public static IPluginIntegrationService Integration { get; set; }
    }
}

namespace Resto.Front.Api.Exceptions
{
    public class LicenseRestrictionException : Exception
    {
        public LicenseRestrictionException(string message) : base(message)
        {
        }
    }
}

namespace Resto.Front.Api.UI
{
    public interface IViewManager
    {
        string ShowKeyboard(string caption, string initialText);
    }
}

namespace Resto.Front.Api.Data.Security
{
    public interface IUser
    {
    }

    public interface ICredentials
    {
    }
}

namespace Resto.Front.Api.Data.Organization
{
    public interface IPointOfSale
    {
    }
}

namespace Resto.Front.Api.Data.Payments
{
    public interface IPaymentDataContext
    {
    }

    public interface IPaymentType
    {
        Guid Id { get; }
        string Name { get; }
    }
}

namespace Resto.Front.Api.Data.Common
{
    public class EntityChangedEventArgs<T>
    {
        public EntityChangedEventArgs(T entity) => Entity = entity;

        public T Entity { get; }
    }
}

namespace Resto.Front.Api.Data.Assortment
{
    public interface IProductCategory
    {
        Guid Id { get; }
        string Name { get; }
    }

    public interface IProduct
    {
        Guid Id { get; }
        string Name { get; }
        decimal Price { get; }
        IProductCategory Category { get; }
    }
}

namespace Resto.Front.Api.Data.Orders
{
    public enum OrderStatus
    {
        New,
        Bill,
        Closed,
        Deleted
    }

    public interface IDiscountType
    {
        Guid Id { get; }
        string Name { get; }
        bool IsActive { get; }
    }

    public interface IOrderItem
    {
        Guid Id { get; }
    }

    public interface IOrderProductItem : IOrderItem
    {
        IProduct Product { get; }
        decimal Amount { get; }
    }

    public interface IOrderGuestItem
    {
        Guid Id { get; }
    }

    public interface IPaymentItem
    {
        IPaymentType Type { get; }
        decimal Sum { get; }
        bool IsExternal { get; }
    }

    public interface IOrder
    {
        Guid Id { get; }
        int Number { get; }
        OrderStatus Status { get; }
        DateTime? BillTime { get; }
        decimal FullSum { get; }
        IReadOnlyList<IOrderItem> Items { get; }
        IReadOnlyList<IOrderGuestItem> Guests { get; }
        IReadOnlyList<IPaymentItem> Payments { get; }
    }
}
