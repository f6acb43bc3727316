/*
 * Works from the OrderChanged stream alone: each changed order is decoded from its
 * MtsPremiumPlugin external data, and the child sets this builds exist only in this instance's
 * memory.
 */
using Plugin.MtsPremium.App.Extensions;
using Plugin.MtsPremium.App.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Plugin.MtsPremium.App.Handlers.IikoIntegration
{
    /// <summary>
    /// Следит за заказами, отделёнными от заказа с привилегией МТС Pass, и ставит их в очередь отправки вместе с ним
    /// </summary>
    public class MtsPremiumAddToOrderHandler : IDisposable
    {
        /// <summary>
        /// Parent order id mapped to the ids of its child orders seen so far.
        /// </summary>
        private readonly Dictionary<Guid, HashSet<Guid>> _childOrders = new Dictionary<Guid, HashSet<Guid>>();
        private readonly IDisposable _subscription;

        public MtsPremiumAddToOrderHandler()
        {
            _subscription = PluginContext.Notifications.OrderChanged.Subscribe(changed =>
            {
                var data = PluginContext.Operations.TryGetOrderExternalDataByKey(changed.Entity, "MtsPremiumPlugin");
                var premium = data?.FromJson<OrderExternalData<MtsPremiumDiscountInformation>>().Data;
                // Orders without the data are skipped, and so is the parent itself, whose
                // ParentOrderId equals its own Id.
                if (premium == null || premium.ParentOrderId == changed.Entity.Id)
                    return;

                if (!_childOrders.TryGetValue(premium.ParentOrderId, out var children))
                    _childOrders[premium.ParentOrderId] = children = new HashSet<Guid>();

                // Add returns false for a child already known, so the queue is refreshed only when
                // a new child appears: with children {A}, a change on B calls AddToQueue(parent,
                // [A, B], guid).
                if (children.Add(changed.Entity.Id))
                    PluginContext.MtsPremiumPreference.AddToQueue(premium.ParentOrderId, children.ToArray(), premium.PremiumStatus.Guid);
            });
        }

        public void Dispose() => _subscription.Dispose();
    }
}
