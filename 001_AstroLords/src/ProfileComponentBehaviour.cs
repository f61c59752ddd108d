/*
 * Provides profile UI building blocks: an input length counter, a paged container, an accordion of
 * toggle slots and a gift picker popup. PageBehaviour creates ProfilePage children from a prefab,
 * keeps them in _pages and shows one at a time, while subclasses fill _currentPage item by item.
 * ProfileToggleContainer coordinates ProfileToggleItem tweens so that one slot finishes closing
 * before the next opens, chaining them through the item's OnAnimationFinished event.
 * ChooseGiftView pages through one of three configured gift lists, chosen by tab, and hands a
 * picked gift to the send popup.
 */
using UnityEngine;
using System.Collections.Generic;

public class InputBehaviour : MonoBehaviour {
    [SerializeField]
    private UILabel _textSize;

    public void OnInputChanged(UIInput input){
        _textSize.text = input.text.Length + "/" + input.maxChars;
        // Past the limit the counter shows "maxChars/maxChars", for example "40/40", rather than
        // the real length.
        if (input.text.Length > input.maxChars){
            input.label.text.Substring(0, input.maxChars);
            _textSize.text = input.maxChars + "/" + input.maxChars;
        }
    }

    public void ResetCounter()
    {
        _textSize.text = string.Empty;
    }
}
public class PageBehaviour : MonoBehaviour{
    [SerializeField]
    protected ProfilePage _pagePrefab;

    [SerializeField]
    protected System.Collections.Generic.List<ProfilePage> _pages;
    protected ProfilePage _currentPage;
    [SerializeField]
    protected UILabel _currentPageNumberLabel;

    /// <summary>
    /// Serves as a 1-based counter when new pages are named and as the 0-based index of the shown
    /// page once navigation starts.
    /// </summary>
    protected int _currentPageNumber;

    [SerializeField]
    protected Vector3 _pagePosition = new Vector3(0f, 0f, 0f);

    protected virtual void checkNewPage(){
        // After ClearPages resets the counter to 0, the first page created here is named "page1".
        _currentPageNumber++;
        _currentPage = CreatePage();
    }

    protected virtual ProfilePage CreatePage()
    {
        ProfilePage _page = NGUITools.AddChild(gameObject, _pagePrefab.gameObject, false).GetComponent<ProfilePage>();

        _page.gameObject.name = "page" + _currentPageNumber;
        _page.gameObject.transform.localPosition = _pagePosition;
        _page.Init(this);
        _pages.Add(_page);

        return _page;
    }

    public virtual void PageFilled()
    {
        // Adds a page without advancing the counter, so consecutive pages can share a name.
        _currentPage = CreatePage();
    }

    protected virtual void ClearPages(){
        for (int i = 0; i < _pages.Count; i++)
        {
            // Destroy is deferred, but the list is cleared right away, so later code never reaches
            // the old pages through _pages.
            Destroy(_pages[i].gameObject);
        }

        _currentPage = null;
        _pages.Clear();
        _currentPageNumber = 0;
    }
    //DO NOT FORGET "RepositionContent"
    public void OnNextPageClick(){
        // The post-increment compares the old value, so on the last page the counter overshoots to
        // Count and is pulled back. Example with 3 pages: index 2 stays at 2, and index 1 moves to
        // 2.
        if (_currentPageNumber++ == _pages.Count - 1)
        {
            _currentPageNumber = _pages.Count - 1;
        }

        _currentPage = _pages[_currentPageNumber];
        RefreshPage();
    }
    //DO NOT FORGET "RepositionContent"
    public void OnPreviousPageClick(){
        // The same pattern runs backwards: index 0 drops to -1 and is reset to 0.
        if (_currentPageNumber-- == 0)
        {
            _currentPageNumber = 0;
        }

        _currentPage = _pages[_currentPageNumber];
        RefreshPage();
    }
    //DO NOT FORGET "RepositionContent"
    public void OnLastPageClick(){
        _currentPageNumber = _pages.Count - 1;
        _currentPage = _pages[_currentPageNumber];

        RefreshPage();
    }
    //DO NOT FORGET "RepositionContent"
    public void OnFirstPageClick(){
        _currentPageNumber = 0;
        _currentPage = _pages[_currentPageNumber];

        RefreshPage();
    }
    //DO NOT FORGET "RepositionContent"
    public void GoToPage(int index){
        // Converts a 1-based input to an index. An index equal to the count is clamped to the
        // last page.
        index--;
        
        // Example with 3 pages: input 3 gives index 2, input 4 gives index 3 and is clamped to 2,
        // and inputs 5 or 0 are ignored.
        if (index > _pages.Count || index < 0)
        {
            return;
        }

        if (index == _pages.Count)
        {
            _currentPageNumber = _pages.Count - 1;
        }
        else
        {
            _currentPageNumber = index;
        }

        _currentPage = _pages[_currentPageNumber];

        RefreshPage();
    }

