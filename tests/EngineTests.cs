using UnityEngine;
using Xunit;

namespace AstroLords.Tests
{
    [Collection("PlayerLoop")]
    public class EngineTests
    {
        [Fact]
        public void PlayerLoopRunsAwakeAndTimedStartAndDestroyedObjectsEqualNull()
        {
            PlayerLoop.Reset();
            // At 0.1 seconds a frame, the 5 frames below reach 0.5 seconds, short of the
            // one-second life, and the 10 after reach 1.5 seconds, past it.
            PlayerLoop.FrameTime = 0.1f;
            var first = new GameObject("first").AddComponent<PlayGameServicesContoller>();
            Assert.Same(first, PlayGameServicesContoller.Instance);
            var second = new GameObject("second").AddComponent<PlayGameServicesContoller>();
            Assert.Same(second, PlayGameServicesContoller.Instance);
            var timed = new GameObject("timed");
            timed.AddComponent<TimeoutDestructor>().SetLifeDuration(1f);

            PlayerLoop.Run(5);
            // By now the older instance has been destroyed and the newer one lives on.
            Assert.True(first == null && first.gameObject == null);
            Assert.False(second == null);
            Assert.False(timed == null);

            PlayerLoop.Run(10);
            Assert.True(timed == null);
        }

        [Fact]
        public void TheMissionLinesSpeedGoesToTheTexturesOwnMaterialAlone()
        {
            PlayerLoop.Reset();
            var shared = new Material("Lines");
            var texture = new GameObject("line").AddComponent<UITexture>();
            texture.material = shared;
            texture.gameObject.AddComponent<UpdateMissionLinesMaterial>().Speed = 3f;

            PlayerLoop.RunFrame();
            // One frame gives the texture its own material, so the shared one keeps a _Speed of 0.
            Assert.NotSame(shared, texture.material);
            Assert.Equal(3f, texture.material.GetFloat("_Speed"));
            Assert.Equal(0f, shared.GetFloat("_Speed"));
        }
    }
}
