using System.Diagnostics;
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
                host.Terminal.Pay(order, "Наличные", 405);
                host.Terminal.Pay(order, "МТС Pass", 45);

                host.Terminal.Bill(order);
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
                host.Terminal.Bill(host.Terminal.Pay(order, "МТС Pass", 45));

                Assert.Empty(host.Server.History);
            }
        }

        [Fact]
        public void SplitOrderIsReportedOnceAllChildOrdersAreBilledOrDeleted()
        {
            using (var host = new PluginHost())
            {
                PluginContext.MtsPremiumPreference.Start();
                var order = host.Terminal.OpenOrder(host.Burger, host.Coffee, host.Gift);
                host.Terminal.Scan(order, PluginHost.PremiumLink);
                var first = host.Terminal.Split(order, order.Items[0]);
                var second = host.Terminal.Split(order, order.Items[0]);
                host.Terminal.Delete(host.Terminal.Split(order, order.Items[0]));

                host.Terminal.Bill(host.Terminal.Pay(first, "МТС Pass", 45));
                host.Terminal.Bill(host.Terminal.Pay(second, "МТС Pass", 15));

                var wait = Stopwatch.StartNew();
                while (host.Server.History.Count == 0 && wait.Elapsed.TotalSeconds < 45)
                    Thread.Sleep(200);
                var item = Assert.Single(host.Server.History);
                Assert.Equal(60m, (decimal)item["size"]);
            }
        }
    }
}
