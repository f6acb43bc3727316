/*
 * Reacts to barcodes scanned while an order is edited. A code that passes BonusLinkValidator has
 * its user Guid extracted and handed to IMtsPremiumHelper.AddPreference, and the scan is then
 * marked Handled. Any other code returns early and is left for the host.
 */
using Ninject;
using Plugin.MtsPremium.App.Interfaces;
using Plugin.MtsPremium.App.Models;
using Plugin.MtsPremium.App.Validators;
using Resto.Front.Api;
using System;
using System.Text.RegularExpressions;

namespace Plugin.MtsPremium.App.Handlers.IikoIntegration
{
    /// <summary>
    /// QR-код МТС Pass, отсканированный на экране заказа
    /// </summary>
    public class ScanQrCodeHandler : IDisposable
    {
        private readonly IDisposable _subscription;

        public ScanQrCodeHandler()
        {
            _subscription = PluginContext.Notifications.OrderEditBarcodeScanned.Subscribe(OnBarcodeScanned);
        }

        private static void OnBarcodeScanned(BarcodeScannedEventArgs args)
        {
            if (!new BonusLinkValidator().Validate(args.Barcode).IsValid)
                return;

            // Only the first match of GuidPattern in the lower-cased barcode is taken as the user
            // id.
            var userId = Regex.Match(args.Barcode.ToLower(), BonusLinkValidator.GuidPattern).Value;
            PluginContext.Kernel.Get<IMtsPremiumHelper>().AddPreference(new AddedDiscountInformation
            {
                Order = args.Order,
                UserId = Guid.Parse(userId),
                OperationService = args.OperationService
            });
            args.Handled = true;
        }

        public void Dispose() => _subscription.Dispose();
    }
}
