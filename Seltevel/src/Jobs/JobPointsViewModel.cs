/*
 * Shows the Point elements of a JobXML Reductions element as two lists: points with IsGridCoord
 * set, and the remaining latitude/longitude points. Users can also import more points from .jxl or
 * .job files, or clear the list. The lists are not cached. JobPoints builds a JXLPoint for every
 * Point each time it is read, formatting values through the inherited formatters, which are passed
 * to SetFormatters again when ReductionsElement is assigned or the display settings change.
 * AddPoints loads a .jxl directly, or upgrades and exports a .job to XML first, then copies its
 * Points into ReductionsElement. After any change, RaisePointsChanged makes bindings re-read the
 * header and both lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Seltevel.Common;
using Seltevel.ConnectAPI;
using Seltevel.OtherAPIs;
using Fusion;
using Seltevel.Common.JobService;
using AutoUpdaterDotNET;
using Seltevel.Utils;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Windows;
using System.IO;
using System.Threading.Tasks;
using Microsoft.Win32;

namespace Seltevel.Jobs
{
	public class JobPointsViewModel : JobBaseViewModel
	{

		private XElement reductionsElement;
		/// <summary>
		/// Full path of the last chosen file, passed to the file picker as its starting location on
		/// the next import.
		/// </summary>
		private string lastFolder;
		public string Label { get; set; } = "Job points";

		[System.Obsolete("For XAML designer")]
		public JobPointsViewModel():base()
		{
		}

		public JobPointsViewModel(IApplicationState applicationState, IAttributesClient attributesClient, ILocalJobConverterClient jobConverterClient, IRemoteJobConverterClient remoteJobConverterClient, ILogger logger, IFileSynchronizer fileSync, ITodoSync todoSync, IJobServiceClient jobServiceClient, ICoordinatesApiClient coordinatesApiClient)
			: base(applicationState, attributesClient, jobConverterClient, remoteJobConverterClient, logger, fileSync, todoSync, jobServiceClient, coordinatesApiClient)
		{
		}

		public bool IsReadOnly { get; set; }

		public bool IsNorthEastCoordinateOrder
		{
			get
			{
				// A missing settings element or CoordinateOrder child yields null, so the result
				// is false and easting comes first.
				var coordinateOrder = DisplaySettingsElement?.XPathSelectElement("CoordinateOrder")?.Value;
				return coordinateOrder == "North-East-Elevation";
			}
		}

		public XElement ReductionsElement
		{
			get => reductionsElement;
			set
			{
				if(SetValue(ref reductionsElement, value))
				{
					if (DisplaySettingsElement != null)
					{
						// Removing before adding keeps a single subscription when
						// ReductionsElement is assigned repeatedly while the same settings element
						// is in place, so one settings edit doesn't refresh twice.
						DisplaySettingsElement.Changed -= DisplaySettingsElement_Changed;
						DisplaySettingsElement.Changed += DisplaySettingsElement_Changed;
						SetFormatters(DisplaySettingsElement);
					}
					RaisePointsChanged();
				}
			}
		}

		/// <summary>
		/// Any edit inside the display settings element passes it to SetFormatters again and
		/// re-renders the header and both lists.
		/// </summary>
		private void DisplaySettingsElement_Changed(object sender, System.Xml.Linq.XObjectChangeEventArgs e)
		{
			SetFormatters(DisplaySettingsElement);
			RaisePointsChanged();
		}

		public XElement DisplaySettingsElement { get; set; }

		public IEnumerable<JXLPoint> JobGridPoints
		{
			get
			{
				// Deferred query: the two Any calls and the view each enumerate it again,
				// rebuilding every JXLPoint. All points share the same IsNorthEastCoordOrder, so
				// the labels follow the display setting; with no grid points Any is false and the
				// columns read Easting, then Northing.
				var jobPoints = JobPoints.Where(pp=> pp.IsGridCoord);
				GridCoordFirstLabel = jobPoints.Any(pp => pp.IsNorthEastCoordOrder) ? "Northing" : "Easting";
				GridCoordSecondLabel = jobPoints.Any(pp => pp.IsNorthEastCoordOrder) ? "Easting" : "Northing";
				// The labels change as a side effect of reading this list, so their notification
				// is raised here.
				RaisePropertyChanged(nameof(GridCoordFirstLabel), nameof(GridCoordSecondLabel));
				return jobPoints;
			}
		}

		public IEnumerable<JXLPoint> JobLLHPoints
		{
			get
			{
				return JobPoints.Where(pp => pp.IsGridCoord == false);
			}
		}

		public string GridCoordFirstLabel { get; set; }
		public string GridCoordSecondLabel { get; set; }

		public string PointListHeader
		{
			get
			{
				// Counts Point children directly without building JXLPoints: 0 gives "Job points
				// (0 points)", 1 gives "(1 point)", 5 gives "(5 points)".
				int count = ReductionsElement?.XPathSelectElements("Point")?.Count() ?? 0;
				var suffix = count == 0 || count > 1 ? "s" : string.Empty;
				return $"{Label} ({count} point{suffix})";
			}
		}

		[CommandHandler(MeasurePerformance =false)]
		public async Task AddPoints(object parameter)
		{
			string filepath = null;
			try
			{
				// Only the first selected file is used; an empty selection gives null, which skips
				// the import below.
				filepath = Enumerable.FirstOrDefault(Host.UI.ShowOpenFilePickerDialog("Choose Jxl or job File", lastFolder, null, false, new FileType("Job XML", "jxl"), new FileType("Job", "job")));
			}
			catch (Exception ex)
			{
				logger.Error("Failed to open file picker dialog", ex);
				// A picker failure is logged and reported on the UI thread; filepath stays null,
				// so nothing is imported and the "No points" dialog follows as well.
				Application.Current.Dispatcher.Invoke(() => 
				{
					var result = Host.UI.ShowMessageDialog("There was an unexpected problem with the File Open dialog. Please try again.", "File Open Dialog Error", "Geometry.Alert", null, null, null);
				});
			}

			int pointCount = 0;
			using (Fusion.App.Busy())
			{
				try
				{
					if (!string.IsNullOrEmpty(filepath))
					{
						XDocument xDoc = null;
						// The extension is compared lower-cased without its dot, so "Survey.JXL"
						// counts as jxl; any other extension leaves xDoc null.
						if (System.IO.Path.GetExtension(filepath).TrimStart('.').ToLowerInvariant() == "jxl")
						{
							xDoc = XDocumentHelper.LoadUsingStream(filepath);
						}
						else if (System.IO.Path.GetExtension(filepath).TrimStart('.').ToLowerInvariant() == "job")
						{
							// A .job is first upgraded if its format is old, then exported to
							// JobXML; a differing path means a temporary upgraded copy was made,
							// and it is deleted once exported.
							var jobPath = await UpgradeJobIfNeeded(filepath);
							xDoc = await ExportJob(jobPath);

							if (!jobPath.Equals(filepath, StringComparison.InvariantCultureIgnoreCase))
							{
								File.Delete(jobPath);
							}
						}
						if (xDoc != null)
						{
							// Only Points under JOBFile/Reductions are taken, and they are
							// appended, so existing points stay and repeated names are kept.
							var pointElements = xDoc.XPathSelectElements("JOBFile/Reductions/Point");
							if (pointElements.Any())
							{
								ReductionsElement.Add(pointElements);
							}
							pointCount = pointElements.Count();
						}
						lastFolder = System.IO.Path.GetFullPath(filepath);
						RaisePointsChanged();
					}
				}
				catch (Exception ex)
				{
					logger.Error("Problem adding points", ex);
				}
			}
			// Runs after the busy scope closes; also reached when the import threw or the file had
			// no Points.
			if (pointCount == 0)
				Host.UI.ShowMessageDialog("No points found to import", "No points", null, null, null, null);
		}

		[CommandHandler]
		public void ClearPoints(object parameter)
		{
			// Removes every child node, not only Point elements; does nothing when no reductions
			// are loaded.
			ReductionsElement?.RemoveNodes();
			RaisePointsChanged();
		}

		/// <summary>
		/// Every enumeration creates fresh JXLPoints; a missing element passes null into its
		/// formatting call.
		/// </summary>
		private IEnumerable<JXLPoint> JobPoints
		{
			get
			{
				var pointElements = new List<XElement>();
				if (ReductionsElement != null)
				{
					pointElements.AddRange(ReductionsElement.XPathSelectElements("Point"));
				}
				return pointElements.Select(pp => new JXLPoint
				{
					Name = pp.Element("Name")?.Value,
					Code = pp.Element("Code")?.Value,
					Classification = pp.Element("Classification")?.Value,
					SurveyMethod = pp.Element("SurveyMethod")?.Value,
					IsNorthEastCoordOrder = IsNorthEastCoordinateOrder,
					North = formatters.GetFormattedCoordinate(pp.Element("Grid")?.Element("North")?.Value),
					East = formatters.GetFormattedCoordinate(pp.Element("Grid")?.Element("East")?.Value),
					Elevation = formatters.GetFormattedHeight(pp.Element("Grid")?.Element("Elevation")?.Value),
					WGS84Latitude = formatters.GetFormattedLatitude(pp.Element("WGS84")?.Element("Latitude")?.Value),
					WGS84Longitude = formatters.GetFormattedLongitude(pp.Element("WGS84")?.Element("Longitude")?.Value),
					WGS84Height = formatters.GetFormattedHeight(pp.Element("WGS84")?.Element("Height")?.Value),
					LocalLatitude = formatters.GetFormattedLatitude(pp.Element("Local")?.Element("Latitude")?.Value),
					LocalLongitude = formatters.GetFormattedLongitude(pp.Element("Local")?.Element("Longitude")?.Value),
					LocalHeight = formatters.GetFormattedHeight(pp.Element("Local")?.Element("Height")?.Value)
				});
			}
		}

		private void RaisePointsChanged()
		{
			RaisePropertyChanged(nameof(PointListHeader), nameof(JobGridPoints), nameof(JobLLHPoints));
		}

		/// <summary>
		/// Upgrades GSJob files older than version 400 into a GUID-named copy in the app data
		/// folder via the remote converter: version 350 is upgraded, while 400 or another format is
		/// left alone. If GetInfo fails, the upload returns no id or no copy appears, the original
		/// path is returned, which is why AddPoints compares paths before deleting.
		/// </summary>
		private async Task<string> UpgradeJobIfNeeded(string path)
		{
			if (localJobConverterClient.GetInfo(path, out string format, out short version))
			{
				if (format.Equals("GSJob", StringComparison.InvariantCultureIgnoreCase) && version < 400)
				{
					var fileId = await remoteJobConverterClient.UploadFileAsync(path);
					if (fileId != null)
					{
						var upgradePath = System.IO.Path.Combine(applicationState.AppDataFolder, Guid.NewGuid().ToString() + Path.GetExtension(path));
						await remoteJobConverterClient.UpgradeJobAsync(fileId.Value, 400, upgradePath);
						if (File.Exists(upgradePath))
						{
							return upgradePath;
						}
					}
				}
			}
			return path;
		}
	}
}
