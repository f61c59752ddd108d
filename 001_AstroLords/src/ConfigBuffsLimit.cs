/*
 * Reads the "limits" array into Buff objects and publishes the instance as the static Instance.
 * Each Buff wraps a BuffConfig built from a predicate and four optional bounds.
 */
using AstroLords.Buffs;
using AstroLords.Domain;
using AstroLords.Domain.Account;
using Astrolords.Datatypes;
using System.Collections.Generic;

public class ConfigBuffsLimit: BaseDataConfigInfo
{
    public static ConfigBuffsLimit Instance { get; private set; }

    private List<Buff> _limits;
    public IEnumerable<Buff> Limits { get { return _limits; } }

    public ConfigBuffsLimit(CommandData data) : base(data)
    {
        Instance = this;

        _limits = new List<Buff>();

        // A missing "limits" array leaves Limits empty rather than null.
        var limitsData = data.GetArray("limits", null);
        if (limitsData == null) return;

        foreach (CommandData limitData in limitsData)
        {
            string predicate = limitData.GetString("predicate");
            // Any bound that is absent reads as -1f.
            float absoluteMin = limitData.GetFloat("absoluteMinimum", -1f);
            float absoluteMax = limitData.GetFloat("absoluteMaximum", -1f);
            float relativeMin = limitData.GetFloat("relativeMinimum", -1f);
            float relativeMax = limitData.GetFloat("relativeMaximum", -1f);

            var config = new BuffConfig(predicate, absoluteMin, absoluteMax, relativeMin, relativeMax);
            // Each limit buff starts with an empty macro table and its own LimitDescriptor.
            var buff = new Buff(config, new Dictionary<BuffConfig.MacrosPredicate, long>(), new LimitDescriptor());
            _limits.Add(buff);
        }
    }
}
