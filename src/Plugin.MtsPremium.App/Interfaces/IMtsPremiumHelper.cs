/*
 * Takes the order and guest identity gathered by ScanQrCodeHandler.
 */
using Plugin.MtsPremium.App.Models;

namespace Plugin.MtsPremium.App.Interfaces
{
    public interface IMtsPremiumHelper
    {
        void AddPreference(AddedDiscountInformation value);
    }
}
