namespace Brimeto.Coordinates.Model
{
	public enum ZoneDenmarkSystem
	{
		Unknown = 0,
		Jutland = 1,
		Zeeland = 2,
		Bornholm = 3
	}
}
