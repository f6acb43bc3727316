/*
 * Checks what the send queue reports to the stub server's history after orders with a privilege
 * are billed. A billed order is reported once with its MTS Pass payment, and a deleted one never.
 * A split order is reported only after all its children are billed or deleted, as one item whose
 * size sums the children's MTS Pass payments. The last test polls the history, since sending
 * happens on a timer.
 */
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Xunit;

namespace Plugin.MtsPremium.Tests
{
    public class ReportTests
    {
        [Fact]
        public void BilledOrderIsReportedWithItsExternalPayment()
        {
            using (var host = new PluginHost())
            {
                var order = host.Terminal.OpenOrder(host.Burger);
                host.Terminal.Scan(order, PluginHost.PremiumLink);
                // The burger costs 450: 405 in cash plus 45 through MTS Pass. The report expects
                // size 45 and percent 0.1, that is 45 / 450.
                host.Terminal.Pay(order, "Наличные", 405);
                host.Terminal.Pay(order, "МТС Pass", 45);

                host.Terminal.Bill(order);
                // Billing twice must still yield a single history item.
                host.Terminal.Bill(order);

                var item = Assert.Single(host.Server.History);
                Assert.Equal(("Discount", 0.1m, 45m), ((string)item["type"], (decimal)item["percent"], (decimal)item["size"]));
                Assert.Equal(order.Id.ToString(), (string)item["orderId"]);
                Assert.Equal("7c9e6679-7425-40de-944b-e07fc1f90ae7", (string)item["premiumGuid"]);
            }
        }

        [Fact]
        public void DeletedOrderLeavesQueue()
        {
            using (var host = new PluginHost())
            {
                var order = host.Terminal.OpenOrder(host.Burger);
                host.Terminal.Scan(order, PluginHost.PremiumLink);

                host.Terminal.Delete(order);
                // Paying and billing after deletion must not bring the order back into the queue.
                host.Terminal.Bill(host.Terminal.Pay(order, "МТС Pass", 45));

                Assert.Empty(host.Server.History);
            }
        }

        [Fact]
        public void SplitOrderIsReportedOnceAllChildOrdersAreBilledOrDeleted()
        {
            using (var host = new PluginHost())
            {
                // Остановленная очередь запускается снова
                PluginContext.MtsPremiumPreference.Start();
                PluginContext.MtsPremiumPreference.Stop();
                PluginContext.MtsPremiumPreference.Start();
                var order = host.Terminal.OpenOrder(host.Burger, host.Coffee, host.Gift);
                host.Terminal.Scan(order, PluginHost.PremiumLink);
                // Each split moves the parent's current first item into a new child: burger, then
                // coffee, then the gift, whose child is deleted.
                var first = host.Terminal.Split(order, order.Items[0]);
                var second = host.Terminal.Split(order, order.Items[0]);
                host.Terminal.Delete(host.Terminal.Split(order, order.Items[0]));

                // The children pay 45 and 15 through MTS Pass, so the split order is reported with
                // size 60.
                host.Terminal.Bill(host.Terminal.Pay(first, "МТС Pass", 45));
                host.Terminal.Bill(host.Terminal.Pay(second, "МТС Pass", 15));
                // Отправленные заказы уходят из очереди, пока её обходит таймер
                foreach (var other in new[] { host.Terminal.OpenOrder(host.Burger), host.Terminal.OpenOrder(host.Burger) })
                {
                    host.Terminal.Scan(other, PluginHost.PremiumLink);
                    // Each of these orders gets one child paid 45, giving the two 45 reports.
                    host.Terminal.Bill(host.Terminal.Pay(host.Terminal.Split(other, other.Items[0]), "МТС Pass", 45));
                }

                var wait = Stopwatch.StartNew();
                // Waits up to 45 seconds, in 200 ms steps, for all three reports.
                while (host.Server.History.Count < 3 && wait.Elapsed.TotalSeconds < 45)
                    Thread.Sleep(200);
                Assert.Equal(new[] { 45m, 45m, 60m }, host.Server.History.Select(item => (decimal)item["size"]).OrderBy(size => size));
            }
        }
    }
}
