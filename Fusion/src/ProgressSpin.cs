namespace Fusion
{
    /// <summary>
    /// A progress with no known percentage.
    /// </summary>
    public class ProgressSpin : Progress
    {
        public ProgressSpin(string caption, string text)
        {
            // Joined with a space; for example, "Saving" and "file.xml" give "Saving file.xml".
            Report(string.IsNullOrEmpty(caption) ? text : caption + " " + text);
        }
    }
}
