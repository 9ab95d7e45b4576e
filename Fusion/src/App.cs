using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Fusion.Services;

namespace Fusion
{
    /// <summary>
    /// The application: starts one instance per user, loads the features, hosts their views and dispatches their published methods.
    /// </summary>
    public class App : Application
    {
        private readonly Host host;
        private readonly List<Feature> features = new List<Feature>();
        /// <summary>
        /// Kept in a static field so it stays referenced, and owned, while the application runs.
        /// </summary>
        private static Mutex instanceMutex;
        private string[] arguments = new string[0];
        private bool stopped;
        /// <summary>
        /// Nesting depth of Busy scopes. It is changed only on the dispatcher thread, so it needs
        /// no lock.
        /// </summary>
        private int busyCount;

        protected App()
        {
            host = new Host(DataFolder, Dispatcher);
            host.AddPublisher(this);
        }

        /// <summary>
        /// Gets the name of the mutex and pipe that keep the application to one instance per user.
        /// </summary>
        public static string InstanceIdentifier => "Fusion." + ProductName + "." + Environment.UserName;

        /// <summary>
        /// Gets the user-specific data folder of the application.
        /// </summary>
        public static string DataFolder
        {
            get
            {
                // CreateDirectory does nothing when the folder exists, so every read may create
                // the folder.
                var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), ProductName);
                Directory.CreateDirectory(folder);
                return folder;
            }
        }

        public static new App Current => Application.Current as App;

        public IHost Host => host;

        public IHelpProvider Help
        {
            get { return host.UI.Help; }
            set { host.UI.Help = value; }
        }

        public IRecovery Recovery => host.Recovery;

        /// <summary>
        /// Falls back to this assembly when there is no entry assembly.
        /// </summary>
        private static string ProductName => (Assembly.GetEntryAssembly() ?? typeof(App).Assembly).GetName().Name;

        /// <summary>
        /// Runs the application, unless an instance runs already: then the arguments go to that instance, whose <see cref="Running"/> is called again.
        /// </summary>
        public static void Start(App app)
        {
            // Skip(1) drops the executable path.
            var arguments = Environment.GetCommandLineArgs().Skip(1).ToArray();
            // Created as initially owned. "first" is false when another process of the same user
            // already holds the name.
            instanceMutex = new Mutex(true, InstanceIdentifier, out bool first);
            if (!first)
            {
                // A second instance only forwards its arguments and returns without running.
                // Connect throws if the first instance does not accept within 5000 ms.
                using (var pipe = new NamedPipeClientStream(".", InstanceIdentifier, PipeDirection.Out))
                {
                    pipe.Connect(5000);
                    using (var writer = new StreamWriter(pipe))
                    {
                        // Arguments travel tab-joined on one line. The receiver drops empty
                        // entries, so empty arguments and arguments containing tabs do not arrive
                        // intact.
                        writer.WriteLine(string.Join("\t", arguments));
                    }
                }
                return;
            }

            app.arguments = arguments;
            Task.Run(() => app.ListenToOtherInstances());
            app.Run();
            // Run returns on the thread that created the mutex, which is required for
            // ReleaseMutex.
            instanceMutex.ReleaseMutex();
        }

        /// <summary>
        /// Shows the wait cursor until the result is disposed.
        /// </summary>
        public static IDisposable Busy()
        {
            var app = Current;
            app.Dispatcher.Invoke(() =>
            {
                // Only the outermost of nested Busy calls sets the cursor, and only the last
                // dispose clears it.
                if (app.busyCount++ == 0)
                {
                    Mouse.OverrideCursor = Cursors.Wait;
                }
            });
            return new BusyScope(app);
        }

        /// <summary>
        /// Creates the view of a published view, bound to its initialized view model.
        /// </summary>
        public FrameworkElement CreateView(string viewName, object parameter)
        {
            return ((HostUI)host.UI).CreateView(viewName, parameter);
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            // Handled is left false, so after logging and Crashed the exception still ends the
            // application.
            DispatcherUnhandledException += (s, a) =>
            {
                host.Diagnostics.Error("Unhandled exception: {0}", a.Exception);
                Crashed();
            };

            foreach (var feature in LoadFeatures())
            {
                feature.Host = host;
                features.Add(feature);
                host.AddPublisher(feature);
            }

            // The application's own resources come first, then each feature's in load order. Later
            // merged dictionaries win on duplicate keys.
            foreach (var publisher in new object[] { this }.Concat(features))
            {
                LoadResources(publisher.GetType());
            }

            // When no main window is returned, no closing hook is set, and Stop runs only from
            // OnExit.
            var mainWindow = (WindowController)host.UI.ShowWindow("App.MainWindow", null);
            if (mainWindow != null)
            {
                mainWindow.Window.Closing += (s, a) => Stop(a);
                mainWindow.Window.PreviewKeyDown += (s, a) => OnKeyDown(a);
            }
            Running(arguments);
        }

        protected override void OnExit(ExitEventArgs e)
        {
            // If closing already stopped the application, the stopped flag keeps Stopping from
            // running twice. A cancel here has no effect.
            Stop(new CancelEventArgs());
            features.ForEach(f => f.Dispose());
            base.OnExit(e);
        }

        /// <summary>
        /// Gets the features: by default each feature with a parameterless constructor in the loaded assemblies.
        /// </summary>
        protected virtual IEnumerable<Feature> LoadFeatures()
        {
            // Only assemblies already loaded at startup are searched.
            return AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => !a.IsDynamic)
                .SelectMany(a =>
                {
                    try
                    {
                        return a.GetTypes();
                    }
                    catch (ReflectionTypeLoadException exception)
                    {
                        // The null entries are the types that failed to load. The rest are still
                        // used.
                        return exception.Types.Where(t => t != null);
                    }
                })
                .Where(t => typeof(Feature).IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null)
                .Select(t => (Feature)Activator.CreateInstance(t))
                .ToList();
        }

        /// <summary>
        /// Called once the main window shows, and again each time another instance is started.
        /// </summary>
        protected virtual void Running(string[] arguments)
        {
        }

        /// <summary>
        /// Called when the main window is closing; cancelling keeps the application running.
        /// </summary>
        protected virtual void Stopping(CancelEventArgs stopping)
        {
            features.ForEach(f => f.Stopping(stopping));
        }

        /// <summary>
        /// Called after an unhandled exception, to keep what is needed to recover.
        /// </summary>
        protected virtual void Crashed()
        {
        }

        protected virtual void OnKeyDown(KeyEventArgs e)
        {
        }

        private void Stop(CancelEventArgs stopping)
        {
            if (stopped)
            {
                return;
            }

            Stopping(stopping);
            // Stays false after a cancelled close, so a later close asks the features again.
            stopped = !stopping.Cancel;
        }

        private void LoadResources(Type type)
        {
            var assembly = type.Assembly.GetName().Name;
            var culture = CultureInfo.CurrentUICulture;
            // Culture matches by prefix, e.g. "de" matches "de-CH". A null culture always matches,
            // as do theme resources.
            var paths = type.GetCustomAttributes<LocalizedResourcesAttribute>()
                .Where(a => a.Culture == null || culture.Name.StartsWith(a.Culture, StringComparison.OrdinalIgnoreCase))
                .Select(a => a.Path)
                .Concat(type.GetCustomAttributes<ThemeResourcesAttribute>().Select(a => a.Path));
            foreach (var path in paths)
            {
                try
                {
                    var dictionary = new ResourceDictionary { Source = new Uri($"pack://application:,,,/{assembly};component/{path}") };
                    Resources.MergedDictionaries.Add(dictionary);
                    ((HostUI)host.UI).AddResources(dictionary);
                }
                catch (IOException exception)
                {
                    host.Diagnostics.Warning("The resources {0} of {1} are missing: {2}", path, assembly, exception.Message);
                }
            }
        }

        /// <summary>
        /// Serves one connection at a time with a new pipe each round, and never returns.
        /// </summary>
        private void ListenToOtherInstances()
        {
            while (true)
            {
                using (var pipe = new NamedPipeServerStream(InstanceIdentifier, PipeDirection.In))
                {
                    pipe.WaitForConnection();
                    // ReadLine gives null when the client closed without writing, which yields no
                    // arguments.
                    var line = new StreamReader(pipe).ReadLine() ?? string.Empty;
                    var otherArguments = line.Split(new[] { '\t' }, StringSplitOptions.RemoveEmptyEntries);
                    // BeginInvoke does not wait, so the pipe is free for the next instance at
                    // once.
                    Dispatcher.BeginInvoke(new Action(() => Running(otherArguments)));
                }
            }
        }

        private sealed class BusyScope : IDisposable
        {
            private App app;

            public BusyScope(App app)
            {
                this.app = app;
            }

            public void Dispose()
            {
                // Exchange makes Dispose idempotent: a second call finds null and does not
                // decrement again.
                var busyApp = Interlocked.Exchange(ref app, null);
                busyApp?.Dispatcher.Invoke(() =>
                {
                    if (--busyApp.busyCount == 0)
                    {
                        Mouse.OverrideCursor = null;
                    }
                });
            }
        }

        /// <summary>
        /// A feature of the application: its published views and methods are offered through the host.
        /// </summary>
        public abstract class Feature : IDisposable
        {
            public IHost Host { get; set; }

            /// <summary>
            /// Called when the application is stopping; cancelling keeps it running.
            /// </summary>
            public virtual void Stopping(CancelEventArgs stopping)
            {
            }

            public virtual void Dispose()
            {
            }
        }
    }
}
