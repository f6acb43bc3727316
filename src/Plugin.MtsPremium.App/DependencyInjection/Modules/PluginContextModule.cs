/*
 * Ninject bindings for the plugin. Host services are read from Resto.Front.Api.PluginContext on
 * each resolution, while the cache and the plugin's own services are singletons. IPremiumClient
 * has no scope, so each resolution builds a fresh client from the configuration current at that
 * moment, and all such clients share the singleton cache.
 */
using Clients.MtsPremium.Clients;
using Clients.MtsPremium.Interfaces;
using LazyCache;
using LazyCache.Providers;
using Microsoft.Extensions.Caching.Memory;
using Ninject;
using Ninject.Modules;
using Plugin.MtsPremium.App.Interfaces;
using Plugin.MtsPremium.App.Services;
using Plugin.MtsPremium.App.Workers;
using Resto.Front.Api;
using Resto.Front.Api.Data.Security;

namespace Plugin.MtsPremium.App.DependencyInjection.Modules
{
    public class PluginContextModule : NinjectModule
    {
        public override void Load()
        {
            Bind<IOperationService>().ToMethod(_ => Resto.Front.Api.PluginContext.Operations);
            Bind<INotificationService>().ToMethod(_ => Resto.Front.Api.PluginContext.Notifications);
            Bind<IPluginIntegrationService>().ToMethod(_ => Resto.Front.Api.PluginContext.Integration);
            // Credentials are fetched from the host on each resolution rather than captured once.
            Bind<ICredentials>().ToMethod(_ => Resto.Front.Api.PluginContext.Operations.GetCredentials());
            // One cache for the kernel's lifetime; because PremiumClient keys include server and
            // token, sharing it across client instances keeps entries from different settings
            // apart.
            Bind<IAppCache>().ToMethod(_ => new CachingService(new MemoryCacheProvider(new MemoryCache(new MemoryCacheOptions())))).InSingletonScope();

            // Клиент МТС Pass на текущих настройках: после их смены службы запрашивают его снова
            Bind<IPremiumClient>().ToMethod(ctx =>
                new PremiumClient(ctx.Kernel.Get<IConfigurationService>().GetMtsConfig(), ctx.Kernel.Get<IAppCache>()));

            Bind<IConfigurationService>().To<ConfigurationService>().InSingletonScope();
            Bind<IMtsPremiumSendOrderInformation>().To<MtsPremiumSendOrderInformation>().InSingletonScope();
            Bind<IDiagnosticService>().To<DiagnosticService>().InSingletonScope();
            Bind<IMtsPremiumHelper>().To<MtsPremiumHelper>().InSingletonScope();
            Bind<IMtsPremiumNotificationService>().To<MtsPremiumNotificationService>().InSingletonScope();
        }
    }
}
