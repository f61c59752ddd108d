namespace Assets.Scripts.Accounts
{
    /// <summary>
    /// The account service that GameGlobalContext registers under <see cref="IAccountManager"/>.
    /// </summary>
    public class AccountManager : IAccountManager
    {
    }
}
