/*
 * A single event with no data for each newly received incoming attack.
 */
using System;

public interface IIncomingAtackSoundSource
{
	event Action OnNewIncomingAtackReceived;
}
