/*
 * Code-behind for the confirm-configuration dialog. It does not create a view model; it expects
 * one to be assigned from outside, for example by the router. On activation it makes that view
 * model the DataContext, binds the address text, and connects the back and accept buttons to the
 * matching navigation commands.
 */
using System.Reactive.Disposables;
using Plugin.MtsPremium.App.Wpf.ViewModel;
using ReactiveUI;

namespace Plugin.MtsPremium.App.Wpf.View
{
    /// <summary>
    /// Логика взаимодействия для ConfirmConfigurationDialogView.xaml
    /// </summary>
    public partial class ConfirmConfigurationDialogView : IViewFor<ConfirmConfigurationDialogViewModel>
    {
        public ConfirmConfigurationDialogView()
        {
            InitializeComponent();
            this.WhenActivated(disposables =>
            {
                // WhenAnyValue tracks later view model assignments, so DataContext stays in step
                // if the router swaps the view model.
                this.WhenAnyValue(x => x.ViewModel)
                    .BindTo(this, v => v.DataContext)
                    .DisposeWith(disposables);
                
                this.Bind(ViewModel, 
                        vm => vm.Address, 
                        v => v.AddressTextBlock.Text)
                    .DisposeWith(disposables);
                
                // BindCommand also drives each button's enabled state from the command's
                // CanExecute.
                this.BindCommand(ViewModel, vm => vm.NavigateBackCommand, v => v.BackButton)
                    .DisposeWith(disposables);
                
                this.BindCommand(ViewModel, vm => vm.NavigateAcceptCommand, v => v.AcceptButton)
                    .DisposeWith(disposables);
            });
        }

        public ConfirmConfigurationDialogViewModel ViewModel { get; set; }

        object IViewFor.ViewModel
        {
            get => ViewModel;
            set => ViewModel = (ConfirmConfigurationDialogViewModel)value;
        }
    }
}
