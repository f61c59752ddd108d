/*
 * Keeps one globally reachable camera hub and sends each zoom button press to whichever of its two
 * camera controllers is assigned. OnEnable registers the enabled component as the static Instance
 * and OnDisable clears it, logging an error when enable finds another instance still registered or
 * disable finds none. The inertial camera falls back to a component on the same object when the
 * inspector leaves it unset.
 */
using UnityEngine;
using Assets.Scripts.Base;

using Debug = UnityEngine.Debug;

namespace Assets.Scripts.Common
{
    public class MainCamera : MonoBehaviour
    {
        [SerializeField]
        private InertialCameraManager _inertialCamera;

        [SerializeField]
        private ExtendedTBDragOrbit _oortCamera;

        [SerializeField] private EffectsCamera _effectsCamera;
        [SerializeField] private Camera _mainCamera;

        public static MainCamera Instance { get; private set; }

        private void OnEnable()
        {
            // A second enabled instance only logs an error; the newer one still replaces the
            // registration.
            if (Instance != null)
                Debug.LogError("MainCamera OnEnable fail");

            Instance = this;

            if (_inertialCamera == null)
                _inertialCamera = GetComponent<InertialCameraManager>();
        }

        private void OnDisable()
        {
            if (Instance == null)
                Debug.LogError("MainCamera OnDisable fail");

            Instance = null;
        }

        public InertialCameraManager InertialCamera
        {
            get
            {
                return _inertialCamera;
            }
        }

        public static EffectsCamera EffectCamera
        {
            get
            {
                // Static so callers can reach the effects camera without checking Instance
                // themselves; it yields null while no instance is enabled.
                return Instance == null ? null : Instance._effectsCamera;
            }
        }

        public Camera Camera
        {
            get
            {
                return _mainCamera;
            }
        }

        public void OnZoomInPressed()
        {
            // Either controller may be unassigned, so each is checked on its own and both receive
            // the press when present.
            if (_inertialCamera != null)
                _inertialCamera.OnZoomInPressed();
            if (_oortCamera != null)
                _oortCamera.OnZoomInPressed();
        }

        public void OnZoomOutPressed()
        {
            if (_inertialCamera != null)
                _inertialCamera.OnZoomOutPressed();
            if (_oortCamera != null)
                _oortCamera.OnZoomOutPressed();
        }
    }
}
