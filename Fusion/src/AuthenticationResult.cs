using System;

namespace Fusion
{
    /// <summary>
    /// Represents the result of an authentication operation.
    /// </summary>
    /// <seealso cref="IUserAuthentication.Authenticate"/>
    /// <seealso cref="IUserAuthentication.AuthenticateAsync"/>
    [Serializable]
    public enum AuthenticationResult
    {
        /// <summary>
        /// User has been authenticated.
        /// </summary>
        Success,
        /// <summary>
        /// Authentication timed out.
        /// </summary>
        Timeout,
        /// <summary>
        /// Invalid credentials.
        /// </summary>
        InvalidCredential,
        /// <summary>
        /// Expired credentials.
        /// </summary>
        ExpiredCredential
    }
}
