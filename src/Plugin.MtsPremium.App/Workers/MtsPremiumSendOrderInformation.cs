/*
 * Keeps a queue of orders whose discount data must be reported to an external premium service once
 * the order is billed, and sends it through IPremiumClient.SetHistoryItem. AddToQueue adds entries
 * keyed by the parent order id. Order-change notifications from the front API do one of two
 * things: a plain order is sent as soon as it is billed, while for a split order its child orders
 * are marked as billed or pruned. A 30-second timer started by Start sends each split order only
 * after all its children are billed, merging their payments into one record. A successful send
 * removes the entry, and a failed one leaves it queued.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using Clients.MtsPremium.Interfaces;
using Clients.MtsPremium.Models;
using DynamicData;
using DynamicData.Binding;
using Newtonsoft.Json;
using Ninject;
using Plugin.MtsPremium.App.Extensions;
using Plugin.MtsPremium.App.Helpers;
using Plugin.MtsPremium.App.Interfaces;
using Plugin.MtsPremium.App.Models;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Orders;
using ReactiveUI;
using Serilog;

#endregion

namespace Plugin.MtsPremium.App.Workers
{
    /// <summary>
    /// Only the queue field is a data member, so serialization captures the pending entries but not
    /// the subscriptions, the timer or the config.
    /// </summary>
    [DataContract]
    public class MtsPremiumSendOrderInformation : ReactiveObject, IMtsPremiumSendOrderInformation
    {
        /// <summary>
        /// Holds the notification subscriptions, the bound view and the timer subscription, which
        /// Dispose(true) releases together.
        /// </summary>
        private readonly CompositeDisposable _disposables = new CompositeDisposable();

        /// <summary>
        /// Pending entries, one per parent order id as AddToQueue ensures; each may carry a child
        /// list for a split order. Handlers change items in place and then re-publish them with
        /// Replace.
        /// </summary>
        [DataMember] private readonly SourceList<MtsPremiumSendOrderStatus> _sourceList;
        /// <summary>
        /// Cancels a queue scan in progress; Stop cancels it and Start swaps in a fresh source,
        /// because a cancelled source cannot be reset.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();

        /// <summary>
        /// Read-only view of the entries not flagged IsSendPreference, kept in step with
        /// _sourceList by the Bind pipeline in the constructor.
        /// </summary>
        private readonly System.Collections.ObjectModel.ReadOnlyObservableCollection<MtsPremiumSendOrderStatus>
            _ordersList;

        private Task _worker;
        /// <summary>
        /// Assigned inside the _worker task, so it may still be null right after Start returns.
        /// </summary>
        private IDisposable _timer;
        private IPremiumClient _premiumClient;
        private IMtsConfig _mtsConfig;
        private bool _disposedValue;

        /// <summary>
        /// Снимок очереди: привязанный _ordersList меняется на том потоке, который изменил _sourceList
        /// </summary>
        private IEnumerable<MtsPremiumSendOrderStatus> OrdersSnapshot => _sourceList.Items.Where(q => !q.IsSendPreference);

        /// <summary>
        /// Reads the current config, then wires the queue view and four filters over order-change
        /// notifications. Each filter re-reads OrdersSnapshot on every notification, so only orders
        /// queued at that moment reach a handler.
        /// </summary>
        public MtsPremiumSendOrderInformation(IPremiumClient premiumClient)
        {
            _sourceList = new SourceList<MtsPremiumSendOrderStatus>();
            _mtsConfig = PluginContext.Configuration.GetMtsConfig();
            // Each non-null config replaces the cached one and resolves a new IPremiumClient from
            // the kernel, so sends after a config change use that client instead of the injected
            // one.
            PluginContext.Configuration.MtsConfigObserver
                .Where(q => q != null)
                .Subscribe(conf =>
                {
                    _mtsConfig = conf;
                    _premiumClient = PluginContext.Kernel.Get<IPremiumClient>();
                });
            _premiumClient = premiumClient;
            // With a reset threshold of 25, a batch of more than 25 changes reaches the bound view
            // as a single reset rather than as item-by-item updates.
            _sourceList.Connect()
                .Filter(q => !q.IsSendPreference)
                .Bind(out _ordersList, 25)
                .Subscribe()
                .DisposeWith(_disposables);

            // A queued parent order that reaches Bill with a bill time is sent at once; the bill
            // time is required because SendOrderInformation reads BillTime.Value.
            PluginContext.Notifications.OrderChanged
                .Where(q => q.Entity.Status == OrderStatus.Bill &&
                            q.Entity.BillTime.HasValue &&
                            OrdersSnapshot.Select(s => s.ParentOrder).ToList().Contains(q.Entity.Id))
                .Subscribe(SendOrderInformation)
                .DisposeWith(_disposables);

            // A child of a split order that reaches Bill is only marked as billed; the send itself
            // waits for BackgroundService.
            PluginContext.Notifications.OrderChanged
                .Where(q => q.Entity.Status == OrderStatus.Bill &&
                            q.Entity.BillTime.HasValue &&
                            OrdersSnapshot.Where(qe => qe.ChildOrders != null)
                                .SelectMany(s => s.ChildOrders.Select(c => c.ChildOrderId)).ToList()
                                .Contains(q.Entity.Id))
                .Subscribe(UpdateSplitOrder)
                .DisposeWith(_disposables);

            // A deleted child is dropped from its parent's list, so the split can still complete
            // once the remaining children are billed.
            PluginContext.Notifications.OrderChanged
                .Where(q => q.Entity.Status == OrderStatus.Deleted &&
                            OrdersSnapshot.Where(qe => qe.ChildOrders != null)
                                .SelectMany(s => s.ChildOrders.Select(c => c.ChildOrderId)).ToList()
                                .Contains(q.Entity.Id))
                .Subscribe(RemoveSplitOrder)
                .DisposeWith(_disposables);

            // A deleted parent order drops its whole entry, children included.
            PluginContext.Notifications.OrderChanged
                .Where(q => q.Entity.Status == OrderStatus.Deleted &&
                            OrdersSnapshot.Select(s => s.ParentOrder).ToList().Contains(q.Entity.Id))
                .Subscribe(RemoveOrder)
                .DisposeWith(_disposables);
        }

        /// <summary>
        /// Finds the parent through the ParentOrderId stored in the child's external data under the
        /// plugin key; a child without that data is ignored.
        /// </summary>
        private void RemoveSplitOrder(EntityChangedEventArgs<IOrder> changedOrderEntity)
        {
            try
            {
                var premiumOrderData =
                    PluginContext.Operations.TryGetOrderExternalDataByKey(changedOrderEntity.Entity,
                        "MtsPremiumPlugin");
                if (premiumOrderData is null)
                {
                    return;
                }

                var premiumInformation =
                    premiumOrderData.FromJson<OrderExternalData<MtsPremiumDiscountInformation>>();
                var premiumSendOrderStatus =
                    _sourceList.Items
                        .FirstOrDefault(q => q.ParentOrder == premiumInformation.Data.ParentOrderId) ??
                    throw new ArgumentException("position", "Не удалось найти родительский заказ");
                // Rebuilds the list without the deleted child. For example, children A, B and C
                // with B deleted leave A and C, so the all-billed check then needs only A and C.
                premiumSendOrderStatus.ChildOrders = premiumSendOrderStatus.ChildOrders.Where(q =>
                    q.ChildOrderId != changedOrderEntity.Entity.Id).ToList();
                // The entry is the same instance that was just changed; replacing it with itself
                // pushes a change so the bound view picks up the new list.
                _sourceList.Replace(_sourceList.Items.FirstOrDefault(q => q.ParentOrder == premiumInformation.Data.ParentOrderId),
                    premiumSendOrderStatus);
            }
            catch (ArgumentNullException e)
            {
                Log.Error(e, "При удалении заказа {number} из очереди отправки, произошел сбой: {message}",
                    changedOrderEntity.Entity.Number, e.Message);
            }
        }

        private void RemoveOrder(EntityChangedEventArgs<IOrder> changedOrderEntity)
        {
            var premiumSendOrderStatus = _sourceList.Items
                .FirstOrDefault(q => q.ParentOrder == changedOrderEntity.Entity.Id);
            if (premiumSendOrderStatus != null)
            {
                _sourceList.Remove(premiumSendOrderStatus);
            }
        }

        /// <summary>
        /// Looks up the parent the same way as RemoveSplitOrder and records on the matching child
        /// that it is billed and when; that bill time later decides which child id and time are
        /// reported for the split.
        /// </summary>
        private void UpdateSplitOrder(EntityChangedEventArgs<IOrder> changedOrderEntity)
        {
            try
            {
                var premiumOrderData =
                    PluginContext.Operations.TryGetOrderExternalDataByKey(changedOrderEntity.Entity,
                        "MtsPremiumPlugin");
                if (premiumOrderData is null)
                {
                    return;
                }

                var premiumInformation =
                    premiumOrderData.FromJson<OrderExternalData<MtsPremiumDiscountInformation>>();
                var premiumSendOrderStatus =
                    _sourceList.Items.FirstOrDefault(q => q.ParentOrder == premiumInformation.Data.ParentOrderId) ??
                    throw new ArgumentNullException("position", "Не удалось найти родительский заказ");
                premiumSendOrderStatus.ChildOrders.ForEach(co =>
                {
                    if (co.ChildOrderId == changedOrderEntity.Entity.Id)
                    {
                        co.IsOrderBill = true;
                        co.BillTime = changedOrderEntity.Entity.BillTime;
                    }
                });
                _sourceList.Replace(_sourceList.Items.FirstOrDefault(q => q.ParentOrder == premiumInformation.Data.ParentOrderId),
                    premiumSendOrderStatus);
            }
            catch (ArgumentNullException e)
            {
                Log.Error(e, "При обновлении заказа {number} из очереди отправки, произошел сбой: {message}",
                    changedOrderEntity.Entity.Number, e.Message);
            }
        }

        /// <summary>
        /// Reports a plain queued order: builds one preference from its payment and the discount
        /// data stored on the order, then sends it under the premium status guid with the order id
        /// and bill time. The entry leaves the queue only when the client reports success; any
        /// exception is logged and the entry stays.
        /// </summary>
        private void SendOrderInformation(EntityChangedEventArgs<IOrder> changedOrderEntity)
        {
            try
            {
                var premiumOrderData =
                    PluginContext.Operations.TryGetOrderExternalDataByKey(changedOrderEntity.Entity,
                        "MtsPremiumPlugin");
                if (premiumOrderData is null)
                {
                    return;
                }

                var premiumInformation =
                    premiumOrderData.FromJson<OrderExternalData<MtsPremiumDiscountInformation>>();
                GetPreference(changedOrderEntity.Entity, premiumInformation.Data, out var preference);
                Log.Information(string.Format("Переданы данные в МТС PASS:\r\n {0}",
                    JsonConvert.SerializeObject(new
                    {
                        OrderNumber = changedOrderEntity.Entity.Number, premiumInformation.Data.PremiumStatus.Code,
                        _mtsConfig.LocationId,
                        preference
                    }, Formatting.Indented)));
                var result = _premiumClient.SetHistoryItem(premiumInformation.Data.PremiumStatus.Guid,
                    _mtsConfig.LocationId,
                    changedOrderEntity.Entity.Id,
                    changedOrderEntity.Entity.BillTime.Value,
                    preference);
                if (result.IsSuccessful)
                {
                    _sourceList.Remove(_sourceList.Items
                        .FirstOrDefault(q => q.ParentOrder == changedOrderEntity.Entity.Id));
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Не удалось отравить данные по МТС PASS: {ex}", ex.Message);
            }
        }

        /// <summary>
        /// Merges the children of a fully billed split order into a single history record, sent
        /// under the entry's MtsPremiumId.
        /// </summary>
        private void SendSplitOrderInformation(MtsPremiumSendOrderStatus orderStatus)
        {
            try
            {
                var preferences = new List<Preference>();
                var logData = new List<object>();
                // The return inside the lambda skips only that child, so children without discount
                // data add nothing to the sum.
                orderStatus.ChildOrders.ForEach(childOrder =>
                {
                    var order = PluginContext.Operations.TryGetOrderById(childOrder.ChildOrderId);
                    var premiumOrderData = PluginContext.Operations.TryGetOrderExternalDataByKey(order,
                        "MtsPremiumPlugin");
                    if (premiumOrderData is null)
                    {
                        return;
                    }

                    var premiumInformation =
                        premiumOrderData.FromJson<OrderExternalData<MtsPremiumDiscountInformation>>();
                    GetPreference(order, premiumInformation.Data, out var preference);
                    preferences.Add(preference);
                    logData.Add(new {OrderNumber = order.Number, premiumInformation.Data.PremiumStatus.Code});
                });
                // If no child yields a preference, nothing is sent and the entry stays queued.
                if (preferences.Any())
                {
                    // Type and Percent come from the first child's preference, and Size is the
                    // sum. For example, children with external payments of 200 and 300 give Size
                    // 500 with the first child's Type and Percent.
                    var preference = new Preference
                    {
                        Type = preferences.FirstOrDefault().Type,
                        Percent = preferences.FirstOrDefault().Percent,
                        Size = preferences.Sum(q => q.Size)
                    };
                    Log.Information(string.Format("Переданы данные в МТС PASS:\r\n {0}",
                        JsonConvert.SerializeObject(new
                        {
                            OrderData = logData,
                            _mtsConfig.LocationId,
                            preference
                        }, Formatting.Indented)));
                    // The record is reported against the child with the latest bill time, and Max
                    // skips null times. If A was billed before B, B's id and bill time are sent.
                    var result = _premiumClient.SetHistoryItem(orderStatus.MtsPremiumId.Value, _mtsConfig.LocationId,
                        orderStatus.ChildOrders.FirstOrDefault(q => q.BillTime == orderStatus.ChildOrders.Max(m =>
                            m.BillTime)).ChildOrderId,
                        orderStatus.ChildOrders.Max(q => q.BillTime).Value,
                        preference);
                    if (result.IsSuccessful)
                    {
                        _sourceList.Remove(
                            _sourceList.Items.FirstOrDefault(q => q.ParentOrder == orderStatus.ParentOrder));
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Не удалось отравить данные по МТС PASS: {ex}", ex.Message);
            }
        }

        /// <summary>
        /// Derives the preference from the first external payment of the order. Without one it
        /// throws ArgumentNullException, which the calling senders log while the entry stays
        /// queued.
        /// </summary>
        private void GetPreference(in IOrder order, in MtsPremiumDiscountInformation premium,
            out Preference preference)
        {
            var payment =
                order.Payments.FirstOrDefault(q => q.IsExternal) ?? throw new ArgumentNullException("preference",
                    "Не удалось найти подходящий тип оплаты в заказе");
            // Discount and DiscountPosition map to the Discount type, and any other kind maps to
            // Gift. Percent is the payment's share of the order total rounded to two places; for
            // example, a payment of 300 with FullSum 1000 gives 0.30, while PerfomanceType.Gift
            // always gets 1. A zero FullSum throws DivideByZeroException.
            preference = new Preference
            {
                Type = premium.Type == PerfomanceType.Discount ||
                       premium.Type == PerfomanceType.DiscountPosition
                    ? Clients.MtsPremium.Enum.PreferenceType.Discount
                    : Clients.MtsPremium.Enum.PreferenceType.Gift,
                Percent = premium.Type != PerfomanceType.Gift
                    ? Math.Round(payment.Sum / order.FullSum, 2)
                    : decimal.One,
                Size = payment.Sum
            };
        }

        /// <summary>
        /// Runs on each timer tick and sends every queued split order whose children are all
        /// billed; entries with a null child list are left to the Bill notification.
        /// </summary>
        private void BackgroundService()
        {
            // At most two entries are sent at once. Cancelling the token stops the scan with
            // OperationCanceledException, which the timer callback catches.
            OrdersSnapshot.AsParallel()
                .WithDegreeOfParallelism(2)
                .WithCancellation(_cancellationTokenSource.Token)
                .ForAll(item =>
                {
                    // An empty child list passes this check, since zero billed out of zero
                    // children counts as complete.
                    if (item.ChildOrders == null ||
                        item.ChildOrders.Where(q => q.IsOrderBill).ToList().Count != item.ChildOrders.Count)
                    {
                        return;
                    }

                    Log.Information("{@item}", item);
                    SendSplitOrderInformation(item);
                });
        }

        /// <summary>
        /// For a new parent id this adds an entry. For a known one it replaces the child list with
        /// fresh, unbilled children, so billed marks recorded earlier are lost and mtsPremiumId
        /// keeps its first value. A null childOrders makes the entry a plain order.
        /// </summary>
        public void AddToQueue(Guid mainOrderId, Guid[] childOrders, Guid? mtsPremiumId = null)
        {
            if (_sourceList.Items.All(q => q.ParentOrder != mainOrderId))
            {
                _sourceList.Add(new MtsPremiumSendOrderStatus
                {
                    ParentOrder = mainOrderId,
                    MtsPremiumId = mtsPremiumId,
                    ChildOrders = childOrders?.Select(s => new MtsPremiumSendOrderStatusChildOrders
                    {
                        ChildOrderId = s,
                        IsOrderBill = false,
                        ParentOrderId = mainOrderId,
                    }).ToList(),
                    IsSendPreference = false,
                });
            }
            else
            {
                var premiumSendOrderStatus = _sourceList.Items.FirstOrDefault(q => q.ParentOrder == mainOrderId);
                premiumSendOrderStatus.ChildOrders = childOrders?.Select(s => new MtsPremiumSendOrderStatusChildOrders
                {
                    ChildOrderId = s,
                    IsOrderBill = false,
                    ParentOrderId = mainOrderId,
                }).ToList();
                _sourceList.Replace(
                    _sourceList.Items.FirstOrDefault(q => q.ParentOrder == mainOrderId),
                    premiumSendOrderStatus);
            }
        }

        /// <summary>
        /// The queue is cleared and the token cancelled even when this is called from the
        /// finalizer, while subscriptions are disposed only on an explicit Dispose. _disposedValue
        /// makes repeated calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_disposedValue) return;
            if (disposing)
            {
                _disposables?.Dispose();
            }

            _sourceList.Clear();
            _cancellationTokenSource.Cancel();
            _disposedValue = true;
        }

        ~MtsPremiumSendOrderInformation()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Creates the timer once, and calling Start again before Stop does nothing. The first scan
        /// runs 30 seconds after the timer is created.
        /// </summary>
        public void Start()
        {
            if (_worker is null)
            {
                // After Stop the old source stays cancelled, and reusing it would cancel the new
                // task and every scan at once.
                if (_cancellationTokenSource.IsCancellationRequested)
                {
                    _cancellationTokenSource = new CancellationTokenSource();
                }

                // If the token is cancelled before the task begins, the task never runs and no
                // timer is created.
                _worker = Task.Run(() =>
                {
                    // The subscription also goes into _disposables, so Dispose stops the timer
                    // even without Stop.
                    _timer = Observable.Interval(TimeSpan.FromSeconds(30), Scheduler.Default)
                        .Subscribe(_ =>
                        {
                            try
                            {
                                BackgroundService();
                            }
                            catch (OperationCanceledException)
                            {
                                // Stop прервал обход очереди, оставшиеся заказы уйдут после Start
                            }
                        })
                        .DisposeWith(_disposables);
                }, _cancellationTokenSource.Token);
            }
        }

        /// <summary>
        /// Cancels any running scan, then waits for the worker so that a timer it created gets
        /// disposed. Task.WaitAny returns without throwing even when the task was cancelled before
        /// it ran, and clearing _worker lets Start run again.
        /// </summary>
        public void Stop()
        {
            _cancellationTokenSource.Cancel();
            if (_worker is null)
            {
                return;
            }

            // Таймер создаётся в задаче, которая могла начаться до отмены
            Task.WaitAny(_worker);
            _timer?.Dispose();
            _worker = null;
        }
    }
}
