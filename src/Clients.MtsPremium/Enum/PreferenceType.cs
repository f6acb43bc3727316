/*
 * Kinds of privilege; SetHistoryItem sends the member name as text.
 */
namespace Clients.MtsPremium.Enum
{
    public enum PreferenceType
    {
        Discount,
        Gift
    }
}