    protected virtual void RefreshPage(){
        // Hides every page and then shows the current one, so after any navigation only that page
        // is active.
        for (int i = 0; i < _pages.Count; i++)
        {
            _pages[i].gameObject.SetActive(false);
        }

        // The label is 1-based, so index 0 shows "1".
        _currentPageNumberLabel.text = (_currentPageNumber + 1).ToString();
        _currentPage.gameObject.SetActive(true);

        _currentPage.RepositionContent();
    }
}
public class ProfileColorSelectionContainer : MonoBehaviour {
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
public class ProfileToggleContainer : MonoBehaviour {
    [SerializeField]
    private List<ProfileToggleItem> _allSlots;
    [SerializeField]
    private ProfileToggleItem _currentOpenSlot;
    [SerializeField]
    private bool _isAlwaysOpenOne;
    [SerializeField]
    private bool _useColorSelection;
    [SerializeField]
    private Color _uncheckedColor;
    [SerializeField]
    private Color _checkedColor;

    private ProfileToggleItem _nextSlot;

    [SerializeField]
    private List<UIDraggablePanel> _draggablePanelsForReset;

    public List<ProfileToggleItem> AllSlots
    {
        get { return _allSlots; }
    }

	// Use this for initialization
	void Start () {
        // Each registered item gets the container's two colors before the preset slot is opened.
        foreach (ProfileToggleItem item in _allSlots)
        {
            item.SetColors(_checkedColor, _uncheckedColor);
        }

        if (_currentOpenSlot != null)
        {
            _currentOpenSlot.OnSlotClick(true);
        }
        
	}

   

    public void OnSlotClick(GameObject obj){
        ProfileToggleItem clickedSlot = obj.GetComponent<ProfileToggleItem>();

        foreach (UIDraggablePanel panel in _draggablePanelsForReset)
        {
            // Any click returns every listed draggable panel to its start position.
            panel.ResetPosition();
        }

		// Clicking the open slot closes it, because an open item closes on any OnSlotClick call
		// whatever the argument. With _isAlwaysOpenOne set, that click does nothing.
		if (_currentOpenSlot == clickedSlot){
            if (!_isAlwaysOpenOne)
            {
                _currentOpenSlot.OnSlotClick(true);
                _currentOpenSlot = null;
            }
		}
		else{
			if (_currentOpenSlot != null){
				_currentOpenSlot.OnSlotClick(false);
				// The new slot opens from this callback. If nothing was open before, it opens
				// immediately.
				_currentOpenSlot.OnAnimationFinished += OnClickedSlotAnimationFinish;
			}
			else{
				clickedSlot.OnSlotClick(true);
			}
            _currentOpenSlot = clickedSlot;
            // _nextSlot is read only when the closing animation ends, so after rapid clicks the
            // last slot clicked is the one that opens.
            _nextSlot = clickedSlot;
		}
	}

    private void OnClickedSlotAnimationFinish(ProfileToggleItem slot)
    {
        // Unsubscribes first so one close triggers at most one open.
        slot.OnAnimationFinished -= OnClickedSlotAnimationFinish;
        _nextSlot.OnSlotClick(true);
    }
}
public class ProfileToggleItem : MonoBehaviour {
	
    /// <summary>
    /// Raised from the tween's finish callback after an animation in either direction; the
    /// container uses it to open the next slot once this one has closed.
    /// </summary>
    public System.Action<ProfileToggleItem> OnAnimationFinished;

    [SerializeField]
    private string _openSpriteName;
    [SerializeField]
    private string _closeSpriteName;
    [SerializeField]
    private UISlicedSprite _back;
    [SerializeField]
    private UISprite _chackedSprite;
    [SerializeField]
    private UIButtonTween _tween;

    private bool _open;

    private Color _uncheckedColor;
    private Color _checkedColor;

