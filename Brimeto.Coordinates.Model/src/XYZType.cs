/*
 * Kinds of XYZ coordinate; ReferenceGlobal is zero and thus the default.
 */
namespace Brimeto.Coordinates.Model
{
    public enum XYZType
    {
        ReferenceGlobal = 0,
        Local = 1,
        Itrf08 = 2
    }
}
