/*
 * Two events with no data, one for a won battle and one for a lost one.
 */
using System;

public interface IBattleResultSoundSource
{
	event Action OnBattleResultWin;

	event Action OnBattleResultDefeat;
}
