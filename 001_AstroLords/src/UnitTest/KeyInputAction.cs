/*
 * Records one keyboard press or release and replays it through AstroInput's key simulation.
 */
using System;
using System.Text;
using Astrolords.Datatypes;
using UnityEngine;

namespace UnitTest {
    class KeyInputAction : InputAction {
        public const string TypeString = "KeyInputAction";
        public KeyCode Key;
        /// <summary>
        /// True for a press, false for a release.
        /// </summary>
        public bool KeyDownOrUp;

        public KeyInputAction(KeyCode key, bool keyDownOrUp, long timeStamp) : base(timeStamp) {
            Key = key;
            KeyDownOrUp = keyDownOrUp;
        }

        public override string ToString() {
            return string.Format("KeyInputAction Key={0}, down or up = {1}, base={2}", Key.ToString(), KeyDownOrUp, base.ToString());
        }

        public static KeyInputAction Deserialize(CommandData data, long timeStamp) {
            // The key is stored by enum name, so Enum.Parse throws on a name that KeyCode lacks.
            var key = (KeyCode) Enum.Parse(typeof(KeyCode), data.GetString("Key"));
            var keyDownOrUp = data.GetBool("KeyDownOrUp");
            return new KeyInputAction(key, keyDownOrUp, timeStamp);
        }

        public override CommandData Serialize() {
            var data = base.Serialize();
            data.SetString("Type", TypeString);
            data.SetString("Key", Key.ToString());
            data.SetBool("KeyDownOrUp", KeyDownOrUp);
            return data;
        }

        /// <summary>
        /// AstroInput schedules the event three loops ahead and drops keys in
        /// SimulationIgnoredKeys, so replaying one of those does nothing.
        /// </summary>
        public override void Execute(string recordingName) {
            if (KeyDownOrUp) {
                AstroInput.SimulateKeyDown(Key);
            } else {
                AstroInput.SimulateKeyUp(Key);
            }
        }
    }
}
