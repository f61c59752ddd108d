/*
 * Drives arrow buttons for a horizontal scroll bar. Each frame the buttons copy the bar's alpha,
 * so they fade in and out with it, and each click shifts the bar's scroll value by a step sized
 * from the dragged panel's content width.
 */
using UnityEngine;

public class ArrowButtonOnHorisontalScrollBarBehavior : BaseBehaviour
{
    [SerializeField] private UIScrollBar _scrollBar;

    [SerializeField] private UIDraggablePanel _dragPanel;

    public override void Init()
    {
        base.Init();     
    }

    protected override void LateUpdate()
    {
        if (_scrollBar != null)
            NGUIUtils.setAlpha(gameObject, _scrollBar.alpha);
        base.LateUpdate();
    }


    public void OnRightClick()
    {
        // Clicks are ignored while the bar's background object is inactive.
        if (_scrollBar != null && _scrollBar.background.gameObject.activeSelf)
        {
            _scrollBar.scrollValue += scrollValue;
        }
    }

    public void OnLeftClick()
    {
        if (_scrollBar != null && _scrollBar.background.gameObject.activeSelf)
        {
            _scrollBar.scrollValue -= scrollValue;
        }
    }

    void OnRightButtonPress()
    {
        if (_scrollBar != null && _scrollBar.background.gameObject.activeSelf)
        {
            _scrollBar.scrollValue += scrollValue;
        }
    }

    /// <summary>
    /// The step is one thousandth of the panel's content width, so bounds 2000 units wide give a
    /// step of 2; _dragPanel must be assigned for clicks to work.
    /// </summary>
    private float scrollValue
    {
        get
        {
            return _dragPanel.bounds.size.x * 0.001f;
        }
    }
}
