/*
 * Premium service button whose service name comes from the inspector. On enable it calls Init with
 * the base id from SetBaseId or, when not base related, with the current battle general id. On
 * disable it calls Destroy.
 */
using UnityEngine;


public class EnablePremiumServiceButtonByName : EnablePremiumServiceButton
{
	[SerializeField]
	string _premumServiceName;
	[SerializeField]
	bool _baseRelated;

	long _baseId;


	protected override string GetObservedServiceName()
	{
		return _premumServiceName;
	}


	public void SetBaseId(long baseId)
	{
		_baseId = baseId;

		UpdateView();
	}

	void UpdateView()
	{
		if(_baseRelated)
		{
			Init(_baseId, true);
		}
		else
		{
			Init(BattleClient.CurrentGeneralIdForBattle, false);
		}
	}

	void OnEnable()
	{
		UpdateView();
	}

	void OnDisable()
	{
		Destroy();
	}
}
