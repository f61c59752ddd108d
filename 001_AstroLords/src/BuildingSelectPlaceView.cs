/*
 * Opens the building placement popup, at most one at a time, and forwards its build and cancel
 * presses to the shown asteroid's HexBuilder instance.
 */
using AstroLords.UI;
using UnityEngine;

public class BuildingSelectPlaceView : MonoBehaviour
{
	/// <summary>
	/// Set by Show and cleared only by OnPopupClosed. While it is set, further Show calls return
	/// without opening a popup.
	/// </summary>
	static bool _shown;
	[SerializeField]
	UILabel _title;
	public static void Show(EntityType buildingType)
	{
		if (_shown)
		{
			return;
		}
		_shown = true;
		BuildingSelectPlaceView popup = PopUpController.Instance.showPopUp("Base/Buildings/BuildingSelectPlacePopup").GetComponent<BuildingSelectPlaceView>();
		popup.Init(buildingType);
	}

	private void Init(EntityType buildingType)
	{
		if (_title != null)
		{
			_title.text = AstroLordsLocalization.GetBuildingTitle(buildingType);
		}
	}

	public void OnPopupClosed()
	{
		_shown = false;
	}

	public void OnBuildPressed()
	{
		HexBuilder.ShownAsteroidInstance.OnPlacingConfirmed();
	}

	public void OnCancelPressed()
	{
		HexBuilder.ShownAsteroidInstance.BuildingPanelOnButtonCancelClicked();
	}
}
