/*
 * Shared auction values: a static flag that the bid panel reads to start its input disabled,
 * colors marking the player's own bids in lot headers and bodies, and the transparent checked and
 * dimmed unchecked row backgrounds.
 */
using AstroLords.Configs;
using AstroLords.Domain.Auction;
using UnityEngine;

public class AuctionConstants
{
    public const string Participant = "participant";
    public const string Login = "777";
    public const string Pass = "1";
    public static bool DoWeHaveOurBet = false;
    public static Color myHeaderSectionColor = new Color(0.762f, 255/255f, 0/255f, 1f);
    public static Color myBodySectionColor = new Color(0, 255/255f,0, 1f);
    public static Color SlotCheckedColor = new Color(0/255f, 0/255f, 0/255f, 0f);
    public static Color SlotUnCheckedColor = new Color(0/255f, 0/255f, 0/255f, 0.275f);

}
