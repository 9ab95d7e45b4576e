using Seltevel.Common;
using Seltevel.ConnectAPI;
using Seltevel.OtherAPIs;
using System.Collections.Generic;

namespace Seltevel.ProjectSetup
{
	/// <summary>
	/// Base for project setup pages. Derived pages override SettingsItems, Label and
	/// DefaultSetting; otherwise SettingsItems is empty and Label and DefaultSetting are null.
	/// </summary>
	public class ProjectSetupBaseViewModel : ProjectBaseViewModel
	{
		/// <summary>
		/// Gets the list of setup data items.  This is used in the date synchronisation logic to work out which
		/// tags are used in each view.
		/// </summary>
		public virtual IEnumerable<SettingsData> SettingsItems { get; } = new List<SettingsData>();

		/// <summary>
		/// This constructor passes no services to the base class.
		/// </summary>
		public ProjectSetupBaseViewModel() { }

		public ProjectSetupBaseViewModel(IApplicationState applicationState, IAttributesClient attributesClient, ILogger logger, ITodoSync todoSync, IFileSynchronizer fileSync, ILocalJobConverterClient localJobConverterClient, IRemoteJobConverterClient remoteJobConverterClient, ICoordinatesApiClient coordinatesAPIClient)
			: base(applicationState, attributesClient, logger, todoSync, fileSync, localJobConverterClient, remoteJobConverterClient, coordinatesAPIClient)
		{
		}

		/// <summary>
		/// Gets the name of this page.
		/// </summary>
		public virtual string Label { get; }

		/// <summary>
		/// Setting a page selects when first shown; derived pages decide which one.
		/// </summary>
		public virtual SettingsData DefaultSetting { get; }

		protected delegate void Seltevel_ProjectSave(bool started);
	}
}
