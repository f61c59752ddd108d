/*
 * Keeps a static registry of players keyed by an ever-increasing id, with one marked as the
 * current player. Each instance holds its bases, its player-level resources and cards, its
 * generals, buff-driven capacities and missions, and notifies observers when they change. Resource
 * calls are split by type: user-storable types go to the player's own container, and all others go
 * to a base, with -1 meaning the base at index 0. Reset or DestroyAll clears the registry and
 * destroys every player. Creating a player through the constructor registers it and, if marked
 * current, sets CurrPlayer.
 */
using Assets.Scripts.AstroLords.Config;
using System;
using System.Collections.Generic;
using AstroLords.Cards;
using AstroLords.Base.Buildings;
using AstroLords.Buffs;
using AstroLords.Base;
using AstroLords.Fractions;
using AstroLords.Job;
using AstroLords.Domain;
using AstroLords.Disasters;
using AstroLords.Domain.Missions;
using AstroLords.Observers;
using AstroLords.Services;
using AstroLords.Domain.Science;
using AstroLords.Domain.Diplomacy;

namespace AstroLords.Player
{
    /// <summary>
    /// Модель игрока (читается из общей базы игроков).
    /// </summary>
    public class PlayerModel : Observable
    {
        public const string EmptyBasePlayerName = "EmptyBasePlayer";

        #region Player Manipulations

        /// <summary>
        /// Filled only by the constructor, which adds each new instance under its freshly assigned
        /// Id.
        /// </summary>
        private static Dictionary<long, PlayerModel> _players = new Dictionary<long, PlayerModel>();
        /// <summary>
        /// Incremented before use, so the first id is 1. Reset does not rewind it, so ids keep
        /// growing after a logout and a re-login.
        /// </summary>
        private static Int32 _maxPlayerId = 0;

        /// <summary>
        /// Удалить всех игроков, добавить текущего
        /// </summary>
        public static void Reset(string currPlayerName)
        {
            // Destroy sends each player's observers one last notification and then detaches them,
            // before the registry itself is cleared.
            foreach (PlayerModel player in _players.Values)
            {
                player.Destroy();
            }

            _players.Clear();
            // Cleared before any new player is created. With a null or empty name, CurrPlayer
            // stays null, and DestroyAll relies on this.
            CurrPlayer = null;
            BaseView2.Reset();
            if (!String.IsNullOrEmpty(currPlayerName))
            {
                // The constructor adds the new player to _players and, because isCurrent is true,
                // sets CurrPlayer to it.
                PlayerModel playerModel = new PlayerModel(currPlayerName, false, true);
            }
        }


        /// <summary>
        /// Sometimes it means logout
        /// </summary>
        public static void DestroyAll()
        {
            Reset(null);
        }

        public static PlayerModel CurrPlayer { get; private set; }

        public static string CurrPlayerName
        {
            // Returns an empty string, not null, when no player is current, so callers can compare
            // names without a null check.
            get { return CurrPlayer == null ? string.Empty : CurrPlayer.Name; }
        }

        /// <summary>
        /// Портал, к которому подключен текущий игрок
        /// </summary>
        public static GamePortal Portal { get; private set; }

        public static void SetCurrPlayerPortal(GamePortal playersPortal)
        {
            Portal = playersPortal;
        }

        public static IEnumerable<PlayerModel> Players
        {
            get
            {
                return _players.Values;
            }
        }

        public static PlayerModel GetPlayer(long id)
        {
            if (!_players.ContainsKey(id))
            {
                return null;
            }
            return _players[id];
        }

        public static PlayerModel GetPlayer(string name)
        {
            // A null or empty name returns null without scanning the registry.
            if (string.IsNullOrEmpty(name))
                return null;

            // Linear search. Names are stored in upper case, so the given name is upper-cased
            // before matching.
            foreach (var player in _players.Values)
            {
                if (player.Name == name.ToUpper())
                {
                    return player;
                }
            }
            return null;
        }

