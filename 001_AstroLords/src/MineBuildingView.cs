/*
 * A mine building view that adjusts its animations when the shown base goes over or back under its
 * resource limit. InitView attaches a private observer to the shown base's resource observers and
 * forwards that observer's event to OnMineralsChanged. OnDestroy removes the observer from the
 * same base and unhooks the event.
 */
using UnityEngine;
using AstroLords.Player;
using AstroLords.Observers;
using AstroLords.Base;

public class MineBuildingView : Assets.Scripts.Base.Building {
	IReadonlyBaseModel _observedBase;
	MineralsObserver _mineralsObserver;
	
	bool _mineralsLimitShown;

	public override void InitView(long buildingId, long baseId, long playerId) {
		base.InitView(buildingId, baseId, playerId);
		
		UpdataMineralsAnimation();
		
		_observedBase = BaseView2.ShownBase;
		_mineralsObserver = new MineralsObserver();
		_observedBase.AddResourceObserver(_mineralsObserver);
		_mineralsObserver.OnMineralsChanged += OnMineralsChanged;
	}
	
	protected override void OnDestroy() {
		base.OnDestroy();
		
		if (_mineralsObserver != null) {
			if (_observedBase != null) {
				_observedBase.RemoveResourceObserver(_mineralsObserver);
			}
			
			_mineralsObserver.OnMineralsChanged -= OnMineralsChanged;
			_mineralsObserver = null;
		}
	}
	
	public void OnMineralsChanged() {
		UpdataMineralsAnimation();
	}

	void UpdataMineralsAnimation() {
		bool limitOverhead = BaseView2.ShownBase.IsOverlimit(EntityCategory.Resource);
		
		// Animations are adjusted only when the over-limit state flips. The flag starts false, so
		// a base that begins under its limit triggers nothing at first.
		if (limitOverhead == _mineralsLimitShown) {
			return;
		}
	
		_mineralsLimitShown = limitOverhead;
		AdjustAnimations(false);
	}
	
	class MineralsObserver : AstroLords.Observers.IObserver {
		public void UpdateData(AstroLords.Observers.IObservable data) {
			if (OnMineralsChanged != null) {
				OnMineralsChanged();
			}
		}
		
		public event System.Action OnMineralsChanged;
	}
}
