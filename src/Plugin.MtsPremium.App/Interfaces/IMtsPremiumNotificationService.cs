/*
 * Displays a privilege notification built from MtsPremiumNotification.
 */
using Plugin.MtsPremium.App.Models;

namespace Plugin.MtsPremium.App.Interfaces
{
    public interface IMtsPremiumNotificationService
    {
        void ShowPreferenceNotify(MtsPremiumNotification value);
    }
}