        public static PlayerModel GetPlayerAddIfNotExists(string name)
        {
            if (string.IsNullOrEmpty(name))
                return null;

            PlayerModel playerModel = GetPlayer(name);
            if (playerModel != null)
                return playerModel;

            // Players created here are never current. The alien flag comes from what
            // DiplomacyService derives from the name.
            return AddPlayer(
                name,
                DiplomacyService.GetPlayerTypeFromName(name) == PlayerType.ALIEN,
                false);
        }

        /// <summary>
        /// The order matters: missions and buffables are torn down first, then observers get a
        /// final notification, and only then are they removed.
        /// </summary>
        public void Destroy()
        {
            if (_missions != null)
                _missions.Destroy();

            DestroyBuffables();

            this.NotifyObservers();
            this.ClearObservers();
        }
        private void DestroyBuffables()
        {
            // The null checks matter because the constructor calls this before either capacity has
            // been assigned.
            if (_generalsCapacity != null) _generalsCapacity.Destroy();
            if (_currCardsCapacity != null) _currCardsCapacity.Destroy();
        }

        /// <summary>
        /// The only public way to create a player, since the constructor is private.
        /// </summary>
        public static PlayerModel AddPlayer(string name, bool isAlien, bool isCurrent)
        {
            return new PlayerModel(name, isAlien, isCurrent);
        }

        #endregion


        #region General PlayerModel Stuff

        //PlayerModel
        public readonly long Id;
        
        /// <summary>
        /// Keyed by base Id. New bases are stored as the result of Clone on the incoming model, and
        /// later updates are applied to that stored object.
        /// </summary>
        private Dictionary<long, IReadonlyBaseModel> _bases;

        /// <summary>
        /// Its Value is what CurrCardsCapacity returns and what the card holder's capacity lambda
        /// reads.
        /// </summary>
        public BuffableInt _currCardsCapacity;  // Cards capacity
        /// <summary>
        /// Holds player-level quantities of user-storable entity types, together with the cards.
        /// Quantities of other types live on the bases.
        /// </summary>
        private EntityContainer _playerStorableResources;

        /// <summary>
        /// Static callback fired by OnCaptainsDeserialized, which AddGeneral calls after every
        /// insert.
        /// </summary>
        public static Action OnCaptainsChanged;

        private readonly BuffableInt _generalsCapacity;
        private BuffsModel _buffs;
        private int _buffablesCount;

        private MissionsModel _missions;

        private readonly bool _isAlien;

        #endregion

        private PlayerModel(string name, bool isAlien, bool isCurrent)
        {
            // Both capacity fields are still null at this point, so nothing is destroyed here.
            DestroyBuffables();
            
            _maxPlayerId++;
            Id = _maxPlayerId;
            // Dictionary.Add throws on a duplicate key. Because the counter only grows, each new
            // id is unused.
            _players.Add(Id, this);
            // Names are stored upper-cased so that GetPlayer, which upper-cases its argument, can
            // find them.
            Name = name.ToUpper();

            _bases = new Dictionary<long, IReadonlyBaseModel>();
            _playerStorableResources = new EntityContainer(true);
            // The capacity is passed as a lambda, so the card holder reads CurrCardsCapacity at
            // each use and sees later buff changes.
            _playerStorableResources.Identifiables.SetCapatities(-1, -1, -1, () => CurrCardsCapacity);
            _buffs = new BuffsModel();
            _isAlien = isAlien;

            // Each capacity starts from its config value and is tagged with a string key and this
            // player's Id.
            _generalsCapacity = new BuffableInt(UserConfig.Instance.InitialGeneralsCapacity, "USER/LORD_SLOTS_COUNT", Id, new PredicatesCollection());
            _currCardsCapacity = new BuffableInt(UserConfig.Instance.IdentifiablesCapacity, "USER/CAPACITY", Id, new PredicatesCollection());

            if (isCurrent)
            {
                CurrPlayer = this;
                // A brand-new player has no bases yet, so GetBaseIdByIndex(0) returns -1 here.
                BaseView2.SetShownPlayer(Name, GetBaseIdByIndex(0));
            }
        }

