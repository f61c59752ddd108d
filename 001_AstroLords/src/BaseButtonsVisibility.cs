/*
 * Decides which base navigation buttons show, based on whose base is being viewed.
 */
using AstroLords.Base;
using AstroLords.Domain;
using AstroLords.Domain.Missions.Result;
using AstroLords.Player;
using UnityEngine;

public class BaseButtonsVisibility
{
    /// <summary>
    /// True when no player is shown or when the shown player is the current player.
    /// </summary>
    private static bool isShowButtons
    {
        get
        {
            if (BaseView2.ShownPlayer == null)
                return true;
            if (PlayerModel.CurrPlayer.Id == BaseView2.ShownPlayer.Id)
                return true;

            return false;
        }
    }

    /// <summary>
    /// True only when a player is shown and that player is alien.
    /// </summary>
    private static bool IsAlien
    {
        get
        {
            if (BaseView2.ShownPlayer == null)
                return false;
            if (BaseView2.ShownPlayer.IsAlien)
                return true;

            return false;
        }
    }

    public static void HandleNavigationButtons(UIEventListener oortButton, UIEventListener arenaNavigationButton,
        UIEventListener hangarNavigationButton, UIEventListener baseNavigationButton)
    {
        // Only oortButton is checked; when it is present, the other three listeners are used as
        // given.
        if (oortButton == null)
            return;

        GameObjectUtils.setActive(oortButton.gameObject, isShowButtons);
        GameObjectUtils.setActive(arenaNavigationButton.gameObject, isShowButtons);
        // The hangar button depends only on the alien check, so it also shows on other non-alien
        // players' bases.
        GameObjectUtils.setActive(hangarNavigationButton.gameObject, !IsAlien);
        GameObjectUtils.setActive(baseNavigationButton.gameObject, true);

        // Sends "Reposition" to this object and its ancestors so a parent layout can close gaps.
        // DontRequireReceiver avoids an error when nothing handles it.
        oortButton.SendMessageUpwards("Reposition", SendMessageOptions.DontRequireReceiver);
    }
}
