/*
 * Tests the Fusion Host in four areas. It calls methods marked PublishedMethod through a delegate
 * of the same name, and creates view models from PublishedView names. It runs CommandHandler
 * methods through a view model's Commands while observers are told of each step, and it keeps
 * settings in the host's folder between hosts. The nested Publisher, ViewPublisher, PlainViewModel
 * and Observer classes give the host something to find, and each test builds a Host on a fresh
 * TestFolder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Fusion;
using Fusion.Services;
using Xunit;

namespace Seltevel.Tests
{
    public class FusionHostTests
    {
        /// <summary>
        /// These delegates are matched to published methods by name. Their return types differ from
        /// the methods' (Task&lt;bool&gt; against bool, and the reverse), and the host still
        /// returns the result.
        /// </summary>
        private delegate Task<bool> GoBackBlocked();
        private delegate bool ExitBlocked();
        private delegate void Notify(string text);
        /// <summary>
        /// Nobody matches no published method, because Publisher.Nobody lacks the attribute.
        /// </summary>
        private delegate Task<string> Nobody();

        public class Publisher
        {
            public List<string> Notes { get; } = new List<string>();
            public bool Blocked { get; set; }

            [PublishedMethod(InvokeIn.UI)]
            public bool GoBackBlocked() => Blocked;

            [PublishedMethod(InvokeIn.Background)]
            public Task<bool> ExitBlocked() => Task.FromResult(Blocked);

            [PublishedMethod]
            public void Notify(string text) => Notes.Add(text);

            /// <summary>
            /// Without PublishedMethod, this method cannot be reached through the host.
            /// </summary>
            public void Nobody() => Notes.Add("not published");
        }

        public class ViewPublisher
        {
            /// <summary>
            /// With no ViewType given, the test expects the host to pair this view model with
            /// PlainView.
            /// </summary>
            [PublishedView("Test.Plain")]
            public ViewModel Plain(object parameter) => new PlainViewModel { Parameter = parameter };

            /// <summary>
            /// One method can publish two names, each with its own view type.
            /// </summary>
            [PublishedView("Test.Typed", ViewType = typeof(OtherView))]
            [PublishedView("Test.Alias", ViewType = typeof(PlainView))]
            public ViewModel Typed(object parameter) => new PlainViewModel();
        }

        public class PlainViewModel : ViewModel
        {
            public object Parameter { get; set; }
            public List<string> Calls { get; } = new List<string>();

            /// <summary>
            /// Commands are looked up by method name and receive the command parameter.
            /// </summary>
            [CommandHandler]
            public void Save(object parameter) => Calls.Add("Save " + parameter);

            /// <summary>
            /// Turning off performance measuring still leaves the observers notified, as the
            /// expected events show.
            /// </summary>
            [CommandHandler(MeasurePerformance = false)]
            public async Task Load()
            {
                await Task.Yield();
                Calls.Add("Load");
            }

            /// <summary>
            /// The exception reaches the observer's UnhandledException, not the caller awaiting the
            /// command.
            /// </summary>
            [CommandHandler]
            public void Fail() => throw new InvalidOperationException("broken");

            /// <summary>
            /// Without CommandHandler, a command of this name finds no handler.
            /// </summary>
            public void NotAHandler() => Calls.Add("NotAHandler");
        }

        public class PlainView { }

        public class OtherView { }

        /// <summary>
        /// Records each notification as a short line, so the order can be compared as a whole.
        /// </summary>
        public class Observer : ICommandObserver
        {
            public List<string> Events { get; } = new List<string>();
            public void HandlerMissing(ViewModel viewModel, string commandName) => Events.Add("missing " + commandName);
            public void Executing(ViewModel viewModel, string commandName, object parameter) => Events.Add("executing " + commandName);
            public void Executed(ViewModel viewModel, string commandName, object parameter) => Events.Add("executed " + commandName);
            public void UnhandledException(ViewModel viewModel, string commandName, Exception exception) => Events.Add("failed " + commandName + ": " + exception.Message);
        }

        [Fact]
        public async Task PublishedMethodsAreReachedByTheDelegateNameWithTheirResultsAdapted()
        {
            using (var folder = new TestFolder())
            {
                // The host works from this folder; the settings test shows it keeps settings
                // there.
                var host = new Host(folder.Path, null);
                var first = new Publisher();
                var second = new Publisher { Blocked = true };
                // AddPublisher registers the first publisher, and Attach later adds a second one.
                host.AddPublisher(first);
                var viewModel = new PlainViewModel { Host = host };

                // Notify returns nothing, so the single-type Invoke is used.
                await host.Invoke<Notify>(m => m("hello"));
                Assert.Equal(new[] { "hello" }, first.Notes);

                Assert.False(await host.Invoke<GoBackBlocked, bool>(m => m()));
                host.Attach(second);
                // With the first publisher answering false and the second true, the answer is
                // true.
                Assert.True(await host.Invoke<GoBackBlocked, bool>(m => m()));
                // ExitBlocked is a Task<bool> method, yet it is awaited here through a bool
                // delegate.
                Assert.True(await host.Invoke<ExitBlocked, bool>(m => m()));

                // A void method reaches both publishers.
                await host.Invoke<Notify>(m => m("to both"));
                Assert.Equal(new[] { "hello", "to both" }, first.Notes);
                Assert.Equal(new[] { "to both" }, second.Notes);

                // A name that no publisher offers gives null and calls nothing.
                Assert.Null(await host.Invoke<Nobody, string>(m => m()));
                Assert.DoesNotContain("not published", first.Notes);
            }
        }

        [Fact]
        public void PublishedViewsAreFoundByNameWithTheirViewType()
        {
            using (var folder = new TestFolder())
            {
                var host = new Host(folder.Path, null);
                host.AddPublisher(new ViewPublisher());

                // The parameter goes to the view model factory, the host sets itself as Host, and
                // the out value describes the view.
                var viewModel = host.CreateViewModel("Test.Plain", 42, out var plain);
                Assert.Equal(42, ((PlainViewModel)viewModel).Parameter);
                Assert.Same(host, viewModel.Host);
                Assert.Equal(typeof(PlainView), host.GetViewType(plain, viewModel));

                var typed = host.CreateViewModel("Test.Typed", null, out var typedView);
                Assert.Equal(typeof(OtherView), host.GetViewType(typedView, typed));
                host.CreateViewModel("Test.Alias", null, out var alias);
                Assert.Equal(typeof(PlainView), alias.ViewType);

                // An unknown name gives null for both the view model and the view.
                Assert.Null(host.CreateViewModel("Test.Missing", null, out var missing));
                Assert.Null(missing);
            }
        }

        [Fact]
        public async Task CommandsRunTheirHandlerByNameAndTellTheObservers()
        {
            using (var folder = new TestFolder())
            {
                var host = new Host(folder.Path, null);
                var observer = new Observer();
                host.UI.RegisterCommandObserver(observer);
                var viewModel = new PlainViewModel { Host = host };

                // Each command is found by name in Commands and run with its parameter.
                await viewModel.Commands["Save"].ExecuteAsync("job");
                await viewModel.Commands["Load"].ExecuteAsync(null);
                await viewModel.Commands["NotAHandler"].ExecuteAsync(null);
                await viewModel.Commands["Fail"].ExecuteAsync(null);

                // NotAHandler and Fail add no call to the list.
                Assert.Equal(new[] { "Save job", "Load" }, viewModel.Calls);
                // Fail reports executing but never executed, and NotAHandler is reported missing
                // without executing.
                Assert.Equal(new[]
                {
                    "executing Save", "executed Save",
                    "executing Load", "executed Load",
                    "missing NotAHandler",
                    "executing Fail", "failed Fail: broken"
                }, observer.Events);
            }
        }

        [Fact]
        public void SettingsAreKeptForTheNextHostOnTheSameFolder()
        {
            using (var folder = new TestFolder())
            {
                var host = new Host(folder.Path, null);
                // Settings written here are stored in the folder, so a new Host on the same folder
                // reads them back.
                host.Settings["SortAscending"] = "True";
                host.Settings["Removed"] = "x";
                ((IKeyValueStore)host.Settings)["Removed"] = null;

                var next = new Host(folder.Path, null);
                Assert.Equal("True", next.Settings["SortAscending"]);
                Assert.Null(next.Settings["Removed"]);
                Assert.Equal(new[] { "SortAscending" }, next.Settings.Keys.ToArray());
            }
        }
    }
}
