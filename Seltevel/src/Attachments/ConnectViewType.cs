namespace Seltevel.Attachments
{
    /// <summary>
    /// What a Connect folder view shows.
    /// </summary>
    public enum ConnectViewType
    {
        /// <summary>
        /// Folder shows folders only; FolderAndFiles also lists their files.
        /// </summary>
        Folder,
        FolderAndFiles
    }
}
