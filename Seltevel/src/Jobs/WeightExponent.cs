namespace Seltevel.Jobs
{
    /// <summary>
    /// The exponent of the distance weighting of a neighbourhood adjustment, as JobXML writes it.
    /// </summary>
    public enum WeightExponent
    {
        /// <summary>
        /// XmlEnum sets the text XmlSerializer writes and reads, so e1_5 is written as 1.5 and read
        /// back from 1.5.
        /// </summary>
        [System.Xml.Serialization.XmlEnum("0.5")]
        e0_5,
        [System.Xml.Serialization.XmlEnum("1.0")]
        e1_0,
        [System.Xml.Serialization.XmlEnum("1.5")]
        e1_5,
        [System.Xml.Serialization.XmlEnum("2.0")]
        e2_0
    }
}
