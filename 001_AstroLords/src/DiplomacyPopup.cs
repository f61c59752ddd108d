/*
 * Opens the "Diplomacy/DiplomacyPopup" prefab through PopUpController from the static Show, and
 * OnClosePressed closes the current popup again.
 */
using AstroLords;
using AstroLords.Domain;
using AstroLords.Domain.DataProcessing;
using AstroLords.Domain.Diplomacy;
using AstroLords.Services;
using AstroLords.UI;
using AstroLords.UI.Providers;
using UnityEngine;


public class DiplomacyPopup : MonoBehaviour
{
	public static void Show()
	{
		PopUpController.Instance.showPopUp("Diplomacy/DiplomacyPopup");
	}
    
	public void OnClosePressed()
	{
		PopUpController.Instance.closePopup();
	}
}
