using System;
using Assets.Scripts.Utilities;
using Battle.TrajectoryMath;
using UnityEngine;
using Xunit;

namespace AstroLords.Tests
{
    public class BattleTests
    {
        [Fact]
        public void BallisticTrajectoryFromServerDataFollowsItsStartSpeedAndGravity()
        {
            var data = CommandDataConverter.FromJsonStringToCommandData(
                "{\"trajectoryType\":2,\"xy0\":{\"x\":100,\"y\":200},\"dXy\":{\"x\":300,\"y\":-50}," +
                "\"gravityControl\":{\"gravityX\":0,\"gravityY\":-40}}", "shell");

            Trajectory trajectory = Trajectory.CreateTrajectory(data, 5000);

            Assert.IsType<BallisticTrajectory>(trajectory);
            Assert.Equal(new Vector2(100, 200), trajectory.GetAtElapsedTime(-500));
            Assert.Equal(new Vector2(100, 200), trajectory.GetAtElapsedTime(0));
            // x = 100 + 300 * 2; y = 200 - 50 * 2 - 40 * 2 * 2 / 2
            Assert.Equal(new Vector2(700, 20), trajectory.GetAtElapsedTime(2000));
        }

        [Fact]
        public void TrajectoryOfUnknownTypeIsRefused()
        {
            var data = CommandDataConverter.FromJsonStringToCommandData("{\"trajectoryType\":9}", "shell");

            Assert.Throws<InvalidOperationException>(() => Trajectory.CreateTrajectory(data, 0));
        }
    }
}
