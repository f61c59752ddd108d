/*
 * Base view for an entity in the Oort cloud, placing it on a sphere of radius 15 and swapping its
 * level-of-detail visuals. A caller turns the squared camera distance into an index with
 * GetLodIndByDistSqr and passes it to UpdateShownLod. That method releases the current LOD to the
 * pool or destroys it, then takes the new one from the pool, from an asset-bundle prefab or from a
 * pre-created child. The shown position is the model-derived position plus an accumulated visual
 * shift. External views are placed in the scene by hand, register with OortView2 when enabled and
 * use only pre-created LODs. Clicks reach OortView2.OnViewClicked only when they are taps.
 */
using System;
using System.Collections.Generic;
using AstroLords.Base;
using AstroLords.Player;
using AstroLords.Services;
using AstroLords.UI.Oort;
using Assets.Scripts.AstroLords.Config;
using UnityEngine;

namespace AstroLords.OortCloud
{
    public class OortEntityView : MonoBehaviour
    {
        [Serializable]
        public class LodAndDesc
        {
            public string LodPath;
            public DLC.AssetBundlesEnum Bundle;
            public OortEntityLodView PreCreatedLod;
            /// <summary>
            /// GetLodIndByDistSqr returns the index just before the first entry whose MaxDist is
            /// exceeded, so entries are expected from farthest to nearest.
            /// </summary>
            public float MaxDist;
            public float ConsumedPerformance;
        }

        [SerializeField]
        private List<LodAndDesc> _lods;

        public List<LodAndDesc> Lods
        {
            get { return _lods; }
        }

        public int ShownLodInd { get { return _shownLodInd; } }

        /// <summary>
        /// -1 means no LOD is shown.
        /// </summary>
        public int _shownLodInd = -1;
        protected OortEntityLodView _shownLod { get; private set; }

        private Vector3 _realPos;
        /// <summary>
        /// Accumulated by AddVisualShift and seeded by Show. It is added on top of the
        /// model-derived position.
        /// </summary>
        private Vector3 _visualShift;
        public OortEntityModel Model { get; private set; }

        [SerializeField]
        private bool _isExternalView;

        public virtual void Show(OortEntityModel model, Vector3 startShift)
        {
            Model = model;
            _visualShift = startShift;
            // Resetting the index keeps the next UpdateShownLod from being skipped by its equality
            // check.
            _shownLodInd = -1;
            UpdatePos();
        }

        public void UpdateView(OortEntityModel updatedModel)
        {
            Model = updatedModel;
            UpdatePos();
        }

        /// <summary>
        /// Moves the transform at once. The model-derived position is unchanged.
        /// </summary>
        public void AddVisualShift(Vector3 shift)
        {
            _visualShift += shift;
            transform.position = Position;
        }

        public int GetLodIndByDistSqr(float currDistSqr)
        {
            for(int i = 0; i < _lods.Count; ++i)
            {
                // With MaxDist 10, 5, 2: distance 3 (squared 9) first exceeds 2², giving 1.
                // Distance 20 exceeds 10² at once, giving -1 (hidden). Distance 1 exceeds none,
                // giving the last index, 2.
                if (currDistSqr > _lods[i].MaxDist * _lods[i].MaxDist)
                    return i - 1;
            }
            return _lods.Count - 1;
        }

        public bool CanShowRadar
        {
            get
            {
                var asteroidModel = AsteroidModel;
                if (asteroidModel == null)
                    return false;

                return asteroidModel.BaseModel != null && asteroidModel.BaseModel.RadarCanBeShown;
            }
        }

        public OortAsteroidModel AsteroidModel
        {
            get
            {
                return Model as OortAsteroidModel;
            }
        }
        public bool IsOwnAsteroid
        {
            get
            {
                return AsteroidModel != null && AsteroidModel.OwnerName == PlayerModel.CurrPlayerName;
            }
        }
        /// <summary>
        /// External views never use the pool.
        /// </summary>
        private bool UsePool
        {
            get { return OortView2.Instance.UsePool && !_isExternalView; }
        }


        public virtual void UpdateShownLod(int lodInd)
        {
            if (ShownLodInd == lodInd)
                return;

            if (_shownLod != null)
            {
                _shownLod.Hide();
                // Outside a scene change the LOD goes back to the pool. Otherwise only
                // instantiated LODs are destroyed, while pre-created children are just hidden.
                if (UsePool && !Scene.IsSceneChanging)
                    Pool.Instance.Push(_shownLod);
                else if (_shownLod != null)
                {
                    if (ShownLodInd == -1 || _lods[ShownLodInd].PreCreatedLod == null)
                        Destroy(_shownLod.gameObject);
                }
                _shownLod = null;
                _shownLodInd = -1;
            }

            _shownLodInd = lodInd;
            if (lodInd != -1)
            {
                if (!UsePool)
                {
                    // Without the pool, an entry with a bundle path is instantiated and an entry
                    // without one uses its pre-created child.
                    if (!string.IsNullOrEmpty(_lods[lodInd].LodPath))
                    {
                        var lodPrefab = GetLodPrefab(lodInd);
                        _shownLod = Instantiate(lodPrefab) as OortEntityLodView;
                    }
                    else
                    {
                        _shownLod = _lods[lodInd].PreCreatedLod;
                    }
                }
                else
                {
                    // With the pool, only entries that have a bundle path yield a LOD, because
                    // GetLodPrefab returns null for the rest.
                    var lodPrefab = GetLodPrefab(lodInd);
                    if (lodPrefab != null)
                        _shownLod = Pool.Instance.Pop(lodPrefab) as OortEntityLodView;
                }

                if (_shownLod != null)
                {
                    _shownLod.transform.parent = transform;
                    _shownLod.transform.localPosition = Vector3.zero;
                    _shownLod.transform.localRotation = Quaternion.identity;
                    // Passing OnClicked routes clicks on the LOD's collider the same way as clicks
                    // on this view.
                    _shownLod.Show(Model, OnClicked);
                    UpdatePos();
                }
            }
        }

