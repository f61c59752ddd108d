/// <summary>
/// Holds slot 13 settings as a static singleton. Init replaces Instance with a fresh object,
/// creates four empty sets and fills them from the ShipSlot13 section of the payload. Shell types
/// are converted through the entity name lookup, card names are kept as strings, and ship types for
/// the slot and for the improve card are parsed from enum names. A missing section or array leaves
/// the matching set empty. The static queries return false until Init has run, and otherwise test
/// set membership. An unknown ship type name makes Enum.Parse throw partway through, leaving
/// Instance set but only partly filled.
/// </summary>
public class ConfigSlot13 {
    private System.Collections.Generic.HashSet<EntityType> _shells;
    private System.Collections.Generic.HashSet<string> _cardNames;
    private System.Collections.Generic.HashSet<AstroLords.Domain.ShipType> _ships;
    private System.Collections.Generic.HashSet<AstroLords.Domain.ShipType> _shipsWithCard;

    public ConfigSlot13() {
    }
    
    public static ConfigSlot13 Instance{ get; private set;}

    public static void Init(Astrolords.Datatypes.CommandData data) {
        Instance = new ConfigSlot13();

        Instance._shells = new System.Collections.Generic.HashSet<EntityType>();
        Instance._cardNames = new System.Collections.Generic.HashSet<string>();
        Instance._ships = new System.Collections.Generic.HashSet<AstroLords.Domain.ShipType>();
        Instance._shipsWithCard = new System.Collections.Generic.HashSet<AstroLords.Domain.ShipType>();
        
        var slotData = data.GetCommandDataOrNull("ShipSlot13");
        if (slotData == null)
            return;

        var shellsObj = slotData.GetArray("ShellTypes", null);
        if(shellsObj != null)
            foreach(string sh in shellsObj){
                EntityType shType = Entity.NameToEntityType(sh);
                Instance._shells.Add(shType);
            }
 
        var cardsObj = slotData.GetArray("CardNames", null);
        if(cardsObj != null)
            foreach(string name in cardsObj){
                Instance._cardNames.Add(name);
            }

        var shipsObj = slotData.GetArray("ShipTypes", null);
        if(shipsObj != null)
            foreach(string s in shipsObj){
                AstroLords.Domain.ShipType sType = (AstroLords.Domain.ShipType)System.Enum.Parse(typeof(AstroLords.Domain.ShipType), s);
                Instance._ships.Add(sType);
            }

        var shipsWithCardObj = slotData.GetArray("ShipTypesWithImprove", null);
        if(shipsWithCardObj != null)
            foreach(string s in shipsWithCardObj) {
                AstroLords.Domain.ShipType sType = (AstroLords.Domain.ShipType)System.Enum.Parse(typeof(AstroLords.Domain.ShipType), s);
                Instance._shipsWithCard.Add(sType);
            }
    }

    public static bool ShellAllowed(EntityType shell) {
        return Instance != null && Instance._shells.Contains(shell);
    }

    public static bool CardActivates(string cardName) {
        return Instance != null && Instance._cardNames.Contains(cardName);
    }

    public static bool ShipHasSlot(AstroLords.Domain.ShipType ship) {
        return Instance != null && Instance._ships.Contains(ship);
    }

    public static bool ShipHasSlotWithImprove(AstroLords.Domain.ShipType ship) {
        return Instance != null && Instance._shipsWithCard.Contains(ship);
    }
}
