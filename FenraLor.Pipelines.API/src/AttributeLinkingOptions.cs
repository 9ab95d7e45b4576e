/*
 * Data holder for the attribute linking group of Options: a feature code library name and
 * attribute names tied to joints and welds.
 */
namespace FenraLor.Pipelines.API
{
    public class AttributeLinkingOptions
    {
        public string FeatureCodeLibraryName { get; set; }

        public string AttributeLinkedToJointAhead { get; set; }

        public string AttributeLinkedToJointBehind { get; set; }

        public string[] AttributesLinkedToJointID { get; set; }

        public string[] AttributesLinkedToWeldID { get; set; }
    }
}
