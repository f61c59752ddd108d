/*
 * Base for recorded input actions. Each action carries a timestamp and serializes to CommandData
 * tagged with a Type string. Deserialize rebuilds an action by choosing the subclass from that
 * tag, and Execute performs the action for the named recording.
 */
using System;
using System.Text;
using Astrolords.Datatypes;
using UnityEngine;

namespace UnitTest {
    abstract class InputAction {
        public long TimeStamp;

        public InputAction(long timeStamp) {
            TimeStamp = timeStamp;
        }

        public override string ToString() {
            return string.Format("TimeStamp={0}", TimeStamp);
        }

        /// <summary>
        /// An unknown Type logs an error and returns null, which Recording.LoadContents adds to its
        /// Actions list as is.
        /// </summary>
        public static InputAction Deserialize(CommandData data) {
            var timeStamp = data.GetLong("TimeStamp");
            var type = data.GetString("Type");
            if (type == MouseInputAction.TypeString) {
                return MouseInputAction.Deserialize(data, timeStamp);
            }
            if (type == KeyInputAction.TypeString) {
                return KeyInputAction.Deserialize(data, timeStamp);
            }
            if (type == TakeScreenshotAction.TypeString) {
                return TakeScreenshotAction.Deserialize(data, timeStamp);
            }
            if (type == DebugPanelCommandAction.TypeString) {
                return DebugPanelCommandAction.Deserialize(data, timeStamp);
            }
            if (type == TerminatorAction.TypeString) {
                return TerminatorAction.Deserialize(data, timeStamp);
            }

            Debug.LogError("Cant find unit test action type " + type);
            return null;
        }

        /// <summary>
        /// Subclasses add Type and their own fields to this result; Deserialize needs both
        /// TimeStamp and Type to be present.
        /// </summary>
        public virtual CommandData Serialize() {
            var result = new CommandData();
            result.SetLong("TimeStamp", TimeStamp);
            return result;
        }

        public abstract void Execute(string recordingName);
    }
}
