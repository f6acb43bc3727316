/*
 * Diagnostics contract; Connect streams DiagnosticDto entries as DynamicData change sets.
 */
using DynamicData;
using Plugin.MtsPremium.App.Wpf.Model;
using System;

namespace Plugin.MtsPremium.App.Interfaces
{
    public interface IDiagnosticService
    {
        IObservable<IChangeSet<DiagnosticDto>> Connect();

        void Start();

        void Stop();

        void ShowInformation();
    }
}
