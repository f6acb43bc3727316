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

        public static MtsConfig Load() =>
            File.Exists(FilePath) ? JsonConvert.DeserializeObject<MtsConfig>(File.ReadAllText(FilePath)) : new MtsConfig();

        public static void Save(MtsConfig config)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(config, Formatting.Indented));
        }
    }
}
