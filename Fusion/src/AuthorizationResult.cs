namespace Fusion
{
    /// <summary>
    /// Determines the result of an authorization operation.
    /// </summary>
    /// <seealso cref="IUserAuthorization.Authorize"/>
    /// <seealso cref="IUserAuthorization.AuthorizeAsync"/>
    public enum AuthorizationResult
    {
        /// <summary>
        /// User has been authorized.
        /// </summary>
        Success,
        /// <summary>
        /// Authorization timed out.
        /// </summary>
        Timeout,
        /// <summary>
        /// User has insufficient rights.
        /// </summary>
        AccessDenied,
        /// <summary>
        /// User authorization has expired.
        /// </summary>
        AccessExpired
    }
}
