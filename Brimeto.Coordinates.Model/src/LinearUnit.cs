/*
 * Lists linear length units, each bound to an explicit numeric code rather than to its position in
 * the list.
 */
namespace Brimeto.Coordinates.Model
{
    public enum LinearUnit
    {
        /// <summary>
        /// Codes are unrelated to declaration order, so reordering these members leaves every
        /// stored value unchanged.
        /// </summary>
        Millimetre = 1025,
        Centimetre = 1033,
        Metre = 9001,
        Kilometre = 9036,
        BritishChain = 9042,
        BritishFoot = 9041,
        BritishLink = 9043,
        BritishYard = 9040,
        InternationalChain = 9097,
        InternationalFoot = 9002,
        InternationalLink = 9098,
        InternationalYard = 9096,
        StatuteMile = 9093,
        NauticalMile = 9030,
        USSurveyChain = 9033,
        USSurveyFoot = 9003,
        USSurveyLink = 9034,
        USSurveyMile = 9035,
        GermanLegalMetre = 9031,
    }
}
