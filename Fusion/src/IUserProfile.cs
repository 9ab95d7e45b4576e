namespace Fusion
{
    /// <summary>
    /// Named by the host interfaces; this host offers no members of it.
    /// </summary>
    public interface IUserProfile
    {
    }
}
