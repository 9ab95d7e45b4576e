namespace Brimeto.Coordinates.Model
{
	/// <summary>
	/// None and NoSystem share 0 with Unknown, and FirstName gives the first declared name.
	/// </summary>
	public enum ZoneDenmarkSystem
	{
		Unknown = 0,
		Jutland = 1,
		Zeeland = 2,
		Bornholm = 3,

		// The names other versions of the model give these systems
		None = Unknown,
		NoSystem = Unknown,
		Zealand = Zeeland,
		Dk45 = Bornholm
	}
}
