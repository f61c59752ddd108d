using UnityRalmetecLogin;

// Signs the player in through the game portal (UnityRalmetecLogin) and holds what the portal answered:
// the game login and the password hash that RALMETECAuthManager sends to the server.
public class RALMETECManager
{
	private static RALMETECManager _instance;

	public static RALMETECManager Instance
	{
		get
		{
			if (_instance == null)
				_instance = new RALMETECManager();
			return _instance;
		}
	}

	// The portal starts the game with -idcgameid and -idctoken on its command line.
	public string GameID = RalmetecLogin.getGameIDFromCommandLine();
	public string Token = RalmetecLogin.getTokenFromCommandLine();

	public int UserId { get; private set; }
	public string GameLogin { get; private set; }
	public string PassMd5 { get; private set; }

	// Returns an empty string when the portal accepted the token, otherwise what went wrong.
	public string Login()
	{
		GameLogin = string.Empty;
		PassMd5 = string.Empty;
		if (string.IsNullOrEmpty(Token))
			return "no portal token: start the game with -idctoken and -idcgameid";

		string answer = RalmetecLogin.doRalmetecLogin(GameID, Token);
		if (string.IsNullOrEmpty(answer))
			return "no answer from the game portal";

		int result;
		if (!int.TryParse(GetXmlField(answer, "iResultado"), out result) || result != 0)
			return "game portal: " + GetXmlField(answer, "cDescripcion");

		int userId;
		int.TryParse(GetXmlField(answer, "iIDUsuario"), out userId);
		UserId = userId;
		GameLogin = GetXmlField(answer, "cLoginJuego");
		PassMd5 = GetXmlField(answer, "cMD5Password");
		return string.Empty;
	}

	// The payment page is told which portal user and game pay.
	public string FillPaymentURLParams(string url)
	{
		string separator = url.Contains("?") ? "&" : "?";
		return url + separator + "iIDUsuario=" + UserId + "&iIDJuego=" + GameID;
	}

	private static string GetXmlField(string xml, string tag)
	{
		string begin = "<" + tag + ">";
		int start = xml.IndexOf(begin);
		if (start < 0)
			return string.Empty;
		start += begin.Length;
		int end = xml.IndexOf("</" + tag + ">", start);
		return end < 0 ? string.Empty : xml.Substring(start, end - start).Trim();
	}
}
