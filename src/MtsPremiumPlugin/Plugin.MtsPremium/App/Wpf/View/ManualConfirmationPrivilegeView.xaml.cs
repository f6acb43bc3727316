/*
 * Shows a WPF window for manually confirming a privilege on an order. It builds its view model
 * from the order and the operation service, then, once the window activates, wires the window's
 * buttons to that view model's commands. Ten digit buttons, a remove-last-character button and a
 * clear button edit the user's number, and the confirm button runs the confirmation command. Each
 * binding is added to the activation scope, so it is released when the window deactivates.
 */
using System.Reactive.Disposables;
using System.Windows;
using System.Windows.Controls;
using Plugin.MtsPremium.App.Wpf.ViewModel;
using ReactiveUI;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;

namespace Plugin.MtsPremium.App.Wpf.View
{
    public partial class ManualConfirmationPrivilegeView : Window, IViewFor<ManualConfirmationPrivilegeViewModel>
    {
        public ManualConfirmationPrivilegeViewModel ViewModel { get; set; }
        /// <summary>
        /// The non-generic IViewFor property lets ReactiveUI get and set the view model through the
        /// interface, and the cast throws if an object of any other type is assigned.
        /// </summary>
        object IViewFor.ViewModel { get => ViewModel; set => ViewModel = (ManualConfirmationPrivilegeViewModel) value; }

        public ManualConfirmationPrivilegeView(IOrder order, IOperationService operationService)
        {
            InitializeComponent();

            // The view model must exist before activation, because the bindings below read
            // ViewModel when the window activates.
            ViewModel = new ManualConfirmationPrivilegeViewModel(order, operationService);

            this.WhenActivated(disposable =>
            {
                // Copies the view model into DataContext, so any bindings declared in the XAML
                // resolve against it.
                this.WhenAnyValue(x => x.ViewModel)
                    .BindTo(this, x => x.DataContext)
                    .DisposeWith(disposable);

                this.BindCommand(ViewModel, vm => vm.ConfirmPrivilegeCommand, v => v.ConfirmButton)
                    .DisposeWith(disposable);

                this.BindCommand(ViewModel, vm => vm.RemoveLastCharToUserNumberCommand, v => v.RemoveChar)
                    .DisposeWith(disposable);

                this.BindCommand(ViewModel, vm => vm.ClearUserNumberCommand, v => v.Clear)
                    .DisposeWith(disposable);

                // All ten digit buttons are bound to the same add-character command.
                this.BindCommand(ViewModel, vm => vm.AddCharToUserNumberCommand, v => v.button1)
                    .DisposeWith(disposable);
                this.BindCommand(ViewModel, vm => vm.AddCharToUserNumberCommand, v => v.button2)
                    .DisposeWith(disposable);
                this.BindCommand(ViewModel, vm => vm.AddCharToUserNumberCommand, v => v.button3)
                    .DisposeWith(disposable);
                this.BindCommand(ViewModel, vm => vm.AddCharToUserNumberCommand, v => v.button4)
                    .DisposeWith(disposable);
                this.BindCommand(ViewModel, vm => vm.AddCharToUserNumberCommand, v => v.button5)
                    .DisposeWith(disposable);
                this.BindCommand(ViewModel, vm => vm.AddCharToUserNumberCommand, v => v.button6)
                    .DisposeWith(disposable);
                this.BindCommand(ViewModel, vm => vm.AddCharToUserNumberCommand, v => v.button7)
                    .DisposeWith(disposable);
                this.BindCommand(ViewModel, vm => vm.AddCharToUserNumberCommand, v => v.button8)
                    .DisposeWith(disposable);
                this.BindCommand(ViewModel, vm => vm.AddCharToUserNumberCommand, v => v.button9)
                    .DisposeWith(disposable);
                this.BindCommand(ViewModel, vm => vm.AddCharToUserNumberCommand, v => v.button0)
                    .DisposeWith(disposable);
            });
        }
    }
}
