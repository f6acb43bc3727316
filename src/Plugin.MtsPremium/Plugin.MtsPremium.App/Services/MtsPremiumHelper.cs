/*
 * Applies a premium-subscription privilege to an order. It first asks the remote client for the
 * guest's premium status, and for a premium guest it tries three discounts in turn until the order
 * accepts one. The chosen kind is stored with the status in the order's external data, and the
 * order is queued with the subscription Guid. The guest is told the result through the
 * notification service. Config and client are replaced together on each configuration change, so
 * later calls use the new settings.
 */
using Clients.MtsPremium.Enum;
using Clients.MtsPremium.Interfaces;
using Ninject;
using Plugin.MtsPremium.App.Extensions.Order;
using Plugin.MtsPremium.App.Helpers;
using Plugin.MtsPremium.App.Interfaces;
using Plugin.MtsPremium.App.Models;
using Serilog;
using System;
using System.Linq;

namespace Plugin.MtsPremium.App.Services
{
    public class MtsPremiumHelper : IMtsPremiumHelper
    {
        private IPremiumClient _client;
        private readonly IMtsPremiumNotificationService _notification;
        private IMtsConfig _config;

        public MtsPremiumHelper(IPremiumClient client, IMtsPremiumNotificationService notification, IConfigurationService configurationService)
        {
            _client = client;
            _notification = notification;
            _config = configurationService.GetMtsConfig();
            // Each pushed configuration replaces _config, and a new client is resolved from the
            // kernel alongside it.
            _ = configurationService.MtsConfigObserver.Subscribe(config =>
            {
                _config = config;
                _client = PluginContext.Kernel.Get<IPremiumClient>();
            });
        }

        public void AddPreference(AddedDiscountInformation value)
        {
            // A known user id is preferred; otherwise the status lookup goes by UserNumber.
            var premiumStatus = value.UserId.HasValue
                ? _client.GetPremiumStatus(_config.LocationId, value.Order.Id, value.UserId.Value)
                : _client.GetPremiumStatus(_config.LocationId, value.Order.Id, value.UserNumber);

            // Any non-OK status ends the method with no notification and no change to the order.
            if (premiumStatus.StatusCode == System.Net.HttpStatusCode.OK)
            {
                if (premiumStatus.Data.Status == PremiumStatus.NotPremium)
                {
                    _notification.ShowPreferenceNotify(new MtsPremiumNotification
                    {
                        IsSuccess = false,
                        Message = "Привилегия недоступна, подписка МТС Premium не активна"
                    });
                    return;
                }

                try
                {
                    var discountInformation = new MtsPremiumDiscountInformation() { ParentOrderId = value.Order.Id, PremiumStatus = premiumStatus.Data.Properties };

                    // Each of the three steps runs only while Type has no value, so once an
                    // AddDiscount call succeeds, the later NameDiscounts entries (2, then 3) are
                    // not tried.
                    if (!discountInformation.Type.HasValue && value.Order.AddDiscount(Plugin.Extension.Consts.NameDiscounts[1], value.OperationService))
                    {
                        discountInformation.Type = PerfomanceType.Discount;
                    }

                    if (!discountInformation.Type.HasValue && value.Order.AddDiscount(Plugin.Extension.Consts.NameDiscounts[2], value.OperationService))
                    {
                        discountInformation.Type = PerfomanceType.Gift;

                        // For the gift, the product is taken from the first category whose name
                        // contains the gift discount's name, compared case-insensitively; no
                        // matching category means no product.
                        var discountCategory = value.OperationService.GetProductCategories()
                            .FirstOrDefault(q => q.Name.ToLower().Contains(Plugin.Extension.Consts.NameDiscounts[2].ToLower()));

                        var giftProduct = discountCategory == null ? null : value.OperationService.GetAllProducts()
                            .FirstOrDefault(q => q.Category != null && q.Category.Id == discountCategory.Id);

                        // The gift product is added only when the order has no item of that
                        // product yet, so repeated calls do not add it twice.
                        if (giftProduct != null && !value.Order.Items.OfType<Resto.Front.Api.Data.Orders.IOrderProductItem>().Any(q => q.Product.Id == giftProduct.Id))
                        {
                            try
                            {
                                var editSession = value.OperationService.CreateEditSession();
                                var order = value.Order.GetCurrentVersion();

                                // One unit is added to the order's current version and assigned to
                                // its first guest, or to null if the order has no guests.
                                _ = editSession.AddOrderProductItem(decimal.One, giftProduct, order, order.Guests.FirstOrDefault());

                                value.OperationService.SubmitChanges(PluginContext.Credentials, editSession);
                            }
                            catch (Exception er)
                            {
                                // A failed gift insertion is only logged; the stored discount type
                                // and the rest of the flow still go ahead.
                                Log.Error(er, "При добавлении подарка для заказа %'{0}', произошел сбой: {1}", value.Order.Number, er.Message);
                            }
                        }
                    }

                    if (!discountInformation.Type.HasValue && value.Order.AddDiscount(Plugin.Extension.Consts.NameDiscounts[3], value.OperationService))
                    {
                        discountInformation.Type = PerfomanceType.DiscountPosition;
                    }

                    // Stored under the "MtsPremiumPlugin" key even when no discount was accepted
                    // and Type has no value.
                    value.Order.TrySetExternalData("MtsPremiumPlugin", discountInformation, value.OperationService);

                    // Queues the order id with the subscription Guid for later handling.
                    PluginContext.MtsPremiumPreference.AddToQueue(value.Order.Id, mtsPremiumId: premiumStatus.Data.Properties.Guid);

                    _notification.ShowPreferenceNotify(new MtsPremiumNotification
                    {
                        IsSuccess = true,
                        Message = "Привилегия МТС Pass успешно добавлена в заказ"
                    });
                }
                catch (Exception er)
                {
                    // Failures after the status check are logged, and the user gets no
                    // notification.
                    Log.Error(er, "При добавлении информации о госте произошел сбой: {0}", er.Message);
                }
            }
        }
    }
}
