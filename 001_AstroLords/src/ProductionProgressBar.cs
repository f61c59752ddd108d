/*
 * Shows one conveyor's product icon, pause icon and progress. UpdateConveyor hides the bar when
 * there is no conveyor or its Id is -1. Otherwise it sets the icons, adding a weapon bubble for
 * shells. Update then polls Progress and IsPaused every frame.
 */
using AstroLords.Base;
using Assets.Scripts.Clean.Configuration;
using UnityEngine;

public class ProductionProgressBar : MonoBehaviour
{
	[SerializeField] private UISprite _productIco;
	[SerializeField] private UISprite _productWeaponBubble;
	[SerializeField] private GameObject _pauseIco;
	[SerializeField] private UISlider _productionProgressBar;

	private IReadonlyConveyorModel _conveyor;

	public void UpdateConveyor(IReadonlyConveyorModel conveyor)
	{
		_conveyor = conveyor;

		// A null conveyor or an Id of -1 hides the whole bar.
		if(_conveyor == null || _conveyor.Id == -1)
		{
			gameObject.SetActive(false);
			return;
		}

		gameObject.SetActive(true);

		// Shells get an extra weapon bubble sprite on top of the product icon.
		if(Entity.EntityTypeToCategory(_conveyor.ResultType) == EntityCategory.Shell)
		{
			_productWeaponBubble.gameObject.SetActive(true);
			_productWeaponBubble.spriteName = AtlasManager.GetWeaponBubblePicName(_conveyor.ResultType);
			// MakePixelPerfect sizes each sprite to its native pixel size after the sprite
			// changes.
			_productWeaponBubble.MakePixelPerfect();
		}
		else
		{
			_productWeaponBubble.gameObject.SetActive(false);
		}

		_productIco.spriteName = AtlasManager.GetEntityPicName(_conveyor.ResultType);
		_productIco.MakePixelPerfect();

		UpdateProgress();
	}

	/// <summary>
	/// UpdateConveyor deactivates the object for a null conveyor or Id -1, which stops these
	/// per-frame calls.
	/// </summary>
	private void Update() {
		UpdateProgress ();
	}

	public void UpdateProgress()
	{
		// Progress is copied straight into the slider, whose value NGUI treats as 0 to 1.
		_productionProgressBar.sliderValue = _conveyor.Progress;
		_pauseIco.SetActive(_conveyor.IsPaused);
	}
}
