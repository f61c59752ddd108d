/*
 * Static checks for slot 13, built on the ConfigSlot13 sets. Two validators show an alert and
 * return true when a card or shell does not fit. One method unloads a shell that is not allowed
 * from an own lord's ship. Another reports lords whose slot holds shells although the ship lacks
 * the slot.
 */
using Battle;
using AstroLords.Cards;
using AstroLords.Domain;
using AstroLords.Player;
using AstroLords.Generals;

public class Slot13Controller {
    public static bool CheckActivatingCardOnNotAppropriateCap(LordInfo cap, CardModel card){
        if(card == null)
            return false;

        // Cards that do not activate the slot pass without an alert.
        if(!ConfigSlot13.CardActivates(card.name))
            return false;

        if(!ConfigSlot13.ShipHasSlotWithImprove(cap.ship.shipType)) {
            PopUpController.Instance.showAlertWithMessageKey("SLOT13_IMPROVE_NOT_APPLIABLE");
            return true;
        }
        return false;
    }

    public static bool CheckShellTypeNotAppropriate(EntityType shelltype) {
        if(!ConfigSlot13.ShellAllowed(shelltype)) {
            PopUpController.Instance.showAlertWithMessageKey("SLOT13_SHELL_NOT_APPLIABLE");
            return true;
        }
        return false;
    }

    public static void UnloadIfNeeded(LordInfo cap) {
        if(!cap.IsOwn)
            return;
        // Index 12 is the thirteenth slot in zero-based numbering.
        int slotIndex = 12;
        int quantity = cap.ship.GetWeaponQuantity(slotIndex);
        if(quantity == 0)
            return;
        ShipWeaponInfo shell = cap.ship.GetWeapon(slotIndex);
        // Shells stay only when the ship has the slot and the shell type is allowed; otherwise the
        // whole quantity is removed.
        if(cap.ship.HasSlot13 && ConfigSlot13.ShellAllowed(shell.type))
            return;
        ShipController.RemoveShellsFromShip(cap.Id, slotIndex, quantity);
    }

    public static void ReportIfCheater(ProfileModel profile){
        foreach(LordInfo lord in profile.Lords) {
            ShipWeaponInfo shell = lord.ship.GetWeapon(12);
            if(shell != null && shell.quantity != 0 && shell.type != EntityType.None && !lord.ship.HasSlot13){
                string message = string.Format("Cheater name = {0}, cheater cap id = {1}, \n {2}",
                    profile.Name, lord.Id, ServerErrorMessagePopup.GetMetadataForMessageToDevelopers()
                    );
                ProblemLoggerController.SendToDevelopers("CHEATER_REPORT_SLOT13", message);
            }
        }
    }
}
