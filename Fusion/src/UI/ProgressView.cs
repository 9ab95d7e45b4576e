/*
 * Builds its own visual tree in code: a wrapping text block, a progress bar from 0 to 100 and a
 * cancel button on the right, stacked vertically. Every binding uses the control itself as Source,
 * with a path that starts at Progress, so the parts follow whichever Progress is set. The control
 * shows only while Progress.IsActive is true. The bar turns indeterminate when Percentage is NaN.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace Fusion.UI
{
    /// <summary>
    /// Shows the text and percentage of a <see cref="Fusion.Progress"/> while it is active, with a cancel button when it can be cancelled.
    /// </summary>
    public class ProgressView : ContentControl
    {
        /// <summary>
        /// There is no change callback; the bindings with Source = this follow this property
        /// themselves.
        /// </summary>
        public static readonly DependencyProperty ProgressProperty = DependencyProperty.Register(
            nameof(Progress), typeof(Progress), typeof(ProgressView), new PropertyMetadata(null));

        public ProgressView()
        {
            var text = new TextBlock { TextWrapping = TextWrapping.Wrap };
            text.SetBinding(TextBlock.TextProperty, new Binding("Progress.Text") { Source = this });
            var bar = new ProgressBar { Height = 8, Minimum = 0, Maximum = 100, Margin = new Thickness(0, 4, 0, 4) };
            bar.SetBinding(RangeBase.ValueProperty, new Binding("Progress.Percentage") { Source = this });
            // The same Percentage path feeds both Value and IsIndeterminate, so a NaN percentage
            // shows a moving bar instead of a value.
            bar.SetBinding(ProgressBar.IsIndeterminateProperty, new Binding("Progress.Percentage") { Source = this, Converter = new NaNConverter() });
            var cancel = new Button { Content = "Cancel", HorizontalAlignment = HorizontalAlignment.Right };
            cancel.SetBinding(VisibilityProperty, new Binding("Progress.Cancelable") { Source = this, Converter = new BooleanToVisibilityConverter() });
            // Progress is read at click time, so the button follows later changes; with no
            // Progress the click does nothing.
            cancel.Click += (s, e) => Progress?.Cancel();
            Content = new StackPanel { Children = { text, bar, cancel } };
            // FallbackValue applies while the path cannot be resolved, for example when Progress
            // is null, so the view starts collapsed.
            SetBinding(VisibilityProperty, new Binding("Progress.IsActive") { Source = this, Converter = new BooleanToVisibilityConverter(), FallbackValue = Visibility.Collapsed });
        }

        public Progress Progress
        {
            get { return (Progress)GetValue(ProgressProperty); }
            set { SetValue(ProgressProperty, value); }
        }

        private sealed class NaNConverter : IValueConverter
        {
            /// <summary>
            /// Only a boxed double that is NaN gives true: double.NaN gives true, while 42.0, null
            /// or an int give false.
            /// </summary>
            public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture) => value is double d && double.IsNaN(d);

            public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture) => Binding.DoNothing;
        }
    }
}
