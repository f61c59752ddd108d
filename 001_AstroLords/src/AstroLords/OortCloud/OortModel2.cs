/*
 * Keeps the current player's Oort-cloud data for one login session: other players' bases seen on
 * radar, nebulas, trade stations, and which radar hex and item the UI has selected. OnLogin must
 * run first, because it creates Instance and the lists that the instance members use. OnLogout
 * clears the observers, drops Instance, unsubscribes the handlers and clears both static
 * collections. UpdateObservedRadars makes Instance an observer of each base's radar, so that radar
 * changes, diplomacy events and mission events all reach this model's observers. Selection changes
 * go through two separate Observables, so views can follow the selection without getting data
 * notifications.
 */
using System;
using System.Collections.Generic;
using AstroLords.Domain.Diplomacy;
using AstroLords.Domain.Missions;
using AstroLords.Domain.OortCloud;
using AstroLords.Domain.Player;
using AstroLords.Observers;
using AstroLords.Player;
using AstroLords.Services;
using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Config;
using AstroLords.Base;

namespace AstroLords.OortCloud
{
	public class OortModel2 : Observable, IObserver
	{
		public OortModel2 ()
		{
		}

		/// <summary>
		/// Holds bases belonging to other players, added through CreateOrUpdateBase. It is created
		/// in OnLogin, so it is null until then.
		/// </summary>
		private List<DiplomacyBaseInfo> _asteroidsInRadars;
		
		/// <summary>
		/// Static, so it outlives Instance. It lists the radars that Instance currently observes
		/// and is emptied at both login and logout.
		/// </summary>
		private static List<RadarModel> _observedRadars = new List<RadarModel>();
		/// <summary>
		/// Caches the current player's own bases by id. GetBase fills it on first lookup, and only
		/// OnLogout empties it.
		/// </summary>
		private static Dictionary<long, DiplomacyBaseInfo> _ownAsteroidsDiplomacyBaseInfo = new Dictionary<long, DiplomacyBaseInfo>();

		private List<OortNebulaModel> _nebulas;
		private List<OortTradeStationModel> _tradeStations;
		
		/// <summary>
		/// Passes every change from an observed radar on to this model's observers.
		/// </summary>
		void IObserver.UpdateData (IObservable data)
		{
			NotifyObservers();
		}

		public static OortModel2 Instance
		{
			get; private set;
		}
		
		/// <summary>
		/// Each call subscribes both handlers again, so it is paired with OnLogout. It needs
		/// PlayerModel.CurrPlayer to be set, because it subscribes to that player's missions.
		/// </summary>
		public static void OnLogin()
		{
			Instance = new OortModel2();
			_observedRadars.Clear();
			DiplomacyService.OnDiplomacyChange += OnDiplomacyChanged;
			PlayerModel.CurrPlayer.Missions.OnMissionsChange += OnMissionsChanged;
			Instance._asteroidsInRadars = new List<DiplomacyBaseInfo>();
			Instance._nebulas = new List<OortNebulaModel>();
			Instance._tradeStations = new List<OortTradeStationModel>();
		}

		/// <summary>
		/// Works even when Instance or CurrPlayer is already null. The mission handler is removed
		/// only while a current player exists.
		/// </summary>
		public static void OnLogout()
		{
			if (Instance != null)
			{
				Instance.ClearObservers();
			}
			Instance = null;
			_observedRadars.Clear();
			DiplomacyService.OnDiplomacyChange -= OnDiplomacyChanged;
			if (PlayerModel.CurrPlayer != null)
			{
				PlayerModel.CurrPlayer.Missions.OnMissionsChange -= OnMissionsChanged;
			}
			_ownAsteroidsDiplomacyBaseInfo.Clear();
		}
		
		/// <summary>
		/// Works in two passes. The first pass adds radars of bases not yet observed. The second
		/// pass walks backward so that RemoveAt skips no entry, and it drops radars no base owns
		/// any more. For example, if the bases own radars A and B and the list holds A and C, B is
		/// added and C stops being observed.
		/// </summary>
		public static void UpdateObservedRadars()
		{
			foreach (var currBase in PlayerModel.CurrPlayer.Bases)
			{
				if (!_observedRadars.Contains(currBase.Starbase.RadarContents))
				{
					_observedRadars.Add(currBase.Starbase.RadarContents);
					currBase.Starbase.RadarContents.AddObserver(Instance);
				}
			}
			for (int i = _observedRadars.Count - 1; i >= 0; i--)
			{
				bool contains = false;
				foreach (var currBase in PlayerModel.CurrPlayer.Bases)
				{
					if (currBase.Starbase.RadarContents == _observedRadars[i])
					{
						contains = true;
						break;
					}
				}
				if (!contains)
				{
					_observedRadars[i].RemoveObserver(Instance);
					_observedRadars.RemoveAt(i);
				}
			}
		}
		
