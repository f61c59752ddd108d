/*
 * Reports text changes of the UIInput on the same object to TutorialControlsModel.OnInputSubmit,
 * both through the OnInputChanged callback while visible and by polling in Update.
 */
using UnityEngine;

namespace AstroLords.Tutorial
{
    public class TutorialInputControl : TutorialControl
    {
        private UIInput _input;
        private string _prevText;

        protected override void Awake()
        {
            base.Awake();
            _input = GetComponent<UIInput>();

            if (_input == null)
            {
                // Awake fails without a UIInput, since Value and Update read it unconditionally.
                throw new UnityException("No UIInput for tutorial input control");
            }

            _prevText = _input.text;
        }

        void OnInputChanged()
        {
            if (!IsVisible)
            {
                return;
            }

            TutorialControlsModel.Instance.OnInputSubmit(this);
        }

        public string Value { get { return _input.text; } }

        /// <summary>
        /// Compares against the last seen text each frame, so each change is reported by polling
        /// regardless of IsVisible.
        /// </summary>
        void Update()
        {
            if (_input.text == _prevText)
            {
                return;
            }

            _prevText = _input.text;
            TutorialControlsModel.Instance.OnInputSubmit(this);
        }
    }
}
