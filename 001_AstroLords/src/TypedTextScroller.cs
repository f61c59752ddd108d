/*
 * Keeps the newest lines of a multi-line input in view. Once the label reaches _maxLineCount
 * lines, its pivot switches to bottom-left so that new lines grow upward, and it switches back to
 * top-left below that count. Start records the label's local position, which OnSubmit restores
 * together with the top-left pivot.
 */
using UnityEngine;

public class TypedTextScroller : MonoBehaviour {

    [SerializeField]
    private UIInput _textSize;

    [SerializeField]
    private int _maxLineCount = 9;

    private Vector3 _startLabelPosition = Vector3.zero;

    void Start()
    {
        _startLabelPosition = this._textSize.label.transform.localPosition;
    }

    public void OnInputChanged()
    {        
        // relativeSize.y is used as the label's line count.
        if (this._textSize.label.relativeSize.y >= this._maxLineCount)
        {
            if (this._textSize.label.pivot != UIWidget.Pivot.BottomLeft)
                this._textSize.label.pivot = UIWidget.Pivot.BottomLeft;
        }
        else if (this._textSize.label.relativeSize.y < this._maxLineCount)
        {
            if (this._textSize.label.pivot != UIWidget.Pivot.TopLeft)
                this._textSize.label.pivot = UIWidget.Pivot.TopLeft;
        }
    }

    public void InputSelected()
    {
        if (this._textSize.label.pivot == UIWidget.Pivot.BottomLeft)
            return;
        if (this._textSize.label.relativeSize.y >= this._maxLineCount)
        {
            // With 12 lines and a limit of 9, the label moves up by three line heights before the
            // pivot switch.
            this._textSize.label.transform.localPosition += new Vector3(0, this.GetLabelHeight(this._textSize.label.relativeSize.y) - this.GetLabelHeight(this._maxLineCount), 0);
        }
        this.OnInputChanged();
    }

    public void OnSubmit()
    {
        if (this._textSize.label.pivot != UIWidget.Pivot.TopLeft)
        {
            this._textSize.label.pivot = UIWidget.Pivot.TopLeft;
        }

        // A zero start position is treated as not recorded and is not restored.
        if (_startLabelPosition != Vector3.zero)
            this._textSize.label.transform.localPosition = _startLabelPosition;
    }

    float GetLabelHeight(float relativeSize)
    {
        var font = this._textSize.label.font;
        // The height of n lines is n times the character size plus n times the vertical spacing.
        float height = relativeSize * font.bmFont.charSize + relativeSize * font.verticalSpacing;
        return height;
    }
}
