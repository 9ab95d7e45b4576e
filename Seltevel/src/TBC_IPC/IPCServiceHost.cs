/*
 * Owns the WCF ServiceHost that publishes a given service instance on a named-pipe endpoint at the
 * supplied base address. It also announces that endpoint online or offline through WCF Discovery.
 * StartService must run before Announce, because Announce reads the host's first endpoint.
 * StopService closes the host and clears it, so a later StartService builds a new one. State
 * reports Closed when no host exists, and open failures are logged as warnings instead of thrown.
 */
using Seltevel.Common;
using SeltevelInterfaces;
using System;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Discovery;

namespace Seltevel.TBC_IPC
{
    public class IPCServiceHost : IIPCServiceHost, IDisposable
    {
        private readonly ILogger logger;
        private ServiceHost host = null;
        private Uri baseAddress = null;

        public IPCServiceHost(ILogger logger)
        {
            this.logger = logger;
        }

        public void StartService(ISeltevelService bbServiceSingleton, System.Uri baseAddress)
        {
            // Returns early only when the existing host is Opened; in any other state a new host
            // replaces it.
            if (host != null)
            {
                if (host.State == CommunicationState.Opened)
                {
                    // already running no need to start.
                    return;
                }
            }

            try
            {
                this.baseAddress = baseAddress;

                // Passing an instance instead of a type makes WCF route every call to that one
                // object.
                host = new ServiceHost(bbServiceSingleton, this.baseAddress);

                var netNamedPipes = new NetNamedPipeBinding();
                // MaxValue keeps an idle client session from being dropped for inactivity.
                netNamedPipes.ReceiveTimeout = TimeSpan.MaxValue;

                // Create IPC service and add an endpoint obj
                host.AddServiceEndpoint(typeof(ISeltevelService), netNamedPipes, this.baseAddress);

                foreach ( var endPoint in host.Description.Endpoints)
                {
                    logger.Info($"IPCService starting... Listening at {endPoint.ListenUri.AbsoluteUri}");
                }

                // Handlers are attached before Open so that the Opening and Opened transitions are
                // logged.
                host.Opening += new EventHandler(host_Opening);
                host.Opened += new EventHandler(host_Opened);
                host.Closing += new EventHandler(host_Closing);
                host.Closed += new EventHandler(host_Closed);
                // Limits how long a later Close waits for open sessions to finish.
                host.CloseTimeout = TimeSpan.FromSeconds(1);
                host.Open();
            }
            catch(Exception e)
            {
                // Callers get no exception from a failed start; they can check State afterwards.
                logger.Warn(e.Message);
            }
        }

        public void Announce(bool goneOnline)
        {
            try
            {
                //Create announcement endpoint
                using (var discoveryClient = new AnnouncementClient(new AnnouncementEndpoint(new NetNamedPipeBinding(), new EndpointAddress("net.pipe://localhost/Seltevel/announcement"))))
                {
                    // create endpointDiscoveryMetaData from the IPCService endpoint
                    EndpointDiscoveryMetadata serviceDiscoveryMetaData = EndpointDiscoveryMetadata.FromServiceEndpoint(host.Description.Endpoints.First());
                    logger.Info($"IPCService Announcing { (goneOnline ? "online" : "offline") }");

                    // Announce online
                    if (goneOnline)
                    {
                        discoveryClient.AnnounceOnline(serviceDiscoveryMetaData);
                    }
                    else
                    {
                        discoveryClient.AnnounceOffline(serviceDiscoveryMetaData);
                    }
                }
            }
            catch (ProtocolException)
            {
                // ProtocolException gets its own message, separate from other announcement
                // failures.
                logger.Warn("IPCService can't able to communicate with remote application");
            }
            catch (Exception e)
            {
                logger.Warn($"IPCService No joy announcing availability of IPC service", e);
            }
        }

        public CommunicationState State
        {
            get 
            {
                // Without a host, Closed is reported so callers need no null check.
                if (host is null)
                    return CommunicationState.Closed;

                return host.State;
            }
        }

        public void StopService()
        {
            try
            {
                logger.Info("IPCService stopping...");
                // Any exception from Close, including a null host when no service was started, is
                // ignored; host is cleared either way so StartService will build a new one.
                host.Close();
            }
            catch (Exception) { }

            host = null;
        }

        private void host_Opening(object sender, EventArgs e)
        {
            logger.Info("IPCService opening ... Stand by");
        }

        private void host_Closed(object sender, EventArgs e)
        {
            logger.Info("IPCService closed");
        }

        private void host_Closing(object sender, EventArgs e)
        {
            logger.Info("IPCService closing ... stand by");
        }

        private void host_Opened(object sender, EventArgs e)
        {
            logger.Info("IPCService opened.");
            logger.Debug("IPCService endpoint: " + baseAddress);
            logger.Debug("IPCService Waiting for clients...");
        }

        #region IDisposable Support

        private bool disposedValue;

        /// <summary>
        /// Closes the host only on an explicit Dispose call; disposedValue turns repeated calls
        /// into no-ops. Unlike StopService, this leaves the host field set.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    if(host != null)
                    {
                        host.Close();
                    }
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }
        #endregion
    }
}
