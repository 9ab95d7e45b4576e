/*
 * One row of the file selection grid. Only IsSelected goes through SetValue, so it is the property
 * here that notifies listeners when it changes.
 */
using Fusion;

namespace Seltevel.Jobs
{
    public class TBCFiles : BindingSource
	{
		bool isSelected;
		public string Path { get; set; }
		public string Name { get; set; }
		public bool IsSelected
		{
			get { return isSelected; }
			set { SetValue(ref isSelected, value); }
		}
	}
} 
