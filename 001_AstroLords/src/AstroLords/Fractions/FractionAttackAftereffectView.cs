/*
 * Shows one attack aftereffect on the player: the fraction that caused it, whether it is an own,
 * bonus or penalty effect, the buffs it carries, and a countdown to its end. Update refreshes the
 * countdown each time the remaining time crosses a 1000-tick boundary.
 */
using System.Collections.Generic;
using AstroLords.Buffs;
using AstroLords.Fractions;
using Assets.Scripts.AstroLords.Config;

namespace AstroLords.Fractions
{
	public class FractionAttackAftereffectView : UnityEngine.MonoBehaviour
	{
		[UnityEngine.SerializeField]
		UnityEngine.GameObject _mainBuffsParent = null;

		[UnityEngine.SerializeField]
		UnityEngine.GameObject _bonusBuffsParent = null;

		[UnityEngine.SerializeField]
		UnityEngine.GameObject _penaltyBuffsParent = null;

		[UnityEngine.SerializeField]
		FractionConfigView _sourceFractionView = null;

		[UnityEngine.SerializeField]
		UILabel _remainingTime = null;

		long _prevShownTime;

		[UnityEngine.SerializeField]
		UITable _buffsTable = null;

		[UnityEngine.SerializeField]
		UnityEngine.GameObject _noBuffsParent = null;

		[UnityEngine.SerializeField]
		UnityEngine.GameObject _ownBuffsBlockedByAttackParent = null;

		[UnityEngine.SerializeField]
		UnityEngine.GameObject _ownBuffsBlockedByChangingParent = null;

		[UnityEngine.SerializeField]
		BuffView _buffPrefab = null;

		public FractionModel.AttackAfterEffect _data;

		List<BuffView> _shownBuffs = new List<BuffView>();
		public void Show(FractionModel.AttackAfterEffect data)
		{
			_data = data;
			// Only one of the three type headers is active for OWN, BONUS or PENALTY, and NONE
			// leaves all three hidden.
			_mainBuffsParent.SetActive(data.Type == FractionsConfig.BuffType.OWN);
			_bonusBuffsParent.SetActive(data.Type == FractionsConfig.BuffType.BONUS);
			_penaltyBuffsParent.SetActive(data.Type == FractionsConfig.BuffType.PENALTY);
			_sourceFractionView.Show(data.FractionName);

			// With EndTime -1 the countdown is hidden, and this is also the only case in which an
			// OWN effect lists its buffs.
			_remainingTime.gameObject.SetActive(data.EndTime != -1);

			if (_buffsTable != null)
			{
				_buffPrefab.gameObject.SetActive(false);
				int shownCount = _data.Buffs.Count;
				//user can't recieve own buffs in fraction attack after effects
				//user can only lose own buffs if it's not blocked by attack cooldown
				if (_data.Type == FractionsConfig.BuffType.OWN && _data.EndTime != -1)
				{
					shownCount = 0;
				}
				AppUtils.AdjustViewsCount(_shownBuffs, _buffsTable.gameObject, _buffPrefab, shownCount);
				for (int ind = 0; ind < shownCount; ind ++)
				{
					_shownBuffs[ind].Show(_data.Buffs.GetValue(ind));
				}

				// Example: an OWN effect with two buffs and an end time gives shownCount 0, so
				// neither the list nor the empty marker shows. The blocked-by-changing marker then
				// appears when BlockedBychangingFractionOrAttack is true, and the
				// blocked-by-attack marker appears otherwise.
				_noBuffsParent.gameObject.SetActive(_data.Buffs.Count == 0);
				_ownBuffsBlockedByAttackParent.gameObject.SetActive(_data.Buffs.Count > 0 && shownCount == 0 && !_data.BlockedBychangingFractionOrAttack);
				_ownBuffsBlockedByChangingParent.gameObject.SetActive(_data.Buffs.Count > 0 && shownCount == 0 && _data.BlockedBychangingFractionOrAttack);

				_buffsTable.repositionNow = true;
			}
		}

		void Update()
		{
			// Nothing runs until Show has set the data.
			if (_data == null)
				return;

			long timeRemain = _data.EndTime - AppGlobalVariables.ServerTick;
			// Comparing whole thousands avoids rewriting the label every frame. 5999 and 5000 both
			// give 5 and are skipped, while 4999 gives 4 and refreshes.
			if (_prevShownTime / 1000 != timeRemain / 1000)
			{
				_prevShownTime = timeRemain;
				_remainingTime.text = timeRemain.ToDayHourMinutesSecondsString();
			}
		}
	}
}
