using System.Net;
using JetBrains.Annotations;

namespace Fusion
{
    /// <summary>
    /// Provides an interface for user profile information.
    /// </summary>
    /// <seealso cref="IHost.User"/>
    public interface IHostUser
    {
        /// <summary>
        /// Gets the object that implements the algorithm used for authenticating users.
        /// </summary>
        /// <value>The authentication service.</value>
        [Threading("This property can be used from any thread.")]
        IUserAuthentication Authentication { get; }

        /// <summary>
        /// Gets the object that implements the algorithm used for authorizing users.
        /// </summary>
        /// <value>The authorization service.</value>
        [Threading("This property can be used from any thread.")]
        IUserAuthorization Authorization { get; }

        /// <summary>
        /// Gets the cookies.
        /// </summary>
        /// <value>The cookies.</value>
        [Threading("This property can be used from any thread.")]
        CookieContainer Cookies { get; }

        /// <summary>
        /// Gets the credentials.
        /// </summary>
        /// <value>The credentials.</value>
        [Threading("This property can be used from any thread.")]
        ICredentials Credentials { get; }

        /// <summary>
        /// Gets the profile.
        /// </summary>
        /// <value>The profile.</value>
        [Threading("This property can be used from any thread.")]
        IUserProfile Profile { get; }
    }
}
