namespace Seltevel.Common
{
    using System.Runtime.InteropServices;

    public static class NativeMethods
    {
        /// <summary>
        /// Determines whether the computer has a connection to the internet (wininet).
        /// </summary>
        [DllImport("wininet.dll", SetLastError = true)]
        public static extern bool InternetGetConnectedState(out int description, int reservedValue);
    }
}