    void Awake()
    {
        if (_tween == null)
        {
            _tween = gameObject.GetComponent<UIButtonTween>();
        }
        // Assignment replaces any handler already on the tween, so this becomes its only finish
        // handler.
        _tween.onFinished = OnFinish;
    }

    public void OnSlotClick(bool forward){
		// An open item always closes, whatever forward says. A closed item opens only when forward
		// is true, so OnSlotClick(false) on a closed item does nothing.
		if (_open){
            _tween.playDirection = AnimationOrTween.Direction.Reverse;
            _tween.Play(true);
			_open = false;
			if (_chackedSprite != null){
				_chackedSprite.spriteName = _closeSpriteName;
			}
			if (_back != null){
				_back.color = _uncheckedColor;
			}
			return;
		}
		if (forward){
            _tween.playDirection = AnimationOrTween.Direction.Forward;
            _tween.Play(true);
            _open = true;
			if (_chackedSprite != null){
				_chackedSprite.spriteName = _openSpriteName;
			}
			if (_back != null){
				_back.color = _checkedColor;
			}
		}
	}

    public UISlicedSprite BackSprite{
        get { return _back; }
    }

	public void SetColors(Color check, Color uncheck){
        _checkedColor = check;
        _uncheckedColor = uncheck;
	}

    private void OnFinish(UITweener tweener)
    {
        if (OnAnimationFinished != null)
        {
            OnAnimationFinished(this);
        }
    }
}
public class ChooseGiftView : MonoBehaviour
{
    [SerializeField]
    private UITable _table;

    [SerializeField]
    private GiftConfigView _prefab;

    [SerializeField]
    private PaginationView _pagination;

    [SerializeField]
    private TabButtonsView _tabs;

    [SerializeField]
    private int _pageSize = 30;

    private int _shownTab = 0;
    private int _shownPage = 0;
    private List<GiftConfigView> _shownItems = new List<GiftConfigView>(); 
    
    public static void Show()
    {
        PopUpController.Instance.showPopUp("Profile/ProfileChooseGiftPopUp");
    }

    private void OnEnable()
    {
        // The template view is hidden so only its copies appear.
        _prefab.gameObject.SetActive(false);
        _tabs.OnTabChanged += OnTabChanged;
        _pagination.OnPageChanged += OnPageChanged;
        // Each opening starts on the first tab and the first page.
        OnTabChanged(0);
    }

    private void OnDisable()
    {
        _tabs.OnTabChanged -= OnTabChanged;
        _pagination.OnPageChanged -= OnPageChanged;
    }

    public void OnClosePressed()
    {
        PopUpController.Instance.closePopup();
    }

    private List<ProfileConfigGiftInfo> GetGifts()
    {
        // Tab 0 lists friend gifts, tab 1 enemy gifts, and any other index holiday gifts.
        switch (_shownTab)
        {
            case 0:
                return AppFacade.ConfigController.getConfig<ProfileConfig>().GiftsForFriend;
            case 1:
                return AppFacade.ConfigController.getConfig<ProfileConfig>().GiftsForEnemy;
            default:
                return AppFacade.ConfigController.getConfig<ProfileConfig>().GiftsForHoliday;
        }
    }

    private void OnTabChanged(int tab)
    {
        _shownTab = tab;
        int count = GetGifts().Count;
        // The page count rounds up: 61 gifts with _pageSize 30 give 3 pages, and no gifts give 0.
        _pagination.SetPagesCount(Mathf.CeilToInt((float)count / (float)_pageSize), 0);
        OnPageChanged(0);
    }

    private void OnPageChanged(int page)
    {
        _shownPage = page;
        List<ProfileConfigGiftInfo> gifts = GetGifts();
        // The lambda captures this call's list, so each view is filled from gifts[ind] of the tab
        // shown now.
        AppUtils.ShowItemsPagedList(_shownPage, _pageSize, gifts.Count, _shownItems, _prefab, _table, (int ind, GiftConfigView view) =>
        {
            view.Show(gifts[ind], OnGiftClicked);
        });
    }

    private void OnGiftClicked(ProfileConfigGiftInfo gift)
    {
        // This popup closes before the send popup opens for the profile currently shown.
        PopUpController.Instance.closePopup();
        GiftConfigView.ShowSendPopup(gift, ProfileView2.ShownPlayer);
    }
}
