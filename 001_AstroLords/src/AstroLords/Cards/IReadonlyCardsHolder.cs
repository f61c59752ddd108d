/*
 * Read-only, observable card collection with typed queries per card kind, counts, capacities and
 * lookup by index, id or name.
 */
using System.Collections.Generic;
using AstroLords.Domain;
using AstroLords.Observers;
using System.Collections;

namespace AstroLords.Cards
{
    public interface IReadonlyCardsHolder : IEnumerable, IObservable, IEnumerable<CardModel>
    {
        int Count { get; }
        /// <summary>
        /// new re-declares GetEnumerator so that foreach over the holder yields CardModel rather
        /// than object.
        /// </summary>
        new IEnumerator<CardModel> GetEnumerator();

        /// <summary>
        /// Returns a non-generic IEnumerable, so its items come back as object.
        /// </summary>
        IEnumerable GetCardsByType(EntityType type);

        IEnumerable<ArtefactModel> GetArtifacts();
        IEnumerable<ImproveModel> GetImproves();
        IEnumerable<OfficerModel> GetOfficers();
        IEnumerable<ContractModel> GetContracts();
        IEnumerable<BossCardModel> GetBosses();
        IEnumerable<QuestCardModel> GetQuestCards();

        int GetCardsCountByType(EntityType type);

        int ArtifactsCount { get; }
        int ImprovesCount { get; }
        int OfficersCount { get; }
        int ContractsCount { get; }
        int BossesCount { get; }
        int QuestCardsCount { get; }

        /// <summary>
        /// Capacities exist only for artifacts, improves and officers. Other types go through
        /// GetCapacity.
        /// </summary>
        int ArtifactsCapacity { get; }
        int ImprovesCapacity { get; }
        int OfficersCapacity { get; }

        int GetCapacity(EntityType type);
        int TotalCapacity { get; }

        CardModel GetCardByInd(int ind);
        CardModel GetCard(long id);
        bool Contains(long cardId);

        /// <summary>
        /// Name lookup returns a List, since several cards can share a name.
        /// </summary>
        List<CardModel> GetCardsByName(string name);
    }
}
