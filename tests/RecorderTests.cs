/*
 * Exercises the unit-test recorder behind UnitTestDebugPanel in three ways: playing a JSON
 * recording through AstroInput, leaving the debug panel scene, and recording, saving and replaying
 * a debug panel command. The tests advance the game by hand in the frame order AstroInput,
 * AppGlobalVariables, then the panel. Each test turns AppGlobalVariables.UnitTestsEnabled on only
 * for its own span and clears it in finally, so other tests in the PlayerLoop collection run
 * without the recorder. Private recorder members are reached through the reflection helper
 * Recorder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using AstroLords.Domain;
using AstroLords.Player;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.AstroLords.Net;
using Astrolords.Datatypes;
using UnitTest;
using UnityEngine;
using Xunit;

namespace AstroLords.Tests
{
    [Collection("PlayerLoop")]
    public class RecorderTests
    {
        [Fact]
        public void ReplayedRecordingPressesItsKeyAndStopsAtItsTerminator()
        {
            PlayerLoop.Reset();
            AppGlobalVariables.UnitTestsEnabled = true;
            try
            {
                // The recordings folder sits beside the program's folder, as the panel reads it.
                Directory.CreateDirectory("UnitTests/Recordings");
                AppGlobalVariables.Update();
                UnitTestDebugPanel.Update();
                // Two actions: Space pressed down at stamp 0 and a terminator at stamp 300.
                // StartPlaying must switch AstroInput into simulation, and the test expects the
                // terminator to switch it off.
                UnitTestDebugPanel.StartPlaying("{\"Actions\":[" +
                    "{\"Type\":\"KeyInputAction\",\"Key\":\"Space\",\"KeyDownOrUp\":true,\"TimeStamp\":0}," +
                    "{\"Type\":\"TerminatorAction\",\"TimeStamp\":300}]}");
                Assert.True(AstroInput.SimulationOn);

                // Frames as MonoBehaviourInstance runs them, then the panel.
                bool pressed = false;
                var clock = Stopwatch.StartNew();
                // Bounded at 3 seconds so a recording that never ends fails the asserts instead of
                // hanging. With 10 ms sleeps, the 300 stamp is passed after roughly 30 turns.
                while (AstroInput.SimulationOn && clock.ElapsedMilliseconds < 3000)
                {
                    Thread.Sleep(10);
                    AstroInput.Update();
                    AppGlobalVariables.Update();
                    UnitTestDebugPanel.Update();
                    // Gathered with |= because the key-down may show on a single frame only.
                    // GetKeyDown and GetKey must both hold in that same frame.
                    pressed |= AstroInput.GetKeyDown(KeyCode.Space) && AstroInput.GetKey(KeyCode.Space);
                }
                Assert.True(pressed);
                Assert.False(AstroInput.SimulationOn);
            }
            finally
            {
                AppGlobalVariables.UnitTestsEnabled = false;
            }
        }

        [Fact]
        public void LeavingTheDebugPanelSceneLetsTheBaseTakeInputAgain()
        {
            Frames.SignedIn();
            try
            {
                // The base's debug panel button (BaseNavigationPanel.DebugPanelNavigationButton_Click).
                bool loaded = false;
                Scene.LoadScene("debugPanel", false, false, () => loaded = true);
                // Waits for both the load callback and the panel becoming active, since either can
                // come first.
                Frames.RunUntil(() => loaded && DebugPanel.IsActive);
                Frames.LeaveScene();
                Assert.False(DebugPanel.IsActive);
            }
            finally
            {
                // Resets PlayerLoop.SceneLoader so the next test does not start with the loader
                // left from this one.
                PlayerLoop.SceneLoader = null;
            }
        }

        // The recorder's "Recording" toggle and its "Save" button do these; the engine stand-in's GUI presses nothing.
        static object Recorder(string member)
        {
            const BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Static;
            MethodInfo method = typeof(UnitTestDebugPanel).GetMethod(member, flags);
            // Looks for a static non-public method first and falls back to a property of the same
            // name. So StartRecording and StopRecording are called while CurrRecording is read. A
            // name matching neither throws on the null GetProperty result.
            return method != null ? method.Invoke(null, null) : typeof(UnitTestDebugPanel).GetProperty(member, flags).GetValue(null, null);
        }

        [Fact]
        public void PanelCommandIsRecordedSavedAndReplayedWithThePlayersOwnLord()
        {
            // recorded stays in the player's list and replayed is taken out, to be put later into
            // recorded's place; index is recorded's position in that list.
            LordInfo recorded = HangarTests.Captain(81, 0);
            LordInfo replayed = HangarTests.Captain(82, 0);
            PlayerModel.CurrPlayer.RemoveGeneral(replayed.Id);
            int index = PlayerModel.CurrPlayer.GetGeneralInd(recorded.Id);
            // Recordings are written and read in UnitTests/Recordings below the working folder.
            string file = "UnitTests/Recordings/Unit test from manager.AstroTest";
            Directory.CreateDirectory("UnitTests/Recordings");
            CommandData sent = null;
            // Only SetFakeLordLevel commands are kept, so other traffic during the frames cannot
            // overwrite sent.
            Action<CommandData> onSent = data => { if (data.GetServerCommand() == ServerCommand.SetFakeLordLevel) sent = data; };
            using (var server = new GameServer.Server(GameServer.Server.DefaultDataFolder, 0, 0))
            {
                server.Start();
                Frames.Connect(server);
                AppGlobalVariables.UnitTestsEnabled = true;
                ALNetwork.OnDataSent += onSent;
                try
                {
                    // The debug panel drives the recorder each frame. In place of "Create recording", an empty recording
                    // played from text (as UnitTestManager plays one) joins the list as the current one.
                    DebugPanel.Init(true);
                    PlayerLoop.RunFrame();
                    UnitTestDebugPanel.StartPlaying("{\"Actions\":[]}");
                    // Recording starts only after the empty recording has become the current one,
                    // so what follows is stored in it.
                    Recorder("StartRecording");
                    var clock = Stopwatch.StartNew();
                    Frames.RunUntil(() => clock.ElapsedMilliseconds > 200);
                    DebugPanel.Send(NetworkCommandsProcessor.GetSetFakeLordLevelCommand(recorded.Id, 3));
                    Frames.RunUntil(() => sent != null);
                    Recorder("StopRecording");
                    object recording = Recorder("CurrRecording");
                    // SaveContents is found on the recording's runtime type and writes the file
                    // named by file.
                    recording.GetType().GetMethod("SaveContents").Invoke(recording, null);

                    // The saved recording names the lord by its index; replayed, it sends the id of the lord now there.
                    string text = File.ReadAllText(file);
                    Assert.DoesNotContain("\"lordId\"", text);
                    PlayerModel.CurrPlayer.RemoveGeneral(recorded.Id);
                    PlayerModel.CurrPlayer.AddGeneral(replayed);
                    // Checks the setup itself: replayed must sit at the index recorded had, or the
                    // replay would pick out a different lord.
                    Assert.Equal(index, PlayerModel.CurrPlayer.GetGeneralInd(replayed.Id));
                    // Cleared so the wait below only accepts the command that the replay sends.
                    sent = null;
                    UnitTestDebugPanel.StartPlaying(text);
                    // Waits for both the replayed command and the end of playback, so the
                    // recording has finished before the asserts run.
                    Frames.RunUntil(() => sent != null && !AstroInput.SimulationOn);
                    Assert.Equal(replayed.Id, sent.GetLong("lordId"));
                    Assert.Equal(3, sent.GetInt("lordLevel"));
                }
                finally
                {
                    ALNetwork.OnDataSent -= onSent;
                    ALNetwork.Disconnect();
                    AppGlobalVariables.UnitTestsEnabled = false;
                    // Removes replayed and deletes the saved file so a rerun starts from the same
                    // state.
                    PlayerModel.CurrPlayer.RemoveGeneral(replayed.Id);
                    File.Delete(file);
                }
            }
        }
    }
}
