/*
 * Places a tutorial arrow beside a target control, or above a 3D object, and shows a rectangular
 * or round highlight and an optional caption around the target. Show records the target, an arrow
 * offset derived from the settings and a callback for the highlight size, then UpdateParams
 * positions and rotates the arrow and highlight. While the object is active, Update repeats this
 * every frame, re-reading the control's screen position and, unless position updating was
 * requested, the highlight size. Show3D switches to following a world transform converted into UI
 * coordinates, and Hide deactivates the arrow, both highlights and the caption.
 */
using System;
using UnityEngine;

namespace AstroLords.Tutorial
{
    [ExecuteInEditMode]
    public class Tutorial2DArrow : MonoBehaviour
    {
        [Beebyte.Obfuscator.Skip]
        public enum ArrowDirection
        {
            Top,
            Bottom,
            Left,
            Right,
            None
        }

        public bool IsHidden = true;
        public TweenPosition TweenPosition;

        public const int DefaultTweenSize = 50;
        private const float HighlightSizeAnimationDuration = 1f;
        private const float ArrowTweenDelay = 1f;
        private const float AlwaysVisibleZ = -4001;

        private bool _is3DArrow;

        private TutorialControl _targetControl;
        private int _tweenSize = DefaultTweenSize;
        private Vector2 _arrowTargetShift;

        private Vector3 _targetScreenPos;
        private ArrowDirection _direction;

        [SerializeField] private UISprite _highlight;
        [SerializeField] private UISprite _highlightCircle;
        private bool _highlightSizeAnimation;
        private Vector3 _highlightShift;
        private bool _highlightIsCircle;
        private float _highlightSizeAnimationRemainingTime;
        private Vector2 _highlightSize;
        /// <summary>
        /// Invoked by Show and, in the default Update branch, every frame to pick up a changed
        /// highlight size.
        /// </summary>
        private Func<Vector2> _getHighlightSize;

        [SerializeField] private UILabel _arrowText;
        [SerializeField] private GameObject _arrowTextParent;

        private bool _isArrowPositionUpdating;

        /// <summary>
        /// When set, Update follows this transform through Update3DPosition instead of the target
        /// control; Show clears it and Show3D sets it.
        /// </summary>
        private Transform _arrowTarget3d;

        public void Show(TutorialControl targetControl, HighlightSettings highlightSettings, float arrowOffset, Func<Vector2> getHighlightSize, Vector2 highlightShift, bool highlightIsCircle, bool arrowPositionUpdating)
        {
            // Clearing the 3D target first lets a Show after Show3D return the arrow to following
            // a control.
            _arrowTarget3d = null;
            _isArrowPositionUpdating = arrowPositionUpdating;

            // Hide returns at once when the arrow is already hidden, so a None direction on a
            // hidden arrow changes nothing.
            if (highlightSettings.ArrowDirection == ArrowDirection.None)
            {
                Hide();
                return;
            }

            const int textBoxOffset = 70;
            // The fixed 70 is added to every offset, e.g. an offset of 30 with Bottom places the
            // arrow 100 units below the target's screen position.
            arrowOffset += textBoxOffset;

            _targetControl = targetControl;
            _highlightShift = highlightShift;
            _arrowTargetShift = Vector3.zero;
            _getHighlightSize = getHighlightSize;
            _highlightSize = _getHighlightSize();
            _highlightIsCircle = highlightIsCircle;

            // Only one axis moves: Top and Right add the offset, Bottom and Left subtract it; the
            // shift was zeroed above so earlier Show calls do not accumulate.
            switch (highlightSettings.ArrowDirection)
            {
                case ArrowDirection.Bottom:
                    _arrowTargetShift.y -= arrowOffset;
                    break;
                case ArrowDirection.Top:
                    _arrowTargetShift.y += arrowOffset;
                    break;
                case ArrowDirection.Left:
                    _arrowTargetShift.x -= arrowOffset;
                    break;
                case ArrowDirection.Right:
                    _arrowTargetShift.x += arrowOffset;
                    break;
            }

            _direction = highlightSettings.ArrowDirection;
            _tweenSize = highlightSettings.ArrowTweenSize;

            _highlightSizeAnimation = highlightSettings.HighlightAnimationEnabled;
            if (_highlightSizeAnimation)
            {
                _highlightSizeAnimationRemainingTime = HighlightSizeAnimationDuration;
            }

            IsHidden = false;

            // UpdateParams must run before UpdateHighlightText, since the caption is placed
            // relative to _targetScreenPos, which UpdateParams refreshes.
            UpdateParams();
            UpdateHighlightText(highlightSettings);
        }

