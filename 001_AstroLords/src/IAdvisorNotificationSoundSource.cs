/*
 * Events with no data for battle invites, tutorial tips and mail reads, which sound listeners can
 * subscribe to.
 */
using System;

public interface IAdvisorNotificationSoundSource
{
	event Action OnInviteToBattleSound;

	event Action OnTutorialTipSound;

	event Action OnMailReadSound;
}
