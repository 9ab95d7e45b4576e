/*
 * Holds the state of one operation as bindable properties that a progress view shows. Report sets
 * the text, percentage and cancel offer together, Cancel signals the token the operation watches,
 * and Dispose marks the progress inactive. The setters are private, so only these methods change
 * the state, and each change goes through SetValue of the base class.
 */
using System;
using System.Threading;

namespace Fusion
{
    /// <summary>
    /// The progress of an operation, shown by <see cref="UI.ProgressView"/> while it is active.
    /// </summary>
    public class Progress : BindingSource, IDisposable
    {
        private readonly CancellationTokenSource cancellation = new CancellationTokenSource();
        private string text;
        /// <summary>
        /// Starts as NaN, and the Report overloads without a percentage pass NaN again.
        /// </summary>
        private double percentage = double.NaN;
        private bool cancelable;
        private bool isActive = true;

        public string Text
        {
            get { return text; }
            private set { SetValue(ref text, value); }
        }

        /// <summary>
        /// Gets the percentage done; NaN while it is not known.
        /// </summary>
        public double Percentage
        {
            get { return percentage; }
            private set { SetValue(ref percentage, value); }
        }

        public bool Cancelable
        {
            get { return cancelable; }
            private set { SetValue(ref cancelable, value); }
        }

        public bool IsActive
        {
            get { return isActive; }
            private set { SetValue(ref isActive, value); }
        }

        public CancellationToken CancellationToken => cancellation.Token;

        public void Report(string text)
        {
            Report(text, double.NaN, false);
        }

        public void Report(string text, bool cancelable)
        {
            Report(text, double.NaN, cancelable);
        }

        public void Report(string text, double percentage)
        {
            Report(text, percentage, false);
        }

        /// <summary>
        /// Each call replaces all three values, so a later Report that omits cancelable sets
        /// Cancelable back to false.
        /// </summary>
        public void Report(string text, double percentage, bool cancelable)
        {
            Text = text;
            Percentage = percentage;
            Cancelable = cancelable;
        }

        /// <summary>
        /// Asks the operation to stop, through <see cref="CancellationToken"/>.
        /// </summary>
        public void Cancel()
        {
            cancellation.Cancel();
        }

        /// <summary>
        /// Only clears IsActive, which a bound view can observe; the token and Cancel stay usable
        /// afterwards.
        /// </summary>
        public void Dispose()
        {
            IsActive = false;
        }
    }
}
