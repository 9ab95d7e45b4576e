/*
 * Data shape for one attribute, filled by Json.NET from the attribute endpoints' responses, which
 * match JSON fields to these property names case-insensitively.
 */
using System;

namespace Seltevel.ConnectAPI
{
    public class ConnectAttribute
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string ObjectType { get; set; }
        public string ProjectId { get; set; }
        public string DataType { get; set; }
        public DateTime CreatedOn { get; set; }
        public DateTime ModifiedOn { get; set; }
        public bool IsRequired { get; set; }
        public int Sequence { get; set; }
        public string Value { get; set; }
        public string ObjectId { get; set; }
    }
}
