/*
 * Editor helper: when _trigger is ticked, multiplies the local scale of every child UIWidget,
 * inactive ones included, by _deltaScale once, then clears the flag.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ScaleUIWidjets : MonoBehaviour
{
    [SerializeField]
    private float _deltaScale;
    [SerializeField]
    private bool _trigger;

    void Update()
    {
        if (_trigger)
        {
            _trigger = false;
            var widgets = GetComponentsInChildren<UIWidget>(true);
            foreach (var uiWidget in widgets)
            {
                uiWidget.transform.localScale *= _deltaScale;
            }
        }
    }
}
