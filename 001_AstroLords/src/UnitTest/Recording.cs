/*
 * Holds a named list of input actions and stores it as JSON in
 * UnitTests/Recordings/<Name>.AstroTest. Its screenshots go in a folder of the same name. The
 * paths are relative, so they resolve against the working directory. LoadContents and SaveContents
 * convert between the file and Actions through each action's Deserialize and Serialize. Rename and
 * Delete act on the files, and ApproveScreenshots approves the capture of every screenshot action.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Assets.Scripts.Utilities;
using Astrolords.Datatypes;
using Astrolords.Common;

namespace UnitTest {
    class Recording {
        private const string Extension = ".AstroTest";
        public const string DirectoryPath = "UnitTests/Recordings";
        public string Name { get; private set; }

        public List<InputAction> Actions;

        public const string Slash = "/";

        public Recording() {
            Name = "New recording";
            Actions = new List<InputAction>();
        }

        /// <summary>
        /// Leaves Actions null until LoadContents runs; SaveContents on that state writes an empty
        /// array.
        /// </summary>
        public Recording(string name) {
            Name = name;
        }

        public Recording(string name, string serializedText) : this(name) {
            LoadContents(serializedText);
        }

        /// <summary>
        /// Moves the file and the screenshot folder only where each exists, then changes Name even
        /// if neither did. File.Move throws if a file with the new name already exists.
        /// </summary>
        public void Rename(string newName) {
            string currentPath = DirectoryPath + Slash + Name + Extension;
            if (File.Exists(currentPath)) {
                File.Move(currentPath, "UnitTests/Recordings/" + newName + Extension);
            }

            if (Directory.Exists(DirectoryPath + Slash + Name)) {
                Directory.Move(DirectoryPath + Slash + Name, DirectoryPath + Slash + newName);
            }

            Name = newName;
        }

        /// <summary>
        /// Removes only the .AstroTest file; the screenshot folder is kept.
        /// </summary>
        public void Delete() {
            File.Delete(DirectoryPath + Slash + Name + Extension);
        }

        public static List<string> ReadRecordingsNames() {
            string[] files = Directory.GetFiles(DirectoryPath, "*" + Extension);
            List<string> result = new List<string>();
            foreach (var file in files) {
                // Stripping the extension recovers the name, so Intro.AstroTest becomes Intro.
                result.Add(Path.GetFileName(file).Replace(Extension, string.Empty));
            }
            return result;
        }

        public void LoadContents() {
            var path = DirectoryPath + Slash + Name + Extension;
            var reader = File.OpenText(path);
            var contents = reader.ReadToEnd();
            reader.Close();

            LoadContents(contents);
        }

        /// <summary>
        /// Replaces Actions rather than appending to it; the JSON must hold an Actions array of
        /// action objects.
        /// </summary>
        private void LoadContents(string serializedText) {
            Actions = new List<InputAction>();
            CommandData data = CommandDataConverter.FromJsonStringToCommandData(serializedText, "Error in unit test text: " + serializedText);
            var actionsData = data.GetArray("Actions");
            foreach (CommandData actionData in actionsData) {
                var actionInput = InputAction.Deserialize(actionData);
                Actions.Add(actionInput);
            }
        }

        public void SaveContents() {
            CommandData data = new CommandData();
            var actionsData = new System.Collections.ArrayList();
            if (Actions != null) {
                foreach (var action in Actions) {
                    actionsData.Add(action.Serialize());
                }
            }

            data.SetArray("Actions", actionsData);

            var path = DirectoryPath + Slash + Name + Extension;
            var writer = File.CreateText(path);
            writer.Write(data.ToJson());
            writer.Close();
        }

        public void ApproveScreenshots() {
            foreach (InputAction action in Actions) {
                var screenAction = action as TakeScreenshotAction;
                if (screenAction == null) {
                    continue;
                }
                screenAction.ApproveScreenshot(Name);
            }
        }
    }
}
