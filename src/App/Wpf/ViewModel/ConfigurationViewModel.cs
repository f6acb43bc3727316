/*
 * Backs the configuration window, where the user edits the token and location id, checks the
 * location against the server, confirms it in a dialog and then saves. The view model is its own
 * IScreen, so the dialog is pushed onto and popped off this Router. Every change of LocationId or
 * Token starts a lookup through the model; the lookup fills Address and enables or disables
 * confirm. When the dialog is popped, its IsSuccess flag decides whether the settings are saved
 * and the window is closed.
 */
using Clients.MtsPremium.Clients;
using Clients.MtsPremium.Models;
using Plugin.MtsPremium.App.Wpf.Model;
using Plugin.MtsPremium.App.Wpf.View;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using ReactiveUI.Validation.Abstractions;
using ReactiveUI.Validation.Contexts;
using Resto.Front.Api.UI;
using Splat;
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Plugin.MtsPremium.App.Wpf.ViewModel
{
    public class ConfigurationViewModel : ReactiveObject, IScreen, IValidatableViewModel, IDisposable
    {
        private readonly CompositeDisposable _compositeDisposable;
        private readonly ReactiveCommand<Unit, IRoutableViewModel> _confirmConfigCommand;
        private readonly IViewManager _viewManager;
        private readonly Window _thisWindow;

        private bool _disposedValue;

        [Reactive]
        public ConfigurationModel Model { get; set; }
        [Reactive]
        public string Token { get; set; }
        [Reactive]
        public string LocationId { get; set; }
        [Reactive]
        public string Address { get; set; }
        [Reactive]
        public string TokenValidationValue { get; set; }
        [Reactive]
        public string LocationIdValidationValue { get; set; }
        [Reactive]
        public WindowState VisibilityWindow { get; set; }

        /// <summary>
        /// An empty location id sets a message and disables confirm without asking the server. Any
        /// other value is looked up with the current token. An empty address sets a not-found
        /// message, and only a found address clears the message and enables confirm. WhenAnyValue
        /// emits on every change of either property, so each edit runs a new lookup.
        /// </summary>
        private IObservable<bool> CanExecuteConfirm =>
            this.WhenAnyValue(vm => vm.LocationId, vm => vm.Token)
            .Select(param =>
            {
                if (string.IsNullOrEmpty(param.Item1))
                {
                    LocationIdValidationValue = "Необходимо указать id локации";
                    return false;
                }

                Address = Model.GetAddress(param.Item2, param.Item1);
                if (string.IsNullOrEmpty(Address))
                {
                    LocationIdValidationValue = "Информация по данному id не найдена";
                    return false;
                }

                LocationIdValidationValue = string.Empty;
                return true;
            });

        public ICommand ConfirmConfigCommand => _confirmConfigCommand;
        public ConfigurationViewModel(IViewManager viewManager, Window window)
        {
            _compositeDisposable = new CompositeDisposable();
            Model = new ConfigurationModel();
            VisibilityWindow = WindowState.Maximized;
            ValidationContext = new ValidationContext();

            _viewManager = viewManager;
            _thisWindow = window;

            Router = new RoutingState();
            // Registers this instance as the IScreen and maps the dialog view model to its view,
            // so routing can resolve the view for the dialog.
            Locator.CurrentMutable.RegisterConstant(this, typeof(IScreen));
            Locator.CurrentMutable.Register(() => new ConfirmConfigurationDialogView(), typeof(IViewFor<ConfirmConfigurationDialogViewModel>));

            this.WhenAnyValue(x => x.Token)
                .Subscribe(token =>
                {
                    TokenValidationValue = string.IsNullOrEmpty(token) ? "Необходимо указать токен" : string.Empty;
                });

            // Model is already set at this point, so WhenAnyValue emits at once and the stored
            // settings fill the editable fields.
            this.WhenAnyValue(x => x.Model)
                .Where(q => q != null)
                .Subscribe(model =>
                {
                    Token = model.Token;
                    LocationId = model.LocationId;
                })
            .DisposeWith(_compositeDisposable);

            // Only change sets whose first change is a removal pass, which happens when the dialog
            // navigates back.
            Router.NavigationChanged.Where(q => q.Select(s => s.Reason).First() == DynamicData.ListChangeReason.Remove)
                .Subscribe(NavigateResult);

            // Confirm is enabled only while the last CanExecuteConfirm result was true; running it
            // pushes the dialog onto the router.
            _confirmConfigCommand = ReactiveCommand.CreateFromObservable(NavigateToConfirm, CanExecuteConfirm).DisposeWith(_compositeDisposable);
        }

        private void NavigateResult(DynamicData.IChangeSet<IRoutableViewModel> obj)
        {
            // Any removed view model other than the dialog becomes null, and then nothing is
            // saved.
            var viewModel = obj?.Select(s => s.Item.Current).First() as ConfirmConfigurationDialogViewModel;

            // A dialog that was not accepted leaves the window open for further edits.
            if (viewModel is { IsSuccess: true })
            {
                Model.SaveConfiguration(Token, LocationId);
                _thisWindow.Close();
            }
        }

        private IObservable<IRoutableViewModel> NavigateToConfirm()
        {
            // Passes the Address from the latest lookup so the dialog can show it.
            return Router.Navigate.Execute(new ConfirmConfigurationDialogViewModel(this, Address));
        }

        /// <summary>
        /// Chooses the field by a case-insensitive match on the TextBox name. A null keyboard
        /// result keeps the old value. The window stays minimized while the keyboard is shown and
        /// is maximized again afterwards.
        /// </summary>
        public void InputText(object sender)
        {
            if (sender is TextBox textBox)
            {
                VisibilityWindow = WindowState.Minimized;

                if (textBox.Name.ToLower().Contains("LocationIdValue".ToLower()))
                    LocationId = _viewManager.ShowKeyboard("Укажите Id локации", LocationId) ?? LocationId;

                if (textBox.Name.ToLower().Contains("TokenValue".ToLower()))
                    Token = _viewManager.ShowKeyboard("Укажите токен для авторизации", Token) ?? Token;

                VisibilityWindow = WindowState.Maximized;
            }
        }

        /// <summary>
        /// The flag makes later calls return at once, so the subscriptions are disposed only once;
        /// the disposing argument does not change what is released.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_disposedValue)
                return;

            _compositeDisposable?.Dispose();
            _disposedValue = true;
        }

        ~ConfigurationViewModel()
        {
            Dispose(disposing: false);
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        public ValidationContext ValidationContext { get; }
        public RoutingState Router { get; }
    }
}
