// Замена iikoFront: касса в памяти за API Resto.Front.Api (заказы, оплаты, скидки, внешние данные заказа, типы оплат,
// скидок, категории и продукты, кнопки плагина, уведомления) и действия кассира, которые вызывают пример и тесты.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Exceptions;
using Resto.Front.Api.UI;

namespace Resto.Front.Api.Host
{
    public class Named : IPaymentType, IDiscountType, IProductCategory, IOrderGuestItem, ICredentials, IReceiptPrinter
    {
        public Guid Id { get; } = Guid.NewGuid();
        public string Name { get; set; }
        public bool IsActive { get; set; } = true;
        public string PaymentSystemKey { get; set; }
    }

    public class Product : Named, IProduct
    {
        public decimal Price { get; set; }
        public IProductCategory Category { get; set; }
    }

    public class ProductItem : IOrderProductItem
    {
        public Guid Id { get; } = Guid.NewGuid();
        public IProduct Product { get; set; }
        public decimal Amount { get; set; }
    }

    public class Payment : IPaymentItem
    {
        public IPaymentType Type { get; set; }
        public decimal Sum { get; set; }
        public bool IsExternal => !string.IsNullOrEmpty(((Named)Type).PaymentSystemKey);
    }

    public class Order : IOrder
    {
        public Guid Id { get; } = Guid.NewGuid();
        public int Number { get; set; }
        public OrderStatus Status { get; set; }
        public DateTime? BillTime { get; set; }
        public decimal FullSum => Items.OfType<IOrderProductItem>().Sum(i => i.Amount * i.Product.Price);
        public List<IOrderItem> Items { get; } = new List<IOrderItem>();
        public List<IOrderGuestItem> Guests { get; } = new List<IOrderGuestItem> { new Named { Name = "Гость 1" } };
        public List<IPaymentItem> Payments { get; } = new List<IPaymentItem>();
        public List<IDiscountType> Discounts { get; } = new List<IDiscountType>();
        public Dictionary<string, string> ExternalData { get; } = new Dictionary<string, string>();

        IReadOnlyList<IOrderItem> IOrder.Items => Items;
        IReadOnlyList<IOrderGuestItem> IOrder.Guests => Guests;
        IReadOnlyList<IPaymentItem> IOrder.Payments => Payments;
    }

    public class Terminal : IOperationService, INotificationService, IPluginIntegrationService, IViewManager
    {
        private readonly string _configsDirectory;
        private readonly Named _credentials = new Named { Name = "Кассир" };
        private readonly Subject<EntityChangedEventArgs<IOrder>> _orderChanged = new Subject<EntityChangedEventArgs<IOrder>>();
        private readonly Subject<BarcodeScannedEventArgs> _barcodeScanned = new Subject<BarcodeScannedEventArgs>();
        private readonly Subject<(IReceiptPrinter, IViewManager)> _cafeSessionOpening = new Subject<(IReceiptPrinter, IViewManager)>();

        public List<Named> PaymentTypes { get; } = new List<Named>();
        public List<Named> DiscountTypes { get; } = new List<Named>();
        public List<Named> Categories { get; } = new List<Named>();
        public List<Product> Products { get; } = new List<Product>();
        public List<Order> Orders { get; } = new List<Order>();
        public Dictionary<string, Delegate> Buttons { get; } = new Dictionary<string, Delegate>();

        /// <summary>Касса с папкой настроек плагинов; становится контекстом плагина.</summary>
        public Terminal(string configsDirectory)
        {
            _configsDirectory = configsDirectory;
            PluginContext.Operations = this;
            PluginContext.Notifications = this;
            PluginContext.Integration = this;
        }

        #region Действия кассира

        public Order OpenOrder(params Product[] products)
        {
            var order = new Order { Number = Orders.Count + 1 };
            order.Items.AddRange(products.Select(p => new ProductItem { Product = p, Amount = decimal.One }));
            Orders.Add(order);
            return Changed(order);
        }

        public Order Pay(Order order, string paymentTypeName, decimal sum)
        {
            order.Payments.Add(new Payment { Type = PaymentTypes.Single(t => t.Name == paymentTypeName), Sum = sum });
            return Changed(order);
        }

        public Order Bill(Order order)
        {
            order.Status = OrderStatus.Bill;
            order.BillTime = DateTime.Now;
            return Changed(order);
        }

        public Order Delete(Order order)
        {
            order.Status = OrderStatus.Deleted;
            return Changed(order);
        }

        /// <summary>Отделяет позиции в новый заказ; внешние данные заказа переходят в него копией.</summary>
        public Order Split(Order order, params IOrderItem[] items)
        {
            var child = new Order { Number = Orders.Count + 1 };
            foreach (var item in items)
            {
                order.Items.Remove(item);
                child.Items.Add(item);
            }
            foreach (var data in order.ExternalData)
            {
                child.ExternalData[data.Key] = data.Value;
            }
            Orders.Add(child);
            Changed(order);
            return Changed(child);
        }

