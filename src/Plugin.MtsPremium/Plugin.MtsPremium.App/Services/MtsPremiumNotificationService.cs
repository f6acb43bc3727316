/*
 * Logs each privilege notification as indented JSON, then shows it in a modal pop-up on the WPF
 * dispatcher; Invoke keeps the caller waiting until the pop-up is closed.
 */
using Plugin.MtsPremium.App.Extensions;
using Plugin.MtsPremium.App.Interfaces;
using Plugin.MtsPremium.App.Models;
using Plugin.MtsPremium.App.Wpf.View;
using Serilog;
using System.Windows;

namespace Plugin.MtsPremium.App.Services
{
    public class MtsPremiumNotificationService : IMtsPremiumNotificationService
    {
        public void ShowPreferenceNotify(MtsPremiumNotification value)
        {
            Log.Information(value.ToJson(Newtonsoft.Json.Formatting.Indented));

            Application.Current.Dispatcher.Invoke(() =>
            {
                var popUp = new PopUpPrivilegeAvailableView(value);
                _ = popUp.ShowDialog();
            });
        }
    }
}
