/*
 * Shows an asteroid at one level of detail in the Oort scene. It sets labels for the asteroid
 * name, owner and coordinates, each switched on by its own setting, and each frame it scales a
 * child in proportion to camera depth. A nested starbase view is picked by OortView2 from the
 * alien flag, premium type and cannon count. That view is taken from the pool or instantiated,
 * reparented and reset, then released by RemoveStarbase when the asteroid is shown again or
 * hidden. UpdateSettings reruns Show to reapply the toggles.
 */
using UnityEngine;

namespace AstroLords.OortCloud
{
    public class OortAsteroidLodView : OortEntityLodView
    {
        [SerializeField] private UILabel _playerName;
        [SerializeField] private UILabel _asteroidName;
        [SerializeField] private UILabel _coo;

        [SerializeField] private Transform _scaleParent;
        [SerializeField] private GameObject _disableParent;

        [SerializeField] private Transform _starbaseParent;
        /// <summary>
        /// Starbase child created by Show. It is null when the base has no starbase or after
        /// RemoveStarbase.
        /// </summary>
        private OortEntityLodView _starbaseView;
        
        /// <summary>
        /// Scale factor per unit of camera-space depth.
        /// </summary>
        [SerializeField] private float _screenSize = 5;
        
        public override void Show(OortEntityModel model, System.Action onPressed)
        {
            base.Show(model, onPressed);
            UpdateScale();
            OortAsteroidModel asteroid = model as OortAsteroidModel;
            // The lines below dereference asteroid without further null checks.
            AppUtils.Assert(asteroid != null, "OortAsteroidLodView received not OortAsteroidModel to show");
            if (_asteroidName != null)
            {
                _asteroidName.text = asteroid.BaseModel.name;
                _asteroidName.gameObject.SetActive(SettingsController.GetSetting(SettingsController.SettingsEnum.OortShowAsteroidNames));
            }
            if (_playerName != null)
            {
                _playerName.text = asteroid.OwnerName;
                _playerName.gameObject.SetActive(SettingsController.GetSetting(SettingsController.SettingsEnum.OortShowLordsNames));
            }
            if (_coo != null)
            {
                _coo.text = asteroid.Coo.ToFormattedString();
                _coo.gameObject.SetActive(SettingsController.GetSetting(SettingsController.SettingsEnum.OortShowCoo));
            }
            if (_starbaseParent != null)
            {
                bool isAlien = model.Type == Domain.OortCloud.OortEntityType.ALIEN_ASTEROID;
                bool isPremium = false;
                int cannonCount = -1;
                if (asteroid.BaseModel.starBase != null)
                {
                    cannonCount = asteroid.BaseModel.starBase.cannonCount;
                    isPremium = asteroid.BaseModel.starBase.type == EntityType.StarbasePremium;
                    OortEntityView prefab = OortView2.Instance.GetStarbasePrefab(isAlien, isPremium, cannonCount);
                    // The previous starbase is released first, so calling Show again replaces it
                    // instead of stacking a second one.
                    RemoveStarbase();
                    if (OortView2.Instance.UsePool)
                    {
                        _starbaseView = (OortEntityLodView)Pool.Instance.Pop(prefab.GetLodPrefab(0));
                    }
                    else
                    {
                        _starbaseView = (OortEntityLodView)GameObject.Instantiate(prefab.GetLodPrefab(0));
                    }
                    // Position, rotation and scale are reset so the starbase sits at its parent's
                    // origin, whatever state the prefab or pooled object had.
                    _starbaseView.transform.parent = _starbaseParent;
                    _starbaseView.transform.localPosition = Vector3.zero;
                    _starbaseView.transform.localRotation = Quaternion.identity;
                    _starbaseView.transform.localScale = Vector3.one;

                    // The nested view gets the same model and no press callback.
                    _starbaseView.Show(model, null);
                }
            }
        }

        public override void Hide()
        {
            base.Hide();
            RemoveStarbase();
        }

        private void RemoveStarbase()
        {
            if (_starbaseView != null)
            {
                // Pooled views go back to the pool, except during a scene change, when they are
                // destroyed.
                if (OortView2.Instance.UsePool && !Scene.IsSceneChanging)
                {
                    Pool.Instance.Push(_starbaseView);
                }
                else
                {
                    GameObject.Destroy(_starbaseView.gameObject);   
                }
                _starbaseView = null;
            }
        }

        private void UpdateScale()
        {
            if (_scaleParent != null)
            {
                Vector3 pos = Camera.main.transform.InverseTransformPoint(transform.position);
                // scale = max(0.05, z * _screenSize). Example: depth 10 with size 5 gives 50. A
                // depth of 0.01 or less, including points behind the camera, is clamped to 0.05.
                float scale = Mathf.Max(0.05f, pos.z*_screenSize);
                _scaleParent.localScale = Vector3.one*scale;
            }
        }

        private void Update()
        {
            UpdateScale();
        }

        public override void UpdateSettings()
        {
            // Reruns Show with the current model and callback, which also rebuilds the starbase.
            Show(Model, _onPressed);
        }
    }
}
