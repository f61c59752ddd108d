/*
 * Stretches a bar's x scale to show a lord's progress through the current level, treating the
 * scale captured at Init as full width.
 */
using UnityEngine;
using AstroLords.Domain;

public class GeneralLevelProgressBarObserverBehaviour : BaseDataTypeObserverBehaviour<LordInfo> {
    private float _maxScale;

    public override void Init() {
        _maxScale = transform.localScale.x;
        base.Init();
    }

    public override void Dealloc() {

        base.Dealloc();
    }

    protected override void DataHasChanged(string key, LordInfo lord)
    {
        if (lord == null)
            return;

        float scale;
        if(ConfigLord.LevelDictionary.ContainsKey(lord.level + 1))
        {
            // Example: 30 experience past the current level out of 120 needed gives 0.25. A 0/0
            // result is NaN and becomes 0, values above 1 are capped, and a lord with no next
            // level in the dictionary gets a full bar.
            scale = (float)lord.GetExperianceAfterLevel(lord.level) / (float)ConfigLord.LevelDictionary[lord.level + 1].Requirements.AdditionalExperience;
            scale = float.IsNaN(scale) ? 0 : scale;

            if (scale > 1f)
                scale = 1f;
        }
        else
        {
            scale = 1f;
        }

        gameObject.setXScale(_maxScale * scale);
    }
}
