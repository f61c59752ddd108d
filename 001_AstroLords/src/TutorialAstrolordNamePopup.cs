/*
 * Copies the player's name into the label once it becomes non-empty, polling every frame until
 * then, and raises OnChangeAsteroidClosed from NextClicked only after the name has been shown.
 */
using System;
using AstroLords.Player;
using UnityEngine;

public class TutorialAstrolordNamePopup : MonoBehaviour 
{
    public static event Action OnChangeAsteroidClosed;
    private bool _isNameShowed = false;
    public UILabel AstroLordName;

    void Update()
    {
        if (AstroLordName != null && !_isNameShowed && !string.IsNullOrEmpty(PlayerModel.CurrPlayer.Name))
        {
            _isNameShowed = true;
            AstroLordName.text = PlayerModel.CurrPlayer.Name;
        }
    }

    public void NextClicked()
    {
		if(_isNameShowed && OnChangeAsteroidClosed != null)
		{
			OnChangeAsteroidClosed();
		}
    }
}
