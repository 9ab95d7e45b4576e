using System;

namespace SeltevelInterfaces
{
    public static class SeltevelConstants
    {
        
        /// <summary>
        /// A property rather than a const, so other assemblies read this value at run time instead
        /// of compiling it in.
        /// </summary>
        public static string TBCCommandlineStartupArgument
    {
           get
           {
               return "Started_By_SelteVel";
           }
        }

        /// <summary>
        /// The address which the WCF service will listen on which is used with a <see cref="System.ServiceModel.NetNamedPipeBinding"/>
        /// </summary>
        public static Uri ServiceEndpointUri { get; } = new Uri("net.pipe://localhost/Seltevel");


    }
}
