/*
 * Holds one advisor notification: its source, numeric and optional string id, message text and
 * advisor. The values are fixed at construction, and CanBeShown reports whether the current battle
 * state lets the notification appear.
 */
using UnityEngine;
using AstroLords.Quests;
using MiniJSON;

public class AdvisorNotificationModel
{
	public AdvisorNotificationModel(SourceType source, long id, string message, Advisors advisor, string stringId = null)
	{
		Source = source;
		Id = id;
		Message = message;
		Advisor = advisor;
		StringId = stringId;
	}

	public long Id { get; private set; }
	public string StringId { get; private set; }
	public string Message { get; private set; }
	public Advisors Advisor { get; private set; }
	public SourceType Source { get; private set; }

	public bool CanBeShown
	{
		get
		{
			// Outside a battle any notification may appear; once BattleClient.BattleEntered is
			// true, only Tutorial-sourced ones pass.
			return (!BattleClient.BattleEntered) || (Source == SourceType.Tutorial);
		}
	}

	public enum SourceType
	{
		Mail,
		GameEvent,
		MissionDeparture,
		BattleInvite,
		Tutorial,
		Alert
	}
}
