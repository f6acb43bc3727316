/*
 * Plain data with no behavior: one parent entry owns a list of child entries, and each child entry
 * also carries its parent's id, so every child record names its parent by itself.
 */
using System;
using System.Collections.Generic;

namespace Plugin.MtsPremium.App.Models
{
    /// <summary>
    /// Заказ в очереди отправки и его дочерние заказы
    /// </summary>
    public class MtsPremiumSendOrderStatus
    {
        public Guid ParentOrder { get; set; }
        public Guid? MtsPremiumId { get; set; }
        public List<MtsPremiumSendOrderStatusChildOrders> ChildOrders { get; set; }
        public bool IsSendPreference { get; set; }
    }

    public class MtsPremiumSendOrderStatusChildOrders
    {
        public Guid ChildOrderId { get; set; }
        public Guid ParentOrderId { get; set; }
        public bool IsOrderBill { get; set; }
        public DateTime? BillTime { get; set; }
    }
}
