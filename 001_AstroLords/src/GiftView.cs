/*
 * Shows a received gift: its sender, name, text and a downloaded picture. ShowPopup opens the gift
 * info popup and fills it from a ProfileGift. Clicking a list entry opens that popup for its gift.
 * OnEnable starts the picture download again, which covers entries that were filled while
 * inactive.
 */
using AstroLords.Domain;
using AstroLords.Domain.Artefacts;
using AstroLords.Domain.Battles;
using AstroLords.Domain.Charts;
using AstroLords.Domain.Clans;
using AstroLords.Domain.Diplomacy;
using AstroLords.Domain.Fractions;
using AstroLords.Domain.Government;
using AstroLords.Domain.LoadingScreen;
using AstroLords.Domain.Modifiers;
using AstroLords.Domain.Payment;
using AstroLords.Domain.Planets;
using AstroLords.Domain.Queues;
using AstroLords.Domain.Quests;
using AstroLords.Domain.Shipyards;
using AstroLords.Domain.Ui;
using AstroLords.Domain.Research;
using AstroLords.Scripts.Services;
using AstroLords.Scripts.Tutorial;
using UnityEngine;

public class GiftView : MonoBehaviour
{
    [SerializeField]
    private UITexture _ico;
    [SerializeField]
    private UILabel _name;
    [SerializeField]
    private UILabel _author;
    [SerializeField]
    private UILabel _text;
    [SerializeField]
    private WaitingArrowWithBlackout _icoWaiting;

    private ProfileGift _gift;

    /// <summary>
    /// The picture is only requested if the object is active in the hierarchy. Otherwise OnEnable
    /// starts it later from the stored gift.
    /// </summary>
    public void Show(ProfileGift gift)
    {
        _gift = gift;
        _author.text = gift.senderUserName;
        _icoWaiting.ShowWaiting();

        if (_name != null)
        {
            _name.text = gift.Name;
        }

        if (_text != null)
        {
            _text.text = gift.text;
        }

        if (gameObject.activeInHierarchy)
            PicturesDownloadManager.GetPicture(gift.PicURL, _ico, (success) =>
                                                                    {
                                                                        // The waiting arrow is hidden only on success, so a
                                                                        // failed download leaves it showing.
                                                                        if (success)
                                                                            _icoWaiting.Hide();
                                                                    });
    }

    /// <summary>
    /// Does nothing until Show has stored a gift.
    /// </summary>
    private void OnEnable()
    {
        if (_gift != null)
        {
            PicturesDownloadManager.GetPicture(_gift.PicURL, _ico, (success) =>
              {
                  if (success)
                  {
                      _icoWaiting.Hide();
                  }
              });
        }
    }

    private void OnClick()
    {
        ShowPopup(_gift);
    }

    /// <summary>
    /// Loads the info popup prefab and reuses its GiftView to show the gift.
    /// </summary>
    public static void ShowPopup(ProfileGift gift)
    {
        var route = PopUpController.Instance.showPopUp("Profile/ProfileGiftInfoPopUp");
        var view = route.GetComponent<GiftView>();
        view.Show(gift);
    }

    public void OnClosePressed()
    {
        PopUpController.Instance.closePopup();
    }
}
