namespace Assets.Scripts.Accounts
{
    /// <summary>
    /// The account service of the global context, registered beside the sign-in manager. The
    /// client asks it for nothing yet, so it has no members.
    /// </summary>
    public interface IAccountManager
    {
    }
}
