/*
 * Checks how the radar places the sectors it gets from the server onto hex cells, and how the star
 * map shows a nebula from the server's answer. The radar test builds sectors from JSON and looks
 * them up by cell and by id. The nebula test pushes an objects answer into a signed-in client and
 * runs one frame. It then finds the single nebula view that answer produced.
 */
using System.Linq;
using Assets.Scripts.Utilities;
using AstroLords.Domain.OortCloud;
using AstroLords.OortCloud;
using AstroLords.UI.Oort;
using Astrolords.Datatypes;
using UnityEngine;
using Xunit;

namespace AstroLords.Tests
{
    /// <summary>
    /// xUnit runs the tests of one collection one at a time, so these never overlap with other
    /// tests that drive the same player loop.
    /// </summary>
    [Collection("PlayerLoop")]
    public class StarMapTests
    {
        [Fact]
        public void RadarSectorsFromTheServerTakeTheirHexCellsInASpiralOutOfTheCentre()
        {
            var radar = new RadarInfo(60f);
            // With a range of 2, the eight indices 0 to 7 cover the centre (0), its six neighbours
            // (1 to 6), and the first cell of ring 2 (7).
            radar.radarRange = 2;
            for (int i = 0; i <= 7; i++)
            {
                // Each sector's id is 100 plus its index, so id 104 below is the sector at index
                // 4.
                var sector = new RadarSectorInfo(CommandDataConverter.FromJsonStringToCommandData(
                    "{\"index\":" + i + ",\"id\":" + (100 + i) + ",\"e\":true}", "radar"));
                // Sectors are keyed by index, the same index the cell lookup returns.
                radar.sectorsMap[sector.index] = sector;
            }

            // Rows are offset by half a hex: ring 1 is the centre's six neighbours, ring 2 starts beside them.
            var cells = new[] { "0,0", "1,0", "0,-1", "-1,-1", "-1,0", "-1,1", "0,1", "1,1" };
            for (int i = 0; i < cells.Length; i++)
            {
                string[] xy = cells[i].Split(',');
                // Each "x,y" entry is parsed into a cell whose expected index is its position in
                // the array, e.g. "-1,-1" → 3.
                RadarSectorInfo found = radar.getSectorByCoord(new Vector2(int.Parse(xy[0]), int.Parse(xy[1])));
                Assert.Equal(i, found.index);
            }
            // Id 104 is index 4, the cell "-1,0". Its explored flag comes from the "e":true field
            // it was built with.
            Assert.True(radar.getSectorById(104).explored);

            // Another radar range gives other indices: the sectors known so far are dropped.
            radar.radarRange = 3;
            Assert.Empty(radar.sectors);
        }

        [Fact]
        public void TheStarMapShowsTheNebulaOfTheServersAnswerAsItsKind()
        {
            SignedInServer.Windows(data =>
            {
                try
                {
                    SignedInServer.LoadOortCloud(data);
                    // The cloud's objects, asked for as the Oort cloud starts: a violet nebula, its kind in the server's configs.
                    ServerData.Push(ServerCommand.OortCloudGetObjectsInSectors, "{\"messageId\":\"" + ServerData.WaitingId<AstroLords.Commands.OortCloud.OortGetObjectsCommand>() +
                        "\",\"success\":true,\"data\":[" +
                        "{\"type\":4,\"id\":\"n1\",\"nebulaType\":\"VIOLETE\",\"created\":100,\"location\":{\"lng\":10,\"lat\":20}}]}");
                    // One frame lets the client handle the pushed answer and create the nebula's
                    // view.
                    PlayerLoop.RunFrame();

                    // Assert.Single fails unless exactly one NebulaBehaviour exists in the scene.
                    var shown = (NebulaBehaviour)Assert.Single(UnityEngine.Object.FindObjectsOfType(typeof(NebulaBehaviour)));
                    Assert.Equal("n1", shown.NebulaInfo.id);
                    Assert.Equal(StarMapEntity.VIOLETE_NEBULA, shown.NebulaInfo.starMapType);
                }
                finally
                {
                    // In finally, so the Oort model is logged out even when an assertion fails.
                    OortModel2.OnLogout();
                }
            });
        }
    }
}
