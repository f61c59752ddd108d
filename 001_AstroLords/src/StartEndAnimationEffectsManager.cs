/*
 * Animation manager that clears and starts its particle effects when effects play, and clears and
 * stops them when they stop.
 */
using UnityEngine;
using System.Collections.Generic;

public class StartEndAnimationEffectsManager : StartEndAnimationManager
{
    [SerializeField]
    private List<ParticleSystem> _effects;

    /// <summary>
    /// Effects start stopped and empty until the base class plays them.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        foreach (var effect in _effects)
        {
            effect.Clear();
			effect.Stop();
        }
    }

    protected override void StopEffects()
    {
        base.StopEffects();
        foreach (var effect in _effects)
        {
            effect.Clear();
            effect.Stop();
        }
    }

    protected override void PlayEffects()
    {
        base.PlayEffects();
        foreach (var effect in _effects)
        {
            effect.Clear();
            effect.Play();
        }
    }
}
