namespace Seltevel.CoordinateSystemUI
{
    /// <summary>
    /// The vertical adjustments the coordinate system picker offers (CoordinateSystemLabels.VerticalAdjustmentTypes).
    /// </summary>
    public enum VerticalAdjustmentType
    {
        NoAdjustment,
        /// <summary>
        /// Alias with value zero, so None and NoAdjustment compare equal.
        /// </summary>
        None = NoAdjustment,
        ConstantAdjustment,
        InclinedPlane,
        GeoidModel,
        GeoidConstant,
        GeoidInclinedPlane,
    }
}
