/*
 * Shows or hides two buttons, and when only one is visible, moves it to the midpoint between both
 * buttons' home positions.
 */
using UnityEngine;

public class TwoButtonsOrOneInCenter : MonoBehaviour {
    
    [SerializeField] private Transform _button1;
    [SerializeField] private Transform _button2;    
    
    private bool _inited;
    private Vector3 _startPos1;
    private Vector3 _startPos2;
    
    public void SetVisible(bool button1Visible, bool button2Visible) {
        if (_button1 == null || _button2 == null) {
            return;
        }
        
        // Home positions are cached on the first call, so a later centered position is never saved
        // as a home.
        if (!_inited) {
            _inited = true;
            _startPos1 = _button1.localPosition;
            _startPos2 = _button2.localPosition;            
        }
        
        _button1.gameObject.SetActive(button1Visible);
        _button2.gameObject.SetActive(button2Visible);
        
        if (button1Visible == button2Visible) {          
            _button1.localPosition = _startPos1;
            _button2.localPosition = _startPos2;            
        } else {
            // Example: homes at x -100 and 100 give a center of x 0. When both buttons are shown,
            // or both hidden, they return to their homes.
            Vector3 centerPos = (_startPos1 + _startPos2) * 0.5f;
            
            if (button1Visible) {
                _button1.localPosition = centerPos;
            } else {
                _button2.localPosition = centerPos;
            }
        }
    }
}
