/*
 * Shows a pop-up window for a notification. The view model is built from that notification. When
 * the window activates, the message text and the border background are two-way bound to the view
 * model's properties, and each binding is released when the window deactivates.
 */
using System.Reactive.Disposables;
using System.Windows;
using Plugin.MtsPremium.App.Models;
using Plugin.MtsPremium.App.Wpf.ViewModel;
using ReactiveUI;

namespace Plugin.MtsPremium.App.Wpf.View
{
    public partial class PopUpPrivilegeAvailableView : Window, IViewFor<PopUpPrivilegeAvailableViewModel>
    {
        public PopUpPrivilegeAvailableViewModel ViewModel { get; set; }
        object IViewFor.ViewModel { get => ViewModel; set => ViewModel = (PopUpPrivilegeAvailableViewModel) value; }

        public PopUpPrivilegeAvailableView(MtsPremiumNotification notification)
        {
            InitializeComponent();

            ViewModel = new PopUpPrivilegeAvailableViewModel(notification);

            this.WhenActivated(d =>
            {
                this.WhenAnyValue(vm => vm.ViewModel)
                    .BindTo(this, v => v.DataContext)
                    .DisposeWith(d);

                this.Bind(ViewModel, vm => vm.Message, v => v.Message.Text)
                    .DisposeWith(d);

                // The border's Background brush follows the view model's Background value.
                this.Bind(ViewModel, vm => vm.Background, v => v.border.Background)
                    .DisposeWith(d);
            });
        }
    }
}
