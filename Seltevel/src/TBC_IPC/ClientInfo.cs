/*
 * Record of one registered IPC client: its generated id, given name and captured WCF call context.
 */
using System;
using System.ServiceModel;

namespace Seltevel.TBC_IPC
{
    public class ClientInfo
    {
        public Guid ClientId { get; set; }
        public string ClientName { get; set; }
        public OperationContext ClientContext { get; set; }
    }
}
