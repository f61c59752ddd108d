/*
 * One level-of-detail visual of an Oort entity, reusable through a pool keyed by name. Show stores
 * the model and click callback, reactivates the object, applies the configured scale and creates a
 * glow child once from its prefab, passing it the model. A mouse-up on the collider invokes the
 * stored callback. Hide only deactivates, so a pooled instance keeps its glow child for the next
 * Show.
 */
using System;
using UnityEngine;

namespace AstroLords.OortCloud
{
    public class OortEntityLodView : PoolItemByName
    {
        [SerializeField]
        Collider _collider;

        /// <summary>
        /// Replaced on every Show and invoked from OnMouseUp.
        /// </summary>
        protected Action _onPressed;

        protected OortEntityModel Model { get; private set; }

        [SerializeField]
        OortEntityGlowView _glowViewPrefab;

        [SerializeField]
        OortEntityGlowView _glowView;

        [SerializeField]
        private float _scale = 1f;


        public virtual void Show(OortEntityModel model, Action onPressed)
        {
            Model = model;
            gameObject.SetActive(true);
            if (_collider != null)
            {
                _collider.enabled = true;
            }
            transform.localScale = Vector3.one * _scale;
            _onPressed = onPressed;

            // The glow child is created once per instance with an identity local transform. Later
            // Shows reuse it.
            if (_glowView == null && _glowViewPrefab != null)
            {
                _glowView = Instantiate(_glowViewPrefab) as OortEntityGlowView;
                _glowView.transform.parent = transform;
                _glowView.transform.localPosition = Vector3.zero;
                _glowView.transform.localScale = Vector3.one;
                _glowView.transform.localRotation = Quaternion.identity;
                _glowView.gameObject.SetActive(true);
            }

            // Pre-created external LODs are shown with a null model, in which case the glow keeps
            // its previous state.
            if (_glowView != null && model != null)
                _glowView.Show(model);
        }

        public virtual void Hide()
        {
            gameObject.SetActive(false);
        }
        
        void OnMouseUp()
        {
            if (_onPressed != null)
                _onPressed();
        }

        /// <summary>
        /// Hook for subclasses. The base version does nothing.
        /// </summary>
        public virtual void UpdateSettings()
        {
        }
    }
}
