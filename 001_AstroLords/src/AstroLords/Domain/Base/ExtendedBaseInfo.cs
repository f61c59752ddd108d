/*
 * Extends BaseInfo with the contents of an owned base: entity counts, buildings including one
 * starbase, movement, and spy counts. Server CommandData fills buildings and movement through
 * ApplyCommandData, which the public constructor calls only after creating the building list.
 * Setting movementStorage also rebuilds the read-only Movement model, so the two describe the same
 * state. Only one StarBaseInfo is kept, and a replacement destroys the previous one first.
 */
using System.Collections.Generic;
using static Assets.Scripts.Clean.Configuration.BasesConfig;
using Astrolords.Datatypes;
using AstroLords.Base;
using AstroLords.Base.Buildings;
using AstroLords.Domain.Hangar.Starbase;
using AstroLords.Domain.Military;
using AstroLords.Player;
using AstroLords.Services;
using UnityEngine;

namespace AstroLords.Domain.Base
{

    public class ExtendedBaseInfo : BaseInfo {

		public StarBaseInfo _starBase;
		public virtual StarBaseInfo starBase {
			get { 
				return _starBase;
			}
			set {
				_starBase = value;
			}
        }

		public MovementStorage _movementStorage;
        IReadonlyMovementModel _movement;

		/// <summary>
		/// Converts server movement into a MovementModel, rounding bearing and speed to whole
		/// numbers, e.g. bearing 89.6 becomes 90. The maneuver keeps a target location only when it
		/// moves to a point.
		/// </summary>
		public virtual MovementStorage movementStorage {
			get { 
				return _movementStorage;
			}
			set {
                _movementStorage = value;

                ManeurModel maneur = null;
                if (_movementStorage.serverManeuver != null)
                {
                    maneur = new ManeurModel(Mathf.RoundToInt(_movementStorage.serverManeuver.bearing), Mathf.RoundToInt(_movementStorage.serverManeuver.speed),
                        _movementStorage.serverManeuver.ToPoint ? new OortLocationModel(_movementStorage.serverManeuver.longitude, _movementStorage.serverManeuver.latitude) : null);
                }

                _movement = new MovementModel(maneur, Mathf.RoundToInt(_movementStorage.bearing), Mathf.RoundToInt(_movementStorage.speed));
			}
		}

        public virtual IReadonlyMovementModel Movement
        {
            get
            {
                return _movement;
            }
        }

        public EntityContainer entityContainer;

        public readonly List<BaseBuildingInfo> buildings;
        
        long _playerId;

		/// <summary>
		/// MovementStorage built from null data has type NONE and no maneuver, so Movement starts
		/// without a maneuver.
		/// </summary>
		protected ExtendedBaseInfo(long baseId) : base(null, baseId)
        {
            entityContainer = new EntityContainer(false);
			movementStorage = new MovementStorage(null);
			buildings = new List<BaseBuildingInfo>();
		}

        public ExtendedBaseInfo(
            long baseId, 
            long playerId, 
            int index, 
            string name, 
            BaseType baseType, 
            BaseLocationInfo location, 
            CommandData data) : 
            base(baseId, index, name, baseType, location)
        {
            _playerId = playerId;

            this.entityContainer = new EntityContainer(false);
            
            // Entity counts come from the base with this id on the shown player's model, not from
            // playerId.
            var baseModel = BaseView2.ShownPlayer.GetBaseModel(baseId);

            foreach (var entityType in baseModel.CountableEntitiesOnBase())
            {
                this.entityContainer.Add(entityType, baseModel.EntitiesCountOnBase(entityType));
            }

            // The list must exist before ApplyCommandData runs, because it appends to it.
            this.buildings = new List<BaseBuildingInfo>();

            ApplyCommandData(data);
        }

        /// <summary>
        /// Passes null data, so ApplyCommandData returns at once. No buildings, starbase or
        /// movement are set, and Movement stays null.
        /// </summary>
        public ExtendedBaseInfo(IReadonlyBaseModel baseModel) :
            this(
                baseModel.Id,
                baseModel.PlayerId,
                baseModel.Index, 
                baseModel.Name, 
                baseModel.Type,
                new BaseLocationInfo(
                    baseModel.Location.Longitude,
                    baseModel.Location.Latitude
            ), null)
            
        {
        }
        
        public virtual long PlayerId
        {
            get { return _playerId; }
        }

        public PlayerModel Owner
        {
            get
            {
                return PlayerModel.GetPlayer(PlayerId);
            }
        }

        public void SetOwner(long playerId)
        {
            _playerId = playerId;
        }

        public override void ApplyCommandData(CommandData data) 
		{
				if(data == null) return;

				base.ApplyCommandData(data);
			
				// Entries are appended without clearing the list. A starbase building destroys any
				// earlier starbase before its statistics are computed for this base id. Other
				// buildings get no base or player id, so their PlayerId and BaseId are -1.
				if(data.ContainsKey("buildings")) {

					foreach(CommandData cd in data.GetArray("buildings")) {
						var buildingType = EnumUtils.parse<EntityType>(cd.GetInt("buildingType"));
	                    if (StarbaseModel.IsStarbase(buildingType))
						{
							if(starBase != null) {
								starBase.Destroy();
							}
                            starBase = new StarBaseInfo(cd, id, PlayerId);
                            starBase.CalculateStatistics(id);
							buildings.Add(starBase);
						}
						else
						{
                            buildings.Add(new BaseBuildingInfo(cd));
						}
					}
				}

				if(data.ContainsKey("movementStorage")) {
					// The movement sits one level down under "movement". When that key is missing,
					// the storage gets type NONE.
					this.movementStorage = new MovementStorage(data.GetCommandData("movementStorage").GetCommandDataOrNull("movement"));
				}
			}

		/// <summary>
		/// Returns the first building of the given type, or null when there is none.
		/// </summary>
		public BaseBuildingInfo getBuildingByType(EntityType type)
		{
			foreach(var bd in buildings) {
				if(bd.type == type){
					return bd;
				}
			}
			return null;
		}

		/// <summary>
		/// Spies the current player holds at this base id.
		/// </summary>
		public virtual int spies {
			get {
				return PlayerModel.CurrPlayer.EntitiesCount(EntityType.Spy, id);
			}
        }

		public int totalSpies {
			get {
                return BaseService<DiplomacyService>.instance.getMyTotalSpiesFromBase(id);
			}
		}

		/// <summary>
		/// Spies here over spies here plus spies out spying, e.g. 3 and 5 give "3/8", while
		/// GetFormatedCurrentAndSpying gives "3/5".
		/// </summary>
		public string GetFormatedCurrentAndTotal
		{
			get
			{
				return $"{spies}/"+$"{spies + totalSpies}";
			}
		}

		public string GetFormatedCurrentAndSpying
		{
			get
			{
				return $"{spies}/"+$"{totalSpies}";
			}
		}
		
		public string BaseName {
			get {
				return name;
			}
		}

        public void Destroy()
        {
            starBase.Destroy();
        }

	    /// <summary>
	    /// Destroys the previous starbase before replacing it. The buildings list is not changed.
	    /// </summary>
	    public void UpdateStarbase(StarBaseInfo starBase)
	    {
            if (this.starBase != null)
	        {
	            this.starBase.Destroy();
	        }

	        this.starBase = starBase;
	    }
	}
}
