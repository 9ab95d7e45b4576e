using System;
using System.ServiceModel;

namespace SeltevelInterfaces
{
    /// <summary>
    /// The main Seltevel service contract
    /// </summary>
    /// <remarks>https://docs.microsoft.com/en-us/dotnet/framework/wcf/feature-details/how-to-create-a-duplex-contract </remarks>
    [ServiceContract(Name = "SeltevelService",
        CallbackContract = typeof(ISeltevelCallback),
        SessionMode = SessionMode.Required)]
    public interface ISeltevelService
    {
        /// <summary>
        /// The main method for specific clients to register
        /// </summary>
        /// <param name="name">A name to id the client application</param>
        /// <returns>A unique ID which should be used in future calls to identify the registered client</returns>
        [OperationContract]
        Guid RegisterClient(string name);

        /// <summary>
        /// Send data to be processed by a Seltevel client
        /// </summary>
        /// <param name="metadata">the metadata</param>
        /// <returns>True if one or more clients were set the metadata</returns>
        [OperationContract]
        bool SetMetadata(SelteVelMetaData metadata);

        /// <summary>
        /// Set Metadata from registered clients only 
        /// </summary>
        /// <param name="clientId">the GUID of the client to set the data</param>
        /// <param name="metadata">the metadata</param>
        [OperationContract]
        bool SetMetadataFromClient(Guid clientId, SelteVelMetaData metadata);


        /// <summary>
        /// Check if there is any data from the client to process
        /// </summary>
        /// <returns>True if there is data to process</returns>
        [OperationContract]
        bool HasIncomingData();

        /// <summary>
        /// Gets the incoming file path and essential ids for the data to process
        /// </summary>
        [OperationContract]
        SelteVelFile[] GetIncomingFiles();

        /// <summary>
        /// Checks if the server is connected
        /// </summary>
        [OperationContract]
        bool IsConnected();

        /// <summary>
        /// Setting the tokens for the client
        /// </summary>
        [OperationContract]
        SelteVelFile[] SetTokens(TokenInfo tokenInfo);

        /// <summary>
        /// Retrieving all the token information.
        /// </summary>
        [OperationContract]
        SelteVelFile[] GetTokens(TokenInfo tokenInfo);
    }
}
