/*
 * Keeps loading-screen hints from the optional "hints" array in a static list and offers several
 * ways to pick text: a random hint, a random or sequential localized new-content line, or a
 * sequential hint object. The two static indexes carry the position between calls and are not
 * reset when the config is rebuilt.
 */
using System.Collections;
using UnityEngine;
using Astrolords.Datatypes;
using AstroLords.Domain;

public class ConfigLoadingHints : BaseDataConfigInfo
{
    public static ArrayList LoadingHintsList;
    static int _oldContentInd;
    static int _newContentInd = -1;

    public ConfigLoadingHints(CommandData data) : base (data)
    {
        LoadingHintsList = new ArrayList();

        if (data.ContainsKey("hints"))
        {
            foreach (CommandData levelData in data.GetArray("hints"))
            {
                LoadingHintsList.Add(new LoadingHint(levelData));
            }                 
        }
    }

    public static string GetRandomHint()
    {
        if (LoadingHintsList == null || LoadingHintsList.Count == 0) return string.Empty;
        // Unity's integer Random.Range excludes its upper bound, so any index from 0 to Count-1
        // can be chosen.
        LoadingHint hint = (LoadingHint)LoadingHintsList[Random.Range(0, LoadingHintsList.Count)];
        return hint.TextHint;
    }

    public static string GetNewContentForOldDownloadingHint()
    {
        // Steps through numbered localization keys starting at 1. When the next key is missing it
        // sets the index to 1 and returns empty, so the following call asks for index 2.
        _oldContentInd ++;
        if (!AstroLordsLocalization.KeyExists("GAME_DOWNLOADING_NEW_CONTENT_" + _oldContentInd))
        {
            _oldContentInd = 1;
            return string.Empty;
        }
        return AstroLordsLocalization.getValue("GAME_DOWNLOADING_NEW_CONTENT_" + _oldContentInd);
    }

    public static string GetRandomNewContentForOldDownloadingHint()
    {
        if (LoadingHintsList == null || LoadingHintsList.Count == 0) return string.Empty;
        // The index is drawn from 1 to 18, and the hint list must be non-empty even though its
        // entries are not read here.
        return AstroLordsLocalization.getValue("GAME_DOWNLOADING_NEW_CONTENT_" + Random.Range(1, 19));
    }

    public static LoadingHint GetNewContentDownloadingHint()
    {
        if (LoadingHintsList == null || LoadingHintsList.Count == 0)
		return new LoadingHint();

        // The index starts at -1, so the first call returns element 0; once past the end, every
        // call returns the last hint.
        _newContentInd++;
        if (_newContentInd > LoadingHintsList.Count - 1)
            return (LoadingHint)LoadingHintsList[LoadingHintsList.Count - 1];

        return (LoadingHint)LoadingHintsList[_newContentInd];
    }
}

public class LoadingHint
{
    public readonly float ShowingTime;
    public readonly string TextHint;
    public readonly string Address;

	public LoadingHint()
	{
		ShowingTime = 1.0f;
		TextHint = string.Empty;
		Address = string.Empty;
	}

    public LoadingHint(CommandData data)
    {        
        ShowingTime = data.GetFloat("time");
        TextHint = data.GetString("text");
        
        // Without "address", Address stays null, unlike the empty string set by the parameterless
        // constructor.
        if (data.ContainsKey("address"))
        {
            Address = data.GetString("address");
        }
    }
}
