/*
 * Loads, caches, saves and edits the MTS plugin configuration. GetMtsConfig reads through the
 * shared application cache and loads from MtsConfigHelper only when the entry is missing or
 * expired. Save persists the config, caches the saved object and pushes it to MtsConfigObserver
 * subscribers, so readers get the new settings without a reload.
 */
using Clients.MtsPremium.Interfaces;
using Clients.MtsPremium.Models;
using LazyCache;
using Plugin.MtsPremium.App.Helpers;
using Plugin.MtsPremium.App.Interfaces;
using Plugin.MtsPremium.App.Wpf.View;
using Resto.Front.Api.UI;
using Serilog;
using System;
using System.Diagnostics;
using System.Reactive.Subjects;
using System.Windows;

namespace Plugin.MtsPremium.App.Workers
{
    public class ConfigurationService : IConfigurationService
    {
        /// <summary>
        /// Кеширование конфигурации плагина
        /// </summary>
        private readonly string _mtsConfigCacheKey = "MtsConfig";

        public ISubject<IMtsConfig> MtsConfigObserver { get; set; } = new Subject<IMtsConfig>();

        /// <summary>
        /// Получение настроек MTS
        /// </summary>
        public IMtsConfig GetMtsConfig()
        {
            // The entry expires thirty minutes after it is added, and the next call after that
            // loads the configuration again.
            return PluginContext.AppCache.GetOrAdd(_mtsConfigCacheKey
                , MtsConfigHelper.Load
                , DateTimeOffset.Now.AddMinutes(30));
        }

        /// <summary>
        /// Сохранить конфигурацию
        /// </summary>
        public bool Save(MtsConfig config)
        {
            try
            {
                MtsConfigHelper.Save(config);

                PluginContext.AppCache.Remove(_mtsConfigCacheKey);
                PluginContext.AppCache.Add(_mtsConfigCacheKey, config, DateTimeOffset.Now.AddMinutes(30));

                // Отправляем сигнал

                MtsConfigObserver.OnNext(config);

                return true;
            }
            catch (Exception exception)
            {
                // A failure in saving, caching or a subscriber is logged and reported as false
                // instead of being thrown.
                Log.Error(exception, "При сохранении настроек MTS Premium произошел сбой: {0}", exception.Message);

                return false;
            }
        }

        /// <summary>
        /// Открыть настройки плагина
        /// </summary>
        public void ShowConfiguration(IViewManager viewManager)
        {
            // Invoke blocks the caller until the dialog closes, because ShowDialog runs inside the
            // dispatched action.
            Application.Current.Dispatcher.Invoke(() =>
            {
                var window = new ConfigurationView(viewManager);
                window.ShowDialog();
                Trace.WriteLine($"[{DateTimeOffset.Now}] close config window");
            });
        }
    }
}
