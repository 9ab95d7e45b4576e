namespace Brimeto.Coordinates.Model
{
    /// <summary>
    /// Projection shares Local's value, so ToString may give either name, while FirstName gives
    /// Local.
    /// </summary>
    public enum LLHType
    {
        ReferenceGlobal = 0,
        Local = 1,
        Itrf08 = 2,
        UncalibratedLocal = 3,

        // The name other versions of the model give this type
        Projection = Local
    }
}
