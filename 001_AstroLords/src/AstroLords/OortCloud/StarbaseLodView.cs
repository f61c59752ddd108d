/*
 * Shows a starbase at one level of detail in the Oort view. After the base display, it fills the
 * weapons view from the asteroid's starbase cannons and adds an overlay when the starbase is
 * disabled.
 */
using Assets.Scripts.Animations;
using Assets.Scripts.Base;
using Assets.Scripts.Domain;
using AstroLords.Base;
using AstroLords.Base.Buildings.Starbase;
using AstroLords.Domain.Hangar.Starbase;
using System;
using UnityEngine;

namespace AstroLords.OortCloud
{
    public class StarbaseLodView : OortEntityLodView
    {
        [SerializeField]
        private StarbaseWeaponsView _weaponsView;

        /// <summary>
        /// Overlay created on first need and kept for reuse; it is shown for a disabled starbase
        /// and hidden otherwise.
        /// </summary>
        private Transform _disabledParent;
        [SerializeField]
        private bool _isAlien;
        [SerializeField]
        private bool _isPremium;

        public override void Show(OortEntityModel model, Action onPressed)
        {
            OortAsteroidModel asteroidModel = model as OortAsteroidModel;

            // The base Show runs with the cast result even when the model is not an asteroid; in
            // that case the starbase parts below are skipped.
            base.Show(asteroidModel, onPressed);

            if (asteroidModel == null || _weaponsView == null)
                return;
            var starbaseInfo = asteroidModel.BaseModel.starBase;
            if (starbaseInfo == null)
                return;

            // The cannon list is converted to the read-only interface type the weapons view takes.
            // The alien flag passed here comes from the asteroid type, not from _isAlien.
            _weaponsView.Show(asteroidModel.BaseModel.starBase.cannons.ConvertAll<IReadonlyStarbaseCannonModel>(x => x),
                asteroidModel.BaseModel.starBase.cannonCount,
                true, 
                asteroidModel.Type == Domain.OortCloud.OortEntityType.ALIEN_ASTEROID);

            if (!starbaseInfo.enabled)
            {
                if (_disabledParent == null)
                    _disabledParent = CommonResourceContainer.CreateOortStarbaseDisabled();
                _disabledParent.gameObject.SetActive(true);
                // Parent, scale and position are set on every show, so the overlay sits centred on
                // this view at unit scale.
                _disabledParent.parent = transform;
                _disabledParent.localScale = Vector3.one;
                _disabledParent.localPosition = Vector3.zero;
            }
            else if (_disabledParent != null)
            {
                _disabledParent.gameObject.SetActive(false);
            }
        }

        public override bool EqualsTo(PoolItem item)
        {
            StarbaseLodView itemCasted = item as StarbaseLodView;
            // Pooled views match only if both the alien and the premium flags agree, on top of the
            // base comparison.
            if (itemCasted == null ||
                itemCasted._isAlien != _isAlien ||
                itemCasted._isPremium != _isPremium)
                return false;

            return base.EqualsTo(item);
        }
    }
}
