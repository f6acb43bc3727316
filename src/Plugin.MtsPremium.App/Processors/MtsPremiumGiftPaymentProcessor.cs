using Resto.Front.Api;
using Resto.Front.Api.Exceptions;
using Serilog;
using System;
using System.Reactive.Disposables;

namespace Plugin.MtsPremium.App.Processors
{
    /// <summary>
    /// Тип оплаты "подарок МТС Pass": двойник MtsPremiumDiscountPaymentProcessor со своим ключом
    /// </summary>
    internal class MtsPremiumGiftPaymentProcessor : MtsPremiumDiscountPaymentProcessor, IPaymentProcessor
    {
        public new string PaymentSystemKey => "mts_premium_gift";

        public new string PaymentSystemName => "mts premium gift";

        public static new IDisposable Register()
        {
            IDisposable disposable = Disposable.Empty;
            try
            {
                disposable = PluginContext.Operations.RegisterPaymentSystem(new MtsPremiumGiftPaymentProcessor(), false);
                Log.Information("{ProcessorName} was registered.", nameof(MtsPremiumGiftPaymentProcessor));
            }
            catch (LicenseRestrictionException er)
            {
                Log.Error(er, "{ProcessorName} was not registered.", nameof(MtsPremiumGiftPaymentProcessor));
            }
            catch (Exception er)
            {
                Log.Error(er, er.Message);
            }

            return disposable;
        }
    }
}
