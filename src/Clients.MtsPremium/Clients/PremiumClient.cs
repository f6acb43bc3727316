/*
 * Wraps the MTS Pass HTTP API in one RestSharp client whose base address and Bearer header are set
 * from IMtsConfig at construction and then shared by every call. Location lookups consult the
 * injected IAppCache first and store only successful responses, while status queries and history
 * posts always go to the server. Both public status overloads funnel into one private method that
 * differs only in the query parameter naming the guest. Every method hands back the raw response,
 * so callers check success themselves.
 */
using System;
using Clients.MtsPremium.Interfaces;
using Clients.MtsPremium.Models;
using Clients.MtsPremium.ResponceContent;
using LazyCache;
using RestSharp;

namespace Clients.MtsPremium.Clients
{
    public class PremiumClient : IPremiumClient
    {
        private readonly IMtsConfig _config;
        private readonly IAppCache _cache;
        private readonly RestClient _client = new RestClient();

        public PremiumClient(IMtsConfig config, IAppCache cache)
        {
            _config = config;
            _cache = cache;
            // A Server value that is not an absolute URI is ignored without error, leaving the
            // client with no base address.
            if (Uri.TryCreate(config.Server, UriKind.Absolute, out var server))
            {
                _client.BaseUrl = server;
            }
            // The token is fixed here, so a changed token needs a new PremiumClient instance.
            _client.AddDefaultHeader("Authorization", $"Bearer {config.AuthorizationToken}");
        }

        /// <summary>
        /// Данные точки; найденная точка хранится в кеше 10 минут
        /// </summary>
        public IRestResponse<LocationData> GetLocationData(string locationId)
        {
            // Server and token are part of the key, so entries cached under an earlier
            // configuration are not reused after the settings change.
            var cacheKey = $"MtsLocation:{_config.Server}:{_config.AuthorizationToken}:{locationId}";
            var cached = _cache.Get<IRestResponse<LocationData>>(cacheKey);
            if (cached != null)
                return cached;

            var response = _client.Execute<LocationData>(new RestRequest("locations/{locationId}")
                .AddUrlSegment("locationId", locationId ?? string.Empty));
            // Failed responses are not cached, so the next call for the same id goes to the server
            // again.
            if (response.IsSuccessful)
                _cache.Add(cacheKey, response, DateTimeOffset.Now.AddMinutes(10));

            return response;
        }

        public IRestResponse<UserPremiumStatus> GetPremiumStatus(string locationId, Guid orderId, Guid userId) =>
            GetPremiumStatus(locationId, orderId, "userId", userId.ToString());

        public IRestResponse<UserPremiumStatus> GetPremiumStatus(string locationId, Guid orderId, string userNumber) =>
            GetPremiumStatus(locationId, orderId, "userNumber", userNumber);

        /// <summary>
        /// userKey names the query parameter: userId carries the Guid in its default hyphenated
        /// form, and userNumber carries the raw number, or an empty value for null.
        /// </summary>
        private IRestResponse<UserPremiumStatus> GetPremiumStatus(string locationId, Guid orderId, string userKey, string user) =>
            _client.Execute<UserPremiumStatus>(new RestRequest("locations/{locationId}/status")
                .AddUrlSegment("locationId", locationId ?? string.Empty)
                .AddQueryParameter("orderId", orderId.ToString())
                .AddQueryParameter(userKey, user ?? string.Empty));

        /// <summary>
        /// preference must not be null, because its members are read while the body is built; Type
        /// goes out as the enum name, such as Gift.
        /// </summary>
        public IRestResponse SetHistoryItem(Guid premiumGuid, string locationId, Guid orderId, DateTime billTime, Preference preference) =>
            _client.Execute(new RestRequest("locations/{locationId}/history", Method.POST)
                .AddUrlSegment("locationId", locationId ?? string.Empty)
                .AddJsonBody(new
                {
                    premiumGuid,
                    orderId,
                    billTime,
                    type = preference.Type.ToString(),
                    percent = preference.Percent,
                    size = preference.Size
                }));
    }
}
