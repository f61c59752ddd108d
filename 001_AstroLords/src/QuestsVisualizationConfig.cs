/*
 * Answers per-quest presentation questions from stored command data: tutorial steps and their play
 * timing, tutorial priority, statuses to hide, platform hiding, and a Steam achievement name. The
 * constructor keeps the raw data and reads only the expiring-notification duration up front. Every
 * query goes through GetQuestData. For tutorial queries, that method reads the "quests" node under
 * the current TutorialControlsModel.TutorialVersion when one is set; otherwise it reads the
 * top-level "quests" node. A missing quest or setting yields null, int.MaxValue, an empty list, an
 * empty string or false, depending on the query.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.Utilities.Offerwall;
using AstroLords.Configs;
using AstroLords.Domain;
using AstroLords.Quests;
using AstroLords.Tutorial;
using UnityEngine;

public class QuestsVisualizationConfig : BaseDataConfigInfo
{
	public static QuestsVisualizationConfig Instance;

	private CommandData _data;
	private List<string> _hiddenQuestsByPlatform;

	public QuestsVisualizationConfig(CommandData data) : base(data)
	{
		Instance = this;
        _data = data;
		// The value is -1 when the key is absent.
		QuestExpiringNotificationDuration = data.GetLong("QuestExpiringNotificationDuration", -1);
	}

    /// <summary>
    /// NotDefined disables the timing filter in GetVisualizationSteps.
    /// </summary>
    public enum QuestTutorialPlayType
    {
        PlayedAfterAccept,
        PlayedOnStarted,
        NotDefined,
    }

	public List<TutorialStep> GetVisualizationSteps( string questName, QuestTutorialPlayType playType)
	{
		CommandData questData = GetQuestData(questName, true);
		if (questData == null)
		{
			return null;
		}

		if (!questData.ContainsKey("TutorialSettings"))
		{
			return null;
		}

		CommandData tutorialSettings = questData.GetCommandData("TutorialSettings");

		bool isPlayedAfterAccept = tutorialSettings.GetBool("IsPlayedAfterAccept", false);
		// A step list is returned only when its IsPlayedAfterAccept flag matches the requested
		// type. For example, a request for PlayedOnStarted gets null when the flag is true, while
		// a request for NotDefined skips this check.
		if (playType != QuestTutorialPlayType.NotDefined && isPlayedAfterAccept != (playType == QuestTutorialPlayType.PlayedAfterAccept))
		{
			return null;
		}
		// A missing "Steps" array returns null. An empty array produces an empty, non-null list.
		ArrayList steps = tutorialSettings.GetArray("Steps", null);
		if (steps == null)
			return null;

		List<TutorialStep> result = new List<TutorialStep>();
		foreach (CommandData stepData in steps)
		{
			result.Add(TutorialStepSerializer.Deserialize(stepData));
		}

		return result;
	}

	/// <summary>
	/// This is true only when the quest has a step list and that list is flagged to play after
	/// accept. An empty "Steps" array also counts.
	/// </summary>
	public bool VisualizationStepsPlayedAfterAccept(string questName)
	{
		return GetVisualizationSteps(questName, QuestTutorialPlayType.PlayedAfterAccept) != null;
	}

	/// <summary>
	/// A null name, a missing quest, missing tutorial settings or a missing priority all give
	/// int.MaxValue, the largest possible value.
	/// </summary>
	public int GetPriority(string questName)
	{
		if(null == questName)
		{
			return int.MaxValue;
		}
		
		CommandData questData = GetQuestData(questName, true);
		if (questData == null)
		{
			return int.MaxValue;
		}

		if (!questData.ContainsKey("TutorialSettings"))
		{
			return int.MaxValue;
		}

		CommandData tutorialSettings = questData.GetCommandData("TutorialSettings");

		if (!tutorialSettings.ContainsKey("priority"))
		{
			return int.MaxValue;
		}

		int priority = tutorialSettings.GetInt("priority");
		return priority;
	}

    /// <summary>
    /// When a tutorial version is set but has no node, the result is null, and the top-level
    /// "quests" node is not used as a fallback. Non-tutorial queries always read the top-level
    /// node.
    /// </summary>
    private CommandData GetQuestData(string questName, bool forTutorial)
    {
        CommandData questsData;
        if (!forTutorial || string.IsNullOrEmpty(TutorialControlsModel.TutorialVersion))
        {
            questsData = _data.GetCommandData("quests");
        }
        else
        {
            CommandData tutorData = _data.GetCommandDataOrNull(TutorialControlsModel.TutorialVersion);
            if (tutorData == null)
            {
                return null;
            }
            questsData = tutorData.GetCommandData("quests");
        }
        if (!questsData.ContainsKey(questName))
        {
            return null;
        }
        return questsData.GetCommandData(questName);
    }

    public string GetSteamAchivementName(string questName)
    {
        CommandData questData = GetQuestData(questName, false);
        if (questData != null && questData.ContainsKey("steamAchivement"))
        {
            return questData.GetString("steamAchivement");
        }
        return string.Empty;
    }

	/// <summary>
	/// Every key set to false becomes a hidden status, and keys set to true are ignored. For
	/// example, a key X set to false adds QuestStatus.X. Enum.Parse throws on a key that is not a
	/// QuestStatus name.
	/// </summary>
	public List<QuestStatus> GetHiddenStatuses(string name)
	{
		List<QuestStatus> resultList = new List<QuestStatus>();

		CommandData questData = GetQuestData(name, false);
		if (questData == null || !questData.ContainsKey("VisibilitySettings"))
		{
			return resultList;
		}
		
		CommandData visibility = questData.GetCommandData("VisibilitySettings");
		foreach (string key in visibility.GetKeys())
		{
			bool isVisible = visibility.GetBool(key);
			if (isVisible)
			{
				continue;
			}
			QuestStatus questStatus = (QuestStatus) Enum.Parse(typeof (QuestStatus), key);
			resultList.Add(questStatus);
		}

		return resultList;
	}

	public long QuestExpiringNotificationDuration { get; private set; }

	/// <summary>
	/// Each listed name is compared, exactly and case-sensitively, with the name of the current
	/// Application.platform value.
	/// </summary>
	public bool IsHiddenOnCurrPlatform(string name)
	{
		CommandData questData = GetQuestData(name, false);
		if (questData == null || !questData.ContainsKey("HiddenOnPlatforms"))
		{
			return false;
		}

		ArrayList platforms = questData.GetArray("HiddenOnPlatforms");
		foreach (string platformName in platforms)
		{
		    if (platformName == Application.platform.ToString())
		    {
		        return true;
		    }
		}

		return false;
	}
}
