/*
 * Holds what is known about a base of another player within a diplomacy relation: its relation,
 * the lords in its hangar, its spies, its starbase and its access level. A base can be built from
 * an id, from explicit fields or from server CommandData. The owning DiplomacyRelationInfo then
 * sets relationship, which also resolves and stores the owner's player id. Most getters read
 * relationship.relationship, so relationship must be set before they are used.
 */
using System.Collections.Generic;
using Astrolords.Datatypes;
using AstroLords.Base;
using AstroLords.Configs;
using AstroLords.Domain.Base;
using AstroLords.Domain.Espionage;
using AstroLords.Domain.Hangar.Starbase;
using AstroLords.Domain.Missions.Result;
using AstroLords.Domain.OortCloud;
using AstroLords.OortCloud;
using AstroLords.Player;
using AstroLords.Services;
using static Assets.Scripts.Clean.Configuration.BasesConfig;

namespace AstroLords.Domain.Diplomacy
{
	public class DiplomacyBaseInfo : ExtendedBaseInfo
	{
		private DiplomacyRelationInfo _relationship;
		public List<EspionageBaseActivityInfo> espionageActivitiesFromThisBase;
		public List<LordInfo> _lords;

		public DiplomacyBaseInfo(long id) : base(id)
		{
			lords = new List<LordInfo>();
			EnemySpies = -1;
		}

		public DiplomacyBaseInfo(long id, string stringId, DiplomacyRelationInfo relationship, IReadonlyOortLocationModel location, BaseType baseType) : this(id)
		{
			this.relationship = relationship;
			SetLocation(location);
			Type = baseType;
			StringId = stringId;
		}

		public DiplomacyBaseInfo(CommandData data) : base(-1)
		{
			lords = new List<LordInfo>();

			// ApplyCommandData is virtual and runs inside the base constructor. Subclass overrides
			// therefore fill their fields before their own constructor bodies run.
			ApplyCommandData(data);

			// The starbase is read here only if ApplyCommandData did not already create one.
			if(starBase == null && data != null && data.ContainsKey("starbase"))
			{
				ApplyStarBase(data.GetCommandData("starbase"));
			}

			EnemySpies = -1;
		}

		public DiplomacyBaseInfo(CommandData data, string owner) : this(data)
		{
			// Looks up the relation by owner name for any player type. It then registers this base
			// with that relation, unless the relation already has a base with the same id.
			relationship = BaseService<DiplomacyService>.instance.getRelation(owner, PlayerType.ANY);
			if(_relationship != null && !_relationship.isExistBase(id))
			{
				_relationship.ApplyBase(this);
			}
		}

		public virtual DiplomacyRelationInfo relationship
		{
			get
			{
				return _relationship;
			}
			set
			{
				_relationship = value;

				// The owner id stays -1 when there is no relation or when no player model is
				// returned for the relation's user name.
				long ownerId = -1;
				if(_relationship != null)
				{
					var playerModel = PlayerModel.GetPlayerAddIfNotExists(_relationship.getUserName);
					if(playerModel != null)
					{
						ownerId = playerModel.Id;
					}
				}
				SetOwner(ownerId);
			}
		}

		public virtual List<LordInfo> lords
		{
			get
			{
				return _lords;
			}
			set
			{
				_lords = value;
			}
		}

		public override int spies
		{
			get
			{
				// An own base uses the inherited count. Any other base uses the spies stored in
				// its entity container.
				if(relationship.relationship == DiplomacyRelationship.OWN)
				{
					return base.spies;
				}
				return entityContainer.GetQuantityInEntityType(EntityType.Spy);
			}
		}

		public int EnemySpies { get; set; }
		public string EnemySpiesOwner { get; set; }

		public virtual ObtainedAccessLevel AccessLevel
		{
			get
			{
				if(relationship.relationship == DiplomacyRelationship.UNION)
				{
					return ObtainedAccessLevel.SECONDARY_ASTEROIDS;
				}

				if(relationship.relationship == DiplomacyRelationship.OWN)
				{
					return ObtainedAccessLevel.FULL_CONTROLL;
				}

				return ObtainedAccessLevel.NONE;
			}
		}

