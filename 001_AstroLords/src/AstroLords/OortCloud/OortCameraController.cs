/*
 * Moves the orbit camera between three distance states: the whole Oort cloud, a radar view and
 * inspection of one object. SetDistanceState records the requested target and state and runs phase
 * 1, which applies the transition parameters and turns toward the current target's location. Phase
 * 2 then runs either at once or, when leaving Inspection, from Update once Phase1Duration ticks
 * have passed. _phase1StartTime equal to -1 means no phase 2 is pending. Phase 2 picks the target
 * and a parameter set, retargets the camera, layers the set over the defaults, raises
 * OnCameraStateChanged and turns toward the selection. IsTransitioningBetweenStates is set by the
 * request and cleared at the end of phase 2.
 */
using System;
using System.Collections.Generic;
using AstroLords.Base;
using AstroLords.UI.Oort;
using Assets.Scripts.AstroLords.Config;
using UnityEngine;

namespace AstroLords.OortCloud
{
    public class OortCameraController : MonoBehaviour
    {
        public const float MaxTransitionDuration = 1.5f;
        /// <summary>
        /// Delay before a deferred phase 2. It is added to _phase1StartTime and compared with
        /// AppGlobalVariables.ServerTick.
        /// </summary>
        const long Phase1Duration = 1000; //мс

        [SerializeField]
        private ExtendedTBDragOrbit _camera;
        
        [SerializeField]
        private CameraParams _defaultParams;

        [SerializeField]
        private CameraParams _explorableInpection;
        [SerializeField]
        private CameraParams _asteroidInpection;
        [SerializeField]
        private CameraParams _radarInpection;
        [SerializeField]
        private CameraParams _wholeOortInspection;
        [SerializeField]
        private CameraParams _sunInspection;
        [SerializeField]
        private CameraParams _planetInspection;

        [SerializeField]
        private CameraParams _otherInspection;

        /// <summary>
        /// Applied only during phase 1, while moving between states.
        /// </summary>
        [SerializeField]
        private CameraParams _transitionParams;

        public enum DistanceState
        {
            Inspection,
            Radar,
            Oort
        }

        public ExtendedTBDragOrbit OrbitCamera
        {
            get { return _camera; }
        }

        public enum CameraParamsEnum
        {
            Pitch,
            MinPitch,
            MaxPitch,
            Distance,
            MinDistance,
            MaxDistance,
            IdealYaw,
            IdealPitch,
            IdealDistance,
            AutoRotationDelay,
            AutoRotationSpeed,
            OrbitSensitivity
        }

        /// <summary>
        /// A single override of one camera setting, identified by its type.
        /// </summary>
        [Serializable]
        public class CameraParam
        {
            public CameraParamsEnum Type;
            public float Value;
        }

        /// <summary>
        /// A named set of overrides. Any setting type absent from a set is filled from
        /// _defaultParams when the set is applied.
        /// </summary>
        [Serializable]
        public class CameraParams
        {
            public string Name;
            public List<CameraParam> Params;
        }

        /// <summary>
        /// Arguments are the previous state, the new target view and the new state. Raised only
        /// from phase 2, and only when the target or the state actually changed.
        /// </summary>
        public static event Action<DistanceState, OortEntityView, DistanceState> OnCameraStateChanged;

        private CameraParams _currParams;

        private DistanceState _currDistanceState = DistanceState.Oort;
        private DistanceState _nextDistanceState;

        private OortEntityView _selectedObject;
        bool _rotateToSelected;

        private OortEntityView _sun;

        /// <summary>
        /// -1 means no phase 2 is waiting. Any other value is the server tick at which phase 1
        /// began.
        /// </summary>
        long _phase1StartTime = -1;

        void OnEnable()
        {
            // The sun view is cached here because both phases compare targets against it, so
            // OortController must provide it before this component is enabled.
            _sun = OortController.Instance.SunView;
        }

        void OnDisable()
        {
        }

        void Update()
        {
            UpdateDistanceState();
        }


        /// <summary>
        /// Applies every entry of the given set, remembering its types, then applies the default
        /// entries for all other types, so a set only overrides. For example, a set listing only
        /// Distance and Pitch takes its limits and sensitivity from the defaults. If a set repeats
        /// a type, the later entry wins. Clamping runs last so distance and pitch respect the final
        /// limits whatever order they were set in.
        /// </summary>
        void ApplyParams(CameraParams parameters, bool ignoreIdealParams)
        {
            _currParams = parameters;

            var skippedParams = new List<CameraParamsEnum>();
            foreach (CameraParam param in parameters.Params)
            {
                skippedParams.Add(param.Type);
                ApplyParam(param);
            }

            foreach (CameraParam param in _defaultParams.Params)
            {
                if (skippedParams.Contains(param.Type))
                    continue;
                ApplyParam(param);
            }

            _camera.ClampDistPitch();
        }