        /// <summary>
        /// The incoming model must be a BaseModel2. Otherwise the as cast yields null and the Clone
        /// or UpdateFrom call throws.
        /// </summary>
        public void AddOrUpdateBase(IReadonlyBaseModel baseModel)
        {
            if (!_bases.ContainsKey(baseModel.Id))
            {
                _bases.Add(baseModel.Id, (baseModel as BaseModel2).Clone());
            }
            else
            {
                BaseModel2 existingBase = _bases[baseModel.Id] as BaseModel2;
                // An update that carries an empty location keeps the stored base's current
                // location.
                if (baseModel.Location.IsEmpty)
                    existingBase.UpdateFrom(baseModel, existingBase.Location);
                else
                    existingBase.UpdateFrom(baseModel);
            }
            NotifyObservers();
        }

        /// <summary>
        /// The id must exist; the indexer throws KeyNotFoundException for an unknown id.
        /// </summary>
        public void RemoveBase(long id)
        {
            (_bases[id] as BaseModel2).Destroy();
            _bases.Remove(id);
            NotifyObservers();
        }

        public int BasesCount
        {
            get { return _bases.Count; }
        }
        
        /// <summary>
        /// Изменить имя
        /// </summary>
        /// <param name="newName"></param>
        public void ChangeName(string newName)
        {
            // Upper-cased for the same reason as in the constructor, so lookups by name keep
            // working after a rename.
            Name = newName.ToUpper();
        }

        public string ClanName { get; private set; }

        public void UpdateClan(string name)
        {
            ClanName = name;
            NotifyObservers();
        }

        public FractionModel Fraction { get; private set; }

        /// <summary>
        /// There are three cases. With no current fraction, the new one is assigned and observers
        /// are notified. A null argument clears the fraction and notifies. Otherwise the existing
        /// object is updated in place through UpdateFrom, and this method sends no notification.
        /// </summary>
        public void UpdateFraction(FractionModel fraction)
        {
            if (Fraction == null)
            {
                Fraction = fraction;
                NotifyObservers();
            }
            else
            {
                if (fraction == null)
                {
                    Fraction = null;
                    NotifyObservers();
                }
                else
                {
                    Fraction.UpdateFrom(fraction);
                }
            }
        }

        public string Name { get; private set; }

        public IReadonlyBaseModel GetBaseModel(long id)
        {
            return _bases.ContainsKey(id) ? _bases[id] : null;
        }

        /// <summary>
        /// Contains null
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool ContainsBaseModel(long id)
        {
            return _bases.ContainsKey(id);
        }

        /// <summary>
        /// The name comparison is exact and case-sensitive, unlike player names. The first match
        /// wins, and null is returned if none matches.
        /// </summary>
        public IReadonlyBaseModel GetBaseModel(string name)
        {
            foreach (var item in _bases.Values)
            {
                if (item.Name == name)
                {
                    return item;
                }
            }
            return null;
        }

        public IEnumerable<IReadonlyBaseModel> Bases
        {
            get
            {
                // Returns a new list each time, so callers iterate a snapshot. Bases added or
                // removed during their loop do not disturb it.
                List<IReadonlyBaseModel> result = new List<IReadonlyBaseModel>(_bases.Count);
                foreach (IReadonlyBaseModel baseModel in _bases.Values)
                {
                    result.Add(baseModel);
                }
                return result;
            }
        }

        /// <summary>
        /// Returns -1 when no base contains the building.
        /// </summary>
        public long GetBaseIdByBuildingId(long buildingId)
        {
            foreach (var entry in _bases)
            {
                if (entry.Value.ContainsBuilding(buildingId))
                {
                    return entry.Key;
                }
            }
            return -1;
        }

        public IReadonlyBuildingModel GetBuilding(long buildingId)
        {
            foreach (IReadonlyBaseModel baseModel in _bases.Values)
            {
                IReadonlyBuildingModel building = baseModel.GetBuildingById(buildingId);
                if (building != null) return building;
            }
            return null;
        }

