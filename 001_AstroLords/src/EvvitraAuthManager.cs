using Assets.Scripts.AstroLords.Config;

/// <summary>
/// Sign-in through the Evvitra game portal: the portal page gives its session id, as for any web
/// session sign-in.
/// </summary>
public class EvvitraAuthManager : WebSessionAuthManager
{
	public EvvitraAuthManager( WebLoginReceiver webLoginListener ) : base(AuthType.EVVITRA, webLoginListener)
	{
	}
}
