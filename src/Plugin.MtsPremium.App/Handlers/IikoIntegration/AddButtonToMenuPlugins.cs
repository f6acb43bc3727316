/*
 * Both button registrations are kept in one CompositeDisposable, so a single Dispose removes them
 * together; the settings callback passes on the host's view manager, and the diagnostics callback
 * ignores its arguments.
 */
using System;
using System.Reactive.Disposables;

namespace Plugin.MtsPremium.App.Handlers.IikoIntegration
{
    /// <summary>
    /// Кнопки плагина в меню плагинов: настройки и диагностика
    /// </summary>
    public class AddButtonToMenuPlugins : IDisposable
    {
        private readonly CompositeDisposable _buttons = new CompositeDisposable();

        public AddButtonToMenuPlugins()
        {
            _buttons.Add(PluginContext.Integration.AddButtonToPluginsMenu("МТС Pass: настройки",
                x => PluginContext.Configuration.ShowConfiguration(x.viewManager)));
            _buttons.Add(PluginContext.Integration.AddButtonToPluginsMenu("МТС Pass: диагностика",
                _ => PluginContext.DiagnosticService.ShowInformation()));
        }

        public void Dispose() => _buttons.Dispose();
    }
}
