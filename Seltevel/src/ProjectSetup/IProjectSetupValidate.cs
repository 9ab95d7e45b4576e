namespace Seltevel.ProjectSetup
{
    /// <summary>
    /// A project setup page that checks its entries before the user leaves it.
    /// </summary>
    public interface IProjectSetupValidate
    {
        /// <summary>
        /// Returns whether the page's entries pass its checks.
        /// </summary>
        bool ValidateSetup();
    }
}
