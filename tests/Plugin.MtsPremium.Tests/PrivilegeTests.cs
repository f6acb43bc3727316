/*
 * Covers how an MTS Pass guest becomes discounts on an order. A premium link yields the first
 * discount from Consts, the server's premium GUID in external data and one success notice. A
 * subscriber without premium gets no discount and a failure notice, and an unrelated barcode is
 * left to the front. Further cases offer only the gift discount, or look the guest up by user
 * number.
 */
using System.Linq;
using Ninject;
using Plugin.MtsPremium.App.Interfaces;
using Plugin.MtsPremium.App.Models;
using Plugin.MtsPremium.App.Plugin.Extension;
using Xunit;

namespace Plugin.MtsPremium.Tests
{
    public class PrivilegeTests
    {
        [Fact]
        public void ScannedLinkOfPremiumSubscriberAddsFirstDiscountAndExternalData()
        {
            using (var host = new PluginHost())
            {
                var order = host.Terminal.OpenOrder(host.Burger);

                Assert.True(host.Terminal.Scan(order, PluginHost.PremiumLink));

                Assert.Equal(Consts.NameDiscounts[1], Assert.Single(order.Discounts).Name);
                // This GUID is not the one in the link; the stub server answers the status request
                // with the subscriber's premiumGuid.
                Assert.Contains("7c9e6679-7425-40de-944b-e07fc1f90ae7", order.ExternalData["MtsPremiumPlugin"]);
                Assert.True(Assert.Single(host.Notifications).IsSuccess);
            }
        }

        [Fact]
        public void SubscriberWithoutPremiumGetsNoDiscountAndFailureNotice()
        {
            using (var host = new PluginHost())
            {
                var order = host.Terminal.OpenOrder(host.Burger);

                // The link is still claimed by the plugin, even though the guest turns out not to
                // be premium.
                Assert.True(host.Terminal.Scan(order, PluginHost.NotPremiumLink));

                Assert.Empty(order.Discounts);
                Assert.False(order.ExternalData.ContainsKey("MtsPremiumPlugin"));
                Assert.False(Assert.Single(host.Notifications).IsSuccess);
            }
        }

        [Fact]
        public void CodeThatIsNoMtsPassLinkIsLeftToFront()
        {
            using (var host = new PluginHost())
            {
                // A plain product barcode is not handled and raises no notice.
                Assert.False(host.Terminal.Scan(host.Terminal.OpenOrder(host.Burger), "4600000000000"));
                Assert.Empty(host.Notifications);
            }
        }

        [Fact]
        public void OnlyGiftDiscountConfiguredAddsGiftDiscountAndOneGiftProduct()
        {
            using (var host = new PluginHost("1001", Consts.NameDiscounts[2]))
            {
                var order = host.Terminal.OpenOrder(host.Burger);

                host.Terminal.Scan(order, PluginHost.PremiumLink);

                Assert.Equal(Consts.NameDiscounts[2], Assert.Single(order.Discounts).Name);
                // Exactly one gift product is appended after the ordered burger.
                Assert.Equal(new[] { host.Burger, host.Gift }, order.Items.Cast<Resto.Front.Api.Host.ProductItem>().Select(i => i.Product));
                Assert.Contains("\"Type\":1", order.ExternalData["MtsPremiumPlugin"]);
            }
        }

        [Fact]
        public void PreferenceByUserNumberReachesSubscriberOfThatNumber()
        {
            using (var host = new PluginHost())
            {
                var order = host.Terminal.OpenOrder(host.Burger);

                // Calls the helper directly with UserNumber instead of a scanned UserId, and the
                // terminal doubles as operation service. The stub server matches the number
                // against subscribers' userNumber and returns that subscriber's code, expected
                // below.
                PluginContext.Kernel.Get<IMtsPremiumHelper>().AddPreference(new AddedDiscountInformation
                {
                    Order = order,
                    UserNumber = "790000000001",
                    OperationService = host.Terminal
                });

                Assert.Single(order.Discounts);
                Assert.Contains("PRM-1", order.ExternalData["MtsPremiumPlugin"]);
            }
        }
    }
}
