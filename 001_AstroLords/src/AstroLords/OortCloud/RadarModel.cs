/*
 * Holds the radar contents of one base: a list of hexes (sectors), each holding Oort entities.
 * DeserializeRadar builds the model from server data and sorts the hexes by index, so list
 * position follows index order, and index lookups read by position. UpdateRadarMultiplayerContents
 * later merges server asteroid and nebula data, diplomacy asteroids and nearby trade stations into
 * the hexes. The event methods (inspection, exploration, asteroid jump) change single hexes and
 * notify observers. Two timestamps record the last single-player and multiplayer content updates,
 * and ForceRadarUpdate sets both to zero. Outside code sees hexes only through the read-only Hex
 * interface, while the private RadarHex class is changed directly here.
 */
using System;
using System.Collections.Generic;
using Astrolords.Datatypes;
using AstroLords.Base;
using AstroLords.Domain.Diplomacy;
using AstroLords.Domain.Missions;
using AstroLords.Domain.OortCloud;
using AstroLords.Player;
using AstroLords.Services;
using Assets.Scripts.AstroLords.Config;
using System.Text;
using AstroLords.Observers;

namespace AstroLords.OortCloud
{
	public class RadarModel : Observable
	{
		public interface Hex
		{
			IEnumerable<OortEntityModel> Items{ get; }

			int ItemsCount{ get; }

			bool Inspected{ get; }

			int Index{ get; }

			long Id{ get; }

			OortLocationModel CalcCenterCoo();

			OortEntityModel FirstSelectableItem{ get; }

			bool IsInspecting{ get; }

			bool IsExplored{ get; }

			OortEntityModel GetItem(int ind);

			OortExploredEntity GetExploredItem();

			int GetItemInd(OortEntityModel model);

			bool Contains(OortEntityModel model);

			long DelayedInspectionEndTime{ get; }
		}

		/// <summary>
		/// A mutable hex. RadarModel changes its items list and its inspected flag directly.
		/// </summary>
		private class RadarHex : Hex
		{
			public List<OortEntityModel> items;
			public bool inspected;
			public int index;
			private long _radarBaseId;

			/// <summary>
			/// Stores the list it is given rather than a copy, so DeserializeHex can fill the items
			/// after the hex exists.
			/// </summary>
			public RadarHex(long radarBaseId, long id, int index, List<OortEntityModel> items,
			                bool inspected, bool explored, long delayedInspectionEndTime)
			{
				Id = id;
				this.index = index;
				this.items = items;
				this.inspected = inspected;
				this._radarBaseId = radarBaseId;
				IsExplored = explored;
				DelayedInspectionEndTime = delayedInspectionEndTime;
			}
			
			public OortEntityModel GetItem(int ind)
			{
				if ( (ind == -1) || (ind >= items.Count))
				{
					return null;
				}
				return items[ind];
			}
			
			/// <summary>
			/// Matches with Equals, so OortEntityModel's equality decides what counts as a match.
			/// Returns the first matching index, or -1 for null or when no item matches.
			/// </summary>
			public int GetItemInd(OortEntityModel model)
			{
				if (model == null)
				{
					return -1;
				}
				for (int i = 0; i < items.Count; i++)
				{
					if (model.Equals(items[i]))
					{
						return i;
					}
				}
				return -1;
			}

			/// <summary>
			/// Returns the first OortExploredEntity in list order, such as the one
			/// OnHexExploredByMission adds.
			/// </summary>
			public OortExploredEntity GetExploredItem()
			{
				for (int i = 0; i < items.Count; i++)
				{
					var model = items[i] as OortExploredEntity;
					if (model != null)
					{
						return model;
					}
				}
				return null;
			}

			public bool Contains(OortEntityModel model)
			{
				return GetItemInd(model) != -1;
			}

			#region Hex interface
			
			public int ItemsCount
			{
				get { return items.Count; }
			}

