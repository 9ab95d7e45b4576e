using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Threading;
using Fusion.Messaging;

namespace Fusion.Services
{
    /// <summary>
    /// The host of the app, its features and their view models: publishes their views and methods, and keeps the settings.
    /// </summary>
    public class Host : IHost
    {
        private readonly List<object> publishers = new List<object>();
        private readonly List<WeakReference> attached = new List<WeakReference>();
        private readonly Dispatcher dispatcher;

        /// <summary>
        /// Creates the host.
        /// </summary>
        /// <param name="dataFolder">The folder of the settings and recovery data.</param>
        /// <param name="dispatcher">The dispatcher of the UI thread; without one, methods published for the UI run in the caller's thread.</param>
        public Host(string dataFolder, Dispatcher dispatcher)
        {
            this.dispatcher = dispatcher;
            DataFolder = dataFolder;
            // Settings and recovery data are kept as separate files in the data folder.
            Settings = new KeyValueStore(Path.Combine(dataFolder, "Settings.xml"));
            Recovery = new KeyValueStore(Path.Combine(dataFolder, "Recovery.xml"));
            Diagnostics = new TraceDiagnostics();
            // The UI is created last and receives the host, which is otherwise fully set up by
            // then.
            UI = new HostUI(this);
        }

        public IHostDiagnostics Diagnostics { get; }

        public IHostUI UI { get; }

        /// <summary>
        /// Gets the current user; this host has no user service.
        /// </summary>
        public IHostUser User => null;

        public ISettings Settings { get; }

        public IRecovery Recovery { get; }

        /// <summary>
        /// Gets the session; this host has no session service.
        /// </summary>
        public ISession Session => null;

        public string DataFolder { get; }

        public string TempFolder => Path.GetTempPath();

        /// <summary>
        /// Gets the views that the publishers' <see cref="PublishedViewAttribute"/> methods create.
        /// </summary>
        public IEnumerable<PublishedViewInfo> PublishedViews
        {
            get
            {
                // The views are found again by reflection on every read. ToArray builds the
                // snapshot while the lock is held, so callers enumerate it outside the lock.
                lock (publishers)
                {
                    return publishers
                        .SelectMany(p => p.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                            .SelectMany(m => m.GetCustomAttributes<PublishedViewAttribute>().Select(a => new PublishedViewInfo(a, p, m))))
                        .ToArray();
                }
            }
        }

        /// <summary>
        /// Adds an object whose published views and methods the host offers for as long as it runs: the app, a feature, a service.
        /// </summary>
        public void AddPublisher(object publisher)
        {
            lock (publishers)
            {
                // A publisher added twice, by Equals, is kept once.
                if (!publishers.Contains(publisher))
                {
                    publishers.Add(publisher);
                }
            }
        }

        /// <summary>
        /// Offers the published methods of a view model for as long as it lives.
        /// </summary>
        public void Attach(object viewModel)
        {
            lock (attached)
            {
                // View models are held weakly, so attaching does not keep them alive. Dead entries
                // are pruned on each attach.
                attached.RemoveAll(w => !w.IsAlive);
                // Duplicates are judged by reference, not by Equals.
                if (!attached.Any(w => ReferenceEquals(w.Target, viewModel)))
                {
                    attached.Add(new WeakReference(viewModel));
                }
            }
        }

        /// <summary>
        /// Creates the view model of a published view, with its host set.
        /// </summary>
        /// <returns>The view model, or null when no view has the name or its method gives none.</returns>
        public ViewModel CreateViewModel(string viewName, object parameter, out PublishedViewInfo view)
        {
            // The first view with the name wins, in the order the publishers were added, and names
            // match case-sensitively.
            view = PublishedViews.FirstOrDefault(v => v.ViewName == viewName);
            if (view == null)
            {
                Diagnostics.Warning("No published view is named {0}", viewName);
                return null;
            }

            // Reflection wraps the method's exceptions in TargetInvocationException. The cast
            // throws when the result is not a ViewModel.
            var viewModel = (ViewModel)view.Method.Invoke(view.Publisher, new[] { parameter });
            if (viewModel != null)
            {
                viewModel.Host = this;
            }
            return viewModel;
        }

        /// <summary>
        /// Gets the type of the view that shows the view model: the published view's type, else the view model's type name less "Model".
        /// </summary>
        public Type GetViewType(PublishedViewInfo view, ViewModel viewModel)
        {
            if (view.ViewType != null)
            {
                return view.ViewType;
            }

            var viewModelType = viewModel.GetType();
            // Example: "App.MainViewModel" gives "App.MainView". Both the suffix check and the
            // type lookup ignore case.
            var name = viewModelType.FullName.EndsWith("Model", StringComparison.OrdinalIgnoreCase)
                ? viewModelType.FullName.Substring(0, viewModelType.FullName.Length - "Model".Length)
                : viewModelType.FullName;
            return viewModelType.Assembly.GetType(name, false, true)
                ?? throw new InvalidOperationException($"No view type for {view.ViewName}: {name} does not exist.");
        }