        void ApplyParam(CameraParam param)
        {
            // Each assignment is bracketed by a push/pop pair on the camera's event disabling. The
            // pair is also kept for the default branch.
            _camera.PushEventsDisabling();
            switch (param.Type)
            {
                case CameraParamsEnum.Distance:
                    _camera.Distance = param.Value;
                    break;
                case CameraParamsEnum.IdealDistance:
                    _camera.IdealDistance = param.Value;
                    break;
                case CameraParamsEnum.IdealPitch:
                    _camera.IdealPitch = param.Value;
                    break;
                case CameraParamsEnum.IdealYaw:
                    _camera.IdealYaw = param.Value;
                    break;
                case CameraParamsEnum.MaxDistance:
                    _camera.maxDistance = param.Value;
                    break;
                case CameraParamsEnum.MaxPitch:
                    _camera.maxPitch = param.Value;
                    break;
                case CameraParamsEnum.MinDistance:
                    _camera.minDistance = param.Value;
                    break;
                case CameraParamsEnum.MinPitch:
                    _camera.minPitch = param.Value;
                    break;
                case CameraParamsEnum.Pitch:
                    _camera.Pitch = param.Value;
                    break;
                case CameraParamsEnum.AutoRotationDelay:
                    _camera.AutoRotationDelay = param.Value;
                    break;
                case CameraParamsEnum.AutoRotationSpeed:
                    _camera.AutoRotationSpeed = param.Value;
                    break;
                case CameraParamsEnum.OrbitSensitivity:
                    // OrbitSensitivity drives both the yaw and the pitch sensitivity.
                    _camera.yawSensitivity = param.Value;
                    _camera.pitchSensitivity = param.Value;
                    break;

                default:
                    Debug.LogError("Applying camera param not implemented for " + param.Type);
                    break;
            }
            _camera.PopEventsDisabling();

        }

        public void FinishMovementsToIdeal()
        {
            // Snaps distance and pitch to their ideal values. Yaw is not snapped.
            _camera.Distance = _camera.IdealDistance;
            _camera.Pitch = _camera.IdealPitch;
        }

        public bool IsTransitioningBetweenStates { get; private set; }

        public DistanceState CurrDistanceState
        {
            get { return _currDistanceState; }
        }

        public void SetDistanceState(OortEntityView selectedObject, DistanceState state, bool rotateToSelected)
        {
            // A repeated request is ignored only when nothing is pending. The same request made
            // during a pending phase restarts phase 1.
            if (_selectedObject == selectedObject && state == _currDistanceState && _rotateToSelected == rotateToSelected && _phase1StartTime == -1)
                return;

            _selectedObject = selectedObject;
            _nextDistanceState = state;
            _rotateToSelected = rotateToSelected;

            IsTransitioningBetweenStates = true;

            SetDistanceStatePhase1();

            // Phase 2 is deferred to Update only when leaving Inspection for Radar or Oort. Every
            // other pair of states finishes within this call.
            if (_currDistanceState != DistanceState.Inspection || _nextDistanceState == DistanceState.Inspection)
            {
                //если возможно, завершим переход до потребности пользоваться большой дистанцией осмотра
                SetDistanceStatePhase2();
            }
        }


        public void SetDistanceStatePhase1()
        {
            // The timer is started even when the early return below skips the rest, so a deferred
            // phase 2 still follows.
            _phase1StartTime = AppGlobalVariables.ServerTick;

            // With no target, or with the sun already targeted, there is nothing to pull away
            // from, so transition parameters and rotation are skipped.
            if (_camera.Target == null || _camera.Target == _sun.transform)
                return;

            // Moving between two inspected objects keeps the current orientation. Any other
            // transition turns toward the location under the current target.
            bool transitionInsideSystem = _currDistanceState == DistanceState.Inspection && _nextDistanceState == DistanceState.Inspection;
            
            ApplyParams(_transitionParams, transitionInsideSystem);

            if (!transitionInsideSystem)
                RotateToLocation(GeometryUtils.GetOortLocationByPoint(_camera.Target.position));
        }

