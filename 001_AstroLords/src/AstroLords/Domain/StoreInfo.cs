/*
 * Builds an obsolete snapshot of a base's store at construction. It captures minibots and their
 * storage capacity, shell-category weapons with their counts, and the player's credits, tritium
 * and deuterium. It also takes clones of the player's officer, artifact, improve and contract
 * cards. All values are read once from the player and base models.
 */
using System;
using System.Collections.Generic;

using AstroLords.Commands;
using Astrolords.Datatypes;
using AstroLords.Cards;
using AstroLords.Player;

namespace AstroLords.Domain
{
    [Serializable]
    [Obsolete]
    public class StoreInfo : ICommandAdapter
    {
        public int minibotsCapacity;
        public int minibots;
        public int credits;
        public int tritium;
        public int deuterium;

        public List<BaseWeaponInfo> weapons;

        public List<ImproveModel> improves;
        public List<ArtefactModel> artefacts;
        public List<OfficerModel> officers;
        public List<ContractModel> contracts;

        public StoreInfo(long baseId, long playerId)
        {
            var player = PlayerModel.GetPlayer(playerId);
            var baseModel = player.GetBaseModel(baseId);
            minibots = baseModel.EntitiesCountOnBase(EntityType.Minibot);
            minibotsCapacity = baseModel.GetStorageCapacity(EntityCategory.Minibot);
            weapons = new List<BaseWeaponInfo>();
            // Only resource keys whose category is Shell (weapons) become weapon entries, each with its
            // current count on the base.
            foreach (var value in baseModel.BaseResources.Quantities.Keys)
            {
                if (Entity.EntityTypeToCategory(value) != EntityCategory.Shell) continue;
                weapons.Add(new BaseWeaponInfo(baseModel.EntitiesCountOnBase(value), value));
            }

            officers = new List<OfficerModel>();
            artefacts = new List<ArtefactModel>();
            improves = new List<ImproveModel>();
            contracts = new List<ContractModel>();

            credits = player.EntitiesCount(EntityType.Credits);
            tritium = player.EntitiesCount(EntityType.Tritium);
            deuterium = player.EntitiesCount(EntityType.Deuterium);

            foreach (var card in player.Cards.GetOfficers())
            {
                officers.Add(card.Clone() as OfficerModel);
            }

            foreach (var card in player.Cards.GetArtifacts())
            {
                artefacts.Add(card.Clone() as ArtefactModel);
            }

            foreach (var card in player.Cards.GetImproves())
            {
                improves.Add(card.Clone() as ImproveModel);
            }

            foreach (var card in player.Cards.GetContracts())
            {
                contracts.Add(card.Clone() as ContractModel);
            }
        }

        public string GetMinibotsCapacityAndLimit
        {
            get
            {
                // At or under capacity the text is plain. Over capacity only the count is marked,
                // so 12 minibots with capacity 10 gives "[FF0000]12[-]/10".
                if (minibots <= minibotsCapacity)
                {
                    return string.Format("{0}/{1}", minibots, minibotsCapacity);
                }
                return string.Format("[FF0000]{0}[-]/{1}", minibots, minibotsCapacity);
            }
        }

        /// <summary>
        /// Command data is ignored, so the fields change only through the constructor.
        /// </summary>
        public void ApplyCommandData(CommandData data)
        {
        }
    }
}
