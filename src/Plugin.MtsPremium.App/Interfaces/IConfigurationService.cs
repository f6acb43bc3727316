/*
 * Settings contract: read the current IMtsConfig, save an MtsConfig and report success, and show
 * the settings screen through the host view manager.
 */
using Clients.MtsPremium.Interfaces;
using Clients.MtsPremium.Models;
using Resto.Front.Api.UI;
using System.Reactive.Subjects;

namespace Plugin.MtsPremium.App.Interfaces
{
    public interface IConfigurationService
    {
        ISubject<IMtsConfig> MtsConfigObserver { get; set; }

        IMtsConfig GetMtsConfig();

        bool Save(MtsConfig config);

        void ShowConfiguration(IViewManager viewManager);
    }
}
