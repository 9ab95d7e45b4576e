/*
 * Two plain records ordered by Ordinal with an optional UTC update time: Joint carries tally
 * fields and IdxData, JointMapping a field array.
 */
using System;

namespace FenraLor.Pipelines.API
{
    public class Joint
    {
        public int Ordinal { get; set; }
        public string[] TallyFields { get; set; }
        public string IdxData { get; set; }
        public DateTime? UpdateUTC { get; set; }
    }

    public class JointMapping
    {
        public int Ordinal { get; set; }
        public string[] Fields { get; set; }
        public DateTime? UpdateUTC { get; set; }
    }
}
