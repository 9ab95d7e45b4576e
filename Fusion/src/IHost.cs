using System;
using System.Threading.Tasks;
using JetBrains.Annotations;

namespace Fusion
{
    /// <summary>
    /// Provides an interface for the <see cref="App.Host"/> class.
    /// </summary>
    public interface IHost
    {
        /// <summary>
        /// Gets an interface for diagnostic information.
        /// </summary>
        /// <value>The log, tracing and debugging interface.</value>
        [Threading("This property can be used from any thread.")]
        IHostDiagnostics Diagnostics { get; }

        /// <summary>
        /// Gets an interface to the host user interface.
        /// </summary>
        /// <value>The host user interface.</value>
        [Threading("This property can be used from any thread.")]
        IHostUI UI { get; }

        /// <summary>
        /// Gets information about the current user.
        /// </summary>
        /// <value>The current user.</value>
        /// <remarks>
        /// All non-specific network communication should include credentials there when available. 
        /// </remarks>
        [Threading("This property can be used from any thread.")]
        IHostUser User { get; }

        /// <summary>
        /// Gets an interface to the settings provider.
        /// </summary>
        /// <value>The settings.</value>
        [Threading("This property can be used from any thread.")]
        ISettings Settings { get; }

        /// <summary>
        /// Used to store information needed to restore the state of the application after a catastrophic error.
        /// </summary>
        /// <value>The document recovery service.</value>
        [Threading("This property can be used from any thread.")]
        IRecovery Recovery { get; }

        /// <summary>
        /// Gets an interface for data associated with the current process.
        /// </summary>
        /// <value>The interface for data associated with the current process.</value>
        [Threading("This property can be used from any thread.")]
        ISession Session { get; }

        /// <summary>
        /// Gets the user-specific application data folder.
        /// </summary>
        /// <value>The user folder.</value>
        [Threading("This property can be used from any thread.")]
        string DataFolder { get; }

        /// <summary>
        /// Gets the operating system's temporary paths, which can be used from all application.
        /// </summary>
        /// <value>The user-specific temporary folder.</value>
        [Threading("This property can be used from any thread.")]
        string TempFolder { get; }

        /// <summary>
        /// Asynchronously executes code in the domain logic thread.
        /// </summary>
        /// <param name="action">The action.</param>
        /// <returns>The task.</returns>
        [Threading("This method can be used from any thread.")]
        Task InvokeDomainLogic(Action action);

        /// <summary>
        /// Asynchronously executes code in the domain logic thread.
        /// </summary>
        /// <param name="action">The action that returns the operation result.</param>
        /// <returns>The task. The result of the task is the result of the given action.</returns>
        /// <typeparam name="T">The type of the action result.</typeparam>
        [Threading("This method can be used from any thread.")]
        Task<T> InvokeDomainLogic<T>(Func<T> action);
        
        /// <summary>
        /// Asynchronously executes code in a feature's domain logic thread.
        /// </summary>
        /// <typeparam name="TPublishedMethodDelegate">The type of the published method delegate.</typeparam>
        /// <param name="invokeMethod">The method to call.</param>
        /// <returns>The task.</returns>
        [Threading("This method can be used from any thread.")]
        Task Invoke<TPublishedMethodDelegate>(Action<TPublishedMethodDelegate> invokeMethod) where TPublishedMethodDelegate : class;

        /// <summary>
        /// Asynchronously executes code in a feature's domain logic thread.
        /// </summary>
        /// <typeparam name="TPublishedMethodDelegate">The type of the published method delegate.</typeparam>
        /// <param name="invokeMethod">The method to call.</param>
        /// <returns>The task.</returns>
        [Threading("This method can be used from any thread.")]
        Task Invoke<TPublishedMethodDelegate>(Func<TPublishedMethodDelegate, Task> invokeMethod) where TPublishedMethodDelegate : class;
        
        /// <summary>
        /// Asynchronously executes code in a feature's domain logic thread.
        /// </summary>
        /// <typeparam name="TPublishedMethodDelegate">The type of the published method delegate.</typeparam>
        /// <typeparam name="TResult">The type of the result.</typeparam>
        /// <param name="invokeMethod">The method to call.</param>
        /// <returns>The task. The result of the task is the result of the given method.</returns>
        [Threading("This method can be used from any thread.")]
        Task<TResult> Invoke<TPublishedMethodDelegate, TResult>(Func<TPublishedMethodDelegate, TResult> invokeMethod) where TPublishedMethodDelegate : class;     
        
        /// <summary>
        /// Asynchronously executes code in a feature's domain logic thread.
        /// </summary>
        /// <typeparam name="TPublishedMethodDelegate">The type of the published method delegate.</typeparam>
        /// <typeparam name="TResult">The type of the result.</typeparam>
        /// <param name="invokeMethod">The method to call.</param>
        /// <returns>The task. The result of the task is the result of the given method.</returns>
        [Threading("This method can be used from any thread.")]
        Task<TResult> Invoke<TPublishedMethodDelegate, TResult>(Func<TPublishedMethodDelegate, Task<TResult>> invokeMethod) where TPublishedMethodDelegate : class;     

        /// <summary>
        /// Runs an external service in a new process.
        /// </summary>
        /// <param name="service">The reference to the service object.</param>
        [Threading("This method can be used from any thread.")]
        void StartExternalService(RemoteObject service);

        /// <summary>
        /// Runs an external program in a new process.
        /// </summary>
        /// <param name="path">The path to the program executable.</param>
        /// <param name="extraCommandLineArguments">The extra command line arguments.</param>
        [Threading("This method can be used from any thread.")]
        void StartExternalProgram(string path, params string[] extraCommandLineArguments);
        
        /// <summary>
        /// Shuts down the application.
        /// </summary>
        [Threading("This method can be used from any thread.")]
        void Shutdown();

        /// <summary>
        /// Restarts the application.
        /// </summary>
        [Threading("This method can be used from any thread.")]
        void Restart();

    }
}