        /// <summary>
        /// Returns -1 when no base has that index. GetBaseModelOrFirst and the constructor both
        /// depend on this result.
        /// </summary>
        public long GetBaseIdByIndex(int baseInd)
        {
            foreach (var base_ in _bases.Values)
            {
                if (base_.Index == baseInd)
                {
                    return base_.Id;
                }
            }
            return -1;
        }


        public int GetBaseIndById(long baseId)
        {
            // Throws for an id that is not in _bases.
            return _bases[baseId].Index;
        }

        public long GetBaseIdByName(string baseName)
        {
            foreach (var item in _bases.Values)
            {
                if (item.Name == baseName)
                {
                    return item.Id;
                }
            }
            return -1;
        }

        public int Guild { get; private set; }

        /// <summary>
        /// Изменить гильдию
        /// </summary>
        /// <param name="guild"></param>
        public void ChangeGuild(int guild)
        {
            // An unchanged guild returns early, so PlayerShortInfoManager and observers are only
            // told about real changes.
            if (Guild == guild)
                return;

            Guild = guild;
            PlayerShortInfoManager.UpdateOwnGuild(guild);
            NotifyObservers();
        }



        #region Identifiables For Player (i.e. CARDS) mostly copied from BaseModel

        public void AddCard(CardModel card)
        {
            _playerStorableResources.Identifiables.Add(card);
            NotifyObservers();
        }

        public void RemoveCard(long id)
        {
            _playerStorableResources.Identifiables.Remove(id);
            NotifyObservers();
        }

        public CardModel GetCard(long id)
        {
            return _playerStorableResources.Identifiables.GetCard(id);
        }

        public void ResetIdentifyables()
        {
            _playerStorableResources.Identifiables.Clear();
            NotifyObservers();
        }

        public IReadonlyCardsHolder Cards
        {
            get { return _playerStorableResources.Identifiables; }
        }

        /// <summary>
        /// Only used by inventoryController.updateOnInventory and generally means  _identifiables.Count + SurpriseCount
        /// </summary>
        public int CurrInventoryItemsCount
        {
            // Adds the number of cards to the quantity of Surprise entities, as EntitiesCount
            // reports it.
            get { return _playerStorableResources.Identifiables.Count + EntitiesCount(EntityType.Surprise);}
        }

        public int CurrCardsCapacity
        {
            get { return _currCardsCapacity.Value; }
        }


        /// <summary>
        /// Collects cards of one type from two places: those equipped on this player's own
        /// generals, and those in the starbase card holders of BaseView2.ShownPlayer's bases. Only
        /// Artifact, Improve and Officer are gathered from generals; other types add nothing from
        /// them.
        /// </summary>
        public List<CardModel> GetUsedIdentifables(EntityType cardType)
        {
            List<CardModel> result = new List<CardModel>();

            foreach (LordInfo general in _ownLordsArray)
            {
                switch (cardType)
                {
                    case EntityType.Artifact:
                        foreach (ArtefactModel entity in general.artefacts)
                        {
                            result.Add(entity);
                        }
                        break;
                    case EntityType.Improve:
                        foreach (ImproveModel entity in general.improves)
                        {
                            result.Add(entity);
                        }
                        break;
                    case EntityType.Officer:
                        foreach (OfficerModel entity in general.officers)
                        {
                            result.Add(entity);
                        }
                        break;
                    default:
                        break;
                }
            }

            // These are the bases of the player currently shown in BaseView2, not necessarily this
            // player's bases.
            foreach (var basemodel in BaseView2.ShownPlayer.Bases)
            {
                IReadonlyStarbaseModel starbase = basemodel.Starbase;
                foreach (object card in starbase.CardsHolder.GetCardsByType(cardType))
                {
                    result.Add(card as CardModel);
                }
            }

            return result;
        }

        public static void SetCardOnGeneral(long cardId, long lordId, long serverTick)
        {
            // Acts on CurrPlayer. Both the card and the general must exist, since neither result
            // is checked before AddCard is called.
            CardModel card = CurrPlayer.GetCard(cardId);
            LordInfo general = CurrPlayer.GetGeneralById(lordId);
            // The card goes onto the general first and only then leaves the inventory.
            general.AddCard(card, serverTick);
            //Убираем карту с базы
            CurrPlayer.RemoveCard(cardId);
        }

