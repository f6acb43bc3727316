/*
 * Body of the status response; PremiumProperties is also stored in order external data through
 * MtsPremiumDiscountInformation.
 */
using System;
using Clients.MtsPremium.Enum;

namespace Clients.MtsPremium.ResponceContent
{
    /// <summary>
    /// Статус подписки гостя
    /// </summary>
    public class UserPremiumStatus
    {
        public PremiumStatus Status { get; set; }
        public PremiumProperties Properties { get; set; }
    }

    public class PremiumProperties
    {
        public Guid Guid { get; set; }
        public string Code { get; set; }
    }
}
