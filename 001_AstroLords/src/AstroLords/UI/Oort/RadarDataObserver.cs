/*
 * Lays out a hexagonal grid of sector views sized by the radar range, passes each view its sector
 * data, and turns a touch release into a sector sent to a message receiver. Init records the
 * back's starting scale and creates the key-to-view map, and Dealloc clears both the map and the
 * static Instance. When a new RadarInfo arrives with a different range, buildRadar hides every
 * existing view and positions and shows the ones inside the new radius, cloning the prefab only
 * for keys not yet in the map. Send projects the touch into hex rows and columns relative to the
 * collider centre and asks the data for the sector there.
 */
using System.Collections.Generic;

using AstroLords.Domain.OortCloud;
using AstroLords.Tutorial;
using AstroLords.OortCloud;

using UnityEngine;

namespace AstroLords.UI.Oort
{
	public class RadarDataObserver : BaseDataTypeObserverBehaviour<RadarInfo>
	{
		[SerializeField]
		Transform _prefab;
		
		[SerializeField]
		Transform _radarBack;
		
		[SerializeField]
		Transform _hexContainer;
		
		[SerializeField]
		string _functionName;

		Vector3 _localScaleRadarBack;
		
		int _radarRadius;
		
		Dictionary<string, BaseObserverBehaviour> _sectorsMap;
		
		public static RadarDataObserver Instance { get; private set; }
		
		public override void Init()
		{
			// The starting scale is kept because buildRadar sets the back and the collider to 2 ×
			// radius times this value on every rebuild.
			_localScaleRadarBack = _radarBack.localScale;
			// DataHasChanged and buildRadar both read _sectorsMap, so it is created before the
			// base initialisation.
			_sectorsMap = new Dictionary<string, BaseObserverBehaviour>();
			base.Init();
			Instance = this;
		}
		
		public override void Dealloc()
		{
			Instance = null;
			
			_sectorsMap.Clear();
			_sectorsMap = null;
			
			base.Dealloc();
		}
		
		protected override void DataHasChanged(string key, RadarInfo data)
		{
			base.DataHasChanged(key, data);
			
			if(null == data)
			{
				return;
			}
			
			// _radarRadius starts at 0, so the first non-zero range builds the grid, while a range
			// of 0 never does.
			if(_radarRadius != data.radarRange)
			{
				buildRadar(data.radarRange);
			}
			
			BaseObserverBehaviour oobetsc_;
			// With IsDataChanged every sector is pushed, otherwise only the changed ones; sectors
			// whose key has no view in the grid are skipped.
			foreach(RadarSectorInfo rsi_ in (IsDataChanged) ? data.sectors : data.getChangedSectors)
			{
				if(false == _sectorsMap.ContainsKey(OortUtils.keyBySector(rsi_)))
				{
					continue;
				}
				
				oobetsc_ = _sectorsMap[OortUtils.keyBySector(rsi_)];
				oobetsc_.DataChanged(oobetsc_.Key, rsi_);
			}
			
			// Dragging the radar is allowed only when the range is 4 or more.
			GetComponent<UIDragObject>().enabled = (data.radarRange >= 4);
		}
		
