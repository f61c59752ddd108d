/*
 * A component that registers itself with TutorialHideableButtonsModel when enabled and unregisters
 * when destroyed. It hides or unhides its game object when the model asks.
 */
using UnityEngine;

namespace AstroLords.Tutorial
{
    public class TutorialHideableControl : MonoBehaviour
    {
        public string HideableName;

        private bool _hidden;

        private void OnEnable()
        {
            TutorialHideableButtonsModel.AddHideable(this);
        }

        private void OnDestroy()
        {
            TutorialHideableButtonsModel.RemoveHideable(this);
        }

        public void Hide()
        {
            _hidden = true;
            gameObject.SetActive(false);
        }

        public void Unhide(bool showEffect)
        {
            // attention!!! don't change order - first try to show the blinking effect, then unhide
            if (_hidden && showEffect)
            {
                // The effect plays only when the control was hidden and showEffect is set, so
                // unhiding a visible control is silent.
                ShowUnblockingEffect();
            }

            _hidden = false;
            gameObject.SetActive(true);
            // Table layouts under the object are repositioned one frame after activation. The null
            // checks return early when the object was destroyed before then.
            MonoBehaviourInstance.ExecuteAtNextFrame(() =>
                {
                    if(this == null || gameObject == null)
                    {
                        return;
                    }

                    foreach (var uiTable in gameObject.GetComponentsInChildren<UITable>())
                    {
                        uiTable.repositionNow = true;
                    }
                });
        }

        private void ShowUnblockingEffect()
        {
            TutorialView.Instance.ShowUnblockingEffect(transform);
        }
    }

}
