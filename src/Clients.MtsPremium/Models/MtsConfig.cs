/*
 * Settable holder for the MTS Pass access token, location id and server address.
 */
using Clients.MtsPremium.Interfaces;

namespace Clients.MtsPremium.Models
{
    public class MtsConfig : IMtsConfig
    {
        public string AuthorizationToken { get; set; }
        public string LocationId { get; set; }
        public string Server { get; set; }
    }
}
