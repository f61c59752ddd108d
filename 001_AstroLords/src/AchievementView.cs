/*
 * Fills an award info popup with the award's name, optional description and picture, with a
 * waiting arrow until the picture loads. The picture is fetched in Show if the object is active,
 * otherwise in OnEnable from the stored award. ShowPopup opens the popup prefab and calls Show on
 * its view.
 */
using AstroLords.Configs;
using UnityEngine;

public class AchievementView : MonoBehaviour
{
    [SerializeField]
    UITexture _ico;
    [SerializeField]
    UILabel _name;
    [SerializeField]
    UILabel _description;
    [SerializeField]
    WaitingArrowWithBlackout _waiting;
    
    ProfileAward _award;

    public void Show(ProfileAward award)
    {
        _award = award;
        _name.text = award.name;
        if (_description != null)
            _description.text = award.description;
        _waiting.ShowWaiting();

        if (gameObject.activeInHierarchy)
            UpdatePic();
    }
    
    private void OnEnable()
    {
        if (_award != null)
            UpdatePic();
    }

    void UpdatePic()
    {
        PicturesDownloadManager.GetPicture(_award.PicURL, _ico, (success) =>
        {
            // A failed download leaves the waiting arrow showing.
            if (success)
                _waiting.Hide();
        });
    }

    void OnClick()
    {
        ShowPopup(_award);
    }

    public static void ShowPopup(ProfileAward award)
    {
        AchievementView anch = PopUpController.Instance.showPopUp("Profile/ProfileAchiveInfoPopUp").GetComponent<AchievementView>();
        anch.Show(award);
    }

    public void OnClosePressed()
    {
        PopUpController.Instance.closePopup();
    }
}
