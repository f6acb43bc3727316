// Замена пакета Microsoft.Xaml.Behaviors.Wpf (не раздаётся NuGet): Behavior<T> и присоединённая коллекция
// Interaction.Behaviors, через которую DiagnosticView подключает DiagnosticTextBehavior.
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/xaml/behaviors", "Microsoft.Xaml.Behaviors")]

namespace Microsoft.Xaml.Behaviors
{
    public abstract class Behavior : Freezable
    {
        internal abstract void Attach(DependencyObject associatedObject);

        internal abstract void Detach();

        protected override Freezable CreateInstanceCore() => (Freezable)System.Activator.CreateInstance(GetType());
    }

    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        protected T AssociatedObject { get; private set; }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }

        internal override void Attach(DependencyObject associatedObject)
        {
            // There is no check against attaching a behavior twice, which the library rejects with
            // an InvalidOperationException.
            AssociatedObject = (T)associatedObject;
            OnAttached();
        }

        internal override void Detach()
        {
            OnDetaching();
            AssociatedObject = null;
        }
    }

    public sealed class BehaviorCollection : FreezableCollection<Behavior>
    {
        internal DependencyObject AssociatedObject { get; set; }

        public BehaviorCollection()
        {
            ((INotifyCollectionChanged)this).CollectionChanged += (sender, e) =>
            {
                // Clear raises Reset with no OldItems, so cleared behaviors are not detached here,
                // whereas the library's collection detaches them.
                foreach (Behavior behavior in e.OldItems ?? new Behavior[0])
                    behavior.Detach();
                foreach (Behavior behavior in e.NewItems ?? new Behavior[0])
                    behavior.Attach(AssociatedObject);
            };
        }

        protected override Freezable CreateInstanceCore() => new BehaviorCollection();
    }

    public static class Interaction
    {
        public static readonly DependencyProperty BehaviorsProperty =
            DependencyProperty.RegisterAttached("ShadowBehaviors", typeof(BehaviorCollection), typeof(Interaction));

        public static BehaviorCollection GetBehaviors(DependencyObject obj)
        {
            if (!(obj.GetValue(BehaviorsProperty) is BehaviorCollection behaviors))
            {
                behaviors = new BehaviorCollection { AssociatedObject = obj };
                obj.SetValue(BehaviorsProperty, behaviors);
            }
            return behaviors;
        }
    }
}
