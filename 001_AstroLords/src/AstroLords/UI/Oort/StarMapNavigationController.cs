/*
 * Watches mouse clicks and single touches each frame to tell taps from long presses. A press
 * records its start tick and position. A release within 20 units of that start counts as a tap if
 * fewer than 500 ticks have passed, and as a long tap otherwise. A long tap in the Oort camera
 * state looks up the Oort location under the pointer and passes its sphere position to the
 * highlight manager. LateUpdate recomputes the Oort distance state every frame.
 */
using AstroLords.Base;
using AstroLords.Domain.OortCloud;
using AstroLords.OortCloud;
using Assets.Scripts.AstroLords.Config;
using UnityEngine;

namespace AstroLords.UI.Oort
{
    public class StarMapNavigationController : BaseInternalController<OortController>
    {
        /// <summary>
        /// Example: a press started at tick 1000 is short until ClientTick reaches 1500.
        /// </summary>
        public const long LongTouchDelay = 500L;
        private int _prevTouchCount = 0;
        private Vector2 _prevTouchPos;
        /// <summary>
        /// Static, so TouchIsShort and IsTap can be read without an instance; they are shared by
        /// all instances.
        /// </summary>
        private static long _touchStartTick = 0;
        private static Vector2 _touchStartPos;
        [SerializeField]
        private float _clipPlane = 0.3f;
        
        private StarMapResource selectedResource
        {
	        get
	        {
                    return controller.starMapController.selectedResource;
	        }
        }
        
        public void registerNotifications()
        {
        }
        
        public void unRegisterNotifications()
        {
        }
        
        public void calculateOortDistanceState(bool isFireNotifications)
        {
	        // Does nothing unless the Oort UI strategy is active and a current base exists.
	        if (!(AppGlobalVariables.getUIStrategy is OortUIStrategy) || controller.model.currentBase == null)
	        {
		        return;
	        }
	        OortUIStrategy oortUIStrategy = AppGlobalVariables.getTypizedUIStrategy<OortUIStrategy>();
	        OortDistanceState oldDistanceState = oortUIStrategy.oortDistanceState;
	        // The state is always set to ShowOort.
	        oortUIStrategy.oortDistanceState = OortDistanceState.ShowOort;
	        // Example: with a handler attached and an old state of ShowOort, nothing fires when
	        // isFireNotifications is false, and (ShowOort, ShowOort) fires when it is true. Any
	        // other old state fires a change.
	        if (OortUIStrategy.OnOortDistanceStateChanged == null
	            || (!isFireNotifications && oldDistanceState == oortUIStrategy.oortDistanceState))
	        {
		        return;
	        }
	        OortUIStrategy.OnOortDistanceStateChanged(oldDistanceState, oortUIStrategy.oortDistanceState);
        }

        public static bool TouchIsShort
        {
	        get
	        {
		        return AppGlobalVariables.ClientTick < (_touchStartTick + LongTouchDelay);
	        }
        }
        
        public static bool IsTap
        {
	        get
	        {
		        // Compares the start position with the current mouse position.
		        return TouchIsShort && PositionsAreClose(_touchStartPos,AstroInput.mousePosition);
	        }
        }
        
        
        private static bool PositionsAreClose(Vector2 touchStartPos, Vector2 touchEndPos)
        {
	        // The distance must be strictly below 20.
	        return Vector2.Distance(touchStartPos, touchEndPos) < 20f;
        }

        private void Update()
        {
            // Mouse path: on button release, the current position is compared with the press
            // start.
            if (AstroInput.GetMouseButtonUp(0) && PositionsAreClose(_touchStartPos,AstroInput.mousePosition))
            {
	            if (TouchIsShort)
	            {
		            onTap(AstroInput.mousePosition, 1);
	            }
	            else
	            {
		            onLongTap(AstroInput.mousePosition);
	            }
            }
            // Touch path: a release shows as the count dropping from 1 to 0. The last recorded
            // touch position is used because no touch remains to read.
            if (AstroInput.touchCount == 0 && _prevTouchCount == 1 && PositionsAreClose(_touchStartPos,_prevTouchPos))
            {
	            if (AppGlobalVariables.ClientTick < (_touchStartTick + LongTouchDelay))
	            {
		            onTap(_prevTouchPos, 1);
	            }
	            else
	            {
		            onLongTap(_prevTouchPos);
	            }
            }
            // A new press is either a mouse button down or the touch count rising from 0 to 1.
            if(AstroInput.GetMouseButtonDown(0) || (AstroInput.touchCount == 1 && _prevTouchCount == 0))
            {
	            _touchStartTick = AppGlobalVariables.ClientTick;
	            _touchStartPos = AstroInput.GetMouseButtonDown(0) ? (Vector2)AstroInput.mousePosition : AstroInput.GetTouch(0).position;
            }
            // Updated last, so the next frame compares against this frame's touch count.
            _prevTouchCount = AstroInput.touchCount;
            if(AstroInput.touchCount > 0)
            {
	            _prevTouchPos = AstroInput.GetTouch(0).position;
            }
        }
        
        private void onTap(Vector3 mousePosition, int count)
        {
        }
        
        protected override void LateUpdate()
        {
            base.LateUpdate();
            // Passing false fires the distance-state event only when the state actually changes.
            calculateOortDistanceState(false);
        }
	
        private void onLongTap(Vector2 fingerPos)
        {
	        // Long taps are ignored outside the Oort camera state or while isOwnNube is set.
	        if (OortView2.Instance.CameraState != OortCameraController.DistanceState.Oort || OortModel.Instance.isOwnNube)
	        {
		        return;
	        }
	        IReadonlyOortLocationModel oortLocationModel = OortView2.Instance.GetOortLocationByScreenCoo(AstroInput.mousePosition, 15f);
	        if(oortLocationModel == null)
	        {
		        return;
	        }
            OortHighlightManager.Instance.OnHighlightTap(
	        GeometryUtils.getSphereLocation(oortLocationModel));
        }
    }
}
