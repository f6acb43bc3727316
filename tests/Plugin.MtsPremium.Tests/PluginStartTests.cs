/*
 * Checks that Plugin.Run adds three buttons in a fixed order and a scan handler that claims the
 * MTS Pass link. It also checks that disposing the subscriptions removes the buttons and leaves
 * the link unhandled.
 */
using Xunit;

namespace Plugin.MtsPremium.Tests
{
    public class PluginStartTests
    {
        [Fact]
        public void RunRegistersButtonsAndScanDespiteRefusedPaymentSystems_DisposeRemovesThem()
        {
            using (var host = new PluginHost())
            {
                var order = host.Terminal.OpenOrder(host.Burger);
                Assert.Equal(new[] { "МТС Pass: настройки", "МТС Pass: диагностика", "МТС Pass" }, host.Terminal.Buttons.Keys);
                Assert.True(host.Terminal.Scan(order, PluginHost.PremiumLink));

                host.Subscriptions.Dispose();

                Assert.Empty(host.Terminal.Buttons);
                Assert.False(host.Terminal.Scan(order, PluginHost.PremiumLink));
            }
        }
    }
}