		public IEnumerable<DiplomacyBaseInfo> AsteroidsInRadars
		{
			get{ return _asteroidsInRadars; }
		}

		/// <summary>
		/// Removes only the first match found from the end of the list, comparing type, owner, id
		/// and string id. If nothing matches, nothing changes.
		/// </summary>
		public void RemoveBaseFromRadar(OortEntityType type, string ownerName, long id, string stringId)
		{
			for (int i = _asteroidsInRadars.Count - 1; i >= 0; i--)
			{
				var baseInfo = _asteroidsInRadars[i];
				if (OortAsteroidModel.CompareAsteroids(baseInfo.GetOortType(), baseInfo.relationship.getUserName, baseInfo.id, baseInfo.StringId, 
				                                       type, ownerName, id, stringId))
				{
					_asteroidsInRadars.RemoveAt(i);
					return;
				}
			}
		}
		
		private void AddBaseToRadar(DiplomacyBaseInfo updatedBase)
		{
			_asteroidsInRadars.Add(updatedBase);
		}
		
		private static void OnDiplomacyChanged(DiplomacyService.DiplomacyChangedReason reason)
		{
			Instance.NotifyObservers();
		}
		
		private static void OnMissionsChanged(MissionInfo mission)
		{
			Instance.NotifyObservers();
		}
		
		/// <summary>
		/// Looks in three places in turn. For the current player it uses the cache, creating and
		/// caching a DiplomacyOwnBaseInfo on the first request. For others it asks
		/// DiplomacyService, and then searches the radar list, which is the only step that uses
		/// stringId. Returns null if none of these find the base.
		/// </summary>
		public DiplomacyBaseInfo GetBase(string ownerName, long id, string stringId)
		{
			if (ownerName == PlayerModel.CurrPlayer.Name)
			{
				if (_ownAsteroidsDiplomacyBaseInfo.ContainsKey(id))
				{
					return _ownAsteroidsDiplomacyBaseInfo[id];
				}
				var ownBase = PlayerModel.CurrPlayer.GetBaseModel(id);
				var result = new DiplomacyOwnBaseInfo(id);
				_ownAsteroidsDiplomacyBaseInfo.Add(id, result);
				return result;
			}
			var diplomacyBase = DiplomacyService.instance.GetBase(ownerName, id);
			if (diplomacyBase != null)
			{
				return diplomacyBase;
			}
			foreach (var currBase in _asteroidsInRadars) 
			{
				if (OortAsteroidModel.CompareAsteroids(currBase.relationship.getUserName, currBase.id, currBase.StringId, 
				                                       ownerName, id, stringId))
				{
					return currBase;
				}
			}
			return null;
		}

		public void CreateOrUpdateBase(string ownerName, long id, string stringId, CommandData baseData)
		{
			var diplomacyBase = new DiplomacyBaseInfo(baseData, ownerName);
			CreateOrUpdateBase(ownerName, id, stringId, diplomacyBase);
		}

		/// <summary>
		/// Any existing radar entry for the same base is removed first, so a base never appears
		/// twice. The base is then added again unless it is the current player's own base with a
		/// known base model. The asserts reject names that contain spaces.
		/// </summary>
		public void CreateOrUpdateBase(string ownerName, long id, string stringId, DiplomacyBaseInfo updatedBase)
		{
			AppUtils.Assert(!ownerName.Contains(" "), "wrong player name");
			AppUtils.Assert(!updatedBase.relationship.getUserName.Contains(" "), "wrong player name");
			Instance.StartBatchChange();
			RemoveBaseFromRadar(updatedBase.GetOortType(), ownerName, id, stringId);
			bool isOwnBase = false;
			if ( (ownerName == PlayerModel.CurrPlayer.Name) &&
			    (PlayerModel.CurrPlayer.GetBaseModel(id) != null))
			{
				isOwnBase = true;
			}
			if (!isOwnBase)
			{
				AddBaseToRadar(updatedBase);
			}
			// The notification is raised between StartBatchChange and EndBatchChange.
			Instance.NotifyObservers();
			Instance.EndBatchChange();
		}

