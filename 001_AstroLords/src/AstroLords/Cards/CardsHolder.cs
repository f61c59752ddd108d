/*
 * Holds an ordered, observable list of cards and answers lookups by id, index, type and name,
 * calling NotifyObservers after each change to the list or capacities. Per-type capacities are
 * held either as fixed numbers or as delegates read on demand, and the two SetCapatities overloads
 * switch between these modes. CardsHolderCommandAdapter fills a holder from server CommandData: it
 * reads each type's entries, builds each card through CardModel.CreateCard and appends it with
 * Add, skipping entries the factory returns null for. UpdateFrom and Clone rebuild the card list
 * by cloning each card.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Astrolords.Datatypes;
using AstroLords.Observers;
using UnityEngine;

namespace AstroLords.Cards
{
    public class CardsHolder : Observable, IEnumerable<CardModel>, IReadonlyCardsHolder

    {
        IEnumerator IEnumerable.GetEnumerator() { return _cards.GetEnumerator(); }

        #region Constructors

        public CardsHolder() { _cards = new List<CardModel>(); NotifyObservers(); }
        /// <summary>
        /// Keeps the caller's list itself rather than a copy, so later changes the caller makes to
        /// that list show up here without a notification.
        /// </summary>
        public CardsHolder(List<CardModel> cards) { _cards = cards; NotifyObservers(); }

        #endregion

        #region Query

        public int Count { get { return _cards.Count; } }

        /// <summary>
        /// Rejects EnhancementSlot instances through AppUtils.Assert; new cards go to the end of
        /// the list, and duplicate ids are not checked.
        /// </summary>
        public void Add(CardModel card) { AppUtils.Assert(!(card is EnhancementSlot), "Card model format is obsolete, this is dont supported in model. Only in meliors hangar interfaces.");
            _cards.Add(card); NotifyObservers(); }

        public void Remove(long id)
        {
            // Removes only the first card with a matching id and notifies only when one is found;
            // an unknown id leaves the list and observers untouched.
            for (int i = 0; i < _cards.Count; i++)
            {
                if (_cards[i].id == id)
                {
                    _cards.RemoveAt(i);
                    NotifyObservers();
                    return;
                }
            }
        }

        public CardModel GetCard(long id)
        {
            // Linear search returning the first match, or null when no card has the id; Contains
            // relies on this null.
            foreach (var card in _cards)
                if (card.id == id) return card;
            return null;
        }

        public CardModel GetCardByInd(int ind)
        {
            // No bounds check here; an index outside 0..Count-1 throws ArgumentOutOfRangeException
            // from the list.
            return _cards[ind];
        }
        public bool Contains(long cardId)
        {
            return GetCard(cardId) != null;
        }
        public void Clear()
        {
            _cards.Clear();
            NotifyObservers();
        }

        public IEnumerator<CardModel> GetEnumerator() { return _cards.GetEnumerator(); }

        public IEnumerable GetCardsByType(EntityType type) { return GetCardsListByType(type); }

        /// <summary>
        /// Matches on each card's reported EnhancementCardType, so cards created for
        /// EntityType.Quest, which become QuestCardModel, are found under EntityType.QuestCard, not
        /// Quest.
        /// </summary>
        List<CardModel> GetCardsListByType(EntityType type)
        {
            List<CardModel> result = new List<CardModel>();
            foreach (var card in _cards)
                if (card.EnhancementCardType == type) result.Add(card);
            return result;
        }

        public IEnumerable<ArtefactModel> GetArtifacts()
        {
            // ConvertAll builds a new list; the `as` cast turns any card whose type matches but
            // whose class differs into a null entry rather than throwing.
            return GetCardsListByType(EntityType.Artifact).ConvertAll<ArtefactModel>(item => item as ArtefactModel);
        }

        public IEnumerable<ImproveModel> GetImproves()
        {
            return GetCardsListByType(EntityType.Improve).ConvertAll<ImproveModel>(item => item as ImproveModel);
        }

        public IEnumerable<OfficerModel> GetOfficers()
        {
            return GetCardsListByType(EntityType.Officer).ConvertAll<OfficerModel>(item => item as OfficerModel);
        }

        public IEnumerable<ContractModel> GetContracts()
        {
            return GetCardsListByType(EntityType.Contract).ConvertAll<ContractModel>(item => item as ContractModel);
        }

        public IEnumerable<BossCardModel> GetBosses()
        {
            return GetCardsListByType(EntityType.Boss).ConvertAll<BossCardModel>(item => item as BossCardModel);
        }

        public IEnumerable<QuestCardModel> GetQuestCards()
        {
            return GetCardsListByType(EntityType.QuestCard).ConvertAll<QuestCardModel>(item => item as QuestCardModel);
        }

        public int ArtifactsCount { get { return GetCardsCountByType(EntityType.Artifact); } }
        public int ImprovesCount { get { return GetCardsCountByType(EntityType.Improve); } }
        public int OfficersCount { get { return GetCardsCountByType(EntityType.Officer); } }
        public int ContractsCount { get { return GetCardsCountByType(EntityType.Contract); } }
        public int BossesCount { get { return GetCardsCountByType(EntityType.Boss); } }
        public int QuestCardsCount { get { return GetCardsCountByType(EntityType.QuestCard); } }
        /// <summary>
        /// Counts without allocating a list, so the count properties above avoid building the lists
        /// the Get methods return.
        /// </summary>
        public int GetCardsCountByType(EntityType type)
        {
            int result = 0;
            foreach (var card in _cards)
                if (card.EnhancementCardType == type) ++result;
            return result;
        }

        public List<CardModel> GetCardsByName(string name)
        {
            List<CardModel> list = new List<CardModel>();
            foreach (var card in _cards)
                if (card.name == name) list.Add(card);
            return list;
        }

        /// <summary>
        /// A delegate, when set, takes precedence over the fixed value; each SetCapatities overload
        /// clears whichever form it does not set.
        /// </summary>
        public int ArtifactsCapacity { get { return _artifactsCapacityFunc == null ? _artifactsCapacity : _artifactsCapacityFunc(); } }
        public int ImprovesCapacity { get { return _improvesCapacityFunc == null ? _improvesCapacity : _improvesCapacityFunc(); } }
        public int OfficersCapacity { get { return _officersCapacityFunc == null ? _officersCapacity : _officersCapacityFunc(); } }
        /// <summary>
        /// Returns -1 when no total getter was given, including on a holder whose capacities were
        /// never set.
        /// </summary>
        public int TotalCapacity { get { return _totalCapacityGetter == null ? -1 : _totalCapacityGetter(); } }

        /// <summary>
        /// Only artifacts, officers and improves have capacities; every other type gets -1.
        /// </summary>
        public int GetCapacity(EntityType type)
        {
            switch (type)
            {
                case EntityType.Artifact: return ArtifactsCapacity;
                case EntityType.Officer: return OfficersCapacity;
                case EntityType.Improve: return ImprovesCapacity;
                default: return -1;
            }
        }

        #endregion

        #region Updating

        /// <summary>
        /// Fixed mode: stores the numbers and clears the three capacity delegates so the getters
        /// return these values; the total stays a delegate in both overloads.
        /// </summary>
        public void SetCapatities(int artifactsCapacity, int improvesCapacity, int officersCapacity, Func<int> totalCapacityGetter)
        {
            _artifactsCapacity = artifactsCapacity;
            _improvesCapacity = improvesCapacity;
            _officersCapacity = officersCapacity;
            _totalCapacityGetter = totalCapacityGetter;
            _artifactsCapacityFunc = null;
            _improvesCapacityFunc = null;
            _officersCapacityFunc = null;
            NotifyObservers();
        }

        /// <summary>
        /// Delegate mode: capacities are read on each access, and the fixed fields are reset to -1.
        /// </summary>
        public void SetCapatities(Func<int> artifactsCapacity, Func<int> improvesCapacity, Func<int> officersCapacity, Func<int> totalCapacityGetter)
        {
            _artifactsCapacityFunc = artifactsCapacity;
            _improvesCapacityFunc = improvesCapacity;
            _officersCapacityFunc = officersCapacity;
            _totalCapacityGetter = totalCapacityGetter;
            _artifactsCapacity = -1;
            _improvesCapacity = -1;
            _officersCapacity = -1;
            NotifyObservers();
        }

        #endregion

        public override string ToString()
        {
            string result = string.Empty;
            foreach (var card in _cards) result += card.ToString() + "\n";
            return result;
        }

        #region Cloning

        /// <summary>
        /// The argument must be a CardsHolder, since the `as` cast yields null for any other
        /// IReadonlyCardsHolder and reading its cards then throws. Cards are cloned, but capacities
        /// are copied as their current values: a source whose artifact delegate returns 5 leaves
        /// this holder with a fixed 5 that no longer follows the delegate. The total getter
        /// delegate itself is shared. Observers are notified twice, once by SetCapatities and once
        /// at the end.
        /// </summary>
        public void UpdateFrom(IReadonlyCardsHolder identifiables)
        {
            var from = identifiables as CardsHolder;
            _cards.Clear();
            foreach (var item in from._cards) _cards.Add(item.Clone());
            SetCapatities(from.ArtifactsCapacity, from.ImprovesCapacity, from.OfficersCapacity, from._totalCapacityGetter);
            NotifyObservers();
        }

        /// <summary>
        /// Copies only the cards; the new holder keeps default capacities, so its three fixed
        /// capacities read 0 and TotalCapacity reads -1.
        /// </summary>
        public CardsHolder Clone()
        {
            var list = new List<CardModel>();
            foreach (var item in _cards) list.Add(item.Clone());
            return new CardsHolder(list);
        }
        
        #endregion

        /// <summary>
        /// Order-insensitive: equal counts, and every card here must find a card with the same id
        /// in the other holder that it Equals. With duplicate ids, GetCard returns the first match
        /// in the other holder.
        /// </summary>
        public override bool Equals(object obj)
        {
            var right = obj as CardsHolder;
            if (right == null || right.Count != Count) return false;
            foreach (var card in _cards)
            {
                var found = right.GetCard(card.id);
                if (found == null || !card.Equals(found)) return false;
            }
            return true;
        }

        #region Private members

        private List<CardModel> _cards;
        private Func<int> _totalCapacityGetter;
        /// <summary>
        /// Public and 0 until SetCapatities is called; the capacity getters read these only when
        /// the matching delegate is null.
        /// </summary>
        public int _artifactsCapacity, _improvesCapacity, _officersCapacity;
        private Func<int> _artifactsCapacityFunc, _improvesCapacityFunc, _officersCapacityFunc;

        #endregion
    }

    public static class CardsHolderCommandAdapter
    {
        /// <summary>
        /// Reads two layouts and appends to the holder without clearing it, so applying the same
        /// data twice adds the cards twice. Under "identifiables", each upper-case type key holds
        /// either an array or a map of card entries, while the lower-case keys below each hold a
        /// "data" array. QUESTCARD and QUEST both load as EntityType.QuestCard.
        /// </summary>
        public static void ApplyCommandData(this CardsHolder cardsHolder, CommandData data, bool inUse)
        {
            if (data.ContainsKey("identifiables")) 
            {
                CommandData identifiables = data.GetCommandData("identifiables");
                if (identifiables.ContainsKey("OFFICER"))
                {
                    object officersData = identifiables.GetRawValue("OFFICER", null);
                    ApplyGeneralCommandData(cardsHolder, EntityType.Officer, inUse, officersData);
                }
                if (identifiables.ContainsKey("IMPROVE"))
                {
                    object impronvesData = identifiables.GetRawValue("IMPROVE", null);
                    ApplyGeneralCommandData(cardsHolder, EntityType.Improve, inUse, impronvesData); 
                }
                if (identifiables.ContainsKey("ARTIFACT"))
                {
                    object artifactsData = identifiables.GetRawValue("ARTIFACT", null);
                    ApplyGeneralCommandData(cardsHolder, EntityType.Artifact, inUse, artifactsData);
                }
                if (identifiables.ContainsKey("CONTRACT"))
                {
                    object contractsData = identifiables.GetRawValue("CONTRACT", null);
                    ApplyGeneralCommandData(cardsHolder, EntityType.Contract, inUse, contractsData);
                }
                if (identifiables.ContainsKey("BOSS"))
                {
                    object bossesData = identifiables.GetRawValue("BOSS", null);
                    ApplyGeneralCommandData(cardsHolder, EntityType.Boss, inUse, bossesData);
                }
                if (identifiables.ContainsKey("QUESTCARD"))
                {
                    object bossesData = identifiables.GetRawValue("QUESTCARD", null);
                    ApplyGeneralCommandData(cardsHolder, EntityType.QuestCard, inUse, bossesData);
                }
                if (identifiables.ContainsKey("QUEST"))
                {
                    object questData = identifiables.GetRawValue("QUEST", null);
                    ApplyGeneralCommandData(cardsHolder, EntityType.QuestCard, inUse, questData);
                }
            }
            if (data.ContainsKey("improves"))
            {
                ApplyCommandData(cardsHolder, EntityType.Improve, data.GetCommandData("improves").GetArray("data"), inUse);
            }
            if (data.ContainsKey("artifacts"))
            {
                ApplyCommandData(cardsHolder, EntityType.Artifact, data.GetCommandData("artifacts").GetArray("data"), inUse);
            }
            if (data.ContainsKey("officers"))
            {
                ApplyCommandData(cardsHolder, EntityType.Officer, data.GetCommandData("officers").GetArray("data"), inUse);
            }
            if (data.ContainsKey("contracts"))
            {
                ApplyCommandData(cardsHolder, EntityType.Contract, data.GetCommandData("contracts").GetArray("data"), inUse);
            }
            if (data.ContainsKey("bosses"))
            {
                ApplyCommandData(cardsHolder, EntityType.Boss, data.GetCommandData("bosses").GetArray("data"), inUse);
            }
            if (data.ContainsKey("quests"))
            {
                ApplyCommandData(cardsHolder, EntityType.QuestCard, data.GetCommandData("quests").GetArray("data"), inUse);
            }
        }

        public static void ApplyGeneralCommandData(this CardsHolder cardsHolder, EntityType cardsType, bool inUse, object cardsData)
        {
            // Anything that is not an ArrayList is treated as a map through `as CommandData`, so a
            // value of another type becomes null and fails in the map overload.
            if (cardsData is ArrayList)
                ApplyCommandData(cardsHolder, cardsType, cardsData as ArrayList, inUse);
            else
                ApplyCommandData(cardsHolder, cardsType, cardsData as CommandData, inUse);
        }

        public static void ApplyCommandData(this CardsHolder cardsHolder, EntityType cardsType, ArrayList cardsArrayData, bool inUse)
        {
            // The foreach casts each element to CommandData; null results from CreateCard are
            // skipped.
            foreach (CommandData cardConfigMap in cardsArrayData) 
            {
                CardModel createdCard = CardModel.CreateCard(cardsType, cardConfigMap, inUse);
                if (createdCard != null) cardsHolder.Add(createdCard);
            }
        }

        public static void ApplyCommandData(this CardsHolder cardsHolder, EntityType cardsType, CommandData cardConfigMap, bool inUse)
        {
            // Builds one card per map value; the keys themselves are not used for the card, whose
            // id and name come from each value.
            foreach (string artifactKey in cardConfigMap.GetKeys())
            {
                CommandData cardDefinition = cardConfigMap.GetCommandData(artifactKey);
                CardModel createdCard = CardModel.CreateCard(cardsType, cardDefinition, inUse);
                // Cards the factory cannot build are logged and skipped; a null holder still
                // throws when a card is added.
                if(createdCard == null || cardsHolder == null) Debug.Log("hi");
                if (createdCard != null) cardsHolder.Add(createdCard);
            }
        }
    }
}