			/// <summary>
			/// Returns the first item, in list order, whose IsSelectableInRadar is true, or null if
			/// there is none.
			/// </summary>
			public OortEntityModel FirstSelectableItem
			{
				get {
					foreach (var item in items)
					{
						if (!item.IsSelectableInRadar)
						{
							continue;
						}
						return item;
					}
					return null;
				}
			}

			public bool IsInspecting 
			{
				get; set;
			}

			public bool IsExplored
			{
				get; set;
			}

			public long Id 
			{ 
				get; private set; 
			}

			public IEnumerable<OortEntityModel> Items
			{
				get { return items; }
			}

			public bool Inspected
			{
				get { return inspected; }
			}

			public int Index
			{
				get { return index; }
			}
			
			public long DelayedInspectionEndTime 
			{
				get; set;
			}

			/// <summary>
			/// Needs the current player to have a base with _radarBaseId, because the center is
			/// computed from that base's location and this hex's index.
			/// </summary>
			public OortLocationModel CalcCenterCoo()
			{
				var base_ = PlayerModel.CurrPlayer.GetBaseModel(_radarBaseId);
				return GeometryUtils.GetRadarHexCenter(base_.Location, index);
			}
						
			#endregion

			/// <summary>
			/// Builds a new item list that holds the same entity objects, so the entities
			/// themselves are shared with the original.
			/// </summary>
			public RadarHex Clone()
			{
				var resultItems = new List<OortEntityModel>();
				foreach (var item in items)
				{
					resultItems.Add(item);
				}
				return new RadarHex(_radarBaseId, Id, index, resultItems, inspected, IsExplored, DelayedInspectionEndTime);
			}
			
			/// <summary>
			/// The "i" and "e" flags are false when absent. Items whose deserialization returns
			/// null are skipped. Each item gets the hex being built, so entities can refer to their
			/// parent hex.
			/// </summary>
			public static RadarHex DeserializeHex(CommandData data, long baseId)
			{
				long id = data.GetLong("id");
				int ind = data.GetInt("index");
				bool inspected = data.ContainsKey("i") && data.GetBool("i");
				bool explored = data.ContainsKey("e") && data.GetBool("e");

				List<OortEntityModel> items = new List<OortEntityModel>();
				var resultHex = new RadarHex(baseId, id, ind, items, inspected, explored, RadarView.GetDelayedInspectionRandomEndTime());

				if (data.ContainsKey("items"))
				{
					var list = data.GetArray("items");
					foreach (CommandData itemParams in list)
					{
						var model = OortEntityModel.Deserialize(itemParams, resultHex);
						if (model == null) 
						{
							continue;
						}
						items.Add(model);
					}
				}
				return resultHex;
			}
			
			public override string ToString()
			{
				var str = new StringBuilder();
				foreach (var item in items)
				{
					str.AppendLine(item.ToString() + ",");
				}
				return string.Format("[RadarHex: Ind={2}, Id={4}, Insp={1}, Items={3}:{0}]", str.ToString(), Inspected, Index, items.Count, Id);
			}
		}
		
		private RadarModel(long baseId, List<RadarHex> hexes, long lastUpdateSingleplayerTime, long lastUpdateMultiplayerContentTime)
		{
			BaseId = baseId;
			this.hexes = hexes;
			LastUpdateSingleplayerTime = lastUpdateSingleplayerTime;
			LastUpdateMultiplayerContentTime = lastUpdateMultiplayerContentTime;
		}

		#region public interface
		
		/// <summary>
		/// ConvertAll builds a new list on each access, so callers cannot change the internal list,
		/// and every loop over Hexes allocates.
		/// </summary>
		public IEnumerable<Hex> Hexes
		{
			get { return hexes.ConvertAll<Hex>(x => x); }
		}

		public int HexesCount
		{
			get { return hexes.Count; }
		}

		public Hex GetHexByInd(int ind)
		{
			return GetHexByIndPrivate(ind);
		}

