/*
 * Shows a diagnostic result on a TextBlock. When Status is true, the text becomes Ошибка in red;
 * when false, it becomes Успешно in green. OnAttached applies the value present at attach time,
 * and OnPropertyChanged reapplies it whenever Status changes afterwards, so the block follows a
 * bound value.
 */
using Microsoft.Xaml.Behaviors;
using Resto.Front.Api;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Plugin.MtsPremium.App.Wpf.Helpers
{
    /// <summary>
    /// Отображает результат диагностики - Успешно / Ошибка
    /// </summary>
    public class DiagnosticTextBehavior : Behavior<TextBlock>
    {
        /// <summary>
        /// Defaults to false, so a block whose Status is never set shows Успешно.
        /// </summary>
        public static readonly DependencyProperty StatusProperty =
           DependencyProperty.Register(nameof(Status), typeof(bool), typeof(DiagnosticTextBehavior), new PropertyMetadata(false));
        public bool Status
        {
            get => (bool)GetValue(StatusProperty);
            set => SetValue(StatusProperty, value);
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            if(Status)
            {
                AssociatedObject.Foreground = new BrushConverter().ConvertFromString("#DD4D4A") as Brush;
                AssociatedObject.Text = "Ошибка";
            }
            else
            {
                AssociatedObject.Foreground = new BrushConverter().ConvertFromString("#70B96C") as Brush;
                AssociatedObject.Text = "Успешно";
            }
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // Status can be assigned before the behavior is attached, when there is no TextBlock
            // yet; in that case OnAttached applies the value instead.
            if (AssociatedObject != null && e.Property == StatusProperty)
            {
                if ((bool)e.NewValue)
                {
                    AssociatedObject.Foreground = new BrushConverter().ConvertFromString("#DD4D4A") as Brush;
                    AssociatedObject.Text = "Ошибка";
                }
                else
                {
                    AssociatedObject.Foreground = new BrushConverter().ConvertFromString("#70B96C") as Brush;
                    AssociatedObject.Text = "Успешно";
                }
            }
        }
    }
}
