/*
 * Animates a finger sprite along a drag gesture to show where to swipe. Show stores a callback for
 * the start position, the drag vector and a start offset; Update recomputes the path each frame so
 * it follows a moving start point, moves the finger along it over one second, fades it in and out,
 * and counts finished passes. The play flag and pass counter are static, so StopAnimation and
 * PlayerdLoops affect every finger at once.
 */
using System;
using UnityEngine;

namespace AstroLords.Tutorial
{
    public class TutorialFinger : MonoBehaviour 
	{
        public static event Action OnAnimationPlayed;

		public bool IsHidden = true;
		private float _elapsedTime = 0;
		private const float UnpressedDuration = 0.3f;
		private const float FingerAnimationTime = 1f;
		private float _animationTime = 0;
		private static bool _isAnimationCanPlay;
		private bool _loop;
		
		[SerializeField] private UISprite _fingerUnpressedSprite;
		[SerializeField] private UISprite _fingerPressedSprite;
		private const float _beyondStartEndPosAnimationLength = 40f;
		private float _beyondStartEndPosAnimationFraction;
		

		private Func<Vector2> _getStartPos;
	    private Vector2 _dragVector;
	    private Vector2 _dragStartShift;

	    private const float FingerZ = -3200;

		public void Show(Func<Vector2> getStartPos, Vector2 dragVector, Vector2 dragStartShift, bool loop)
        {
            Vector2 startPos, endPos;
		    _dragVector = dragVector;
		    _dragStartShift = dragStartShift;
            _getStartPos = getStartPos;
            CalcStartEndPositions(out startPos, out endPos);

            // A zero drag vector divides by a zero magnitude and yields NaN, so the finger is not
            // shown at all.
            if (float.IsNaN(startPos.x + startPos.y))
            {
                return;
            }

			gameObject.SetActive(true);
			IsHidden = false;

			_loop = loop;
			_elapsedTime = 0;
			PlayerdLoops = 0;
		    transform.localPosition = startPos;
		    transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, FingerZ);
            _animationTime = FingerAnimationTime;
			// This flag is static: showing any finger re-enables playback for all of them.
			_isAnimationCanPlay = true;
			_fingerPressedSprite.gameObject.SetActive(true);
			_fingerUnpressedSprite.gameObject.SetActive(false);
		}

        private void CalcStartEndPositions(out Vector2 startPos, out Vector2 endPos)
        {
            if (_getStartPos == null)
            {
                startPos = Vector2.zero;
                endPos = Vector2.zero;
                return;
            }

            startPos = _getStartPos() + _dragStartShift;

            float dragVectorMagnitude = _dragVector.magnitude;
            // Share of the path used for fading, e.g. a (100, 0) drag gives 40 / 180, about 0.22.
            _beyondStartEndPosAnimationFraction = _beyondStartEndPosAnimationLength / (dragVectorMagnitude + 2f * _beyondStartEndPosAnimationLength);

            // The start is pulled back 40 units against the drag direction; with start (0, 0) and
            // drag (100, 0) this gives (-40, 0), and the end works out to (100, 0), the unshifted
            // start plus the drag.
            startPos = -_dragVector / dragVectorMagnitude * _beyondStartEndPosAnimationLength + startPos;
            endPos = _dragVector / dragVectorMagnitude * _beyondStartEndPosAnimationLength + startPos + _dragVector;
        }

        /// <summary>
        /// Reset to 0 by Show and incremented after each completed pass.
        /// </summary>
        public static int PlayerdLoops { get; private set; }

        public void Hide()
		{
			IsHidden = true;
            StopAllCoroutines();
			gameObject.SetActive(false);
		}

		public static void StopAnimation()
		{
			_isAnimationCanPlay = false;
		}

		void Update()
		{
			if (_isAnimationCanPlay)
			{
				if (_elapsedTime <= _animationTime)
				{
					_elapsedTime += Time.deltaTime;

				    Vector2 startPos, endPos;
				    CalcStartEndPositions(out startPos, out endPos);

				    // Lerp clamps t to 1, and with a one-second animation time the elapsed seconds
				    // serve directly as the fraction of the path.
				    var position = Vector2.Lerp(startPos, endPos, _elapsedTime);

				    if (!float.IsNaN(position.x + position.y))
				    {
				        transform.localPosition = new Vector3(position.x, position.y, FingerZ);
				    }
					
					float fingerAlpha;
					// Alpha rises over the first fade share and falls over the last, clamped to
					// 0..1, e.g. with share 0.22 it is about 0.45 at 0.1 seconds and fully opaque
					// from about 0.22 to 0.78 seconds.
					if (_elapsedTime < _animationTime*0.5f)
					{
						fingerAlpha = _elapsedTime/_beyondStartEndPosAnimationFraction;
					}
					else
					{
						fingerAlpha = (_animationTime - _elapsedTime)/_beyondStartEndPosAnimationFraction;
					}

					_fingerPressedSprite.alpha = Mathf.Clamp01(fingerAlpha);

					// Reaching the animation time ends the pass: elapsed time restarts at 0, and
					// without looping playback stops.
					if (_elapsedTime >= _animationTime)
					{
						_elapsedTime = 0;
					    PlayerdLoops++;

						if (!_loop)
						{
							_isAnimationCanPlay = false;
						}
					}
				}
			}
		}
	}
}
