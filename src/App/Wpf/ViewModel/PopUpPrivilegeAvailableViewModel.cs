/*
 * Picks the popup's background brush from the notification's IsSuccess flag, parsing one hex
 * colour string for success and another for failure, and copies the notification's message for
 * display.
 */
using Plugin.MtsPremium.App.Models;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System.Windows.Media;

namespace Plugin.MtsPremium.App.Wpf.ViewModel
{
    public class PopUpPrivilegeAvailableViewModel : ReactiveObject
    {
        [Reactive]
        public Brush Background { get; set; }
        [Reactive]
        public string Message { get; set; }

        public PopUpPrivilegeAvailableViewModel(MtsPremiumNotification notification)
        {
            Background = notification.IsSuccess
                ? (Brush)new BrushConverter().ConvertFromString("#70B96C")
                : (Brush)new BrushConverter().ConvertFromString("#DD4D4A");

            Message = notification.Message;
        }
    }
}
