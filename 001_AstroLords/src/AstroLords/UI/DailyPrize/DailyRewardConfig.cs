/*
 * Parses the daily reward config: per-day open and reroll prices in deuterium, the possible gifts
 * for every slot of each day, and a list of multipliers with their prices. A gift option is either
 * a counted entity with a minimum and maximum, or an identifiable entity with a list of names.
 * DailyPrizeController reads multipliers and their prices through the static Instance, which Init
 * fills from ConfigController.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Misc;
using AstroLords.Configs;
using AstroLords.Domain;
using AstroLords.Services;
using Astrolords.Datatypes;
using AstroLords.Utilities;
using Facebook.MiniJSON;
using ICSharpCode.SharpZipLib.Zip;
using UnityEngine;

namespace AstroLords.UI.DailyPrize
{
    /// <summary>
    /// Base of the per-slot gift options; it only records which entity type the gift gives.
    /// </summary>
    public abstract class GiftGenerationConfig
    {
        public readonly EntityType GivenEntity;

        public GiftGenerationConfig(EntityType givenEntity)
        {
            this.GivenEntity = givenEntity;
        }
    }

    public class EnumeratedGiftGenerationConfig : GiftGenerationConfig
    {
        public readonly int Minimum;
        public readonly int Maximum;

        public EnumeratedGiftGenerationConfig(EntityType givenEntity, int min, int max) : base(givenEntity)
        {
            this.Minimum = min;
            this.Maximum = max;
        }
    }

    public class IdentifiableGiftGenerationConfig : GiftGenerationConfig
    {
        /// <summary>
        /// Names of the specific items that can be given for this entity type.
        /// </summary>
        public readonly List<string> Names;
        public IdentifiableGiftGenerationConfig(EntityType givenEntity, List<string> names) : base(givenEntity)
        {
            this.Names = names;
        }
    }


    public class DailyRewardConfig : BaseDataConfigInfo
    {
        /// <summary>
        /// Stays null until Init runs.
        /// </summary>
        public static DailyRewardConfig Instance;

        /// <summary>
        /// Index 0 is day 1, and the values are deuterium amounts only.
        /// </summary>
        public System.Collections.ObjectModel.ReadOnlyCollection<int> DayOpenPrice;
        public System.Collections.ObjectModel.ReadOnlyCollection<int> RotationPrice;
        /// <summary>
        /// Indexed by day (0-based), then by slot (0-based), then holds the list of possible gifts
        /// in that slot.
        /// </summary>
        private List<List<List<GiftGenerationConfig>>> daySlotGifts;
        private List<int> _multipliers;
        /// <summary>
        /// Parallel to _multipliers: index i is the price of multiplier i.
        /// </summary>
        private List<EntityContainer> _multipliersPrice;

        public DailyRewardConfig(CommandData data) : base(data)
        {
            var openPrices = new List<int>();
            var rotationPrices = new List<int>();
            daySlotGifts = new List<List<List<GiftGenerationConfig>>>();

            CommandData dailyGiftConfigs = data.GetCommandData("dailyGiftConfigs");
            // Exactly five days are read, keyed "1" through "5".
            for (int i = 1; i <= 5; i++)
            {
                List<List<GiftGenerationConfig>> currentDayGifts = new List<List<GiftGenerationConfig>>();
                daySlotGifts.Add(currentDayGifts);
                CommandData dayGiftConfig = dailyGiftConfigs.GetCommandData(i.ToString());

                CommandData openPriceData = dayGiftConfig.GetCommandData("openPrice");
                EntityContainer openPrice = new EntityContainer(openPriceData);
                // A price containing anything besides deuterium only logs an error, and only the
                // deuterium part is stored. For example, 10 deuterium plus 5 minerals sums to 15,
                // which exceeds 10, so an error is logged and 10 is kept.
                if (openPrice.GetSumQuantity() > openPrice.Deuterium)
                    Debug.LogError("configDailyGifts -> activate next day price should contain only deuterium");
                openPrices.Add(openPrice.Deuterium);

                CommandData rotationPriceData = dayGiftConfig.GetCommandData("rotatePrice");
                EntityContainer rotationPrice = new EntityContainer(rotationPriceData);
                if(rotationPrice.GetSumQuantity() > rotationPrice.Deuterium)
                    Debug.LogError("configDailyGifts -> rotate again price should contain only deuterium");
                rotationPrices.Add(rotationPrice.Deuterium);

                CommandData giftSlotsData = dayGiftConfig.GetCommandData("giftSlotConfigs");
                // Slots are read for keys "1", "2" and so on until the first missing number, so
                // numbering must be contiguous. Slot "1" is stored at index 0.
                for (int j = 1; giftSlotsData.ContainsKey(j.ToString()); j++)
                {
                    List<GiftGenerationConfig> currentSlotGifts = new List<GiftGenerationConfig>();
                    currentDayGifts.Add(currentSlotGifts);

                    CommandData enumeratedSlotGifts = null;
                    CommandData nonEnumeratedSlotGifts = null;

                    System.Collections.ArrayList currentSlotGiftsConfigs = giftSlotsData.GetArray(j.ToString());
                    foreach (CommandData slotGiftConfig in currentSlotGiftsConfigs)
                    {
                        if (slotGiftConfig.ContainsKey("enumeratedGifts"))
                            enumeratedSlotGifts = slotGiftConfig.GetCommandData("enumeratedGifts");
                        if (slotGiftConfig.ContainsKey("nonEnumeratedGifts"))
                            nonEnumeratedSlotGifts = slotGiftConfig.GetCommandData("nonEnumeratedGifts");

                        // Options are added in EntityType declaration order, not config order. A
                        // type present in both sections adds one option from each.
                        Array entities = Enum.GetValues(typeof (EntityType));
                        foreach (EntityType entity in entities)
                        {
                            string entityName = Entity.EntityTypeToName(entity);
                            if (enumeratedSlotGifts != null && enumeratedSlotGifts.ContainsKey(entityName))
                            {
                                CommandData giftEntity = enumeratedSlotGifts.GetCommandData(entityName);
                                int entityMinimum = giftEntity.GetInt("minimum");
                                int entityMaximum = giftEntity.GetInt("maximum");
                                var rewardEntityConfig = new EnumeratedGiftGenerationConfig(entity, entityMinimum, entityMaximum);
                                currentSlotGifts.Add(rewardEntityConfig);
                            }

                            if (nonEnumeratedSlotGifts != null && nonEnumeratedSlotGifts.ContainsKey(entityName))
                            {
                                System.Collections.ArrayList giftEntities = nonEnumeratedSlotGifts.GetArray(entityName);
                                List<string> giftNames = new List<string>();
                                foreach (string giftEntity in giftEntities)
                                    giftNames.Add(giftEntity);
                                var rewardEntityConfig = new IdentifiableGiftGenerationConfig(entity, giftNames);
                                currentSlotGifts.Add(rewardEntityConfig);
                            }
                        }
                    }                
                }
            }

            DayOpenPrice = openPrices.AsReadOnly();
            RotationPrice = rotationPrices.AsReadOnly();
            DeserializeMultipliers(data);
        }

        /// <summary>
        /// Reads the already loaded config from ConfigController.
        /// </summary>
        public static void Init()
        {
            Instance = ConfigController.Instance.getConfig<DailyRewardConfig>();
        }

        public System.Collections.ObjectModel.ReadOnlyCollection<GiftGenerationConfig> GetPossibleGifts(int day, int slot)
        {
            // day is 1-based and slot is 0-based; for example, day 1, slot 0 reads
            // daySlotGifts[0][0]. Out-of-range values return null instead of throwing.
            day--;
            if (0 <= day && day < daySlotGifts.Count && 0 <= slot && slot < daySlotGifts[day].Count)
                return daySlotGifts[day][slot].AsReadOnly();
            return null;
        }

        public int MultipliersCount
        {
            get { return _multipliers.Count; }
        }

        /// <summary>
        /// No bounds check: ind must be in 0..MultipliersCount-1, otherwise the List indexer throws
        /// ArgumentOutOfRangeException, for example for -1. GetMultiplierPrice follows the same
        /// rule.
        /// </summary>
        public int GetMultiplier(int ind)
        {
            return _multipliers[ind];
        }

        public EntityContainer GetMultiplierPrice(int ind)
        {
            return _multipliersPrice[ind];
        }

        private void DeserializeMultipliers(CommandData data)
        {
            _multipliers = new List<int>();
            _multipliersPrice = new List<EntityContainer>();

            // The multipliers key is optional; without it both lists are empty and
            // MultipliersCount is 0.
            if (data.ContainsKey("multipliers"))
            {
                var rawMultipliersData = data.GetArray("multipliers");
                for (int i = 0; i < rawMultipliersData.Count; i++)
                {
                    CommandData rawMultiplierData = rawMultipliersData[i] as CommandData;
                    _multipliers.Add(rawMultiplierData.GetInt("multiplier"));
                    _multipliersPrice.Add(new EntityContainer(rawMultiplierData.GetCommandData("price")));
                }
            }
        }
    }
}
