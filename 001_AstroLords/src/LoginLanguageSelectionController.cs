/*
 * Decides the client language from the value saved in player prefs and the languages the master
 * config offers, and holds back the login flow until one is known. A saved language counts only if
 * the config lists it, and a config with a single language overrides any saved choice.
 * SelectLanguage runs its callback at once when a language is known; otherwise it queues the
 * callback until OnLangSelected saves the pick and invokes every queued callback once.
 */
using UnityEngine;

using Assets.Scripts.AstroLords.Config;

public class LoginLanguageSelectionController
{
    /// <summary>
    /// Callbacks queued while no language is known; cleared after each selection so each runs only
    /// once.
    /// </summary>
    private static event System.Action _onLangSelected;

    public static void Init()
    {
        string setLang = PlayerPrefs.GetString("ClientLang", string.Empty);

        bool contains = false;

        foreach (var lang in ConfigMaster.Instance.GamePortalByLang.Keys)
        {
            if (lang == setLang)
            {
                contains = true;
                break;
            }
        }

        if (!contains)
            setLang = string.Empty;

        // With one language it is applied whatever was saved; with several and no valid saved
        // value the client language is left unchanged.
        if (ConfigMaster.Instance.GamePortalByLang.Count == 1)
        {
            foreach (var key in ConfigMaster.Instance.GamePortalByLang.Keys)
                AppGlobalVariables.ClientLanguage = key;        
        }
        else if (!string.IsNullOrEmpty(setLang))
        {
            AppGlobalVariables.ClientLanguage = setLang;
        }
    }

    public static bool LanguageNotSelected
    {
        get
        {
            return string.IsNullOrEmpty(CalcLanguage());
        }
    }

    /// <summary>
    /// Mirrors Init without side effects: with two configured languages and a saved value the
    /// config lacks, it returns an empty string, meaning a choice is still needed.
    /// </summary>
    public static string CalcLanguage()
    {
        // No master config yet counts as no language selected.
        if (ConfigMaster.Instance == null)
            return string.Empty;

        string setLang = PlayerPrefs.GetString("ClientLang", string.Empty);

        bool contains = false;
        foreach (var lang in ConfigMaster.Instance.GamePortalByLang.Keys)
        {
            if (lang == setLang)
            {
                contains = true;
                break;
            }
        }
        if (!contains)
            setLang = string.Empty;

        if (ConfigMaster.Instance.GamePortalByLang.Count == 1)
        {
            foreach (var key in ConfigMaster.Instance.GamePortalByLang.Keys)
                return key;
            return string.Empty;
        }
        else if (!string.IsNullOrEmpty(setLang))
        {
            return setLang;

        }
        return string.Empty;
    }

    public static void SelectLanguage(System.Action onLangSelected)
    {
        Init();
        if (LanguageNotSelected)
        {
            _onLangSelected += onLangSelected;
        }
        else
        {
            if (onLangSelected != null)
                onLangSelected();
        }
    }

    public static void OnLangSelected(string lang)
    {
        AppGlobalVariables.ClientLanguage = lang;
        PlayerPrefs.SetString("ClientLang", AppGlobalVariables.ClientLanguage);
        if (_onLangSelected != null)
            _onLangSelected();
        _onLangSelected = null;
    }
}
