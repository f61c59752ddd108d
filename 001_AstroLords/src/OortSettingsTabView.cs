/*
 * Layers popup that mirrors eleven stored Oort display settings in checkboxes. Each time the
 * component is enabled it copies every stored setting into its checkbox, and OnCheckboxChanged
 * writes all eleven back before asking the Oort view to refresh. Show and OnClosePressed open and
 * close the popup through the shared popup controller, the first by resource path.
 */
using UnityEngine;
using AstroLords.OortCloud;

public class OortSettingsTabView : MonoBehaviour
{
	[SerializeField]
	private UICheckbox _showGrid;
	[SerializeField]
	private UICheckbox _showEnemies;
	[SerializeField]
	private UICheckbox _showAllies;
	[SerializeField]
	private UICheckbox _showAgressions;
	[SerializeField]
	private UICheckbox _showClanMembers;
	[SerializeField]
	private UICheckbox _showOwn;
	[SerializeField]
	private UICheckbox _showAsteroidNames;
	[SerializeField]
	private UICheckbox _showLordsNames;
	[SerializeField]
	private UICheckbox _showCoordinates;
	[SerializeField]
	private UICheckbox _showAI;
	[SerializeField]
	private UICheckbox _showStarbaseDisabled;

	/// <summary>
	/// Static, so callers can open the popup without holding an instance of this component.
	/// </summary>
	public static void Show()
	{
		PopUpController.Instance.showPopUp("OortCloud/LayersPopup");
	}

	/// <summary>
	/// Closes through the popup controller rather than disabling this object directly.
	/// </summary>
	public void OnClosePressed()
	{
		PopUpController.Instance.closePopup();
	}

	/// <summary>
	/// Runs on every enable, so each showing of the popup reloads the stored values instead of
	/// keeping checkbox states from the previous showing.
	/// </summary>
	void OnEnable()
	{
		_showGrid.isChecked = SettingsController.GetSetting(SettingsController.SettingsEnum.OortShowGrid);
		_showEnemies.isChecked = SettingsController.GetSetting(SettingsController.SettingsEnum.OortShowEnemies);
		_showAllies.isChecked = SettingsController.GetSetting(SettingsController.SettingsEnum.OortShowAllies);
		_showAgressions.isChecked = SettingsController.GetSetting(SettingsController.SettingsEnum.OortShowAgressions);
		_showClanMembers.isChecked = SettingsController.GetSetting(SettingsController.SettingsEnum.OortShowClan);
		_showOwn.isChecked = SettingsController.GetSetting(SettingsController.SettingsEnum.OortShowOwn);
		_showAsteroidNames.isChecked = SettingsController.GetSetting(SettingsController.SettingsEnum.OortShowAsteroidNames);
		_showLordsNames.isChecked = SettingsController.GetSetting(SettingsController.SettingsEnum.OortShowLordsNames);
		_showCoordinates.isChecked = SettingsController.GetSetting(SettingsController.SettingsEnum.OortShowCoo);
		_showAI.isChecked = SettingsController.GetSetting(SettingsController.SettingsEnum.OortShowAI);
		_showStarbaseDisabled.isChecked = SettingsController.GetSetting(SettingsController.SettingsEnum.OortShowStarbaseOff);
	}

	/// <summary>
	/// Writes every checkbox instead of tracking which one changed, so a single handler serves all
	/// eleven and the stored settings match the whole panel after any change.
	/// </summary>
	void OnCheckboxChanged()
	{
		SettingsController.SetSetting(SettingsController.SettingsEnum.OortShowGrid, _showGrid.isChecked);
		SettingsController.SetSetting(SettingsController.SettingsEnum.OortShowEnemies, _showEnemies.isChecked);
		SettingsController.SetSetting(SettingsController.SettingsEnum.OortShowAllies, _showAllies.isChecked);
		SettingsController.SetSetting(SettingsController.SettingsEnum.OortShowAgressions, _showAgressions.isChecked);
		SettingsController.SetSetting(SettingsController.SettingsEnum.OortShowClan, _showClanMembers.isChecked);
		SettingsController.SetSetting(SettingsController.SettingsEnum.OortShowOwn, _showOwn.isChecked);
		SettingsController.SetSetting(SettingsController.SettingsEnum.OortShowAsteroidNames, _showAsteroidNames.isChecked);
		SettingsController.SetSetting(SettingsController.SettingsEnum.OortShowLordsNames, _showLordsNames.isChecked);
		SettingsController.SetSetting(SettingsController.SettingsEnum.OortShowCoo, _showCoordinates.isChecked);
		SettingsController.SetSetting(SettingsController.SettingsEnum.OortShowAI, _showAI.isChecked);
		SettingsController.SetSetting(SettingsController.SettingsEnum.OortShowStarbaseOff, _showStarbaseDisabled.isChecked);
        // Called only after all eleven settings have been stored.
        OortView2.Instance.OnViewSettingsChanged();
	}
}
