/*
 * Holds a logger and declares an internal delegate type for login notifications;
 * ConnectLoginHandlerArgs is the event-args type that delegate takes, with an authentication token
 * and error code.
 */
using Seltevel.Common;
using System;

namespace Seltevel.ConnectAPI
{
    public class ConnectClientRetryHandler
    {
        private readonly ILogger log;

        public ConnectClientRetryHandler(ILogger log)
        {
            this.log = log;
        }
        internal delegate void ConnectLoginHandler(object sender, ConnectLoginHandlerArgs e);
    }

    public class ConnectLoginHandlerArgs : EventArgs
    {
        public string AuthenticationErrorCode { get; set; }
        public string AuthenticationToken { get; set; }
    }
}
