/*
 * Holds one candidate import path and whether its row starts out checked.
 */
namespace Seltevel.Jobs
{
    public class ImportFiles
	{
		public string FilePath { get; set; }
		public bool IsSelected { get; set; }
	}
}
