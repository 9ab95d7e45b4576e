/*
 * Collects a name and an initial status for a cloned job and returns them to the caller when the
 * window closes. SaveAndClose trims the name and rejects it if an open survey job in the current
 * project's storage already uses it. Otherwise it closes the window with the name and the status
 * key.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Seltevel.Common;
using Seltevel.Common.Analytics;
using Fusion;
using Brimeto.Connect.Data;

namespace Seltevel.Jobs
{
    public class CloneJobViewModel : WindowViewModel
    {
        private readonly IApplicationState applicationState;
        private string jobName = string.Empty;
        public string JobName { get => jobName; set => SetValue(ref jobName, value); }

        public CloneJobViewModel()
        {
            // Both constructors preselect the first entry of Statuses, NEW.
            SelectedStatus = Statuses.First();
        }

        public CloneJobViewModel(IApplicationState applicationState)
        {
            this.applicationState = applicationState;
            SelectedStatus = Statuses.First();
        }

        public Dictionary<string, string> Statuses => new Dictionary<string, string>
        {
            { "NEW",  "ToDos.Status.New" },
            { "IN_PROGRESS",  "ToDos.Status.InProgress" },
            { "RESOLVED",  "Field Work Complete" },
            { "CLOSED",  "QA Complete" },
        };

        public KeyValuePair<string, string> SelectedStatus { get; set; }

        [CommandHandler]
        public void SaveAndClose(object parameter)
        {
            // The name is trimmed before both the uniqueness check and the returned result.
            JobName = JobName.Trim();

            if (!JobNameIsUnique())
            {
                Host.UI.ShowMessageDialog("Please provide a unique Job name", "Job Name Collision", null, null, null, null);
                return;

            }

            Window.Close(new { JobName = JobName, Status = SelectedStatus.Key });
        }

        bool JobNameIsUnique()
        {
            using (var storage = new Storage(applicationState.CurrentProjectPath))
            {
                return !storage.Todos.Where(td => td.Type == "Survey").ToList().Where(tt => tt.Status != "CLOSED" && tt.Title.Trim().Equals(JobName, System.StringComparison.InvariantCultureIgnoreCase)).Any();
            }
        }
    }
}