        public static void UnsetCardFromGeneral(CardModel card, long lordId, long serverTick)
        {
            LordInfo general = CurrPlayer.GetGeneralById(lordId);
            // A null card does nothing. If the general is missing, the card is still put back into
            // the inventory.
            if (card != null)
            {
                //Убираем карту с генерала
                if (general != null)
                    general.RemoveCard(card, serverTick);

                CurrPlayer.AddCard(card);
            }
        }

        public void AddCardsObserver(IObserver observer)
        {
            _playerStorableResources.Identifiables.AddObserver(observer);
        }

        public void RemoveCardsObserver(IObserver observer)
        {
            _playerStorableResources.Identifiables.RemoveObserver(observer);
        }

        /// <summary>
        /// Pair with EndIdentifiablesBatchChange around a group of card changes.
        /// </summary>
        public void StartIdentifiablesBatchChange()
        {
            _playerStorableResources.Identifiables.StartBatchChange();
        }

        public void EndIdentifiablesBatchChange()
        {
            _playerStorableResources.Identifiables.EndBatchChange();
        }
        #endregion

        public override string ToString()
        {
            string result;
            result = string.Format("[PlayerModel: Name={0}, BasesCount={1}]\n", Name, _bases.Count);
            return result;
        }

        #region Countables (resources and so on) (PlayerModel and bases have same methods)
        /// <summary>
        /// If baseId == -1 then first base's resource will be taken
        /// </summary>
        public int EntitiesCount(EntityType type, long baseId)
        {
            // User-storable types are read from the player container, and baseId is ignored for
            // them.
            if (Entity.IsUserStorable(type))
                return _playerStorableResources.GetQuantityInEntityType(type);

            IReadonlyBaseModel baseModel = GetBaseModelOrFirst(baseId);
            // An unknown base id gives 0 instead of throwing; -1 stands for the first base.
            if (baseModel != null)
                return baseModel.EntitiesCountOnBase(type);
            else
                return 0;
        }

        // -1 stands for the first base.
        private IReadonlyBaseModel GetBaseModelOrFirst(long baseId)
        {
            // If no base has index 0, GetBaseIdByIndex returns -1, and GetBaseModel then looks up
            // -1 and usually finds nothing.
            return GetBaseModel(baseId == -1 ? GetBaseIdByIndex(0) : baseId);
        }

        public IEnumerable<EntityType> PlayersCountableEntities()
        {
            return _playerStorableResources.Quantities.Keys;
        }

        /// <summary>
        /// If baseId == -1 then first base's resource will be taken
        /// </summary>
        public int EntitiesCount(EntityType type)
        {
            return EntitiesCount(type, -1);
        }

        /// <summary>
        /// If baseId = -1 then first base's resource will be altered.
        /// Returns new resource after addition
        /// </summary>
        public int AddToEntitiesCount(EntityType type, int addition, long baseId)
        {
            // An undefined type only logs an error. The method then carries on and routes the type
            // by IsUserStorable.
            if(!Entity.EntityTypeDictionary.ContainsKey((int)type))
                UnityEngine.Debug.LogError(type + " - not defined whether it is userstorable");

            // User storable resource - gold, crystall etc
            if (Entity.IsUserStorable(type))
            {
                _playerStorableResources.Add(type, addition);
                // Player-level changes are reported to resource observers with -1 in place of a
                // base id.
                _resourceObservable.NotifyObservers(type, -1L);
                NotifyObservers();
                return _playerStorableResources.GetQuantityInEntityType(type);
            }
            else
                return (GetBaseModelOrFirst(baseId) as Base.BaseModel2).AddToEntitiesCountOnBase(type, addition);
        }

        /// <summary>
        /// Same as <see cref="AddToEntitiesCount(EntityType, int, long)"/> but uses first base's baseId
        /// </summary>
        public int AddToEntitiesCount(EntityType type, int addition)
        {
            return AddToEntitiesCount(type, addition, -1);
        }

