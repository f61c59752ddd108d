/*
 * Each time the object is enabled, it starts a small distance below its local origin and slides up
 * to the origin over a set time, then stays there.
 */
using Zalderex.GameServices;
using UnityEngine;

namespace AstroLords.UI.Oort
{
    public class AwakeHeight : BaseBehaviour
    {
        private float _time = 0f;

        private bool _height = true;
        [SerializeField] private float _speedUp = 0.01f;
        [SerializeField] private float _timeUp = 3f;

       

        public override void OnEnable()
        {
            base.OnEnable();
            transform.localPosition = Vector3.zero;
            _height = true; _time = 0;
        }

        protected override void LateUpdate()
        {
            base.LateUpdate();
            if (_height)
            {

                // _height stays true until _timeUp has passed, so the slide runs only once per
                // enable.
                _time += Time.fixedDeltaTime;
                if (_time > _timeUp)
                {
                    _height = false;
                    transform.localPosition = Vector3.zero;
                    return;
                }

                // With _speedUp 0.01 and _timeUp 3, at 1.5 seconds the local position is (0,
                // -0.005, 0).
                transform.localPosition = Vector3.Lerp(Vector3.down * _speedUp, Vector3.zero, _time / _timeUp);
            }
        }
    }
}
