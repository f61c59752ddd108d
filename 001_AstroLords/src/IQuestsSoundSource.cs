/*
 * One event for a newly received quest, which passes a long value.
 */
using System;

public interface IQuestsSoundSource
{
	event Action<long> OnNewQuestReceived;
}
