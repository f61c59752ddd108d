using System;
using ICSharpCode.SharpZipLib.Zip;
using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Config;
using AstroLords.Authorization.Model;
using Assets.Scripts.Common;
using AstroLords.Storages;

namespace Assets.Scripts.Authentication
{
    /// <summary>
    /// Type of authentication methods.
    /// </summary>
    public enum AuthenticationType
    {
        /// <summary>
        /// Login to session with user's login and password.
        /// </summary>
        Basic,

        /// <summary>
        /// Login to session with session token.
        /// </summary>
        ByToken,

        /// <summary>
        /// Login to session with device.
        /// </summary>
        ByDeviceID,

        /// <summary>
        /// Login to session with game center account.
        /// </summary>
        ByGameCenterAccount,

        /// <summary>
        /// Login to session with facebook account.
        /// </summary>
        ByFacebookAccount,

        /// <summary>
        /// Login to session with twitter account.
        /// </summary>
        ByTwitterAccount
    };

    /// <summary>
    /// Starts and ends a session. The request itself comes from the supplied builder.
    /// </summary>
    public interface IAuthenticationManager
    {
        /// <summary>
        /// The builder decides which credentials are sent. This method is given only the builder,
        /// not the credential fields.
        /// </summary>
        void SignIn(IAuthenticationRequestBuilder authRequestBuilder);
        void SignOut();
    }

    /// <summary>
    /// Produces the command payload that SignIn sends.
    /// </summary>
    public interface IAuthenticationRequestBuilder
    {
        /// <summary>
        /// Called once per sign-in attempt, and a new CommandData is expected on each call.
        /// </summary>
        CommandData BuildNew();
    }
}
