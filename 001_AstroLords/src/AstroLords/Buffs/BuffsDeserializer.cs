/*
 * Reads a player's buffs from server command data and passes them to
 * BuffsController.OnBuffsReceived. The buffs arrive as a compressed string under
 * "buffsCompressed". That string is unzipped into command data, and its "buffs" array is what gets
 * passed on.
 */
using System.Collections;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.Utilities;
using Astrolords.Datatypes;
using AstroLords.Buffs;
using UnityEngine;

namespace AstroLords.Buffs {
    public static class BuffsDeserializer {
        public static void UpdateBuffs(CommandData buffsData, long playerId) {
            DeserializeBuffsDataZipped(buffsData, playerId);
        }

        private static void DeserializeBuffsDataUnzipped(ArrayList buffsData, long playerId) {
            BuffsController.OnBuffsReceived(playerId, buffsData);
        }

        private static void DeserializeBuffsDataZipped(CommandData data, long playerId) {
            DeserializeBuffsDataUnzipped(GetBuffsArray(data), playerId);
        }

        private static ArrayList GetBuffsArray(CommandData data) {
            // A missing key still reaches the controller, as an empty list for that player.
            if (!data.ContainsKey("buffsCompressed")) {
                return new ArrayList();
            }
            string compressedString = data.GetString("buffsCompressed");
            CommandData unzippedData = AstrolordsArchivator.UnzipCompressedString(compressedString);
            if (AppGlobalVariables.LoggingNetworkEnabled) {
                Debug.Log("unzipped buffs = \n" + unzippedData.ToJson());
            }
            // The unzipped JSON is logged beforehand only when network logging is enabled.
            return unzippedData.GetArray("buffs");
        }
    }
}
