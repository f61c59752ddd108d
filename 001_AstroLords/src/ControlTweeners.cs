/*
 * Inspector-wired batch controls: plays a list of button tweens in one direction, or flips a list
 * of toggles.
 */
using System.Collections.Generic;
using UnityEngine;

public class ControlTweeners : MonoBehaviour
{
    [SerializeField] private List<UIButtonTween> _tweeners;
    [SerializeField] private List<UIToggle> _toggles;

    public void PlayTweens(bool forward)
    {
        foreach (UIButtonTween tweener in _tweeners)
        {
            tweener.Play(forward);
        }
    }

    public void ToggleToggles()
    {
        // The flip runs on a later frame through MonoBehaviourInstance; if that singleton is
        // missing, nothing is flipped.
        MonoBehaviourInstance.ExecuteAtNextFrame(() =>
        {
            foreach (var toggle in _toggles)
            {
                toggle.isChecked = !toggle.isChecked;
            }
        });
    }
}
