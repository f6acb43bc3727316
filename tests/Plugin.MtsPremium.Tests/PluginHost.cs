/*
 * Test fixture that boots the plugin on the in-memory Terminal, with a stub MTS Pass server on a
 * free loopback port. The constructor saves the access settings, swaps in TestModule and then
 * calls Plugin.Run. The fixture itself stands in for the notification service, so tests read
 * Notifications instead of a popup. Parallel tests are switched off for the assembly because the
 * module and the saved settings are set through static helpers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reactive.Disposables;
using Clients.MtsPremium.Models;
using Plugin.MtsPremium.App.DependencyInjection.Modules;
using Plugin.MtsPremium.App.Helpers;
using Plugin.MtsPremium.App.Interfaces;
using Plugin.MtsPremium.App.Models;
using Plugin.MtsPremium.App.Plugin.Extension;
using Resto.Front.Api.Host;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Plugin.MtsPremium.Tests
{
    /// <summary>
    /// Плагин, запущенный на кассе в памяти, с сервером МТС Pass на свободном порту loopback;
    /// всплывающее окно WPF заменено записью уведомлений.
    /// </summary>
    public sealed class PluginHost : IMtsPremiumNotificationService, IDisposable
    {
        public const string PremiumLink = "https://premium.mts.ru/pass/0f8fad5b-d9cb-469f-a165-70867728950e";
        public const string NotPremiumLink = "https://premium.mts.ru/pass/3b241101-e2bb-4255-8caf-4136c566a962";

        /// <summary>
        /// Each fixture gets a new temp folder as the terminal's configs directory.
        /// </summary>
        public readonly Terminal Terminal = new Terminal(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()));
        public readonly MtsPremiumServer.MtsPremiumServer Server;
        public readonly string ServerAddress;
        public readonly CompositeDisposable Subscriptions = new CompositeDisposable();
        public readonly List<MtsPremiumNotification> Notifications = new List<MtsPremiumNotification>();
        public readonly Product Burger = new Product { Name = "Бургер", Price = 450 };
        public readonly Product Coffee = new Product { Name = "Кофе", Price = 150 };
        public readonly Product Gift;

        public PluginHost(string locationId = "1001", params string[] discountTypes)
        {
            // Port 0 lets the OS choose a free port. The listener is stopped right away so that
            // HttpListener can bind the same port.
            var port = new TcpListener(IPAddress.Loopback, 0);
            port.Start();
            ServerAddress = $"http://127.0.0.1:{((IPEndPoint)port.LocalEndpoint).Port}/";
            port.Stop();
            Server = new MtsPremiumServer.MtsPremiumServer(ServerAddress, "mts-data.json");

            Terminal.PaymentTypes.Add(new Named { Name = "Наличные" });
            // Only this payment type carries a payment system key; tests pay with it to make the
            // MTS Pass payment.
            Terminal.PaymentTypes.Add(new Named { Name = "МТС Pass", PaymentSystemKey = "mts_premium_discount" });
            // With no names given, all three MTS Pass discount names from Consts are offered.
            // Passing names lets a test offer only some, for example only the gift discount.
            Terminal.DiscountTypes.AddRange((discountTypes.Any() ? discountTypes : Consts.NameDiscounts.Values.ToArray()).Select(n => new Named { Name = n }));
            // The only category is named like discount 2, and Gift is the only product in it.
            Terminal.Categories.Add(new Named { Name = Consts.NameDiscounts[2] });
            Gift = new Product { Name = "Десерт", Price = 200, Category = Terminal.Categories[0] };
            Terminal.Products.AddRange(new[] { Burger, Coffee, Gift });

            // Settings and the module are in place before Plugin.Run, so the plugin starts with
            // them.
            MtsConfigHelper.Save(new MtsConfig { AuthorizationToken = "demo-token", LocationId = locationId, Server = ServerAddress });
            PluginContext.SetModule(new TestModule(this));
            Plugin.Run(Subscriptions);
        }

        public void ShowPreferenceNotify(MtsPremiumNotification value) => Notifications.Add(value);

        public void Dispose()
        {
            // Releasing what Run registered comes first, then the module is reset and the server
            // closed.
            Subscriptions.Dispose();
            PluginContext.ResetModule();
            Server.Dispose();
        }

        private class TestModule : PluginContextModule
        {
            private readonly PluginHost _host;

            public TestModule(PluginHost host) => _host = host;

            /// <summary>
            /// Keeps every base binding and replaces only the notification service with the
            /// fixture.
            /// </summary>
            public override void Load()
            {
                base.Load();
                Rebind<IMtsPremiumNotificationService>().ToConstant(_host);
            }
        }
    }
}
