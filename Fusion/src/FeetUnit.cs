namespace Fusion
{
    /// <summary>
    /// Represents the feet a length can be given in.
    /// </summary>
    public enum FeetUnit
    {
        InternationalFoot,
        /// <summary>
        /// Differs from the international foot by about two parts per million.
        /// </summary>
        USSurveyFoot
    }
}
