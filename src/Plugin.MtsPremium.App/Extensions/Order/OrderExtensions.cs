/*
 * Order edits through the host operation service: each helper opens an edit session against the
 * order's latest version, makes one change and submits it with PluginContext.Credentials.
 * GetCurrentVersion re-reads the order by Id through PluginContext.Operations, not through the os
 * argument.
 */
using Plugin.MtsPremium.App.Models;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Serilog;
using System;
using System.Linq;

namespace Plugin.MtsPremium.App.Extensions.Order
{
    public static class OrderExtensions
    {
        /// <summary>
        /// Добавить в заказ активную скидку с этим названием
        /// </summary>
        public static bool AddDiscount(this IOrder order, string name, IOperationService os)
        {
            // The first active discount type whose name matches, ignoring case, is used; if none
            // matches, false is returned and nothing is submitted.
            var discountType = os.GetDiscountTypes()
                .FirstOrDefault(q => q.IsActive && string.Equals(q.Name, name, StringComparison.OrdinalIgnoreCase));
            if (discountType == null)
                return false;

            // Exceptions from the session or the submit are not caught here and reach the caller.
            var editSession = os.CreateEditSession();
            editSession.AddDiscount(discountType, order.GetCurrentVersion());
            os.SubmitChanges(PluginContext.Credentials, editSession);
            return true;
        }

        /// <summary>
        /// Сохранить данные плагина в заказе (JSON по ключу)
        /// </summary>
        public static bool TrySetExternalData<T>(this IOrder order, string key, T data, IOperationService os)
        {
            try
            {
                var editSession = os.CreateEditSession();
                // The stored value is the JSON of an OrderExternalData wrapper around data, the
                // shape MtsPremiumAddToOrderHandler reads back with FromJson.
                editSession.AddOrderExternalData(key, new OrderExternalData<T> { Data = data }.ToJson(), order.GetCurrentVersion());
                os.SubmitChanges(PluginContext.Credentials, editSession);
                return true;
            }
            catch (Exception er)
            {
                // The error is logged and swallowed, so callers see only false.
                Log.Error(er, "Не удалось сохранить данные {0} в заказе {1}: {2}", key, order.Number, er.Message);
                return false;
            }
        }

        /// <summary>
        /// Текущая версия заказа на кассе
        /// </summary>
        public static IOrder GetCurrentVersion(this IOrder order) => PluginContext.Operations.TryGetOrderById(order.Id);
    }
}
