/*
 * Loads the saved token, location id and server into reactive properties. It checks a token and
 * location id against the server by asking a PremiumClient for that location's data, and saves a
 * new token and location id to the plugin configuration. GetAddress and SaveConfiguration take the
 * token and location id as arguments, but both reuse the Server value loaded in the constructor.
 */
using Clients.MtsPremium.ResponceContent;
using Clients.MtsPremium.Clients;
using Clients.MtsPremium.Interfaces;
using Clients.MtsPremium.Models;
using RestSharp;
using ReactiveUI.Fody.Helpers;
using ReactiveUI;

namespace Plugin.MtsPremium.App.Wpf.Model
{
    public class ConfigurationModel : ReactiveObject
    {
        [Reactive]
        public string Token { get; set; }
        [Reactive]
        public string LocationId { get; set; }
        [Reactive]
        public string Server { get; set; }

        public ConfigurationModel()
        {
            var config = PluginContext.Configuration.GetMtsConfig();

            Token = config.AuthorizationToken;
            LocationId = config.LocationId;
            Server = config.Server;
        }

        /// <summary>
        /// Builds a new client from the given credentials on each call. It returns the location's
        /// address, or an empty string whenever the response reports failure, so callers treat an
        /// empty result as no location found.
        /// </summary>
        public string GetAddress(string token, string locationId)
        {
            var config = new Clients.MtsPremium.Models.MtsConfig
            {
                AuthorizationToken = token,
                LocationId = locationId,
                Server = Server
            };

            IPremiumClient client = new PremiumClient(config, PluginContext.AppCache);

            var locationDataResponce = client.GetLocationData(locationId);
            if (!locationDataResponce.IsSuccessful)
                return string.Empty;

            return locationDataResponce.Data.Address;
        }

        public void SaveConfiguration(string token, string locationId)
        {
            PluginContext.Configuration.Save(new Clients.MtsPremium.Models.MtsConfig
            {
                AuthorizationToken = token,
                LocationId = locationId,
                Server = Server
            });
        }
    }
}
