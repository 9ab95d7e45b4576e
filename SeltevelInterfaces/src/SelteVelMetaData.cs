/*
 * Defines the payload passed to SetMetadata and SetMetadataFromClient: coordinate and feature-code
 * settings, two file lists and a nested project description, all marked as data members so they
 * cross the service boundary.
 */
using System.Runtime.Serialization;

namespace SeltevelInterfaces
{
    [DataContract]
    public class SelteVelMetaData
    {
        [DataMember]
        public string CoordinateSystemAndUnits { get; set; }

        [DataMember]
        public string FeatureCodeLibrary { get; set; }

        /// <summary>
        /// Embedded and linked files are kept in separate arrays, and either one stays null when
        /// the sender leaves it unset.
        /// </summary>
        [DataMember]
        public SelteVelFile[] EmbeddedData { get; set; }

        [DataMember]
        public SelteVelFile[] LinkedData { get; set; }

        [DataMember]
        public ProjectDetails ProjectDetails { get; set; }
    }



    [DataContract]
    public class ProjectDetails
    {
        [DataMember]
        public System.Guid ProjectId { get; set; }

        [DataMember]
        public string ProjectName { get; set; }

        [DataMember]
        public string ProjectPath { get; set; }

        [DataMember]
        public string ProjectDescription { get; set; }

        [DataMember]
        public string CompanyName { get; set; }

        [DataMember]
        public string CompanyAddress { get; set; }

        [DataMember]
        public string OfficeContactName { get; set; }

    }
}
