/*
 * Two events with no data, one for science starting and one for science finishing.
 */
using System;

public interface IScienceSoundSource
{
	event Action OnScienceStarted;

	event Action OnScienceFinished;
}
