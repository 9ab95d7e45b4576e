/*
 * Fills Content with the view that App.Current.CreateView returns for ViewName and Parameter. The
 * view is rebuilt when either property changes and when the control is loaded. Reload does nothing
 * before the control is loaded, so values set in markup take effect at the Loaded call.
 */
using System.Windows;
using System.Windows.Controls;

namespace Fusion.UI
{
    /// <summary>
    /// Hosts a published view by its name, e.g. <c>&lt;fusion:PublishedView ViewName="Seltevel.JobsList"/&gt;</c>.
    /// </summary>
    public class PublishedView : ContentControl
    {
        /// <summary>
        /// Each change of either property calls Reload, so once loaded, setting both in a row
        /// creates the view twice.
        /// </summary>
        public static readonly DependencyProperty ViewNameProperty = DependencyProperty.Register(
            nameof(ViewName), typeof(string), typeof(PublishedView), new PropertyMetadata(null, (d, e) => ((PublishedView)d).Reload()));

        public static readonly DependencyProperty ParameterProperty = DependencyProperty.Register(
            nameof(Parameter), typeof(object), typeof(PublishedView), new PropertyMetadata(null, (d, e) => ((PublishedView)d).Reload()));

        public PublishedView()
        {
            // Loaded is raised each time the control enters a loaded tree, and the view is created
            // anew each time.
            Loaded += (s, e) => Reload();
        }

        public string ViewName
        {
            get { return (string)GetValue(ViewNameProperty); }
            set { SetValue(ViewNameProperty, value); }
        }

        /// <summary>
        /// Gets or sets the parameter the view's published method is called with.
        /// </summary>
        public object Parameter
        {
            get { return GetValue(ParameterProperty); }
            set { SetValue(ParameterProperty, value); }
        }

        private void Reload()
        {
            if (IsLoaded)
            {
                // A null or empty name clears Content, and so does a null App.Current.
                Content = string.IsNullOrEmpty(ViewName) ? null : App.Current?.CreateView(ViewName, Parameter);
            }
        }
    }
}
