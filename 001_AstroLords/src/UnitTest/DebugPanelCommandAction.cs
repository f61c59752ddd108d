/*
 * Records a debug panel command and replays it. Replay either sends the command to the server or
 * hands it to the local command processor as a server command. Before either, Execute rewrites
 * lord and base indexes found anywhere in the command into ids taken from the current player.
 */
using System;
using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Net;
using AstroLords.Player;
using UnityEngine;

namespace UnitTest {
    class DebugPanelCommandAction : InputAction {
        public const string TypeString = "DebugPanelCommandAction";
        public CommandData Data;
        /// <summary>
        /// True sends Data to the server on Execute; false processes it locally as a server
        /// command.
        /// </summary>
        public bool SendOrReceive;

        public DebugPanelCommandAction(CommandData data, bool sendOrReceive, long timeStamp) : base(timeStamp) {
            Data = data;
            SendOrReceive = sendOrReceive;
        }

        public override string ToString() {
            return string.Format("DebugPanelCommandAction Data={0}, SendOrReceive={1}, base={2}", Data.ToString(), SendOrReceive, base.ToString());
        }

        public static DebugPanelCommandAction Deserialize(CommandData data, long timeStamp) {
            var cmdData = data.GetCommandData("Data");
            var sendOrReceive = data.GetBool("SendOrReceive");

            return new DebugPanelCommandAction(cmdData, sendOrReceive, timeStamp);
        }

        public override CommandData Serialize() {
            var data = base.Serialize();
            data.SetString("Type", TypeString);
            data.SetCommandData("Data", Data);
            data.SetBool("SendOrReceive", SendOrReceive);
            return data;
        }

        public override void Execute(string recordingName) {
            Debug.Log("Simulating debug panel command");
            // Writes the ids into Data itself, so the changed command is what gets sent or
            // processed.
            SubstituteIndexesWithIds(Data);

            if (SendOrReceive) {
                NetworkCommandsProcessor.SendToServer(Data);
            } else {
                NetworkCommandsProcessor.Instance.ProcessServerCommand(Data, null);
            }
        }

        /// <summary>
        /// Depth-first walk over the command's keys. A lordIndex key adds lordId, taken from the
        /// current player's general at that index, and a baseIndex key adds baseId. Nested
        /// CommandData values are searched the same way, and the index keys stay beside the added
        /// ids.
        /// </summary>
        private void SubstituteIndexesWithIds(CommandData data) {
            var allKeys = data.GetKeys();
            foreach (var key in allKeys) {
                if (key == "lordIndex") {
                    data.SetLong("lordId", PlayerModel.CurrPlayer.GetGeneralByInd(data.GetInt(key)).Id);
                } else if (key == "baseIndex") {
                    data.SetLong("baseId", PlayerModel.CurrPlayer.GetBaseIdByIndex(data.GetInt(key)));
                } else {
                    var val = data.GetRawValue(key, null);
                    if (val is CommandData) {
                        SubstituteIndexesWithIds(val as CommandData);
                    }
                }
            }
        }
    }
}
