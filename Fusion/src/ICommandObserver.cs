using System;
using JetBrains.Annotations;

namespace Fusion
{
    /// <summary>
    /// Provides an interface for observers of command executions within the application.
    /// </summary>
    /// <seealso cref="IHostUI.RegisterCommandObserver"/>
    public interface ICommandObserver
    {
        /// <summary>
        /// Event triggered on view models when a command execution cannot be handled.
        /// </summary>
        /// <param name="viewModel">View model.</param>
        /// <param name="commandName">Name of the command.</param>
        void HandlerMissing(ViewModel viewModel, string commandName);

        /// <summary>
        /// Event triggered on view models when a command is about to be executed.
        /// </summary>
        /// <param name="viewModel">View model.</param>
        /// <param name="commandName">Name of the command.</param>
        /// <param name="parameter">Parameter.</param>
        void Executing(ViewModel viewModel, string commandName, object parameter);

        /// <summary>
        /// Event triggered on view models when a command has been executed.
        /// </summary>
        /// <param name="viewModel">View model.</param>
        /// <param name="commandName">Name of the command.</param>
        /// <param name="parameter">Parameter.</param>
        void Executed(ViewModel viewModel, string commandName, object parameter);
        
        /// <summary>
        /// Event triggered on view models when a command execution has thrown an unhandled exception.
        /// </summary>
        /// <param name="viewModel">View model.</param>
        /// <param name="commandName">Name of the command.</param>
        /// <param name="exception">Unhandled exception.</param>
        void UnhandledException(ViewModel viewModel, string commandName, Exception exception);
    }
}
