/*
 * Drives a keypad for typing a user number by hand and applying a privilege to the given order.
 * The keypad commands append text, remove the last character or clear the number, and the current
 * length enables or disables each one. Confirm becomes available only at exactly 12 characters. It
 * passes the order, the number and the operation service to the helper resolved from the kernel,
 * then closes the window given as the command parameter.
 */
using Ninject;
using Plugin.MtsPremium.App.Interfaces;
using Plugin.MtsPremium.App.Models;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using System.Reactive;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Input;

namespace Plugin.MtsPremium.App.Wpf.ViewModel
{
    public class ManualConfirmationPrivilegeViewModel : ReactiveObject
    {
        private readonly IOrder _order;
        private readonly ReactiveCommand<Window, Unit> _confirmPrivilege;
        private readonly ReactiveCommand<string, Unit> _addCharToUserNumber;
        private readonly ReactiveCommand<Unit, Unit> _removeLastCharToUserNumber;
        private readonly ReactiveCommand<Unit, Unit> _clearUserNumber;
        private readonly IMtsPremiumHelper _mtsPremiumHelper;
        private readonly IOperationService _operationService;

        [Reactive]
        public string UserNumber { get; set; }
        public ICommand ConfirmPrivilegeCommand => _confirmPrivilege;
        public ICommand AddCharToUserNumberCommand => _addCharToUserNumber;
        public ICommand RemoveLastCharToUserNumberCommand => _removeLastCharToUserNumber;
        public ICommand ClearUserNumberCommand => _clearUserNumber;


        public ManualConfirmationPrivilegeViewModel(IOrder order, IOperationService operationService)
        {
            // Starts empty rather than null because every command gate reads its Length.
            UserNumber = string.Empty;
            _mtsPremiumHelper = PluginContext.Kernel.Get<IMtsPremiumHelper>();

            _order = order;
            _operationService = operationService;

            // Add is allowed only below 12 characters. Remove and clear need at least one
            // character, which keeps Substring in RemoveCharCommand from getting a negative
            // length. Confirm needs exactly 12.
            _confirmPrivilege = ReactiveCommand.Create<Window>(ConfirmCommand, this.WhenAnyValue(vm => vm.UserNumber).Select(s => s.Length == 12));
            _addCharToUserNumber = ReactiveCommand.Create<string>(AddCharCommand, this.WhenAnyValue(vm => vm.UserNumber).Select(s => s.Length < 12));
            _removeLastCharToUserNumber = ReactiveCommand.Create(RemoveCharCommand, this.WhenAnyValue(vm => vm.UserNumber).Select(s => s.Length > 0));
            _clearUserNumber = ReactiveCommand.Create(ClearCommand, this.WhenAnyValue(vm => vm.UserNumber).Select(s => s.Length > 0));
        }

        private void ClearCommand()
        {
            UserNumber = string.Empty;
        }

        private void RemoveCharCommand()
        {
            // Drops the last character; for example "79" becomes "7".
            UserNumber = UserNumber.Substring(0, UserNumber.Length - 1);
        }

        private void AddCharCommand(string @char)
        {
            // Appends the whole command parameter as given.
            UserNumber += @char;
        }

        private void ConfirmCommand(Window window)
        {
            // The window is minimized before the helper call and closed after the call returns.
            window.WindowState = WindowState.Minimized;

            _mtsPremiumHelper.AddPreference(new AddedDiscountInformation
            {
                Order = _order,
                UserNumber = UserNumber,
                OperationService = _operationService
            });

            window.Close();
        }
    }
}