		void buildRadar(int radarRadius)
		{
			// Views are reused, never destroyed, so all are hidden first; after a shrink, those
			// outside the new radius stay hidden.
			foreach(BaseObserverBehaviour oobetsc_ in _sectorsMap.Values)
			{
				GameObjectUtils.setActive(oobetsc_.gameObject, false);
			}
			_radarRadius = radarRadius;
			
			// The template is active only while the grid is built and is hidden again at the end.
			GameObjectUtils.setActive(_prefab, true);
			GameObjectUtils.setActive(_radarBack, true);
			
			float valueChangerX_ = OortConstants.kHexSize.x / 2f;
			// Starts at 2r+2 and drops by one at the top of each row, so row 0 holds 2r+1 hexes
			// and each further row one fewer.
			int countHexsInCurrRow_ = (radarRadius * 2) + 2;
			
			int t_, x_, startTrend_, finishTrend_;
			Transform t1_;
			
			for(int r_ = 0; r_ < radarRadius + 1; r_++)
			{
				countHexsInCurrRow_--;
				// Row 0 runs once with trend 0, and every other row runs twice, with trend -1 and
				// +1, mirroring it above and below. For radius 2 that is 5 + 2×4 + 2×3 = 19 hexes.
				startTrend_ = (r_ == 0) ? 0 : -1;
				finishTrend_ = (r_ == 0) ? 0 : 1;
				for(int counterHex_ = 0; counterHex_ < countHexsInCurrRow_; counterHex_++)
				{
					for(int trend_ = startTrend_; trend_ <= finishTrend_; trend_ += 2)
					{
						// Centres the row: with 5 hexes x runs from ceil(-2.5) = -2 to 2, with 4
						// hexes from -2 to 1.
						x_ = Mathf.CeilToInt(-countHexsInCurrRow_ * 0.5f) + counterHex_;
						t_ = r_ * trend_;
						if(false == _sectorsMap.ContainsKey(OortUtils.keyBySector(x_, t_)))
						{
							t1_ = ClassUtils.Instantiate(_prefab, false) as Transform;
							t1_.name = string.Format("{0}_{1}", t_, x_);
							t1_.parent = _hexContainer;
							t1_.localScale = Vector3.one;
							
							_sectorsMap.Add(OortUtils.keyBySector(x_, t_), t1_.GetComponent<BaseObserverBehaviour>());
						}
						t1_ = _sectorsMap[OortUtils.keyBySector(x_, t_)].transform;
						
						// Each row shifts right by half a hex width per row index, and its height
						// is trend × row × hex height.
						t1_.localPosition = new Vector3(valueChangerX_ * r_ + (counterHex_ + 1) * OortConstants.kHexSize.x, trend_ * r_ * OortConstants.kHexSize.y, 0f);
						GameObjectUtils.setActive(t1_.gameObject, true);
					}
				}
			}
			GameObjectUtils.setActive(_prefab, false);
			
			// Container and back are offset by (radius+1) hex widths in opposite directions.
			_hexContainer.localPosition = new Vector3(-1f * (OortConstants.kHexSize.x * (radarRadius + 1)), transform.position.y, 10f);
			_radarBack.localPosition = new Vector3(OortConstants.kHexSize.x * (radarRadius + 1), transform.position.y, 0f);
			
			_radarBack.localScale = _localScaleRadarBack * 2f * radarRadius;
			(base.collider as BoxCollider).size = _localScaleRadarBack * 2f * radarRadius;
		}
		
		void OnPress(bool isPressed)
		{
			if(false == enabled)
			{
				return;
			}
			
			if(false == isPressed)
			{
				Send();
			}
		}
		
		void Send()
		{
			if(null == GetData)
			{
				return;
			}
			
			// Hex size in world units, including the parent scale, is turned into pixels as the
			// difference of two projected points.
			Vector3 hexSize_ = new Vector3(OortConstants.kHexSize.x * transform.lossyScale.x, OortConstants.kHexSize.y * transform.lossyScale.y, 0f);
			hexSize_ = UICamera.currentCamera.WorldToScreenPoint(hexSize_) - UICamera.currentCamera.WorldToScreenPoint(Vector3.zero);
			
			Vector3 d_ = collider.bounds.center;
			// The collider centre gets the camera distance as z so that WorldToScreenPoint
			// projects it at the radar's depth.
			d_.z = Mathf.Abs(transform.position.z - UICamera.currentCamera.transform.position.z);
			d_ = UICamera.currentCamera.WorldToScreenPoint(d_);
			d_.x = UICamera.currentTouch.pos.x - d_.x;
			d_.y = UICamera.currentTouch.pos.y - d_.y;
			// Row is the touch offset rounded to the nearest hex height; even rows then add half a
			// hex width before the column is floored. With 40×30 pixel hexes, an offset of (50,20)
			// gives row floor(35/30)=1, odd, so column floor(50/40)=1; an offset of (10,5) gives
			// row 0, even, so column floor(30/40)=0.
			d_.y = Mathf.Floor((d_.y + hexSize_.y * .5f) / hexSize_.y);
			float corY_ = (d_.y % 2f == 0f) ? hexSize_.x * .5f : 0f;
			d_.x = Mathf.Floor((d_.x + corY_) / hexSize_.x);
			
			RadarSectorInfo rsi_ = GetData.getSectorByCoord(d_);
			
			if(null == rsi_)
			{
				return;
			}
			// Nothing is sent without a function name or a receiver.
			if(string.IsNullOrEmpty(_functionName) || null == AppFacade.UiSendMessageReceiver)
			{
				return;
			}
			AppFacade.UiSendMessageReceiver.SendMessage(_functionName, rsi_, SendMessageOptions.DontRequireReceiver);
		}
	}
}