        void UpdateDistanceState()
        {
            if (_phase1StartTime == -1)
                return;

            // Waits until the full delay has elapsed. For example, with a start of 5000, phase 2
            // runs once ServerTick reaches 6000.
            if (_phase1StartTime + Phase1Duration > AppGlobalVariables.ServerTick)
                return;

            SetDistanceStatePhase2();
        }

        public void SetDistanceStatePhase2()
        {
            // Clearing the marker stops Update polling, and a direct call also consumes a deferred
            // phase 2.
            _phase1StartTime = -1;

            CameraParams parameters;
            OortEntityView target;
            var asteroidModel = _selectedObject == null ? null : _selectedObject.Model as OortAsteroidModel;
            switch (_nextDistanceState)
            {
                case DistanceState.Oort:
                    target = _sun;
                    parameters = _wholeOortInspection;
                    break;
                case DistanceState.Radar:
                    // Radar keeps the sun as the camera target and asserts that the selection is
                    // an asteroid whose radar can be shown.
                    AppUtils.Assert(asteroidModel != null && asteroidModel.BaseModel.RadarCanBeShown, "Radar showing for not proper asteroid");
                    target = _sun;
                    parameters = _radarInpection;
                    break;
                case DistanceState.Inspection:
                    // The parameter set is chosen in this order: sun, asteroid, explorable or
                    // explored entity, then anything else.
                    target = _selectedObject;
                    if (_sun == _selectedObject)
                    {
                        parameters = _sunInspection;
                    }
                    else if (_selectedObject.Model is OortAsteroidModel)
                    {
                        parameters = _asteroidInpection;
                    }
                    else if (_selectedObject.Model is OortExplorableModel || _selectedObject.Model is OortExploredEntity)
                    {
                        parameters = _explorableInpection;
                    }
                    else
                    {
                        parameters = _otherInspection;
                    }
                    break;
                default:
                    Debug.LogError("Cant perform SetDistanceState for " + _nextDistanceState);
                    return;
            }

            // A missing target falls back to the sun. If there is no sun either, nothing is
            // changed.
            if (target == null)
            {
                target = _sun;
            }

            if (target == null)
                return;

            bool changed = _camera.Target != target.transform ||
                           _currDistanceState != _nextDistanceState;

            if (changed)
            {
                
                // True when switching between the sun and a non-sun target in either direction. It
                // must be computed before the target is reassigned below.
                bool completeMove = (_camera.Target == _sun.transform) != (target.transform == _sun.transform);

                _camera.Target = target.transform;
                
                var oldState = _currDistanceState;
                // The state is updated before parameters are applied and the event fires, so
                // handlers already see the new CurrDistanceState.
                _currDistanceState = _nextDistanceState;
                if (completeMove)
                    _camera.CompleteSmoothTargetMove();
                bool transitionInsideSystem = oldState == DistanceState.Inspection && _nextDistanceState == DistanceState.Inspection;
                ApplyParams(parameters, transitionInsideSystem);
                if(OnCameraStateChanged != null)
                    OnCameraStateChanged(oldState, target, _nextDistanceState);
            }

            if (_selectedObject != null)
            {
                // Turns when the camera is not targeting the selection, as in Radar or Oort where
                // the sun is targeted, or when rotation was requested.
                if (_camera.Target != _selectedObject.transform || _rotateToSelected)
                {
                    RotateToSelected(_selectedObject);
                }
            }

            // The UI refresh and the flag reset happen even when nothing changed.
            OortView2.Instance.UpdateSelectedSectorUI();

            IsTransitioningBetweenStates = false;
        }

        void RotateToSelected(OortEntityView selectedObject)
        {
            // The sun is the orbit centre, so there is no direction to turn toward.
            if (selectedObject == _sun)
                return;

            IReadonlyOortLocationModel oortLocation = selectedObject.Location;

            RotateToLocation(oortLocation);
        }


        public void RotateToLocation(IReadonlyOortLocationModel location)
        {
            // Yaw is 180 minus the longitude: longitude 30 gives yaw 150, longitude 0 gives 180.
            // Pitch takes the latitude directly. Marking the camera as inited and breaking
            // auto-rotation lets it move to these ideal angles.
            _camera.IdealYaw = -location.Longitude + 180.0f;
            _camera.IdealPitch = location.Latitude;

            _camera.Inited = true;
            _camera.BreakAutoRotation();
        }

        float ScrollValueRaw { get { return Input.GetAxisRaw("Mouse ScrollWheel"); } }
    }
}
