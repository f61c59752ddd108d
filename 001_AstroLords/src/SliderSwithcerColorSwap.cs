/*
 * Tints a sprite from a slider: values above 0.5 get the off color and all others the on color, so
 * exactly 0.5 counts as on.
 */
using UnityEngine;

public class SliderSwithcerColorSwap : MonoBehaviour {
    
    [SerializeField] private UISlider _slider;    
    [SerializeField] private UISprite _sprite;
    [SerializeField] private Color _onColor = Color.white;
    [SerializeField] private Color _offColor = Color.white;
    
    // Use this for initialization
    void Awake () {
        // The Awake subscription follows later changes, and OnEnable syncs the color each time the
        // object activates.
        _slider.onValueChange += SetColor;
    }

    void OnEnable() {
        SetColor(_slider.sliderValue);
    }
    
    void SetColor(float val) {
        _sprite.color = val > 0.5 ? _offColor : _onColor;
    }
    
}
