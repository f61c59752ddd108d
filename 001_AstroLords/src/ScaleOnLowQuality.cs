using System;
using UnityEngine;

/// <summary>
/// Scales the transform on low quality settings only
/// </summary>
public class ScaleOnLowQuality : MonoBehaviour
{
	#region Fields

	/// <summary>
	/// The UI sprite
	/// </summary>
	[SerializeField]
	private UISprite _sprite;

	/// <summary>
	/// Cached transform
	/// </summary>
	private Transform _cachedTransform;

	/// <summary>
	/// The current quality
	/// </summary>
	private int _quality;

	/// <summary>
	/// The scale factor
	/// </summary>
	[SerializeField]
	private float _scale = 2.0f;

	/// <summary>
	/// Currents the name of the sprite.
	/// </summary>
	private string _currSpriteName = String.Empty;

	#endregion Fields

	#region Unity messages

	/// <summary>
	/// Starts this instance
	/// </summary>
	private void Start()
	{
		if (_sprite == null)
		{
			_sprite = GetComponent<UISprite>();
			if (_sprite == null)
				return;
		}
		// Only quality index 0 counts as low quality; at any other index the cached transform
		// stays null, so every later sprite change is ignored.
		_quality = QualityResourcesController.GetCurrResourceQualityInd();
		if (_quality != 0)
			return;
		_cachedTransform = _sprite.transform;
		OnSpriteChanged();
	}

	/// <summary>
	/// Raises the enable event.
	/// </summary>
	private void OnEnable()
	{
		OnSpriteChanged();
	}

	/// <summary>
	/// Update this instance
	/// </summary>
	private void Update()
	{
		if (_sprite != null && _sprite.spriteName != _currSpriteName)
			OnSpriteChanged();
	}

	#endregion Unity messages

	#region Private methods

	/// <summary>
	/// Called when sprite changed
	/// </summary>
	private void OnSpriteChanged()
	{
		// A null cached transform also covers the case where Start has not run yet, because
		// OnEnable fires before Start.
		if (_quality != 0 || _cachedTransform == null)
			return;
		// MakePixelPerfect resets the size first, so the scale multiplies from the sprite's native
		// size rather than from the previous enlargement.
		_sprite.MakePixelPerfect();
		// Storing the name stops Update from scaling the same sprite again on the next frame.
		_currSpriteName = _sprite.spriteName;
		_cachedTransform.localScale *= _scale;
	}

	#endregion Private methods
}
