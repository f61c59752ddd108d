/*
 * Applies a colour, or a weapon sector's colour, to a particle start colour and a named material
 * colour, optionally normalized, and can relay the request to child tweeners.
 */
using System;
using AstroLords.Domain;
using AstroLords.UI;
using UnityEngine;

public class EffectColorTweener : MonoBehaviour
{
	[SerializeField]
	private bool _tweenStartColor;
	[SerializeField]
	private bool _tweenShaderColor;
	[SerializeField]
	private string _tweenShaderColorName;
	[SerializeField]
	private bool _normalizeColor;
	[SerializeField]
	private bool _recursive;

	public Color CurrColor { get; private set; }

	public virtual void SetColor(WeaponSector weaponSector)
	{
		var color = Battle.Weapons.ShellConfig.GetWeaponSectorColor(weaponSector);
		SetColorPrivate(color);
		SetColorToChildren(tweener => tweener.SetColor(weaponSector));
	}

	public virtual void SetColor(Color color)
	{
		SetColorPrivate(color);
		// Children get the raw colour, not the normalized one, so each applies its own settings.
		SetColorToChildren(tweener => tweener.SetColor(color));
	}

	private void SetColorPrivate(Color color)
	{
		if (_normalizeColor) {
			// RGB is scaled to sum to 1, e.g. (0.4, 0.2, 0.2) becomes (0.5, 0.25, 0.25); alpha is
			// kept.
			float normFactor = 1f / (color.r + color.g + color.b);
			color = new Color(color.r * normFactor, color.g * normFactor, color.b * normFactor, color.a);
		}
		CurrColor = color;
		if (_tweenStartColor) {
			var particle = GetComponent<ParticleSystem>();
			// The particle keeps its own alpha; only RGB comes from the colour.
			color.a = particle.startColor.a;
			particle.startColor = color;
		}
		if (_tweenShaderColor && renderer != null) {
			var material = renderer.material;
			color.a = material.GetColor(_tweenShaderColorName).a;
			material.SetColor(_tweenShaderColorName, color);
		}
	}

	private void SetColorToChildren(Action<EffectColorTweener> SettingColorToChild)
	{
		if (_recursive) {
			var tweeners = GetComponentsInChildren<EffectColorTweener>();
			foreach (var tweener in tweeners) {
				if (tweener == this) {
					continue;
				}
				// Recursive descendants are skipped and keep their colour; every other descendant,
				// at any depth, is set here.
				if (tweener._recursive) {
					continue;
				}
				SettingColorToChild(tweener);
			}
		}
	}
}