		/// <summary>
		/// Looks up by list position, not by server id. Index -1 or past the end gives null.
		/// </summary>
		private RadarHex GetHexByIndPrivate(int ind)
		{
			if ((ind == -1) || (ind >= hexes.Count))
			{
				return null;
			}
			return hexes[ind];
		}

		public Hex GetHexById(long hexId)
		{
			return GetHexByIdPrivate(hexId);
		}

		/// <summary>
		/// Does a linear search by server hex id and returns null if no hex has that id.
		/// </summary>
		private RadarHex GetHexByIdPrivate(long hexId)
		{
			foreach (var h in hexes)
			{
				if (h.Id == hexId)
				{
					return h;
				}
			}
			return null;
		}
		
		/// <summary>
		/// Takes the other model's hex list itself, so later changes to hexes through either model
		/// affect both.
		/// </summary>
		public void UpdateFrom(RadarModel updatedModel)
		{
			BaseId = updatedModel.BaseId;
			hexes = updatedModel.hexes;
			LastUpdateSingleplayerTime = updatedModel.LastUpdateSingleplayerTime;
			LastUpdateMultiplayerContentTime = updatedModel.LastUpdateMultiplayerContentTime;
		}

		public long BaseId
		{
			get;
			private set;
		}
 
		public long LastUpdateSingleplayerTime
		{
			get;
			private set;
		}
		
		public long LastUpdateMultiplayerContentTime
		{
			get;
			private set;
		}
		
		public void OnStarbaseSwitchCompleted()
		{
			ForceRadarUpdate();
		}
		
		public void OnStarbaseRadarRadiusChanged()
		{
			ForceRadarUpdate();
		}
		
		/// <summary>
		/// This is the only one of these four handlers that also notifies observers.
		/// </summary>
		public void OnAsteroidJumped()
		{
			ForceRadarUpdate();
			NotifyObservers();
		}
		
		public void OnMissionBattleFinished()
		{
			ForceRadarUpdate();
		}

		/// <summary>
		/// Zeroes both update times, the same multiplayer value that a freshly deserialized model
		/// has.
		/// </summary>
		private void ForceRadarUpdate()
		{
			LastUpdateMultiplayerContentTime = 0;
			LastUpdateSingleplayerTime = 0;
		}
		
		/// <summary>
		/// Has no null check, so hexId must belong to a hex on this radar.
		/// </summary>
		public void AddExplorationResult(OortEntityModel foundEntity, long hexId)
		{
			var hex = GetHexByIdPrivate(hexId);
			hex.items.Add(foundEntity);
			NotifyObservers();
		}
		
		/// <summary>
		/// Unknown hex ids are ignored without notifying anyone.
		/// </summary>
		public void OnHexInspectionStarted(long hexId)
		{
			var hex = GetHexByIdPrivate(hexId);
			if (hex == null)
			{
				return;
			}
			hex.IsInspecting = true;
			NotifyObservers();
		}

		/// <summary>
		/// Clears IsInspecting and marks the hex as inspected. Unknown ids are ignored.
		/// </summary>
		public void OnHexInspectionEnded(long hexId)
		{
			var hex = GetHexByIdPrivate(hexId);
			if (hex == null)
			{
				return;
			}
			hex.IsInspecting = false;
			hex.inspected = true;
			NotifyObservers();
		}
		
		/// <summary>
		/// Marks the hex explored and removes its first OortExplorableModel. For result NOTHING
		/// nothing is added. For an alien or empty asteroid, the radar of the player's base with
		/// BaseId is reset through ForceRadarUpdate. Any other type adds an OortExploredEntity.
		/// Observers are notified even if the hex is not found.
		/// </summary>
		public void OnHexExploredByMission(ExplorationMissionInfo mission)
		{
			long hexId = mission.destination.id;
			var type = mission.result.type;
			var hex = GetHexByIdPrivate(hexId);
			if (hex != null)
			{
				hex.IsInspecting = false;
				hex.IsExplored = true;
				OortExplorableModel itemToRemove = null;
				foreach (var item in hex.items)
				{
					itemToRemove = item as OortExplorableModel;
					if (itemToRemove != null)
					{
						break;
					}
				}
				if (itemToRemove != null)
				{
					hex.items.Remove(itemToRemove);
				}
				if (type != OortEntityType.NOTHING)
				{
					if ( (type == OortEntityType.ALIEN_ASTEROID) || (type == OortEntityType.EMPTY_ASTEROID))
					{
						PlayerModel.CurrPlayer.GetBaseModel(BaseId).Starbase.RadarContents.ForceRadarUpdate();
					} 
					else
					{
						hex.items.Add(new OortExploredEntity(type, hex));
					}
				}
			}
			NotifyObservers();
		}

