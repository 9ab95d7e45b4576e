using System;
using SeltevelInterfaces;

namespace Seltevel.TBC_IPC
{
    /// <summary>
    /// Hosts the WCF service that the TBC desktop program connects to, and announces it on the network.
    /// </summary>
    public interface IIPCServiceHost
    {
        /// <summary>
        /// StartService hosts the given service object at baseAddress; StopService ends that
        /// hosting.
        /// </summary>
        void StartService(ISeltevelService bbServiceSingleton, Uri baseAddress);

        void StopService();

        void Announce(bool goneOnline);
    }
}
