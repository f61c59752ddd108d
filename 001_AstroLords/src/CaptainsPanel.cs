using System.Collections.Generic;
using AstroLords.Domain;
using AstroLords.Player;

/// <summary>
/// The captains the player can pick from: the current player's own lords. A player with none is
/// made to hire the first one.
/// </summary>
public static class CaptainsPanel
{
	public static List<LordInfo> GetShownCaps()
	{
		return new List<LordInfo>(PlayerModel.CurrPlayer.OwnLords);
	}

	public static int GetShownCapsCount()
	{
		return PlayerModel.CurrPlayer.OwnLords.Count;
	}

	/// <summary>
	/// Opens the hire popup, with the choice mandatory, once, while the player has no lord. It is
	/// checked every frame, so it does nothing after the popup has been shown.
	/// </summary>
	public static void ShowHireFirstGeneralPopupIfNeeded()
	{
		if (HireLordView.WasShown || PlayerModel.CurrPlayer == null || PlayerModel.CurrPlayer.OwnLords.Count > 0)
		{
			return;
		}
		HireLordView.Show(true);
	}
}