		/// <summary>
		/// Hexes are sorted by index so that GetHexByInd can read by position. The single-player
		/// time is set to serverTime, and the multiplayer time starts at 0.
		/// </summary>
		public static RadarModel DeserializeRadar(long baseId, CommandData radarData, long serverTime)
		{
			var deserializedHexes = new List<RadarHex>();
			if (radarData.ContainsKey("sectors"))
			{
				var deserializedData = radarData.GetArray("sectors");
				foreach (CommandData currHex in deserializedData)
				{
					var resultHex = RadarHex.DeserializeHex(currHex, baseId);
					deserializedHexes.Add(resultHex);
				}
			}
			deserializedHexes.Sort( delegate (RadarHex hex1, RadarHex hex2)
		  	{
				return hex1.index.CompareTo(hex2.index);
		  	});
			long serverTicks = serverTime;
			var resultModel = new RadarModel(baseId, deserializedHexes, serverTicks, 0);

			return resultModel;
		}

		/// <summary>
		/// True when GetClosestHexInd finds a hex within the 0.3 threshold from this base, so
		/// far-away diplomacy asteroids and trade stations stay off the radar.
		/// </summary>
		private bool ShouldBeAddedToRadarFromOtherSources(IReadonlyOortLocationModel objectPos)
		{
			return GeometryUtils.GetClosestHexInd(PlayerModel.CurrPlayer.GetBaseModel(BaseId).Location, objectPos, hexes.Count, AddingToRadarDistanceTreshold) != -1;
		}

		private const float AddingToRadarDistanceTreshold = 0.3f;

