/*
 * Lets a controller set an account's login and its present auth methods, given as strings keyed by
 * AuthType.
 */
using System.Collections.Generic;
using Assets.Scripts.AstroLords.Config;

namespace AstroLords.AccountSettings
{
    public interface IModelControllable
    {
        void SetLogin(string login);
        void SetAuthMethods(Dictionary<AuthType, string> presentAuthMethods);
    }
}
