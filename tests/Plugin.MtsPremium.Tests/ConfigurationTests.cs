/*
 * Runs ConfigurationModel against the plugin hosted by PluginHost. The first test looks up
 * addresses through the stub MTS Pass server. The second test starts with a location the server
 * does not know, so a scan adds nothing. It then saves a known location and expects the next scan
 * and the report to use it.
 */
using Clients.MtsPremium.Models;
using Ninject;
using Plugin.MtsPremium.App.Helpers;
using Plugin.MtsPremium.App.Interfaces;
using Plugin.MtsPremium.App.Wpf.Model;
using Xunit;

namespace Plugin.MtsPremium.Tests
{
    public class ConfigurationTests
    {
        [Fact]
        public void GetAddressGivesAddressOfKnownLocationOnlyAndKeepsItInCache()
        {
            using (var host = new PluginHost())
            {
                var model = new ConfigurationModel();

                Assert.Equal("Москва, ул. Тверская, 1", model.GetAddress("demo-token", "1001"));
                // An unknown location gives an empty string, not null or an exception.
                Assert.Equal(string.Empty, model.GetAddress("demo-token", "9999"));
                // The stub server answers a wrong token with 401, and the model turns that into an
                // empty string too.
                Assert.Equal(string.Empty, model.GetAddress("wrong-token", "1001"));
                // With the server closed the known address still comes back, so it must be served
                // from the model's cache.
                host.Server.Dispose();
                Assert.Equal("Москва, ул. Тверская, 1", model.GetAddress("demo-token", "1001"));
            }
        }

        [Fact]
        public void SavedSettingsAreReadBackAndUsedByHelperAndReport()
        {
            using (var host = new PluginHost(locationId: "9999"))
            {
                // These are resolved before the settings are saved, so the test shows that objects
                // created earlier still see the new location.
                _ = PluginContext.Kernel.Get<IMtsPremiumHelper>();
                _ = PluginContext.MtsPremiumPreference;
                var order = host.Terminal.OpenOrder(host.Burger);
                host.Terminal.Scan(order, PluginHost.PremiumLink);
                Assert.Empty(order.Discounts);

                new ConfigurationModel().SaveConfiguration("demo-token", "1001");

                MtsConfig saved = MtsConfigHelper.Load();
                Assert.Equal(("demo-token", "1001", host.ServerAddress), (saved.AuthorizationToken, saved.LocationId, saved.Server));
                host.Terminal.Scan(order, PluginHost.PremiumLink);
                Assert.Single(order.Discounts);
                host.Terminal.Bill(host.Terminal.Pay(order, "МТС Pass", 45));
                // The stub server stamps each history item with the location from the request
                // path, so this proves the queue sent with the newly saved location.
                Assert.Equal("1001", (string)Assert.Single(host.Server.History)["locationId"]);
            }
        }
    }
}
