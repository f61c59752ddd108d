using System;
using System.Text;
using UnityEngine;
using UnityRalmetecLogin;

/// <summary>
/// Sign-in through the RALMETEC game portal: the portal starts the game with its token and game id
/// on the command line, the plug-in asks the portal for the player's account with them, and the
/// game login and password hash that come back sign in to the game server.
/// </summary>
public class RALMETECManager
{
    private static readonly RALMETECManager _instance = new RALMETECManager();

    public static RALMETECManager Instance
    {
        get { return _instance; }
    }

    private string _token;
    private string _gameId;

    public string GameLogin { get; private set; }
    public string PassMd5 { get; private set; }

    /// <summary>
    /// Asks the portal for the account; gives null on success, otherwise what went wrong.
    /// </summary>
    public string Login()
    {
        _token = RalmetecLogin.getTokenFromCommandLine();
        _gameId = RalmetecLogin.getGameIDFromCommandLine();
        if (string.IsNullOrEmpty(_token))
            return "No portal token on the command line (-idctoken)";

        string reply = RalmetecLogin.doRalmetecLogin(_gameId, _token);
        if (string.IsNullOrEmpty(reply))
            return "No answer from the portal";

        GameLogin = ReadXmlField(reply, "cLoginJuego");
        PassMd5 = ReadXmlField(reply, "cMD5Password");
        if (string.IsNullOrEmpty(GameLogin) || string.IsNullOrEmpty(PassMd5))
        {
            string description = ReadXmlField(reply, "cDescripcion");
            Debug.Log("RALMETEC login failed: " + description);
            return string.IsNullOrEmpty(description) ? "The portal gave no account" : description;
        }
        return null;
    }

    /// <summary>
    /// Adds the portal's token and game id to the payment page's address.
    /// </summary>
    public string FillPaymentURLParams(string url)
    {
        var sb = new StringBuilder(url);
        sb.Append(url.Contains("?") ? "&" : "?");
        sb.Append("cToken=").Append(Uri.EscapeDataString(_token ?? string.Empty));
        sb.Append("&iIDJuego=").Append(Uri.EscapeDataString(_gameId ?? string.Empty));
        return sb.ToString();
    }

    private static string ReadXmlField(string xml, string tagName)
    {
        string tagBegin = "<" + tagName + ">";
        string tagEnd = "</" + tagName + ">";
        int begin = xml.IndexOf(tagBegin, StringComparison.Ordinal);
        if (begin < 0)
            return string.Empty;
        begin += tagBegin.Length;
        int end = xml.IndexOf(tagEnd, begin, StringComparison.Ordinal);
        return end < 0 ? string.Empty : xml.Substring(begin, end - begin);
    }
}
