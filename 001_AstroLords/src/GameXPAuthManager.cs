using Assets.Scripts.AstroLords.Config;

/// <summary>
/// Sign-in through the GameXP game portal: the portal page gives its session id, as for any web
/// session sign-in.
/// </summary>
public class GameXPAuthManager : WebSessionAuthManager
{
	public GameXPAuthManager( WebLoginReceiver webLoginListener ) : base(AuthType.GAMEXP, webLoginListener)
	{
	}

	/// <summary>
	/// Sends the player back to the portal page that launches the game, where a new session is
	/// opened.
	/// </summary>
	public static void OpenGamexpLaunchPoint()
	{
		UnityEngine.Application.ExternalCall("openLaunchPoint");
	}
}
