namespace Seltevel
{
    /// <summary>
    /// Combines a datum's latitude, longitude and (optional) height shift grids into one combined datum grid (.cdg) file.
    /// </summary>
    public interface ICombinedDataGridSerializer
    {
        /// <summary>
        /// htPath is the optional height grid. earthRadius and flattening define the ellipsoid.
        /// </summary>
        void Write(string cdgPath, string latPath, string lonPath, string htPath, double earthRadius, double flattening);
    }
}
