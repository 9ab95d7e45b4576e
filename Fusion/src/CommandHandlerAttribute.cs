using System;

namespace Fusion
{
    /// <summary>
    /// Marks a view model method that the views reach by its name through <see cref="ViewModel.Commands"/>.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class CommandHandlerAttribute : Attribute
    {
        /// <summary>
        /// Gets or sets whether the execution is timed through <see cref="IHostDiagnostics.MeasurePerformance"/>.
        /// </summary>
        public bool MeasurePerformance { get; set; } = true;
    }
}
