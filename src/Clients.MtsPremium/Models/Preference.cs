using Clients.MtsPremium.Enum;

namespace Clients.MtsPremium.Models
{
    /// <summary>
    /// Привилегия, переданная гостю: вид, доля от суммы заказа и размер
    /// </summary>
    public class Preference
    {
        public PreferenceType Type { get; set; }
        public decimal Percent { get; set; }
        public decimal Size { get; set; }
    }
}
