namespace Seltevel.ProjectsFeature
{
    /// <summary>
    /// Names shared by the project views and the synchronizer. Image extensions are listed lower
    /// case and without the dot, which is how UpdateProjectImage compares them.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// The name of the project's image in its folder.
        /// </summary>
        public const string ProjectImageName = "ProjectImage.png";

        /// <summary>
        /// The name of the image of projects without one, an embedded resource of this assembly.
        /// </summary>
        public const string DefaultProjectImageName = "DefaultProjectImage.png";

        public const string ProjectDeleted = "The project has been deleted.";

        /// <summary>
        /// Gets the extensions of the images a project can take.
        /// </summary>
        public static readonly string[] ImageFiles = { "png", "jpg", "jpeg", "bmp" };
    }
}