        /// <summary>
        /// Same as <see cref="AddToEntitiesCount(EntityType, int, long)"/> but sets resource to <see cref="countables[type]"/>
        /// </summary>
        public int ChangeEntitiesCount(EntityType type, int count, long baseId)
        {
            if(!Entity.EntityTypeDictionary.ContainsKey((int)type))
                UnityEngine.Debug.LogError(type + " - not defined whether it is userstorable");

            // User storable resource - gold, crystall etc
            if (Entity.IsUserStorable(type))
            {
                // Sets the quantity to an absolute value rather than adding to it. The new value
                // is read back and returned.
                _playerStorableResources.SetQuantityInEntityType(type, count);
                _resourceObservable.NotifyObservers(type, -1L);
                NotifyObservers();
                return _playerStorableResources.GetQuantityInEntityType(type);
            }
            else
            {
                // If no base resolves, for example a player with no base at index 0, the method
                // returns 0 and changes nothing.
                BaseModel2 baseModel = GetBaseModelOrFirst(baseId) as Base.BaseModel2;
                if(baseModel == null)
                {
                    UnityEngine.Debug.Log("hi");
                    return 0;
                }
                // Only a base that was found reaches this call.
                return baseModel.ChangeEntitiesCountOnBase(type, count);
            }
        }

        /// <summary>
        /// "Same as ChangeEntitiesCount(EntityType type, int count, long baseId) but sets resource value to countables[type]"
        /// </summary>
        public int ChangeEntitiesCount(EntityType type, int subtraction)
        {
            // The value passed as subtraction is used as the new count, not as an amount to
            // subtract.
            return ChangeEntitiesCount(type, subtraction, -1);
        }

        /// <summary>
        /// If baseId = -1 then first base's resource will be altered.
        /// Returns new resource after subtraction
        /// </summary>
        public int SubtractFromEntitiesCount(EntityType type, int subtraction, long baseId)
        {
            if(!Entity.EntityTypeDictionary.ContainsKey((int)type))
                UnityEngine.Debug.LogError(type + " - not defined whether it is userstorable");

            // User storable resource - gold, crystall etc
            if (Entity.IsUserStorable(type))
            {
                // Observers are notified in the same order as in AddToEntitiesCount, and the
                // method returns the quantity left afterwards.
                _playerStorableResources.Subtract(type, subtraction);
                _resourceObservable.NotifyObservers(type, -1L);
                NotifyObservers();
                return _playerStorableResources.GetQuantityInEntityType(type);
            }
            else
                return (GetBaseModelOrFirst(baseId) as Base.BaseModel2).SubtractEntitiesCountOnBase(type, subtraction);
        }

        /// <summary>
        /// Same as SubtractFromEntitiesCount(EntityType type, int subtraction, long baseId) but uses first base's baseId
        /// </summary>
        public int SubtractFromEntitiesCount(EntityType type, int subtraction)
        {
            return SubtractFromEntitiesCount(type, subtraction, -1);
        }

        public int EntitiesCountByCategoryOnBase(EntityCategory type, long baseId)
        {
            // The base must exist, since GetBaseModel returns null for an unknown id and that
            // result is used directly.
            return GetBaseModel(baseId).EntitiesCountByCategoryOnBase(type);
        }

        /// <summary>
        /// Resets every base's countables, then the player-level quantities.
        /// ClearPlayerStorableCountables also notifies, so observers hear about this twice.
        /// </summary>
        public void ClearCountableResources()
        {
            foreach (BaseModel2 base_ in _bases.Values)
            {
                base_.ResetCountables();
            }

            ClearPlayerStorableCountables();

            NotifyObservers();
        }

        public void ClearPlayerStorableCountables()
        {
            // Only quantities are cleared; the cards in the same container stay.
            _playerStorableResources.Quantities.Clear();

            NotifyObservers();
        }


        /// <summary>
        /// For MGUI only
        /// </summary>
        public void AddResourceObserver(IObserver observer)
        {
            _resourceObservable.AddObserver(observer);
        }

