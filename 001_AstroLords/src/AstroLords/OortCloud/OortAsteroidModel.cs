/*
 * Models an asteroid on the Oort cloud radar, identified by owner name, numeric id and string id.
 * Its base info, location, title and icon are looked up from OortModel2 on every access.
 * DeserializeAsteroid registers the base with OortModel2 before building the model, because the
 * constructor's checks read that base. Foreign asteroids sent as USER_ASTEROID are re-typed by
 * diplomatic relation. Equality depends on the type: alien asteroids compare by owner, empty ones
 * by string id, and the rest by owner and numeric id.
 */
using System;
using System.Resources;
using Astrolords.Datatypes;
using AstroLords.Domain.Diplomacy;
using AstroLords.Domain.OortCloud;
using AstroLords.Domain;
using AstroLords.Services;
using AstroLords.Base;
using AstroLords.Player;
using UnityEngine;

namespace AstroLords.OortCloud
{
    public class OortAsteroidModel : OortEntityModel
        , ListUtils.IUpdatableListItem
    {
		/// <summary>
		/// The asserts state the identity rules. Empty asteroids need a string id; all others need
		/// an empty string id and a numeric id other than -1. Non-alien owners must resolve to user
		/// players, and names have no spaces. The base must already be registered with a location.
		/// USER_ASTEROID is only for the current player, and own bases must be
		/// DiplomacyOwnBaseInfo.
		/// </summary>
		public OortAsteroidModel(OortEntityType type, string ownerName, long asteroidId, string stringId) 
			: base(type)
		{
            this.OwnerName = ownerName;
            this.AsteroidId = asteroidId;
            this.StringId = stringId;

            AppUtils.Assert(type == OortEntityType.ALIEN_ASTEROID || type == OortEntityType.ALLY_ASTEROID || type == OortEntityType.EMPTY_ASTEROID || type == OortEntityType.ENEMY_ASTEROID || type == OortEntityType.NEUTRAL_ASTEROID || type == OortEntityType.USER_ASTEROID, "Not aster type");
            AppUtils.Assert(Type != OortEntityType.EMPTY_ASTEROID || !string.IsNullOrEmpty(stringId), "aster should be by string id");
            AppUtils.Assert(Type == OortEntityType.EMPTY_ASTEROID || (string.IsNullOrEmpty(stringId) && asteroidId != -1), "aster should be by long id");
            AppUtils.Assert(Type == OortEntityType.ALIEN_ASTEROID || DiplomacyService.GetPlayerTypeFromName(ownerName) == PlayerType.USER, "all asters with numeric names should have alien type.");
            AppUtils.Assert(!ownerName.Contains(" "), "Wrong aster name");
			AppUtils.Assert(BaseModel != null, "Aster does not exist");
			if (BaseModel != null)
			{
				AppUtils.Assert(BaseModel.Location != null, "Aster's location does not exist");
			}
            AppUtils.Assert(Type != OortEntityType.USER_ASTEROID || ownerName == PlayerModel.CurrPlayer.Name, "USER_ASTEROID should be only for player's asteroid");
            AppUtils.Assert(ownerName != PlayerModel.CurrPlayer.Name || BaseModel is DiplomacyOwnBaseInfo, "Own bases should be of type DiplomacyOwnBaseInfo");
        }

		public string OwnerName
		{
			get;
			private set;
		}

		public long AsteroidId
		{
			get;
			private set;
		}

		public string StringId
		{
			get;
			private set;
		}

		/// <summary>
		/// Looked up on every read by owner name and both ids, so it follows whatever OortModel2
		/// holds at that moment. It is null when OortModel2 has no instance.
		/// </summary>
		public DiplomacyBaseInfo BaseModel
		{
			get
			{
				return (OortModel2.Instance == null ? null : OortModel2.Instance.GetBase(OwnerName, AsteroidId, StringId));
			}
		}

		/// <summary>
		/// Reads the base's shown location, so a base must be registered for this asteroid.
		/// </summary>
		public override IReadonlyOortLocationModel Coo
		{
			get
			{
				if (BaseModel == null)
				{
					if (BaseModel == null)
					{
						UnityEngine.Debug.Log("hi");
					}
				}
				return BaseModel.ShownLocation;
			}
		}

		public override bool IsMultiplayerContent
		{
			get
			{
				return true;
			}
		}


        [Beebyte.Obfuscator.SkipRenameAttribute]
        public override void UpdateFrom(ListUtils.IUpdatableListItem updatedItem)
        {
            var asteroid = updatedItem as OortAsteroidModel;
            AppUtils.Assert(asteroid != null, "Type mismatch");

            StartBatchChange();

            if (Type != asteroid.Type)
            {
                ChangeType(asteroid.Type);
            }
            this.OwnerName = asteroid.OwnerName;
            this.AsteroidId = asteroid.AsteroidId;

            //NOTIFY!
            NotifyObservers();

            EndBatchChange();
        }

        /// <summary>
        /// Reads the optional "id" as the string id. Then, depending on the type, it registers the
        /// base with OortModel2 before the model is built.
        /// </summary>
        public static OortAsteroidModel DeserializeAsteroid(CommandData data, OortEntityType type)
        {
            string ownerName;
            
            var stringId = string.Empty;

            if (data.ContainsKey("id"))
            {
                 stringId = data.GetString("id");
            }

            long asteroidId = -1;

            switch (type)
            {
                // Empty asteroids have no owner and numeric id -1. A neutral base of EMPTY type is
                // created at the given location and keyed by the string id.
                case OortEntityType.EMPTY_ASTEROID:
                    var photoOriginLocation = OortLocationModel.DeserializeLocation(data.GetCommandData("location"));
                    ownerName = string.Empty;
					DiplomacyBaseInfo ephemeralAsteroid = new DiplomacyBaseInfo(asteroidId,
					                                                            stringId,
					                                                            new DiplomacyRelationInfo(ownerName, PlayerType.NONE, DiplomacyRelationship.NEUTRAL),
					                                                            photoOriginLocation,
					                                                            global::Assets.Scripts.Clean.Configuration.BasesConfig.BaseType.EMPTY);
                    OortModel2.Instance.CreateOrUpdateBase(ownerName, asteroidId, stringId, ephemeralAsteroid);
                    break;
                // Alien asteroids drop the string id. They are keyed by the upper-cased owner name
                // and "baseId", with a base of ALIEN type and AI relation.
                case OortEntityType.ALIEN_ASTEROID:
                    stringId = string.Empty;
                    ownerName = data.GetString("name").ToUpper();
                    asteroidId = data.GetLong("baseId");
                    photoOriginLocation = OortLocationModel.DeserializeLocation(data.GetCommandData("location"));
					DiplomacyBaseInfo alienAsteroid = new DiplomacyBaseInfo(asteroidId,
					                                                        stringId,
					                                                        new DiplomacyRelationInfo(ownerName, PlayerType.ALIEN, DiplomacyRelationship.AI),
					                                                        photoOriginLocation,
					                                                        global::Assets.Scripts.Clean.Configuration.BasesConfig.BaseType.ALIEN);
                    OortModel2.Instance.CreateOrUpdateBase(ownerName, asteroidId, stringId, alienAsteroid);
                    break;

                case OortEntityType.NEBULA:
				case OortEntityType.TRADE_STATION:
					return null;

				// Other asteroids take the upper-cased "username", or the current player's name
				// when it is absent. The numeric id comes from the "base" object, or is -1 without
				// one, and the raw base data goes to OortModel2.
				default:
                    if (data.ContainsKey("username"))
                    {
                        ownerName = data.GetString("username").ToUpper();
                    }
                    else
                    {
                        ownerName = PlayerModel.CurrPlayer.Name;
                    }
                    var baseData = data.GetCommandDataOrNull("base");
                    if (baseData != null)
                    {
                        AppUtils.Assert(baseData.ContainsKey("id"), "Asteroid should have an id");
                        asteroidId = baseData.GetLong("id");
                    }
                    else
                    {
                        asteroidId = -1;
                    }
                    OortModel2.Instance.CreateOrUpdateBase(ownerName, asteroidId, stringId, baseData);
                    break;
            }

			// Re-typing is needed because the constructor only allows USER_ASTEROID for the
			// current player. Union gives ALLY and enemy gives ENEMY. Neutral, a missing relation
			// or any other value gives NEUTRAL.
			if (type == OortEntityType.USER_ASTEROID
			    && ownerName != PlayerModel.CurrPlayer.Name)
			{
				DiplomacyRelationInfo relationInfo = DiplomacyService.instance.getRelation(ownerName, PlayerType.USER);
				DiplomacyRelationship relationWithUser = relationInfo != null ? relationInfo.relationship : DiplomacyRelationship.NEUTRAL;

				switch (relationWithUser)
				{
					case DiplomacyRelationship.NEUTRAL:
						type = OortEntityType.NEUTRAL_ASTEROID;
						break;
					case DiplomacyRelationship.UNION:
						type = OortEntityType.ALLY_ASTEROID;
						break;
					case DiplomacyRelationship.ENEMY:
						type = OortEntityType.ENEMY_ASTEROID;
						break;
					default:
						type = OortEntityType.NEUTRAL_ASTEROID;
						break;
				}
			}

			return new OortAsteroidModel(type, ownerName, asteroidId, stringId);
        }

        public override string ToString()
        {
            return string.Format("[OortAsteroidModel: Owner={0}, AsteroidId={1}, stringId={2}, type={3}, Coo={4}]", OwnerName, AsteroidId, StringId, Type, Coo);
        }

        public override bool Equals(object obj)
        {
            var asteroid = obj as OortAsteroidModel;
            if (asteroid == null)
            {
                return false;
            }
            return CompareAsteroids(this.Type, this.OwnerName, this.AsteroidId, this.StringId,
                                    asteroid.Type, asteroid.OwnerName, asteroid.AsteroidId, asteroid.StringId);
        }

        /// <summary>
        /// Different types never match. Alien asteroids match by owner alone, empty ones by string
        /// id alone, and others need both owner and numeric id. For example, two ENEMY asteroids of
        /// owner "A" with ids 5 and 6 differ.
        /// </summary>
        public static bool CompareAsteroids(OortEntityType type1, string owner1, long id1, string id1String, OortEntityType type2, string owner2, long id2, string id2String)
        {
            if (type1 != type2)
                return false;
            if (type1 == OortEntityType.ALIEN_ASTEROID)
            {
                return owner1 == owner2;
            }
            else if (type1 == OortEntityType.EMPTY_ASTEROID)
            {
                return id1String == id2String;
            }
            else
            {
                return owner1 == owner2 && id1 == id2;
            }
        }

        /// <summary>
        /// Applies the same rules without types. Alienness comes from the owner name and emptiness
        /// from a null or empty owner. Both asteroids must agree on each before names or ids are
        /// compared.
        /// </summary>
        public static bool CompareAsteroids(string owner1, long id1, string id1String, string owner2, long id2, string id2String)
        {
            bool owner1IsAlien = DiplomacyService.GetPlayerTypeFromName(owner1) == PlayerType.ALIEN;
            bool owner2IsAlien = DiplomacyService.GetPlayerTypeFromName(owner2) == PlayerType.ALIEN;
            bool owner1Empty = string.IsNullOrEmpty(owner1);
            bool owner2Empty = string.IsNullOrEmpty(owner2);
            if (owner1IsAlien != owner2IsAlien || owner1Empty != owner2Empty)
                return false;
            if (owner1IsAlien)
            {
                return owner1 == owner2;
            }
            else if (owner1Empty)
            {
                return id1String == id2String;
            }
            else
            {
                return owner1 == owner2 && id1 == id2;
            }
        }

        /// <summary>
        /// The current player gives USER_ASTEROID. Otherwise a missing or neutral relation gives
        /// NEUTRAL, so an alien with a neutral relation is NEUTRAL too. A non-neutral relation
        /// gives ALIEN for aliens, ALLY for a union and ENEMY otherwise.
        /// </summary>
        public static OortEntityType GetAsteroidType(PlayerModel owner)
        {
            OortEntityType type = OortEntityType.NOTHING;
            String ownerName = owner != null ? owner.Name : string.Empty;
            if (owner != null && owner.Id == PlayerModel.CurrPlayer.Id)
            {
                type = OortEntityType.USER_ASTEROID;
            }
            else
            {
                DiplomacyRelationInfo relationWithOwner = DiplomacyService.instance.getRelation(ownerName, PlayerType.ANY);
                if (relationWithOwner == null || relationWithOwner.relationship == DiplomacyRelationship.NEUTRAL)
                {
                    type = OortEntityType.NEUTRAL_ASTEROID;
                }
                else
				{
                    if (relationWithOwner.playerType == PlayerType.ALIEN)
					{
                        type = OortEntityType.ALIEN_ASTEROID;
                    }
                    else if (relationWithOwner.relationship == DiplomacyRelationship.UNION)
					{
                        type = OortEntityType.ALLY_ASTEROID;
                    }
                    else
					{
                        type = OortEntityType.ENEMY_ASTEROID;
                    }
                }
            }
            return type;
        }

        /// <summary>
        /// Title and icon come from the registered base: its name, and the icon for its base type.
        /// </summary>
        override public string Title
        {
			get
			{
				return BaseModel.name;
			}
        }

        override public string Ico
        {
			get
			{
				return AtlasManager.GetBaseIconPicName(BaseModel.Type);
			}
        }

		/// <summary>
		/// Gets the last update actual state time.
		/// </summary>
		/// <value>The last update actual state time.</value>
		public long LastUpdateActualStateTime
		{
			get;
			private set;
		}

        /// <summary>
        /// Запоминает время обновления базы до актуального состояния.
        /// </summary>
		public void UpdateActualBaseState()
		{
			// Stores the current server tick for LastUpdateActualStateTime, which stays 0 until
			// this is first called.
			LastUpdateActualStateTime = global::Assets.Scripts.AstroLords.Config.AppGlobalVariables.ServerTick;
		}
    }
}
