/*
 * How a privilege is applied to an order; DiscountPosition has no counterpart in PreferenceType.
 */
namespace Plugin.MtsPremium.App.Models
{
    public enum PerfomanceType
    {
        Discount,
        Gift,
        DiscountPosition
    }
}
