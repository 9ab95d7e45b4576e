namespace Brimeto.Coordinates.Model
{
    public enum NEEType
    {
        Normalized = 0,
        Orientated = 1
    }
}
