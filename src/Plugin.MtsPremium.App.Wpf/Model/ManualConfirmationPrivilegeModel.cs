using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Plugin.MtsPremium.App.Wpf.Model
{
    /// <summary>
    /// [Reactive] makes Fody add change notification, so setting UserNumber updates bindings.
    /// </summary>
    public class ManualConfirmationPrivilegeModel : ReactiveObject
    {
        /// <summary>
        /// Привилегия ручного подтверждения для пользователя
        /// </summary>
        [Reactive]
        public string UserNumber { get; set; }
    }
}
