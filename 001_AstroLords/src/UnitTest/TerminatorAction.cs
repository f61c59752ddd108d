/*
 * An action whose only payload is its timestamp. Execute does nothing, and it serializes to
 * CommandData holding only TimeStamp and Type.
 */
using System;
using Astrolords.Datatypes;
using UnityEngine;

namespace UnitTest {
    class TerminatorAction : InputAction {
        public const string TypeString = "TerminatorAction";

        public TerminatorAction(long timeStamp) : base(timeStamp) { }

        public override string ToString() {
            return string.Format("TerminatorAction base={0}", base.ToString());
        }

        /// <summary>
        /// Reads nothing from data; the timestamp arrives already parsed by
        /// InputAction.Deserialize.
        /// </summary>
        public static TerminatorAction Deserialize(CommandData data, long timeStamp) {
            return new TerminatorAction(timeStamp);
        }

        public override CommandData Serialize() {
            var data = base.Serialize();
            data.SetString("Type", TypeString);
            return data;
        }

        public override void Execute(string recordingName) { }
    }
}