		/// <summary>
		/// Works in these steps: parse the server asteroids and nebula sectors, add the own base
		/// and nearby diplomacy asteroids, strip old multiplayer items from the hexes, merge old
		/// asteroids with the new data, place the asteroids in their closest hexes, then add
		/// nebulas and nearby trade stations, and finally stamp the time and notify.
		/// </summary>
		public void UpdateRadarMultiplayerContents(CommandData data, long serverTime)
		{
			var basePos = PlayerModel.CurrPlayer.GetBaseModel(BaseId);

			var radarAsteroidsData = data.GetArray("data");
			List<OortAsteroidModel> resultAsteroids = new List<OortAsteroidModel>();
			var nebulaPositions = new Dictionary<string, List<int>>();
			foreach (CommandData baseData in radarAsteroidsData)
			{
				var itemsData = baseData.GetArray("items");
				long sectorId = baseData.GetLong("sectorId");
				var sector = GetHexByIdPrivate(sectorId);
				// An unknown sector gives -1. The asteroid then keeps its location, and nebula
				// entries with -1 are skipped later.
				int sectorInd = sector != null ? sector.index : -1;
				foreach (CommandData currItemData in itemsData)
				{
					var currType = EnumUtils.parse<OortEntityType>(currItemData.GetInt("type"));
					var deserializedAsteroid = OortAsteroidModel.DeserializeAsteroid(currItemData, currType);
					if (deserializedAsteroid != null)
					{
						// When diplomacy knows the base, the asteroid is rebuilt with a type taken
						// from the relationship, keeping owner, id and string id.
						var diplomacyBase = DiplomacyService.instance.GetBase(deserializedAsteroid.OwnerName, deserializedAsteroid.AsteroidId);
						if (diplomacyBase != null)
						{
							deserializedAsteroid = new OortAsteroidModel(DiplomacyRelationInfo.GetAsteroidOotEntityTypeByRelation(diplomacyBase.relationship.relationship, 
							                                                                                                     deserializedAsteroid.OwnerName), deserializedAsteroid.OwnerName,
							                                             deserializedAsteroid.AsteroidId, deserializedAsteroid.StringId);					
						}
						if (sectorInd != -1)
						{
							deserializedAsteroid.BaseModel.SetShownLocation(GeometryUtils.GetRadarHexCenter(basePos.Location, sectorInd));
						}
						if (!string.IsNullOrEmpty(deserializedAsteroid.OwnerName))
						{
							// Asks for the owner's short info with a null callback, and the result
							// is not used here.
							PlayerShortInfoManager.Get(deserializedAsteroid.OwnerName, null);
						}
						resultAsteroids.Add(deserializedAsteroid);
					}
					if (currType == OortEntityType.NEBULA)
					{
						string nebulaId = currItemData.GetString("id");
						if (!nebulaPositions.ContainsKey(nebulaId))
						{
							nebulaPositions.Add(nebulaId, new List<int>());
						}
						nebulaPositions[nebulaId].Add(sectorInd);
					}
				}
			}
			// The current player's own base is always included in the results.
			resultAsteroids.Add(new OortAsteroidModel(OortEntityType.USER_ASTEROID, PlayerModel.CurrPlayer.Name, BaseId, string.Empty));
			foreach (var diplomacyAst in DiplomacyService.instance.GetDiplomacyAsteroids())
			{
				bool alreadyAdded = false;
				foreach (var ast in resultAsteroids)
				{
					if (ast.Equals(diplomacyAst))
					{
						alreadyAdded = true;
						break;
					}
				}
				// A diplomacy asteroid is added only if it is not already in the results and lies
				// within the radar threshold.
				if ( !alreadyAdded && ShouldBeAddedToRadarFromOtherSources(diplomacyAst.Coo) ) 
				{
					resultAsteroids.Add(diplomacyAst);
				}
			}

			List<OortAsteroidModel> currMultiContentAsteroids = new List<OortAsteroidModel>();
			//removes all previously added mutliplayer content
			foreach (var hex in hexes)
			{
				for (int i = hex.items.Count - 1; i >= 0; i--)
				{
					// Records every asteroid now in the hexes, whether multiplayer or not, but
					// removes only the multiplayer items.
					var ast = (hex.items[i] as OortAsteroidModel);
					if (ast != null) 
					{
						currMultiContentAsteroids.Add(ast);
					} 
					if (hex.items[i].IsMultiplayerContent)
					{
						hex.items.RemoveAt(i);
					}
				}
			}
			//updates current asteroids with new data
			for (int i = currMultiContentAsteroids.Count - 1; i >= 0; i--)
			{
				// Each match is removed from resultAsteroids so it is not added twice. Old
				// asteroids with no match are dropped. Matches are updated in place, and the
				// non-multiplayer ones, which were never removed from their hex, leave the re-add
				// list. For example, with old multiplayer X, old non-multiplayer Y and new data X,
				// Y, Z: X is updated and placed again, Y is updated where it is, and Z is added.
				OortAsteroidModel found = null;
				for (int j = resultAsteroids.Count - 1; j >= 0; j--)
				{
					if (currMultiContentAsteroids[i].Equals(resultAsteroids[j]))
					{
						found = resultAsteroids[j];
						resultAsteroids.RemoveAt(j);
						break;
					}
				}
				if (found == null)
				{
					currMultiContentAsteroids.RemoveAt(i);
				}
				else
				{
					// Read before UpdateFrom, so the decision uses the asteroid's state before the
					// update.
					bool staysInHex = !currMultiContentAsteroids[i].IsMultiplayerContent;
					currMultiContentAsteroids[i].UpdateFrom(found);
					if (staysInHex)
					{
						currMultiContentAsteroids.RemoveAt(i);
					}
				}
			}
			//adds new asteroids to result
			foreach (var currAst in resultAsteroids)
			{
				currMultiContentAsteroids.Add(currAst);
			}
			//adds asteroids to hexes
			foreach (var currAst in currMultiContentAsteroids)
			{
				// Uses no distance limit, so every asteroid goes into its nearest hex. A result of
				// -1 is skipped.
				int closestSector = GeometryUtils.GetClosestHexInd(basePos.Location, currAst.Coo, hexes.Count, float.MaxValue);
				if (closestSector != -1)
				{
					hexes[closestSector].items.Add(currAst);
				}
			}
			foreach (var nebula in nebulaPositions)
			{
				// An unknown nebula is registered with OortModel2 as a placeholder at (0, 0), so
				// later updates fill in that same object. One nebula object is added to every hex
				// it covers.
				var nebulaModel = OortModel2.Instance.GetNebula(nebula.Key);
				if (nebulaModel == null)
				{
					nebulaModel = new OortNebulaModel(nebula.Key, new OortLocationModel(0, 0), string.Empty, -1);
					OortModel2.Instance.AddOrUpdateNebula(nebulaModel);
				}
				foreach (int hexInd in nebula.Value)
				{
					if (hexInd == -1)
					{
						continue;
					}
					hexes[hexInd].items.Add(nebulaModel);
				}
			}

			foreach (var station in OortModel2.Instance.TradeStations)
			{
				if (ShouldBeAddedToRadarFromOtherSources(station.Coo))
				{
					var hexInd = GeometryUtils.GetClosestHexInd(basePos.Location, station.Coo, HexesCount, float.MaxValue);
					var closestHex = GetHexByIndPrivate(hexInd);
					closestHex.items.Add(station);
				}
			}
			
			// The controller is told before the timestamp is set and before observers are
			// notified.
			OortController2.OnRadarUpdated();

			LastUpdateMultiplayerContentTime = serverTime;
			NotifyObservers();
			return;
		}

