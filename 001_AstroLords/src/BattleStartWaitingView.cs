/*
 * A popup shown while a battle is starting that cycles random localized tips. Show does nothing if
 * the popup is already open, a battle has been entered, or popups are not ready. Alerts are turned
 * off while it is enabled.
 */
using UnityEngine;

public class BattleStartWaitingView : MonoBehaviour
{
	static bool _opened;

	[SerializeField]
	UILabel _tipLabel;
	[SerializeField]
	ParticleSystem _showTextParticles;

	float _tipDelay = 4.0f;
	float _tipTimer;
	int _tipIndex;
	int _tipsCount;

	public static void Show()
	{
		Debug.Log("BattleStartWaitingView.Show");
		if (_opened)
			return;

		if (BattleClient.BattleEntered)
			return;

		if (!PopUpController.Instance.PopupsInitedNotBetweenScene)
			return;
		PopUpController.Instance.showPopUp("Battle/BattleStartWaiting").GetComponent<BattleStartWaitingView>();
	}

	void OnEnable()
	{
		_opened = true;
		_tipTimer = _tipDelay;
		_tipsCount = GetTipsCount();
		AlertsManager.SetEnabled(false);
	}

	void OnDisable()
	{
		Debug.Log("BattleStartWaitingView.OnDisable");
		_opened = false;
		AlertsManager.SetEnabled(true);
	}

	void Update()
	{
		if (_tipTimer >= _tipDelay)
		{
			// Random.Range with integer bounds excludes the upper bound. With tips 1 to 5 defined,
			// the count is 6, so an index from 1 to 5 is picked.
			_tipIndex = Random.Range(1, _tipsCount);
			_tipLabel.text = AstroLordsLocalization.getFormat("WAITING_BATTLE_TIP_{0}", _tipIndex);
			iTween.ScaleFrom(_tipLabel.gameObject, Vector3.zero, 1.0f);
			_showTextParticles.Play(true);
			_tipTimer = 0.0f;
		}
		_tipTimer += Time.deltaTime;
	}

	/// <summary>
	/// Returns the first index whose key has no translation, detected by the lookup returning the
	/// key itself. If tips 1 to 99 all exist it returns 100.
	/// </summary>
	int GetTipsCount()
	{
		int i = 1;
		for ( ; i < 100; ++i)
		{
			string key = string.Format("WAITING_BATTLE_TIP_{0}", i);
			string value = AstroLordsLocalization.getValue( key );
			if ( value == key)
				return i;
		}
		return i;
	}
}
