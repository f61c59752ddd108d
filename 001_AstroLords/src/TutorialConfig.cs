/*
 * Holds one-shot tutorial chapters keyed by a tutorial control's id and optional name. The
 * constructor only stores the raw data. InitWithTutorialVersion must be called next: it picks the
 * version section (or the root when no version is given), parses each chapter under
 * "OnceShownTutorials" with its activation flags, optional deactivation control and deserialized
 * steps, and then drops the raw data. The lookups rebuild chapter keys with GetKey, so config keys
 * must take the form "id" or "id name". Until init creates _chapters, the lookups throw
 * NullReferenceException.
 */
using System.Collections;
using System.Collections.Generic;
using Astrolords.Datatypes;
using Astrolords.ConfigMisc;
using UnityEngine;
using AstroLords.Domain;
using AstroLords.Tutorial;
using static AstroLords.Tutorial.TutorialControl;

public class TutorialConfig : BaseDataConfigInfo
{
    /// <summary>
    /// Parsed form of one chapter; Steps keep the order of the config array.
    /// </summary>
    private class OnceShownTutorialChapter
    {
        public readonly bool ActivateOnViewed;
        public readonly bool ActivateOnPressed;
        public readonly TutorialControlKey DeactivationControlKey;
        public List<TutorialStep> Steps;

        public OnceShownTutorialChapter(bool activateOnViewed, bool activateOnPressed, TutorialControlKey deactivationControlKey,
            List<TutorialStep> steps)
        {
            ActivateOnViewed = activateOnViewed;
            ActivateOnPressed = activateOnPressed;
            Steps = steps;
            DeactivationControlKey = deactivationControlKey;
        }
    }

    public static TutorialConfig Instance;
    private CommandData _data;
    private Dictionary<string, OnceShownTutorialChapter> _chapters;

    public TutorialConfig(CommandData data)
        : base(data)
    {
        Instance = this;
        _data = data;
    }

    public void InitWithTutorialVersion(string tutorialVersion)
    {
        // Because _data is cleared at the end, any later call returns here and keeps the chapters
        // from the first call.
        if (_data == null)
        {
            return;
        }

        _chapters = new Dictionary<string, OnceShownTutorialChapter>();

        CommandData tutorialData;

        if (string.IsNullOrEmpty(tutorialVersion))
        {
            tutorialData = _data;
        }
        else
        {
            tutorialData = _data.GetCommandDataOrNull(tutorialVersion);
            // A missing version section leaves _chapters empty rather than falling back to the
            // root data, and _data is kept.
            if (tutorialData == null)
            {
                Debug.Log("platform-dependant tutorial not found for tutorial version = " + ConfigMaster.PlatformDependant.TutorialVersion);
                return;
            }
        }

        // With no "OnceShownTutorials" block the chapter map stays empty.
        if (tutorialData == null || !tutorialData.ContainsKey("OnceShownTutorials"))
        {
            return;
        }

        CommandData tutorialChapters = tutorialData.GetCommandData("OnceShownTutorials");
        foreach (string tutorialChapterKey in tutorialChapters.GetKeys())
        {
            CommandData tutorialChapter = tutorialChapters.GetCommandData(tutorialChapterKey);

            bool activateOnViewed = tutorialChapter.GetBool("ActivateOnViewed");
            bool activateOnPressed = tutorialChapter.GetBool("ActivateOnPressed");
            TutorialControlKey deactivationControlKey = null;
            // The deactivation control is optional; a missing name becomes empty, which GetKey
            // then treats as id only.
            if (tutorialChapter.ContainsKey("DeactivatesOnHidingControl"))
            {
                CommandData deactivationData = tutorialChapter.GetCommandData("DeactivatesOnHidingControl");
                string controlName = string.Empty;
                if (deactivationData.ContainsKey("TutorialControlName"))
                {
                    controlName = deactivationData.GetString("TutorialControlName");
                }

                deactivationControlKey = new TutorialControlKey(deactivationData.GetInt("TutorialControlId"), controlName);
            }
            List<TutorialStep> steps = DeserializeSteps(tutorialChapter);

            OnceShownTutorialChapter configTutCh = new OnceShownTutorialChapter(activateOnViewed, activateOnPressed, deactivationControlKey, steps);

            // The config key is stored exactly as written, so it is found only if it matches
            // GetKey's format.
            _chapters.Add(tutorialChapterKey, configTutCh);
        }

        _data = null;
    }

    private static List<TutorialStep> DeserializeSteps(CommandData data)
    {
        if (!data.ContainsKey("Steps"))
        {
            return new List<TutorialStep>();
        }

        ArrayList stepsData = data.GetArray("Steps");
        List<TutorialStep> steps = new List<TutorialStep>();
        foreach (CommandData stepData in stepsData)
        {
            steps.Add(TutorialStepSerializer.Deserialize(stepData));
        }

        return steps;
    }

    /// <summary>
    /// Id 12 with name "Ok" gives "12 Ok"; with a null or empty name it gives "12".
    /// </summary>
    public static string GetKey(int tutorialControlId, string tutorialControlName)
    {
        if (string.IsNullOrEmpty(tutorialControlName))
            return tutorialControlId.ToString();
        else return tutorialControlId.ToString() + " " + tutorialControlName;
    }

    /// <summary>
    /// Returns null rather than an empty list when no chapter matches.
    /// </summary>
    public List<TutorialStep> GetVisualizationSteps(int tutorialControlId, string tutorialControlName)
    {
        OnceShownTutorialChapter result;
        _chapters.TryGetValue(GetKey(tutorialControlId, tutorialControlName), out result);
        if (result == null)
        {
            return null;
        }

        return result.Steps;
    }

    /// <summary>
    /// Null when no chapter matches or when the matching chapter has no deactivation control.
    /// </summary>
    public TutorialControlKey GetDeactivateTutorialOnKey(TutorialControlKey activateKey)
    {
        OnceShownTutorialChapter result;
        _chapters.TryGetValue(GetKey(activateKey.Id, activateKey.Name), out result);
        if (result == null)
        {
            return null;
        }

        return result.DeactivationControlKey;
    }

    /// <summary>
    /// True only for a known chapter flagged ActivateOnViewed; TutorialExistsOnPressingControl does
    /// the same for ActivateOnPressed.
    /// </summary>
    public bool TutorialExistsOnShowingControl(int tutorialControlId, string tutorialControlName)
    {
        string key = GetKey(tutorialControlId, tutorialControlName);
        if (!_chapters.ContainsKey(key))
            return false;

        OnceShownTutorialChapter tutChapter = _chapters[key];
        return (tutChapter != null && tutChapter.ActivateOnViewed);
    }

    public bool TutorialExistsOnPressingControl(int tutorialControlId, string tutorialControlName)
    {
        string key = GetKey(tutorialControlId, tutorialControlName);
        if (!_chapters.ContainsKey(key))
            return false;

		OnceShownTutorialChapter tutChapter = _chapters[key];
        return (tutChapter != null && tutChapter.ActivateOnPressed);
    }
}
