using System;
using Fusion.Commands;
using Fusion.Services;

namespace Fusion
{
    /// <summary>
    /// The base of the view models of published views.
    /// </summary>
    public abstract class ViewModel : BindingSource
    {
        private IHost host;

        protected ViewModel()
        {
            Commands = new CommandCollection(this);
        }

        /// <summary>
        /// Gets or sets the host. Setting it makes the view model's published methods reachable through the host.
        /// </summary>
        public IHost Host
        {
            get { return host; }
            set
            {
                host = value;
                (value as Host)?.Attach(this);
            }
        }

        /// <summary>
        /// Gets the commands of the view model by the name of their <see cref="CommandHandlerAttribute"/> methods,
        /// for example <c>Command="{Binding Commands[Save]}"</c>.
        /// </summary>
        public CommandCollection Commands { get; }

        /// <summary>
        /// Called once the host is set and the view is bound.
        /// </summary>
        protected internal virtual void Initialize()
        {
        }
    }
}