        /// <summary>
        /// For MGUI only
        /// </summary>
        public void RemoveResourceObserver(IObserver observer)
        {
            _resourceObservable.RemoveObserver(observer);
        }
        /// <summary>
        /// For MGUI only
        /// </summary>
        public void OnResourceChangedOnBase(EntityType type, long baseId)
        {
            // Observers receive this player's Id, not the baseId argument.
            _resourceObservable.NotifyObservers(type, Id);
        }


        /// <summary>
        /// For MGUI only
        /// </summary>
        public void StartResourceBatchChange()
        {
            _resourceObservable.StartBatchChange();
        }
        /// <summary>
        /// For MGUI only
        /// </summary>
        public void EndResourceBatchChange()
        {
            _resourceObservable.EndBatchChange();
        }
        #endregion
        /// <summary>
        /// A separate observable for notifications about a single resource. It carries the entity
        /// type and an id, and supports batching, apart from the model-wide observers.
        /// </summary>
        private OneResourceObservable _resourceObservable = new OneResourceObservable();

        #region General stuff
        /// <summary>
        /// Returns allied lords for current player and allies for otherPlayer by setted allies
        /// </summary>
        public List<LordInfo> AlliedLordsArray
        {
            get
            {
                // For the current player, the list is rebuilt on each read from its missions. It
                // takes support missions that are on their target base and whose destination user
                // equals this player's Name, and keeps only lords owned by other players. For any
                // other player, it returns the list last passed to SetAllyGenerals.
                if (this == CurrPlayer)
                {
                    List<LordInfo> result = new List<LordInfo>();
                    if (CurrPlayer.Missions == null)
                        return result;
                    foreach (MissionInfo mission in CurrPlayer.Missions.getMissions)
                    {
                        SupportMissionInfo supMission = mission as SupportMissionInfo;
                        if (supMission != null)
                            if (supMission.isOnTargetBase)
                                if (supMission.destination.username == Name)
                                {
                                    foreach (ExtendedLordInfo lord in (mission as SupportMissionInfo).Lords)
                                    {
                                        if (lord.playerName != CurrPlayer.Name)
                                            result.Add(lord);
                                    }
                                }
                    }
                    return result;
                }
                else
                    // For civilian player we are setting own player's union lords in AllMapController.ChangePlayerView
                    return _alliedLordsArrayForOtherPlayer;
            }
        }

        /// <summary>
        /// SetAllyGenerals stores the caller's list object itself, so later changes the caller
        /// makes to that list show up here.
        /// </summary>
        List<LordInfo> _alliedLordsArrayForOtherPlayer = new List<LordInfo>();

        public void SetAllyGenerals(List<LordInfo> allyLords)
        {
            _alliedLordsArrayForOtherPlayer = allyLords;
        }

        public static void OnCaptainsDeserialized()
        {
            if (OnCaptainsChanged != null)
                OnCaptainsChanged();
        }

        List<LordInfo> _ownLordsArray = new List<LordInfo>();
        public List<LordInfo> OwnLords
        {
            get { return _ownLordsArray; }
        }
        /// <summary>
        /// Searches own lords first. Allied lords are searched only when includeAllied is true, and
        /// for the current player that rebuilds the allied list from missions.
        /// </summary>
        public LordInfo GetGeneralById(long id, bool includeAllied = false)
        {
            foreach (LordInfo lord in _ownLordsArray)
            {
                if (lord.Id == id)
                    return lord;
            }
            // Здесь иногда дёргается NullPointer, возникает он вот когда: 
            // Открываем карту, в том числе аванпост - в нём мы видим вражеского генерала, его юнионных генералов, не видим генералов других юнионов
            // Открываем ServerMessagesPanel
            // Открываем юнионный аванпост - в нём видим теперь только наших юнионных генералов и вражеского
            if (includeAllied && AlliedLordsArray != null)
                foreach (LordInfo lord in AlliedLordsArray)
                {
                    if (lord.Id == id)
                        return lord;
                }
            return null;
        }
        public LordInfo GetGeneralByInd(int ind)
        {
            // An out-of-range index returns null instead of throwing.
            if (ind < _ownLordsArray.Count && ind >= 0)
            {
                return _ownLordsArray[ind];
            }
            return null;
        }

