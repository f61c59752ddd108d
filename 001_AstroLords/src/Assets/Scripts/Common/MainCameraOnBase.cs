/*
 * Extends the main camera for the base scene by switching between asteroid, building and
 * starbase-equipment views and gliding the orbit center toward the new target. SetState records
 * the state, sets the target through the Target property and swaps the inertial camera's
 * parameters, keeping the previous ones. A target change restarts a progress value at 0, and
 * LateUpdate advances it over one second while blending the rotation center position and the
 * screen shift from old to new; -1 means no glide is running. FollowAsteroid defers its switch by
 * a frame, and a FollowBuilding call in between cancels it.
 */
using UnityEngine;
using Assets.Scripts.Base;

namespace Assets.Scripts.Common
{
    public class MainCameraOnBase : MainCamera
    {
        public static MainCameraOnBase InstanceOnBase { get; private set; }

        public enum State
        {
            Asteroid,
            Building,
            StarbaseEquipment
        }

        /// <summary>
        /// Length in seconds of the glide between targets; progress grows by deltaTime divided by
        /// this each frame.
        /// </summary>
        private const float SmoothMoveDuration = 1.0f;

        [SerializeField]
        private InertialCameraManager.Parameters _asteroidView;

        [SerializeField]
        private InertialCameraManager.Parameters _buildingView;

        [SerializeField]
        private InertialCameraManager.Parameters _starbaseEquipmentView;

        /// <summary>
        /// Multiplies the gap between the current angle and 45 to give the rotation speed applied
        /// when returning to the asteroid view.
        /// </summary>
        [SerializeField]
        private float _angleChangeSpeedReturnToAsteroid;

        [SerializeField]
        private Transform _asteroidCenter;

        private State _currState;

        /// <summary>
        /// Set by FollowAsteroid and cleared by FollowBuilding; the deferred asteroid switch runs
        /// only if it is still set.
        /// </summary>
        private bool _followAsteroidEnqueued;
        private Transform _target;        
        private Transform _prevTarget;
        /// <summary>
        /// Blend factor from 0 to 1 while gliding; -1 means the rotation center sits directly on
        /// the target.
        /// </summary>
        private float _smoothMoveProgress;
        private InertialCameraManager.Parameters _prevParameters;                

        private void Start()
        {
            InstanceOnBase = this;
            // Starting at -1 makes the first frame snap to the asteroid center instead of gliding.
            _smoothMoveProgress = -1.0f;
            // Both targets start as the asteroid center, so the Target setter inside SetState sees
            // no change and no glide begins.
            _target = _asteroidCenter;
            _prevTarget = _asteroidCenter;
            SetState(State.Asteroid, _asteroidCenter);            
        }        
        

        private void OnDestroy()
        {
            InstanceOnBase = null;
        }

        public static void FollowAsteroid()
        {
            if (InstanceOnBase == null)
                return;

            InstanceOnBase._followAsteroidEnqueued = true;

            // Both the instance and the flag are checked again inside the callback because the
            // scene may be destroyed or a building selected before the next frame.
            MonoBehaviourInstance.ExecuteAtNextFrame(() => {
                if (InstanceOnBase == null)
                    return;

                if (!InstanceOnBase._followAsteroidEnqueued)
                    return;

                // rotation anim
                var prevState = InstanceOnBase._currState;
                InstanceOnBase.SetState(State.Asteroid, InstanceOnBase._asteroidCenter);

                // The rotation kick applies only on a real state change, so calling this while
                // already on the asteroid doesn't spin the camera.
                if (InstanceOnBase._currState != prevState)
                {
                    var currAngle = InstanceOnBase.InertialCamera.GetAngle();
                    // Speed is proportional to the distance from 45: an angle of 30 with a
                    // multiplier of 2 gives 2 * (45 - 30) = 30.
                    var valAngle = InstanceOnBase._angleChangeSpeedReturnToAsteroid * (45 - currAngle);

                    var dirAngle = (InstanceOnBase.transform.position - InstanceOnBase.InertialCamera.RotationCenter.position);
                    // The vector from rotation center to camera crossed with world up gives a
                    // horizontal axis perpendicular to both, normalized before scaling by the
                    // speed.
                    var targetDir = Vector3.Cross(dirAngle, Vector3.up).normalized;

                    InstanceOnBase.InertialCamera.SetSpeedRotation(0.0f, valAngle * targetDir);
                }
            });
        }

