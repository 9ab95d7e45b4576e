using System.ServiceModel;

namespace SeltevelInterfaces
{
    /// <summary>
    /// This callback service contract.
    /// </summary>
    /// <remarks>https://docs.microsoft.com/en-us/dotnet/framework/wcf/feature-details/how-to-implement-a-client-that-consumes-a-duplex-service-contract</remarks>
    public interface ISeltevelCallback
    {
        /// <summary>
        /// Notifies the client of new data to send to be processed.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void NewDataAvailable();

        /// <summary>
        /// Notifies the client of new tokens.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void TokensAvailable();
    }
}
