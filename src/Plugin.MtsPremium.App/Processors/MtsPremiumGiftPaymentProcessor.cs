using Resto.Front.Api;
using System;

namespace Plugin.MtsPremium.App.Processors
{
    /// <summary>
    /// Тип оплаты "подарок МТС Pass": двойник MtsPremiumDiscountPaymentProcessor со своим ключом
    /// </summary>
    internal class MtsPremiumGiftPaymentProcessor : MtsPremiumDiscountPaymentProcessor, IPaymentProcessor
    {
        public new string PaymentSystemKey => "mts_premium_gift";

        public new string PaymentSystemName => "mts premium gift";

        public static new IDisposable Register() => Register(new MtsPremiumGiftPaymentProcessor());
    }
}
