namespace Seltevel.ConnectAPI
{
    /// <summary>
    /// What a Connect attribute belongs to.
    /// </summary>
    public enum AttributeType
    {
        PROJECT,
        TODO
    }
}
