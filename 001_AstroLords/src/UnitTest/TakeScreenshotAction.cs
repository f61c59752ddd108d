/*
 * Records a named screenshot step. On replay it captures the screen into the recording's folder.
 * Approval renames that capture so " Approved" sits before the extension.
 */
using System;
using System.Text;
using Astrolords.Datatypes;
using UnityEngine;
using System.IO;

namespace UnitTest {
    class TakeScreenshotAction : InputAction {
        public const string TypeString = "TakeScreenshotAction";
        private const string ApprovedText = " Approved";
        public string ScreenName;

        public TakeScreenshotAction(string screenName, long timeStamp) : base(timeStamp) {
            ScreenName = screenName;
        }

        public override string ToString() {
            return string.Format("TakeScreenshotAction ScreenName={0}, base={1}", ScreenName, base.ToString());
        }

        public static TakeScreenshotAction Deserialize(CommandData data, long timeStamp) {
            var screenName = data.GetString("ScreenName");
            return new TakeScreenshotAction(screenName, timeStamp);
        }

        public override CommandData Serialize() {
            var data = base.Serialize();
            data.SetString("Type", TypeString);
            data.SetString("ScreenName", ScreenName);
            return data;
        }

        public override void Execute(string recordingName) {
            TakeScreenshot(recordingName);
        }

        public void TakeScreenshot(string recordingName) {
            // The folder is built from Application.dataPath with every "Assets" occurrence
            // removed. The capture is given the matching relative path, and the two must name the
            // same folder for the PNG to land there.
            string dirPath = Application.dataPath.Replace("Assets", string.Empty) + "UnitTests/Recordings/" + recordingName;
            Directory.CreateDirectory(dirPath);
            string screenshotPath = "UnitTests/Recordings/" + recordingName + "/" + ScreenName + ".png";

            Application.CaptureScreenshot(screenshotPath);
        }

        /// <summary>
        /// Renames Menu.png to Menu Approved.png, for example. An older approved file is deleted
        /// first because File.Move throws when the target exists; it also throws if no capture
        /// exists.
        /// </summary>
        public void ApproveScreenshot(string recordingName) {
            string currentName = "UnitTests/Recordings/" + recordingName + "/" + ScreenName + ".png";
            string approvedName = "UnitTests/Recordings/" + recordingName + "/" + ScreenName + ApprovedText + ".png";
            if (File.Exists(approvedName)) {
                File.Delete(approvedName);
            }
            File.Move(currentName, approvedName);
        }
    }
}
