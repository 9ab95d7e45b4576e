/*
 * Shows published views as windows, dialogs or bare elements, along with message, progress, file
 * and folder dialogs. The Host creates the view model by view name and names the view type. This
 * class then instantiates the view, wraps it in a window when needed, sets the owner, and binds
 * and initializes the view model. Resources added by the app and its features are kept in a
 * private dictionary, which GetResource and the localized texts read instead of the application's
 * own Resources. The observer list and that dictionary are locked on each access.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Microsoft.Win32;

namespace Fusion.Services
{
    /// <summary>
    /// The host's user interface: windows and dialogs of published views, message and file dialogs, and the resources of the app and its features.
    /// </summary>
    public class HostUI : IHostUI
    {
        private readonly Host host;
        private readonly List<ICommandObserver> commandObservers = new List<ICommandObserver>();
        /// <summary>
        /// Keyed by resource key; a later AddResources replaces an earlier entry with the same key.
        /// </summary>
        private readonly Dictionary<object, object> resources = new Dictionary<object, object>();
        private bool fullScreenMode;

        public HostUI(Host host)
        {
            this.host = host;
        }

        public IHelpProvider Help { get; set; }

        /// <summary>
        /// This is the application's dictionary, separate from the entries AddResources collects.
        /// </summary>
        public IDictionary Resources => Application.Current.Resources;

        public IEnumerable<PublishedViewInfo> PublishedViews => host.PublishedViews;

        public IEnumerable<ICommandObserver> CommandObservers
        {
            get
            {
                lock (commandObservers)
                {
                    // A copy, so a caller can enumerate it while another thread registers an
                    // observer.
                    return commandObservers.ToArray();
                }
            }
        }

        public bool FullScreenMode
        {
            get { return fullScreenMode; }
            // Needs Application.Current and its MainWindow; turning the mode off restores a
            // bordered window in the Normal state, not the state it had before.
            set
            {
                fullScreenMode = value;
                var window = Application.Current.MainWindow;
                window.WindowStyle = value ? WindowStyle.None : WindowStyle.SingleBorderWindow;
                window.WindowState = value ? WindowState.Maximized : WindowState.Normal;
            }
        }

        public bool TabletMode { get; set; }

        /// <summary>
        /// Adds the entries of a resource dictionary of the app or a feature to the ones <see cref="GetResource"/> finds.
        /// </summary>
        public void AddResources(IDictionary dictionary)
        {
            lock (resources)
            {
                foreach (DictionaryEntry entry in dictionary)
                {
                    resources[entry.Key] = entry.Value;
                }
            }
        }

        public object GetResource(object resourceKey)
        {
            lock (resources)
            {
                // Null for an unknown key; a null key makes TryGetValue throw.
                return resources.TryGetValue(resourceKey, out var value) ? value : null;
            }
        }

        public string GetLocalizedText(string resourceKey)
        {
            // Falls back to the key itself when there is no entry or the entry is not a string, so
            // an untranslated key shows as its own text.
            return GetResource(resourceKey) as string ?? resourceKey;
        }

        public void RegisterCommandObserver(ICommandObserver commandObserver)
        {
            lock (commandObservers)
            {
                commandObservers.Add(commandObserver);
            }
        }

        public void RegisterKeyboardShortcut(string gesture, Action action)
        {
            // The gesture is parsed in the invariant culture, for example "Ctrl+S"; a string that
            // is not a key gesture throws here.
            var keyGesture = (KeyGesture)new KeyGestureConverter().ConvertFromInvariantString(gesture);
            // The binding goes on the window that is the main window at this moment, so a later
            // main window does not get it.
            Application.Current.MainWindow.InputBindings.Add(new KeyBinding(new ActionCommand(action), keyGesture));
        }

        public string ShowMessageDialog(string text, string caption = null, string icon = null, string[] buttons = null, string defaultButton = null, string cancelButton = null)
        {
            buttons = buttons ?? new[] { "TC.Common.Ok" };
            // Stays the cancel button's key when the window is closed without a click, such as by
            // its close box; null if no cancel button was named.
            string clicked = cancelButton;
            var window = new Window
            {
                Title = GetLocalizedText(caption ?? string.Empty),
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Owner = OwnerWindow()
            };
            var buttonPanel = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            foreach (var button in buttons)
            {
                var control = new Button
                {
                    Content = GetLocalizedText(button),
                    MinWidth = 80,
                    Margin = new Thickness(4),
                    IsDefault = button == (defaultButton ?? buttons.First()),
                    IsCancel = button == cancelButton
                };
                control.Click += (s, e) =>
                {
                    // The button's key is returned, not its localized caption.
                    clicked = button;
                    window.Close();
                };
                buttonPanel.Children.Add(control);
            }

            var message = new DockPanel { Margin = new Thickness(12) };
            // The icon is the key of a Geometry resource; any other key or value draws no icon.
            if (icon != null && GetResource(icon) is Geometry geometry)
            {
                var path = new Path { Data = geometry, Fill = Brushes.DarkOrange, Width = 32, Height = 32, Stretch = Stretch.Uniform, Margin = new Thickness(0, 0, 12, 0) };
                DockPanel.SetDock(path, Dock.Left);
                message.Children.Add(path);
            }
            message.Children.Add(new TextBlock { Text = GetLocalizedText(text ?? string.Empty), TextWrapping = TextWrapping.Wrap, MaxWidth = 480 });
            window.Content = new StackPanel { Children = { message, buttonPanel } };
            window.ShowDialog();
            return clicked;
        }

        public bool ShowProgressDialog(Action<Progress> backgroundOperation)
        {
            // Shared by the progress view, which shows it, and by the operation, which reports
            // into it and watches its token.
            var progress = new Progress();
            var window = new Window
            {
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Owner = OwnerWindow(),
                Content = new UI.ProgressView { Progress = progress, MinWidth = 320, Margin = new Thickness(12) }
            };
            // The operation runs on a thread pool thread while ShowDialog below blocks this method
            // in a modal loop.
            var operation = System.Threading.Tasks.Task.Run(() => backgroundOperation(progress));
            // Closing the window before the operation ends only requests cancellation; the window
            // still closes, and the operation ends on its own.
            window.Closing += (s, e) => { if (!operation.IsCompleted) progress.Cancel(); };
            // When the operation ends in any state, the window is closed on its own dispatcher
            // thread, which ends ShowDialog.
            operation.ContinueWith(t => window.Dispatcher.Invoke(window.Close));
            window.ShowDialog();
            // True only when no cancellation was requested and the operation returned without
            // throwing; an exception from the operation gives false and is not rethrown.
            return !progress.CancellationToken.IsCancellationRequested && operation.Status == System.Threading.Tasks.TaskStatus.RanToCompletion;
        }

        public void ShowDiagnosticWindow()
        {
            // Opens the host's data folder, which holds the settings and recovery files, through
            // the shell.
            Process.Start(host.DataFolder);
        }

        public IWindowController ShowWindow(string viewName, object parameter)
        {
            var controller = CreateWindow(viewName, parameter);
            if (controller == null)
            {
                return null;
            }

            // The main window view becomes Application.MainWindow, which OwnerWindow, full screen
            // mode and keyboard shortcuts rely on.
            if (viewName == "App.MainWindow")
            {
                Application.Current.MainWindow = controller.Window;
            }
            controller.Window.Show();
            return controller;
        }

        public object ShowDialog(string viewName, object parameter = null)
        {
            var controller = CreateWindow(viewName, parameter);
            if (controller == null)
            {
                return null;
            }

            controller.Window.ShowDialog();
            // Read after the modal window has closed; null is also returned when no view has the
            // name.
            return controller.Result;
        }

        /// <summary>
        /// Creates the view of a published view, bound to its initialized view model.
        /// </summary>
        public FrameworkElement CreateView(string viewName, object parameter)
        {
            var view = NewView(viewName, parameter, out var viewModel);
            if (view != null)
            {
                // Unlike CreateWindow, this sets up no window and no owner, and a WindowViewModel
                // gets no controller.
                Bind(view, viewModel);
            }
            return view;
        }

        public string[] ShowOpenFilePickerDialog(string caption, string initialFolder, string[] customPlaces, bool allowMultiple, params FileType[] fileTypes)
        {
            return ShowOpenFilePickerDialog(caption, null, initialFolder, customPlaces, allowMultiple, fileTypes);
        }

        public string[] ShowOpenFilePickerDialog(string caption, string initialFileName, string initialFolder, string[] customPlaces, bool allowMultiple, params FileType[] fileTypes)
        {
            var dialog = new OpenFileDialog { Title = caption, FileName = initialFileName ?? string.Empty, InitialDirectory = initialFolder, Multiselect = allowMultiple, Filter = Filter(fileTypes) };
            customPlaces?.ForEach(place => dialog.CustomPlaces.Add(new FileDialogCustomPlace(place)));
            // Cancel gives an empty array, never null.
            return dialog.ShowDialog(OwnerWindow()) == true ? dialog.FileNames : new string[0];
        }

        public string[] ShowOpenFilePickerDialog(string caption, string initialFolder = null, bool allowMultipleFiles = false, params FileType[] fileTypes)
        {
            return ShowOpenFilePickerDialog(caption, null, initialFolder, null, allowMultipleFiles, fileTypes);
        }

        public string ShowSaveFilePickerDialog(string caption, string initialFolder, string[] customPlaces, params FileType[] fileTypes)
        {
            return ShowSaveFilePickerDialog(caption, null, initialFolder, customPlaces, fileTypes);
        }

        public string ShowSaveFilePickerDialog(string caption, string initialFileName, string initialFolder, string[] customPlaces, params FileType[] fileTypes)
        {
            var dialog = new SaveFileDialog { Title = caption, FileName = initialFileName ?? string.Empty, InitialDirectory = initialFolder, Filter = Filter(fileTypes) };
            customPlaces?.ForEach(place => dialog.CustomPlaces.Add(new FileDialogCustomPlace(place)));
            return dialog.ShowDialog(OwnerWindow()) == true ? dialog.FileName : null;
        }

        public string ShowFolderPickerDialog(string caption, string initialFolder)
        {
            // The Windows Forms dialog is shown without an owner window, unlike the file pickers.
            using (var dialog = new System.Windows.Forms.FolderBrowserDialog { Description = caption, SelectedPath = initialFolder ?? string.Empty })
            {
                return dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK ? dialog.SelectedPath : null;
            }
        }

        /// <summary>
        /// Asks for a credential; this host has no credential service, so there is none.
        /// </summary>
        public SessionCredential ShowCredentialDialog(string text, string caption)
        {
            return null;
        }

        /// <summary>
        /// Returns null for an unknown view name; otherwise the window is not shown yet, so the
        /// caller chooses Show or ShowDialog.
        /// </summary>
        private WindowController CreateWindow(string viewName, object parameter)
        {
            var view = NewView(viewName, parameter, out var viewModel);
            if (view == null)
            {
                return null;
            }

            // A view that is itself a Window is used as it is; any other element is hosted in a
            // new window sized to its content.
            var window = view as Window ?? new Window
            {
                Content = view,
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            var owner = OwnerWindow();
            // The main window gets no owner, and a window is never made its own owner.
            if (owner != null && owner != window && viewName != "App.MainWindow")
            {
                window.Owner = owner;
            }

            var controller = new WindowController(window);
            // The controller is set before Bind runs Initialize, and the view model hears when the
            // window closes.
            if (viewModel is WindowViewModel windowViewModel)
            {
                windowViewModel.Window = controller;
                window.Closed += (s, e) => windowViewModel.WindowClosed();
            }
            Bind(view, viewModel);
            return controller;
        }

        private FrameworkElement NewView(string viewName, object parameter, out ViewModel viewModel)
        {
            viewModel = host.CreateViewModel(viewName, parameter, out var info);
            // The view type needs a public parameterless constructor; GetViewType throws when no
            // view type is found.
            return viewModel == null ? null : (FrameworkElement)Activator.CreateInstance(host.GetViewType(info, viewModel));
        }

        private static void Bind(FrameworkElement view, ViewModel viewModel)
        {
            view.DataContext = viewModel;
            // Runs after the view model has become the view's DataContext.
            viewModel.Initialize();
        }

        private static Window OwnerWindow()
        {
            var main = Application.Current?.MainWindow;
            // Prefers the application's active window, else the main window if it is visible; null
            // when neither exists, so the dialog has no owner.
            return Application.Current?.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive) ?? (main != null && main.IsVisible ? main : null);
        }

        private string Filter(FileType[] fileTypes)
        {
            // Builds label and pattern pairs joined by "|". For example, a type with description
            // key "Images" and extensions ".png" and "jpg" gives "Images
            // (*.png;*.jpg)|*.png;*.jpg" when the key has no localized text.
            return string.Join("|", (fileTypes ?? new FileType[0]).Select(t =>
            {
                var patterns = string.Join(";", t.Extensions.Select(e => "*." + e.TrimStart('.')));
                return $"{GetLocalizedText(t.Description)} ({patterns})|{patterns}";
            }));
        }

        /// <summary>
        /// Adapts an Action to ICommand for a KeyBinding; the command parameter is ignored.
        /// </summary>
        private sealed class ActionCommand : ICommand
        {
            private readonly Action action;

            public ActionCommand(Action action)
            {
                this.action = action;
            }

            /// <summary>
            /// Never raised, since CanExecute is always true.
            /// </summary>
            public event EventHandler CanExecuteChanged
            {
                add { }
                remove { }
            }

            public bool CanExecute(object parameter) => true;

            public void Execute(object parameter) => action();
        }
    }
}
