/*
 * Guest status values carried in UserPremiumStatus.
 */
namespace Clients.MtsPremium.Enum
{
    public enum PremiumStatus
    {
        NotPremium,
        Premium
    }
}
