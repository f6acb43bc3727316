/*
 * Plugin entry points: Run registers two payment processors and four UI and order handlers into
 * the caller's CompositeDisposable.
 */
using System.Reactive.Disposables;
using Plugin.MtsPremium.App.Handlers.IikoIntegration;
using Plugin.MtsPremium.App.Processors;
using Serilog;

namespace Plugin.MtsPremium
{
    public static class Plugin
    {
        public static void Run(CompositeDisposable subscriptions)
        {
            Log.Information("Starting...");

            subscriptions.Add(MtsPremiumDiscountPaymentProcessor.Register());
            subscriptions.Add(MtsPremiumGiftPaymentProcessor.Register());
            subscriptions.Add(new AddButtonToMenuPlugins());
            subscriptions.Add(new AddButtonToEditOrderScreen());
            subscriptions.Add(new ScanQrCodeHandler());
            subscriptions.Add(new MtsPremiumAddToOrderHandler());
        }

        /// <summary>
        /// Only logs; the registrations are released when the caller disposes the collection it
        /// passed to Run.
        /// </summary>
        public static void Stop()
        {
            Log.Information("Stopping...");
        }
    }
}
