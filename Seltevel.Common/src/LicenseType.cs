namespace Seltevel.Common
{
    /// <summary>
    /// The user's Connect licence, from the invites limit of the licences the Connect service gives.
    /// </summary>
    public enum LicenseType
    {
        FreePlan,
        Standard,
        Professional,
        Unlimited
    }
}
