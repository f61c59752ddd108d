/*
 * Models a starbase building on top of BuildingModel. It holds cannon and radar slot lists, a
 * cards holder, an on/off switch and optional radar contents. From the STARBASE ships config plus
 * buffs filtered by base, lord and ship predicates, it derives card slot capacities, weapon and
 * health limits and radar radius as BuffableInt values. Init is the one place that swaps in new
 * equipment, cards and switch, detaching the old ones first and then rebuilding the level-filtered
 * lists and the buffables. The model observes its cards, switch, cannons and radars, and
 * re-broadcasts their changes. LevelUp and ChangeBranch rebuild the buffables, and Destroy tears
 * down buffables and children.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AstroLords.Configs;
using AstroLords.Domain;
using Assets.Scripts.Datatypes;
using AstroLords.Cards;
using Astrolords.Datatypes;
using UnityEngine;
using AstroLords.Base.Buildings.Starbase;
using AstroLords.Domain.Config;
using Battle;
using AstroLords.OortCloud;
using AstroLords.Observers;
using AstroLords.Buffs;
using GameServices.Player;
using AstroLords.Player;
using AstroLords.Models;
using AstroLords.Domain.Account;

namespace AstroLords.Base.Buildings
{
	#pragma warning disable 612

	class StarbaseModel : BuildingModel, IReadonlyBuildingModel, IReadonlyStarbaseModel, IObserver
	{
		/// <summary>
		/// The cards holder reads its slot limits through lambdas set in Init, so the limits follow
		/// whichever capacity buffables are current.
		/// </summary>
		private CardsHolder _cards;
		/// <summary>
		/// Every cannon slot, including slots above the current level; GetCannonByIndex, LoadShells
		/// and UnloadShells address it by index.
		/// </summary>
		private List<StarbaseCannonModel> _allCannons;
		private List<StarbaseRadarModel> _allRadars;
		/// <summary>
		/// The same cannon and radar objects as the full lists, reduced to slots with
		/// accessibleLevel &lt;= Level; UpdateExistingEquipment rebuilds both.
		/// </summary>
		private List<IReadonlyStarbaseCannonModel> _cannons;
		private List<IReadonlyStarbaseRadarModel> _radars;
		private StarbaseSwitch _switch;
	    private BuffableInt _officersCapacity;
	    private BuffableInt _improvesCapacity;
	    private BuffableInt _artefactsCapacity;
	    private BuffableInt _weaponLimit;
	    private BuffableInt _healthLimitBuffable;
	    private BuffableInt _radarRadius;
	    /// <summary>
	    /// -1 means no override, so HealthLimit uses the buffed config value; any other value is
	    /// returned as a fixed health.
	    /// </summary>
	    private int _healthLimit = -1;

		/// <summary>
		/// Building fields go to the base constructor and the starbase parts to Init; starbaseType
		/// becomes the lord type in buff predicates.
		/// </summary>
		public StarbaseModel(
            long id, long baseId, long playerId, EntityType buildingType,
            
            int level, ProcessType currentProcessType, ConveyorModel buildingUpgradingConveyor,
			List<StarbaseCannonModel> cannons, List<StarbaseRadarModel> radars,
			CardsHolder cards, StarbaseSwitch switchModel,
			int overridenHP, EntityType starbaseType,
		    RadarModel radarContents
            ) 
			: base(id, baseId, playerId, buildingType, null, level, currentProcessType, buildingUpgradingConveyor)
		{
			Init(cannons, radars, cards, switchModel, baseId, overridenHP, starbaseType, radarContents);
		}

        /// <summary>
        /// A change in cards, switch, any cannon or any radar is forwarded to this model's
        /// observers, then the radius is rebuilt because radar broken flags feed it.
        /// </summary>
        void IObserver.UpdateData(IObservable data)
        {
            NotifyObservers();
            UpdateRadius();
        }
        
        /// <summary>
        /// Both the regular and the premium starbase types count.
        /// </summary>
        public static bool IsStarbase(EntityType buildingType)
        {
            return ((buildingType == EntityType.Starbase) || (buildingType == EntityType.StarbasePremium));
        }

		public IReadonlyCardsHolder CardsHolder
		{
			get
			{
				return _cards;
			}
		}

        /// <summary>
        /// Returns every cannon slot, level-locked ones included, as a new list on each call.
        /// </summary>
        [Obsolete]
		public IEnumerable<IReadonlyStarbaseCannonModel> Cannons
		{
			get
			{
				return _allCannons.ConvertAll(item => (IReadonlyStarbaseCannonModel)item);
			}
		}

        /// <summary>
        /// Only slots unlocked at the current level; this returns the internal list itself rather
        /// than a copy.
        /// </summary>
        public IEnumerable<IReadonlyStarbaseCannonModel> ExistingCannons
		{
			get
			{
			    return _cannons;
			}
		}

        public IEnumerable<IReadonlyStarbaseRadarModel> Radars
		{
			get
			{
				return _allRadars.ConvertAll(item => (IReadonlyStarbaseRadarModel)item);
			}
		}

        public IEnumerable<IReadonlyStarbaseRadarModel> ExistingRadars
		{
			get
			{
			    return _radars;
			}
		}

		public IReadonlyStarbaseCannonModel GetCannonByIndex(int ind)
		{
			return _allCannons[ind];
		}
		public IReadonlyStarbaseRadarModel GetRadarByIndex(int ind)
		{
			return _allRadars[ind];
		}

		public int CannonsCount
		{
			get
			{
				return _allCannons.Count;
			}
		}
        /// <summary>
        /// Sums shells over all slots from Cannons, skipping empty slots (weaponType None) and
        /// quantity -1; for example, loaded slots holding 5, -1 and 3 give 8.
        /// </summary>
        public int ShellsCount { 
            get
            {
                var resultCount = 0;
                foreach (var cannon in Cannons)
                {
                    if (cannon.weaponType == EntityType.None)
                        continue;
                    if(cannon.quantity == -1)
                        continue;
                    resultCount += cannon.quantity;
                }
                return resultCount;
            }
        }
		public int RadarsCount
		{
			get
			{
				return _allRadars.Count;
			}
		}

		/// <summary>
		/// Counted by enumeration because the source is exposed only as IEnumerable.
		/// </summary>
		public int ExistingCannonsCount
		{
			get
			{
				var counter = 0;
				foreach(var cannon in ExistingCannons)
				{
					counter++;
				}
				return counter;
			}
		}
		public int ExistingRadarsCount
		{
			get
			{
				var counter = 0;
				foreach(var radar in ExistingRadars)
				{
					counter++;
				}
				return counter;
			}
		}

		/// <summary>
		/// Counts existing slots that are not broken; the level check is already satisfied by the
		/// filter in UpdateExistingEquipment.
		/// </summary>
		public int WorkingCannonsCount
		{
			get
			{
				int counter = 0;
				foreach (var cannon in _cannons)
				{
					if (cannon.accessibleLevel > Level)
						continue;
					if (cannon.broken)
						continue;
					counter++;
				}
				return counter;
			}
		}
		public int WorkingRadarsCount
		{
			get
			{
				int counter = 0;
				foreach (var radar in _radars)
				{
					if (radar.broken)
						continue;
					counter++;
				}
				return counter;
			}
		}

		/// <summary>
		/// Rebuilds both filtered lists from scratch against the current Level, so it must run
		/// after equipment is replaced and after a level change. At Level 2, slots with
		/// accessibleLevel 1, 2 and 3 keep the first two.
		/// </summary>
		private void UpdateExistingEquipment()
		{
			_radars = new List<IReadonlyStarbaseRadarModel>();
			foreach (var radar in _allRadars)
			{
				if (radar.accessibleLevel > Level)
					continue;
				_radars.Add(radar);
			}

			_cannons = new List<IReadonlyStarbaseCannonModel>();
			foreach (var cannon in _allCannons)
			{
				if (cannon.accessibleLevel > Level)
					continue;
				_cannons.Add(cannon);
			}
		}

		public IReadonlyStarbaseSwitch Switch
		{
			get
			{
				return _switch;
			}
		}
		public bool Enabled
		{
			get
			{
				return _switch.Enabled;
			}
		}

		/// <summary>
		/// Adds the repair energy of each existing cannon and radar under repair to the base
		/// building's consumption; level-locked slots are not counted.
		/// </summary>
		protected override int EnergyConsumptionVirtual
		{
			get {
				int result = base.EnergyConsumptionVirtual;
				foreach (var cannon in _cannons)
				{
					if (!cannon.repairing)
						continue;
					result += cannon.repairRequirementInfo.energy;
				}
				foreach (var radar in _radars)
				{
					if (!radar.repairing)
						continue;
					result += radar.repairRequirementInfo.energy;
				}
				return result;		
			}
		}
		/// <summary>
		/// Same rule as energy, summing the repair workers instead.
		/// </summary>
		protected override int WorkerConsumptionVirtual
		{
			get {
				int result = base.WorkerConsumptionVirtual;
				foreach (var cannon in _cannons)
				{
					if (!cannon.repairing)
						continue;
					result += cannon.repairRequirementInfo.workers;
				}
				foreach (var radar in _radars)
				{
					if (!radar.repairing)
						continue;
					result += radar.repairRequirementInfo.workers;
				}
				return result;		
			}
		}

		/// <summary>
		/// Base fields are copied first, then the other model's cannons, radars and switch are
		/// cloned, because Init destroys the children it replaces. The cards holder and radar
		/// contents are passed as they are, and this model keeps its own BuildingType for buff
		/// predicates. The argument must be a StarbaseModel; otherwise the as cast yields null and
		/// the field access throws.
		/// </summary>
		public override void UpdateFrom(BuildingModel buildingModel)
		{
			base.UpdateFrom(buildingModel);
			var starbaseModel = buildingModel as StarbaseModel;

			var clonedCannons = new List<StarbaseCannonModel>();
			foreach (var cannon in starbaseModel._allCannons)
				clonedCannons.Add(cannon.Clone ());

			var clonedRadars = new List<StarbaseRadarModel>();
			foreach (var radar in starbaseModel._allRadars)
				clonedRadars.Add(radar.Clone());

			Init(clonedCannons, clonedRadars, starbaseModel._cards, starbaseModel._switch.Clone(), starbaseModel.BaseId
				, starbaseModel._healthLimit, this.BuildingType,starbaseModel.RadarContents);
		}

	    /// <summary>
	    /// Old children are detached and destroyed before the new ones are taken over. The filtered
	    /// lists are rebuilt before UpdateBuffs, because UpdateRadius reads _radars.
	    /// </summary>
	    private void Init(List<StarbaseCannonModel> cannons, List<StarbaseRadarModel> radars,
            CardsHolder cards, StarbaseSwitch switchModel, long baseId
		    , int overridenHP, EntityType starbaseType, RadarModel radarContents
            )
		{
			// On the first call from the constructor, these fields are still null and there is
			// nothing to tear down.
			if (_allCannons != null)
			{
				foreach(var cannon in _allCannons)
				{
					cannon.RemoveObserver(this);
					cannon.Destroy();
				}
			}

			if (_allRadars != null)
			{
				foreach(var radar in _allRadars)
				{
					radar.RemoveObserver(this);
					radar.Destroy();
				}
			}

			_allCannons = cannons;
			_allRadars = radars;

			UpdateExistingEquipment();

			// The previous cards holder is only detached, not destroyed.
			if (_cards != null)
				_cards.RemoveObserver(this);

			_cards = cards;
		    // The lambdas read the capacity fields at call time; UpdateBuffs, further down this
		    // method, creates those fields.
		    _cards.SetCapatities(()=>_artefactsCapacity.Value, ()=>_improvesCapacity.Value, ()=>_officersCapacity.Value, null);
		    _cards.AddObserver(this);

			if (_switch != null)
			{
				_switch.RemoveObserver(this);
				_switch.Destroy();
			}
			_switch = switchModel;
			_switch.AddObserver (this);

			foreach (var cannon in _allCannons)
				cannon.AddObserver (this);

			foreach (var radar in _allRadars)
				radar.AddObserver (this);

			// The deserializer passes -1 for player starbases and the server hp for alien ones.
			_healthLimit = overridenHP;

            // Existing radar contents are updated in place so holders of that object see the new
            // data; if both the current and the incoming contents are null, the property stays
            // null.
            if (RadarContents != null)
            {
                RadarContents.UpdateFrom(radarContents);
            }
            else
            {
                RadarContents = radarContents;
            }

            // UpdateBuffs also rebuilds the radius, and it runs after RadarContents is set, so the
            // contents hear about any radius change.
            UpdateBuffs(baseId, starbaseType);
			NotifyObservers();
		}

		/// <summary>
		/// Buffables are destroyed, the cards holder only loses its observers, and the switch and
		/// every cannon and radar are detached and destroyed.
		/// </summary>
		public override void Destroy()
		{
			base.Destroy();
            DestroyBuffables();

			_cards.RemoveObserver(this);
			_cards.ClearObservers();

			_switch.RemoveObserver(this);
			_switch.Destroy();
			foreach (var cannon in _allCannons)
			{
				cannon.RemoveObserver(this);
				cannon.Destroy();
			}
			foreach (var radar in _allRadars)
			{
				radar.RemoveObserver(this);
				radar.Destroy();
			}
		}

		/// <summary>
		/// Flips the switch state if a toggle is in progress, then informs the radar contents;
		/// RadarContents is used without a null check, so it must exist here.
		/// </summary>
		public void CompleteSwitch()
		{
			_switch.Complete();
		    RadarContents.OnStarbaseSwitchCompleted();
		}

		public int OfficersCapacity
		{
			get
			{
				return _officersCapacity.Value;
			}
		}
		public int ImprovesCapacity
		{
			get
			{
				return _improvesCapacity.Value;
			}
		}
		public int ArtefactsCapacity
		{
			get
			{
				return _artefactsCapacity.Value;
			}
		}
		public int WeaponLimit
		{
			get
			{
				return _weaponLimit.Value;
			}
		}
		public int HealthLimit
		{
			get
			{
				// An override of 500 returns 500; -1 returns the buffed config health.
				return _healthLimit == -1? _healthLimitBuffable.Value : _healthLimit;
			}
		}
        public BuffableInt HealthLimitBuffable
        {
            get
            {
                return _healthLimitBuffable;
            }
        }
        public BuffableInt WeaponLimitBuffable
        {
            get
            {
                return _weaponLimit;
            }
        }
        public BuffableInt RadarRadiusBuffable
        {
            get
            {
                return _radarRadius;
            }
        }
        public int RadarRadius
        {
            get
            {
                return _radarRadius.Value;
            }
        }

	    /// <summary>
	    /// Predicates are chained as base, then lord id, then lord type, then ship type STARBASE,
	    /// with Copy() used so each addition leaves the parent collection unchanged. Each card
	    /// capacity adds its card type and uses the "SLOT_LIMIT" key. Weapon and health limits use
	    /// the same four predicates, built fresh. Old buffables are destroyed first, and the radius
	    /// is rebuilt at the end.
	    /// </summary>
	    private void UpdateBuffs(long baseId, EntityType starbaseType)
	    {
            DestroyBuffables();
	        var globalPredicates = new PredicatesCollection().AddBaseId(baseId);
	        var globalLordPredicates = globalPredicates.Copy().AddLordId(Id);

	        var localStarbasePredicates = globalLordPredicates.Copy().AddLordType(starbaseType);
	        var localStarbasePredicates2 = localStarbasePredicates.Copy().AddShipType(ShipType.STARBASE);

	        var capacityPredicates = localStarbasePredicates2.Copy().AddCardType(EntityType.Artifact);
	        _artefactsCapacity = new BuffableInt(ConfigController.Instance.getConfig<ShipsConfig>().Ships[ShipType.STARBASE].artefactCapacity,
	            "SLOT_LIMIT", PlayerId, capacityPredicates);
            capacityPredicates = localStarbasePredicates2.Copy().AddCardType(EntityType.Improve);
	        _improvesCapacity = new BuffableInt(ConfigController.Instance.getConfig<ShipsConfig>().Ships[ShipType.STARBASE].improveCapacity,
	            "SLOT_LIMIT", PlayerId, capacityPredicates);
            capacityPredicates = localStarbasePredicates2.Copy().AddCardType(EntityType.Officer);
	        _officersCapacity = new BuffableInt(ConfigController.Instance.getConfig<ShipsConfig>().Ships[ShipType.STARBASE].officerCapacity,
	            "SLOT_LIMIT", PlayerId, capacityPredicates);

	        _weaponLimit = new BuffableInt(ConfigController.Instance.getConfig<ShipsConfig>().Ships[ShipType.STARBASE].WeaponLimit,
	            "WEAPON_LIMIT", PlayerId,
	            new PredicatesCollection().AddBaseId(baseId).AddLordId(Id).AddLordType(starbaseType).AddShipType(ShipType.STARBASE));
            _healthLimitBuffable = new BuffableInt(ConfigController.Instance.getConfig<ShipsConfig>().Ships[ShipType.STARBASE].Health,
                "HEALTH_LIMIT", PlayerId,
                new PredicatesCollection().AddBaseId(baseId).AddLordId(Id).AddLordType(starbaseType).AddShipType(ShipType.STARBASE));

	        UpdateRadius();
	    }

        /// <summary>
        /// A branch change alters the lord type, so every buffable is rebuilt with the selected
        /// branch.
        /// </summary>
        public override void ChangeBranch(EntityType selectedBranch)
        {
            base.ChangeBranch(selectedBranch);
            UpdateBuffs(_baseId, selectedBranch);
        }
        /// <summary>
        /// A new level can unlock slots, so the filtered lists are rebuilt before the buffs and the
        /// radar radius that reads them.
        /// </summary>
        public override void LevelUp()
        {
            base.LevelUp();
            UpdateExistingEquipment();
            UpdateBuffs(_baseId, this.BuildingType);
        }

        /// <summary>
        /// The null checks cover the first Init, when no buffable exists yet.
        /// </summary>
        private void DestroyBuffables()
        {
            if(_artefactsCapacity!= null)
                _artefactsCapacity.Destroy();
            if(_improvesCapacity!= null)
                _improvesCapacity.Destroy();
            if(_officersCapacity!= null)
                _officersCapacity.Destroy();
            if(_weaponLimit!= null)
                _weaponLimit.Destroy();
            if(_healthLimitBuffable!= null)
                _healthLimitBuffable.Destroy();
            if(_radarRadius!= null)
                _radarRadius.Destroy();
        }

        /// <summary>
        /// The radius is the sum of the rounded radii of unbroken existing radars; for example, 2.4
        /// and 3.6 give 2 + 4 = 6. That sum is wrapped in a buffable filtered by base id only. The
        /// old buffed value is read before the old buffable is destroyed, and it is -1 when there
        /// was none. The change hook fires only when the buffed value differs.
        /// </summary>
        private void UpdateRadius()
        {
            var wasRadiusValue = -1;
            if (_radarRadius != null)
            {
                wasRadiusValue = RadarRadius;
                _radarRadius.Destroy();
            }
            var result = 0;
            foreach (var current in _radars)
            {
                if (current.broken)
                    continue;
                result += Mathf.RoundToInt(current.radarRadius);
            }
            _radarRadius = new BuffableInt(result, "STARBASE/RADAR/RANGE", this.PlayerId,
                new PredicatesCollection().AddBaseId(this.BaseId));
            if (wasRadiusValue != RadarRadius)
            {
                OnRadarRadiusChanged();
            }
        }

        /// <summary>
        /// Skipped when no radar contents are loaded, as for alien starbases.
        /// </summary>
        private void OnRadarRadiusChanged()
        {
            if (RadarContents == null)
                return;
            RadarContents.OnStarbaseRadarRadiusChanged();
        }

        /// <summary>
        /// Shells of different types are never mixed: if the slot holds shells (quantity &gt; 0) of
        /// another type, the call logs and leaves the slot unchanged. Otherwise the type is set and
        /// the quantity is added. A slot holding A ×3 loaded with A ×2 becomes A ×5, and an empty
        /// slot loaded with B ×2 becomes B ×2. The slot is read through _cannons and written
        /// through _allCannons at the same index.
        /// </summary>
        public void LoadShells(int weaponInd, EntityType shellType, int quantity)
        {
            if (_cannons[weaponInd].quantity > 0 && shellType != _cannons[weaponInd].weaponType)
            {
                Debug.LogError("Cant load shells, other shell type is already in selected slot");
                return;
            }
            _allCannons[weaponInd].SetWeapon(shellType, _cannons[weaponInd].quantity + quantity);
        }
        public void UnloadShells(int weaponInd, int quantity)
        {
            // Keeps the slot's type and passes the current count minus quantity to SetWeapon.
            _allCannons[weaponInd].SetWeapon(_cannons[weaponInd].weaponType, _cannons[weaponInd].quantity - quantity);
        }
        /// <summary>
        /// An unknown id does nothing; a durable card is marked not in use at serverTick after
        /// removal.
        /// </summary>
        public void RemoveCard(long id, long serverTick)
        {
            var card = _cards.GetCard(id);
            if (card == null)
                return;
            _cards.Remove(id);
            var defaultCard = card as DurableCardModel;
            if (defaultCard != null)
                defaultCard.SetNotInUse(serverTick);
        }
        /// <summary>
        /// A durable card is marked in use at serverTick after it is added.
        /// </summary>
        public void AddCard(CardModel card, long serverTick)
        {
            _cards.Add(card);
            var defaultCard = card as DurableCardModel;
            if (defaultCard != null)
                defaultCard.SetInUse(serverTick);
        }

		public override string ToString()
		{
			var result = base.ToString();
			result += "\n Cannons:";
			foreach (var cannon in _cannons)
				result += cannon.ToString() + ", ";
			result += "\n Radars:";
			foreach (var radar in _radars)
				result += radar.ToString() + ", ";
			result += "\n Cards:";
			result += _cards.ToString();
			result += "\n " + _switch.ToString();

			return result;
		}
		
		/// <summary>
		/// Clones cannons, radars, cards, switch, conveyor and radar contents, then builds through
		/// the constructor, so the copy runs Init and gets its own buffables and observer links.
		/// BuildingType is passed as both the building type and the starbase type.
		/// </summary>
		public override BuildingModel Clone()
		{
			var clonedCannons = new List<StarbaseCannonModel>();
			foreach (var cannon in _allCannons)
				clonedCannons.Add(cannon.Clone ());

			var clonedRadars = new List<StarbaseRadarModel>();
			foreach (var radar in _allRadars)
				clonedRadars.Add(radar.Clone());
			RadarModel clonedRadarContents = null;
			if (RadarContents != null)
			    clonedRadarContents = RadarContents.Clone();

			var processConveyor =  CurrProcessConveyor == null? null : ((ConveyorModel)CurrProcessConveyor).Clone();

            return new StarbaseModel(_id, _baseId, PlayerId, BuildingType,
          
                Level, CurrentProcessType, processConveyor,
				clonedCannons, clonedRadars, this._cards.Clone(), this._switch.Clone(),
                 _healthLimit, BuildingType, RadarContents != null?RadarContents.Clone():null
                 );
		}

        public CommandData RadarData2 { get; set; }

        /// <summary>
        /// Null when no radar section was deserialized, as for alien starbases.
        /// </summary>
        public RadarModel RadarContents { get; private set; }


        public ShipType ShipType
        {
            get
            {
                // The station's ship type is chosen by whether its owner is an alien.
                return PlayerModel.GetPlayer(PlayerId).IsAlien ? ShipType.ALIEN_STARBASE : ShipType.STARBASE;
            }
        }
        public void UpdateRadar(CommandData radarData, long serverTick)
        {
            // Same merge rule as Init: update the existing contents in place, or adopt the new
            // ones when there are none.
            var newRadarContents = RadarModel.DeserializeRadar(BaseId, radarData, serverTick);
            if (RadarContents != null)
            {
                RadarContents.UpdateFrom(newRadarContents);
            }
            else
            {
                RadarContents = newRadarContents;
            }
        }

        /// <summary>
        /// Shown only while the switch is enabled and the buffed radar radius is non-zero.
        /// </summary>
        public bool RadarCanBeShown
        {
            get
            {
                if (!Switch.Enabled)
                    return false;
                if (RadarRadius == 0)
                    return false;
                return true;
            }
        }

        /// <summary>
        /// Each buff config of every card becomes a pair labelled with the card and the name of the
        /// base currently shown in BaseView2. Pairs whose constant SHIP_TYPE names a non-starbase
        /// ship are then dropped, while -1 means no ship constraint and keeps the pair. The loop
        /// runs backwards so that RemoveAt does not shift entries that are still unvisited.
        /// </summary>
        public List<BuffConfigAndDescriptorPair> CalcBuffsFromStarbase()
        {
            var starbaseBuffs = new List<BuffConfigAndDescriptorPair>();
            foreach (var card in CardsHolder)
            {
                foreach (var config in card.config.BuffsConfig)
                {
                    var buffPair = new BuffConfigAndDescriptorPair(config, new CardDescriptor(card.EnhancementCardType, card.name, BaseView2.ShownBase.Name, card.id));
                    starbaseBuffs.Add(buffPair);
                }
            }
            for (int i = starbaseBuffs.Count - 1; i >= 0; i--)
            {
                var shipTypeLong = starbaseBuffs[i].Config.GetConstantValue(BuffConfig.MacrosPredicate.SHIP_TYPE);
                if (shipTypeLong != -1)
                {
                    var shipType = (ShipType) shipTypeLong;
                    if (!ShipBase.IsStarbase(shipType))
                    {
                        starbaseBuffs.RemoveAt(i);
                    }
                }
            }
            return starbaseBuffs;
        }
	}	
}
