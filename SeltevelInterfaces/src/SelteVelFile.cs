/*
 * Describes one file reference that travels through the service contract, as in the arrays
 * returned by GetIncomingFiles and the token calls, and is marked for both data-contract and
 * binary serialization.
 */
using System;
using System.Runtime.Serialization;

namespace SeltevelInterfaces
{
    [Serializable]
    [DataContract]
    public class SelteVelFile
    {
        /// <summary>
        /// No parameterless constructor is declared, so code that creates an instance must supply
        /// all four values.
        /// </summary>
        public SelteVelFile(string path,string name, Guid projectId,bool delete)
        {
            
            DataPath = path;
            SelectionName = name;
            CanDelete = delete;
            ProjectId = projectId;
        }
        [DataMember]
        public Guid ProjectId { get; set; }

        [DataMember]
        public string DataPath { get; set; }

        [DataMember]
        public string SelectionName { get; set; }

        [DataMember]
        public bool CanDelete { get; set; }

        }
    }
