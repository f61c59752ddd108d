/*
 * Holds the game's localized text per language and answers lookups through the NGUI Localization
 * base. addLanguage parses JSON with convertJsonData, which flattens nested objects and
 * NAME-tagged array items into upper-cased, underscore-joined keys. It then stores or merges the
 * result in _globalLanguagesMap under the language name. Static lookups first call
 * checkUpdateLocalization; after addLanguage or ClearLocalization this runs updateLanguage once,
 * which makes sure an AstroLordsLocalization component exists, loads
 * AppGlobalVariables.ClientLanguage from the map into mDictionary and broadcasts OnLocalize to the
 * UI. Lookups upper-case their keys, and the text helpers expand {key:NAME} markers and
 * #NAME:option# substitutes.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using Assets.Scripts.AstroLords.Config;
using Astrolords.Datatypes;
using UnityEngine;
using AstroLords.Base.DynamicModels;
using AstroLords.Domain;
using AstroLords.Domain.Diplomacy;
using AstroLords.Base;
using AstroLords.Player.DynamicModels.Mail;
using AstroLords.Domain.Missions;


using Assets.Scripts.Utilities;

public class AstroLordsLocalization : Localization
{
    /// <summary>
    /// ApplySubstitute matches these names with Enum.Parse against the text between '#' and ':', so
    /// renaming a member stops it matching existing strings.
    /// </summary>
    [Beebyte.Obfuscator.Skip]
    public enum LocalizationSubstitutes
    {
        PLAYERNAME,
        LOCALIZATIONKEY,
        LOCALIZATEENTITY,
        DURATION,
        PERCENTS,
        ENUM
    }

    /// <summary>
    /// False means the next static lookup reloads the client language through updateLanguage;
    /// addLanguage and ClearLocalization reset it.
    /// </summary>
    private static bool _isUpdatedLocalization = false;
    /// <summary>
    /// When set, addLanguage logs which source (its errorMessage argument) holds this key or a
    /// value containing SearchedValue. Stored keys are upper-cased, so only an upper-case
    /// SearchedKey can match.
    /// </summary>
    public static string SearchedKey = null;
    public static string SearchedValue = null;

    /// <summary>
    /// Maps a language name to its flattened dictionary of upper-case key to text; load hands the
    /// current language's entry to Localization.mDictionary.
    /// </summary>
    private static Dictionary<string, Dictionary<string, string>> _globalLanguagesMap = new Dictionary<string, Dictionary<string, string>>();

    /// <summary>
    /// Empties every store. With the map empty, the next lookup reloads, finds no language and
    /// leaves mDictionary null, so Get returns empty strings until addLanguage runs again.
    /// </summary>
    public static void ClearLocalization()
    {
        if (mDictionary != null)
        {
            mDictionary.Clear();
        }
        _globalLanguagesMap.Clear();
        _isUpdatedLocalization = false;
        AppGlobalVariables.ErrorCodesLocalization.Clear();
    }

    /// <summary>
    /// Builds the key with string.Format, upper-cases it and returns Get's answer without
    /// getValue's fallback; "SHOP_{0}_CATEGORY_TITLE" with "Lasers" looks up
    /// "SHOP_LASERS_CATEGORY_TITLE".
    /// </summary>
    public static string getFormat(string format, params object[] arg0)
    {
        checkUpdateLocalization();

        return instance.Get(string.Format(format, arg0).ToUpper());
    }

    public static string getValue(string key)
    {
        string formattedKey = key.ToUpper();

        checkUpdateLocalization();
        string value = instance.Get(formattedKey);
        // A result equal to the upper-cased key counts as not found, and the caller gets back the
        // key in its original case: getValue("Ok") gives "Ok" when "OK" has no entry.
        return (value == formattedKey) ? key : value;
    }

    /// <summary>
    /// Reduces a localized path to a bare file name: the last '/' segment up to its first '.', so
    /// "ui/icons/ship.png" becomes "ship".
    /// </summary>
    public static string getImageValue(string key)
    {
        checkUpdateLocalization();

        string value = getValue(key.ToUpper());
        if (value == null)
        {
            return value;
        }
        string[] splittedValue = value.Split('/');
        value = splittedValue.Length > 0 ? splittedValue[splittedValue.Length - 1] : value;
            
        splittedValue = value.Split('.');
        return splittedValue[0];
    }

    /// <summary>
    /// Applies the same file-name reduction as getImageValue to the text of the formatted key.
    /// </summary>
    public static string getImageFormat(string format, params object[] arg0)
    {
        checkUpdateLocalization();

        string value = getFormat(format, arg0);
        if (value == null)
        {
            return null;
        }

        string[] splittedValue = value.Split('/');
        value = splittedValue.Length > 0 ? splittedValue[splittedValue.Length - 1] : value;
            
        splittedValue = value.Split('.');
        return splittedValue[0];
    }

    /// <summary>
    /// Replaces each {key:NAME} marker with getValue(NAME), and text without a marker is looked up
    /// as a key itself. Splitting "Cost {key:GOLD} each" on "{key:" yields "Cost " and "GOLD}
    /// each", and the part before the first '}' gives the key GOLD.
    /// </summary>
    public static string insertFormattedText(string format)
    {
        string[] separators = { "{key:" };
        string[] splittedFormat = format.Split(separators, StringSplitOptions.None);
        if (splittedFormat.Length <= 1)
        {
            return getValue(format);
        }

        List<string> keysToReplacement = new List<string>();
        foreach (string formatElement in splittedFormat)
        {
            if (!formatElement.Contains("}"))
            {
                continue;
            }
            keysToReplacement.Add(formatElement.Remove(formatElement.IndexOf('}')));
        }
        foreach (string toReplacement in keysToReplacement)
        {
            format = format.Replace("{key:" + toReplacement + "}", getValue(toReplacement));
        }
        return format;
    }

    /// <summary>
    /// Parses markers the same way as insertFormattedText but does not look them up. Null gives an
    /// empty list, and text without markers comes back as its own single key.
    /// </summary>
    public static List<string> GetKeysFromFormattedText(string format)
    {
        List<string> result = new List<string>();
        string[] separators = { "{key:" };
        if (format == null)
        {
            return result;
        }

        string[] splittedFormat = format.Split(separators, StringSplitOptions.None);
        if (splittedFormat.Length <= 1)
        {
            result.Add(format);
            return result;
        }
        foreach (string formatElement in splittedFormat)
        {
            if (!formatElement.Contains("}"))
            {
                continue;
            }
            result.Add(formatElement.Remove(formatElement.IndexOf('}')));
        }
        return result;
    }

    /// <summary>
    /// Flattens one JSON object into upper-cased keys under keyPrefix. String values become
    /// entries, nested objects go through ParseLikeCommandData, and array items with a NAME field
    /// recurse with the prefix key_NAME_. Other value types at this level are left out.
    /// </summary>
    private static Dictionary<string, string> convertJsonData(string jsonData, string errorMessage, string keyPrefix)
    {
        Dictionary<string, string> resultDictionary = new Dictionary<string, string>();

        CommandData commandData = CommandDataConverter.FromJsonStringToCommandData(jsonData, errorMessage.ToString());

        Dictionary<string, object> commandDataDictionary = commandData.GetCopyOfDictonary();
        foreach (string key in commandDataDictionary.Keys)
        {
            var commandDataValue = commandDataDictionary[key];
            if (commandDataValue is string)
            {
                // The log comes before Add, which throws ArgumentException on a duplicate key;
                // addLanguage's catch then reports it.
                if (resultDictionary.ContainsKey((keyPrefix + key).ToUpper()))
                { Debug.LogError("duplicated localization key: " + (keyPrefix + key).ToUpper()); }

                resultDictionary.Add((keyPrefix + key).ToUpper(), commandDataValue.ToString());
            }
            else if (commandDataValue is CommandData)
            {
                ParseLikeCommandData(commandDataValue as CommandData, key, keyPrefix, resultDictionary);
            }
            else if (commandDataValue is ArrayList)
            {
                ArrayList arrayListValue = (ArrayList) commandDataValue;

                // Items without NAME are skipped. Under key SHIPS, an item named scout with a
                // field title yields SHIPS_SCOUT_TITLE.
                foreach (CommandData arrayElement in arrayListValue)
                {
                    if (!arrayElement.ContainsKey("NAME"))
                    {
                        continue;
                    }
                    string newPrefix = keyPrefix + key + "_" + arrayElement.GetString("NAME") + "_";
                    Dictionary<string, string> elementResultDictionary = convertJsonData(arrayElement.ToJson(), errorMessage, newPrefix);
                    DictionaryUtils.mergeData(resultDictionary, elementResultDictionary);
                }
            }
        }

        return resultDictionary;
    }

    /// <summary>
    /// Adds each field of a nested object as key_field, recursing into deeper objects with the
    /// joined key as the new key and an empty prefix; MENU holding ok yields MENU_OK. Unlike the
    /// top level, non-object values of any type are stored through ToString.
    /// </summary>
    private static void ParseLikeCommandData(CommandData commandData, string key, string keyPrefix,
                                                Dictionary<string, string> resultDictionary)
    {
        Dictionary<string, object> dataDictionary = commandData.GetCopyOfDictonary();
        foreach (string keyInData in dataDictionary.Keys)
        {
            string fullKey = keyPrefix + key + "_" + keyInData;
            // A key that is already present keeps its first value, and nothing is logged here.
            if (resultDictionary.ContainsKey(fullKey.ToUpper()))
            { continue; }
            if (dataDictionary[keyInData] is CommandData)
            {
                ParseLikeCommandData(dataDictionary[keyInData] as CommandData, fullKey, "", resultDictionary);
            }
            else
            {
                resultDictionary.Add((keyPrefix + key + "_" + keyInData).ToUpper(), dataDictionary[keyInData].ToString());
            }
        }
    }

    public static void addLanguage(string name, string jsonData, string errorMessage, string keyPrefix)
    {
        // The flag is reset first because the new data may belong to the client language, so the
        // next lookup must reload.
        _isUpdatedLocalization = false;

        try
        {
            Dictionary<string, string> localizationData = convertJsonData(jsonData, errorMessage, keyPrefix);

            if (SearchedKey != null && localizationData.ContainsKey(SearchedKey))
            {
                Debug.Log(string.Format("Localization for key {0} found in {1}", SearchedKey, errorMessage));
            }
            if (SearchedValue != null)
            {
                foreach (string value in localizationData.Values)
                {
                    if (value.Contains(SearchedValue))
                    {
                        Debug.Log(string.Format("Localization with {0} found in {1}", SearchedValue, errorMessage));
                        break;
                    }
                }
            }

            // An existing language is merged through DictionaryUtils.mergeData and picked up on
            // the next lookup. A new language triggers the reload at once through
            // checkUpdateLocalization.
            if (_globalLanguagesMap.ContainsKey(name))
            {
                DictionaryUtils.mergeData(_globalLanguagesMap[name], localizationData);
            }
            else
            {
                _globalLanguagesMap.Add(name, localizationData);
                checkUpdateLocalization();
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            PopUpController.Instance.showAlertWithMessageKey(e.ToString());
            return;
        }
    }

    public static void updateLanguage()
    {
        // Set before the OnLocalize broadcast, so lookups made by handlers such as
        // UILocalizeAstrolords.Localize through insertFormattedText return early in
        // checkUpdateLocalization instead of reentering.
        _isUpdatedLocalization = true;

        AstroLordsLocalization mAstroLordsLocalization = null;

        //Delete Localization Dummy class if needed
        Localization mLocalization = (Localization) UnityEngine.Object.FindObjectOfType(typeof (Localization));
        bool isDummyLocalization = mLocalization != null && !(mLocalization is AstroLordsLocalization);
        bool isSelfLocalization = mLocalization != null && mLocalization is AstroLordsLocalization;

        if (isDummyLocalization)
        {
            // DestroyImmediate removes the other Localization right away, before the replacement
            // component is created in this same call.
            UnityEngine.Object.DestroyImmediate(mLocalization.gameObject);
            mLocalization = null;
        }
        // Without an existing AstroLordsLocalization, a new "_Localization" object hosts one;
        // otherwise the existing instance reloads.
        if (!isSelfLocalization)
        {
            GameObject localization = new GameObject("_Localization");
            mAstroLordsLocalization = localization.AddComponent<AstroLordsLocalization>();
            mAstroLordsLocalization.extendedUpdateLanguage(AppGlobalVariables.ClientLanguage);
        }
        else
        {
            ((AstroLordsLocalization) Localization.instance).extendedUpdateLanguage(AppGlobalVariables.ClientLanguage);
        }
    }

    private static void checkUpdateLocalization()
    {
        if (_isUpdatedLocalization)
        {
            return;
        }

        _isUpdatedLocalization = true;

        updateLanguage();
    }

    /// <summary>
    /// Setting null only clears mLanguage; any other value loads that language from the map.
    /// </summary>
    public override string currentLanguage
    {
        get
        {
            return mLanguage;
        }
        set
        {
            mLanguage = value;
            if (mLanguage == null) return;

            load(mLanguage);
        }
    }

    /// <summary>
    /// Clears the language and dictionary and broadcasts OnLocalize before assigning the name, so
    /// the UI is notified twice: once with nothing loaded, when Get returns empty strings, and once
    /// from load.
    /// </summary>
    void extendedUpdateLanguage(string name)
    {
        mLanguage = null;
        Localization.mDictionary = null;
        UIRoot.Broadcast("OnLocalize", this);
        currentLanguage = name;


    }

    void load(string languageName)
    {
        mLanguage = languageName;
        // The chosen language is saved to PlayerPrefs under "Language". A name that is not in the
        // map leaves mDictionary null.
        PlayerPrefs.SetString("Language", mLanguage);

        Localization.mDictionary = _globalLanguagesMap.ContainsKey(languageName) ? _globalLanguagesMap[languageName] : null;
        UIRoot.Broadcast("OnLocalize", this);
    }


    /// <summary>
    /// An empty key, no language or no dictionary returns string.Empty rather than the key;
    /// otherwise the key is upper-cased to match the stored keys.
    /// </summary>
    public override string Get(string key)
    {
        if (string.IsNullOrEmpty(key) || string.IsNullOrEmpty(mLanguage) || mDictionary == null)
        {
            return string.Empty;
        }
        return base.Get(key.ToUpper());
    }

    public static bool KeyExists(string key)
    {
        string value = getValue(key);
        return value.ToUpper() != key.ToUpper();
    }

    /// <summary>
    /// Scans for #NAME# or #NAME:option# tokens and replaces each one through ApplySubstitute. A
    /// '#' outside a token opens one, the next '#' closes it, and the last ':' in between splits
    /// name from option. An unclosed '#' leaves the rest of the text untouched.
    /// </summary>
    public static string ApplySubstitutes(string localizedString)
    {
        int startInd = -1, separatorInd = -1;
        for (var i = 0; i < localizedString.Length; i++)
        {
            if (startInd == -1)
            {
                if (localizedString[i] == '#')
                {
                    startInd = i;
                }
                continue;
            }

            if (localizedString[i] == ':')
            {
                separatorInd = i;
            }

            if (localizedString[i] == '#')
            {
                int iLocal = i;
                localizedString = ApplySubstitute(localizedString, startInd, separatorInd, ref iLocal);

                separatorInd = -1;
                startInd = -1;
                // Scanning resumes after the inserted text. In "Hi #PLAYERNAME#!" the token spans
                // 3 to 14; the replacement "Bob" moves the end to 14 + (3 - 12) = 5, so i
                // continues at 6, on '!'.
                i = iLocal;
            }
        }
        return localizedString;
    }

    /// <summary>
    /// Parses the name with Enum.Parse, which throws on a name that is not a
    /// LocalizationSubstitutes member, and returns the text with the token replaced.
    /// </summary>
    private static string ApplySubstitute(string localizedString, int startInd, int separatorInd, ref int endInd)
    {
        int subtituteEndInd = separatorInd == -1 ? endInd : separatorInd;
        string substituteKey = localizedString.Substring(startInd + 1, subtituteEndInd - startInd - 1);
        LocalizationSubstitutes localizationSubtitution = (LocalizationSubstitutes) Enum.Parse(typeof (LocalizationSubstitutes), substituteKey);

        string substituteElementOption;
        if (separatorInd == -1)
        {
            substituteElementOption = string.Empty;
        }
        else
        {
            substituteElementOption = localizedString.Substring(separatorInd + 1, endInd - separatorInd - 1);
        }

        string replacement = string.Empty;
        switch (localizationSubtitution)
        {
            case LocalizationSubstitutes.PLAYERNAME:
                if (AstroLords.Player.PlayerModel.CurrPlayer != null)
                {
                    replacement = AstroLords.Player.PlayerModel.CurrPlayer.Name;

                }
                else
                {
                    replacement = "NO NAME";
                }

                break;
            case LocalizationSubstitutes.LOCALIZATIONKEY:
            case LocalizationSubstitutes.LOCALIZATEENTITY:
                replacement = getValue(substituteElementOption);
                break;
            case LocalizationSubstitutes.DURATION:
                // The option must parse as a long, or long.Parse throws.
                long millisecondsDuration = long.Parse(substituteElementOption);
                replacement = millisecondsDuration.ToDayHourMinutesSecondsString();
                break;
            case LocalizationSubstitutes.PERCENTS:
                // The fraction is parsed in invariant culture, so "0.25" works on any device
                // locale and gives "25%".
                float rateValue = float.Parse(substituteElementOption, System.Globalization.CultureInfo.InvariantCulture);
                replacement = (Mathf.RoundToInt(rateValue * 100)) + "%";
                break;
            case LocalizationSubstitutes.ENUM:
                // The option lists index=key pairs and ends with a selector whose value after '='
                // picks a pair: "0=ONE,1=MANY,n=1" looks up getValue("MANY"). An index with no
                // pair throws KeyNotFoundException.
                string[] elements = substituteElementOption.Split(',');
                Dictionary<int, string> variants = new Dictionary<int, string>();
                for (int i = 0; i < elements.Length - 1; i++)
                {
                    string[] indexedElements = elements[i].Split('=');
                    int indexedKey = int.Parse(indexedElements[0]);
                    variants.Add(indexedKey, indexedElements[1]);
                }

                //get value-driven element for key
                string[] indexedElements_ = elements[elements.Length - 1].Split('=');
                int indexedElement = int.Parse(indexedElements_[1]);
                replacement = getValue(variants[indexedElement]);
                break;
        }

        // The substitution covers the whole token, both '#' included. endInd shifts by the length
        // change so the caller resumes after the new text.
        string substitution = localizedString.Substring(startInd, endInd - startInd + 1);
        endInd = endInd + (replacement.Length - substitution.Length);
        return localizedString.Replace(substitution, replacement);
    }

    public static string GetValueWithSubstitutes(string key)
    {
        return ApplySubstitutes(getValue(key));
    }

    /// <summary>
    /// getFormat builds the key from Entity.EntityTypeToName and upper-cases it, for example
    /// CURRENTBUILDING_&lt;name&gt;_TITLE.
    /// </summary>
    public static string GetBuildingTitle(EntityType buildingType)
    {
        return getFormat("CURRENTBUILDING_{0}_TITLE", Entity.EntityTypeToName(buildingType));
    }

    public static string GetCountableTitle(EntityType type)
    {
        if (Entity.EntityTypeToCategory(type) == EntityCategory.Shell)
        {
            return getFormat("WEAPONS_{0}_TITLE", Entity.EntityTypeToName(type));
        }
        else
        {
            return getFormat("WEAPONS_{0}_TITLE", Entity.EntityTypeToName(type));
        }
    }

    /// <summary>
    /// Hidden only when the text for PREDICATE_&lt;predicate&gt;_DESCRIPTION is exactly "none",
    /// case-sensitive; a missing entry still counts as visible.
    /// </summary>
    public static bool BuffIsVisible(string fullPredicate)
    {
        string value = getFormat("predicate_{0}_description", fullPredicate);
        return value != "none";
    }

    public static string GetWeaponCategoryName(WeaponCategory item)
    {
        return getFormat("SHOP_{0}_CATEGORY_TITLE", item.ToString());
    }
}
