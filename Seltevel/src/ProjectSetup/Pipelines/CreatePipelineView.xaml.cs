/*
 * Code-behind for the pipeline creation view. It filters characters typed into the name box and
 * hands drag-over and file drops to CreatePipelineViewModel when that is the DataContext. It also
 * rewrites the bindings of generated grid columns whose property names contain dots.
 */
namespace Seltevel.ProjectSetup.Pipelines
{
    using Fusion.UI;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    public partial class CreatePipelineView
    {
        /// <summary>
        /// Characters not allowed in file names or in paths, combined once per view; Union drops
        /// the ones both sets share.
        /// </summary>
        private readonly IEnumerable<char> invalidChars;

        public CreatePipelineView()
        {
            InitializeComponent();
            invalidChars = Path.GetInvalidFileNameChars().Union(Path.GetInvalidPathChars());
        }

        /// <summary>
        /// If any character of the typed text is invalid, the whole input is dropped by marking the
        /// event handled, so "a/b" arriving as one composition adds nothing.
        /// </summary>
        private void txtName_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (e.Text.ToCharArray().Intersect(invalidChars).Any())
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Effects are only set when the view model is present; otherwise the event is left
        /// unhandled for other handlers.
        /// </summary>
        private void DropZone_DragOver(object sender, DragEventArgs e)
        {
            if (DataContext is CreatePipelineViewModel viewModel)
            {
                e.Effects = viewModel.DoDragOver(e);
                e.Handled = true;
            }
        }

        private void DropZone_Drop(object sender, DragEventArgs e)
        {
            // if the drag is over the view then ignore, otherwise we might get two imports
            if (e.Source is PublishedView)
            {
                return;
            }

            if (DataContext is CreatePipelineViewModel viewModel)
            {
                // Only the first dropped path is passed on and further files are ignored; an empty
                // drop list passes null.
                var paths = ((DataObject)e.Data).GetFileDropList().Cast<string>();
                viewModel.TallyFileViewParam.RaiseFileChanged(paths.FirstOrDefault());
            }
        }

        /// <summary>
        /// A dotted name used as a plain binding path is read as nested properties; wrapping it in
        /// brackets turns it into one indexer key, so "Pipe.Length" binds to ["Pipe.Length"].
        /// </summary>
        private void DataGrid_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            // do not want to display extension object in bindings
            if (e.PropertyName.Contains('.') && e.Column is DataGridBoundColumn)
            {
                (e.Column as DataGridBoundColumn).Binding = new System.Windows.Data.Binding("[" + e.PropertyName + "]");
            }
        }
    }
}
