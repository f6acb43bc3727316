using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using System;

namespace Plugin.MtsPremium.App.Models
{
    /// <summary>
    /// Гость МТС Pass для заказа: по ссылке из QR-кода (UserId) или по номеру (UserNumber)
    /// </summary>
    public class AddedDiscountInformation
    {
        public IOrder Order { get; set; }
        public Guid? UserId { get; set; }
        public string UserNumber { get; set; }
        public IOperationService OperationService { get; set; }
    }
}