        public void AddGeneral(LordInfo general)
        {
            _ownLordsArray.Add(general);
            // Re-sorted by ascending Id after every insert, so index order follows Id. For
            // example, adding ids 5 then 2 gives [2, 5], and index 0 is id 2. GetGeneralByInd and
            // GetGeneralInd rely on this order.
            _ownLordsArray.Sort(
                delegate(LordInfo x, LordInfo y)
                {
                    return x.Id.CompareTo(y.Id);
                });
            NotifyObservers();
            // Fires the static OnCaptainsChanged callback, if one is set.
            OnCaptainsDeserialized();
        }

        /// <summary>
        /// Removes only the first general with a matching id. Nothing is notified if none matches,
        /// and OnCaptainsChanged is not fired on removal.
        /// </summary>
        public void RemoveGeneral(long id)
        {
            for (int i = 0; i < _ownLordsArray.Count; i++)
                if (_ownLordsArray[i].Id == id)
                {
                    _ownLordsArray.RemoveAt(i);
                    NotifyObservers();
                    return;
                }
        }

        public IEnumerable<LordInfo> OwnLordsArray
        {
            get { return _ownLordsArray; }
        }

        public int GeneralsCount
        {
            get { return _ownLordsArray.Count; }
        }
        public int GeneralsCapacity
        {
            get
            {
                return _generalsCapacity.Value;
            }
        }

        public Observable GeneralsCapacityObservable { get { return _generalsCapacity; } }

        public int GetGeneralInd(long id)
        {
            for (int i = 0; i < _ownLordsArray.Count; i++)
            {
                if (_ownLordsArray[i].Id == id)
                {
                    return i;
                }
            }
            return -1;
        }

        public List<LordInfo> GetCaptains(long asteroidId, bool showInBattle)
        {
            List<LordInfo> result = new List<LordInfo>();
            foreach (LordInfo lord in _ownLordsArray)
            {
                // An asteroidId of -1 keeps lords at every base.
                if (asteroidId != -1 && lord.position.BaseId != asteroidId)
                    continue;
                // With showInBattle false, only lords whose position type is BASE are kept.
                if (!showInBattle && lord.position.Type != BaseLordLocation.LordsPositionType.BASE)
                    continue;
                result.Add(lord);
            }
            return result;
        }

        public BuffsModel Buffs { get { return _buffs; } }

        public void AddBuffable(Buffable buffable)
        {
            // Each buffable subscribes to this player's BuffsModel, so buff changes reach it
            // through observer notifications.
            _buffs.AddObserver(buffable);
        }

        public void RemoveBuffable(Buffable buffable)
        {
            _buffs.RemoveObserver(buffable);
        }

        public MissionsModel Missions { get { return _missions; } }

        public void InitMissions(MissionsModel missions)
        {
            _missions = missions;
        }

        public bool IsAlien { get { return _isAlien; } }
        public PlayerType PlayerType { get { return IsAlien ? PlayerType.ALIEN : PlayerType.USER; } }


        /// <summary>
        /// Has to be used only after knowing all unions of others
        /// </summary>
        public int ResearchPoinsGeneration
        {
            get
            {
                int result = 0;
                // Sums ScienceGeneration over all of this player's bases.
                foreach (IReadonlyBaseModel baseModel in _bases.Values)
                {
                    result += baseModel.ScienceGeneration;
                }
                return result;
            }
        }

        public bool IsAlly
        {
            get
            {
                // True when any union entry in DiplomacyService has a userName exactly equal to
                // this player's upper-cased Name.
                foreach(UnionInfo info in DiplomacyService.instance.unions)
                {
                    if (info.userName == Name)
                        return true;
                }
                return false;
            }
        }

        public LordInfo GetGeneralByName(string captainName)
        {
            // Exact, case-sensitive match on the general's name; the first match is returned.
            foreach (LordInfo general in _ownLordsArray)
            {
                if (general.name == captainName)
                {
                    return general;
                }
            }
            return null;
        }
        #endregion
    }
}
