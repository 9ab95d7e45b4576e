/*
 * A WCF service through which external clients register, send metadata and pull files, while the
 * hosting application answers through internal events. Registration stores a ClientInfo under a
 * new Guid. GetCallback later uses the stored operation context to reach that client's callback
 * channel. For data queries, the service raises OnRequestIncomingData with an empty args object,
 * and a subscriber fills it in; with no subscriber, the queries report no files. The clients
 * dictionary is the only per-client state, and it lives as long as the single service object.
 */
using Seltevel.Common;
using SeltevelInterfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;

namespace Seltevel.TBC_IPC
{
    /// <summary>
    /// Single mode means one service object serves every client, so the clients dictionary and the
    /// event subscriptions are shared across all sessions; WCF needs this mode when the host is
    /// built from an instance, as IPCServiceHost.StartService does.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class IPCService : ISeltevelService
    {
        public IPCService(ILogger logger, IApplicationState applicationState)
        {
            log = logger;
            this.applicationState = applicationState;
            clients = new Dictionary<Guid, ClientInfo>();
        }

        /// <summary>
        /// Keyed by the Guid handed out in RegisterClient; entries leave only through
        /// DisconnectClient.
        /// </summary>
        private readonly Dictionary<Guid, ClientInfo> clients;
        private readonly ILogger log;
        private readonly IApplicationState applicationState;

        // Seltevel internal events

        internal delegate void SeltevelConnectionHandler(SeltevelClientConnectionArgs e);
        internal delegate void IncomingDataHandler(IncomingEventArgs e);
        internal delegate void MetadataHandler(Guid? clientId, SelteVelMetaData metadata);
        internal delegate void SeltevelDisconnectHandler(Guid clientId);

        internal event SeltevelConnectionHandler OnClientConnect;
        internal event MetadataHandler OnMetadataReceived;
        internal event IncomingDataHandler OnRequestIncomingData;
        internal event SeltevelDisconnectHandler OnClientDisconnect;

        internal class SeltevelClientConnectionArgs : EventArgs
        {
            public ClientInfo ClientInfo { get; }

            public SeltevelClientConnectionArgs(ClientInfo clientInfo)
            {
                this.ClientInfo = clientInfo;
            }
        }

        internal class IncomingEventArgs : EventArgs
        {
            public SelteVelFile[] Files { get; set; }

            /// <summary>
            /// True only when a subscriber has set Files to a non-null, non-empty array.
            /// </summary>
            public bool HasFiles
            {
                get
                {
                    var files = this.Files;
                    if (files == null)
                    {
                        return false;
                    }

                    return files.Any();
                }
            }
        }

        /// <summary>
        /// Register a client to communicate with this IPC service
        /// raise an OnClientConnect event to let TBC know a new client has been attached
        /// </summary>
        /// <returns>A unique identifier for this client session</returns>
        public Guid RegisterClient(string name)
        {
            log.Info("Registering IPC client, '" + name + "'");

            Guid clientId = Guid.NewGuid();

            // OperationContext.Current is set only while a service operation runs, so it is
            // captured during this registration call; GetCallback reads it later to open the
            // client's callback channel.
            var clientInfo = new ClientInfo()
            {
                ClientName = name,
                ClientId = clientId,
                ClientContext = OperationContext.Current
            };

            // The entry is stored before the event is raised, so a handler can already call
            // GetCallback with the new id.
            clients.Add(clientId, clientInfo);

            // Raise event to notify application client has connected
            OnClientConnect?.Invoke(new SeltevelClientConnectionArgs(clientInfo));
            return clientId;
        }


        /// <summary>
        /// Calls onClientDisconnect to notify system that client has disconnected
        /// Unbind reference in clients to client channel
        /// </summary>
        public void DisconnectClient(Guid clientId)
        {
            // Unknown or already-removed ids are ignored and raise no event, so a repeated
            // disconnect notifies subscribers only once.
            if (clients.ContainsKey(clientId))
            {
                clients.Remove(clientId);
                OnClientDisconnect?.Invoke(clientId);
            }
        }

        /// <summary>
        /// Metadata including data and basedir
        /// </summary>
        public bool SetMetadata(SelteVelMetaData metadata)
        {
            // A null client id tells OnMetadataReceived handlers the metadata is not tied to a
            // registered client; both setters return true whether or not anyone handled it.
            OnMetadataReceived?.Invoke(null,metadata);
            return true;
        }

        public bool SetMetadataFromClient(Guid clientId, SelteVelMetaData metadata)
        {
            OnMetadataReceived?.Invoke(clientId,metadata);
            return true;
        }

        public bool HasIncomingData()
        {
            // The args object goes out empty and a subscriber answers by setting Files; with no
            // subscriber this returns false.
            var args = new IncomingEventArgs();
            OnRequestIncomingData?.Invoke(args);
            return args.HasFiles;
        }

        public SelteVelFile[] GetIncomingFiles()
        {
            IncomingEventArgs args = new IncomingEventArgs();
            OnRequestIncomingData?.Invoke(args);
            var files = args?.Files;
            // An empty array replaces null when no subscriber set Files, so callers can iterate
            // without a null check.
            return files ?? Array.Empty<SelteVelFile>();
        }

        internal ISeltevelCallback GetCallback(Guid clientId)
        {
            // Returns null for unknown ids, and for clients registered outside a WCF call, where
            // no context was captured.
            if(clients.ContainsKey(clientId))
            {
                return clients[clientId].ClientContext?.GetCallbackChannel<ISeltevelCallback>();
            }
            return null;
        }

        public bool IsConnected()
        {
            // Connection is judged by whether the application holds a non-empty auth token, not by
            // whether any client is registered.
            return !string.IsNullOrEmpty(this.applicationState.TIDAuthToken);
        }

        public SelteVelFile[] SetTokens(TokenInfo tokenInfo)
        {
            // The token argument is not read; this only returns the current incoming files.
            return this.GetIncomingFiles();
        }

        public SelteVelFile[] GetTokens(TokenInfo tokenInfo)
        {
            // Both token fields receive the same auth token, written into the passed object before
            // the incoming files are fetched.
            tokenInfo.ConnectAccessToken = this.applicationState.TIDAuthToken;
            tokenInfo.TidToken = this.applicationState.TIDAuthToken;

            return this.GetIncomingFiles();
        }
    }
}
