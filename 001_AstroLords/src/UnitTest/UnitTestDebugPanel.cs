/*
 * Records player input (mouse buttons, keys, debug panel commands and screenshots) into Recording
 * objects and replays them through AstroInput's input simulation. OnGUI draws the recording list
 * and the controls, and Update lazily builds the list, captures this frame's input, advances
 * playback and handles arrow-key selection. All state is static and shared: Recordings,
 * CurrRecordingInd, the recording and playing flags, and their start ticks. Recording and playing
 * exclude each other, so starting either one first stops the other. Every recorded timestamp is a
 * tick offset from the start of the recording.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.IO;

using Assets.Scripts.AstroLords.Client;
using System.Diagnostics;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.AstroLords.Logic;

using Debug = UnityEngine.Debug;
using Assets.Scripts.Base.Config;
using Assets.Scripts.Base.Logic;
using AstroLords.Player;
using Astrolords.Datatypes;

namespace UnitTest
{
    public class UnitTestDebugPanel
    {
        /// <summary>
        /// Pressing this key while recording adds a screenshot action and captures the screen
        /// straight away.
        /// </summary>
        public const KeyCode PrintScreenKey = KeyCode.Pause;
        #region Main Functions

        /// <summary>
        /// Each toggle's new value is compared against the current flag, so start and stop calls
        /// run only on the frame the user changes it. Nothing is drawn unless unit tests are
        /// enabled.
        /// </summary>
        public static void OnGUI()
        {
            if (!Assets.Scripts.AstroLords.Config.AppGlobalVariables.UnitTestsEnabled)
                return;
            GUILayout.BeginHorizontal();

            GUILayout.BeginVertical();
            GUILayout.BeginScrollView(_scrollPos);

            GUILayout.BeginHorizontal();
            GUILayout.Label("RECORDINGS LIST");
            if(GUILayout.Button("Save all"))
            {
                foreach(var rec in Recordings)
                    rec.SaveContents();
            }
            GUILayout.EndHorizontal();

            if (Recordings.Count == 0)
                GUILayout.Label("Recording list is empty");
            else
                foreach (Recording rec in Recordings)
                {
                    string name = rec.Name;
                    // A leading "+" marks the selected recording and "-" marks the others.
                    if(rec == CurrRecording)
                        name = "+" + name;
                    else
                        name = "-" + name;
                    GUILayout.Label(name);
                }

            GUILayout.EndScrollView();
            GUILayout.EndVertical();

            GUILayout.BeginVertical();

            // A new recording goes to the front of the list and becomes the selection, and any
            // running playback is stopped first.
            if (GUILayout.Button("Create recording"))
            {
                if(_isPlaying)
                    StopPlaying();
                Recording newRec = new Recording();
                Recordings.Insert(0, newRec);
                CurrRecordingInd = 0;
            }

            bool newRecEnabled = GUILayout.Toggle(_recordingEnabled, string.Format("Recording"));
            if(newRecEnabled != _recordingEnabled)
            {
                if (newRecEnabled)
                    StartRecording();
                else
                    StopRecording();
            }

            bool newIsPlaying = GUILayout.Toggle(_isPlaying, "Playing");
            _isLooped = GUILayout.Toggle(_isLooped, "Playing looped");
            if(newIsPlaying != _isPlaying)
            {
                if(newIsPlaying)
                {
                    // Turning playback on ends an active recording, which appends its terminator,
                    // before the contents are loaded.
                    if(_recordingEnabled)
                        StopRecording();
                    if (CurrRecording != null)
                    {
                        // StartPlaying iterates Actions, so the contents have to be loaded from
                        // storage before it is called.
                        CurrRecording.LoadContents();
                        StartPlaying(CurrRecording);
                    }
                }

                else
                    StopPlaying();
            }

            OnGUICurrRecording();

            GUILayout.EndVertical();

            GUILayout.EndHorizontal();
        }

        /// <summary>
        /// Draws the rename field, the action count and the Save, Delete and Approve buttons for
        /// the selected recording, or nothing if there is none.
        /// </summary>
        static void OnGUICurrRecording()
        {
            if (Recordings.Count == 0 || CurrRecording == null)
                return;

            GUILayout.BeginHorizontal();
            GUILayout.Label("Recording name");
            _currRecordingName = GUILayout.TextField(_currRecordingName);
            // The Rename button appears only while the text field differs from the selected
            // recording's current name.
            if(_currRecordingName != CurrRecording.Name)
                if(GUILayout.Button("Rename"))
                {
                    // The typed name is checked against every recording's name; on a clash the
                    // rename is dropped and the field goes back to the current name.
                    bool nameIsUnique = true;
                    foreach(Recording rec in Recordings)
                    {
                        if(rec.Name == _currRecordingName)
                        {
                            nameIsUnique = false;
                            Debug.Log("Name is not unique, renaming cancelled");
                        }
                    }
                    if(nameIsUnique)
                        CurrRecording.Rename(_currRecordingName);
                    else
                        _currRecordingName = CurrRecording.Name;
                }

            // Actions is null while the contents have not been loaded, so the count is shown only
            // once they exist.
            if (CurrRecording.Actions == null)
                GUILayout.Label("Actions not loaded ");
            else
            {
                int count = CurrRecording.Actions.Count;
                GUILayout.Label("Actions count " + count.ToString());
            }
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();
            if(GUILayout.Button("Save"))
                CurrRecording.SaveContents();

            if (GUILayout.Button("Delete"))
            {
                CurrRecording.Delete();
                // Keeps the index in range after removal: with 3 recordings and index 2 deleted,
                // the count becomes 2 and the index drops to 1; deleting the only recording gives
                // -1, which is clamped to 0, and CurrRecording then returns null because the list
                // is empty.
                Recordings.RemoveAt(CurrRecordingInd);
                if(CurrRecordingInd >= Recordings.Count)
                    CurrRecordingInd--;
                if(CurrRecordingInd < 0)
                    CurrRecordingInd = 0;
            }

            if (GUILayout.Button("Approve screenshots"))
                CurrRecording.ApproveScreenshots();
            GUILayout.EndHorizontal();
        }

        /// <summary>
        /// The order matters: the list is built on first use before anything reads it, input is
        /// captured before playback advances, and selection changes last.
        /// </summary>
        public static void Update()
        {
            if (!Assets.Scripts.AstroLords.Config.AppGlobalVariables.UnitTestsEnabled)
                return;
            if (Recordings == null)
                Init();
            UpdateRecording();
            UpdateSimulation();
            UpdateCurrRecordingInd();
        }

        static void Init()
        {
            if(!AppGlobalVariables.IsMobile)
            {
                // On desktop the recordings folder sits under the project root (dataPath with
                // "Assets" removed) and is created if missing before the saved names are read; on
                // mobile the list simply starts empty.
                string dirName = (Application.dataPath.Replace("Assets", string.Empty)) + "UnitTests/Recordings";
                Directory.CreateDirectory(dirName);
                LoadRecordingsList();
            }
            else
            {
                Recordings = new List<Recording>();
            }
        }

        static void UpdateCurrRecordingInd()
        {
            // Selection is frozen while recording or playing, because those paths write to or read
            // from CurrRecording every frame.
            if (_recordingEnabled || _isPlaying || Recordings.Count == 0)
                return;

            if(Input.GetKeyUp(KeyCode.UpArrow))
            {
                // Wraps around: with 3 recordings, Up at index 0 gives (0 - 1 + 3) % 3 = 2, and
                // Down at index 2 gives 0.
                CurrRecordingInd = (CurrRecordingInd - 1 + Recordings.Count) % Recordings.Count;
                _currRecordingName = CurrRecording.Name;
            }
            if(Input.GetKeyUp(KeyCode.DownArrow))
            {
                CurrRecordingInd = (CurrRecordingInd + 1) % Recordings.Count;
                _currRecordingName = CurrRecording.Name;
            }
        }
        #endregion

        #region Recording list functions

        /// <summary>
        /// Returns null only when the list is empty; otherwise it depends on CurrRecordingInd being
        /// in range, which the delete and wrap logic maintain.
        /// </summary>
        private static Recording CurrRecording
        {
            get
            {
                if (Recordings.Count == 0)
                    return null;
                return Recordings[CurrRecordingInd];
            }
        }

        static void LoadRecordingsList()
        {
            Recordings = new List<Recording>();
            List<string> recordingsNames = Recording.ReadRecordingsNames();
            foreach (string recordingName in recordingsNames)
            {
                Recordings.Add(new Recording(recordingName));
            }
        }

        static void SaveRecordingsList()
        {
            foreach (Recording rec in Recordings)
            {
                rec.SaveContents();
            }
        }
        #endregion

        #region Recording functions

        /// <summary>
        /// _startRecordingTime is eps ticks ahead of the moment recording was switched on, so
        /// nothing is captured for the first eps ticks, and every stored offset is therefore
        /// non-negative. For example, switching on at tick 1000 lets capture begin at tick 1050.
        /// </summary>
        static bool CanRecord
        {
            get
            {
                return _recordingEnabled && !(_startRecordingTime > AppGlobalVariables.ClientTick);
            }
        }

        private static void UpdateRecording()
        {
            if (!CanRecord)
                return;
            // No input is captured while the debug panel is open.
            if (DebugPanel.IsActive)
                return;

            #region Mouse events
            // Only mouse buttons 0 and 1 are recorded.
            for (int mouseButton = 0; mouseButton < 2; mouseButton++)
            {
                // Marks that a down or up was already stored this frame, so the held-button sample
                // below is skipped for that frame.
                bool recMouseNow = false;
                if (Input.GetMouseButtonDown(mouseButton))
                {
                    CurrRecording.Actions.Add(new MouseInputAction(mouseButton, true, AstroInput.mousePosition, AppGlobalVariables.ClientTick - _startRecordingTime));
                    recMouseNow = true;
                    _lastMoveRedording = AppGlobalVariables.ClientTick;
                    Debug.Log(string.Format("recorded GetMouseButtonDown({0}), pos=({1}, {2}), tick = {3}", mouseButton, AstroInput.mousePosition.x, AstroInput.mousePosition.y, AppGlobalVariables.ClientTick - _startRecordingTime));
                }
                if (Input.GetMouseButtonUp(mouseButton))
                {
                    CurrRecording.Actions.Add(new MouseInputAction(mouseButton, false, AstroInput.mousePosition, AppGlobalVariables.ClientTick - _startRecordingTime));
                    recMouseNow = true;
                    _lastMoveRedording = AppGlobalVariables.ClientTick;
                    Debug.Log(string.Format("recorded GetMouseButtonUp({0}), pos=({1}, {2}), tick = {3}", mouseButton, AstroInput.mousePosition.x, AstroInput.mousePosition.y, AppGlobalVariables.ClientTick - _startRecordingTime));
                }
                if (!recMouseNow && Input.GetMouseButton(mouseButton))
                {
                    // While a button is held, its position is sampled at most once per
                    // MoveRedordingInterval ticks, stored as a button-up-state action. With the
                    // last sample at 1000 and an interval of 300, the next one is taken only once
                    // the tick exceeds 1300. Down and up events also reset this timer.
                    if (_lastMoveRedording + MoveRedordingInterval < AppGlobalVariables.ClientTick)
                    {
                        _lastMoveRedording = AppGlobalVariables.ClientTick;
                        CurrRecording.Actions.Add(new MouseInputAction(mouseButton, false, AstroInput.mousePosition, AppGlobalVariables.ClientTick - _startRecordingTime));
                        Debug.Log(string.Format("recorded MouseMove({0}), pos=({1}, {2}), tick = {3}", mouseButton, AstroInput.mousePosition.x, AstroInput.mousePosition.y, AppGlobalVariables.ClientTick - _startRecordingTime));
                    }
                }
            }
            #endregion

            #region Button events
            // Every KeyCode value is polled each frame, and keys that the simulation ignores are
            // never stored.
            foreach (KeyCode kcode in (KeyCode[])Enum.GetValues(typeof(KeyCode)))
            {
                if (Input.GetKeyDown(kcode) && !AstroInput.SimulationIgnoredKeys.Contains(kcode))
                {
                    CurrRecording.Actions.Add(new KeyInputAction(kcode, true, AppGlobalVariables.ClientTick - _startRecordingTime));
                    Debug.Log("recorded KeyDown for key " + kcode.ToString());
                }
                if (Input.GetKeyUp(kcode) && !AstroInput.SimulationIgnoredKeys.Contains(kcode))
                {
                    CurrRecording.Actions.Add(new KeyInputAction(kcode, false, AppGlobalVariables.ClientTick - _startRecordingTime));
                    Debug.Log("recorded KeyUp for key " + kcode.ToString());
                }
            }
            #endregion

            if (Input.GetKeyUp(PrintScreenKey))
            {
                // Screenshots are numbered by how many screenshot actions the recording already
                // holds: with two already present, the new one is "Screenshot 2".
                string screenshotName = "Screenshot ";
                int screenshotCount = 0;
                foreach (var action in CurrRecording.Actions)
                {
                    var screenshotAction = action as TakeScreenshotAction;
                    if (screenshotAction == null)
                        continue;
                    ++screenshotCount;
                }
                screenshotName += screenshotCount.ToString();
                TakeScreenshotAction newScreenActions = new TakeScreenshotAction(screenshotName, AppGlobalVariables.ClientTick - _startRecordingTime);
                CurrRecording.Actions.Add(newScreenActions);
                // The screenshot is taken at record time under the recording's name, as well as
                // being stored as an action for replay.
                newScreenActions.TakeScreenshot(CurrRecording.Name);
                Debug.Log("recorded Screenshot");
            }
        }

        /// <summary>
        /// Stores a command sent from the debug panel with the flag true;
        /// OnDebugPanelCommandEmulated stores the same thing with false.
        /// </summary>
        public static void OnDebugPanelCommandReceived(CommandData data)
        {
            if (!CanRecord)
                return;
            data = GetSubstitutedData(data);
            CurrRecording.Actions.Add(new DebugPanelCommandAction(data, true, AppGlobalVariables.ClientTick - _startRecordingTime));
            Debug.Log(string.Format("recorded DebugPanelCommandAction(sending) data={0}, tick = {1}", data, AppGlobalVariables.ClientTick - _startRecordingTime));
        }

        public static void OnDebugPanelCommandEmulated(CommandData data)
        {
            if (!CanRecord)
                return;
            data = GetSubstitutedData(data);
            CurrRecording.Actions.Add(new DebugPanelCommandAction(data, false, AppGlobalVariables.ClientTick - _startRecordingTime));
            Debug.Log(string.Format("recorded DebugPanelCommandAction(receiving) data={0}, tick = {1}", data, AppGlobalVariables.ClientTick - _startRecordingTime));
        }

        /// <summary>
        /// Builds a new CommandData in which "lordId" becomes "lordIndex", the position of that
        /// general among the current player's generals, and "baseId" becomes "baseIndex", the
        /// position among the player's bases. Either index is -1 when no match is found. Nested
        /// CommandData values are converted recursively, and every other key keeps its value.
        /// </summary>
        static CommandData GetSubstitutedData(CommandData data)
        {
            CommandData newData = new CommandData();

            foreach (string key in data.GetKeys())
            {
                if(key == "lordId")
                {
                    long lordId = data.GetLong("lordId");
                    int lordInd = -1;
                    for (int i = 0; i < PlayerModel.CurrPlayer.GeneralsCount; i++)
                        if (PlayerModel.CurrPlayer.GetGeneralByInd(i).Id == lordId)
                        {
                            lordInd = i;
                            break;
                        }
                    newData.SetInt("lordIndex", lordInd);
                }
                else if(key == "baseId")
                {
                    long baseId = data.GetLong("baseId");
                    int baseInd = -1;
                    for (int i = 0; i < BaseModel.BasesCount; i++)
                        if (PlayerModel.CurrPlayer.GetBaseIdByIndex(i) == baseId)
                        {
                            baseInd = i;
                            break;
                        }
                    newData.SetInt("baseIndex", baseInd);
                }
                else
                {
                    object rawValue = data.GetRawValue(key, null);
                    if (rawValue is CommandData)
                        rawValue = GetSubstitutedData(rawValue as CommandData);
                    newData.SetObject(key, rawValue);
                }
            }
            return newData;
        }

        private static void StartRecording()
        {
            if (CurrRecording == null)
                return;
            if (_isPlaying)
                StopPlaying();
            // Starting a recording replaces any earlier actions of the selected recording with an
            // empty list.
            CurrRecording.Actions = new List<InputAction>();
            _startRecordingTime = AppGlobalVariables.ClientTick + eps;
            _recordingEnabled = true;
        }

        private static void StopRecording()
        {
            // The terminator marks the tick at which recording stopped, so playback, which ends
            // only when the queue is empty, runs until that offset.
            CurrRecording.Actions.Add(new TerminatorAction(AppGlobalVariables.ClientTick - _startRecordingTime));
            Debug.Log(string.Format("recorded TerminatorAction tick = {0}", AppGlobalVariables.ClientTick - _startRecordingTime));
            _recordingEnabled = false;
            // Resetting the start tick to MaxValue keeps the "start is still in the future" check
            // in CanRecord true.
            _startRecordingTime = long.MaxValue;
        }

        #endregion


        #region Playing simulation

        /// <summary>
        /// Entry point used by UnitTestManager: wraps the serialized text in a recording with a
        /// fixed name and plays it.
        /// </summary>
        static public void StartPlaying(string serializedText)
        {
            Recording rec = new Recording("Unit test from manager", serializedText);
            StartPlaying(rec);
        }

        static void StartPlaying(Recording recordingToPlay)
        {
            int recordingInd = Recordings.IndexOf(recordingToPlay);
            // A recording that is not already in the list is appended and becomes the selection,
            // so CurrRecording is the one being played.
            if (recordingInd == -1)
            {
                Recordings.Add(recordingToPlay);
                recordingInd = Recordings.Count - 1;
            }
            CurrRecordingInd = recordingInd;
            // Playback consumes a separate copy of the action list, so removing actions as they
            // run leaves the recording's own Actions intact for looping or saving.
            List<InputAction> newActions = new List<InputAction>();
            foreach (InputAction act in recordingToPlay.Actions)
            {
                newActions.Add(act);
            }

            string str = "Played actions:\n";
            foreach (var action in newActions)
                str += action.ToString() + "\n";
            Debug.Log(str);

            _isPlaying = true;
            _startPlayingTime = AppGlobalVariables.ClientTick + eps;
            _actionsToPlay = newActions;
            // The debug panel is closed during playback, and AstroInput then switches to simulated
            // input.
            DebugPanel.IsActive = false;
            AstroInput.StartInputSimulation();
            Debug.Log("Started playing simulation");
        }

        private static void StopPlaying()
        {
            _isPlaying = false;
            AstroInput.StopInputSimulation();
            Debug.Log("Stopped playing simulation");
        }

        static void UpdateSimulation()
        {
            if (!_isPlaying)
                return;
            // Runs, in list order, every action whose offset plus the start tick is already in the
            // past, so several can fire in one frame. With a start of 2050, an action at offset
            // 100 runs on the first frame after tick 2150.
            while(_actionsToPlay.Count > 0 && (_actionsToPlay[0].TimeStamp + _startPlayingTime < AppGlobalVariables.ClientTick))
            {
                _actionsToPlay[0].Execute(CurrRecording.Name);
                _actionsToPlay.RemoveAt(0);
            }

            if (AstroInput.GetMouseButtonDown(0))
                Debug.Log("Mouse Down simulating");
            if (AstroInput.GetMouseButtonUp(0))
                Debug.Log("Mouse Up simulating");

            foreach (KeyCode kcode in (KeyCode[])Enum.GetValues(typeof(KeyCode)))
            {
                if (AstroInput.SimulationIgnoredKeys.Contains(kcode))
                    continue;
                if (AstroInput.GetKeyDown(kcode))
                    Debug.Log("Key down simulating" + kcode.ToString());
                if (AstroInput.GetKeyUp(kcode))
                    Debug.Log("Key up simulating" + kcode.ToString());
            }

            // Once the queue is empty playback stops, and in looped mode it restarts from the same
            // recording with a fresh copy of its actions.
            if (_actionsToPlay.Count == 0)
            {
                StopPlaying();
                if (_isLooped)
                    StartPlaying(CurrRecording);
            }
        }
        #endregion

        #region Vars
        static Vector2 _scrollPos = new Vector2();
        /// <summary>
        /// Null until Update calls Init; that null check is how first use is detected.
        /// </summary>
        static List<Recording> Recordings;
        static string _currRecordingName = string.Empty;
        static int CurrRecordingInd;

        static bool _recordingEnabled;
        /// <summary>
        /// Minimum ticks between samples of a held mouse button.
        /// </summary>
        static long MoveRedordingInterval = 300;
        static long _lastMoveRedording;
        /// <summary>
        /// Delay in ticks added to both start times before capture or playback begins.
        /// </summary>
        private const long eps = 50;
        static long _startRecordingTime;

        static bool _isPlaying;
        static bool _isLooped;
        static long _startPlayingTime;
        /// <summary>
        /// Actions still waiting to run in the current playback, with the earliest at index 0.
        /// </summary>
        static List<InputAction> _actionsToPlay;
        #endregion
    }
}
