using UnityEngine;

public class ResolutionControler : MonoBehaviour {
    /* #region Private fields */

    //Процент изменения ширины
    private float _scaleXPercent;

    //Процент изменения высоты
    private float _scaleYPercent;

    //Общий процент изменения размера
    private float _scalePercent;

    //Предыдущая ширина экрана
    private int _prevScreenWidth;

    //Предыдущая высота экрана
    private int _prevScreenHeight;

    /*#endregion*/


	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
        // Work is done only when the screen size changes; the first frame always runs because the
        // stored sizes start at zero.
        if (_prevScreenWidth == Screen.width && _prevScreenHeight == Screen.height) {
            return;
        }

        // 1200x800 is the reference size; for 900x800 this gives 75 and 100.
        _scaleXPercent = Screen.width / 1200f * 100f;
        _scaleYPercent = Screen.height / 800f * 100f;
        // The smaller ratio keeps the whole layout on screen; at 900x800 the scale is 0.75.
        _scalePercent = Mathf.Min(_scaleXPercent, _scaleYPercent);
        if (Screen.width < 1200) {
            gameObject.transform.localScale = new Vector3(_scalePercent / 100, _scalePercent / 100, _scalePercent / 100);

        }
        if (Screen.height < 800) {
            gameObject.transform.localScale = new Vector3(_scalePercent / 100, _scalePercent / 100, _scalePercent / 100);
            ;

        }

        // Scale resets only when both sides strictly exceed the reference, so exactly 1200 or 800
        // keeps the previous scale.
        if (Screen.height > 800 && Screen.width > 1200) {

            gameObject.transform.localScale = new Vector3(1f, 1f, 1f);

        }

        _prevScreenWidth = Screen.width;
        _prevScreenHeight = Screen.height;
    }

}
