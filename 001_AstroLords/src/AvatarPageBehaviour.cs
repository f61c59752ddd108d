/*
 * Builds paged avatar pickers from two lists, common and premium, and applies the chosen avatar.
 * SetData stores both lists, preselects the first common avatar and builds the common view.
 * BuildCommon and BuildPremium each rebuild all pages from one list and record which list is on
 * screen. Slots report picks through ChooseAvatar, and OnApplyClick uses the recorded tab to
 * decide whether a premium purchase offer must come first.
 */
using System.Collections.Generic;
using UnityEngine;

public class AvatarPageBehaviour : PageBehaviour{
    [SerializeField]
    private UILabel _pageCountLabel;

    private List<AvatarInfo> _avatarInfoCommonList;
    private List<AvatarInfo> _avatarInfoPremiumList;

    private AvatarInfo _info;
    public AvatarInfo Info {
        get {
            return _info;
        }
    }

    private bool _premiumPageShown;

    public void SetData(List<AvatarInfo> avatarInfoCommon, List<AvatarInfo> avatarInfoPremium){
        _avatarInfoCommonList = avatarInfoCommon;
        _avatarInfoPremiumList = avatarInfoPremium;
        // Preselects an avatar so Apply has a guid even if the user picks nothing, which means the
        // common list must hold at least one entry.
        _info = _avatarInfoCommonList[0];

        BuildCommon();
    }

    public void BuildCommon(){
        ClearPages();
        checkNewPage();
        for (int i = 0; i < _avatarInfoCommonList.Count; i++)
        {
            // Each item goes to whatever page is current at that moment; if PageFilled runs, later
            // items land on the new page it creates.
            _currentPage.AddItem(_avatarInfoCommonList[i]);
        }

        // Drops a trailing page that holds no items, so the page count label counts only pages
        // with content.
        RemoveLastEmptyPage();
        OnFirstPageClick();

        _pageCountLabel.text = _pages.Count.ToString();

        // The flag is set after the build, so it tells OnApplyClick which list is on screen.
        _premiumPageShown = false;
    }

    public void BuildPremium(){
        ClearPages();
        checkNewPage();
        for (int i = 0; i < _avatarInfoPremiumList.Count; i++)
        {
            _currentPage.AddItem(_avatarInfoPremiumList[i]);
        }

        RemoveLastEmptyPage();
        OnFirstPageClick();

        _pageCountLabel.text = _pages.Count.ToString();

        _premiumPageShown = true;
    }

    private void RemoveLastEmptyPage(){
        if (_pages.Count > 0 && _pages[_pages.Count - 1].ItemCount == 0){
            UnityEngine.Object.Destroy(_pages[_pages.Count - 1].gameObject);
            _pages.RemoveAt(_pages.Count - 1);
        }
    }

	public void ChooseAvatar(AvatarInfo infoAvatar){
		_info = infoAvatar;
	}

	public void OnApplyClick(){
		// Only the premium tab without an active premium account or subscription service goes
		// through the purchase offer, which later calls OnChangeAvatarConfirmed with the user's
		// answer.
		if (_premiumPageShown && Assets.Scripts.Base.Logic.BaseModel.PremiumServices.GetPremiumAccountOrSubscriptionService() == null) {
			AstroLords.Premium.PremiumServicesView.ShowBuyPremiumAccountProposition(AstroLordsLocalization.getValue("PREMIUM_BUY_ACCOUNT_FOR_AVATARS"), OnChangeAvatarConfirmed);
		} else {
			OnChangeAvatarConfirmed(true);
		}
	}

	private void OnChangeAvatarConfirmed(bool confirmed)
	{
		if (confirmed) {
			Debug.Log ("comfirmed");
			PopUpController.Instance.closePopup ();
			ChangeAvatarController.SelectAvatar (_info.guid, null);
		}

	}

}
