/*
 * Shows a lobby player's name and keeps the model for later reads; the level label is always set
 * to "0", and a null model throws.
 */
using System;

using UnityEngine;

using Arena;

public class UIUserData : MonoBehaviour 
{
    [SerializeField]
    private UILabel _labelName;
    [SerializeField]
    private UILabel _labelLevel;

    public BattleLobbyPlayerModel userData { get; private set; }

	public void Set(BattleLobbyPlayerModel userData) 
    {
	    if (userData == null) throw new ArgumentNullException("userData");

	    this.userData = userData;

        _labelName.text = userData.UserName;
        _labelLevel.text = "0";
	}
}
