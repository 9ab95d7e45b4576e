namespace Seltevel
{
    /// <summary>
    /// A view the main window shows: its published name, title and help topic.
    /// </summary>
    public class SeltevelView
    {
        /// <summary>
        /// A plain data holder; nothing here checks or requires any of the three values.
        /// </summary>
        public string ViewName { get; set; }

        public string ViewTitle { get; set; }

        public string HelpTopic { get; set; }
    }
}
