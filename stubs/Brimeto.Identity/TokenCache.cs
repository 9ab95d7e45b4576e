// Stand-in for the Brimeto.Identity sign-in library: the sign-in service cannot be had, so one local user signs in.
using System.Collections.Generic;
using System.Linq;

namespace Brimeto.Identity
{
    /// <summary>
    /// The tokens of the signed-in user, kept in memory.
    /// </summary>
    public class TokenCache
    {
        private readonly List<AuthenticationResult> items = new List<AuthenticationResult>();

        public static TokenCache DefaultShared { get; } = new TokenCache();

        public IEnumerable<AuthenticationResult> ReadItems()
        {
            lock (items)
            {
                return items.ToArray();
            }
        }

        public void Clear()
        {
            lock (items)
            {
                items.Clear();
            }
        }

        internal void Replace(AuthenticationResult previous, AuthenticationResult next)
        {
            lock (items)
            {
                items.Remove(previous);
                items.Insert(0, next);
            }
        }
    }
}