		public void UpdateNebulas(List<OortNebulaModel> updatedNebulas)
		{
			ListUtils.UpdateList(_nebulas, updatedNebulas);
		}

		/// <summary>
		/// A nebula with a matching NebulaId is updated in place rather than replaced, so the same
		/// object already placed in radar hexes by RadarModel shows the new data.
		/// </summary>
		public void AddOrUpdateNebula(OortNebulaModel nebula)
		{
			foreach (OortNebulaModel nebulaI in _nebulas)
			{
				if ( (nebulaI.NebulaId == nebula.NebulaId))
				{
					nebulaI.UpdateFrom(nebula);
					return;
				}
			}
			_nebulas.Add(nebula);
		}
		
		/// <summary>
		/// Does a linear search by id and returns null for an unknown id. RadarModel then creates a
		/// placeholder nebula.
		/// </summary>
		public OortNebulaModel GetNebula(string nebulaId)
		{
			foreach (OortNebulaModel nebula in _nebulas)
			{
				if (nebula.NebulaId == nebulaId)
				{
					return nebula;
				}
			}
			return null;
		}
		
		public IEnumerable<OortTradeStationModel> TradeStations
		{
			get { return _tradeStations; }
		}
		
		public void UpdateTradeStations(List<OortTradeStationModel> updatedTradeStations)
		{
			ListUtils.UpdateList<OortTradeStationModel>(_tradeStations, updatedTradeStations);
		}

		#region UI state
		
		/// <summary>
		/// -1 means nothing is selected, and Hex.GetItem returns null for it.
		/// </summary>
		private int _selectedItemInHex = -1;
		private Observable _selectedItemInHexObservable = new Observable();
		
		public int SelectedItemInHexInd
		{
			get { return _selectedItemInHex; }
		}

		public void AddSelectedItemInHexObserver(IObserver observer)
		{
			_selectedItemInHexObservable.AddObserver(observer);
		}

		public void RemoveSelectedItemInHexObserver(IObserver observer)
		{
			_selectedItemInHexObservable.RemoveObserver(observer);
		}

		/// <summary>
		/// Observers are notified only when the index changes, or always when forceUpdate is set.
		/// </summary>
		public void SetSelectedItemInHex(int ind, bool forceUpdate)
		{
			if ((ind == _selectedItemInHex) && !forceUpdate)
			{
				return;
			}
			_selectedItemInHex = ind;
			_selectedItemInHexObservable.NotifyObservers();
		}

		private int _inspectedHexInd = -1;
		private Observable _selectedHexObservable = new Observable();

		public int SelectedHexInd
		{
			get{ return _inspectedHexInd; }
		}
		
		public void AddSelectedHexObserver(IObserver observer)
		{
			_selectedHexObservable.AddObserver(observer);
		}
		
		public void RemoveSelectedHexObserver(IObserver observer)
		{
			_selectedHexObservable.RemoveObserver(observer);
		}
		
		/// <summary>
		/// The item index is applied first, and may notify its own observers, even when the hex
		/// stays the same. For example, picking item 2 in hex 5 while hex 5 is already selected
		/// notifies only the item observers.
		/// </summary>
		public void SetSelectedHexInd(int hexInd, int indInHex, bool forceUpdate)
		{
			Instance.SetSelectedItemInHex(indInHex, forceUpdate);
			if ((hexInd == _inspectedHexInd) && !forceUpdate)
			{
				return;
			}
			_inspectedHexInd = hexInd;
			_selectedHexObservable.NotifyObservers();
		}
		
		/// <summary>
		/// Reads from the radar of the base BaseView2 is currently showing. It returns null for
		/// index -1 or an index past the end.
		/// </summary>
		public RadarModel.Hex SelectedHex
		{
			get{ return BaseView2.ShownBase.Starbase.RadarContents.GetHexByInd(Instance.SelectedHexInd); }
		}

		/// <summary>
		/// Returns null when no hex is selected or when the item index is -1 or past the end of the
		/// hex's items.
		/// </summary>
		public OortEntityModel SelectedItemInHex
		{
			get { 
				var hex = SelectedHex;
				if (hex == null)
				{
					return null;
				}
				return hex.GetItem(SelectedItemInHexInd); 
			}
		}
		
		#endregion
	}
}
