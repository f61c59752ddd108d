using Assets.Scripts.AstroLords.Config;

/// <summary>
/// Sign-in through the Bisbog game portal: the portal page gives its session id, as for any web
/// session sign-in.
/// </summary>
public class BisbogAuthManager : WebSessionAuthManager
{
	public BisbogAuthManager( WebLoginReceiver webLoginListener ) : base(AuthType.BISBOG, webLoginListener)
	{
	}
}
