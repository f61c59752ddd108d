using Assets.Scripts.Utilities;
using AstroLords.Domain.OortCloud;
using UnityEngine;
using Xunit;

namespace AstroLords.Tests
{
    public class StarMapTests
    {
        [Fact]
        public void RadarSectorsFromTheServerTakeTheirHexCellsInASpiralOutOfTheCentre()
        {
            var radar = new RadarInfo(60f);
            radar.radarRange = 2;
            for (int i = 0; i <= 7; i++)
            {
                var sector = new RadarSectorInfo(CommandDataConverter.FromJsonStringToCommandData(
                    "{\"index\":" + i + ",\"id\":" + (100 + i) + ",\"e\":true}", "radar"));
                radar.sectorsMap[sector.index] = sector;
            }

            // Rows are offset by half a hex: ring 1 is the centre's six neighbours, ring 2 starts beside them.
            var cells = new[] { "0,0", "1,0", "0,-1", "-1,-1", "-1,0", "-1,1", "0,1", "1,1" };
            for (int i = 0; i < cells.Length; i++)
            {
                string[] xy = cells[i].Split(',');
                RadarSectorInfo found = radar.getSectorByCoord(new Vector2(int.Parse(xy[0]), int.Parse(xy[1])));
                Assert.Equal(i, found.index);
            }
            Assert.True(radar.getSectorById(104).explored);

            // Another radar range gives other indices: the sectors known so far are dropped.
            radar.radarRange = 3;
            Assert.Empty(radar.sectors);
        }
    }
}
