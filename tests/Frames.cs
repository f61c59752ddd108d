using System;
using System.Threading;
using UnityEngine;
using Xunit;

namespace AstroLords.Tests
{
    static class Frames
    {
        /// <summary>Runs the engine stand-in's frames until the condition holds, failing after the time limit.</summary>
        public static void RunUntil(Func<bool> condition, int seconds = 20)
        {
            var deadline = DateTime.UtcNow.AddSeconds(seconds);
            while (!condition())
            {
                Assert.True(DateTime.UtcNow < deadline, "timed out");
                PlayerLoop.RunFrame();
                Thread.Sleep(10);
            }
        }
    }
}
