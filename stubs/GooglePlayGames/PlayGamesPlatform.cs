// Stand-in for Google Play Games (namespace GooglePlayGames): what PlayGameServicesContoller
// calls. Nobody is signed in, so there is no access token.
namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        private static readonly PlayGamesPlatform TheInstance = new PlayGamesPlatform();

        public static PlayGamesPlatform Instance
        {
            get { return TheInstance; }
        }

        /// <summary>Not signed in: null.</summary>
        public string GetAccessToken()
        {
            return null;
        }
    }
}
