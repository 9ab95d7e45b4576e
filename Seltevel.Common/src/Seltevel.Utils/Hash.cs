namespace Seltevel.Utils
{
    using System;
    using System.IO;
    using System.Security.Cryptography;

    public static class Hash
    {
        /// <summary>
        /// Computes the content hash that Connect keeps of a file: SHA-256, in lower-case hexadecimal.
        /// </summary>
        public static string ComputeHash(Stream stream)
        {
            using (var sha = SHA256.Create())
            {
                return BitConverter.ToString(sha.ComputeHash(stream)).Replace("-", string.Empty).ToLowerInvariant();
            }
        }
    }
}
