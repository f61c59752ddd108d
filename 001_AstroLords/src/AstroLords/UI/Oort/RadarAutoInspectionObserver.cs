/*
 * Feeds radar sector results into the radar model a little at a time. The data object bundles the
 * base id, the radar, its raw command data, the controller and the bound radar property. A data
 * change copies the "sectors" array into a work list, and LateUpdate drains that list one sector
 * every half second, merging it into the radar's sector map and notifying the bound property. Once
 * the list is empty, the controller is asked to drop this observer for the base.
 */
using AstroLords.Domain.OortCloud;
using Astrolords.Datatypes;
using System.Collections.Generic;
using UnityEngine;

namespace AstroLords.UI.Oort {
  public class RadarAutoInspectionData {

    public readonly long baseId;
    public readonly RadarInfo radar;
    public readonly CommandData radarData;
    public readonly RadarController controller;
    public readonly BindingProperty<RadarInfo> currentRadarProperty;


    public RadarAutoInspectionData(long baseId, RadarInfo radar, CommandData radarData, RadarController controller, BindingProperty<RadarInfo> currentRadarProperty) {
      this.baseId = baseId;
      this.radar = radar;
      this.radarData = radarData;
      this.controller = controller;
      this.currentRadarProperty = currentRadarProperty;
    }

  }

  public class RadarAutoInspectionObserver : BaseDataTypeObserverBehaviour<RadarAutoInspectionData> {

    private List<CommandData> _sectorsData;
    /// <summary>
    /// Countdown to the next tick, in seconds; it starts at 0.5 and is reset to 0.5 after each
    /// tick.
    /// </summary>
    private float _time = 0.5f;

    protected override void DataHasChanged(string key, RadarAutoInspectionData data) {
      base.DataHasChanged(key, data);
      if (data == null) {
        return;
      }
      // A fresh list replaces any earlier one, so a new data object restarts the queue from its
      // full sector array.
      _sectorsData = new List<CommandData>(ArrayUtils.convertArrayListToList<CommandData>(data.radarData.GetArray("sectors")));
    }

    protected override void LateUpdate() {
      base.LateUpdate();
      if (_sectorsData == null || GetData == null) {
        return;
      }
      _time -= Time.deltaTime;
      if (_time > 0.0f) {
        return;
      }
      _time = 0.5f;
      int sectorIndex;
      // Walks from the end so RemoveAt keeps the lower indices valid. Sectors already marked
      // inspected are dropped without stopping, and the first uninspected one found is merged and
      // removed before the loop breaks, so at most one sector is merged per tick. Example: with
      // three sectors where the last is inspected, one tick drops it and merges the middle one.
      for (int i = _sectorsData.Count - 1; i >= 0; i--) {
        sectorIndex = _sectorsData[i].GetInt("index");
        if (GetData.radar.sectorsMap.ContainsKey(sectorIndex) && GetData.radar.sectorsMap[sectorIndex].inspected) {
          _sectorsData.RemoveAt(i);
          continue;
        }
        // An unknown sector index gets a new entry built from this command data before the merge.
        if (!GetData.radar.sectorsMap.ContainsKey(sectorIndex)) {
          GetData.radar.sectorsMap.Add(sectorIndex, new RadarSectorInfo(_sectorsData[i]));
        }
        GetData.radar.sectorsMap[sectorIndex].MergeCommandData(_sectorsData[i], GetData.radar.radarRange);
        // Only sectors carrying an "items" array pass their items to the controller, as local
        // entities.
        if (_sectorsData[i].ContainsKey("items")) {
          GetData.controller.handleRadarSectorItems(GetData.radar, GetData.radar.sectorsMap[sectorIndex], OortEntityCategory.LOCAL, _sectorsData[i].GetArray("items"));
        }
        _sectorsData.RemoveAt(i);
        break;
      }
      // Raised on every tick, even when only inspected sectors were dropped.
      GetData.currentRadarProperty.dataChanged();
      if (_sectorsData.Count > 0) {
        return;
      }
      // Reached only after every queued sector has been merged or dropped.
      GetData.controller.removeAutoInspectionObserverForBase(GetData.baseId);
    }
  }
}