        public Task InvokeDomainLogic(Action action)
        {
            return InvokeDomainLogic<object>(() =>
            {
                action();
                return null;
            });
        }

        public Task<T> InvokeDomainLogic<T>(Func<T> action)
        {
            // Domain logic runs as Host, so it goes to the UI dispatcher unless the caller is
            // already there.
            return Run(InvokeIn.Host, () => Task.FromResult(action()));
        }

        public Task Invoke<TPublishedMethodDelegate>(Action<TPublishedMethodDelegate> invokeMethod) where TPublishedMethodDelegate : class
        {
            return InvokeAll<TPublishedMethodDelegate, object>(method =>
            {
                invokeMethod(method);
                return Task.FromResult<object>(null);
            });
        }

        public Task Invoke<TPublishedMethodDelegate>(Func<TPublishedMethodDelegate, Task> invokeMethod) where TPublishedMethodDelegate : class
        {
            return InvokeAll<TPublishedMethodDelegate, object>(async method =>
            {
                await invokeMethod(method);
                return null;
            });
        }

        public Task<TResult> Invoke<TPublishedMethodDelegate, TResult>(Func<TPublishedMethodDelegate, TResult> invokeMethod) where TPublishedMethodDelegate : class
        {
            return InvokeAll<TPublishedMethodDelegate, TResult>(method => Task.FromResult(invokeMethod(method)));
        }

        public Task<TResult> Invoke<TPublishedMethodDelegate, TResult>(Func<TPublishedMethodDelegate, Task<TResult>> invokeMethod) where TPublishedMethodDelegate : class
        {
            return InvokeAll<TPublishedMethodDelegate, TResult>(invokeMethod);
        }

        public void StartExternalService(RemoteObject service)
        {
            throw new NotSupportedException("This host runs no external services.");
        }

        public void StartExternalProgram(string path, params string[] extraCommandLineArguments)
        {
            // Each argument is wrapped in quotes. With no extra arguments, the command line is
            // empty.
            Process.Start(path, string.Join(" ", extraCommandLineArguments.Select(a => "\"" + a + "\"")));
        }

        public void Shutdown()
        {
            // The shutdown is not awaited; called from another thread, it is queued to the UI
            // thread.
            Run(InvokeIn.UI, () =>
            {
                System.Windows.Application.Current?.Shutdown();
                return Task.FromResult<object>(null);
            });
        }

        public void Restart()
        {
            // The new instance is started before this one shuts down.
            StartExternalProgram(Assembly.GetEntryAssembly().Location);
            Shutdown();
        }

        /// <summary>
        /// Calls the published method of every publisher that has one, each in the thread it asks for.
        /// </summary>
        /// <returns>The first result that is not the default value, else the default value.</returns>
        private async Task<TResult> InvokeAll<TDelegate, TResult>(Func<TDelegate, Task<TResult>> call) where TDelegate : class
        {
            object[] targets;
            lock (publishers)
            {
                lock (attached)
                {
                    // The locks are always taken publishers first, then attached, and Attach takes
                    // only the second, so neither waits on the other in reverse. Calls run on this
                    // snapshot outside the locks. Distinct calls an object that is both added and
                    // attached only once.
                    targets = publishers.Concat(attached.Select(w => w.Target).Where(t => t != null)).Distinct().ToArray();
                }
            }

            var result = default(TResult);
            // All methods are found before any is called, so publishers added during the calls are
            // not reached. The calls run one after another, each awaited before the next.
            foreach (var publication in PublishedMethods.Find(targets, typeof(TDelegate)).ToArray())
            {
                var method = PublishedMethods.Bind<TDelegate>(publication);
                var value = await Run(publication.InvokeIn, () => call(method));
                // The first non-default result is kept, and later methods still run. Example: int
                // results 0, 5 and 7 give 5.
                if (EqualityComparer<TResult>.Default.Equals(result, default(TResult)))
                {
                    result = value;
                }
            }
            return result;
        }

        private Task<T> Run<T>(InvokeIn invokeIn, Func<Task<T>> call)
        {
            // Background is tested first, so it wins over Attached. Host (0) sets neither flag and
            // goes to the dispatcher.
            if (invokeIn.HasFlag(InvokeIn.Background))
            {
                return Task.Run(call);
            }

            // The call runs directly when no dispatcher is set or the caller is already on its
            // thread, rather than being queued.
            if (invokeIn.HasFlag(InvokeIn.Attached) || dispatcher == null || dispatcher.CheckAccess())
            {
                return call();
            }

            return RunOnDispatcher(call);
        }

        private Task<T> RunOnDispatcher<T>(Func<Task<T>> call)
        {
            // InvokeAsync gives a task of the inner Task; Unwrap makes it complete only when that
            // inner task does.
            return dispatcher.InvokeAsync(call).Task.Unwrap();
        }
    }
}
