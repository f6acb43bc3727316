/*
 * Code-behind for the configuration window: it builds its own view model from the view manager and
 * itself, then on each activation binds that view model into the UI. The router drives the
 * embedded navigation host one way, while window state and the two validation texts are bound both
 * ways. Left clicks on the token and location inputs are passed to the view model. All bindings
 * are released when the view deactivates.
 */
using System.Reactive.Disposables;
using Plugin.MtsPremium.App.Wpf.ViewModel;
using ReactiveUI;
using Resto.Front.Api.UI;

namespace Plugin.MtsPremium.App.Wpf.View
{
    /// <summary>
    /// Логика взаимодействия для ConfigurationView.xaml
    /// </summary>
    public partial class ConfigurationView : IViewFor<ConfigurationViewModel>
    {
        public ConfigurationView(IViewManager viewManager)
        {
            InitializeComponent();
            // The view model is set before WhenActivated runs, so every binding below starts with
            // a non-null source; passing this gives the view model a handle back to the window.
            ViewModel = new ConfigurationViewModel(viewManager, this);
            this.WhenActivated(d =>
            {
                this.WhenAnyValue(vm => vm.ViewModel)
                    .BindTo(this, v => v.DataContext)
                    .DisposeWith(d);
                
                this.OneWayBind(ViewModel, vm => vm.Router, v => v.Navigate.Router)
                    .DisposeWith(d);

                this.Bind(ViewModel, vm => vm.VisibilityWindow, v => v.WindowState)
                    .DisposeWith(d);
                
                this.Bind(ViewModel, vm => vm.LocationIdValidationValue, v => v.LocationIdValidationValue.Text)
                    .DisposeWith(d);
                
                this.Bind(ViewModel, vm => vm.TokenValidationValue, v => v.TokenValidationValue.Text)
                    .DisposeWith(d);
                
                // Passing true registers the handler for already-handled events too, so clicks
                // still reach the view model even when the text control marks MouseLeftButtonDown
                // as handled.
                TokenValue.AddHandler(MouseLeftButtonDownEvent, 
                    new System.Windows.Input.MouseButtonEventHandler((s, e) =>
                    {
                        // s is the clicked input control, so the view model knows which field
                        // should receive the entered text.
                        ViewModel.InputText(s);
                    }), true);
                
                LocationIdValue.AddHandler(MouseLeftButtonDownEvent, 
                    new System.Windows.Input.MouseButtonEventHandler((s, e) =>
                    {
                        ViewModel.InputText(s);
                    }), true);
            });
        }

        public ConfigurationViewModel ViewModel { get; set; }

        object IViewFor.ViewModel
        {
            get => ViewModel;
            set => ViewModel = (ConfigurationViewModel)value;
        }
    }
}
