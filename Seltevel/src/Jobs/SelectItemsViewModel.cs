/*
 * Backs a checklist window of files. A caller fills allFiles and the text properties, and
 * Initialize turns each ImportFiles into a TBCFiles row. OnAddFiles closes the window with the
 * paths of the checked rows. Every row's PropertyChanged is forwarded as a change of
 * CanSendImports, so the confirm command follows the checkboxes. Each command handler catches and
 * logs its own exceptions.
 */
using Fusion;
using Seltevel.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Linq;

namespace Seltevel.Jobs
{
	public class SelectItemsViewModel : WindowViewModel
	{
		#region private fields
		readonly ILogger log;
		private ObservableCollection<TBCFiles> tbcFilesItemSource = new ObservableCollection<TBCFiles>();
		#endregion

		#region constructor
		public SelectItemsViewModel(ILogger logger) : base()
		{
			log = logger;
		}
		#endregion

		#region public properties

		public string impotFilePath { get; set; }

		public string WindowTitle { get; set; }

		public string ColumnHeaderName { get; set; }

		public string NoteContent { get; set; }

		public string OkButtonContent { get; set; }

		public string CancelButtonContent { get; set; }

		public bool CanSendImports
		{
			get
			{
				// Recomputed on every read; true as soon as one row is checked.
				return TBCFilesItemSource.Any((file) => file.IsSelected);
			}
		}
		/// <summary>
		/// Read only by Initialize, so it must be filled before that runs.
		/// </summary>
		internal List<ImportFiles> allFiles { get; set; } = new List<ImportFiles>();

		public ObservableCollection<TBCFiles> TBCFilesItemSource
		{
			get { return tbcFilesItemSource; }
			set { SetValue(ref tbcFilesItemSource, value); }
		}

		#endregion

		#region Command Handlers
		/// <summary>
		/// On select of TBC files, add that files to import to Job
		/// </summary>
		[CommandHandler]
		public void OnAddFiles()
		{
			try
			{
				// Closing goes through the application dispatcher so it runs on the UI thread. The
				// list holds the paths in grid order.
				System.Windows.Application.Current.Dispatcher.Invoke(() =>
				{
					this.Window.Close(TBCFilesItemSource
						.Where((file) => file.IsSelected)
						.Select((file) => file.Path).ToList());
				});
			}
			catch (Exception ex)
			{
				log.Error("Problem in adding TBC files", ex);
			}
		}

		/// <summary>
		/// On selecting all files, select the check box of all the listed files
		/// </summary>
		/// <param name="isSelectAll">checked status</param>
		[CommandHandler]
		public void SelectAllFiles(object isSelectAll)
		{
			try
			{
				// The parameter must be a boolean. Anything else throws on the first row, nothing
				// changes and the error is logged.
				TBCFilesItemSource.ForEach(file => file.IsSelected = (bool)isSelectAll);
			}
			catch (Exception ex)
			{
				log.Error("Problem in selecting all TBC files", ex);
			}
		}
		/// <summary>
		/// On multiple selecting all files check box, make the whole checkbox as toggle.
		/// </summary>
		/// <param name="param">selected items</param>
		[CommandHandler]
		public void MultiSelectCommand(object param)
		{
			try
			{
				var jobs = param as ObservableCollection<object>;
				// With several rows selected, all take the first row's state; for example, checked
				// then unchecked both become checked. A single row is toggled. An empty selection
				// throws on First and is only logged.
				var prevSelect = (jobs.First() as TBCFiles).IsSelected;
				if (jobs.Count > 1)
				{
					jobs.ForEach(item => (item as TBCFiles).IsSelected = prevSelect);
				}
				else
				{
					(jobs.First() as TBCFiles).IsSelected = !(prevSelect);
				}
			}
			catch (Exception ex)
			{
				log.Error("Problem in multi selecting TBC files", ex);
			}
		}
		/// <summary>
		/// Fill the data grid with import files.
		/// </summary>
		protected override void Initialize()
		{
			try
			{
				if (allFiles.Count > 0)
				{
					allFiles.ForEach((ImportFiles fileItem) =>
					{
						var tbcFile = new TBCFiles
						{
							Name = Path.GetFileName(fileItem.FilePath),
							Path = fileItem.FilePath,
							IsSelected = fileItem.IsSelected
						};
						// Subscribing each row is what keeps CanSendImports current after later
						// checkbox changes.
						tbcFile.PropertyChanged += ItemPropertyChanged;
						TBCFilesItemSource.Add(tbcFile);
					});
					RaisePropertyChanged("CanSendImports");
				}
			}
			catch (Exception ex)
			{
				log.Error("Problem in select files to TBC Initialize", ex);
			}
		}


		public void ItemPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			RaisePropertyChanged("CanSendImports");
		}

		#endregion

	}
} 
