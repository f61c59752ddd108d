/*
 * Sends a sign-in request to the server. SignIn asks the supplied builder for a new command and
 * passes it straight to NetworkCommandsProcessor.SendToServer. SignOut does nothing.
 */
namespace Assets.Scripts.Authentication
{
    using Astrolords.Datatypes;
    using Assets.Scripts.AstroLords.Net;

    public class AuthenticationManager : IAuthenticationManager
    {
        public void SignIn(IAuthenticationRequestBuilder authRequestBuilder)
        {
            CommandData command = authRequestBuilder.BuildNew();
            NetworkCommandsProcessor.SendToServer(command);
        }

        public void SignOut()
        {
        }

        public AuthenticationManager()
        {
        }
    }
}
