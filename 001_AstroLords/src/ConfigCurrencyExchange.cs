/*
 * Loads currency conversion rules (source type, target type, factor) from the "currencyExchange"
 * array. It answers factor queries through GetFactor, which GetRate turns into a whole-number
 * ratio. The last constructed instance is published through Instance.
 */
using System.Collections;
using System.Collections.Generic;
using AstroLords.Buffs;
using AstroLords.Domain;
using AstroLords.Player;
using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Malls;
using UnityEngine;

public class ConfigCurrencyExchange : BaseDataConfigInfo
{
    public static ConfigCurrencyExchange Instance { get; private set; }

    List<ExchangeSetting> exchangeSettings;

    public ConfigCurrencyExchange(CommandData data)
    {
        Instance = this;

        exchangeSettings = new List<ExchangeSetting>();

        ArrayList infos = data.GetArray("currencyExchange");
        foreach (CommandData info in infos)
        {
            ExchangeSetting setting;
            setting = new ExchangeSetting();

            setting.fromType = Entity.NameToEntityType(info.GetString("from"));
            setting.toType = Entity.NameToEntityType(info.GetString("to"));
            setting.factor = info.GetFloat("factor");

            exchangeSettings.Add(setting);
        }   
    }

    private struct ExchangeSetting
    {
        public EntityType fromType;
        public EntityType toType;
        public float factor;
    }

    /// <summary>
    /// Only the first rule with this exact from/to pair counts. Its factor is wrapped in a
    /// temporary BuffableFloat for PlayerModel.CurrPlayer, which must be set. The Value read from
    /// it is returned, and the wrapper is destroyed before returning. If no pair matches, the
    /// result is -1.
    /// </summary>
    public float GetFactor(EntityType fromType, EntityType toType)
    {
        foreach (var exchangeSetting in exchangeSettings)
        {
            if (exchangeSetting.fromType == fromType && exchangeSetting.toType == toType)
            {
                BuffableFloat f = new BuffableFloat(exchangeSetting.factor, "USER/CURRENCY_EXCHANGE_FACTOR", PlayerModel.CurrPlayer.Id, new PredicatesCollection());
                float res = f.Value;
                f.Destroy();
                return res;
            }
        }
        return -1f;
    }
    /// <summary>
    /// Получить соотношение конвертации для эквивалентных потоков
    /// </summary>
    public void GetRate(EntityType fromType, EntityType toType, out int a, out int b)
    {
        float factor = GetFactor(fromType, toType);
        // GCD(1, factor) is the largest step dividing both 1 and the factor. For example, factor
        // 1.5 gives 0.5, so a = 2 and b = floor(2 * 1.5) = 3. Factor 0.25 gives a = 4, b = 1.
        float invFactorLeftStandOut = GCD(1, factor);
        a = Mathf.RoundToInt(1 / invFactorLeftStandOut);
        b = Mathf.FloorToInt(a * factor);
    }

    /// <summary>
    /// Euclid's algorithm on floats, using % and stopping once b is within 0.001 of zero instead of
    /// exactly zero.
    /// </summary>
    public static float GCD(float a, float b)
    {
        while (Mathf.Abs(b) > 0.001f)
        {
            float tmp = b;
            b = a % b;
            a = tmp;
        }
        return a;
    }
}