        private void UpdateHighlightText(HighlightSettings highlightSettings)
        {
            if (_arrowTextParent == null)
            {
                return;
            }

            // A null or empty caption hides the caption object instead of showing an empty label.
            if (string.IsNullOrEmpty(highlightSettings.HighlightText))
            {
                _arrowTextParent.gameObject.SetActive(false);
                return;
            }

            _arrowTextParent.gameObject.SetActive(true);
            _arrowTextParent.transform.localPosition = _targetScreenPos + (Vector3)highlightSettings.HighlightTextShift;
            // HighlightText is treated as a localization key, not as display text.
            _arrowText.text = AstroLordsLocalization.getValue(highlightSettings.HighlightText);
        }

        private void UpdateHighlightParams(Vector3 targetScreenPos)
        {
            float sizeModifier = 1f;
            if (_highlightSizeAnimation)
            {
                // k runs from 0 to 1 as the remaining time goes from the full duration to 0, so
                // the size factor falls from 20 to 1, e.g. with 0.5 seconds left k is 0.5 and the
                // factor is 10.5.
                float k = Mathf.Clamp01(1 - _highlightSizeAnimationRemainingTime / HighlightSizeAnimationDuration);
                sizeModifier = Mathf.Lerp(20f, 1, k);
            }

            // Only width and height are multiplied; the Z scale stays 1.
            var actualHighlightSize = new Vector3(_highlightSize.x * sizeModifier, _highlightSize.y * sizeModifier, 1);

            // Exactly one of the two sprites is left active, chosen by _highlightIsCircle; an
            // unassigned sprite is skipped.
            if (!_highlightIsCircle)
            {
                if (_highlight != null)
                {
                    _highlight.transform.localPosition = new Vector3(targetScreenPos.x, targetScreenPos.y, AlwaysVisibleZ);
                    _highlight.transform.localScale = actualHighlightSize;
                    _highlight.gameObject.SetActive(true);
                }

                if (_highlightCircle != null)
                {
                    _highlightCircle.gameObject.SetActive(false);
                }
            }
            else
            {
                if (_highlightCircle != null)
                {
                    _highlightCircle.transform.localPosition = new Vector3(targetScreenPos.x, targetScreenPos.y, AlwaysVisibleZ);
                    _highlightCircle.transform.localScale = actualHighlightSize;
                    _highlightCircle.gameObject.SetActive(true);
                }

                if (_highlight != null)
                {
                    _highlight.gameObject.SetActive(false);
                }
            }
        }

        private void UpdateHighlightSizeIfChanged()
        {
            Vector2 size = _getHighlightSize();
            // Changes with a squared length under 1 are ignored, so a size going from (100, 100)
            // to (100.5, 100.5), squared change 0.5, does not trigger a relayout.
            if ((size - _highlightSize).sqrMagnitude < 1f)
            {
                return;
            }

            _highlightSize = size;

            UpdateHighlightParams(_targetScreenPos + _highlightShift);
        }

        private void UpdateHighlightAnimation()
        {
            if (!_highlightSizeAnimation)
            {
                return;
            }

            _highlightSizeAnimationRemainingTime -= Time.deltaTime;

            // UpdateParams runs again here so the new size factor is applied on this frame.
            UpdateParams();

            // The frame on which the remaining time first drops below zero is still drawn, at
            // factor 1 because k is clamped; only then is the animation switched off.
            if (_highlightSizeAnimationRemainingTime < 0)
            {
                _highlightSizeAnimation = false;
            }
        }

        private Vector3 GetTargetScreenPosWithShifts()
        {
            // The arrow uses the target position plus the direction offset; the highlight shift is
            // applied only to the highlight, not here.
            return new Vector3(_targetScreenPos.x + _arrowTargetShift.x, _targetScreenPos.y + _arrowTargetShift.y, AlwaysVisibleZ);
        }

