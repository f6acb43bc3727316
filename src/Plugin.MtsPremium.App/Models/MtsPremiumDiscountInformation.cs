using Clients.MtsPremium.ResponceContent;
using System;

namespace Plugin.MtsPremium.App.Models
{
    /// <summary>
    /// Внешние данные заказа с привилегией МТС Pass
    /// </summary>
    public class MtsPremiumDiscountInformation
    {
        public Guid ParentOrderId { get; set; }
        public PremiumProperties PremiumStatus { get; set; }
        public PerfomanceType? Type { get; set; }
    }
}
