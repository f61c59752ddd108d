/*
 * Alert popup that displays a string. When the background and advisor icon are wired, the layout
 * adapts to the text's length; otherwise only the text is set. Clicking closes the popup.
 */
using UnityEngine;

public class StringAlertPopup : BaseDataTypeObserverBehaviour<string> {
    [SerializeField] protected UILabel _alertLabel;
    [SerializeField] private GameObject _background;
    [SerializeField] private GameObject _advisorsIcon;

    protected override void DataHasChanged(string key, string data) {
        _alertLabel.text = data;

        if (_background == null || _advisorsIcon == null) {
            return;
        }
        
        // Over 200 characters: the icon is hidden, the line cap is lifted, and a wider label is
        // centered with the background sized to its height plus 15. Otherwise: the icon is shown,
        // text is capped at nine lines, and a narrower label is shifted right over a fixed
        // background of height 160.
        if (_alertLabel.text.Length > 200) {
            _advisorsIcon.SetActive(false);
            _alertLabel.maxLineCount = 0;
            _alertLabel.lineWidth = 435;
            _alertLabel.transform.localPosition = Vector3.zero;
            // Label height in parent units is its relative size times its scale.
            float backgroundYScale = _alertLabel.relativeSize.y * _alertLabel.transform.localScale.y;
            _background.setYScale(backgroundYScale + 15);
        } else {
            _advisorsIcon.SetActive(true);                        
            _alertLabel.maxLineCount = 9;                        
            _alertLabel.lineWidth = 300;
            _alertLabel.transform.localPosition = new Vector3(60,0,0);
            _background.setYScale(160);
        }
    }

    public void OnClick() {
        PopUpController.Instance.closePopup();
    }
}
