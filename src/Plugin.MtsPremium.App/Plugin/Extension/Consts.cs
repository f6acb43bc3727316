using System.Collections.Generic;

namespace Plugin.MtsPremium.App.Plugin.Extension
{
    public static class Consts
    {
        /// <summary>
        /// Названия скидок МТС Pass в iikoOffice по порядку применения: 1 - скидка, 2 - подарок (и категория подарков),
        /// 3 - скидка на позицию
        /// </summary>
        public static readonly Dictionary<int, string> NameDiscounts = new Dictionary<int, string>
        {
            [1] = "МТС Pass скидка",
            [2] = "МТС Pass подарок",
            [3] = "МТС Pass скидка на позицию"
        };
    }
}
