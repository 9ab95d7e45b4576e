/*
 * Runs a view model's command handler, found by name through reflection each time it executes, and
 * tells the host's command observers before, after, or on failure. A handler may return a Task,
 * which is awaited before completion is reported.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Fusion.Services;

namespace Fusion.Commands
{
    /// <summary>
    /// Runs the <see cref="CommandHandlerAttribute"/> method of a view model by its name, with or without the command parameter,
    /// reporting to the host's command observers.
    /// </summary>
    public sealed class ViewModelCommand : ICommand
    {
        private readonly ViewModel viewModel;
        private readonly string commandName;

        public ViewModelCommand(ViewModel viewModel, string commandName)
        {
            this.viewModel = viewModel;
            this.commandName = commandName;
        }

        /// <summary>
        /// CanExecute is always true, so the event never fires and subscriptions are simply
        /// dropped.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// This async void method is the ICommand entry point; handler failures are caught inside
        /// ExecuteAsync.
        /// </summary>
        public async void Execute(object parameter)
        {
            await ExecuteAsync(parameter);
        }

        /// <summary>
        /// Runs the handler and completes when it has; failures go to the observers.
        /// </summary>
        public async Task ExecuteAsync(object parameter)
        {
            // With no host, or a UI that is not HostUI, observers are an empty sequence and the
            // command runs unreported.
            var observers = (viewModel.Host?.UI as HostUI)?.CommandObservers ?? Enumerable.Empty<ICommandObserver>();
            // Only public instance methods with the attribute and at most one parameter qualify;
            // when both forms exist, the one-parameter overload wins.
            var handler = viewModel.GetType()
                .GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .Where(m => m.Name == commandName && m.GetParameters().Length <= 1)
                .Select(m => new { Method = m, Attribute = m.GetCustomAttribute<CommandHandlerAttribute>() })
                .Where(h => h.Attribute != null)
                .OrderByDescending(h => h.Method.GetParameters().Length)
                .FirstOrDefault();

            if (handler == null)
            {
                foreach (var observer in observers)
                {
                    observer.HandlerMissing(viewModel, commandName);
                }
                return;
            }

            try
            {
                foreach (var observer in observers)
                {
                    observer.Executing(viewModel, commandName, parameter);
                }

                // With MeasurePerformance off or no diagnostics, the using gets null, which C#
                // allows and then skips disposing.
                using (handler.Attribute.MeasurePerformance ? viewModel.Host?.Diagnostics?.MeasurePerformance("Command {0}.{1}", viewModel.GetType().Name, commandName) : null)
                {
                    var arguments = handler.Method.GetParameters().Length == 1 ? new[] { parameter } : new object[0];
                    object result;
                    try
                    {
                        result = handler.Method.Invoke(viewModel, arguments);
                    }
                    catch (TargetInvocationException exception)
                    {
                        // Reflection wraps a handler's exception in TargetInvocationException;
                        // rethrowing the inner one keeps its stack trace, and the bare throw only
                        // satisfies the compiler, which cannot see that Throw never returns.
                        ExceptionDispatchInfo.Capture(exception.InnerException).Throw();
                        throw;
                    }

                    // Awaiting keeps the timing scope open until an async handler finishes and
                    // routes its failure to the catch below.
                    if (result is Task task)
                    {
                        await task;
                    }
                }

                foreach (var observer in observers)
                {
                    observer.Executed(viewModel, commandName, parameter);
                }
            }
            catch (Exception exception)
            {
                // Failures of the handler, of argument binding and of observers' Executing calls
                // all land here, and Executed is not reported for them.
                viewModel.Host?.Diagnostics?.Error("Command {0}.{1} failed: {2}", viewModel.GetType().Name, commandName, exception);
                foreach (var observer in observers)
                {
                    observer.UnhandledException(viewModel, commandName, exception);
                }
            }
        }
    }
}
