// Replacement of the Brimeto Connect client SDK: the Connect service is a folder on this machine, named by the client configuration's ServiceURI.
using System;

namespace Brimeto.Connect.Client
{
    /// <summary>
    /// The service refused an operation; <see cref="ErrorCode"/> says why (e.g. UNAUTHORIZED_LICENSE).
    /// </summary>
    public class InvalidServiceOperationException : Exception
    {
        public InvalidServiceOperationException(string errorCode, string message)
            : base(message)
        {
            ErrorCode = errorCode;
        }

        public string ErrorCode { get; }
    }
}
