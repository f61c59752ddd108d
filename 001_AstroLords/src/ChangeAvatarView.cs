/*
 * Shows a paged grid of avatars for the current player to choose from, with custom ones first,
 * then regular, then premium. On enable it waits for the avatar model to be ready and builds the
 * list, rebuilding it whenever the model notifies, such as after an upload. Item views cover only
 * the current page, while _selectedInd and the pagination indices point into the full list. Apply
 * sends the selected id, and upload asks the player to confirm the Deuterium price and pick a
 * picture, with progress polled each frame.
 */
using System.Collections.Generic;

using AstroLords.Observers;
using UnityEngine;

public class ChangeAvatarView : MonoBehaviour, IObserver
{
    [SerializeField]
    GameObject _avatarsEnabled;
    [SerializeField]
    GameObject _avatarsDisabled;
    [SerializeField]
    WaitingArrowWithBlackout _waitingAvatars;

    [SerializeField]
    AvailableAvatarItemView _prefab;
    [SerializeField]
    UITable _table;
    List<AvailableAvatarModel> _itemsToShow;

    [SerializeField]
    PaginationView _pagination;

    int _shownPage;
    int _selectedInd;

    [SerializeField]
    WaitingArrowWithBlackout _applyWaiting; //waiting when server is applying avatar


    [SerializeField]
    GameObject _isUploadingParent;
    [SerializeField]
    UISlider _uploadingProgress;

    List<AvailableAvatarItemView> _shownItems = new List<AvailableAvatarItemView>();

    private void OnEnable()
    {
        // Avatars are hidden only when memory is low and the picture cache size is zero; either
        // condition alone keeps them on.
        bool isAvatarsEnabled = !(QualityResourcesController.LowOnMemory && PicturesDownloadManager.MaxCachedPicturesCount == 0);

        _avatarsEnabled.SetActive(isAvatarsEnabled);
        _avatarsDisabled.SetActive(!isAvatarsEnabled);

        _pagination.OnPageChanged += OnPageChanged;
        _prefab.gameObject.SetActive(false);

        // Registered before the early return, so the removal in OnDisable always has a matching
        // add.
        ChangeAvatarModel.AddModelObserver(this);

        if (!isAvatarsEnabled)
            return;

        _waitingAvatars.ShowWaiting();
        ChangeAvatarController.InitModel(OnModelInited);
    }

    void OnModelInited(bool success)
    {
        // On failure the waiting arrow stays up, but the list is still built from whatever the
        // model holds.
        if (success)
            _waitingAvatars.Hide();
        UpdateView();
    }

    void UpdateView()
    {
        _itemsToShow = new List<AvailableAvatarModel>();

        foreach (string id in ChangeAvatarModel.CustomAvatars)
        {
            _itemsToShow.Add(new AvailableAvatarModel(id, AvailableAvatarModel.Types.Custom));
        }
        foreach (string id in ChangeAvatarModel.RegularAvatars)
        {
            _itemsToShow.Add(new AvailableAvatarModel(id, AvailableAvatarModel.Types.Regular));
        }
        foreach (string id in ChangeAvatarModel.PremiumAvatars)
        {
            _itemsToShow.Add(new AvailableAvatarModel(id, AvailableAvatarModel.Types.Premium));
        }

        _pagination.SetItemsCount(_itemsToShow.Count, true);
        // The index is global across pages; it stays -1 if the player's own short info is not
        // cached yet or its avatar id is not in the list.
        _selectedInd = -1; //We highlight it in UpdateCurrPage
        PlayerShortInfoManager.PlayerShortModel ownShortInfo =
            PlayerShortInfoManager.GetIfAlreadyDownloaded(AstroLords.Player.PlayerModel.CurrPlayerName);
        if (ownShortInfo != null)
        {
            for (int i = 0; i < _itemsToShow.Count; i++)
            {
                if (_itemsToShow[i].Id == ownShortInfo.AvatarId)
                {
                    _selectedInd = i;
                    break;
                }
            }
        }

        UpdateCurrPage();
    }

    public void UpdateData(AstroLords.Observers.IObservable data)
    {
        UpdateView();
    }

    void OnDisable()
    {
        _pagination.OnPageChanged -= OnPageChanged;
        ChangeAvatarModel.RemoveModelObserver(this);
    }

    void UpdateCurrPage()
    {
        int currPageItemsCount = _pagination.CurrPageItemsCount;
        // Creates or removes item views so there is one per item on the current page.
        AppUtils.AdjustViewsCount(_shownItems, _table.gameObject, _prefab, currPageItemsCount);

        // EndInd is inclusive; with StartInd 12 and EndInd 17, items 12 to 17 go to shown views 0
        // to 5, and the one equal to _selectedInd is highlighted.
        for (int i = _pagination.StartInd; i <= _pagination.EndInd; i++)
        {
            _shownItems[i - _pagination.StartInd].Show(_itemsToShow[i], _selectedInd == i);
        }
        MonoBehaviourInstance.RepositionAfterSmallDelay(_table);
    }

    void OnPageChanged(int page)
    {
        _shownPage = page;
        UpdateCurrPage();
    }

    public void OnItemClick(GameObject sender)
    {
        AvailableAvatarItemView item = sender.GetComponent<AvailableAvatarItemView>();
        int ind = _shownItems.IndexOf(item);
        AppUtils.Assert(ind != -1, "Click should be only on one of _shownItems");

        // Converts the page-local index back to a global one: clicking the third view on a page
        // starting at 12 gives 14.
        _selectedInd = _pagination.StartInd + ind;

        foreach (AvailableAvatarItemView itemView in _shownItems)
        {
            itemView.Selected = item == itemView;
        }
    }

    public void OnApplyAvatarPressed()
    {
        // Uses _selectedInd directly; with nothing selected it is -1 and nothing is applied.
        if (_selectedInd < 0)
            return;
        _applyWaiting.ShowWaiting();
        ChangeAvatarController.SelectAvatar(_itemsToShow[_selectedInd].Id, success => _applyWaiting.Hide());
    }

    public void OnUploadAvatarPressed()
    {
        SpendingConfirmationPopup.Show(OnUploadAwatarConfirmed, AstroLordsLocalization.getValue("UPLOAD_AVATAR_CONFIRM"),
            AstroLords.Configs.ConfigController.Instance.getConfig<ProfileConfig>().customAvatarPrice, CurrencyType.DEUTERIUM);
    }

    void OnUploadAwatarConfirmed(bool confirmed)
    {
        if (!confirmed)
            return;
        PicturePicker.DoPick(OnPicturePicked);
    }

    void OnPicturePicked(bool success, string path)
    {
        if (!success)
        {
            PopUpController.Instance.showAlertWithMessageKey("AVATAR_TO_UPLOAD_NOT_SELECTED");
            return;
        }

        // No completion callback is passed; the result reaches this view through model
        // notifications and the progress display.
        ChangeAvatarController.UploadAvatar(path, null);
    }

    void Update()
    {
        UpdateUploadingProgress();
    }

    void UpdateUploadingProgress()
    {
        // Skips the work on frames with no upload and the bar already hidden; the frame after an
        // upload ends hides the bar once.
        if (!_isUploadingParent.activeSelf && !ChangeAvatarController.IsUploadingAvatar)
            return;

        _isUploadingParent.SetActive(ChangeAvatarController.IsUploadingAvatar);
        _uploadingProgress.sliderValue = ChangeAvatarController.UploadingAvatarProgress;
    }
}
