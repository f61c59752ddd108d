/*
 * Spoils entities on a base that exceed their category's storage capacity, losing a fraction of
 * the excess for each whole interval that has passed. Update works out the fractional loss per
 * category and removes whole units type by type in the configured order. It keeps the leftover
 * fraction as the base's pre-spoiled amount for the next call. PreSpoil applies the same formula
 * to estimate how many units of one type are still usable PreSpoilDuration ahead.
 */
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.Clean.Configuration;
using AstroLords.Base;
using AstroLords.Player;
using UnityEngine;

public class SpoilingController
{
    // 10 seconds for benefits
    private const long PreSpoilDuration = 10000L;

    public static void Update(IReadonlyBaseModel baseModelReadonly)
    {
        var baseModel = baseModelReadonly as BaseModel2;
        // Nothing happens until at least one full SpoilInterval has passed since the last spoil.
        if (baseModel.LastSpoilTime + baseModel.SpoilInterval > AppGlobalVariables.ServerTick)
            return;

        // Counts whole intervals elapsed. For example, an interval of 1000 with 3500 ticks elapsed
        // gives 3 cycles.
        int cycles = Mathf.FloorToInt((float)(AppGlobalVariables.ServerTick - baseModel.LastSpoilTime) / baseModel.SpoilInterval);
        float spoilCoefficient = baseModel.SpoilCoeficient;
        foreach (var category in BasesConfig.Instance.GetSpoiledCategories())
        {
            // calculate amount of entities to be spoiled
            int overlimit = baseModel.EntitiesCountByCategoryOnBase(category) - baseModel.GetStorageCapacity(category);


            if (overlimit > 0)
            {
                // calculate prespoiled delta
                float preSpoiled = baseModel.GetPreSpoiledAmount(category);
                // Example: 100 over the limit, coefficient 0.1 and 2 cycles leave 100 × 0.9² = 81,
                // so 19 spoil. Adding 0.4 already pre-spoiled gives 19.4.
                float deltaSpoiled = GetDeltaSpoiled(overlimit, spoilCoefficient, cycles, preSpoiled);
            
                // spoil
                int spoiledCount = Mathf.FloorToInt(deltaSpoiled);
                if (deltaSpoiled > 1f)
                    SpoilAmount(category, spoiledCount, baseModel);
                baseModel.SetPreSpoiledAmount(category, Mathf.Max(0f, deltaSpoiled - spoiledCount));
            }
            else
            {
                // Once the category is within capacity, any accumulated fraction is discarded.
                baseModel.SetPreSpoiledAmount(category, 0f);
            }
        }

        // The timestamp is set to now rather than advanced by whole cycles, so ticks past the last
        // whole cycle are not carried forward.
        baseModel.LastSpoilTime = AppGlobalVariables.ServerTick;
    }

    private static float GetDeltaSpoiled(int overlimit, float spoilCoefficient, int cycles, float preSpoiled)
    {
        // overlimit × (1 − c)^cycles is what survives; the remainder plus the carried fraction is
        // the loss.
        float spoiled = overlimit * Mathf.Pow(1-spoilCoefficient, cycles);
        return overlimit - spoiled + preSpoiled;
    }

    private static void SpoilAmount(EntityCategory category, int amount, BaseModel2 baseModel)
    {
        // Takes from each type, in order, at most what that type holds, until amount reaches zero.
        // Any amount still left after the last type is not removed.
        foreach (EntityType type in BasesConfig.Instance.GetSpoilOrder(category))
        {
            int count = baseModel.EntitiesCountOnBase(type);
            if (count <= 0) continue;

            int spoled = Mathf.Min(amount, count);
            amount -= spoled;

            baseModel.SubtractEntitiesCountOnBase(type, spoled);

            if (amount == 0)
                break;
        }
    }

    /// <summary>
    /// When the base is missing or the type cannot spoil, count is returned unchanged. When the
    /// category is within capacity, count is returned capped at the type's current count.
    /// </summary>
    public static int PreSpoil(int count, EntityType type, long baseId)
    {
        IReadonlyBaseModel baseModel = PlayerModel.CurrPlayer.GetBaseModel(baseId);
        if (baseModel == null)
            return count;

        if (!BasesConfig.Instance.CanBeSpoiled(type))
            return count;

        // entities count
        int typeCount = baseModel.EntitiesCountOnBase(type);

        // pre spoil amount could be no greater than the current entity count
        count = Mathf.Min(count, typeCount);

        // category limit
        var category = Entity.EntityTypeToCategory(type);
        int limit = baseModel.GetStorageCapacity(category);

        // overlimit
        int overlimit = baseModel.EntitiesCountByCategoryOnBase(category);
        if (overlimit <= limit)
            return count;

        // Example: category total 120 and capacity 100 give 20 over; an interval of 1000 gives 10
        // cycles. With coefficient 0.1, 20 × (1 − 0.9¹⁰) ≈ 13.03, which rounds to 13. With 50 of
        // the type and count 30, 50 − 13 = 37, clamped to 30. An interval above 10000 gives 0
        // cycles and no predicted loss.
        float deltaSpoil = GetDeltaSpoiled(overlimit - limit, baseModel.SpoilCoeficient, (int)(PreSpoilDuration / baseModel.SpoilInterval), 0);

        return Mathf.Clamp(typeCount - Mathf.RoundToInt(deltaSpoil), 0, count);
    }
}
