/*
 * The constructor initializes PluginContext and then starts Plugin.Run with one shared
 * CompositeDisposable; Dispose first releases those subscriptions and then calls Plugin.Stop.
 */
using Resto.Front.Api;
using System.Reactive.Disposables;

namespace Plugin.MtsPremium
{
    /// <summary>
    /// Класс плагина, который создаёт iikoFront
    /// </summary>
    public sealed class MtsPremiumPlugin : IFrontPlugin
    {
        private readonly CompositeDisposable _subscriptions = new CompositeDisposable();

        public MtsPremiumPlugin()
        {
            PluginContext.Initialize();
            Plugin.Run(_subscriptions);
        }

        public void Dispose()
        {
            _subscriptions.Dispose();
            Plugin.Stop();
        }
    }
}