        private void UpdateParams()
        {
            // _targetControl has to have been set by Show; re-reading it on each call is what
            // keeps the arrow attached to a moving control.
            _targetScreenPos = _targetControl.GetScreenPos();
            Vector3 screenPos = GetTargetScreenPosWithShifts();

            transform.localPosition = screenPos;

            // Each call rebuilds the bob tween: one second from zero to minus the tween size on Y,
            // the same values for every direction.
            TweenPosition.delay = 0f;
            TweenPosition.duration = ArrowTweenDelay;
            TweenPosition.from = Vector3.zero;

            // Only the rotation differs by direction: Bottom 0, Top 180, Left -90 and Right 90
            // degrees around Z; None leaves the previous rotation and tween target.
            switch (_direction)
            {
                case ArrowDirection.Top:
                    TweenPosition.to = new Vector3(0, -_tweenSize, 0);
                    transform.eulerAngles = new Vector3(0, 0, 180);
                    break;
                case ArrowDirection.Bottom:
                    TweenPosition.to = new Vector3(0, -_tweenSize, 0);
                    transform.eulerAngles = new Vector3(0, 0, 0);
                    break;
                case ArrowDirection.Left:

                    TweenPosition.to = new Vector3(0, -_tweenSize, 0);
                    transform.eulerAngles = new Vector3(0, 0, -90);
                    break;
                case ArrowDirection.Right:

                    TweenPosition.to = new Vector3(0, -_tweenSize, 0);
                    transform.eulerAngles = new Vector3(0, 0, 90);
                    break;
            }


            gameObject.SetActive(true);

            UpdateHighlightParams(_targetScreenPos + _highlightShift);
        }

        public void Hide()
        {
            if (IsHidden)
                return;

            IsHidden = true;
            // Deactivating the object also stops Update, so nothing repositions the arrow until
            // Show or Show3D reactivates it.
            gameObject.SetActive(false);

            if (_highlight != null)
            {
                _highlight.gameObject.SetActive(false);
            }

            if (_highlightCircle != null)
            {
                _highlightCircle.gameObject.SetActive(false);
            }

            if (_arrowTextParent != null)
            {
                _arrowTextParent.gameObject.SetActive(false);
            }

            _highlightSizeAnimation = false;
        }

        private void Update()
        {
            // The 3D target takes priority; otherwise the arrow tracks the control, and the
            // highlight size is re-read only when position updating was not requested in Show.
            if (_arrowTarget3d != null)
            {
                Update3DPosition();
            }
            else if (_isArrowPositionUpdating)
            {
                UpdateParams();
            }
            else
            {
                UpdateParams();
                UpdateHighlightSizeIfChanged();
            }

            UpdateHighlightAnimation();
        }

        public void Show3D(Transform target, ArrowDirection direction)
        {
            _arrowTarget3d = target;
            _direction = direction;
            _isArrowPositionUpdating = true;

            IsHidden = false;

            // Only the arrow is shown in 3D mode; both highlight sprites are turned off.
            gameObject.SetActive(true);
            if (_highlight != null)
            {
                _highlight.gameObject.SetActive(false);
            }

            if (_highlightCircle != null)
            {
                _highlightCircle.gameObject.SetActive(false);
            }
        }

        private void Update3DPosition()
        {
            // Converts the world position into the UI root's local space: screen pixels are
            // shifted so the screen centre is the origin, then scaled to the UI root's clamped
            // virtual resolution.
            Vector3 target = _arrowTarget3d.position;

            var cam = Camera.main;
            // With no main camera, or below with no current UI camera, the arrow keeps its last
            // position for this frame.
            if (cam == null)
                return;
            var screenPoint = cam.WorldToScreenPoint(target);
            screenPoint.x -= Screen.width / 2f;
            screenPoint.y -= Screen.height / 2f;
            var me = UICamera.currentCamera;
            if (me == null || me.transform == null)
            {
                return;
            }

            var uiRoot = me.transform.root.GetComponent<UIRoot>();
            // Height is clamped to the UI root's limits and width follows the camera's aspect
            // ratio, e.g. a 1920 by 1080 camera with limits 320 to 768 gives 768 by about 1365, so
            // an x of 200 pixels from centre becomes about 142 units.
            float adjustedHeight = Mathf.Clamp(UICamera.currentCamera.pixelHeight, uiRoot.minimumHeight, uiRoot.maximumHeight);
            var adjustedWidth = UICamera.currentCamera.pixelWidth * adjustedHeight / UICamera.currentCamera.pixelHeight;

            screenPoint.x *= adjustedWidth / Screen.width;
            screenPoint.y *= adjustedHeight / Screen.height;

            // The arrow sits 100 units above the object's projected point and is rotated 180
            // degrees, the same angle UpdateParams uses for Top.
            Vector2 offset = new Vector2(0, 100);
            screenPoint.x += offset.x;
            screenPoint.y += offset.y;
            transform.localPosition = screenPoint;
            transform.eulerAngles = new Vector3(0, 0, 180);

        }
    }
}
