using System.Diagnostics;
using System.IO;
using System.Threading;
using Assets.Scripts.AstroLords.Config;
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
                UnitTestDebugPanel.StartPlaying("{\"Actions\":[" +
                    "{\"Type\":\"KeyInputAction\",\"Key\":\"Space\",\"KeyDownOrUp\":true,\"TimeStamp\":0}," +
                    "{\"Type\":\"TerminatorAction\",\"TimeStamp\":300}]}");
                Assert.True(AstroInput.SimulationOn);

                // Frames as MonoBehaviourInstance runs them, then the panel.
                bool pressed = false;
                var clock = Stopwatch.StartNew();
                while (AstroInput.SimulationOn && clock.ElapsedMilliseconds < 3000)
                {
                    Thread.Sleep(10);
                    AstroInput.Update();
                    AppGlobalVariables.Update();
                    UnitTestDebugPanel.Update();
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
    }
}
