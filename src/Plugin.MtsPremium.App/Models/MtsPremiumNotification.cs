/*
 * Result passed to ShowPreferenceNotify: a success flag and a message text.
 */
namespace Plugin.MtsPremium.App.Models
{
    public class MtsPremiumNotification
    {
        public bool IsSuccess { get; set; }
        public string Message { get; set; }
    }
}
