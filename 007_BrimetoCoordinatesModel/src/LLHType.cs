namespace Brimeto.Coordinates.Model
{
    public enum LLHType
    {
        ReferenceGlobal = 0,
        Local = 1,
        Itrf08 = 2,
        UncalibratedLocal = 3
    }
}
