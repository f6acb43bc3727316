/*
 * Mirrors the diagnostic service's live collection into a list the UI can bind to. The service's
 * change stream is kept sorted by ascending Id, moved onto the dispatcher and bound to
 * DiagnosticInforms. DisposeMany disposes items as they are removed from the stream.
 */
using DynamicData;
using DynamicData.Aggregation;
using DynamicData.Binding;
using Ninject;
using Plugin.MtsPremium.App.Interfaces;
using Plugin.MtsPremium.App.Wpf.Model;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace Plugin.MtsPremium.App.Wpf.ViewModel
{
    public class DiagnosticViewModel : ReactiveObject
    {
        private readonly CompositeDisposable _disposables;
        private readonly IDiagnosticService _diagnosticService;

        [Reactive]
        public ObservableCollectionExtended<DiagnosticDto> DiagnosticInforms { get; set; }

        public DiagnosticViewModel()
        {
            _disposables = new CompositeDisposable();
            DiagnosticInforms = new ObservableCollectionExtended<DiagnosticDto>();
            // Resolved from the plugin's Ninject kernel, so the service must be registered before
            // this view model is created.
            _diagnosticService = PluginContext.Kernel.Get<IDiagnosticService>();

            this._diagnosticService.Connect()
                .Sort(SortExpressionComparer<DiagnosticDto>.Ascending(q => q.Id))
                .ObserveOnDispatcher()
                .Bind(this.DiagnosticInforms)
                .DisposeMany()
                .Subscribe()
                .DisposeWith(_disposables);
        }
    }
}
