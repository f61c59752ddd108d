/// <summary>
/// Shows the active or inactive sprite and toggles the linked panel when present.
/// </summary>
public class ExtendedUITab : UITab {

    public override void SetActive(bool active) {
        _sprite.spriteName = active ? _activeSprite : _inActiveSprite;

        if (_panel != null)
        {
            _panel.SetActive(active);
        }
    }
}
