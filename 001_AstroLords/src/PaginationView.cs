/*
 * Keeps one current page in sync across a slider, a page input, labels and prev/next buttons.
 * OnPageChanged is raised only for user-driven changes. SetItemsCount or SetPagesCount sets the
 * page count, and every navigation path goes through SetPage, which clamps the page, rewrites each
 * widget and then raises the event. _programmaticalChangeEnabled marks the moments when the code
 * itself writes the slider or the input, so the widget callbacks those writes cause are ignored.
 * StartInd and EndInd turn the current page into an item index range using _pageSize.
 */
using UnityEngine;
using System;

public class PaginationView : MonoBehaviour
{
    private int _currPage = 0;
    [SerializeField]
    private UISlider _slider = null;
    [SerializeField]
    private UISprite _sliderScalableThumb = null;
    [SerializeField]
    private UIInput _currPageInput = null;
    [SerializeField]
    private GameObject _prevPageButton = null;
    [SerializeField]
    private GameObject _nextPageButton = null;
    [SerializeField]
    private bool _hideOrDisableButtons = false;
    [SerializeField]
    private UILabel _pagesCountText = null;
    [SerializeField]
    private UILabel _currPageText = null;
    [SerializeField]
    private float _minThumbSize = 10;

    private float _thumbSize = 0;

    /// <summary>
    /// True only while code writes widget values; OnSliderChanged and OnPageInputChanged return
    /// early while it is set.
    /// </summary>
    private bool _programmaticalChangeEnabled = false;

    public event Action<int> OnPageChanged;

    public int CurrPage
    {
        get { return _currPage; }
    }

    /// <summary>
    /// -1 means not configured; it also makes the next SetPagesCount call run even with unchanged
    /// arguments.
    /// </summary>
    private int _pagesCount = -1;

    /// <summary>
    /// The first slider callback is always ignored, and only once.
    /// </summary>
    private bool _firstSlliderChanged = true;

    public void SetPagesCount(int pagesCount, int currPage)
    {
        if (_pagesCount == pagesCount &&
            currPage == _currPage)
        {
            return;
        }
        // Holds at least one page, so 0 items still gives page 1 of 1.
        _pagesCount = Mathf.Max(1, pagesCount);
        if (_pagesCountText != null)
        {
            _pagesCountText.text = _pagesCount.ToString();
        }
        if (_slider != null)
        {
            _slider.enabled = _pagesCount > 1;
            _slider.numberOfSteps = Mathf.Max(0, _pagesCount);
            // Collider and thumb layout run 0.3 s later. If the slider is inactive by then,
            // _pagesCount goes back to -1 so a later call with the same values is not skipped.
            MonoBehaviourInstance.ExecuteAfterDelay(0.3f, delegate
            {
                if (!_slider.gameObject.activeInHierarchy)
                {
                    _pagesCount = -1;
                    return;
                }
                NGUITools.AddWidgetCollider(_slider.gameObject); // now need to update box colider
                BoxCollider col = _slider.GetComponent<BoxCollider>();
                if (_sliderScalableThumb != null)
                {
                    // Thumb width is the collider width split by pages: 400 wide with 5 pages
                    // gives 80; with 100 pages 4 is raised to _minThumbSize.
                    _thumbSize = Mathf.Max(col.size.x / _pagesCount, _minThumbSize);
                    _sliderScalableThumb.transform.localScale = new Vector3(_thumbSize, _sliderScalableThumb.transform.localScale.y, _sliderScalableThumb.transform.localScale.z);
                }
                _programmaticalChangeEnabled = true;
                _slider.fullSize = col.size;
                _slider.ForceInit();
                _programmaticalChangeEnabled = false;
                // Resetting to -1 stops SetPage from returning early when the page is unchanged,
                // so every widget is refreshed; true suppresses OnPageChanged.
                _currPage = -1;
                SetPage(currPage, true);
            });
        }
        else
        {
            _currPage = -1;
            SetPage(currPage, true);
        }

        UpdateButtonsVisibility();
    }
    public void OnSliderChanged()
    {
        if (_firstSlliderChanged)
        {
            _firstSlliderChanged = false;
            return;
        }

        if (_programmaticalChangeEnabled)
        {
            return;
        }

        // Maps slider 0..1 to a page: with 5 pages a value of 0.6 gives round(2.4) = 2.
        int newPage = Mathf.RoundToInt(_slider.sliderValue * (_pagesCount - 1));
        SetPage(newPage, false);
    }

