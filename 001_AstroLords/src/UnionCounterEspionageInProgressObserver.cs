/*
 * Binds a counter-espionage-on-ally mission to the view. Init hooks OnUpdate to a once-a-second
 * timer and Dealloc removes it. Each data change runs OnUpdate once and shows the optional reject
 * button only while the mission is moving to its destination.
 */
using AstroLords.Domain.Missions;
using AstroLords.Domain.Navigation;
using Assets.Scripts.Utilities;
using UnityEngine;

public class UnionCounterEspionageInProgressObserver : BaseRecursiveDataTypeObserverBehaviour<CounterEspionageOnAllyMissionInfo>
{
	[SerializeField] private UILabel	_timeLeft;
	[SerializeField] private GameObject _rejectButton;
	
	public override void Init()
	{
		SingleTimer.Instance.OnceASecond += OnUpdate;
		base.Init();
	}

	public override void Dealloc()
	{
		_timeLeft = null;
        SingleTimer.Instance.OnceASecond -= OnUpdate;
		base.Dealloc();
	}

	protected override void DataHasChanged(string key, CounterEspionageOnAllyMissionInfo data)
	{
		base.DataHasChanged(key, data);
		OnUpdate();
		if (_rejectButton != null)
		{
			GameObjectUtils.setActive(_rejectButton, data.status == CounterEspionageStatus.MOVING_TO_DESTINATION);
		}
	}

	private void OnUpdate()
	{
		if (GetData == null)
		{
			return;
		}
	}
}
