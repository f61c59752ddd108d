/*
 * Provides an immediate-mode (IMGUI) editor for building tutorial step lists at runtime. OnGUI
 * draws the recorded list and the controls for recording, playback, import/export,
 * hideable-control debugging and inserting or reordering steps; Update moves the selection with
 * the arrow keys. All state is static and shared by these methods, centred on _recordedSteps and
 * the index _selectedStep into it. While recording is on, button presses and input submissions
 * from TutorialControlsModel become steps through OnButtonPressed and OnInputChanged. Export puts
 * JSON with a "Steps" array on the clipboard, and Import reads the same shape back, replacing the
 * whole list.
 */
using AstroLords.Domain;
using AstroLords.Domain.OortCloud;
using AstroLords.Quests;
using static AstroLords.Quests.Advisors;
using Astrolords.Datatypes;
using Assets.Scripts.AstroLords;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.AstroLords.Quests;
using Assets.Scripts.AstroLords.Service;
using Assets.Scripts.Utilities;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace AstroLords.Tutorial
{
    public static class TutorialDebugPanel
    {
        /// <summary>
        /// Reference screen height used by ToScreenHeightIndependant and
        /// FromScreenHeightIndependant at the bottom of the class.
        /// </summary>
        private const float _defaultScreenHeight = 768f;

        /// <summary>
        /// Index of the selected step in _recordedSteps. It can become -1 or equal Count, so every
        /// list access through it is range-checked first.
        /// </summary>
        private static int _selectedStep;
        /// <summary>
        /// Color saved by BeginGUIBlinkingColor and restored by EndGUIBlinkingColor; one shared
        /// slot, so the two calls must not be nested.
        /// </summary>
        private static Color prevColor;

        /// <summary>
        /// Must run inside a Unity OnGUI pass. Every Begin call below is matched by an End call in
        /// the same order, because unbalanced GUILayout groups raise layout errors.
        /// </summary>
        public static void OnGUI(float width, float height)
        {
            if (TutorialControlIdsView.Instance == null)
            {
                // When no TutorialControlIdsView instance exists, the TutorialDebugInfoUI prefab
                // is instantiated under the last active UI root. Its local position and scale are
                // reset after re-parenting so it sits at the root's origin at unit scale.
                var gui = ClassUtils.Instantiate(Resources.Load("TutorialDebugInfoUI") as GameObject, false) as GameObject;
                gui.transform.parent = PopUpController.GetLastActiveUIRoot().transform;
                gui.transform.localPosition = Vector3.zero;
                gui.transform.localScale = Vector3.one;
            }

            GUILayout.BeginHorizontal();

            // Left column is the scrollable step list; the vertical group opened below holds every
            // other control on the right.
            _scrollTutorial = GUILayout.BeginScrollView(_scrollTutorial);

            if (_recordedSteps != null && _recordedSteps.Count > 0)
            {
                var counter = 0;
                foreach (var recordedStep in _recordedSteps)
                {
                    // Each step draws its own row and is told whether it is the selected one,
                    // counting from 0 in list order.
                    recordedStep.OnGUI(_selectedStep == counter);

                    ++counter;
                }
            }
            else
            {
                GUILayout.Label("Recorded steps list is empty");
            }

            GUILayout.EndScrollView();

            GUILayout.BeginVertical();

            GUILayout.BeginHorizontal();

            _tutorialControlsShown = GUILayout.Toggle(_tutorialControlsShown, "Show button ids (and names)");
            // The view is written only when its flag differs from the toggle, so it is not
            // reassigned on every GUI event.
            if (TutorialControlIdsView.Instance != null && TutorialControlIdsView.Instance.ViewActivated !=  _tutorialControlsShown)
            {
                TutorialControlIdsView.Instance.ViewActivated = _tutorialControlsShown;
            }

            _hideablesAndShowablesShown = GUILayout.Toggle(_hideablesAndShowablesShown, "Show hideable and showable controls");
            if (TutorialControlIdsView.Instance != null && TutorialControlIdsView.Instance.ShowableHideableViewActivated != _hideablesAndShowablesShown)
            {
                TutorialControlIdsView.Instance.ShowableHideableViewActivated = _hideablesAndShowablesShown;
            }

            // The toggle returns the requested state; comparing it with _isRecording turns one
            // click into exactly one StartRecording or StopRecording call.
            var recording = GUILayout.Toggle(_isRecording, "Start/stop recording");

            if (_isRecording != recording)
            {
                if (!_isRecording)
                    StartRecording();
                else
                    StopRecording();
            }

            GUILayout.EndHorizontal();


            GUILayout.BeginHorizontal();

            if (GUILayout.Button("PLAY"))
            {
                // Recording stops before playback so presses made while the list plays are not
                // appended to that same list.
                StopRecording();
                TutorialController.PlayTutorialFromDebugPanel(_recordedSteps);
            }

            if (GUILayout.Button("STOP PLAYING"))
            {
                StopRecording();
                TutorialController.EndTutorial(false);
            }

            if (GUILayout.Button("EXPORT"))
            {
                // Clipboard gets the JSON built by GetExportedSteps, in the shape ImportSteps
                // reads.
                Clipboard.Value = GetExportedSteps();
            }

            if (GUILayout.Button("Import"))
            {
                ImportSteps();
            }

            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();

            if (GUILayout.Button("Unblock all controls"))
            {
                TutorialHideableButtonsModel.DebugUnblockAll();
            }

            if (GUILayout.Button("Block all controls"))
            {
                TutorialHideableButtonsModel.DebugBlockAll();
            }


            // Name typed here goes to DebugUnblockButton, which unblocks it with the unblocking
            // effect enabled.
            _hideableToUnblock = GUILayout.TextField(_hideableToUnblock);
            if (GUILayout.Button("Unblock control"))
            {
                TutorialHideableButtonsModel.DebugUnblockButton(_hideableToUnblock);
            }


            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();

            // The button call comes first in each condition so the button is drawn on every pass;
            // if the range check came first, short-circuiting would skip drawing it and change the
            // layout. Move up needs a selection from 1 to Count-1, and the selection follows the
            // moved step: selected 3 swaps items 3 and 2 and becomes 2.
            if (GUILayout.Button("move up") && _selectedStep >= 1 && _selectedStep < _recordedSteps.Count)
            {
                var tmp = _recordedSteps[_selectedStep];
                _recordedSteps[_selectedStep] = _recordedSteps[_selectedStep - 1];
                _recordedSteps[_selectedStep - 1] = tmp;

                --_selectedStep;
            }

            // Move down needs a selection from 0 to Count-2: selected 0 swaps items 0 and 1 and
            // becomes 1.
            if (GUILayout.Button("move down") && _selectedStep >= 0 && _selectedStep < _recordedSteps.Count - 1)
            {
                var tmp = _recordedSteps[_selectedStep];
                _recordedSteps[_selectedStep] = _recordedSteps[_selectedStep + 1];
                _recordedSteps[_selectedStep + 1] = tmp;

                ++_selectedStep;
            }

            // The clone is inserted at the selected index, pushing the original down, and the
            // increment keeps the selection on the original: selected 1 puts the clone at 1 and
            // the original at 2, and the selection becomes 2.
            if (GUILayout.Button("copy selected") && _selectedStep >= 0 && _selectedStep < _recordedSteps.Count)
            {
                var val = _recordedSteps[_selectedStep];
                var copiedStep = val.Clone();

                _recordedSteps.Insert(_selectedStep, copiedStep);

                ++_selectedStep;
            }

            if (GUILayout.Button("remove selected") && _selectedStep >= 0 && _selectedStep < _recordedSteps.Count)
            {
                // After removal the selection moves to the previous step. Removing index 0 leaves
                // -1, which hides the editing section until another step is selected.
                _recordedSteps.RemoveAt(_selectedStep);

                --_selectedStep;
            }

            if (GUILayout.Button("clear all"))
            {
                // Ends the chapter being played before the list is emptied and the selection reset
                // to 0.
                TutorialController.PlayedChapter.EndTutorialChapter();
                _recordedSteps.Clear();
                _selectedStep = 0;
            }

            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();

            if (GUILayout.Button("Create press button step"))
            {
                // Each Create button builds one step type with placeholder arguments and inserts
                // it before the selected step, or at index 0 when the selection is -1. The
                // selection index then points at the new step: selected 2 puts the new step at 2
                // and moves the old one to 3.
                var buttonPressStep = new TutorialPressButtonStep(string.Empty, false, false, false, -1, string.Empty,
                                                                  new HighlightSettings(), string.Empty, Advisors.MAIN, -1);
                _recordedSteps.Insert(Math.Max(_selectedStep, 0), buttonPressStep);

            }

            if (GUILayout.Button("Create wait for seconds step"))
            {
                var waitStep = new TutorialWaitForSecondsStep(string.Empty, false, false, false, string.Empty, Advisors.MAIN, 5);
                _recordedSteps.Insert(Math.Max(_selectedStep, 0), waitStep);

            }

            if (GUILayout.Button("Create go to scene"))
            {
                // Scene step is created for Scene.CurrentScene, the scene open when the button is
                // pressed.
                var goToStep = new TutorialGoToSpecificSceneStep(string.Empty, true, false, false, string.Empty, Advisors.MAIN, Scene.CurrentScene, -1);
                _recordedSteps.Insert(Math.Max(_selectedStep, 0), goToStep);
            }

            if (GUILayout.Button("Create show popup"))
            {
                var popupStep = new TutorialShowPopupStep(string.Empty, false, false, false, string.Empty, Advisors.MAIN,
                                                                  TutorialShowPopupStep.TutorialPopupType.AsteroidName, "Title", "Text", -1);
                _recordedSteps.Insert(Math.Max(_selectedStep, 0), popupStep);

            }
            if (GUILayout.Button("Create press building"))
            {
                var buttonPressStep = new TutorialPressOnBuildingStep(string.Empty, false, false, false, string.Empty, Advisors.MAIN,
                                                                      EntityType.PowerPlant, 1, -1);
                _recordedSteps.Insert(Math.Max(_selectedStep, 0), buttonPressStep);

            }

            if (GUILayout.Button("Create learn science"))
            {
                var step = new TutorialWaitForLearningScienceStep(string.Empty, false, false, false, string.Empty, Advisors.MAIN,
                                                                  "construct", 1, -1);
                _recordedSteps.Insert(Math.Max(_selectedStep, 0), step);

            }

            if (GUILayout.Button("Create complete quest"))
            {
                var step = new TutorialCompleteQuestStep(string.Empty, false, false, false, string.Empty, Advisors.MAIN,
                                                         "Quest name", -1);
                _recordedSteps.Insert(Math.Max(_selectedStep, 0), step);

            }

            if (GUILayout.Button("Create press on hex"))
            {
                var step = new TutorialPressOnHexStep(string.Empty, false, false, false, 2038, string.Empty,
                                                      new HighlightSettings(), string.Empty, Advisors.MAIN, -1, OortEntityType.UNKNOWN, false, false);
                _recordedSteps.Insert(Math.Max(_selectedStep, 0), step);
            }

            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();

            if (GUILayout.Button("Create drag n drop"))
            {
                var step = new TutorialDraggingStep(string.Empty, false, false, false, new HighlightSettings(),
                                                    string.Empty, Advisors.MAIN, new Vector2(50, 50), 0, string.Empty, 0, string.Empty, -1);
                _recordedSteps.Insert(Math.Max(_selectedStep, 0), step);

            }

            if (GUILayout.Button("Create unlock button step"))
            {
                var step = new TutorialUnblockButtonStep(string.Empty, false, false, false, string.Empty, Advisors.MAIN, "HideableName", -1);
                _recordedSteps.Insert(Math.Max(_selectedStep, 0), step);

            }

            if (GUILayout.Button("Create wait for command step"))
            {
                var step = new TutorialWaitForSentCommandStep(string.Empty, true, false, false, string.Empty, Advisors.MAIN, 1000, -1);
                _recordedSteps.Insert(Math.Max(_selectedStep, 0), step);

            }

            if (GUILayout.Button("Create input text"))
            {
                var step = new TutorialInputTextStep(string.Empty, false, false, false, -1, string.Empty, -1, string.Empty,
                                                     new HighlightSettings(), string.Empty, Advisors.MAIN, 3, -1);
                _recordedSteps.Insert(Math.Max(_selectedStep, 0), step);

            }

            if (GUILayout.Button("Create GOTO"))
            {
                var step = new TutorialGOTOStep(string.Empty, false, false, false, string.Empty, Advisors.MAIN, -1, string.Empty,
                                                string.Empty, string.Empty, -1);
                _recordedSteps.Insert(Math.Max(_selectedStep, 0), step);
            }

            if (GUILayout.Button("Create send command"))
            {
                var step = new TutorialSendCommandStep(string.Empty, false, false, false, string.Empty, Advisors.MAIN,
                                                       "{\"cmd\":1000}", -1);
                _recordedSteps.Insert(Math.Max(_selectedStep, 0), step);
            }
            if (GUILayout.Button("Create start quest fight"))
            {
                var step = new TutorialStartQuestFightStep(string.Empty, false, false, false, string.Empty, Advisors.MAIN,
                    "QB_TEST01", -1);
                _recordedSteps.Insert(Math.Max(_selectedStep, 0), step);
            }

            if (GUILayout.Button("Create show object"))
            {
                var step = new TutorialShowObjectStep(string.Empty, false, false, false, string.Empty, Advisors.MAIN,
                                                       "ShowableName", true, -1);
                _recordedSteps.Insert(Math.Max(_selectedStep, 0), step);
            }
            if (GUILayout.Button("Create wait for shooting"))
            {
                var step = new TutorialWaitForShootingStep(string.Empty, false, false, false, string.Empty, Advisors.MAIN,
                                                           new Vector2(50, 50), 0, string.Empty, EntityType.Bazooka, -1, new HighlightSettings());
                _recordedSteps.Insert(Math.Max(_selectedStep, 0), step);
            }

            if (GUILayout.Button("Create open browser"))
            {
                var step = new TutorialOpenBrowserStep(string.Empty, false, false, false, string.Empty, Advisors.MAIN,
                                                       "UrlOniPhone", false, "nameOfFunction", "FunctionWithParametr", -1);
                _recordedSteps.Insert(Math.Max(_selectedStep, 0), step);
            }

            GUILayout.EndHorizontal();

            // The editor for the selected step is drawn only when the index points inside the
            // list, so a selection of -1 or Count shows nothing.
            if (_recordedSteps != null && _selectedStep >= 0 && _selectedStep < _recordedSteps.Count)
            {
                GUILayout.Label("--------Editing selected step-------");
                var selectedStep = _recordedSteps[_selectedStep];
                selectedStep.OnEditingGUI();
            }

            GUILayout.EndVertical();

            GUILayout.EndHorizontal();
        }

        /// <summary>
        /// Must be paired with EndGUIBlinkingColor around the drawing it should tint. Tinting
        /// alternates in blocks of 1000 ClientTick units: 0–999 grey, 1000–1999 unchanged,
        /// 2000–2999 grey again.
        /// </summary>
        public static void BeginGUIBlinkingColor()
        {
            prevColor = GUI.color;
            long freq = 1000;
            if ((AppGlobalVariables.ClientTick / freq) % 2 == 0)
            {
                GUI.color = Color.grey;
            }
        }

        public static void EndGUIBlinkingColor()
        {
            GUI.color = prevColor;
        }

        /// <summary>
        /// Down arrow wraps to 0 only once the index exceeds Count, so Count itself is reachable
        /// and selects nothing for editing. Up arrow wraps from below 0 to Count-1, which is -1 for
        /// an empty list.
        /// </summary>
        public static void Update()
        {
            if (AstroInput.GetKeyDown(KeyCode.DownArrow))
            {
                _selectedStep++;
                if (_selectedStep > _recordedSteps.Count)
                {
                    _selectedStep = 0;
                }
            }

            if (AstroInput.GetKeyDown(KeyCode.UpArrow))
            {
                _selectedStep--;
                if (_selectedStep < 0)
                {
                    _selectedStep = _recordedSteps.Count - 1;
                }
            }
        }
        #region Recording
        /// <summary>
        /// Any running tutorial is ended before the handlers are attached. This is reached only
        /// from the toggle while _isRecording is false, so each handler is subscribed once.
        /// </summary>
        private static void StartRecording()
        {
            TutorialController.EndTutorial(false);

            TutorialControlsModel.Instance.OnButtonPressedEvent += OnButtonPressed;
            TutorialControlsModel.Instance.OnInputSubmitEvent += OnInputChanged;

            _isRecording = true;
        }

        /// <summary>
        /// Removing a handler that is not subscribed does nothing for C# events, so PLAY and STOP
        /// PLAYING call this even when not recording.
        /// </summary>
        private static void StopRecording()
        {
            TutorialControlsModel.Instance.OnButtonPressedEvent -= OnButtonPressed;
            TutorialControlsModel.Instance.OnInputSubmitEvent -= OnInputChanged;

            _isRecording = false;
        }
        #endregion

        #region Controls events
        /// <summary>
        /// A press becomes a press step carrying the button id and name. It is inserted after the
        /// selection when that position is inside the list and appended otherwise, then the
        /// selection advances. With 4 steps, selected 1 inserts at 2 and selects 2; selected 3
        /// appends at 4 and selects 4; selected -1 also appends.
        /// </summary>
        static void OnButtonPressed(int buttonId, string buttonName)
        {
            TutorialStep step = null;

            step = new TutorialPressButtonStep(string.Empty, true, false, false, buttonId, buttonName,
                                               new HighlightSettings(), string.Empty, Advisors.MAIN, -1);

            if (step != null)
            {
                if (_selectedStep + 1 > 0 && _selectedStep + 1 < _recordedSteps.Count)
                {
                    _recordedSteps.Insert(_selectedStep + 1, step);
                }
                else
                {
                    _recordedSteps.Add(step);
                }

                ++_selectedStep;
            }
        }

        /// <summary>
        /// When the selected step is a TutorialInputNumberStep, submitted input only updates its
        /// minInput. Otherwise a new number step is appended without moving the selection. Text
        /// that is not an integer gives 0, since int.TryParse sets its out value to 0 on failure.
        /// </summary>
        static void OnInputChanged(int buttonId, string buttonName, string input)
        {
            TutorialInputNumberStep step = null;
            if (_recordedSteps != null && _selectedStep >= 0 && _selectedStep < _recordedSteps.Count)
            {
                step = _recordedSteps[_selectedStep] as TutorialInputNumberStep;
            }

            int minInput;
            int.TryParse(input, out minInput);
            if (step == null)
            {
                step = new TutorialInputNumberStep(string.Empty, true, false, false, buttonId, buttonName, buttonId, buttonName,
                                                   new HighlightSettings(), string.Empty, Advisors.MAIN, minInput, -1);
                if (step != null)
                {
                    _recordedSteps.Add(step);
                }
            }
            else
            {
                step.minInput = minInput;
            }
        }
        #endregion


        #region Steps IO
        /// <summary>
        /// Each step is serialized into one "Steps" array of a single CommandData, which is
        /// returned as JSON.
        /// </summary>
        private static string GetExportedSteps()
        {
            CommandData commandData = new CommandData();
            ArrayList array = new ArrayList();
            foreach (TutorialStep recordedStep in _recordedSteps)
            {
                array.Add(TutorialStepSerializer.Serialize(recordedStep));
            }

            commandData.SetArray("Steps", array);
            return commandData.ToJson();
        }

        /// <summary>
        /// The list is cleared before reading, so earlier steps are lost whatever the clipboard
        /// holds. Without a "Steps" key, the whole object is deserialized as one step.
        /// _selectedStep is not reset.
        /// </summary>
        private static void ImportSteps()
        {
            var commandData = CommandDataConverter.FromJsonStringToCommandData(Clipboard.Value, "Invalid json");
            _recordedSteps.Clear();

            if (commandData.ContainsKey("Steps"))
            {
                ArrayList array = commandData.GetArray("Steps");
                foreach (CommandData o in array)
                {
                    TutorialStep recordedStep = TutorialStepSerializer.Deserialize(o);
                    _recordedSteps.Add(recordedStep);
                }
            }
            else
            {
                _recordedSteps.Add(TutorialStepSerializer.Deserialize(commandData));
            }
        }
        #endregion 

        #region Misc
        /// <summary>
        /// Scroll position of the step list, kept between GUI passes.
        /// </summary>
        private static Vector2 _scrollTutorial = Vector2.zero;

        private static bool _tutorialControlsShown;
        private static bool _hideablesAndShowablesShown;

        private static List<TutorialStep> _recordedSteps = new List<TutorialStep>();
        private static bool _isRecording;

        /// <summary>
        /// Contents of the "Unblock control" text field, kept between GUI passes.
        /// </summary>
        private static string _hideableToUnblock = string.Empty;

        /// <summary>
        /// Converts a pixel value to units of a 768-high screen: 100 px on a 1536-high screen gives
        /// 100 * 768 / 1536 = 50.
        /// </summary>
        public static float ToScreenHeightIndependant(float val)
        {
            return val * _defaultScreenHeight / Screen.height;
        }

        /// <summary>
        /// Inverse of ToScreenHeightIndependant: 50 on a 1536-high screen gives 50 * 1536 / 768 =
        /// 100.
        /// </summary>
        public static float FromScreenHeightIndependant(float val)
        {
            return val * Screen.height / _defaultScreenHeight;
        }

        #endregion
    }
}
