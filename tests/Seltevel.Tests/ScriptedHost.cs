/*
 * Implements the program's host for tests: services, domain-logic and delegate invocation, and
 * external services or programs go to the wrapped Fusion `Host`, while every screen request is
 * answered from state the test sets beforehand. `Dialogs` supplies dialog results by view name,
 * `PickedFiles` feeds the file and folder pickers one path per call, and `MessageAnswer` chooses
 * the message-box button. `Messages` collects each message-box text plus "shutdown" and "restart"
 * in call order, so the test reads it afterwards instead of seeing any window. `UI` returns this
 * same object, so UI calls made through the host come back to these scripted members.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Fusion;
using Fusion.Services;

namespace Seltevel.Tests
{
    /// <summary>
    /// The program's host with its screens answered by the test: a dialog gives what the test put under its view name, a
    /// file picker the files queued, a message box the button the test chose (the first by default). The rest is Fusion's host.
    /// </summary>
    public sealed class ScriptedHost : IHost, IHostUI
    {
        /// <summary>
        /// The wrapped host; only the non-UI members read from or call into it.
        /// </summary>
        private readonly Host host;

        public ScriptedHost(Host host)
        {
            this.host = host;
        }

        /// <summary>
        /// Each function receives the parameter passed to `ShowDialog` and returns the dialog's
        /// result; a view name with no entry makes `ShowDialog` return null.
        /// </summary>
        public Dictionary<string, Func<object, object>> Dialogs { get; } = new Dictionary<string, Func<object, object>>();

        /// <summary>
        /// Every picker call dequeues at most one path, so queue one entry per expected picker
        /// call, in the order the calls happen.
        /// </summary>
        public Queue<string> PickedFiles { get; } = new Queue<string>();

        /// <summary>
        /// Tests often check `Last()` to see what happened most recently, for example a shutdown
        /// after a sign-in.
        /// </summary>
        public List<string> Messages { get; } = new List<string>();

        /// <summary>
        /// Null means answer with the first button offered, or null when the caller offers no
        /// buttons.
        /// </summary>
        public string MessageAnswer { get; set; }

        public IHostUI UI => this;

        public IHostDiagnostics Diagnostics => host.Diagnostics;

        public IHostUser User => host.User;

        public ISettings Settings => host.Settings;

        public IRecovery Recovery => host.Recovery;

        public ISession Session => host.Session;

        public string DataFolder => host.DataFolder;

        public string TempFolder => host.TempFolder;

        /// <summary>
        /// Help, Resources, FullScreenMode and TabletMode are held here and not taken from the
        /// wrapped host.
        /// </summary>
        public IHelpProvider Help { get; set; }

        public System.Collections.IDictionary Resources { get; } = new System.Collections.Hashtable();

        public IEnumerable<PublishedViewInfo> PublishedViews => Enumerable.Empty<PublishedViewInfo>();

        public bool FullScreenMode { get; set; }

        public bool TabletMode { get; set; }

        public Task InvokeDomainLogic(Action action) => host.InvokeDomainLogic(action);

        public Task<T> InvokeDomainLogic<T>(Func<T> action) => host.InvokeDomainLogic(action);

        public Task Invoke<TDelegate>(Action<TDelegate> invokeMethod) where TDelegate : class => host.Invoke(invokeMethod);

        public Task Invoke<TDelegate>(Func<TDelegate, Task> invokeMethod) where TDelegate : class => host.Invoke(invokeMethod);

        public Task<TResult> Invoke<TDelegate, TResult>(Func<TDelegate, TResult> invokeMethod) where TDelegate : class => host.Invoke(invokeMethod);

        public Task<TResult> Invoke<TDelegate, TResult>(Func<TDelegate, Task<TResult>> invokeMethod) where TDelegate : class => host.Invoke(invokeMethod);

        public void StartExternalService(RemoteObject service) => host.StartExternalService(service);

        public void StartExternalProgram(string path, params string[] extraCommandLineArguments) => host.StartExternalProgram(path, extraCommandLineArguments);

        /// <summary>
        /// Shutdown and Restart are only recorded and never reach the wrapped host, so the test
        /// process keeps running and can assert them from `Messages`.
        /// </summary>
        public void Shutdown() => Messages.Add("shutdown");

        public void Restart() => Messages.Add("restart");

        public object ShowDialog(string viewName, object parameter = null) => Dialogs.TryGetValue(viewName, out var answer) ? answer(parameter) : null;

        /// <summary>
        /// Callers get no window controller at all.
        /// </summary>
        public IWindowController ShowWindow(string viewName, object parameter) => null;

        public string ShowMessageDialog(string text, string caption = null, string icon = null, string[] buttons = null, string defaultButton = null, string cancelButton = null)
        {
            Messages.Add(text);
            // Example: with buttons {"Yes", "No"} and `MessageAnswer` null the answer is "Yes";
            // with `MessageAnswer` "No" it is "No" whatever the buttons are.
            return MessageAnswer ?? buttons?.FirstOrDefault();
        }

        /// <summary>
        /// Runs the operation at once on the calling thread with a fresh `Progress` and reports
        /// success, so the caller continues only after the work has finished.
        /// </summary>
        public bool ShowProgressDialog(Action<Progress> backgroundOperation)
        {
            backgroundOperation(new Progress());
            return true;
        }

        public void ShowDiagnosticWindow()
        {
        }

        public void RegisterKeyboardShortcut(string gesture, Action action)
        {
        }

        /// <summary>
        /// Every open, save and folder picker shares `Picked`; the save and folder pickers take its
        /// first element, which is null when the queue is empty.
        /// </summary>
        public string[] ShowOpenFilePickerDialog(string caption, string initialFolder, string[] customPlaces, bool allowMultiple, params FileType[] fileTypes) => Picked();

        public string[] ShowOpenFilePickerDialog(string caption, string initialFileName, string initialFolder, string[] customPlaces, bool allowMultiple, params FileType[] fileTypes) => Picked();

        public string[] ShowOpenFilePickerDialog(string caption, string initialFolder = null, bool allowMultipleFiles = false, params FileType[] fileTypes) => Picked();

        public string ShowSaveFilePickerDialog(string caption, string initialFolder, string[] customPlaces, params FileType[] fileTypes) => Picked().FirstOrDefault();

        public string ShowSaveFilePickerDialog(string caption, string initialFileName, string initialFolder, string[] customPlaces, params FileType[] fileTypes) => Picked().FirstOrDefault();

        public string ShowFolderPickerDialog(string caption, string initialFolder) => Picked().FirstOrDefault();

        public SessionCredential ShowCredentialDialog(string text, string caption) => null;

        public void RegisterCommandObserver(ICommandObserver commandObserver)
        {
        }

        public object GetResource(object resourceKey) => null;

        /// <summary>
        /// Hands back the key unchanged, so text built from localized strings contains the resource
        /// keys themselves.
        /// </summary>
        public string GetLocalizedText(string resourceKey) => resourceKey;

        /// <summary>
        /// Gives an empty array, not null, when nothing is queued, and one path per call even where
        /// several files are allowed.
        /// </summary>
        private string[] Picked() => PickedFiles.Count == 0 ? new string[0] : new[] { PickedFiles.Dequeue() };

        /// <summary>
        /// Closes a view model's window and keeps what it closed with.
        /// </summary>
        public sealed class Window : IWindowController
        {
            /// <summary>
            /// Holds the value from the last `Close` or `SetDialogResult` call.
            /// </summary>
            public object Result { get; private set; }

            public bool Closed { get; private set; }

            public void Close(object result = null)
            {
                Result = result;
                Closed = true;
            }

            /// <summary>
            /// Stores the bool as `Result` but leaves `Closed` false; only `Close` marks the window
            /// closed.
            /// </summary>
            public void SetDialogResult(bool dialogResult)
            {
                Result = dialogResult;
            }
        }
    }
}
