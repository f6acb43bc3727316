/*
 * Contract of the MTS Pass client: a location lookup, a guest status query by user Guid or by user
 * number, and posting a history record; results are raw RestSharp responses that callers inspect
 * themselves.
 */
using System;
using Clients.MtsPremium.Models;
using Clients.MtsPremium.ResponceContent;
using RestSharp;

namespace Clients.MtsPremium.Interfaces
{
    /// <summary>
    /// Клиент МТС Pass
    /// </summary>
    public interface IPremiumClient
    {
        IRestResponse<LocationData> GetLocationData(string locationId);
        IRestResponse<UserPremiumStatus> GetPremiumStatus(string locationId, Guid orderId, Guid userId);
        IRestResponse<UserPremiumStatus> GetPremiumStatus(string locationId, Guid orderId, string userNumber);
        IRestResponse SetHistoryItem(Guid premiumGuid, string locationId, Guid orderId, DateTime billTime, Preference preference);
    }
}
