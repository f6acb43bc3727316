namespace Clients.MtsPremium.Interfaces
{
    /// <summary>
    /// Настройки доступа к МТС Pass
    /// </summary>
    public interface IMtsConfig
    {
        string AuthorizationToken { get; set; }
        string LocationId { get; set; }
        string Server { get; set; }
    }
}
