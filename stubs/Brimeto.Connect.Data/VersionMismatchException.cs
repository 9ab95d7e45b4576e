// Replacement of the Brimeto Connect data SDK: each project's entities are kept in its folder (.storage) and synchronised with the service folder.
using System;

namespace Brimeto.Connect.Data
{
    /// <summary>
    /// The store was written by another version of the library.
    /// </summary>
    public class VersionMismatchException : Exception
    {
        public VersionMismatchException(string message)
            : base(message)
        {
        }
    }
}
