namespace Seltevel.Common
{
    using System.IO;

    /// <summary>
    /// The state that the screens show at design time: folders under the temp folder and no user.
    /// </summary>
    public class DesignTimeApplicationState : ApplicationState
    {
        public DesignTimeApplicationState()
        {
            AppDataFolder = Path.Combine(Path.GetTempPath(), "Seltevel.DesignTime");
        }
    }
}
