/*
 * Reads web-login fields from command data. The user id is 0 when "id" is missing, and the
 * language falls back to the client language when empty or null.
 */
using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Config;
using UnityEngine;

public class WebLoginModel
{
    public WebLoginModel(CommandData data)
    {
        ClientId = data.GetString("clientId");
        Login = data.GetString("login");
        ChoiceLanguage = data.GetString("lng");
        if(data.ContainsKey("id"))
            UserId = data.GetInt("id");
        else
            UserId = 0;
        if (string.IsNullOrEmpty (ChoiceLanguage))
        {
            ChoiceLanguage = AppGlobalVariables.ClientLanguage;
        }
    }

    public string ClientId { get; private set; }
    public string Login { get; private set; }
    public string ChoiceLanguage{ get; private set; }
    public int UserId{ get; private set; }
}
