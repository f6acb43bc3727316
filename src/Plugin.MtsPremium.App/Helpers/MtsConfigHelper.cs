/*
 * Reads and writes the plugin settings as JSON; the path is rebuilt from the host's configs
 * directory on every call.
 */
using Clients.MtsPremium.Models;
using Newtonsoft.Json;
using System.IO;

namespace Plugin.MtsPremium.App.Helpers
{
    /// <summary>
    /// Файл настроек плагина MtsConfig.json в папке настроек iikoFront
    /// </summary>
    public static class MtsConfigHelper
    {
        private static string FilePath => Path.Combine(PluginContext.Integration.GetConfigsDirectoryPath(), "MtsConfig.json");

        public static MtsConfig Load()
        {
            var path = FilePath;
            // A missing file gives a default MtsConfig, so the first start works without any saved
            // settings.
            return File.Exists(path) ? JsonConvert.DeserializeObject<MtsConfig>(File.ReadAllText(path)) : new MtsConfig();
        }

        public static void Save(MtsConfig config)
        {
            var path = FilePath;
            // The folder is created first so that writing succeeds when it does not exist yet; the
            // file is then fully overwritten with indented JSON.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, JsonConvert.SerializeObject(config, Formatting.Indented));
        }
    }
}