        /// <summary>Сканирование на экране заказа; true - код обработал плагин.</summary>
        public bool Scan(Order order, string barcode)
        {
            var args = new BarcodeScannedEventArgs { Barcode = barcode, Order = order, OperationService = this, ViewManager = this };
            _barcodeScanned.OnNext(args);
            return args.Handled;
        }

        public void PressButton(string caption, Order order = null)
        {
            switch (Buttons[caption])
            {
                case Action<(IViewManager, IReceiptPrinter)> menu:
                    menu((this, _credentials));
                    break;
                case Action<(IOrder, IOperationService, IViewManager)> orderScreen:
                    orderScreen((order, this, this));
                    break;
            }
        }

        public void OpenCafeSession() => _cafeSessionOpening.OnNext((_credentials, this));

        private Order Changed(Order order)
        {
            _orderChanged.OnNext(new EntityChangedEventArgs<IOrder>(order));
            return order;
        }

        #endregion

        #region IOperationService

        /// <summary>У этой кассы нет лицензии на внешние платёжные системы.</summary>
        public IDisposable RegisterPaymentSystem(IPaymentProcessor paymentSystem, bool canProcessPaymentsFromOtherTerminals)
        {
            // The stub throws on every call, so no processor is ever registered; in iikoFront the
            // processor is registered and the returned handle unregisters it when disposed.
            throw new LicenseRestrictionException($"Нет лицензии на платёжную систему {paymentSystem.PaymentSystemKey}");
        }

        public IReadOnlyList<IPaymentType> GetPaymentTypes() => PaymentTypes;

        public string GetPaymentSystemKey(IPaymentType paymentType) => ((Named)paymentType).PaymentSystemKey;

        public IReadOnlyList<IDiscountType> GetDiscountTypes() => DiscountTypes;

        public IReadOnlyList<IProductCategory> GetProductCategories() => Categories;

        public IReadOnlyList<IProduct> GetAllProducts() => Products;

        public IEditSession CreateEditSession() => new EditSession();

        public void SubmitChanges(ICredentials credentials, IEditSession editSession)
        {
            var session = (EditSession)editSession;
            session.Changes.ForEach(change => change());
            session.Orders.Distinct().ToList().ForEach(order => Changed(order));
        }

        public string TryGetOrderExternalDataByKey(IOrder order, string key) =>
            ((Order)order).ExternalData.TryGetValue(key, out var value) ? value : null;

        public IOrder TryGetOrderById(Guid orderId) => Orders.FirstOrDefault(o => o.Id == orderId);

        public ICredentials GetCredentials() => _credentials;

        #endregion

        #region INotificationService

        public IObservable<EntityChangedEventArgs<IOrder>> OrderChanged => _orderChanged;

        public IObservable<BarcodeScannedEventArgs> OrderEditBarcodeScanned => _barcodeScanned;

        public IObservable<(IReceiptPrinter printer, IViewManager viewManager)> CafeSessionOpening => _cafeSessionOpening;

        #endregion

        #region IPluginIntegrationService

        public string GetConfigsDirectoryPath() => _configsDirectory;

        public IDisposable AddButtonToPluginsMenu(string caption, Action<(IViewManager viewManager, IReceiptPrinter printer)> callback) =>
            AddButton(caption, callback);

        public IDisposable AddButtonToEditOrderScreen(string caption, Action<(IOrder order, IOperationService operationService, IViewManager viewManager)> callback) =>
            AddButton(caption, callback);

        private IDisposable AddButton(string caption, Delegate callback)
        {
            Buttons.Add(caption, callback);
            return Disposable.Create(() => Buttons.Remove(caption));
        }

        #endregion

        /// <summary>Экранная клавиатура: текст - следующая строка стандартного ввода.</summary>
        public string ShowKeyboard(string caption, string initialText)
        {
            // The initial text is ignored and the caption is only printed, while in iikoFront the
            // on-screen keyboard opens with that text already entered.
            Console.WriteLine(caption);
            return Console.ReadLine();
        }

        private class EditSession : IEditSession
        {
            public readonly List<Action> Changes = new List<Action>();
            public readonly List<Order> Orders = new List<Order>();

            private void Change(IOrder order, Action<Order> change)
            {
                Orders.Add((Order)order);
                Changes.Add(() => change((Order)order));
            }

            /// <summary>
            /// The guest argument is ignored and the item goes straight into the order's item list,
            /// while in iikoFront the added item belongs to the given guest.
            /// </summary>
            public IOrderProductItem AddOrderProductItem(decimal amount, IProduct product, IOrder order, IOrderGuestItem guest)
            {
                var item = new ProductItem { Product = product, Amount = amount };
                Change(order, o => o.Items.Add(item));
                return item;
            }

            public void AddDiscount(IDiscountType discountType, IOrder order) => Change(order, o => o.Discounts.Add(discountType));

            public void AddOrderExternalData(string key, string value, IOrder order) => Change(order, o => o.ExternalData[key] = value);
        }
    }
}