        public OortEntityLodView GetLodPrefab(int lodInd)
        {
            var lod = _lods[lodInd];
            if (!string.IsNullOrEmpty(lod.LodPath))
            {
                var assetBundlesPath = DLC.GetAssetBundlesPath(lod.Bundle);
                // The bundle path comes from the entry's bundle enum. A missing prefab trips the
                // assert before GetComponent.
                GameObject toLoad = DLC.Load(lod.LodPath, assetBundlesPath) as GameObject;
                AppUtils.Assert(toLoad != null, "Prefab with path " + lod.LodPath + " not found in bundle " + assetBundlesPath);
                var lodPrefab = toLoad.GetComponent<OortEntityLodView>();
                return lodPrefab;
            }
            return null;
        }

        public Vector3 Position
        {
            get { return _realPos + _visualShift; }
        }

        void UpdatePos()
        {
            // External views keep their hand-placed position.
            if (_isExternalView)
                return;

            // In own-nube mode the stored position is not recomputed, and only the shift is
            // reapplied.
            if (!BaseService<ScienceService>.instance.isOwnNube)
                _realPos = GeometryUtils.getSphereLocation(Location, 15.0f);
            transform.position = Position;
        }

        public virtual IReadonlyOortLocationModel Location
        {
            get
            {
                if (Model != null)
                    return Model.Coo;
                // Without a model the location is derived from the current transform position.
                return GeometryUtils.GetOortLocationByPoint(transform.position);
            }
        }

        void OnMouseDown()
        {
            OnClicked();
        }

        void OnClicked()
        {
            // Ignores presses that were not taps.
            if (!StarMapNavigationController.IsTap)
                return;

            OortView2.Instance.OnViewClicked(this);
        }

        public void MarkAsExternalView()
        {
            _isExternalView = true;
            if (OortView2.Instance != null)
                OortView2.RemoveExternalView(this);
        }

        /// <summary>
        /// An enabled external view registers itself and looks for an active pre-created LOD. If
        /// several are active, the last one becomes the shown index, and each is shown with a null
        /// model.
        /// </summary>
        void OnEnable()
        {
            if (_isExternalView)
            {
                OortView2.AddExternalView(this);
                _shownLodInd = -1;
                for (int i = 0; i < _lods.Count; ++i)
                {
                    if (_lods[i].PreCreatedLod != null && _lods[i].PreCreatedLod.gameObject.activeSelf)
                    {
                        _shownLodInd = i;
                        _lods[i].PreCreatedLod.Show(null, OnClicked);
                    }
                }
            }
        }

        void OnDisable()
        {
            // Cleanup runs only while the loaded scene is "oortCloud".
            if (Scene.LoadedSceneName != "oortCloud")
                return;

            if (_isExternalView && OortView2.Instance != null)
            {
                OortView2.RemoveExternalView(this);
                if (_shownLodInd != -1)
                {
                    _lods[_shownLodInd].PreCreatedLod.Hide();
                    _shownLodInd = -1;
                }
            }

            // If this view was selected, the selection falls back to the sun in the Oort state.
            if (OortView2.Instance.SelectedObject == this)
            {
                OortView2.Instance.SetSelectedObject(OortView2.Instance.Sun, OortCameraController.DistanceState.Oort);
            }
        }

        public bool CanIntersect
        {
            get
            {
                if (Model == null)
                    return false;
                // Mission and nebula entities are excluded from intersection, and every view uses
                // a fixed radius of 0.075.
                return !(Model is OortMissionModel || Model is OortNebulaModel);
            }
        }
        public float IntersectionRadius { get { return 0.075f; } }

        public void UpdateSettings()
        {
            if(_shownLod != null)
                _shownLod.UpdateSettings();
        }

        public virtual void Hide()
        {
            UpdateShownLod(-1);
        }

        public bool NotFiltered { get; protected set; }

        /// <summary>
        /// The base view always passes filtering. Subclasses override this with their own rules.
        /// </summary>
        public virtual void UpdateFiltering()
        {
            NotFiltered = true;
        }
    }
}
