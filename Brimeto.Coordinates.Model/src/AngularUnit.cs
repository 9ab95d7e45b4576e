/*
 * Lists angular units, each tied to a fixed, non-sequential numeric code.
 */
namespace Brimeto.Coordinates.Model
{
    public enum AngularUnit
    {
        Degree = 9102,
        Grad = 9105,
        Radian = 9101
    }
}
