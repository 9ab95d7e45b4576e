using Fusion;

namespace Seltevel.CoordinateSystemUI
{
    public static class Constants
    {
        /// <summary>
        /// The lowest and highest project heights the screens accept.
        /// </summary>
        public static readonly Length MinProjHeight = Length.From(-1000, LengthUnit.Metre);

        /// <summary>
        /// These bounds are used to check the local site height in the coordinate system view
        /// model.
        /// </summary>
        public static readonly Length MaxProjHeight = Length.From(10000, LengthUnit.Metre);
    }
}
