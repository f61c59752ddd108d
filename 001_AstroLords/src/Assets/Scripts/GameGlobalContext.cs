/*
 * Sets up the game-wide service context on a SimpleIocContainer and registers the account and
 * authentication managers when the base class initializes it.
 */
using Assets.Scripts.Accounts;
using Assets.Scripts.Authentication;
using Aratog.GameServices.Common;
using Aratog.GameServices.Contextual;

namespace Assets.Scripts
{
    /// <summary>
    /// Игровой контекст
    /// </summary>
    public sealed class GameGlobalContext : GlobalContextBase
    {
        public GameGlobalContext()
            : base(new SimpleIocContainer())
        { }

        protected override void InternalInit()
        {
            // Each manager is stored under its interface type, which is given as the generic
            // argument.
            Set<IAccountManager>(new AccountManager());
			Set<IAuthenticationManager>(new AuthenticationManager());
        }

        protected override void InternalUnload()
        {
        }
    }
}
