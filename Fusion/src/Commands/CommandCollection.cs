/*
 * Hands out one command per name for a view model, made on its first request and reused
 * afterwards, so a name bound twice gets the same instance.
 */
using System.Collections.Generic;

namespace Fusion.Commands
{
    /// <summary>
    /// The commands of a view model by the name of its <see cref="CommandHandlerAttribute"/> methods.
    /// </summary>
    public sealed class CommandCollection
    {
        private readonly ViewModel viewModel;
        private readonly Dictionary<string, ViewModelCommand> commands = new Dictionary<string, ViewModelCommand>();

        public CommandCollection(ViewModel viewModel)
        {
            this.viewModel = viewModel;
        }

        public ViewModelCommand this[string commandName]
        {
            get
            {
                // The lock guards the dictionary when the indexer is read from several threads;
                // the name is not checked against any handler here, only when the command runs.
                lock (commands)
                {
                    if (!commands.TryGetValue(commandName, out var command))
                    {
                        command = new ViewModelCommand(viewModel, commandName);
                        commands.Add(commandName, command);
                    }
                    return command;
                }
            }
        }
    }
}