		public string StringId { get; private set; }

		public override string name
		{
			get
			{
				if (Type == BaseType.EMPTY)
				{
					return AstroLordsLocalization.getValue("OORTOBJECTS_EMPTY_ASTEROID_TITLE");
				}
				return DiplomacyService.getBaseName(base.name, relationship != null ? relationship.playerType : PlayerType.USER);
			}
		}

		public virtual bool BanToAccessHangar
		{
			get
			{
				return false;
			}
		}

		public void ApplyStarBase(CommandData starBaseData)
		{
			if(starBaseData == null)
			{
				return;
			}

			// The old starbase is taken out of buildings first, so the list never holds both the
			// old and the new one.
			if(starBase != null)
			{
				buildings.Remove(starBase);
			}

			UpdateStarbase(new DiplomacyStarBaseInfo(starBaseData));
			starBase.CalculateStatistics(id);
			buildings.Add(starBase);
		}

		private List<LordInfo> GetCaptainsFromDiplomacyRelations()
		{
			var result = new List<LordInfo>();
			// Fetches the relation again from DiplomacyService by name and type, and keeps only
			// the lords positioned on this base. The result is empty if no relation is found.
			var diplomacyRelation = BaseService<DiplomacyService>.instance.getRelation(relationship.userName, relationship.playerType);
			if(diplomacyRelation == null)
			{
				return result;
			}

			foreach(var lord in diplomacyRelation.lords)
			{
				if(lord.position.BaseId == id)
				{
					result.Add(lord);
				}
			}

			return result;
		}

		public virtual List<LordInfo> GetCapsOnBase
		{
			get
			{
				return GetCaptainsFromDiplomacyRelations();
			}
		}

		public void ApplyHangar(List<LordInfo> lords)
		{
			// The list is cleared first. A null list or a banned hangar therefore leaves the base
			// with no lords instead of stale ones.
			this.lords.Clear();
			if(lords == null || BanToAccessHangar)
			{
				return;
			}
			
			this.lords.AddRange(LordUtils.getFilteredHangarBaseLords(lords, id));
		}

		public virtual void setSpies(int quantity)
		{
			entityContainer.SetQuantityInEntityType(EntityType.Spy, quantity);
		}

		private bool isOwnNube
		{
			get
			{
				// True only for own or neutral bases while the science service reports isOwnNube.
				return relationship != null && (relationship.relationship == DiplomacyRelationship.OWN || relationship.relationship == DiplomacyRelationship.NEUTRAL) && BaseService<ScienceService>.instance.isOwnNube;
			}
		}

		public float notNubeLongitude
		{
			get
			{
				// While isOwnNube holds, the coordinates are hidden as 0.
				return isOwnNube ? 0 : longitude;
			}
		}

		public float notNubeLatitude
		{
			get
			{
				return isOwnNube ? 0 : latitude;
			}
		}

		public override bool IsOwn
		{
			get
			{
				return relationship != null && relationship.relationship == DiplomacyRelationship.OWN;
			}
		}

		public override string ToString()
		{
			return string.Format("[DiplomacyBaseInfo: owner={0}, relationship={1}, id={2}, StringId={3}]", relationship.getUserName, relationship.relationship, id, StringId);
		}

		public OortEntityType GetOortType()
		{
			return DiplomacyRelationInfo.GetAsteroidOotEntityTypeByRelation(relationship.relationship, relationship.getUserName);
		}

		public virtual int CannonsCount
		{
			get
			{
				// Counts only repaired cannons. It returns 0 when there is no starbase or no
				// statistics yet.
				if (starBase != null && starBase.statistics != null)
				{
					return starBase.statistics.repairedCannonsCount;
				}
				return 0;
			}
		}
	}
}
