/*
 * Static service locator for the plugin, backed by one Ninject controller whose module can be
 * replaced or reset. Each property resolves its service from the kernel on every access.
 * Initialize must run before the rest: it makes sure a WPF Application and dispatcher exist, then
 * starts the order-information sender and the diagnostic service.
 */
using System.Threading;
using Clients.MtsPremium.Interfaces;
using Ninject;
using Plugin.MtsPremium.App;
using Plugin.MtsPremium.App.DependencyInjection.Modules;
using Plugin.MtsPremium.App.Interfaces;
using LazyCache;
using Ninject.Modules;
using Resto.Front.Api;
using Resto.Front.Api.Data.Security;
using System;
using System.Windows;
using Awesome.Iiko.ViewSession;

namespace Plugin.MtsPremium
{
    public static class PluginContext
    {
        /// <summary>
        /// Created once per process when the class is first used; SetModule and ResetModule act on
        /// this same controller.
        /// </summary>
        private static readonly NinjectController Controller = new NinjectController(new PluginContextModule());

        public static IKernel Kernel => Controller.Kernel;

        /// <summary>
        /// A getter rather than a cached field, so a module swapped in through SetModule takes
        /// effect on the next access.
        /// </summary>
        public static ILog IikoLogger => Kernel.Get<ILog>();

        public static IAppCache AppCache => Kernel.Get<IAppCache>();

        public static ICredentials Credentials => Kernel.Get<ICredentials>();

        public static IServiceProvider Services => Kernel.Get<IServiceProvider>();

        public static ILicensingService Licensing => Kernel.Get<ILicensingService>();

        public static IOperationService Operations => Kernel.Get<IOperationService>();

        public static INotificationService Notifications => Kernel.Get<INotificationService>();

        public static IPluginIntegrationService Integration => Kernel.Get<IPluginIntegrationService>();

        public static IViewSession ViewSession => Kernel.Get<IViewSession>();

        public static IMtsConfig MtsConfig => Kernel.Get<IMtsConfig>();

        public static IConfigurationService Configuration => Kernel.Get<IConfigurationService>();

        public static IMtsPremiumSendOrderInformation MtsPremiumPreference => Kernel.Get<IMtsPremiumSendOrderInformation>();

        public static IDiagnosticService DiagnosticService => Kernel.Get<IDiagnosticService>();
        
        public static void ResetModule()
        {
            Controller.ResetModule();
        }

        public static void SetModule(NinjectModule module)
        {
            Controller.SetModule(module);
        }

        public static void Initialize()
        {
            // The UI dispatcher comes first, so services started next can already use
            // Application.Current.
            InitializeUiDispatcher();
            MtsPremiumPreference.Start();
            DiagnosticService.Start();
        }

        private static void InitializeUiDispatcher()
        {
            // Inside a host that already runs WPF, its Application is reused, because only one can
            // exist per AppDomain.
            if (Application.Current != null)
            {
                return;
            }
            
            using (var uiThreadStartedSignal = new ManualResetEvent(initialState: false))
            {
                var uiThread = new Thread(() =>
                {
                    // OnExplicitShutdown keeps the dispatcher alive after the plugin's windows
                    // close.
                    var app = new Application { ShutdownMode = ShutdownMode.OnExplicitShutdown };

                    StartupEventHandler onStartup = null;
                    // The handler removes itself after signalling, so it runs only once.
                    onStartup = (sender, e) =>
                    {
                        uiThreadStartedSignal.Set();
                        app.Startup -= onStartup;
                    };
                    app.Startup += onStartup;

                    app.Run();
                });
                // WPF requires a single-threaded apartment for its UI thread.
                uiThread.SetApartmentState(ApartmentState.STA);
                uiThread.Start();
                // Blocks until Startup fires, so Application.Current is set before Initialize
                // continues and the event is disposed.
                uiThreadStartedSignal.WaitOne();
            }
        }
    }
}
