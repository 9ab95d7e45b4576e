using System.Diagnostics;
using Seltevel.Common;
using Seltevel.OtherAPIs;

namespace Seltevel
{
    /// <summary>
    /// Forwards the program's trace messages to the metrics collector as events, marked with the signed-in user.
    /// </summary>
    public class DogstatsdListener : TraceListener
    {
        private readonly IApplicationState applicationState;
        private readonly IDatadogCollectorClient collector;

        public DogstatsdListener(IApplicationState applicationState, IDatadogCollectorClient collector, string name)
            : base(name)
        {
            this.applicationState = applicationState;
            this.collector = collector;
        }

        public override void Write(string message)
        {
            // Each Write is sent as its own event, so text split across several Write calls
            // arrives as separate events.
            WriteLine(message);
        }

        public override void WriteLine(string message)
        {
            // Email is null when nobody is signed in, and the event is still sent.
            collector.SendEvent(Name, message, applicationState.CurrentTIDUser?.Email);
        }
    }
}
