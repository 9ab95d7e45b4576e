/*
 * Builds an Autofac container holding the program's logger, state, Connect client and serializers,
 * plus the service clients and view models it finds by reflection, so tests resolve them as the
 * program would. One ConnectService user's state and host are exposed alongside. Dispose releases
 * the container first and then the Connect service.
 */
using System;
using System.Linq;
using System.Reflection;
using Autofac;
using Brimeto.Connect.Client;
using Fusion.Services;
using Seltevel.Common;
using Seltevel.Utils;

namespace Seltevel.Tests
{
    /// <summary>
    /// The program's services as AppMain.ConfigureAutoFac registers them (the program's clients under their interfaces,
    /// the view models by their class), for one user of a Connect service folder.
    /// </summary>
    public sealed class ProgramServices : IDisposable
    {
        private readonly IContainer container;

        /// <summary>
        /// Passing a ConnectService lets two instances share one service; otherwise a new one is
        /// made. Either way it is disposed with this object.
        /// </summary>
        public ProgramServices(ConnectService connect = null, string computer = "pc")
        {
            Connect = connect ?? new ConnectService();
            State = Connect.User(computer);
            // The job converter folder is placed under this user's app data folder.
            State.JobConverterFolder = System.IO.Path.Combine(State.AppDataFolder, "JobConverter");
            Host = Connect.Host(State);

            var builder = new ContainerBuilder();
            var program = typeof(SettingsData).Assembly;
            builder.RegisterType<TraceLogger>().As<ILogger>().SingleInstance();
            builder.RegisterInstance(State).As<IApplicationState>();
            builder.RegisterInstance(Connect.Client).As<IBrimetoConnectClient>();
            builder.RegisterType<JsonSerializerUtility>().As<IJsonSerializerUtility>().SingleInstance();
            builder.RegisterType<CombinedDataGridSerializer>().As<ICombinedDataGridSerializer>().SingleInstance();
            // Each concrete class in these three namespaces is registered as every interface it
            // implements, with one instance per container.
            builder.RegisterTypes(Types(program, t => t.Namespace == "Seltevel.OtherAPIs" || t.Namespace == "Seltevel.ConnectAPI" || t.Namespace == "Seltevel.JobService"))
                .AsImplementedInterfaces()
                .SingleInstance();
            // View models are registered by class with Autofac's default lifetime, so each Resolve
            // builds a new one.
            builder.RegisterTypes(Types(program, t => t.Name.EndsWith("ViewModel", StringComparison.Ordinal)));
            container = builder.Build();
        }

        public ConnectService Connect { get; }

        public ApplicationState State { get; }

        public Host Host { get; }

        public T Resolve<T>() => container.Resolve<T>();

        /// <summary>
        /// Gets the assembly's classes that Mono can load: those standing on WPF types cannot be.
        /// </summary>
        private static Type[] Types(Assembly assembly, Func<Type, bool> where)
        {
            Type[] types;
            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                // The exception's Types array holds the types that loaded and nulls for those that
                // failed; the filter below drops the nulls.
                types = e.Types;
            }
            // Only concrete classes pass, so interfaces and abstract bases are never registered.
            return types.Where(t => t != null && t.IsClass && !t.IsAbstract && where(t)).ToArray();
        }

        public void Dispose()
        {
            container.Dispose();
            Connect.Dispose();
        }
    }
}