    public void OnPageInputChanged()
    {
        if (_programmaticalChangeEnabled)
        {
            return;
        }
        int newPage;
        if (!int.TryParse(_currPageInput.text, out newPage))
        {
            // Non-numeric input is replaced with the current 1-based page, guarded so this write
            // is not handled as new input.
            _programmaticalChangeEnabled = true;
            _currPageInput.text = (_currPage + 1).ToString();
            _programmaticalChangeEnabled = false;
            return;
        }
        // The input shows 1-based pages; SetPage works with 0-based ones.
        SetPage(newPage - 1, false);
    }

    public void OnNextPagePressed()
    {
        SetPage(_currPage + 1, false);
    }

    public void OnPrevPagePressed()
    {
        SetPage(_currPage - 1, false);
    }

    public void OnFirstPagePressed()
    {
        SetPage(0, false);
    }

    public void OnLastPagePressed()
    {
        SetPage(_pagesCount - 1, false);
    }

    private void SetPage(int newPage, bool programmaticalChanges)
    {
        // Out-of-range requests, such as next on the last page, clamp to a valid page and then
        // stop at the equality check.
        newPage = Mathf.Clamp(newPage, 0, _pagesCount - 1);
        if (newPage == _currPage)
        {
            return;
        }
        _currPage = newPage;

        _programmaticalChangeEnabled = true;

        if (_currPageText != null)
        {
            _currPageText.text = (_currPage + 1).ToString();
        }

        if (_currPageInput != null)
        {
            _currPageInput.text = (_currPage + 1).ToString();
        }

        if (_slider != null)
        {
            if (_pagesCount > 1)
            {
                // Page 2 of 5 gives 0.5; a single page puts the slider at 1.
                _slider.sliderValue = (float)_currPage / (_pagesCount - 1);
            }
            else
            {
                _slider.sliderValue = 1;
            }
            if (_sliderScalableThumb != null)
            {
                // The thumb shifts by _thumbSize times the remaining fraction, so it sits at 0
                // when the slider value is 1.
                _sliderScalableThumb.transform.localPosition = new Vector3(_thumbSize * (1 - _slider.sliderValue), _sliderScalableThumb.transform.localPosition.y, _sliderScalableThumb.transform.localPosition.z);
            }
        }

        UpdateButtonsVisibility();

        // Cleared before the event, so handlers that call back into this view are treated as user
        // changes.
        _programmaticalChangeEnabled = false;

        if (OnPageChanged != null &&
            !programmaticalChanges)
        {
            OnPageChanged(_currPage);
        }
    }

    private void UpdateButtonsVisibility()
    {
        bool nextEnabled = _currPage < _pagesCount - 1 && _pagesCount > 1;
        bool prevEnabled = _currPage > 0 && _pagesCount > 1;

        // When false, the buttons stay visible with their UIButton toggled; when true, the whole
        // button objects are shown or hidden.
        if (!_hideOrDisableButtons)
        {
            if (_prevPageButton != null)
            {
                UIButton butt = _prevPageButton.GetComponentInChildren<UIButton>();
                if (butt != null)
                {
                    butt.enabled = prevEnabled;
                }
            }
            if (_nextPageButton != null)
            {
                UIButton butt = _nextPageButton.GetComponentInChildren<UIButton>();
                if (butt != null)
                {
                    butt.enabled = nextEnabled;
                }
            }
        }
        else
        {
            if (_prevPageButton != null)
            {
                _prevPageButton.SetActive(prevEnabled);
            }
            if (_nextPageButton != null)
            {
                _nextPageButton.SetActive(nextEnabled);
            }
        }
    }

    [SerializeField]
    private int _pageSize = 20;

    public void SetItemsCount(int itemsCount, bool resetPage)
    {
        _itemsCount = itemsCount;
        // Pages round up: 45 items with a page size of 20 give 3 pages. resetPage jumps to the
        // first page, otherwise the current page is kept and clamped.
        SetPagesCount(Mathf.CeilToInt((float)itemsCount / _pageSize), resetPage ? 0 : CurrPage);
    }
    private int _itemsCount;
    public int StartInd
    {
        get
        {
            return CurrPage * _pageSize;
        }
    }
    public int EndInd
    {
        get
        {
            int start = StartInd;
            // The last page may be short: with 45 items, page index 2 starts at 40 and ends at 40
            // + min(20, 5) - 1 = 44, so CurrPageItemsCount is 5.
            return start + Mathf.Min(_pageSize, _itemsCount - start) - 1;
        }
    }
    public int CurrPageItemsCount 
    {
        get
        {
            return EndInd - StartInd + 1;
        }
    }
}
