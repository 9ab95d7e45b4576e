using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Input;
using JetBrains.Annotations;

namespace Fusion
{
    /// <summary>
    /// Provides an interface to the host user interface.
    /// </summary>
    public interface IHostUI
    {
        /// <summary>
        /// Shows a simple message window with the specified text, caption, icon, and buttons.
        /// </summary>
        /// <param name="text">The text to display.</param>
        /// <param name="caption">The caption on the message window.</param>
        /// <param name="icon">The icon.</param>
        /// <param name="buttons">The buttons.</param>
        /// <param name="defaultButton">The default button.</param>
        /// <param name="cancelButton">The cancel button.</param>
        /// <returns>The clicked button.</returns>
        [Threading("This method can be used only from the UI thread.")]
        string ShowMessageDialog(string text, string caption = null, string icon = null, string[] buttons = null, string defaultButton = null, string cancelButton = null);
        
        /// <summary>
        /// Shows a window with a progress bar reflecting the progress of a resource intensive operation
        /// executed by the given background operation.
        /// </summary>
        /// <param name="backgroundOperation">Code called on a separate thread.</param>
        /// <returns>The dialog result of the view.</returns>
        [Threading("This method can be used only from the UI thread.")]
        bool ShowProgressDialog(Action<Progress> backgroundOperation);

        /// <summary>
        /// Shows the diagnostic window.
        /// </summary>
        [Threading("This method can be used only from the UI thread.")]
        void ShowDiagnosticWindow();

        /// <summary>
        /// Gets or sets the help provider.
        /// </summary>
        /// <value>The help provider.</value>
        [Threading("This property can be used only from the UI thread.")]
        IHelpProvider Help { get; set; }

        /// <summary>
        /// Gets the resources of the application.
        /// </summary>
        /// <value>The resources.</value>
        [Threading("This property can be used only from the UI thread.")]
        IDictionary Resources { get; }
        
        /// <summary>
        /// Gets the published views.
        /// </summary>
        /// <value>The published views.</value>
        [Threading("This property can be used only from the UI thread.")]
        IEnumerable<PublishedViewInfo> PublishedViews { get; }

        /// <summary>
        /// Determines whether the application is in full screen mode.
        /// </summary>
        /// <value>If set to <c>true</c>, the application is in full screen mode.</value>
        [Threading("This property can be used only from the UI thread.")]
        bool FullScreenMode { get; set; }
        
        /// <summary>
        /// Determines whether tablet mode is used.
        /// </summary>
        /// <value>If set to <c>true</c>, the application runs in tablet mode.</value>
        [Threading("This property can be used only from the UI thread.")]
        bool TabletMode { get; set; }

        /// <summary>
        /// Registers the given keyboard shortcut.
        /// </summary>
        /// <param name="gesture">The gesture in TypeConverter syntax.</param>
        /// <param name="action">The action to execute when the gesture is pressed.</param>
        /// <seealso cref="KeyGesture"/>
        /// <seealso cref="KeyGestureConverter"/>
        [Threading("This method can be used only from the UI thread.")]
        void RegisterKeyboardShortcut(string gesture, Action action);
        
        /// <summary>
        /// Shows the window with the given view name. Optionally an argument can be given, that
        /// can be used by the view to initialize its state.
        /// </summary>
        /// <param name="viewName">The name of the view.</param>
        /// <param name="parameter">The parameter.</param>
        /// <returns>The interface to control the window.</returns>
        [Threading("This method can be used only from the UI thread.")]
        IWindowController ShowWindow(string viewName, object parameter);

        /// <summary>
        /// Shows a modal dialog window with the given view name.
        /// </summary>
        /// <remarks>
        /// Optionally an argument can be given, that can be used by the view to initialize its state.
        /// </remarks>
        /// <param name="viewName">The name of the view.</param>
        /// <param name="parameter">The parameter.</param>
        /// <returns>Dialog result of the view.</returns>
        [Threading("This method can be used only from the UI thread.")]
        object ShowDialog(string viewName, object parameter = null);

        /// <summary>
        /// Opens a dialog of the host operating system, which allows selecting a file for opening.
        /// </summary>
        /// <param name="caption">The caption.</param>
        /// <param name="initialFolder">The initial folder.</param>
        /// <param name="customPlaces">The custom places.</param>
        /// <param name="allowMultiple">Whether multiple result files are allowed.</param>
        /// <param name="fileTypes">The file types.</param>
        /// <returns>The selected file's path, or <c>null</c>.</returns>
        [Threading("This method can be used only from the UI thread.")]
        string[] ShowOpenFilePickerDialog(string caption, string initialFolder, string[] customPlaces, bool allowMultiple, params FileType[] fileTypes);
        
