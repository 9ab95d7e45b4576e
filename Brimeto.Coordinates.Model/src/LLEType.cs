namespace Brimeto.Coordinates.Model
{
	/// <summary>
	/// Reference global reference ellipsoid; Local - local reference ellipsoid
	/// </summary>
	public enum LLEType
	{
		/// <summary>
		/// Explicit values fix each member's number, so reordering members cannot change them.
		/// </summary>
		ReferenceGlobal = 0,
		Local = 1
	}
}
