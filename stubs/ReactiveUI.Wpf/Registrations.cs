// Замена пакета ReactiveUI.Wpf (не раздаётся NuGet): регистрации WPF, которые ReactiveUI ищет сам при старте
// (активация FrameworkElement по Loaded / Unloaded для WhenActivated, диспетчер как RxApp.MainThreadScheduler),
// и RoutedViewHost, который показывает представление текущей модели Router.
using System;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Splat;

[assembly: XmlnsDefinition("http://reactiveui.net", "ReactiveUI")]

namespace ReactiveUI.Wpf
{
    public class Registrations : IWantsToRegisterStuff
    {
        public void Register(Action<Func<object>, Type> registerFunction)
        {
            registerFunction(() => new ActivationForViewFetcher(), typeof(IActivationForViewFetcher));

            if (!ModeDetector.InUnitTestRunner())
            {
                RxApp.MainThreadScheduler = new WaitForDispatcherScheduler(() => new DispatcherScheduler(Application.Current.Dispatcher));
            }
        }
    }

    public class ActivationForViewFetcher : IActivationForViewFetcher
    {
        public int GetAffinityForView(Type view) => typeof(FrameworkElement).IsAssignableFrom(view) ? 10 : 0;

        public IObservable<bool> GetActivationForView(IActivatableView view)
        {
            var element = (FrameworkElement)view;
            var loaded = Observable.FromEventPattern<RoutedEventHandler, RoutedEventArgs>(
                h => element.Loaded += h, h => element.Loaded -= h).Select(_ => true);
            var unloaded = Observable.FromEventPattern<RoutedEventHandler, RoutedEventArgs>(
                h => element.Unloaded += h, h => element.Unloaded -= h).Select(_ => false);
            // Activation follows only Loaded and Unloaded; the ReactiveUI WPF fetcher also
            // deactivates a view whose IsHitTestVisible turns false.
            return loaded.Merge(unloaded).StartWith(element.IsLoaded).DistinctUntilChanged();
        }
    }
}

namespace ReactiveUI
{
    public class RoutedViewHost : ContentControl
    {
        public static readonly DependencyProperty RouterProperty = DependencyProperty.Register(nameof(Router),
            typeof(RoutingState), typeof(RoutedViewHost), new PropertyMetadata(null, (d, e) => ((RoutedViewHost)d).Follow((RoutingState)e.NewValue)));

        private IDisposable _subscription;

        public RoutingState Router
        {
            get => (RoutingState)GetValue(RouterProperty);
            set => SetValue(RouterProperty, value);
        }

        private void Follow(RoutingState router)
        {
            _subscription?.Dispose();
            _subscription = router?.CurrentViewModel.Subscribe(viewModel => Dispatcher.Invoke(() =>
            {
                // A null view model, or one without a view, leaves Content null; ReactiveUI's host
                // shows DefaultContent for a null view model and throws when no view is found.
                var view = viewModel == null ? null : ViewLocator.Current.ResolveView(viewModel);
                if (view != null)
                {
                    view.ViewModel = viewModel;
                }
                Content = view;
            }));
        }
    }
}
