namespace Clients.MtsPremium.ResponceContent
{
    /// <summary>
    /// Данные точки МТС Pass
    /// </summary>
    public class LocationData
    {
        public string Address { get; set; }
    }
}