        /// <summary>
        /// Opens a dialog of the host operating system, which allows for selecting a single file for opening.
        /// </summary>
        /// <param name="caption">The caption.</param>
        /// <param name="initialFileName">Initial file name to be displayed in edit field.</param>
        /// <param name="initialFolder">The initial folder.</param>
        /// <param name="customPlaces">The custom places.</param>
        /// <param name="fileTypes">The file types.</param>
        /// <param name="allowMultiple">Whether multiple result files are allowed.</param>
        /// <returns>The selected file's path, or <c>null</c>.</returns>
        [Threading("This method can be used only from the UI thread.")]
        string[] ShowOpenFilePickerDialog(string caption, string initialFileName, string initialFolder, string[] customPlaces, bool allowMultiple, params FileType[] fileTypes);

        /// <summary>
        /// The shortest overload: no initial file name and no custom places. Multiple selection is
        /// off unless asked for, and with no file types given the choice is left to the
        /// implementation. It returns the selected paths, or null.
        /// </summary>
        [Threading("This method can be used only from the UI thread.")]
        string[] ShowOpenFilePickerDialog(string caption, string initialFolder = null, bool allowMultipleFiles = false, params FileType[] fileTypes);

        /// <summary>
        /// Opens a dialog of the host operating system, which allows for selecting a file for saving.
        /// </summary>
        /// <param name="caption">The caption.</param>
        /// <param name="initialFolder">The initial folder.</param>
        /// <param name="customPlaces">The custom places.</param>
        /// <param name="fileTypes">The file types.</param>
        /// <returns>The selected file's path, or <c>null</c>.</returns>
        [Threading("This method can be used only from the UI thread.")]
        string ShowSaveFilePickerDialog(string caption, string initialFolder, string[] customPlaces, params FileType[] fileTypes);
        
        /// <summary>
        /// Opens a dialog of the host operating system, which allows for selecting a file for saving.
        /// </summary>
        /// <param name="caption">The caption.</param>
        /// <param name="initialFileName">Initial file name to be displayed in edit field.</param>
        /// <param name="initialFolder">The initial folder.</param>
        /// <param name="customPlaces">The custom places.</param>
        /// <param name="fileTypes">The file types.</param>
        /// <returns>The selected file's path, or <c>null</c>.</returns>
        [Threading("This method can be used only from the UI thread.")]
        string ShowSaveFilePickerDialog(string caption, string initialFileName, string initialFolder, string[] customPlaces, params FileType[] fileTypes);

        /// <summary>
        /// Opens a dialog of the host operating system, which allows for selecting a folder.
        /// </summary>
        /// <param name="caption">The caption.</param>
        /// <param name="initialFolder">The initial folder.</param>
        /// <returns>The selected folder's path, or <c>null</c>.</returns>
        [Threading("This method can be used only from the UI thread.")]
        string ShowFolderPickerDialog(string caption, string initialFolder);

        /// <summary>
        /// Shows a dialog that allows for user and password input.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="caption">The caption.</param>
        /// <returns>Credentials, or <c>null</c>.</returns>
        [Threading("This method can be used only from the UI thread.")]
        SessionCredential ShowCredentialDialog(string text, string caption);
        
        /// <summary>
        /// Registers an instance of ICommandObserver to be notified of command executions.
        /// </summary>
        /// <param name="commandObserver">The view model observer registered with the application view.</param>
        [Threading("This method can be used only from the UI thread.")]
        void RegisterCommandObserver(ICommandObserver commandObserver);

        /// <summary>
        /// Gets the resource object.
        /// </summary>
        /// <param name="resourceKey">The key of the resource.</param>
        /// <returns>The resource object.</returns>
        [Threading("This method can be used from any thread.")]
        object GetResource(object resourceKey);

        /// <summary>
        /// Gets the resource text for the current UI culture.
        /// </summary>
        /// <param name="resourceKey">The key of the resource.</param>
        /// <returns>Localized text string.</returns>
        [Threading("This method can be used from any thread.")]
        string GetLocalizedText(string resourceKey);
    }
}
