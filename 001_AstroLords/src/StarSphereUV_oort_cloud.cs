using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Drives the grid lines of a star-sphere shader. It sets _coef from the camera distance and
/// animates _LineThickness in the direction given to showGridWithAnimation, with +1 fading the
/// lines in. Visible labels take the same value as their alpha. Fading down to zero deactivates the
/// object.
/// </summary>
public class StarSphereUV_oort_cloud : MonoBehaviour {
    private const float speed = 0.1f;
    private const string shaderName = "Rentatro/StarSphereWithGrid(mobile2)";
    public GameObject Cam;
    IEnumerable<UILabel> _labelsIterator;
    [SerializeField]
    private float _lineThickness;
    int _direction = -1;
    void Update() {
        if (null == Cam) {
            return;
        }
        float distance = Vector3.Distance(transform.position, Cam.transform.position);
        // Materials with any other shader are left untouched.
        if (!renderer.material.shader.name.Equals(shaderName)) return;
        float k = 0;
        if (distance <= 25) {
            // _coef is 0.02 within 22 units, 0.01 within 25, and 0 beyond that.
            k = distance <= 22 ? 0.02f : 0.01f;
        }
        renderer.material.SetFloat("_coef", k);
        // The thickness only animates while it lies within 0 to 1, so the fade stops once it
        // passes either end. The step is fixedDeltaTime * 0.1 per Update, independent of frame
        // time.
        if (_lineThickness == Mathf.Clamp01(_lineThickness)) {
            _lineThickness += Time.fixedDeltaTime * speed * _direction;
            if (_lineThickness <= 0) {
                gameObject.SetActive(false);
            }
            renderer.material.SetFloat("_LineThickness", Mathf.Clamp01(_lineThickness));
        }
        if (_labelsIterator == null) return;
        foreach (UILabel label in _labelsIterator) {
            if (!label.gameObject.activeInHierarchy) continue;
            label.alpha = Mathf.Clamp01(_lineThickness);
        }
    }
    public void showGridWithAnimation(int direction, IEnumerable<UILabel> labelsIterator) {
        gameObject.SetActive(true);
        _labelsIterator = labelsIterator;
        // Clamping here brings a finished fade back into 0 to 1 so Update animates it again.
        _lineThickness = Mathf.Clamp01(_lineThickness);
        _direction = direction;
    }
}
