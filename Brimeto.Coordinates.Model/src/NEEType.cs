namespace Brimeto.Coordinates.Model
{
    /// <summary>
    /// Projection shares Normalized's value, so use FirstName for a stable name.
    /// </summary>
    public enum NEEType
    {
        Normalized = 0,
        Orientated = 1,

        // The name other versions of the model give this type
        Projection = Normalized
    }
}