		/// <summary>
		/// Builds a new list but shares the RadarHex objects with the original.
		/// </summary>
		public RadarModel Clone()
		{
			var resultHexes = new List<RadarHex>();
			foreach (var hex in hexes)
			{
				resultHexes.Add(hex);
			}
			return new RadarModel(BaseId, resultHexes, LastUpdateSingleplayerTime, LastUpdateMultiplayerContentTime);
		}

		public override string ToString()
		{
			var str = new StringBuilder();
			foreach (var hex in hexes)
			{
				str.Append("\n\t" + hex.ToString());
			}
			return string.Format("[RadarModel: baseId = {0}, Hexes count={1}, Hexes=\n{2}]", BaseId, hexes.Count, str.ToString());
		}

		public void OnSinglePlayerContentsUpdateSent()
		{
			LastUpdateSingleplayerTime = AppGlobalVariables.ServerTick;
		}
		
		public void OnMultiPlayerContentsUpdateSent()
		{
			LastUpdateMultiplayerContentTime = AppGlobalVariables.ServerTick;
		}

		public bool Contains(OortEntityModel model)
		{
			foreach (var hex in Hexes)
			{
				if (hex.Contains(model))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Always returns null for nebulas, because one nebula object can be in several hexes at
		/// once.
		/// </summary>
		public Hex GetHexContainingItem(OortEntityModel model)
		{
			if (model is OortNebulaModel) {
				return null;
			}
			foreach (var hex in Hexes)
			{
				if (hex.GetItemInd(model) != -1)
				{
					return hex;
				}
			}
			return null;
		}
		#endregion
		
		#region private section

		/// <summary>
		/// Sorted by index when deserialized and replaced as a whole by UpdateFrom. The event
		/// methods change its hexes' items in place.
		/// </summary>
		private List<RadarHex> hexes;
		
		#endregion	
	}
}
