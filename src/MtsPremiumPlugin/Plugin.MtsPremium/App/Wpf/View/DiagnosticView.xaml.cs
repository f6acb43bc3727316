/*
 * Code-behind for the diagnostic view: it creates its own view model and, on activation, makes it
 * the DataContext so the XAML bindings can resolve against it.
 */
using System.Reactive.Disposables;
using Plugin.MtsPremium.App.Wpf.ViewModel;
using ReactiveUI;

namespace Plugin.MtsPremium.App.Wpf.View
{
    /// <summary>
    /// Логика взаимодействия для DiagnosticView.xaml
    /// </summary>
    public partial class DiagnosticView : IViewFor<DiagnosticViewModel>
    {
        public DiagnosticView()
        {
            InitializeComponent();
            // Created here rather than injected, so every DiagnosticView instance gets its own
            // view model.
            ViewModel = new DiagnosticViewModel();
            this.WhenActivated(d =>
            {
                this.WhenAnyValue(vm => vm.ViewModel)
                    .BindTo(this, v => v.DataContext)
                    .DisposeWith(d);
            });
        }

        public DiagnosticViewModel ViewModel { get; set; }

        object IViewFor.ViewModel
        {
            get => ViewModel;
            set => ViewModel = (DiagnosticViewModel)value;
        }
    }
}
