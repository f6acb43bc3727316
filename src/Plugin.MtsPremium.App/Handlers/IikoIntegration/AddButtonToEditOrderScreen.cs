/*
 * Adds a button to the order edit screen that opens ManualConfirmationPrivilegeView modally for
 * that order; disposing the handler removes the button.
 */
using Plugin.MtsPremium.App.Wpf.View;
using System;
using System.Windows;

namespace Plugin.MtsPremium.App.Handlers.IikoIntegration
{
    /// <summary>
    /// Кнопка на экране заказа: привилегия МТС Pass по номеру
    /// </summary>
    public class AddButtonToEditOrderScreen : IDisposable
    {
        private readonly IDisposable _button;

        public AddButtonToEditOrderScreen()
        {
            _button = PluginContext.Integration.AddButtonToEditOrderScreen("МТС Pass", x => ShowDialog(x.order, x.operationService));
        }

        private static void ShowDialog(Resto.Front.Api.Data.Orders.IOrder order, Resto.Front.Api.IOperationService operationService)
        {
            // Dispatcher.Invoke runs the dialog on the WPF UI thread and blocks the button
            // callback until the dialog closes.
            Application.Current.Dispatcher.Invoke(() => new ManualConfirmationPrivilegeView(order, operationService).ShowDialog());
        }

        public void Dispose() => _button.Dispose();
    }
}
