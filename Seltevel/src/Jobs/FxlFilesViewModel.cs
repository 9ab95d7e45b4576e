/*
 * Keeps track of the single FXL file chosen in a job view. The designer constructor fills in
 * placeholder data, and the runtime constructor passes its services to JobBaseViewModel unchanged.
 * OnSelectingFxl receives the clicked file, unlinks the previous choice and keeps the new file
 * only if it is linked. It then raises change notifications so bound controls refresh.
 */
using Seltevel.Attachments;
using Seltevel.Common;
using Seltevel.ConnectAPI;
using Seltevel.Jobs;
using Seltevel.OtherAPIs;
using Fusion;
using System;
using System.Collections.Generic;

namespace Seltevel.Jobs
{
	class FxlFilesViewModel : JobBaseViewModel
	{
		[Obsolete("For XAML designer")]
		public FxlFilesViewModel()
		{
			// Sample selection and list for the designer only; none of it comes from a project.
			FxlSelection.SelectedFxlFile = new ConnectFilesUI { DisplayName = "FeatureLibrary.fxl" };
			FxlSelection.FxlFiles = new List<ConnectFilesUI>()
			{
				new ConnectFilesUI{DisplayName = "fxlfile1.fxl"},
				new ConnectFilesUI{DisplayName = "fxlfile2.fxl"},
				new ConnectFilesUI{DisplayName = "fxlfile3.fxl"},
				new ConnectFilesUI{DisplayName = "fxlfile4.fxl"},
				new ConnectFilesUI{DisplayName = "fxlfile5.fxl"},
				new ConnectFilesUI{DisplayName = "fxlfile6.fxl"}
			};
		}
		public FxlFilesViewModel(IApplicationState applicationState, IAttributesClient attributesClient, ILocalJobConverterClient jobConverterClient, IRemoteJobConverterClient remoteJobConverterClient, ILogger logger, IFileSynchronizer fileSync, ITodoSync todoSync, Common.JobService.IJobServiceClient jobServiceClient, ICoordinatesApiClient coordinatesApiClient) :
			base(applicationState, attributesClient, jobConverterClient, remoteJobConverterClient, logger, fileSync, todoSync, jobServiceClient, coordinatesApiClient)
		{
		}

		public new FxlParam FxlSelection { get; set; } = new FxlParam();

		/// <summary>
		/// OnSelectingFxl
		/// </summary>
		[CommandHandler]
		public void OnSelectingFxl(object parameter)
		{
			if (parameter is ConnectFilesUI JobXferFile)
			{
				if (FxlSelection.SelectedFxlFile != null)
				{
					FxlSelection.SelectedFxlFile.IsLinked = false;
				}

				// When the clicked item is the same object as the current selection, its IsLinked
				// was just set false above, so clicking it again clears the selection to null.
				FxlSelection.SelectedFxlFile = JobXferFile.IsLinked ? JobXferFile : null;

				RaisePropertyChanged("SelectedFxlFile");
				RaisePropertyChanged("FxlFiles");
				RaisePropertyChanged("DisplayName");
			}
		}

	}
}
