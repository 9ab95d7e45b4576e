namespace FenraLor.Pipelines.API
{
    public class MappingOptions
    {
        public bool? WarnIfJointMissing { get; set; }

        public bool? DefaultNextJointID { get; set; }

        public MappingIDGeneration? IDGeneration { get; set; }

        public MappingDisplayOrder? DisplayOrder { get; set; }

        public string[] CustomWeldFields { get; set; }

        public string[] CustomBendFields { get; set; }

		public string[] StandardColumnHeaders
		{
			// A fresh array is built on every read, so callers can alter their copy without
			// affecting later reads.
			get
			{
                // see ColumnHeadersWithoutHold and other places that index these without hardcode.
                // if you change it here, make sure to chnage there too ...
				return new string[] { "ID", "JointBehind()", "JointAhead()", "Note", "Method", "Settings", "TimeStamp", "Position" };
			}
		}
	}
}
