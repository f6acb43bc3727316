/*
 * View model for the dialog that confirms a found address inside the configuration screen's
 * router. Each of its two commands records the choice in IsSuccess and then pops the dialog off
 * the host router. The host reads IsSuccess when it sees that removal, so the flag has to be set
 * before NavigateBack runs.
 */
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System;
using System.Reactive;
using System.Windows.Input;

namespace Plugin.MtsPremium.App.Wpf.ViewModel
{
    public class ConfirmConfigurationDialogViewModel : ReactiveObject, IRoutableViewModel
    {
        private readonly ReactiveCommand<Unit, IRoutableViewModel> _navigateBack;
        private readonly ReactiveCommand<Unit, IRoutableViewModel> _navigateAccept;

        [Reactive]
        public string Address { get; set; }
        [Reactive]
        public bool IsSuccess { get; set; }
        /// <summary>
        /// Route segment the router uses for this dialog.
        /// </summary>
        public string UrlPathSegment => "Confirm";
        public IScreen HostScreen { get; }

        public ICommand NavigateBackCommand => _navigateBack;
        public ICommand NavigateAcceptCommand => _navigateAccept;

        public ConfirmConfigurationDialogViewModel(IScreen hostScreen, string address)
        {
            HostScreen = hostScreen;
            Address = address;

            _navigateBack = ReactiveCommand.CreateFromObservable(NavigateBack);
            _navigateAccept = ReactiveCommand.CreateFromObservable(NavigateAccept);
        }

        private IObservable<IRoutableViewModel> NavigateAccept()
        {
            // Accepting is the only path that sets the flag to true; the host saves only in that
            // case.
            IsSuccess = true;
            return HostScreen.Router.NavigateBack.Execute();
        }

        private IObservable<IRoutableViewModel> NavigateBack()
        {
            IsSuccess = false;
            return HostScreen.Router.NavigateBack.Execute();
        }
    }
}
