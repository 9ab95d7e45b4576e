namespace Seltevel.Common
{
    using Autofac;

    /// <summary>
    /// A feature whose view models the program's container resolves in a lifetime scope of the feature.
    /// </summary>
    public interface ISeltevelFeature
    {
        ILifetimeScope LifetimeScope { get; set; }
    }
}
