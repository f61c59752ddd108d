/*
 * Shows or hides an optional blink object, skipping the call when none is assigned.
 */
using UnityEngine;

public class HexCrystalView : MonoBehaviour {
    
    [SerializeField] GameObject _hexBlinks;
    
    public void SetBlinksEnabled(bool enabled) {
        if (_hexBlinks != null) {
            _hexBlinks.SetActive(enabled);
        }
    }
}
