/*
 * Client-side model of one lord: its experience, level, skill trees, equipped cards, ship,
 * position and training state. It is filled from server CommandData by ApplyCommandData, or copied
 * from another instance by UpdateFrom, and derives display values from ConfigLord and the skill
 * configs. Card, skill and hunger changes push buffs through BuffsController. A BuffableInt is
 * rebuilt whenever position, level or type changes. Nearly every mutation ends by notifying the
 * observers registered on the shared Observable, and changes reported by the owned ShipModel are
 * forwarded to them as well. Destroy releases the consumption buffable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Astrolords.Datatypes;
using AstroLords.Services;
using AstroLords.Cards;
using AstroLords.Configs;
using AstroLords.Core;
using AstroLords.Domain;
using AstroLords.Base;
using AstroLords.Buffs;
using AstroLords.Player;
using Assets.Scripts.AstroLords.Config;
using AstroLords.Domain.Missions;
using AstroLords.Observers;
using AstroLords.IO;
using AstroLords.Generals;
using AstroLords.Hangar.Training;


namespace AstroLords.Domain
{
	[System.Serializable]
    [Beebyte.Obfuscator.Skip]
	public class LordInfo : DomainObject, IBindable, IObserver, IObservable
	{
		/// <summary>
		/// Holds the officer, artifact and improve cards. After the first load this instance is
		/// kept and refreshed through UpdateFrom, not replaced, so a holder obtained through
		/// CardsHolder stays the live one.
		/// </summary>
		private CardsHolder _cards;
		
		private long _Id;
		private int _exp;
		private EntityType _type;
		private int _level;
		private string _name;
		private int _freeSkillPoints;
		private BaseLordLocation _position;
        private ShipModel _ship;
		private TreeSkillInfo _leadershipSkills;
		private TreeSkillInfo _pilotSkills;
		private TreeSkillInfo _weaponSkills;
        /// <summary>
        /// Fraction of the current microchip consumption cycle. It is reset to 0 when the lord is
        /// fed, and IsHungry becomes true once it reaches 1.
        /// </summary>
        private float _microchipConsumptionProgress;
        /// <summary>
        /// Remembers whether skill buffs were already stripped for hunger.
        /// UpdateHungryStatusForSkills and ResetMicrochipsConsumption use it so that removal and
        /// re-adding each happen only once per transition.
        /// </summary>
        public bool isLordHungryPrev = false;
		private bool _IsAlreadyWinToday;
		/// <summary>
		/// Filled only when the server data carries isAlreadyWinToday, using the server tick at
		/// parse time.
		/// </summary>
		private int _FactorExpBonus;
		private string _iconName;

		/// <summary>
		/// Buffed hourly microchip consumption. It is recreated by UpdateConsumptionBuffable
		/// because its predicates capture the base id, lord id and type at creation.
		/// </summary>
		private BuffableInt _consumptionPerHour;

		/// <summary>
		/// Created by the parameterless constructor. Every other constructor chains to it, so
		/// _observable exists before any ApplyCommandData call notifies.
		/// </summary>
		private Observable _observable;

		public LordInfo()
		{
			InitObservable();
		}

		/// <summary>
		/// Builds a lord of the given type with skill trees created from null data. Id, level and
		/// cards stay at their defaults.
		/// </summary>
		public LordInfo(EntityType lordType)
			: this()
		{
			_type = lordType;
			initSkills();
		}

		public LordInfo(long playerId)
			: this()
		{
			PlayerId = playerId;
		}

		public LordInfo(CommandData data, long playerId)
			: this()
		{
            ApplyCommandData(data, playerId);
		}


        /// <summary>
        /// Resolves the owner from playerName, upper-cased so lookups match regardless of case. It
        /// falls back to the current player's name, and registers that player if unknown, before
        /// applying the data.
        /// </summary>
        public LordInfo(CommandData data)
            : this()
        {

            string currPlyerName = data.GetString("playerName", string.Empty).ToUpper();
            if (string.IsNullOrEmpty(currPlyerName)) currPlyerName = PlayerModel.CurrPlayerName;
            long currPlayerId = PlayerModel.GetPlayerAddIfNotExists(currPlyerName).Id;
            ApplyCommandData(data, currPlayerId);
        }

		/// <summary>
		/// Only ShipModel updates are forwarded, so observers of the lord also see changes made
		/// inside its ship.
		/// </summary>
		void IObserver.UpdateData(IObservable data)
		{
            if (data is ShipModel)
            {
                _observable.NotifyObservers();
            }
		}

		public long Id { get { return _Id; } }

		/// <summary>
		/// Position of this lord in the current player's general list, looked up by Id on every
		/// read.
		/// </summary>
		public int Index { get { return PlayerModel.CurrPlayer.GetGeneralInd(Id); } }

		public int exp { get { return _exp; } }

		public EntityType type { get { return _type; } }

		public string TypeName { get { return Entity.EntityTypeToName(_type); } }

		public int level { get { return (_level); } }

		/// <summary>
		/// Assigning name only logs an error. Renames go through ChangeName, which also notifies
		/// observers.
		/// </summary>
		public string name { get { return (_name); } set { CantSet(); } }

		public int freeSkillPoints { get { return (_freeSkillPoints); } }

		public bool gotFreeSkillPoints { get { return (_freeSkillPoints != 0); } }

        public IBaseLordLocationReadonly position { get { return _position; } }

		/// <summary>
		/// When the shown player owns this lord, this is the base it sits on. Otherwise it is the
		/// base it supports on the shown player's side, taken from position.SupportingBaseId.
		/// </summary>
		public long BaseIdOnShownPlayer
		{
			get
			{
				if (BaseView2.ShownPlayer.Id == PlayerId)
				{
					return position.BaseId;
				}
				else
				{
					return position.SupportingBaseId;
				}
			}
		}

		public int officersCapacity { get { return _cards.OfficersCapacity; } }
		public int artefactsCapacity { get { return _cards.ArtifactsCapacity; } }
		public int improvessCapacity { get { return _cards.ImprovesCapacity; } }

        /// <summary>
        /// Ship types the lord has premium versions of. It is assigned a fresh list in
        /// ApplyCommandData and UpdateFrom, and MakeShipPremium appends to it.
        /// </summary>
        public List<ShipType> PremiumShips { get; private set; }

	    public IReadonlyCardsHolder CardsHolder { get { return _cards; } }
		/// <summary>
		/// Each read builds a new list from the holder, sorted by cardCoverType in descending
		/// order, so changing the result does not change the lord.
		/// </summary>
		public List<OfficerModel> officers
		{
			get
			{
				List<OfficerModel> res = new List<OfficerModel>();
				foreach (var officer in _cards.GetOfficers())
				{
					res.Add(officer);
				}
				res = ListUtils.sortByDesc(res, x => (Enum)x.cardCoverType);
				return (res);
			}
		}
        public List<ArtefactModel> artefacts
		{
			get
			{
				List<ArtefactModel> res = new List<ArtefactModel>();
				foreach (var artifact in _cards.GetArtifacts())
				{
					res.Add(artifact);
				}
				res = ListUtils.sortByDesc(res, x => (Enum)x.cardCoverType);
				return (res);
			}
		}
        public List<ImproveModel> improves
		{
			get
			{
				List<ImproveModel> res = new List<ImproveModel>();
				foreach (var improve in _cards.GetImproves())
				{
					res.Add(improve);
				}
				res = ListUtils.sortByDesc(res, x => (Enum)x.cardCoverType); 
				return (res);
			}
		}
		public ShipInfo ship
		{
			get
			{
				return (_ship);
			}
		}

		/// <summary>
		/// The three tree getters return Clone() results. Code inside this class that must change a
		/// tree uses the private fields, as AddLearnedSkill does.
		/// </summary>
		public TreeSkillInfo leadershipSkills { get { return (_leadershipSkills.Clone()); } }
		public TreeSkillInfo pilotSkills { get { return (_pilotSkills.Clone()); } }
		public TreeSkillInfo weaponSkills { get { return (_weaponSkills.Clone()); } }

        public float microchipConsumptionProgress { get { return _microchipConsumptionProgress; } }
        /// <summary>
        /// The remaining part of the cycle is divided by the per-second rate and scaled by 1000,
        /// then truncated and clamped at 0. Example: 36 per hour gives 0.01 per second, and
        /// progress 0.5 gives 0.5*1000/0.01 = 50000. A progress above 1 gives a negative value,
        /// which is clamped to 0.
        /// </summary>
        public long ConsumptionRemainingTime { get { return MathHlp.Max(0, (long)((1f - _microchipConsumptionProgress)*1000f / ConsumptionPerSecond)); } }

		public bool IsAlreadyWinToday
		{
			get
			{
				return _IsAlreadyWinToday;
			}
		}

		public int FactorExpBonus
		{
			get
			{
				return _FactorExpBonus;
			}
		}


		public string iconName
		{
			get
			{
				return _iconName;
			}
		}

		/// <summary>
		/// Shared body of the setters that must not be used; it only logs an error.
		/// </summary>
		private void CantSet()
		{
			Debug.LogError("Setter does not exist for this field. Use or create lordInfo methods instead");
		}
        public PlayerModel Owner { get { return PlayerModel.GetPlayer(PlayerId); } }
        public bool IsOwn { get { return PlayerId == PlayerModel.CurrPlayer.Id; } }

        /// <summary>
        /// False when the lord is off base, or when the owner or the base cannot be found. A base
        /// with no Starbase object counts as enabled; otherwise the starbase's Enabled flag
        /// decides.
        /// </summary>
        public bool IsOnBaseWithEnabledStarbase
        {
            get
            {
                if (position.Type != BaseLordLocation.LordsPositionType.BASE)
                {
                    return false;
                }

                if (Owner == null)
                {
                    return false;
                }

                IReadonlyBaseModel baseForLord = Owner.GetBaseModel(position.BaseId);
                if (baseForLord == null)
                {
                    return false;
                }

                if (baseForLord.Starbase == null)
                {
                    return true;
                }

                return baseForLord.Starbase.Enabled;
            }
        }

		public CardModel GetCard(long id)
		{
            return _cards.GetCard(id);
		}

        /// <summary>
        /// A card whose id is already held is ignored with a log message. Durable cards are marked
        /// in use at serverTick before their buffs are attached for the shown player's id.
        /// </summary>
        public void AddCard(CardModel card, long serverTick)
        {
            if (GetCard(card.id) != null)
            {
                Debug.Log("Card with id " + card.id + " already exists");
                return;
            }

		    _cards.Add(card);

            var durableCard = card as DurableCardModel;
            if (durableCard != null)
            {
                durableCard.SetInUse(serverTick);
            }
			BuffsController.AddCardBuffsOnGeneral(card, this, BaseView2.ShownPlayer.Id);
            _observable.NotifyObservers();
        }

        /// <summary>
        /// Buffs are removed before the card leaves the holder. Durable cards are marked not in use
        /// at the same tick. Slot13Controller.UnloadIfNeeded runs last, after observers have seen
        /// the reduced card set.
        /// </summary>
        public void RemoveCard(CardModel card, long serverTick)
        {
            BuffsController.RemoveCardBuffsFromGeneral(BaseView2.ShownPlayer.Id, card.id);

            var durableCard = card as DurableCardModel;
            if (durableCard != null)
            {
                durableCard.SetNotInUse(serverTick);
            }

		    _cards.Remove(card.id);

		    _observable.NotifyObservers();
            Slot13Controller.UnloadIfNeeded(this);
        }

	    /// <summary>
	    /// Exactly seven entity types count as lords; every other type returns false.
	    /// </summary>
	    public static bool IsLordType(EntityType type)
		{
			return
				type == EntityType.Spier ||
				type == EntityType.Warrior ||
				type == EntityType.Operative ||
				type == EntityType.Cyborg ||
				type == EntityType.Navigator ||
				type == EntityType.Defender ||
				type == EntityType.Scientist;
		}


        public long PlayerId { get; protected set; }
        public bool IsUnknown { get; private set; }

        /// <summary>
        /// Without lordId the lord becomes an unknown placeholder: Id -1, IsUnknown true and an
        /// empty ShipModel. It returns at once, so no other field is touched.
        /// </summary>
        public virtual void ApplyCommandData(CommandData data, long playerId)
        {
            if (!data.ContainsKey("lordId"))
            {
                _Id = -1;
                IsUnknown = true;
                _ship = new ShipModel();
                return;
            }

            IsUnknown = false;
            _Id = data.GetInt("lordId");
            // A playerName in the data overrides the playerId argument. The name is upper-cased
            // and registered with PlayerModel if it is not known yet.
            string generalPlayerName = data.GetString("playerName", string.Empty).ToUpper();
            if (!string.IsNullOrEmpty(generalPlayerName))
            {
                PlayerId = PlayerModel.GetPlayerAddIfNotExists(generalPlayerName).Id;
            }
            else
            {
                PlayerId = playerId;
            }
            _exp = data.GetInt("exp");
            _type = Entity.NameToEntityType(data.GetString("type"));
            _level = data.GetInt("level");
            _name = data.GetString("name");
            // Must run after _name is read, because it rewrites generic alien names.
            HackLocalizaNameForAlien();
            _freeSkillPoints = data.GetInt("freeSkillPoints");

            initSkills(data.GetCommandData("skills"));
            // Cards are first collected into a temporary holder together with the three
            // capacities. Only then is the long-lived _cards updated from it.
            CardsHolder res = new CardsHolder();
            
            CommandData officerData = data.GetCommandData("officers");
            int officersCapacity = officerData.GetInt("capacity");
            foreach (CommandData officerCardData in officerData.GetArray("data"))
            {
                res.Add(new OfficerModel(officerCardData, true));
            }

            CommandData artifactsData = data.GetCommandData("artifacts");
            int artifactsCapacity = artifactsData.GetInt("capacity");
            foreach (CommandData artifactCardData in artifactsData.GetArray("data"))
            {
                res.Add(new ArtefactModel(artifactCardData));
            }

            CommandData improvesData = data.GetCommandData("improves");
            int improvesCapacity = improvesData.GetInt("capacity");
            // The position is parsed here because both the ship constructor and
            // UpdateConsumptionBuffable below read position.BaseId.
            _position = new BaseLordLocation(data.GetCommandData("position"));
            foreach (CommandData improveCardData in improvesData.GetArray("data"))
            {
                res.Add(new ImproveModel(improveCardData, true));
            }

			_iconName = SetNeedImageForLord(type);
            // microchips is optional. When it is absent, the previous progress value is kept.
            if (data.ContainsKey("microchips"))
            {
                _microchipConsumptionProgress = data.GetFloat("microchips");
            }

			if (data.ContainsKey("isAlreadyWinToday"))
			{
				_IsAlreadyWinToday = data.GetBool("isAlreadyWinToday");
				// The bonus factor is computed from the server tick at the moment of parsing, not
				// on each read.
				_FactorExpBonus = GetExpLordFactor();
			}

            res.SetCapatities(artifactsCapacity, improvesCapacity, officersCapacity, null);
            if (_cards == null)
            {
                _cards = new CardsHolder();
            }
            _cards.UpdateFrom(res);

		    DeserializeTraining(data);

            PremiumShips = new List<ShipType>();
            if (data.ContainsKey("premiumShips"))
            {
                // Each element is an integer that is cast directly to ShipType.
                ArrayList premiumShipTypes = data.GetArray("premiumShips");
                foreach (int shipType in premiumShipTypes)
                {
                    PremiumShips.Add((ShipType)shipType);
                }
            }

            // The ship is built last because it needs the final position base id, Id, PlayerId and
            // type. Registering this lord as its observer lets ship changes reach the lord's own
            // observers.
            _ship = new ShipModel(data.GetCommandData("ship"), data, position.BaseId, Id, PlayerId, _type);
            _ship.AddObserver(this);

            // The hunger flag is taken from the loaded progress so the hunger-buff toggles start
            // from the correct state. The consumption buffable is rebuilt afterwards, because it
            // reads Owner, position, level and type, which are all set by now.
            isLordHungryPrev = IsHungry;
            UpdateConsumptionBuffable();
            _observable.NotifyObservers();
        }

		/// <summary>
		/// A name of the form "Alien " followed by an integer is replaced by the localized
		/// GAME_ALIEN text plus that number. Example: "Alien 07" becomes the localized word plus "
		/// 7", since int.TryParse drops the leading zero. Other names are left unchanged.
		/// </summary>
		private void HackLocalizaNameForAlien()
		{
			if (!_name.StartsWith("Alien "))
			{
				return;
			}
			int indPattern;
			if (!int.TryParse(_name.Remove(0, ("Alien ".Length)), out indPattern))
			{
				return;
			}

			_name = AstroLordsLocalization.getValue("GAME_ALIEN") + " " + indPattern.ToString();
		}

		/// <summary>
		/// Picks the largest Factor among containers whose window strictly contains the current
		/// server tick. Example: active factors 2 and 3 give 3. When none is active, or none is
		/// above 0, the configured default is used.
		/// </summary>
		public int GetExpLordFactor()
		{
			int factor = 0;
			foreach (ExperienceTimeContainer expContainer in ConfigLordExperience.ExpTimeContainerList)
			{
				if (expContainer.StartTime < AppGlobalVariables.ServerTick &&
					expContainer.EndTime > AppGlobalVariables.ServerTick &&
					expContainer.Factor > factor)
				{
					factor = expContainer.Factor;
				}
			}

			if (factor == 0)
			{
				factor = ConfigLordExperience.DefaultFactor;
			}

			return factor;
		}

		/// <summary>
		/// At the last configured level there is no level+1 entry, so the level is stepped back by
		/// one and the label shows the final step as complete. Example: level 5, exp 1200,
		/// TotalExperience of level 5 is 1000 and AdditionalExperience of level 6 is 500, giving
		/// "200 / 500".
		/// </summary>
		public string GetExperienceLabel
		{
			get
			{
				int bufLevel = level;
			    if (!ConfigLord.LevelDictionary.ContainsKey(bufLevel + 1)) --bufLevel;

					return (GetExperianceAfterLevel(bufLevel) + " / " + ConfigLord.LevelDictionary[bufLevel + 1].Requirements.AdditionalExperience);
			}
		}

		/// <summary>
		/// Количество очков опыта набранные после достижения уровня класса и на момент смотрения доп требований уровня класса.
		/// </summary>
		public int GetExperianceAfterLevel(int shownLevel)
		{
			// Example: exp 1200 minus TotalExperience 1000 for the given level gives 200. The
			// result can be negative if shownLevel is above the level actually reached.
			int curLevelExp = exp - ConfigLord.LevelDictionary[shownLevel].Requirements.TotalExperience;
			return curLevelExp;
		}

		public static string GetLocalizedTypeName(EntityType generalType)
		{
			// The entity type name fills the key pattern, so each lord type has its own
			// localization keys.
			return AstroLordsLocalization.getFormat("lords_{0}_title", Entity.EntityTypeToName(generalType));
		}

		public static string GetLocalizedTypeDescription(EntityType generalType)
		{
			return AstroLordsLocalization.getFormat("lords_{0}_description", Entity.EntityTypeToName(generalType));
		}

		public string LocalizedType { get { return GetLocalizedTypeName(type); } }

		/// <summary>
		/// Empty unless the lord is on a base whose owner and base model can both be found.
		/// </summary>
		public string OwnBaseName
		{
			get
			{
				if (position.Type == BaseLordLocation.LordsPositionType.BASE)
				{
					PlayerModel ownerOfLord = PlayerModel.GetPlayer(PlayerId);
					if (ownerOfLord == null) return string.Empty;
					IReadonlyBaseModel baseOfOwner = ownerOfLord.GetBaseModel(position.BaseId);
					if (baseOfOwner == null) return string.Empty;
					return baseOfOwner.Name;
				}
				return (string.Empty);
			}
		}

		public IReadonlyBaseModel OwnBase
		{
			get
			{
				if (position.Type != BaseLordLocation.LordsPositionType.BASE)
				{
					return null;
				}
				if (Owner == null)
				{
					return null;
				}

				var baseOfOwner = Owner.GetBaseModel(position.BaseId);
				return baseOfOwner;
			}
		}

		/// <summary>
		/// The old instance is destroyed first so this lord keeps only one live consumption
		/// buffable. The base value is the current level's ConsumeMicrochipsPerHour. The predicates
		/// on base, lord and type select which consumption buffs apply. Call this after any change
		/// to position, level or type.
		/// </summary>
		private void UpdateConsumptionBuffable()
		{
			DestroyConsumptionBuffable();

		    var predicates = new PredicatesCollection().AddBaseId(position.BaseId).AddLordId(Id).AddLordType(type);
            _consumptionPerHour = new BuffableInt(ConfigLord.LevelDictionary[level].ConsumeMicrochipsPerHour,
		        "CONSUME_MICROCHIPS", Owner.Id, predicates);
		}

        private void DestroyConsumptionBuffable()
        {
			if (_consumptionPerHour != null)
			{
				_consumptionPerHour.Destroy();
			}
        }

        public int ConsumptionPerHour { get { return _consumptionPerHour.Value; } }
        /// <summary>
        /// The integer hourly rate is divided as a float. Example: 7200 per hour gives 2.0 per
        /// second.
        /// </summary>
        public float ConsumptionPerSecond { get { return ConsumptionPerHour / 3600.0f; } }

		/// <summary>
		/// Uses the same step-back at the last level as GetExperienceLabel. Example: 200 of 500
		/// gives 0.4.
		/// </summary>
		public float LevelupProgress
		{
			get
			{
				int bufLevel = level;
				if (!ConfigLord.LevelDictionary.ContainsKey(bufLevel + 1)) --bufLevel;
				return ((float)GetExperianceAfterLevel(bufLevel) /
					(float)ConfigLord.LevelDictionary[bufLevel + 1].Requirements.AdditionalExperience);
			}
		}

		/// <summary>
		/// Combines every learned (level above 0) leadership and weapon skill with only the pilot
		/// skill matching BestPilotingSkill, plus all equipped cards.
		/// </summary>
		public List<StatInfo> getStatistics
		{
			get
			{
				List<SkillInfo> skills = new List<SkillInfo>();
				placeSkills(skills, leadershipSkills.skills);
				placeSkills(skills, FilterSkills(BestPilotingSkill.Name, pilotSkills.skills));
				placeSkills(skills, weaponSkills.skills);
				return StatInfo.generateStatInfoByBuffContainers(officers, artefacts, improves, skills);
			}
		}

		/// <summary>
		/// Keeps only entries whose Name equals skillName. A tree with no match gives an empty
		/// list.
		/// </summary>
		private List<SkillInfo> FilterSkills(string skillName, List<SkillInfo> skillToFilter)
		{
			List<SkillInfo> result = new List<SkillInfo>();
			foreach (SkillInfo skInf in skillToFilter)
			{
				if (skInf.Name == skillName)
				{
					result.Add(skInf);
				}
			}
			return result;
		}
        
        /// <summary>
        /// Linear search over a freshly sorted copy of the officers; returns null when no officer
        /// has this id.
        /// </summary>
        public OfficerModel GetOfficer(int id)
        {
            foreach (OfficerModel one in officers)
            {
                if (one.id == id)
                {
                    return one;
                }
            }
            return null;
        }

        

		[Bindable]
		public virtual int getLevel
		{
			get
			{
				return (level);
			}

			set
			{
				CantSet();
			}
		}



        /// <summary>
        /// The array has one entry per officer slot. Entries past the equipped officers stay null,
        /// and isFullSlotForCardType relies on that by checking the last entry.
        /// </summary>
        public OfficerModel[] officerSlots
        {
            get
            {
	            var result = new OfficerModel[officersCapacity];
				officers.CopyTo(result);
                return result;
            }
            set
            {
                CantSet();
            }
        }

        public ArtefactModel[] artefactSlots
        {
            get
            {
				var result = new ArtefactModel[artefactsCapacity];
				artefacts.CopyTo(result);
                return result;
            }
            set
            {
                CantSet();
            }
        }

        public ImproveModel[] improveSlots
        {
            get
            {
				// Shows the equipped improves plus one empty slot, capped at capacity. Example: 2
				// improves and capacity 5 give 3 entries with the last null; 5 improves and
				// capacity 5 give 5 full entries.
				var result = new ImproveModel[Mathf.Min(improves.Count + 1, improvessCapacity)];
				improves.CopyTo(result);
                return result;
            }
            set
            {
                CantSet();
            }
        }


		public string ServerConventionLordName
		{
			get
			{
				return (Entity.EntityTypeToName(type));
			}
		}
		
		/// <summary>
		/// The typeLord argument is not read; the image key is built from this lord's own type
		/// name.
		/// </summary>
		public string SetNeedImageForLord(EntityType typeLord)
		{
			return AstroLordsLocalization.getImageFormat("lords_{0}_picture", ServerConventionLordName);
		}
		

        public TreeSkillInfo ShowableLeadershipSkills { get { return GetShowableSkills(TreeSkillCategory.LEADERSHIP); } }

        public TreeSkillInfo ShowablePilotSkills { get { return GetShowableSkills(TreeSkillCategory.PILOT); } }

        public TreeSkillInfo ShowableWeaponSkills { get { return GetShowableSkills(TreeSkillCategory.WEAPON); } }

        /// <summary>
        /// Any category other than PILOT or WEAPON falls through to the leadership tree.
        /// </summary>
        private TreeSkillInfo GetSkillTreeByCategory(TreeSkillCategory category)
        {
            switch (category)
            {
                case TreeSkillCategory.PILOT:
                    return pilotSkills;
                case TreeSkillCategory.WEAPON:
                    return weaponSkills;
                case TreeSkillCategory.LEADERSHIP:
                default:
                    return leadershipSkills;
            }
        }

        /// <summary>
        /// Never returns null. An unlearned skill comes back as a new level-0 SkillInfo bound to
        /// this lord, so callers can read Level directly.
        /// </summary>
        public SkillInfo GetSkill(TreeSkillCategory category, string name)
        {
            TreeSkillInfo categorySkillTree =  GetSkillTreeByCategory(category);
            foreach (SkillInfo sk in categorySkillTree.skills)
            {
                if (sk.Name == name)
                {
                    return sk;
                }
            }

            return new SkillInfo(category, name, 0) { lord = this };
        }

        

        /// <summary>
        /// Walks the configured skills of the category in config order. Each showable entry is the
        /// learned skill, or a level-0 placeholder when it is not learned.
        /// </summary>
        private TreeSkillInfo GetShowableSkills(TreeSkillCategory category)
        {
            TypeSkillsConfigInfo typeSkills = ConfigController.Instance.getConfig<SkillConfig>().GetSkillsByCategory(category);
            TreeSkillInfo learnedSkillsTree = GetSkillTreeByCategory(category);

            TreeSkillInfo showableSkills = new TreeSkillInfo(category);

            foreach (SkillConfigInfo configFromFull in typeSkills.skillConfigs.Values)
            {
                AddSkillToShowableIfNeeded(learnedSkillsTree, configFromFull, category, showableSkills);

            }

            return showableSkills;
        }

        private void AddSkillToShowableIfNeeded(TreeSkillInfo learnedSkillsTree, SkillConfigInfo skillConfig, TreeSkillCategory category, TreeSkillInfo showableSkills)
        {

            SkillInfo skillinfo = null;
            foreach (SkillInfo sk in learnedSkillsTree.skills)
            {
                if (sk.Name == skillConfig.Name)
                {
                    skillinfo = sk;
                    break;
                }
            }

            // Visibility is decided before the placeholder is created, so hidden skills never
            // allocate one.
            if (!IsShowable(this, skillConfig, skillinfo))
            {
                return;
            }

            if (skillinfo == null)
            {
                skillinfo = new SkillInfo(category, skillConfig.Name, 0);
                skillinfo.lord = this;
            }

            showableSkills.skills.Add(skillinfo);
        }

        /// <summary>
        /// Only pilot skills have a special index. The first visualization rule whose required
        /// skill has reached its required level selects a skill name, and the result is that name's
        /// position in the pilot config's enumeration order. Example: a matched rule naming the
        /// third configured pilot skill returns 2. If no rule or name matches, the result is -1.
        /// </summary>
        public static int GetSpecialSkillInd(LordInfo cap, TreeSkillCategory category)
        {
            if (category != TreeSkillCategory.PILOT)
            {
                return -1;
            }

            ConfigGeneralVisualization.ShowablePilotingSkillConfig matchedConfig = null;
            foreach (var rule in ConfigGeneralVisualization.Instance.ShowablePilotingSkills)
            {
                SkillInfo neededSkill = cap.GetSkill(SkillConfig.Instance.GetCategoryBySkill(rule.RequiredSkillName), rule.RequiredSkillName);
                if (neededSkill != null && neededSkill.Level >= rule.RequiredSkillLevel)
                {
                    matchedConfig = rule;
                    break;
                }
            }

            if (matchedConfig == null)
            {
                return -1;
            }

            TypeSkillsConfigInfo typeSkills = ConfigController.Instance.getConfig<SkillConfig>().GetSkillsByCategory(category);
            int index = 0;
            foreach (SkillConfigInfo skill in typeSkills.skillConfigs.Values)
            {
                if (skill.Name == matchedConfig.SkillName)
                {
                    return index;
                }
                index++;
            }

            return -1;
        }

	    /// <summary>
	    /// A skill is hidden when the lord's type is not in its AccessibleLordTypes. A pilot skill
	    /// is also hidden when any rule naming it has a required skill below the required level.
	    /// Pilot skills with no rule are always shown.
	    /// </summary>
	    private static bool IsShowable(LordInfo lord, SkillConfigInfo skillConfig, SkillInfo skillinfo)
        {
            if (!skillConfig.AccessibleLordTypes.Contains(lord.type))
            {
                return false;
            }

			
			// пилотные скиллы с индексами выше 0 могут быть скрыты.
			if (skillConfig.Category == TreeSkillCategory.PILOT)
            {
                foreach (ConfigGeneralVisualization.ShowablePilotingSkillConfig enableRule in ConfigGeneralVisualization.Instance.ShowablePilotingSkills)
                {
                    if (enableRule.SkillName != skillConfig.Name)
                    {
                        continue;
                    }
                    SkillInfo neededSkill = lord.GetSkill(SkillConfig.Instance.GetCategoryBySkill(enableRule.RequiredSkillName), enableRule.RequiredSkillName);
                    if (neededSkill != null && neededSkill.Level < enableRule.RequiredSkillLevel)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        public void ChangeName(string newName)
        {
            _name = newName;
            _observable.NotifyObservers();
        }

        /// <summary>
        /// Adds the delta without clamping, so the progress can go beyond 1 while the lord stays
        /// hungry.
        /// </summary>
        public void UpdateMicrochipsConsumption(float consumptionProgressDelta)
        {
            _microchipConsumptionProgress += consumptionProgressDelta;
        }
        
        /// <summary>
        /// If hunger had removed the skill buffs, they are added back for the current player first.
        /// Progress then returns to 0 and the hunger flag is cleared.
        /// </summary>
        public void ResetMicrochipsConsumption()
        {
            if (isLordHungryPrev)
            {
                BuffsController.AddGeneralSkillsBuffs(PlayerModel.CurrPlayer.Id, this);
                _observable.NotifyObservers();
            }

            _microchipConsumptionProgress = 0;
            _observable.NotifyObservers();
            isLordHungryPrev = false;
        }

        /// <summary>
        /// Removes all skill buffs only on the first call after the lord became hungry; later calls
        /// do nothing until ResetMicrochipsConsumption clears the flag.
        /// </summary>
        public void UpdateHungryStatusForSkills()
        {
            if (!isLordHungryPrev)
            {
                BuffsController.RemoveAllSkillBuffs(PlayerModel.CurrPlayer.Id);
                isLordHungryPrev = true;
                _observable.NotifyObservers();
            }
        }

        /// <summary>
        /// Метод увеличения опыта мира на указанное количество и установка уровня согласно полученному количеству для достижения указанного уровня.
        /// </summary>
        /// <param name="newExp">Количество опыта, которое нужно добавить</param>
        /// <param name="levelAfterAddingAllExperiance">Сумма опыта, необходимого для левелапа, и опыта, уже набранного неостающегося в предыдущих уровнях</param>
        public void AddExperiance(int newExp, int levelAfterAddingAllExperiance)
		{
			// The caller supplies the resulting level; nothing here derives it from exp. The
			// consumption buffable is rebuilt because its base value depends on the level.
			_level = levelAfterAddingAllExperiance;
			_exp += newExp;
            UpdateConsumptionBuffable();
		    _observable.NotifyObservers();
		}

        /// <summary>
        /// Skills at level 0 or below are left out, so only learned skills reach the statistics.
        /// </summary>
        private void placeSkills(List<SkillInfo> targetSkills, List<SkillInfo> sourceSkills)
        {
            foreach (SkillInfo ski in sourceSkills)
            {
                if (ski.Level <= 0) continue;
                targetSkills.Add(ski);
            }
        }

        /// <summary>
        /// Officers and artifacts are full when their last slot is filled, improves when the count
        /// reaches capacity. Any other card type reports full.
        /// </summary>
        public bool isFullSlotForCardType(EntityType cardType)
        {
            if (cardType == EntityType.Officer)
            {
                return null != officerSlots[officerSlots.Length - 1];
            }
            else if (cardType == EntityType.Improve)
            {
                return improves.Count >= improvessCapacity;
            }
            else if (cardType == EntityType.Artifact)
            {
                return null != artefactSlots[artefactSlots.Length - 1];
            }
            return true;
        }


        /// <summary>
        /// Checks names of equipped cards of the given type only; empty slots are skipped and other
        /// types give false.
        /// </summary>
        public bool CardTypeNameAlreadyExists(EntityType cardType, string name)
        {
            if (cardType == EntityType.Officer)
            {
                foreach (OfficerModel card in officerSlots)
                {
                    if (card == null) continue;
                    if (card.name == name)
                    {
                        return true;
                    }
                }
                return false;
            }
            else if (cardType == EntityType.Improve)
            {
                foreach (ImproveModel card in improveSlots)
                {
                    if (card == null) continue;
                    if (card.name == name)
                    {
                        return true;
                    }
                }
                return false;
            }
            else if (cardType == EntityType.Artifact)
            {
                foreach (ArtefactModel card in artefactSlots)
                {
                    if (card == null) continue;
                    if (card.name == name)
                    {
                        return true;
                    }
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Chooses the learned pilot skill (level above 0, with a config) that has the highest
        /// SkillIndInTree. With none learned it falls back to the configured pilot skill at index
        /// 0, and returns null only if that is missing too.
        /// </summary>
        public SkillConfigInfo BestPilotingSkill
        {
            get
            {
                SkillConfigInfo candidate = null;
                int curBestIndex = -1;
                foreach (SkillInfo inf in pilotSkills.skills)
                {
                    if (inf.Level > 0 && inf.GetConfig() != null && inf.GetConfig().SkillIndInTree > curBestIndex)
                    {
                        candidate = inf.GetConfig();
                        curBestIndex = candidate.SkillIndInTree;
                    }
                }
                if (curBestIndex != -1)
                {
                    return candidate;
                }

                //searching in skills config if all missed
                foreach (SkillConfigInfo skillConfig in SkillConfig.Instance.GetSkillsByCategory(TreeSkillCategory.PILOT).skillConfigs.Values)
                {
                    if (skillConfig.SkillIndInTree == 0)
                    {
                        return skillConfig;
                    }
                }

                return candidate;
            }
        }

        /// <summary>
        /// The ship level is one more than the tree index, so the index-0 skill gives ship level 1.
        /// </summary>
        public int ShipLevel { get { return BestPilotingSkill.SkillIndInTree + 1; } }

        public bool IsShipPremium
        {
            get
            {
                SkillConfigInfo inf = BestPilotingSkill;
                // A ship type matching neither the default nor the premium type of the best pilot
                // skill is logged as an error, except for alien owners. The result is still just a
                // comparison with the premium type.
                if (inf.ShipConfig.PremiumShipType != _ship.shipType
                    && inf.ShipConfig.DefaultShipType != _ship.shipType
                    && !Owner.IsAlien)
                {
                    Debug.LogError("Ship type is wrong for a lord with his skills");
                }

                return inf.ShipConfig.PremiumShipType == _ship.shipType;
            }
        }

        /// <summary>
        /// Looks up the pilot skill at tree index ind and reports whether its premium ship type is
        /// in PremiumShips. An unknown index gives false.
        /// </summary>
        public bool IsShipPremiumByInd(int ind)
        {
            SkillConfigInfo inf = SkillConfig.Instance.GetSkillsByCategory(TreeSkillCategory.PILOT).GetSkill(ind);
            if (inf == null)
            {
                return false;
            }
            var premiumShipType = inf.ShipConfig.PremiumShipType;
            return PremiumShips.Contains(premiumShipType);
        }

        public int getCurrentShipSkillLevel
        {
            get
            {
                // Ship type values of 100 and above have 100 subtracted before building the skill
                // name. Example: types 103 and 3 both read PILOT_SKILL_3. An unlearned skill gives
                // level 0.
                return GetSkill(TreeSkillCategory.PILOT,
                    string.Format("PILOT_SKILL_{0}", (int)((int)_ship.shipType < 100 ? _ship.shipType : (ShipType)((int)_ship.shipType - 100))))
                    .Level;
            }

            set { CantSet(); }
        }

        public string ShipIcoName
        {
            get { return BestPilotingSkill.GetLocalizedPicName(IsShipPremium); }
            set { CantSet(); }
        }

        public bool IsLowOnMinibots
        {
            // The share of minibots is rounded to a whole percent. Example: 29 of 100 gives 29,
            // which is low; 3 of 10 gives 30, which is not.
            get { return (Mathf.RoundToInt(_ship._totalMinibotsInShip / (float)_ship.minibotLimit * 100f) < 30); }
        }

        public bool IsHungry
        {
            get { return microchipConsumptionProgress >= 1; }
        }

	    /// <summary>
	    /// At or above ConfigLord.MaxLevel this is never blocked. Below it, any unstudied science
	    /// requirement of the next level blocks levelling up.
	    /// </summary>
	    public bool LevelupBlockedByScience
	    {
		    get
		    {
				if (level >= ConfigLord.MaxLevel)
					return false;
				
				foreach (ScienceRequirements req in ConfigLord.LevelDictionary[level + 1].Requirements.ScienceRequirementsList)
			    {
				    if (!BaseService<ScienceService>.instance.Storage.IsScienceStudied(req.name, req.level))
					    return true;
			    }
			    return false;
		    }
	    }

        /// <summary>
        /// A lord in training, off base, or with a buffed rate of zero consumes nothing.
        /// </summary>
        public bool ConsumesMicrochips
        {
            get
            {
                if (Training != null) 
                    return false;
                
                if (position.Type != BaseLordLocation.LordsPositionType.BASE) 
                    return false;
                
                if (ConsumptionPerHour == 0) 
                    return false;
                
                return true;
            }
        }

        public TrainingStatusInfo Training { get; private set; }

		/// <summary>
		/// Training is set only when the data has a training entry. When the entry is absent, the
		/// property keeps whatever value it already had.
		/// </summary>
		private void DeserializeTraining(CommandData data)
        {
            if (!data.ContainsKey("training"))
            {
                return;
            }

            Training = new TrainingStatusInfo(data.GetCommandData("training"), Id);
        }

	    public void FinishTraining()
	    {
            // The target exp is read before Finish is called on the training. The new total passed
            // to GeneralController is the current exp plus that target.
            var exp = Training.GetTargetExp();
		    Training.Finish();
            GeneralController.AddExperiance(Id, exp, this.exp + exp);

            // Training is cleared, then the lord goes back to the shown base, which also rebuilds
            // the consumption buffable.
            Training = null;
            SetCurrBaseLocation();

            _observable.NotifyObservers();
	    }

	    public void StartTraining(int intervalsCount, long startTime)
	    {
		    Training = new TrainingStatusInfo(Id, intervalsCount, startTime);
            // The training location keeps the current base id, so SetCurrBaseLocation and
            // OnUnreadyForBattle can still find a base.
            _position = BaseLordLocation.CreateTrainingLocation(position.BaseId);
			_observable.NotifyObservers();
	    }

	    public void CancelTraining()
		{
			Training = null;
			SetCurrBaseLocation();
			_observable.NotifyObservers();
		}

	    private void SetCurrBaseLocation()
	    {
	        // Uses the base currently shown in the view, not the base stored in the old position.
	        _position = new BaseLordLocation(BaseView2.ShownBaseId);
            UpdateConsumptionBuffable();
	    }

        /// <summary>
        /// Copies every field from the other lord. Position, ship, skill trees and training are
        /// taken through Clone() and PremiumShips through a new list. The card holder is refreshed
        /// in place. Observers are notified once after the core fields change and again after the
        /// buffable is rebuilt.
        /// </summary>
        public void UpdateFrom(LordInfo updatedLordInfo)
        {
            _Id = updatedLordInfo.Id;
            IsUnknown = updatedLordInfo.IsUnknown;
            _exp = updatedLordInfo.exp;
            _type = updatedLordInfo.type;
            _level = updatedLordInfo.level;
            _name = updatedLordInfo.name;
            _freeSkillPoints = updatedLordInfo.freeSkillPoints;
            _position = updatedLordInfo.position.Clone();

            if (_cards == null)
            {
                _cards = new CardsHolder();
            }
            _cards.UpdateFrom(updatedLordInfo.CardsHolder);

            _ship = updatedLordInfo._ship.Clone();
            _leadershipSkills = updatedLordInfo.leadershipSkills.Clone();
            _pilotSkills = updatedLordInfo.pilotSkills.Clone();
            _weaponSkills = updatedLordInfo.weaponSkills.Clone();
            _microchipConsumptionProgress = updatedLordInfo.microchipConsumptionProgress;
            _IsAlreadyWinToday = updatedLordInfo.IsAlreadyWinToday;
            _FactorExpBonus = updatedLordInfo.FactorExpBonus;
            _iconName = updatedLordInfo.iconName;

            _observable.NotifyObservers();

            // Taken from the newly copied progress, before the buffable is rebuilt.
            isLordHungryPrev = IsHungry;

            PremiumShips = new List<ShipType>();
            foreach (ShipType shipType in updatedLordInfo.PremiumShips)
            {
                PremiumShips.Add(shipType);
            }

            if (updatedLordInfo.Training != null)
            {
                Training = updatedLordInfo.Training.Clone();
            }
            else
            {
                Training = null;
            }

            UpdateConsumptionBuffable();
            _observable.NotifyObservers();
        }

		[System.Obsolete]
		public void SetPosition(BaseLordLocation position)
		{
			_position = position;
			UpdateConsumptionBuffable();
			_observable.NotifyObservers();
		}

		public void UpdateWeaponPreset()
		{
			_ship.UpdateWeaponPreset();
			_observable.NotifyObservers();
		}

        /// <summary>
        /// Sets the ship's minibot count directly to the respawn value instead of adding to it.
        /// </summary>
        public void OnRespawn(int _currentMinibot)
        {
            _ship._totalMinibotsInShip = _currentMinibot;
            _observable.NotifyObservers();
        }

		/// <summary>
		/// For subclasses: changes identity fields and rebuilds the buffable, since level and type
		/// feed its base value and predicates.
		/// </summary>
		protected void UpdateInfo(string name, EntityType type, int level, string iconName)
		{
			_name = name;
			_type = type;
			_level = level;
			_iconName = iconName;
			UpdateConsumptionBuffable();
			_observable.NotifyObservers();
		}


		private void InitObservable()
		{
			_observable = new Observable();
		}

		public void AddObserver(IObserver observer)
		{
			_observable.AddObserver(observer);
		}

		public void RemoveObserver(IObserver observer)
		{
			_observable.RemoveObserver(observer);
		}

		/// <summary>
		/// Both methods only delegate to the shared Observable.
		/// </summary>
		public void StartBatchChange()
		{
			_observable.StartBatchChange();
		}

		public void EndBatchChange()
		{
			_observable.EndBatchChange();
		}

        /// <summary>
        /// Returns null unless the lord's position is a mission. The mission is looked up in the
        /// shown player's missions by the position's mission id.
        /// </summary>
        public MissionInfo GetCurrMission()
        {
            if (position.Type != BaseLordLocation.LordsPositionType.MISSION)
            {
                return null;
            }

            string missionId = position.BaseMissionId;
            return BaseView2.ShownPlayer.Missions.getMissionById(missionId);
        }

        public int GetVolleyFireLevel(EntityType shell)
        {
            // -1 is used as the base id whenever the lord is not on a base.
            long baseId = -1;
            if (position.Type == BaseLordLocation.LordsPositionType.BASE)
            {
                baseId = position.BaseId;
            }

			var config = WeaponConfigInfo.GetWeaponConfig(shell);

			PredicatesCollection predicates = new PredicatesCollection().AddBaseId((int)baseId).AddLordId(Id).AddLordType(type).AddShipType(_ship.shipType).AddWeaponSectorIndex(config.sector).AddWeaponCategory(config.category).AddWeaponType(shell);
			// A temporary BuffableInt gives the bullet factor after all buffs that match this
			// lord, ship, weapon sector, category and shell. It is destroyed right after its value
			// is read so it does not stay active.
			var value = new BuffableInt(config.GetIntProperty(WeaponConfigProperty.bulletFactor), "BULLET_FACTOR", AstroLords.Player.BaseView2.ShownPlayer.Id, predicates);
			var res = value.Value;
			value.Destroy();
            return res;
        }

        /// <summary>
        /// All three trees are built from the same skill data. A null argument gives trees built
        /// without server data.
        /// </summary>
        private void initSkills(CommandData skillData = null)
        {
            _leadershipSkills = new TreeSkillInfo(this, TreeSkillCategory.LEADERSHIP, skillData);
            _pilotSkills = new TreeSkillInfo(this, TreeSkillCategory.PILOT, skillData);
            _weaponSkills = new TreeSkillInfo(this, TreeSkillCategory.WEAPON, skillData);
        }

        public void LearnSkill(SkillInfo skillInf)
        {
            AddLearnedSkill(skillInf);

            // The skill point cost comes from the skill's next-level config, read after the skill
            // has been added to its tree.
            _freeSkillPoints -= skillInf.nextLevelConfig.skillPoints;
			Slot13Controller.UnloadIfNeeded(this);

            _observable.NotifyObservers();
        }

        public void AddLearnedSkill(SkillInfo skillInf)
        {
            // Defaults to the argument, so a category matching none of the three trees still gets
            // its buffs applied to skillInf itself.
            SkillInfo affectedSkill = skillInf;

            if (skillInf.Category == TreeSkillCategory.LEADERSHIP)
            {
                affectedSkill = _leadershipSkills.AddLearnedSkill(skillInf);
            }

            if (skillInf.Category == TreeSkillCategory.PILOT)
            {
                affectedSkill = _pilotSkills.AddLearnedSkill(skillInf);
            }

            if (skillInf.Category == TreeSkillCategory.WEAPON)
            {
                affectedSkill = _weaponSkills.AddLearnedSkill(skillInf);
            }

            BuffsController.AddSkillBuffs(affectedSkill, PlayerModel.CurrPlayer.Id, this);

            // Learning a pilot skill can change BestPilotingSkill. If the ship no longer matches
            // that skill's default or premium type, it switches to the premium type when owned,
            // otherwise to the default.
            if (_ship.shipType != BestPilotingSkill.ShipConfig.DefaultShipType && _ship.shipType != BestPilotingSkill.ShipConfig.PremiumShipType)
            {
                ShipType shipForChange = PremiumShips.Contains(BestPilotingSkill.ShipConfig.PremiumShipType) ? BestPilotingSkill.ShipConfig.PremiumShipType
                    : BestPilotingSkill.ShipConfig.DefaultShipType;
                _ship.ChangeShipType(shipForChange);
            }
        }

        public void MakeShipPremium()
        {
            // Records the premium type of the current best pilot skill as owned before upgrading
            // the ship.
            ShipType shipType = BestPilotingSkill.ShipConfig.PremiumShipType;
            PremiumShips.Add(shipType);

            _ship.MakePremium();

            _observable.NotifyObservers();
        }

        /// <summary>
        /// Equipping is refused during a battle, while the lord is marked ready for the arena, for
        /// lords not owned by the current player, and for lords that are off base.
        /// </summary>
        public bool EquippingAllowed
        {
            get
            {
                if (BattleClient.BattleEntered)
                {
                    return false;
                }
                if (ArenaController.CantainIsReady(Id))
                {
                    return false;
                }
                if (PlayerModel.CurrPlayer == null || PlayerModel.CurrPlayer.Id != PlayerId)
                {
                    return false;
                }
                if (position.Type != BaseLordLocation.LordsPositionType.BASE)
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Collects the buff configs from every skill in the three trees and from every card. Each
        /// one is paired with a descriptor of its source.
        /// </summary>
        public List<BuffConfigAndDescriptorPair> CalcBuffsFromCaptain()
        {
            List<BuffConfigAndDescriptorPair> buffsFromCaptain = new List<BuffConfigAndDescriptorPair>();

            AddSkillsBuffs(buffsFromCaptain, weaponSkills.skills);
            AddSkillsBuffs(buffsFromCaptain, leadershipSkills.skills);
            AddSkillsBuffs(buffsFromCaptain, pilotSkills.skills);

            foreach (CardModel card in CardsHolder)
            {
                foreach (BuffConfig config in card.config.BuffsConfig)
                {
                    buffsFromCaptain.Add(new BuffConfigAndDescriptorPair(config, new Account.CardDescriptor(card.EnhancementCardType, card.name, name, card.id)));
                }
            }

			// Walks backwards so RemoveAt does not skip entries. A SHIP_TYPE constant of -1 keeps
			// the buff; any other value keeps it only when it equals the current ship type.
			for (int i = buffsFromCaptain.Count - 1; i >= 0; i--)
			{
				long shipTypeVal = buffsFromCaptain[i].Config.GetConstantValue(BuffConfig.MacrosPredicate.SHIP_TYPE);

				if (shipTypeVal == -1) continue;

				ShipType typeOfShip = (ShipType)shipTypeVal;

				if (ship.shipType != typeOfShip)
				{
					buffsFromCaptain.RemoveAt(i);
				}
			}

            return buffsFromCaptain;
        }

        /// <summary>
        /// Skills are not filtered by level here; whatever each skill's BuffsConfig holds is added.
        /// </summary>
        private void AddSkillsBuffs(List<BuffConfigAndDescriptorPair> buffsFromCaptain, List<SkillInfo> skills)
        {
            foreach (SkillInfo skill in skills)
            {
                foreach (var c in skill.BuffsConfig)
                {
                    buffsFromCaptain.Add(new BuffConfigAndDescriptorPair(c, new Account.LordDescriptor(EntityType.Lord, this, skill)));
                }
            }
        }

        /// <summary>
        /// Turns the captain's buffs into Buff objects. The parameters are fixed to this lord's
        /// base, id, type and ship type, and the list is given to the ship as its custom buff set.
        /// </summary>
        public void SetUseOnlyCaptainCalculatedBuffs()
        {
            var buffsFromCaptain = CalcBuffsFromCaptain();

            List<Buff> targetBuffs = new List<Buff>();
            var buffTakeParameters = new Dictionary<BuffConfig.MacrosPredicate, long>();
            buffTakeParameters.Add(BuffConfig.MacrosPredicate.BASE_ID, position.BaseId);
            buffTakeParameters.Add(BuffConfig.MacrosPredicate.LORD_ID, Id);
            buffTakeParameters.Add(BuffConfig.MacrosPredicate.LORD_TYPE, (long) type);
            buffTakeParameters.Add(BuffConfig.MacrosPredicate.SHIP_TYPE, (long)ship.shipType);

            foreach (var bfPair in buffsFromCaptain)
            {
				targetBuffs.Add(new Buff(bfPair.Config, buffTakeParameters, bfPair.Desc));
            }

            _ship.SetCustomBuffs(targetBuffs);
        }

        /// <summary>
        /// Replaces any battle-related position with a plain location on the same base.
        /// </summary>
        public void OnUnreadyForBattle()
        {
            long baseId = _position.BaseId;
            _position = new BaseLordLocation(baseId);
            UpdateConsumptionBuffable();
            _observable.NotifyObservers();
        }

        public bool CanEnterFight
        {
            get
            {
                // Only the current player's own lords can fight. The decision uses the owner's
                // stored record for this Id, which can differ from this instance.
                if (Owner != PlayerModel.CurrPlayer)
                {
                    return false;
                }

                LordInfo currInfoAboutLord = Owner.GetGeneralById(Id);
                if (currInfoAboutLord == null)
                {
                    return false;
                }

                bool result = currInfoAboutLord.position.Type == BaseLordLocation.LordsPositionType.BATTLE
					|| currInfoAboutLord.position.Type == BaseLordLocation.LordsPositionType.BATTLE_TEAM
					|| currInfoAboutLord.position.Type == BaseLordLocation.LordsPositionType.MISSION_DEFENDING_BATTLE;
                // A mission position counts only for robbery or support missions that report
                // CanJoinBattle. A missing mission leaves the result false.
                if (currInfoAboutLord.position.Type == BaseLordLocation.LordsPositionType.MISSION)
                {
                    MissionInfo currMission = currInfoAboutLord.GetCurrMission();
                    if (currMission != null)
                    {
                        RobberyMissionInfo robberyMission = currMission as RobberyMissionInfo;
                        if (robberyMission != null && robberyMission.CanJoinBattle)
                        {
                            result = true;
                        }

                        SupportMissionInfo supportMissionInfo = currMission as SupportMissionInfo;
                        if (supportMissionInfo != null && supportMissionInfo.CanJoinBattle)
                        {
                            result = true;
                        }
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Sets the mission location and rebuilds the buffable without notifying observers.
        /// </summary>
        public void SetHackMissionPosition(string missionId)
        {
            _position = BaseLordLocation.CreateMissionLocation(missionId);
            UpdateConsumptionBuffable();
        }

		/// <summary>
		/// Releases the consumption buffable. Any further read of ConsumptionPerHour still uses the
		/// destroyed instance.
		/// </summary>
		public void Destroy()
		{
			DestroyConsumptionBuffable();
		}
	}
}
