/*
 * Popup for renaming the asteroid base currently on screen. OnEnable limits the input length from
 * config and raises the open event; OnChangeNamePressed validates the name, sends the rename
 * request for the shown base, closes the popup and reports a registration event to analytics.
 */
using System;
using Assets.Scripts.Clean.Configuration;
using AstroLords.Domain;
using AstroLords.Player;
using AstroLords.Services;
using UnityEngine;

public class ChangeAsteroidNamePopup : MonoBehaviour
{
    public UILabel AsteroidNameLabel;
    public UIInput _nameInput;

    public static event Action OnChangeAsteroidOpen;
    public static event Action OnChangeAsteroidClosed;

    void OnEnable()
    {
        _nameInput.maxChars = BasesConfig.Instance.MaxNameLength;
        if (OnChangeAsteroidOpen != null)
        {
            OnChangeAsteroidOpen();
        }
    }

	void OnChangeNamePressed()
	{
	    // The name is read from the label, not the input, and trimmed so surrounding spaces are
	    // ignored.
	    var newName = AsteroidNameLabel.text.Trim();
	    var isNameUnused = true;

	    // Exact, case-sensitive comparison against every base of the current player; a match
	    // rejects the name just as an empty one does.
	    foreach (var baseModel in PlayerModel.CurrPlayer.Bases)
	    {
	        if (baseModel.Name == newName)
	        {
	            isNameUnused = false;
	            break;
	        }
	    }

	    if (newName == string.Empty || !isNameUnused)
	    {
            PopUpController.Instance.showAlertWithMessageKey("BAD_ASTEROID_NAME");
            return;
	    }

        var priceWithScience = BasesConfig.Instance.ChangeNameConfig.PriceWithScience;
        var priceWithoutScience = BasesConfig.Instance.ChangeNameConfig.PriceWithoutScience;

	    bool areSciencesStudied = ScienceService.AreSciencesStudied(BasesConfig.Instance.ChangeNameConfig.ScienceRequirements);
	    // The price depends on whether the required sciences are studied; a non-empty price is
	    // only logged as an error here, nothing is charged.
	    EntityContainer price = areSciencesStudied ? priceWithScience : priceWithoutScience;

        if (price.Quantities.Count > 0)
        {
            Debug.LogError("cant deduct player's deuterium fr changing asteroid name in tutorial. This is too cruel.");
        }

        // Passes null as the last argument and closes the popup right after sending.
        MonoSingleton<BaseClient>.Instance.SendChangeAsteroidName(newName,BaseView2.ShownBaseId,null);

	    PopUpController.Instance.closePopup();

        GoogleAnalytics.Instance.SendEffectiveRegistration();
	}
}
