/*
 * Two variants; Normalized is zero, so it is the default value.
 */
namespace Brimeto.Coordinates.Model
{
    public enum NEHType
    {
        Normalized = 0,
        Orientated = 1
    }
}
