/*
 * Holds the scene references for the Oort map view: lists of star-map prefabs and the containers
 * and transforms they are placed under. OortObjectsParent is an alias for the star-map container.
 * The view reports no view objects, and Dealloc does nothing. StarMapPrefabResource pairs a
 * star-map entity type with a near flag and a scale that defaults to 0.1.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

using AstroLords.Domain.Config;
using AstroLords.UI;
using AstroLords.UI.Customizable;
using Assets.Scripts.Base;
using Assets.Scripts.Base.Logic;

namespace AstroLords.UI.Oort
{
  [Serializable]
  public class OortView : BaseView
  {
    public List<StarMapPrefabResource> starMapResources;
    public List<StarMapPrefabResource> starMapZoomedResources;
    public Transform starMapContainer;
    public Transform showedTarget;
    public Transform centralStar;
    public Transform zoomedPrefabsCamera;
    public Transform nebulasContainer;
    public Transform sectorItemsSubpopups;
    public Transform subpopupsRadarViewPlaceholder;
    public Transform solarSystem;

    public Transform OortObjectsParent {
      get { return starMapContainer; }
    }

    public override GameObject[] getViewObjects {
      get { return new GameObject[0]; }
    }

    public override void Dealloc ()
    {
    }
  }

  [Serializable]
  public class StarMapPrefabResource
  {
    public StarMapEntity type;
    public bool near;
    public float scale = 0.1f;

    public Transform Prefab {
      get {
        // Looks the prefab up again on every read, keyed by type and the near flag.
        Transform resource = CommonResourceContainer.GetOortZoomedResourcePrefab(type, near);
        return resource;
      }
    }
  }
}
