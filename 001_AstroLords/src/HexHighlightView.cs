/*
 * Shows one of three highlight objects for a hex and animates its appearance. SetState turns on
 * the object matching the new state and plays the appear clip forward when leaving Hidden, or
 * backward when entering it. Update deactivates the view once that backward clip has finished.
 */
using UnityEngine;

public class HexHighlightView : MonoBehaviour {

    [SerializeField] private GameObject _canBuild;
    [SerializeField] private GameObject _available;
    [SerializeField] private GameObject _error;

    Hexagon.HighlightState _state;
    
    private string AppearAnimName = "HighlightAppear";

    public void Init(Vector3 forward) {

        transform.localPosition = Vector3.zero;
        // Faces the parent's forward direction, with the given vector as up, so every highlight is
        // oriented the same way.
        transform.LookAt(transform.position + transform.parent.forward, forward);

        SetState(Hexagon.HighlightState.Hidden);
        _canBuild.SetActive(false);
        _available.SetActive(false);
        _error.SetActive(false);
    }

    public void SetState(Hexagon.HighlightState state) {
        // Returning early keeps a repeated state from restarting the appear clip.
        if (_state == state) {
            return;
        }

        var oldState = _state;

        // Hidden leaves the object active so the reverse clip can play; Update turns it off
        // afterwards.
        if (state != Hexagon.HighlightState.Hidden) {
            gameObject.SetActive(true);
        }
        _state = state;
        switch (state) {
            case Hexagon.HighlightState.Available:
                _canBuild.SetActive(false);
                _available.SetActive(true);
                _error.SetActive(false);
                break;

            case Hexagon.HighlightState.Ok:
                _canBuild.SetActive(true);
                _available.SetActive(false);
                _error.SetActive(false);
                break;

            case Hexagon.HighlightState.Error:
                _canBuild.SetActive(false);
                _available.SetActive(false);
                _error.SetActive(true);
                break;

            case Hexagon.HighlightState.Hidden:
                break;
        }

        if (oldState == Hexagon.HighlightState.Hidden && state != Hexagon.HighlightState.Hidden)
        {
            animation[AppearAnimName].speed = 1;
            animation[AppearAnimName].normalizedTime = 0;
            animation.Play(AppearAnimName);
        }
        if (oldState != Hexagon.HighlightState.Hidden && state == Hexagon.HighlightState.Hidden)
        {
            // Playing the clip from its end at speed -1 reverses the appear animation to fade out.
            animation[AppearAnimName].speed = -1;
            animation[AppearAnimName].normalizedTime = 1;
            animation.Play(AppearAnimName);
        }
    }

    void Update()
    {
        // Deactivates only after the reverse clip stops, so hiding is not cut short.
        if (gameObject.activeSelf && _state == Hexagon.HighlightState.Hidden && !animation.IsPlaying(AppearAnimName))
        {
            gameObject.SetActive(false);
        }
    }
}