        public void FollowBuilding(long buildingId)
        {
            _followAsteroidEnqueued = false;

            // Returns with no state change when the shown asteroid has no view for this building,
            // yet any pending asteroid switch is already cancelled.
            var building = global::AstroLords.Player.BaseView2.ShownBaseAsteroidModel.GetBuildingView(buildingId);
            if (building == null)
                return;

            SetState(State.Building, building.transform);
        }

        private void SetState(State state, Transform _center)
        {
            _currState = state;
            Target = _center.transform;
            InertialCameraManager.Parameters targetParams;
            switch (state)
            {
                case State.StarbaseEquipment:
                    targetParams = _starbaseEquipmentView;
                    break;
                case State.Building:
                    targetParams = _buildingView;
                    break;
                default:
                    targetParams = _asteroidView;
                    break;
            }

            // The outgoing parameters are kept so UpdateSmoothTarget can blend the screen shift
            // during the glide.
            _prevParameters = InertialCamera.CurrParameters;
            InertialCamera.CurrParameters = targetParams;
        }

        private Transform Target
        {
            get
            {
                return _target;
            }
            set
            {
                // Assigning the same transform again doesn't restart the glide.
                if (_target == value)
                    return;

                _prevTarget = _target;
                _target = value;
                _smoothMoveProgress = 0.0f;
            }
        }

        private void LateUpdate()
        {
            UpdateSmoothTarget();
        }

        private void UpdateSmoothTarget()
        {
            if (_target == null)
                return;

            // A null previous target is replaced by the current one, so the glide collapses to
            // staying on the target.
            if (_prevTarget == null)
                _prevTarget = _target;

            // The screen shift is scaled by the camera's distance from the rotation center over a
            // reference distance of 6, so at distance 12 the configured shift is doubled.
            var distToRotCenter = Vector3.Distance(InertialCamera.RotationCenter.position, InertialCamera.CurrCamera.transform.position);

            float localDist = 6.0f;
            float aspectDif = 1.3333334f;

            Vector2 shiftByCameraPos;
            if (_smoothMoveProgress < 0.0f)
            {
                shiftByCameraPos = InertialCamera.CurrParameters.screenShift * distToRotCenter / localDist;
                InertialCamera.RotationCenter.position = _target.position;
            }
            else
            {
                InertialCamera.RotationCenter.position = Vector3.Lerp(_prevTarget.position, _target.position, _smoothMoveProgress);
                shiftByCameraPos = Vector2.Lerp(_prevParameters.screenShift, InertialCamera.CurrParameters.screenShift, _smoothMoveProgress) * distToRotCenter / localDist;
                _smoothMoveProgress += Time.deltaTime / MainCameraOnBase.SmoothMoveDuration;
                // Past 1 the progress becomes -1, so later frames take the snap branch and keep
                // the center on the target even if it moves.
                if (_smoothMoveProgress > 1.0f)
                    _smoothMoveProgress = -1.0f;
            }

            // The x shift is scaled by the aspect ratio over 4:3, so a 16:9 screen (aspect about
            // 1.78) gets about 1.33 times the configured x shift; the offset is applied in the
            // camera's local space.
            InertialCamera.CurrCamera.transform.localPosition = new Vector3(shiftByCameraPos.x * InertialCamera.CurrCamera.aspect / aspectDif, shiftByCameraPos.y, 0);
        }
    }
}
