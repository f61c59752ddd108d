/*
 * Turns raw CommandData entries into ExtendedLordInfo objects tagged with the owner's player id
 * and the USER player type, then narrows lord lists to lords stationed at a given base. One filter
 * returns a new list and another removes non-base lords in place.
 */
using System.Collections.Generic;
using Astrolords.Datatypes;
using AstroLords.Domain;
using AstroLords.Domain.Missions;
using AstroLords.Player;

public static class LordUtils {

    public static List<ExtendedLordInfo> HangarInfoToExtendedLordInfo(System.Collections.ArrayList lordList, string playerName)
    {
        var filteredLordList = new List<ExtendedLordInfo>();
        ExtendedLordInfo filteredLord;
        // The player id is looked up once and shared by every converted lord.
        long playerId = PlayerModel.GetPlayer(playerName).Id;
        // Each ArrayList element is cast to CommandData, so an element of another type throws.
        foreach (CommandData lordInfo in lordList)
        {
            filteredLord = new ExtendedLordInfo(lordInfo, playerId);
            filteredLord.playerType = AstroLords.Domain.Diplomacy.PlayerType.USER;
            filteredLordList.Add(filteredLord);
        }

        return filteredLordList;
    }

    public static List<ExtendedLordInfo> GetFilteredExtendedLordInfo(System.Collections.ArrayList lordList,
        string ownerName, int baseId)
    {
        var extLordMissions = HangarInfoToExtendedLordInfo(lordList, ownerName);
        var filteredLordMissions = new List<ExtendedLordInfo>();

        foreach (ExtendedLordInfo location in extLordMissions)
        {
            // Keeps a lord only if its position type is BASE and its base id equals baseId.
            if (location.position.Type != BaseLordLocation.LordsPositionType.BASE || location.position.BaseId != baseId)
                continue;

            filteredLordMissions.Add(location);
        }

        return filteredLordMissions;
    }

    public static List<LordInfo> getFilteredHangarBaseLords(List<LordInfo> lords, long baseId)
    {
        var baseLordsFromHangar = new List<LordInfo>();

        foreach (LordInfo lord in lords)
        {
            if (lord.position.Type != BaseLordLocation.LordsPositionType.BASE || lord.position.BaseId != baseId)
                continue;

            baseLordsFromHangar.Add(lord);
        }

        return baseLordsFromHangar;
    }

    public static void filterHangarBaseLords(List<LordInfo> lords)
    {
        // Runs backward so RemoveAt does not skip entries; lords positioned at any base stay, all
        // others are removed from the caller's list.
        for (int i = lords.Count - 1; i >= 0; i--)
        {
            if (lords[i].position.Type == BaseLordLocation.LordsPositionType.BASE)
                continue;
            
            lords.RemoveAt(i);
        }
    }

    public static void HackAddLordOwnerName(CommandData data, string player)
    {
        // Writes the name only when the key is absent, so an existing playerName is kept.
        if (!data.ContainsKey("playerName"))
            data.SetString("playerName", player);
    }
}
