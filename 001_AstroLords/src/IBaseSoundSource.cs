/*
 * Events with no data for building start, finish and destruction, and for conveyor start and
 * finish.
 */
using System;

public interface IBaseSoundSource
{
	event Action OnBuildingStarted;

	event Action OnBuildingFinished;

	event Action OnBuildingDestoyed;

	event Action OnStartConveyor;

	event Action OnFinishConveyor;
}
