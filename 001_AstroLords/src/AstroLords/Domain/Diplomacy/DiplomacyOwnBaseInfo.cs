/*
 * Represents the current player's own base inside the diplomacy model. Rather than storing server
 * data, nearly every getter reads live state from PlayerModel.CurrPlayer and from the base model
 * for this id. The setters and ApplyCommandData ignore their input, so relation updates cannot
 * overwrite this base.
 */
using System.Collections.Generic;
using AstroLords.Base;
using AstroLords.Domain.Base;
using AstroLords.Domain.Hangar.Starbase;
using AstroLords.Domain.Missions.Result;
using AstroLords.Player;
using AstroLords.Services;
using Astrolords.Datatypes;

namespace AstroLords.Domain.Diplomacy
{
	public class DiplomacyOwnBaseInfo : DiplomacyBaseInfo
	{
		private readonly StarBaseInfoAdapter _starbase;

		public DiplomacyOwnBaseInfo(long id) : base(id)
		{
			// Runs after the base constructor, whose lords assignment hits the empty setter below.
			// index is copied once here, while the other values are read on each access.
			_starbase = new StarBaseInfoAdapter(id, PlayerModel.CurrPlayer.Id);
			index = BaseModel.Index;
		}

		private IReadonlyBaseModel BaseModel
		{
			get
			{
				// Looked up again on every access, so it follows the player model as it changes.
				return PlayerModel.CurrPlayer.GetBaseModel(id);
			}
		}

		public override void ApplyCommandData(CommandData data)
		{
			// do nothing :/
		}

		public override bool BanToAccessHangar
		{
			get
			{
				return false;
			}
		}

		public override bool IsOwn
		{
			get
			{
				return true;
			}
		}

		protected override BaseLocationInfo locationInfo
		{
			get
			{
				return new BaseLocationInfo(BaseModel.Location.Longitude, BaseModel.Location.Latitude);
			}
			set
			{
			}
		}

		public override ObtainedAccessLevel AccessLevel
		{
			get
			{
				return ObtainedAccessLevel.FULL_CONTROLL;
			}
		}

		public override List<LordInfo> lords
		{
			get
			{
				// Built fresh on each read. ApplyHangar's Clear and AddRange therefore act on a
				// throwaway list, and the own lords remain the only source.
				var result = new List<LordInfo>();
				foreach(var lord in PlayerModel.CurrPlayer.OwnLords)
				{
					if(lord.position.BaseId == id)
					{
						result.Add(lord);
					}
				}

				return result;
			}
			set {}
		}

		public override string name
		{
			get
			{
				return BaseModel.Name;
			}
		}

		public override DiplomacyRelationInfo relationship
		{
			get
			{
				// Always returns the current player's user-type relation from DiplomacyService,
				// whatever was assigned.
				return BaseService<DiplomacyService>.instance.getRelation(PlayerModel.CurrPlayerName, PlayerType.USER);
			}
			set
			{
				// do nothing :(
			}
		}

		public override long PlayerId
		{
			get
			{
				return PlayerModel.CurrPlayer.Id;
			}
		}

		public override void setSpies(int quantity){}
		
		public override int spies
		{
			get
			{
				return BaseModel.EntitiesCountOnBase(EntityType.Spy);
			}
		}

		public override MovementStorage movementStorage
		{
			get
			{
				var model = BaseModel;
				// Zero speed means NONE (no movement); any other speed means NORMAL.
				return new MovementStorage(model.Movement.CurrSpeed == 0 ? MovementType.NONE : MovementType.NORMAL, model.Movement.CurrBearing, model.Movement.CurrSpeed, null);
			}
			set
			{
			}
		}
		public override IReadonlyMovementModel Movement
		{ 
			get
			{
				return BaseModel.Movement;
			}
		}

		public override StarBaseInfo starBase
		{
			get
			{
				return _starbase;
			}
			set{}
		}

		public override BaseLocationInfo ShownLocationInfo
		{
			get
			{
				return locationInfo;
			}
		}

		public override Assets.Scripts.Clean.Configuration.BasesConfig.BaseType Type
		{
			get
			{
				return BaseModel.Type;
			}
			set
			{
				// do nothing :(
			}
		}

		public override bool RadarCanBeShown
		{
			get
			{
				// Requires the starbase switch to be on, a positive radar radius and isOwnNube to
				// be false.
				return BaseModel.Starbase.Switch.Enabled && BaseModel.Starbase.RadarRadius > 0 && !BaseService<ScienceService>.instance.isOwnNube;
			}
		}

		public override List<LordInfo> GetCapsOnBase
		{
			get
			{
				// Collects the own lords based here plus the allied lords whose supporting base is
				// this one.
				var result = new List<LordInfo>();
				foreach(var lord in PlayerModel.CurrPlayer.OwnLords)
				{
					if(lord.position.BaseId == id)
					{
						result.Add(lord);
					}
				}

				foreach(var lord in PlayerModel.CurrPlayer.AlliedLordsArray)
				{
					if(lord.position.SupportingBaseId == id)
					{
						result.Add(lord);
					}
				}
				
				return result;
			}
		}

		public override int CannonsCount
		{
			get
			{
				// Uses the base model's existing cannon count, not the repaired count used for
				// other players' bases.
				return BaseModel.Starbase.ExistingCannonsCount;
			}
		}
	}
}
